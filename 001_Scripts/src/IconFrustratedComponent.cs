/*
 * At start, hands its own game object to the parent's EnemyReactionsComponent as mFrustrated, then
 * deactivates itself so it begins hidden.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class IconFrustratedComponent : Template
{
  public IconFrustratedComponent(UInt32 e) : base(e)
  {

  }

  public override void Start()
  {
    GameObject parentGO = GOList.GetGo(transform.GetParent());
    parentGO.GetComponent<EnemyReactionsComponent>().mFrustrated = GOList.GetGo(goId);
    transform.isActive = false;
  }
}
