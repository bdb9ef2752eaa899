using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;


public class EnemyColliderCheckViaMeshComp : Template
{
  GameObject parent = null;

  Component_Enemy parentEnemComp = null;

  //this child's purpose is to be a collider wrapper to wall below the enemy to ensure the "lantern" and "rp weakpoint" dont clip through the wall when standing on it
  public EnemyColliderCheckViaMeshComp(UInt32 e) : base(e)
  {

  }

  public override void Start()
  {
    parent = GOList.GetGo(transform.GetParent());
    parentEnemComp = parent.GetComponent<Component_Enemy>();
    // Only registers if the parent enemy has no collider yet, so the first such child wins.
    if(parentEnemComp != null)
      if(parentEnemComp.GetmMyCollider() == null)
        parentEnemComp.SetmMyCollider(this);
  }

  public override void Update()
  {

  }

  public GameObject GetParent()
  {
    return parent;
  }

  public Component_Enemy GetParentEnemComp()
  {
    return parentEnemComp;
  }

  public void SetActive(bool active)
  {
    transform.isActive = active;
  }
}
