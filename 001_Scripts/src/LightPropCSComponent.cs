/*
 * At start, if the parent has a LightComponentCS, sets that light's gameplayPos to this child's
 * world x and y with z 0, moving the centre of its break test, paint and enemy ping.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class LightPropCSComponent : Template
{
  GameObject parent;
  public LightPropCSComponent(UInt32 e) : base(e)
  {

  }

  public override void Start()
  {
    Debug.Log("lightProp");
    parent = GOList.GetGo(transform.GetParent());
    if (parent.HasComponent<LightComponentCS>())
    {
      Debug.Log("lightPropSet");
      LightComponentCS temp = parent.GetComponent<LightComponentCS>();
      temp.gameplayPos.x = transform.globalPosition.x;
      temp.gameplayPos.y = transform.globalPosition.y;
      temp.gameplayPos.z = 0;

    }
  }

  public override void Update()
  {
  }
}
