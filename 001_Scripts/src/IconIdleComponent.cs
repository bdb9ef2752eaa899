/*
 * At start, hands its own game object to the parent's EnemyReactionsComponent as mIdle, then
 * deactivates itself so it begins hidden.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class IconIdleComponent : Template
{
  public IconIdleComponent(UInt32 e) : base(e)
  {
  }

  public override void Start()
  {
    GameObject parentGO = GOList.GetGo(transform.GetParent());
    parentGO.GetComponent<EnemyReactionsComponent>().mIdle = GOList.GetGo(goId);
    transform.isActive = false;
  }
}
