/*
 * Adds speed times frame time to a running y rotation each frame, keeping the x and z rotation.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class LightSpinningComponent : Template
{
  float spin = 0.0f;
  public float speed = 500;

  public LightSpinningComponent(UInt32 e) : base(e)
  {

  }



  public override void Update()
  {
    spin += Time.deltaTime * speed;
    transform.rotation = new Vector3(transform.rotation.x, spin, transform.rotation.z);
  }
}
