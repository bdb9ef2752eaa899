/*
 * When the player enters the trigger, starts the spider transition for this object with NextMap,
 * which loads the next map.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class ExitTriggerComponent: Template
{
  public ExitTriggerComponent(UInt32 e) : base(e)
  {

  }


  public override void OnTriggerEnter(UInt32 other)
  {
    if (HasComponent<PlayerControllerComponent>(other))
    {
      SpiderTransition.StartTransitionTo(goId, NextMap);
    }
  }

  private void NextMap()
  {
    Map.LoadNextMap();
  }

}
