using System.Linq;
using EngineHost;
using Xunit;

// The engine stand-in is one static world, so tests that use it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's scripts run on the engine stand-in, as the engine would run them.</summary>
public class ScriptsOnEngineTests
{
    public ScriptsOnEngineTests()
    {
        // Registers the internal calls before any script is touched.
        Engine.Reset();
    }

    [Fact]
    public void EscapeTwiceInACutsceneRunsTheTransitionAndLoadsTheNextMap()
    {
        Engine.Maps.AddRange(new[] { "Intro", "Level 1" });
        Engine.Scenes["Intro"] = () =>
        {
            Engine.AddComponent<CutsceneCameraControllerComponent>(Engine.CreateEntity("Camera"));
            Engine.AddComponent<EmptyComponent>(Engine.CreateEntity("EscToolTip"));
        };
        Engine.Scenes["Level 1"] = () => Engine.AddComponent<EmptyComponent>(Engine.CreateEntity("Floor"));
        Level.TransitionPrefab();
        Engine.LoadMap("Intro");

        // The first Escape only shows the tooltip.
        Level.Tap(Input.KeyCode.Escape);
        Assert.DoesNotContain(Engine.Events, e => e.StartsWith("spawn"));
        Engine.Press(Input.KeyCode.Escape);
        Engine.Frame();
        Engine.Release(Input.KeyCode.Escape);
        Assert.Contains("spawn SpiderTransitionScreen -> 3", Engine.Events);

        Engine.Frames(200);
        Assert.Equal("Level 1", Engine.CurrentMap);
        Assert.Equal("Level 1", Map._current);
        Assert.Equal(new[] { "", "Floor" }, GOList.allGo.Select(go => Transform.GetName(go.goId)));
        Assert.Single(Engine.Events, e => e.StartsWith("map load"));
    }

    [Fact]
    public void LightManagerFadesTheSceneLightsTowardsItsTargets()
    {
        Engine.AddComponent<LightManager>(Engine.CreateEntity("Lights"));
        Engine.StartAll();
        LightManager.SetSpeed(6);
        LightManager.SetAmbient(new Vector4(1, 0.5f, 0, 0));
        LightManager.SetFog(new Vector4(0, 0, 1, 0));

        // 6 per second at 60 frames a second: a tenth of the way each frame, alpha always 1.
        Engine.Frame();
        Assert.Equal(0.1f, Engine.AmbientColor.x, 4);
        Assert.Equal(0.05f, Engine.AmbientColor.y, 4);
        Assert.Equal(1f, Engine.AmbientColor.w);
        Assert.Equal(0.1f, Engine.FogColor.z, 4);

        Engine.Frames(120);
        Assert.Equal(1f, Engine.AmbientColor.x, 3);
        Assert.Equal(1f, Engine.FogColor.z, 3);
        Assert.Equal(0f, Engine.DirectionalColor.x);
    }
}
