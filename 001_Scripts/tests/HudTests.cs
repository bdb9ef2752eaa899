/*
 * Each test runs on a fresh level that also registers a SpiderTransitionEnd prefab and the
 * confirmation prefab. The tests drive keys, mouse and frames, then read the widgets, camera and
 * map back from the engine. HUD values follow PlayerControllerComponent. Its Update picks
 * ActiveMe, UnActiveMe or UnReadyMe on the TransformUIComponent from the form, the light count and
 * transformtimer, and its Move does nothing while the map reports the game paused.
 */
using System.Linq;
using EngineHost;
using Xunit;

/// <summary>
/// What the player sees in a level through the real scripts on the engine stand-in: the HUD, the gameplay camera, the
/// pause menu and the cutscene transitions.
/// </summary>
public class HudTests
{
    public HudTests()
    {
        Level.Build();
        Engine.Prefabs["SpiderTransitionEnd"] = id => Engine.AddComponent<SpiderTransitionEnd>(id);
        Level.ConfirmationPrefab();
    }

    [Fact]
    public void HudShowsHealthAndTheTransformIconFollowsTheForm()
    {
        Level.Ui<EmptyComponent>("TransformHud", "mission", "panelBottom", "panelTop", "grab", "burn", "mouse", "healthFull", "HealthBarPlaceHolder",
            "health", "propEat", "propGrab", "propThrow", "propTransform", "BlankScreen", "GameUI_ToolTip", "Transform_HealthBurn",
            "IconAntiCW", "IconCW", "IconCentre", "ActiveAura", "SkillRing", "IconEffect", "TransHUD_HotKey");
        Level.Ui<UIComponent>("controls", "attack");
        Engine.AddComponent<GameUI>(Engine.CreateEntity("HUD"));
        Engine.AddComponent<TransformUIComponent>(Engine.CreateEntity("TransformUI"));
        Level.Node(0, -8, 8);
        Level.Enemy<Component_Enemy>(-8, 8);
        MainMenuYL.scale = 0.9f;
        Engine.StartAll();

        Engine.Frame();
        // On the first frame transformtimer is still under transformCooldown of 1 second, so
        // Update takes the UnActiveMe branch; this alpha is what that branch leaves.
        Assert.Equal(0.43137255f, Level.Named("TransHUD_HotKey").Widget(0).Alpha);
        Level.PC.TakeDamage(40f, Vector2.ZERO);
        Engine.Frame();
        // 60 health of 100: the bar's cutoff runs from 0.95 empty to 0.05 full.
        Assert.Equal(0.41f, Level.Named("HealthBarPlaceHolder").Widget(3).Cutoff, 2);
        Engine.Frames(180);
        // The intro's wipe ran out, and the form's cooldown is over: the transform icon is ready.
        Assert.Equal(-1f, Level.Named("SpiderTransitionEnd").Widget(0).Uniforms["cut"]);
        Assert.Equal(new Vector2(0.9f, 0.9f), Level.Named("SpiderTransitionEnd").Widget(0).Scale);
        // After 180 frames transformtimer is past the cooldown, outside any light, so Update calls
        // UnReadyMe and the icon is at full alpha.
        Assert.Equal(1f, Level.Named("TransHUD_HotKey").Widget(0).Alpha);

        Level.ToNightmare();
        Engine.Frames(60);
        // In Nightmare, Update calls ActiveMe every frame, so the aura shows.
        Assert.Equal(0.78431374f, Level.Named("ActiveAura").Widget(0).Color.w);
        Assert.True(Level.Named("Transform_HealthBurn").Widget(0).Cutoff > 0);

        // Chewing is a Nightmare-form state: the HUD shows the chewing tooltip.
        Level.MovePlayer(-8, 6.5f);
        Engine.Press(Input.KeyCode.MOUSE_LEFT);
        Engine.Frames(2);
        Assert.Equal(new Vector2(0, 0.375f), Level.Named("GameUI_ToolTip").Widget(1).Min);
    }

