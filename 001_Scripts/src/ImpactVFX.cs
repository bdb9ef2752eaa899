/*
 * Impact effect: Start sets its effectBurn uniform to 2 and gives it a random uniform scale from
 * 2.00 to 4.49; OnFrameDestroy destroys the object.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class ImpactVFX : Template
{
  public ImpactVFX(UInt32 e) : base(e)
  {
  }

  public override void Start()
  {
    Material.UpdateUniform(goId, 0, "effectBurn", 2f);
    Random rand = new Random();
    float scale = rand.Next(200, 450) / 100f;
    transform.scale = new Vector3(scale, scale, scale);
  }

  public override void Update()
  {
  }

  private void OnFrameDestroy()
  {
    Destroy(goId);
  }
}
