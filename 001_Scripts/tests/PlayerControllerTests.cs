using EngineHost;
using Xunit;

/// <summary>
/// The player controller through the real scripts on the engine stand-in: a level with its map, enemy manager and
/// a player entity, driven frame by frame with keys and the mouse.
/// </summary>
public class PlayerControllerTests
{
    uint player, mesh;
    PlayerControllerComponent pc;

    public PlayerControllerTests()
    {
        Engine.Reset();
        // Prefab contents the level's scripts spawn.
        Engine.Prefabs["Instances/Pause Menu"] = Engine.Prefabs["Instances/Lose Screen"] = Engine.Prefabs["Instances/Win Screen"] = id => { };
        Engine.Prefabs["Instances/Menu Button"] = id => Engine.AddComponent<ButtonComponent>(id);
        Engine.Prefabs["Instances/HowToPlay"] = id => Engine.AddComponent<ButtonComponent>(Engine.CreateEntity("HowToExit", id));
        Engine.Prefabs["Instances/Pincer"] = Engine.Prefabs["Instances/Boom Particle"] = id => { };
        Engine.Prefabs["Instances/Claw"] = id =>
        {
            Template claw = Engine.AddComponent(id, "Projectile");
            claw.GetType().GetField("attackTime").SetValue(claw, 0.2f);
        };
        uint level = Engine.CreateEntity("Level");
        Engine.AddComponent<MapComponent>(level);
        Engine.AddComponent<Enemy_Manager>(level);
        Engine.AddComponent<Throwable_Manager>(level);
        player = Engine.CreateEntity("Player");
        Engine.Get(player).Radius = 0.5f;
        pc = Engine.AddComponent<PlayerControllerComponent>(player);
        mesh = Engine.CreateEntity("Player Mesh", player);
        Engine.AddComponent<AnimatorAccessComponent>(mesh);
        Engine.CreateEntity("Arrow", player);
        GameUI.active = true;
        Engine.StartAll();
    }

    void Tap(Input.KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
        Engine.Release(key);
        Engine.Frame();
    }

    void ToNightmare()
    {
        Tap(Input.KeyCode.SPACE);
        Engine.Frames(40);
        Assert.Equal(ePlayerState.Nightmare, PlayerControllerComponent.GetCurrState());
    }

    [Fact]
    public void KeysSetTheBodyVelocityAtTheFormsSpeed()
    {
        Engine.Press(Input.KeyCode.W);
        Engine.Press(Input.KeyCode.D);
        Engine.Frame();
        Vector2 v = Engine.Get(player).Velocity;
        Assert.Equal(4f, v.GetMagnitude(), 3);
        Assert.Equal(v.x, v.y, 3);
        Assert.True(Engine.Get(player).Position.x > 0);

        Engine.Release(Input.KeyCode.W);
        Engine.Release(Input.KeyCode.D);
        ToNightmare();
        Engine.Press(Input.KeyCode.A);
        Engine.Frame();
        Assert.Equal(new Vector2(-6f, 0f), Engine.Get(player).Velocity);
    }

    [Fact]
    public void SpaceTransformsToNightmareAfterTheTransformAndLightOrSpaceBringBackShadeWithAClickCooldown()
    {
        Tap(Input.KeyCode.SPACE);
        Assert.Equal(ePlayerState.TransformingNightmare, PlayerControllerComponent.GetCurrState());
        Engine.Frames(20);
        Assert.Equal(ePlayerState.TransformingNightmare, PlayerControllerComponent.GetCurrState());
        Engine.Frames(20);
        Assert.True(pc.IsNightmare());
        Assert.True(Engine.Get(mesh).AnimatorValues["isNightmare"]);
        float health = pc.Health;
        Engine.Frames(60);
        Assert.True(pc.Health < health);

        // Stepping into light ends Nightmare at once, with the strong flash.
        int strong = 0, weak = 0;
        pc.AssignFlash(() => strong++, () => weak++);
        PlayerControllerComponent.mInLight = 1;
        Engine.Frames(2);
        Assert.Equal(ePlayerState.Shade, PlayerControllerComponent.GetCurrState());
        Assert.Equal((1, 0), (strong, weak));
        PlayerControllerComponent.mInLight = 0;

        // Back in Shade a click transforms only once the cooldown has run.
        Tap(Input.KeyCode.MOUSE_LEFT);
        Assert.Equal(ePlayerState.Shade, PlayerControllerComponent.GetCurrState());
        Engine.Frames(60);
        Tap(Input.KeyCode.MOUSE_LEFT);
        Assert.Equal(ePlayerState.TransformingNightmare, PlayerControllerComponent.GetCurrState());
        Engine.Frames(40);
        Tap(Input.KeyCode.SPACE);
        Assert.Equal(ePlayerState.Shade, PlayerControllerComponent.GetCurrState());
    }

    [Fact]
    public void AimedPropIsClawedInHeldInFrontAndThrownTowardTheMouse()
    {
        uint prop = Engine.CreateEntity("Crate", Engine.None, new Vector3(4, 0, 0));
        Engine.Get(prop).Radius = 0.5f;
        var throwable = Engine.AddComponent<Component_Throwable>(prop);
        Engine.MouseNDC = new Vector2(1, 0);
        ToNightmare();
        Assert.True(PlayerControllerComponent.AimedObject);
        Assert.Equal(prop, PlayerControllerComponent.PropAimed.goId);

        Tap(Input.KeyCode.MOUSE_RIGHT);
        Assert.True(PlayerControllerComponent.GrabbingObject);
        Engine.Frames(120);
        Assert.False(PlayerControllerComponent.GrabbingObject);
        Assert.True(PlayerControllerComponent.HoldingObject);
        Assert.Equal(1.5f, Engine.Get(prop).Position.x, 3);

        Engine.MouseNDC = new Vector2(0, 1);
        Engine.Frame();
        Assert.Equal(1.5f, Engine.Get(prop).Position.y, 3);
        Tap(Input.KeyCode.MOUSE_RIGHT);
        Assert.False(PlayerControllerComponent.HoldingObject);
        Assert.True(throwable.mThrown);
        Assert.True(Engine.Get(prop).Velocity.y > 10f);
    }

    [Fact]
    public void DamagePushesAndPausesRegenHealingCapsAndZeroHealthDiesAndLoses()
    {
        pc.TakeDamage(40f, new Vector2(-1f, 0f));
        Assert.Equal(60f, pc.Health);
        Assert.True(Engine.Get(player).Velocity.x > 0);
        Engine.Frames(60);
        Assert.Equal(60f, pc.Health);
        Engine.Frames(120);
        Assert.True(pc.Health > 60f);

        pc.HealPlayer(100);
        Assert.Equal(100f, pc.Health);

        pc.TakeDamage(60f, Vector2.ZERO);
        pc.TakeDamage(60f, Vector2.ZERO);
        Engine.Frame();
        Assert.Equal(ePlayerState.Dead, PlayerControllerComponent.GetCurrState());
        Engine.Press(Input.KeyCode.SPACE);
        Engine.Frames(130);
        Assert.Equal(ePlayerState.Dead, PlayerControllerComponent.GetCurrState());
        Assert.Contains(Engine.Entities.Values, e => e.Name == "Lose Screen" && e.Active);
    }
}
