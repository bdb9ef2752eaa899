/*
 * Checks the particle emitter on its own, with no game running. Each test builds an `Emitter` from
 * a JSON config, using the white texture region, and advances it with `Update`. It then counts the
 * parent container's children, which are the live particles, or reads their alpha or position.
 * `ContentFile` finds the game's real particle configs, so those are parsed and played too.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using WELLEVIO;
using WELLEVIO.Particles;
using Xunit;

public class ParticleTests
{
    static Emitter Make(Container parent, string json)
    {
        return new Emitter(parent, new[] { TextureRegion2D.White }, new EmitterConfig(JToken.Parse(json)));
    }

    /// <summary>
    /// Climbs parent folders from the test binary's folder until one holds Content/particles/name.
    /// </summary>
    static string ContentFile(string name)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Content", "particles", name)))
            dir = dir.Parent;
        return Path.Combine(dir.FullName, "Content", "particles", name);
    }

    [Fact]
    public void FrequencySpawnsOverTimeAndStopsWhenEmitIsOff()
    {
        var parent = new Container();
        var emitter = Make(parent, "{frequency: 0.1, lifetime: {min: 1, max: 1}}");

        // With a frequency of 0.1 s, the first 0.05 s update spawns one particle. The next 0.3 s
        // adds three more, making four, and none has reached its 1 s lifetime.
        emitter.Update(0.05f);
        Assert.Single(parent.Children);
        emitter.Update(0.3f);
        Assert.Equal(4, parent.Children.Count);

        emitter.Emit = false;
        // With `Emit` off no more are spawned. At 0.85 s all four are still alive, and after
        // another second every one has passed its lifetime and been removed.
        emitter.Update(0.5f);
        Assert.Equal(4, parent.Children.Count);
        emitter.Update(1f);
        Assert.Empty(parent.Children);
    }

    [Fact]
    public void AlphaFollowsConfigOverLife()
    {
        var parent = new Container();
        var emitter = Make(parent, "{frequency: 10, lifetime: {min: 2, max: 2}, alpha: {start: 1, end: 0}}");
        // A frequency of 10 s keeps this to one particle. Over its 2 s lifetime the alpha falls
        // from 1 to 0, so at 0.5 s it is 0.75 and at 1.5 s it is 0.25.
        emitter.Update(0.5f);
        var particle = (Sprite)parent.Children[0];
        Assert.Equal(0.75f, particle.Alpha, 3);
        emitter.Update(1f);
        Assert.Equal(0.25f, particle.Alpha, 3);

        var steppedParent = new Container();
        var stepped = Make(steppedParent, "{frequency: 10, lifetime: {min: 1, max: 1}, alpha: {isStepped: true, list: [{value: 0.2, time: 0}, {value: 0.9, time: 0.5}, {value: 0.4, time: 1}]}}");
        // A stepped list holds each value until the next time point. At 0.4 of a 1 s life the
        // alpha is still 0.2, and at 0.6, past the 0.5 point, it is 0.9.
        stepped.Update(0.4f);
        Assert.Equal(0.2f, ((Sprite)steppedParent.Children[0]).Alpha, 3);
        stepped.Update(0.2f);
        Assert.Equal(0.9f, ((Sprite)steppedParent.Children[0]).Alpha, 3);
    }

    [Fact]
    public void PlayOnceAndDestroyCallsBackOnceAndLeavesItsParent()
    {
        var parent = new Container();
        var emitter = Make(parent, "{frequency: 1, emitterLifetime: 0.1, particlesPerWave: 3, lifetime: {min: 0.5, max: 0.5}, emit: false}");
        int calls = 0;
        // The config has `emit` false, so only `PlayOnceAndDestroy` starts the wave. Its first
        // update spawns all three particles of the wave, and twenty more updates of 0.1 s must
        // leave the callback count at one.
        emitter.PlayOnceAndDestroy(() => calls++);

        emitter.Update(0.016f);
        Assert.Equal(3, parent.Children.Count);
        for (int i = 0; i < 20; i++)
            emitter.Update(0.1f);

        Assert.Equal(1, calls);
        Assert.Empty(parent.Children);
    }

    [Fact]
    public void GameParticleFilesLoadAndPlay()
    {
        // Every JSON file in the particles folder must build an `EmitterConfig` without throwing.
        foreach (var file in Directory.GetFiles(Path.GetDirectoryName(ContentFile("particle_emitter_smoke_01.json")), "*.json"))
            new EmitterConfig(JToken.Parse(File.ReadAllText(file)));

        // LevelSelectScene pre-warms the smoke with one 4000 s step: only the particles still alive remain.
        var smokeLayer = new Container();
        var smoke = Make(smokeLayer, File.ReadAllText(ContentFile("particle_emitter_smoke_01.json")));
        smoke.Update(4000f);
        // A range rather than an exact count, because the survivors of the long step vary.
        Assert.InRange(smokeLayer.Children.Count, 11, 17);

        // The menu stars spawn inside the spawnRect the scene sets after creating the emitter.
        var starLayer = new Container();
        var stars = Make(starLayer, File.ReadAllText(ContentFile("particle_stars_menu_background_00.json")));
        stars.spawnRect = new Rectangle(100, 0, 50, 30);
        stars.Update(1f);
        Assert.NotEmpty(starLayer.Children);
        // The rectangle's edges count as inside, so X may run from 100 to 150 and Y from 0 to 30.
        Assert.All(starLayer.Children, p => Assert.True(p.X >= 100 && p.X <= 150 && p.Y >= 0 && p.Y <= 30));
    }
}
