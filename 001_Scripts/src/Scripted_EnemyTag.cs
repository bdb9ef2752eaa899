/*
 * Holds a scripted tag string for an enemy; Start throws if the object has no Component_Enemy.
 * SetColliders(true) clears the trigger flag, and false sets it.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public class Scripted_EnemyTag : Template
{
    public Component_Enemy enemy;
    public string mScriptedTag;

    public Scripted_EnemyTag(UInt32 e) : base(e) { }
    
    public override void Start()
    {
        enemy = GetComponent<Component_Enemy>();
        if (enemy == null) throw new AccessViolationException($"Scripted EnemyTag: missing enemy script");
    }

    public override void Update()
    {

    }

    public void SetColliders (bool isActive)
    {
        SetIsTrigger(!isActive);
    }
}
