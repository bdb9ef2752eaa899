/*
 * Component with no behaviour of its own; it only passes its entity id to Template.
 */
using System;
using System.Runtime.CompilerServices;

public class Component_EnemyDeathDrop : Template
{
  public Component_EnemyDeathDrop(UInt32 e) : base(e) { }
}
