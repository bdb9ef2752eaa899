/*
 * Each test gets a freshly built level, places lights, props and an enemy, starts every script and
 * runs frames, then checks the player's light count, light intensity and enemy state.
 */
using EngineHost;
using Xunit;

/// <summary>The light system through the real scripts on the engine stand-in.</summary>
public class LightTests
{
    public LightTests()
    {
        Level.Build();
    }

    [Fact]
    public void ThrownPropBreaksALampTheLightsThePlayerStandsInDropByOneAndEnemiesNearbyGoToLook()
    {
        uint lamp = Engine.CreateEntity("Lamp", Engine.None, new Vector3(2, 0, 0));
        Engine.AddComponent<Component_Destructible>(lamp);
        Engine.CreateEntity("Unbroken Object", lamp);
        uint broken = Engine.CreateEntity("Broken Object", lamp);
        var lampLight = Level.Light(0, 0, 3, lamp);
        Level.Light(-2, 0, 3);
        Level.Node(0, 8, 0);
        var enemy = Level.Enemy<Component_Enemy>(8, 0);
        var crate = Level.Crate(-1, 4);
        Engine.StartAll();
        Engine.Frames(2);
        // The player at the origin stands inside both lights of reach 3, at (0,0) and (-2,0), so
        // the count is 2.
        Assert.Equal(2, PlayerControllerComponent.mInLight);

        // The force points along (3,-4), the offset from the crate at (-1,4) to the lamp at (2,0).
        crate.ThrowThis(new Vector2(10, -13.3f));
        Assert.True(Level.Run(() => !lampLight.IsOn(), 60));
        Assert.Contains("sfx GlassPop on " + lampLight.goId + " x1", Engine.Events);
        Engine.Frames(3);
        // Only the lamp's child light goes out; the light at (-2,0) still covers the player.
        Assert.Equal(1, PlayerControllerComponent.mInLight);
        Assert.True(Engine.Get(broken).Active);
        Assert.Equal(0f, Engine.Get(lampLight.goId).Light.Intensity);
        Assert.Equal(eEnemyState.Investigate, enemy.GetCurrentState());
    }

    [Fact]
    public void ALightSwitchedByTagKeepsTheStateItStartsIn()
    {
        var light = Level.Light(0, 0, 3);
        Engine.AddComponent<Scripted_LightTag>(light.goId).mStartLightState = true;
        Engine.StartAll();
        Engine.Frames(3);
        Assert.True(light.IsOn());
        // 45 is the intensity Level.Light gives every light.
        Assert.Equal(45f, Engine.Get(light.goId).Light.Intensity);
    }
}
