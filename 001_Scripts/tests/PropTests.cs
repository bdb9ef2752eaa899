/*
 * Tests props through the real scripts: a thrown crate killing an enemy, a crate moved along by a
 * walking enemy, a barrel blast, a healing pickup and the level exit. The constructor builds a
 * level and moves the player to (-8, 8), away from the props near the origin. Each test adds its
 * nodes, enemies and props, calls StartAll, and then steps frames with Level.Run, which also ends
 * the enemies' animations.
 */
using System.Linq;
using EngineHost;
using Xunit;

/// <summary>Throwables, explosives, health pickups and the level exit through the real scripts on the engine stand-in.</summary>
public class PropTests
{
    public PropTests()
    {
        Level.Build();
        Level.MovePlayer(-8, 8);
    }

    [Fact]
    public void ThrownCrateKillsTheEnemyItHits()
    {
        Level.Node(0, 3, 0);
        var enemy = Level.Enemy<Component_Enemy>(3, 0);
        var crate = Level.Crate(0, 0);
        Engine.StartAll();

        // At 15 units a second the crate covers the 3 units to the enemy well within 30 frames,
        // which is half a second at 60 frames a second.
        crate.ThrowThis(new Vector2(15, 0));
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.Dead, 30));
        Assert.Contains("sfx ObjThrow on " + crate.goId + " x1", Engine.Events);
        // The crate's thrown flag clears within 300 frames.
        Assert.True(Level.Run(() => !crate.mThrown, 300));
    }

    [Fact]
    public void RestingCrateIsCarriedBehindAWalkingEnemyThatHopsOverIt()
    {
        Level.Node(0, -3, -3);
        Level.Node(1, 3, 3);
        var enemy = Level.Enemy<Component_Enemy>(-3, -3);
        var crate = Level.Crate(0, 0);
        Engine.StartAll();

        bool hopped = false;
        // hopped stays true once the hop animation has been seen, so the condition needs a hop
        // first and then the enemy idle again.
        Assert.True(Level.Run(() => (hopped |= Level.Anim(enemy, "isHop")) && enemy.GetCurrentState() == eEnemyState.Idle));
        Assert.Equal(3f, Level.At(enemy).x, 1);
        // The enemy ends at the second node, x 3, while the crate that started at the origin ends
        // on the side the enemy came from.
        Assert.True(Level.At(crate).x < -0.5f);
    }

    [Fact]
    public void CrateThrownIntoABarrelBlowsUpTheEnemiesAndPropsAroundIt()
    {
        Level.Node(0, 4, 1);
        var enemy = Level.Enemy<Component_Enemy>(4, 1);
        uint barrel = Engine.CreateEntity("Barrel", Engine.None, new Vector3(4, 0, 0));
        Level.Body(barrel, 0.4f, 0, Physics.CollisionLayer.DESTRUCTABLES);
        Engine.AddComponent<ExplosiveItem>(barrel);
        var thrown = Level.Crate(0, 0);
        var near = Level.Crate(4, -1);
        Engine.StartAll();

        thrown.ThrowThis(new Vector2(15, 0));
        // The crate reaches the barrel at (4, 0), and the blast kills the enemy at (4, 1).
        Assert.True(Level.Run(() => enemy.GetCurrentState() == eEnemyState.Dead, 30));
        Assert.True(near.mThrown);
        // The blast pushes away from the barrel: the crate below it goes down faster than 50 and
        // the enemy above it goes up.
        Assert.True(Engine.Get(near.goId).Velocity.y < -50f);
        Assert.True(Engine.Get(enemy.goId).Velocity.y > 10f);
    }

    [Fact]
    public void PersistentPickupHomesInOnThePlayerAndHealsFully()
    {
        Level.MovePlayer(0, 0);
        uint e = Engine.CreateEntity("Heart", Engine.None, new Vector3(1.2f, 0, 0));
        Level.Body(e, 0.2f, 0, Physics.CollisionLayer.DEFAULT);
        Engine.Get(e).IsTrigger = true;
        Engine.AddComponent<PickupPersistentItem>(e);
        Engine.StartAll();
        Level.PC.Health = 30;

        // The pickup starts 1.2 units from the player and is removed within 120 frames.
        Assert.True(Level.Run(() => Engine.Get(e) == null, 120));
        // Health goes from 30 to the full 100.
        Assert.Equal(100f, Level.PC.Health);
    }

    [Fact]
    public void PlayerEnteringTheExitRunsTheTransitionAndLoadsTheNextMap()
    {
        // Level 2 follows Level 1 in the map list, so it is the map the exit loads next.
        Engine.Maps.AddRange(new[] { "Level 1", "Level 2" });
        Engine.CurrentMap = "Level 1";
        Level.TransitionPrefab();
        uint exit = Engine.CreateEntity("Exit", Engine.None, new Vector3(3, 0, 0));
        Level.Body(exit, 1, 0, Physics.CollisionLayer.DEFAULT);
        Engine.Get(exit).IsTrigger = true;
        Engine.AddComponent<ExitTriggerComponent>(exit);
        Level.MovePlayer(0, 0);
        Engine.StartAll();

        // Holding D walks the player from the origin into the exit's trigger, which has radius 1
        // and sits at x 3.
        Engine.Press(Input.KeyCode.D);
        Assert.True(Level.Run(() => Engine.Events.Any(ev => ev.StartsWith("spawn SpiderTransitionScreen")), 60));
        Engine.Release(Input.KeyCode.D);
        // The map still changes within 200 frames after D is released.
        Assert.True(Level.Run(() => Engine.CurrentMap == "Level 2", 200));
        // Map._current follows the load as well as the engine's current map.
        Assert.Equal("Level 2", Map._current);
    }
}
