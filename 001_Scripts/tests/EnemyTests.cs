/*
 * Each test gets a fresh level and places its own pieces: patrol nodes, lights, enemies and the
 * player. It then starts every script and steps frames, either through Level.Run until a condition
 * holds or through fixed frame counts. The checks cover enemy states, positions, the player's
 * health and the engine's event log. The player side goes through PlayerControllerComponent, so
 * grabbing, throwing and chewing follow its timings: ThrowForce 20, ChewInterval 0.5 s, BiteHeal 5
 * and MaxChewCount 4.
 */
using System.Linq;
using EngineHost;
using Xunit;

/// <summary>Enemy AI, reinforcements, barks and pathfinding through the real scripts on the engine stand-in.</summary>
public class EnemyTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so Level.Build runs before every one of them.
    /// </summary>
    public EnemyTests()
    {
        Level.Build();
    }

    [Fact]
    public void EnemyWalksItsPatrolNodesAroundABlockedCellThenSeesThePlayerHuntsAndKicks()
    {
        // Node 0 sits where the enemy starts, (0, -4), and node 1 at (4, 0), which the first Idle
        // check expects the enemy to reach.
        Level.Node(0, 0, -4);
        Level.Node(1, 4, 0);
        // On the straight way between the nodes: the grid's path goes around it.
        uint rock = Engine.CreateEntity("Rock", Engine.None, new Vector3(2, -2, 0));
        Engine.Get(rock).Radius = 1.2f;
        Engine.Get(rock).Obstacle = true;
        // The player starts far off at (-8, 8), out of the patrol's way.
        Level.MovePlayer(-8, 8);
        var enemy = Level.Enemy<Component_Enemy>(0, -4);
        Engine.StartAll();

        // This keeps the least distance from the rock's centre seen on any frame. Staying above
        // the rock's radius of 1.2 shows the walk went around the rock and not through it.
        float closest = float.MaxValue;
        Assert.True(Level.Run(() =>
        {
            closest = System.Math.Min(closest, Vector3.GetDistance(Level.At(enemy), new Vector3(2, -2, 0)));
            return enemy.GetCurrentState() == eEnemyState.Idle;
        }));
        // The precision of 1 compares x to one decimal place.
        Assert.Equal(4f, Level.At(enemy).x, 1);
        Assert.True(closest > 1.2f);
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.Patrol));
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.Idle));
        Assert.Equal(0f, Level.At(enemy).x, 1);

        // Standing in the way of its next walk north-east.
        Level.MovePlayer(7, 3);
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.HuntPlayer));
        Assert.True(Level.Run(() => Level.PC.Health < 100));
        Assert.Equal(60f, Level.PC.Health);
    }

    [Fact]
    public void WorkerSeeingTheNightmarePanicsHidesInALightAwayFromItThenGoesToLook()
    {
        Level.Node(0, 0, 0);
        var light = Level.Light(-6, 0, 2);
        Level.MovePlayer(0, 3);
        var enemy = Level.Enemy<Component_Enemy>(0, 0);
        Engine.StartAll();
        // The player turns Nightmare at (0, 3) and then stands at (3, 0), east of the enemy, while
        // the light is at (-6, 0), on the far side.
        Level.ToNightmare();
        Level.MovePlayer(3, 0);

        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.HideInLight));
        Assert.True(Level.Run(() => enemy.GetStoppedRunningAway()));
        Assert.True(Vector3.GetDistance(Level.At(enemy), Level.At(light)) <= 1.5f);
        // The enemy counts exactly one lit light around it once it has stopped.
        Assert.Equal(1, enemy.mInLight);
        // The frame limit is raised to 330 for the move on from hiding to Investigate.
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.Investigate, 330));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void WorkerFleeingWithNoLightKeepsRunningWhileItIsNotCornered(bool harmless)
    {
        Level.Node(0, 0, 0);
        Level.MovePlayer(0, 3);
        // The Harmless subclass must show the same fleeing as the plain worker.
        Component_Enemy enemy = harmless ? Level.Enemy<Component_Enemy_Harmless>(0, 0) : Level.Enemy<Component_Enemy>(0, 0);
        Engine.StartAll();
        Level.ToNightmare();
        Level.MovePlayer(3, 0);

        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.HideInLight));
        Level.Run(180);
        Assert.Equal(eEnemyState.HideInLight, enemy.GetCurrentState());
        // With no light to stop at, it has run west from the player at (3, 0), past x = -8.
        Assert.True(Level.At(enemy).x < -8f);
    }

    [Fact]
    public void WorkerPanicsOnlyOnceAtEachDeadBodyItSees()
    {
        Level.Node(0, -3, 0);
        Level.Node(1, 1, 0);
        Level.Light(-2, -2, 1);
        Level.MovePlayer(-8, 8);
        var enemy = Level.Enemy<Component_Enemy>(-3, 0);
        var manager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
        manager.deadWorkerPos.Add(new Vector3(5, 2, 0));
        manager.deadWorkerPos.Add(new Vector3(5, -2, 0));
        Engine.StartAll();
        // Only the bodies scare it.
        enemy.SetIgnorePlayer(true);

        // Only frames that enter PanicPause from another state count. The run stops at a third
        // panic or after 2400 frames, so a count of exactly 2 means one panic for each of the two
        // bodies.
        int panics = 0;
        eEnemyState last = eEnemyState.Patrol;
        Level.Run(() =>
        {
            if (last != eEnemyState.PanicPause && enemy.GetCurrentState() == eEnemyState.PanicPause)
                ++panics;
            last = enemy.GetCurrentState();
            return panics > 2;
        }, 2400);
        Assert.Equal(2, panics);
    }

    [Fact]
    public void FranticWorkerStillHidesInALightCloseBy()
    {
        Level.Node(0, 0, 0);
        // The light at (-2, 0) lies within the 3 units a frantic worker searches.
        var light = Level.Light(-2, 0, 1);
        Level.MovePlayer(9.5f, 0);
        var enemy = Level.Enemy<Component_Enemy>(0, 0);
        Engine.StartAll();
        // Three bodies found make it frantic: it looks for lights only 3 units around.
        for (int i = 0; i < 3; ++i)
            enemy.PingPanic(new Vector3(4, 3 * i - 3, 0), true);

        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.HideInLight));
        Assert.True(Level.Run(() => enemy.GetStoppedRunningAway(), 120));
        Assert.True(Vector3.GetDistance(Level.At(enemy), Level.At(light)) <= 1.5f);
    }

    [Fact]
    public void ThrownEnemyKillsTheOneItHitsAndTheirPickupsHealThePlayer()
    {
        Level.Node(0, 3, 0);
        var thrown = Level.Enemy<Component_Enemy>(3, 0);
        var hit = Level.Enemy<Component_Enemy>(0, 4);
        Engine.StartAll();
        // The mouse points right, toward the enemy at (3, 0), so TryAim can pick it in the 0.8
        // cone.
        Engine.MouseNDC = new Vector2(1, 0);
        Level.ToNightmare();

        // Grab fires on the release of the right button. Tap gives that release, and Grab puts the
        // enemy into Throwable at once.
        Level.Tap(Input.KeyCode.MOUSE_RIGHT);
        Assert.Equal(eEnemyState.Throwable, thrown.GetCurrentState());
        // Over these frames the claw pulls the enemy within 2 units, and HoldProp then keeps it
        // 1.5 units toward the mouse.
        Engine.Frames(120);
        // Now the aim is up, toward the other enemy at (0, 4).
        Engine.MouseNDC = new Vector2(0, 1);
        Engine.Frame();
        Level.PC.Health = 50;
        int burnFrom = Engine.FrameCount;
        // With the enemy held and no grab under way, this release calls ThrowProp with
        // AttackDirection() times 20.
        Level.Tap(Input.KeyCode.MOUSE_RIGHT);
        Assert.True(Level.Run(() => hit.GetCurrentState() == eEnemyState.Dead, 60));
        Assert.Equal(eEnemyState.Dead, thrown.GetCurrentState());
        Assert.Equal(2, Engine.Events.Count(e => e.StartsWith("spawn DeathDrop")));

        // Two pickups each fly to the player and heal 2, over the Nightmare's burn of 4 a second.
        Assert.True(Level.Run(() => Engine.Events.Count(e => e.EndsWith(" PickUp") && e.StartsWith("destroy")) == 4, 300));
        // Four destroyed pickups at 2 each give the +8. The burn is 4 a second counted from
        // burnFrom at 60 frames a second: after 120 frames it is 50 + 8 − 8 = 50.
        Assert.Equal(50f + 8f - 4f * (Engine.FrameCount - burnFrom) / 60f, Level.PC.Health, 1);
    }

    [Fact]
    public void ChewedEnemyHealsThePlayerEachBiteAndVanishesWhenEatenWhole()
    {
        Level.Node(0, 1.5f, 0);
        var enemy = Level.Enemy<Component_Enemy>(1.5f, 0);
        Engine.StartAll();
        Level.ToNightmare();
        Level.PC.Health = 50;

        // The button stays down. The first frame requests Chewing, and the next Update switches to
        // it and calls StartChewing, which finds this enemy within BiteRadius 2.
        Engine.Press(Input.KeyCode.MOUSE_LEFT);
        Engine.Frames(2);
        Assert.Equal(eEnemyState.BeingChewed, enemy.GetCurrentState());
        Assert.True(Level.Anim(enemy, "isChewed"));
        // Four bites half a second apart reach MaxChewCount. ChewingUpdate then deals the enemy
        // its whole health and returns the player to Nightmare.
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.Dead, 200));
        Engine.Frame();
        Assert.False(Engine.Get(enemy.goId).Active);
        // Four bites heal 4 × 5 = 20 over the 50 set above, giving 70. HealthDecrease runs only in
        // the Nightmare state, so the burn only happens in the few frames outside chewing.
        Assert.True(Level.PC.Health > 65f);
        Assert.Equal(ePlayerState.Nightmare, PlayerControllerComponent.GetCurrState());
    }

    [Fact]
    public void AlertedEnemyNearATentMakesItSpawnReinforcementsUpToItsLimit()
    {
        Level.Node(0, 0, 3);
        uint tent = Engine.CreateEntity("Tent", Engine.None, new Vector3(4, 4, 0));
        Engine.AddComponent<Component_Destructible>(tent);
        Engine.CreateEntity("Unbroken Object", tent);
        Engine.CreateEntity("Broken Object", tent);
        var spawner = Engine.AddComponent<Component_Enemy_Spawner>(Engine.CreateEntity("Spawner", tent));
        // At most 2 spawns, at least 0.5 seconds apart.
        spawner.m_MaxSpawnSize = 2;
        spawner.m_spawnCooldown = 0.5f;
        Engine.PrefabAssets[0] = "Contractor";
        // Prefab asset 0 resolves to "Contractor", which puts a Component_Enemy on each spawned
        // entity.
        Engine.Prefabs["Contractor"] = id => Level.Enemy<Component_Enemy>(id);
        var enemy = Level.Enemy<Component_Enemy>(0, 3);
        Level.MovePlayer(6, 3);
        Engine.StartAll();

        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.HuntPlayer));
        Assert.True(Level.Run(() => Engine.Events.Any(e => e.StartsWith("spawn Contractor"))));
        var spawned = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>()
            .GetNearbyEnemies(new Vector3(4, 5, 0), 0.1f).Single();
        Assert.Equal(eEnemyState.Investigate, spawned.GetCurrentState());
        Level.Run(300);
        // After 300 more frames there are still only two spawns, so the cap of 2 holds.
        Assert.Equal(2, Engine.Events.Count(e => e.StartsWith("spawn Contractor")));
    }

    [Fact]
    public void EnemyBarksALineFromItsLabelUnderItsNameAndFreesTheSlotWhenItEnds()
    {
        // Each label has a single line, so the bark's text is fixed.
        Engine.DialogueLines["Names"] = new[] { "Bob" }.ToList();
        Engine.DialogueLines["WorkerSeePlayerSmallAggro"] = new[] { "Who's there?" }.ToList();
        Level.Node(0, 0, 0);
        Level.MovePlayer(5, 0);
        var enemy = Level.Enemy<Component_Enemy>(0, 0);
        Engine.StartAll();

        Engine.Frame();
        Assert.Equal(eEnemyState.AggroPause, enemy.GetCurrentState());
        Entity bubble = Engine.Get(enemy.dialogue.goId);
        Assert.Equal("Bob : ", bubble.Widget(1).Text);
        Assert.Equal("Who's there?", bubble.Widget(2).Text);
        var manager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
        Assert.Equal(1, manager.mDialogueCount);
        // After these frames the bubble is off, and the manager's count of open bubbles is back to
        // 0.
        Engine.Frames(190);
        Assert.False(enemy.dialogue.dialogueOn);
        Assert.Equal(0, manager.mDialogueCount);
    }
}
