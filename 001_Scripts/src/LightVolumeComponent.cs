/*
 * Trigger volume that, on player entry, sets LightManager's directional, fog and ambient colours
 * to its own values.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class LightVolumeComponent : Template
{
  public Vector4 fogColour;
  public Vector4 ambientColour;
  public Vector4 directionalColour;
  public float lightLerpSpeed = 1;
  /// <summary>
  /// The constructor is private and adds this component to its game object's allComponent list
  /// itself.
  /// </summary>
  private LightVolumeComponent(UInt32 e) : base(e) { GOList.GetGo(e).allComponent.Add(this); }

  public override void Start()
  {
  }
  public override void OnTriggerEnter(UInt32 other)
  {
    if (HasComponent<PlayerControllerComponent>(other))
    {
      LightManager.SetDirectional(directionalColour);
      LightManager.SetFog(fogColour);
      LightManager.SetAmbient(ambientColour);
    }
  }
  public override void Update()
  {

  }
}
