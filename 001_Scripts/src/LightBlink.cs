/*
 * While the player holds an object, gives this object a red highlight that pulses with time;
 * otherwise the highlight intensity is 0.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class LightBlink : Template
{
private float timer = 0.0f;
Vector4 blinkcolor = new Vector4(1, 0, 0, 1);
  public LightBlink(UInt32 e) : base(e)
  {

  }

  public override void Start()
  {
    timer = 0;
  }

  public override void Update()
  {
    timer += Time.deltaTime;
    if (PlayerControllerComponent.HoldingObject)
    {
      //set max intensity dependent on (tweenning blinking intensity)
      Render.SetHighlightColor(goId, blinkcolor);
      // Pulses between 0.45 * 4.75 ≈ 2.14 and 0.95 * 4.75 ≈ 4.51.
      Render.SetHighlightIntensity(goId, (0.7f + ((float)Math.Cos(timer * 20) / 4)) * 4.75f);
    }
    else
    {

      Render.SetHighlightIntensity(goId, 0);
    }

  }


}