    [Fact]
    public void CameraFollowsThePlayerLeansToTheMouseAndZoomsOutWhileMoving()
    {
        Engine.AddComponent<CameraControllerComponent>(Level.Player);
        Engine.StartAll();
        Engine.MouseNDC = new Vector2(0, -1);
        Engine.Press(Input.KeyCode.D);
        Engine.Frames(180);
        // While the player walks, the asserted viewport size is 2.5; at rest, further down, it is
        // 5.5.
        Assert.Equal(2.5f, Engine.ViewportSize, 1);

        Engine.Release(Input.KeyCode.D);
        Engine.Frames(300);
        Vector3 player = Engine.Get(Level.Player).Position;
        // Shade moves at Speed 4 a second, so 480 frames of holding D put the player well past x =
        // 10.
        Assert.True(player.x > 10);
        Assert.Equal(player.x, Engine.CameraPosition.x, 1);
        // With the mouse at the bottom, the camera is expected 2 units lower than the resting
        // viewport size below the player.
        Assert.Equal(player.y - 5.5f - 2f, Engine.CameraPosition.y, 1);
        Assert.Equal(5.5f, Engine.ViewportSize, 1);
    }

    [Fact]
    public void EscapePausesWithItsMenuFromWhichHowToPlayAndExitToMenuWork()
    {
        Engine.AddComponent<CameraControllerComponent>(Level.Player);
        Engine.StartAll();
        Level.Tap(Input.KeyCode.Escape);
        Assert.True(Level.Named("Pause Menu").Active);
        // The pause sets time scale to 0, and Move returns at once while paused, so D leaves the
        // position as it was.
        Assert.Equal(0f, Engine.TimeScale);
        Vector3 at = Engine.Get(Level.Player).Position;
        Engine.Press(Input.KeyCode.D);
        Engine.Frames(30);
        Engine.Release(Input.KeyCode.D);
        Assert.Equal(at, Engine.Get(Level.Player).Position);

        // Single fails unless exactly one widget shows this text.
        Level.Click(Engine.Entities.Values.Single(e => e.Widget(0).Text == "HOW TO PLAY").Id);
        Assert.True(Level.Named("HowToPlay").Active);
        Assert.False(Level.Named("Pause Menu").Active);
        Level.Tap(Input.KeyCode.Escape);
        Assert.True(Level.Named("Pause Menu").Active);

        Level.Click(Engine.Entities.Values.Single(e => e.Widget(0).Text == "EXIT TO MENU").Id);
        Level.Click(Level.Named("Confirm Yes").Id);
        Assert.Equal(Engine.MainMenuMap, Engine.CurrentMap);
        // The static timeScale is back at 1 after leaving, since statics outlive the map.
        Assert.Equal(1f, (float)CameraControllerComponent.timeScale);
    }

    [Fact]
    public void EnterWhilePausedQuits()
    {
        Engine.StartAll();
        // Enter alone does nothing; only with the pause menu open does it ask the engine to quit.
        Level.Tap(Input.KeyCode.KEY_ENTER);
        Assert.False(Engine.QuitRequested);
        Level.Tap(Input.KeyCode.Escape);
        Level.Tap(Input.KeyCode.KEY_ENTER);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ClawTransitionPlaysOnKey0AndEndsInBlack()
    {
        Level.Ui<EmptyComponent>("Claw01", "Claw02", "BlackOut");
        Engine.AddComponent<ClawTransition>(Engine.CreateEntity("Claws"));
        Engine.StartAll();

        Level.Tap(Input.KeyCode.KEY0);
        // After 200 frames both claws are almost fully cut in and the blackout is opaque black.
        Engine.Frames(200);
        Assert.True(Level.Named("Claw01").Widget(0).Cutoff > 0.9f);
        Assert.True(Level.Named("Claw02").Widget(0).Cutoff > 0.9f);
        Vector4 black = Level.Named("BlackOut").Widget(0).Color;
        Assert.Equal((0f, 0f, 0f), (black.x, black.y, black.z));
        Assert.Equal(1f, black.w, 3);
    }
}
