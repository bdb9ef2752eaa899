using EngineHost;
using Xunit;

/// <summary>
/// The player controller through the real scripts on the engine stand-in: a level with its map, enemy manager and
/// a player entity, driven frame by frame with keys and the mouse.
/// </summary>
public class PlayerControllerTests
{
    public PlayerControllerTests()
    {
        Level.Build();
        // No drag, so the velocity read after a frame is the one the controller gave.
        Engine.Get(Level.Player).Drag = 0;
        // StartAll runs each script's Start, so the controller is ready before the first key
        // press.
        Engine.StartAll();
    }

    [Fact]
    public void KeysSetTheBodyVelocityAtTheFormsSpeed()
    {
        Engine.Press(Input.KeyCode.W);
        Engine.Press(Input.KeyCode.D);
        Engine.Frame();
        Vector2 v = Engine.Get(Level.Player).Velocity;
        // W and D together move diagonally at speed 4 in Shade, so x and y are equal, about 2.83
        // each.
        Assert.Equal(4f, v.GetMagnitude(), 3);
        Assert.Equal(v.x, v.y, 3);
        Assert.True(Engine.Get(Level.Player).Position.x > 0);

        // W and D are released first, so only A sets the Nightmare velocity.
        Engine.Release(Input.KeyCode.W);
        Engine.Release(Input.KeyCode.D);
        Level.ToNightmare();
        Engine.Press(Input.KeyCode.A);
        Engine.Frame();
        // Nightmare moves at speed 6, so A alone gives (-6, 0).
        Assert.Equal(new Vector2(-6f, 0f), Engine.Get(Level.Player).Velocity);
    }

    [Fact]
    public void SpaceTransformsToNightmareAfterTheTransformAndLightOrSpaceBringBackShadeWithAClickCooldown()
    {
        Level.Tap(Input.KeyCode.SPACE);
        Assert.Equal(ePlayerState.TransformingNightmare, PlayerControllerComponent.GetCurrState());
        // The transform is still running after 20 frames and has finished by 40.
        Engine.Frames(20);
        Assert.Equal(ePlayerState.TransformingNightmare, PlayerControllerComponent.GetCurrState());
        Engine.Frames(20);
        Assert.True(Level.PC.IsNightmare());
        Assert.True(Engine.Get(Engine.FindChild(Level.Player, "Player Mesh")).AnimatorValues["isNightmare"]);
        // Nightmare drains health over time, so after 60 more frames health is below this reading.
        float health = Level.PC.Health;
        Engine.Frames(60);
        Assert.True(Level.PC.Health < health);

        // Stepping into light ends Nightmare at once, with the strong flash.
        int strong = 0, weak = 0;
        // The first callback counts strong flashes and the second counts weak ones, so the counts
        // show which flash fired.
        Level.PC.AssignFlash(() => strong++, () => weak++);
        PlayerControllerComponent.mInLight = 1;
        // Two frames are enough for the controller to read the light counter and change back.
        Engine.Frames(2);
        Assert.Equal(ePlayerState.Shade, PlayerControllerComponent.GetCurrState());
        Assert.Equal((1, 0), (strong, weak));
        // Clearing the counter takes the player out of light before the click checks.
        PlayerControllerComponent.mInLight = 0;

        // Back in Shade a click transforms only once the cooldown has run.
        Level.Tap(Input.KeyCode.MOUSE_LEFT);
        Assert.Equal(ePlayerState.Shade, PlayerControllerComponent.GetCurrState());
        // After these 60 frames the cooldown has run, so the next click starts the transform.
        Engine.Frames(60);
        Level.Tap(Input.KeyCode.MOUSE_LEFT);
        Assert.Equal(ePlayerState.TransformingNightmare, PlayerControllerComponent.GetCurrState());
        Engine.Frames(40);
        // Space in Nightmare returns to Shade at once.
        Level.Tap(Input.KeyCode.SPACE);
        Assert.Equal(ePlayerState.Shade, PlayerControllerComponent.GetCurrState());
    }

    [Fact]
    public void AimedPropIsClawedInHeldInFrontAndThrownTowardTheMouse()
    {
        var throwable = Level.Crate(4, 0);
        uint prop = throwable.goId;
        // The mouse at the right edge in normalized device coordinates aims along +x, toward the
        // crate at (4, 0).
        Engine.MouseNDC = new Vector2(1, 0);
        Level.ToNightmare();
        Assert.True(PlayerControllerComponent.AimedObject);
        Assert.Equal(prop, PlayerControllerComponent.PropAimed.goId);

        // A right click starts the claw. Within 60 frames the grab ends and the crate is held 1.5
        // units in front of the player.
        Level.Tap(Input.KeyCode.MOUSE_RIGHT);
        Assert.True(PlayerControllerComponent.GrabbingObject);
        Engine.Frames(60);
        Assert.False(PlayerControllerComponent.GrabbingObject);
        Assert.True(PlayerControllerComponent.HoldingObject);
        Assert.Equal(1.5f, Engine.Get(prop).Position.x, 3);

        // Moving the mouse straight up swings the held crate to 1.5 units above the player within
        // one frame.
        Engine.MouseNDC = new Vector2(0, 1);
        Engine.Frame();
        Assert.Equal(1.5f, Engine.Get(prop).Position.y, 3);
        // A second right click throws the crate toward the mouse, faster than 10 units a second
        // upward.
        Level.Tap(Input.KeyCode.MOUSE_RIGHT);
        Assert.False(PlayerControllerComponent.HoldingObject);
        Assert.True(throwable.mThrown);
        Assert.True(Engine.Get(prop).Velocity.y > 10f);
        // Letting go ends the claw, so it does not drag the crate back.
        Engine.Frames(60);
        Assert.True(Engine.Get(prop).Position.y > 4f);
    }

    [Fact]
    public void DamagePushesAndPausesRegenHealingCapsAndZeroHealthDiesAndLoses()
    {
        // 40 damage from 100 leaves 60. The push goes opposite to the given direction, so the x
        // velocity becomes positive.
        Level.PC.TakeDamage(40f, new Vector2(-1f, 0f));
        Assert.Equal(60f, Level.PC.Health);
        Assert.True(Engine.Get(Level.Player).Velocity.x > 0);
        // Regeneration stays paused for at least 60 frames after a hit and resumes within the next
        // 120.
        Engine.Frames(60);
        Assert.Equal(60f, Level.PC.Health);
        Engine.Frames(120);
        Assert.True(Level.PC.Health > 60f);

        // Healing stops at 100, however large the amount.
        Level.PC.HealPlayer(100);
        Assert.Equal(100f, Level.PC.Health);

        // Two hits of 60 take health below zero, and the state is Dead by the next frame.
        Level.PC.TakeDamage(60f, Vector2.ZERO);
        Level.PC.TakeDamage(60f, Vector2.ZERO);
        Engine.Frame();
        Assert.Equal(ePlayerState.Dead, PlayerControllerComponent.GetCurrState());
        // Space held while dead does not transform, and within 130 frames the Lose Screen is
        // active.
        Engine.Press(Input.KeyCode.SPACE);
        Engine.Frames(130);
        Assert.Equal(ePlayerState.Dead, PlayerControllerComponent.GetCurrState());
        Assert.Contains(Engine.Entities.Values, e => e.Name == "Lose Screen" && e.Active);
    }
}
