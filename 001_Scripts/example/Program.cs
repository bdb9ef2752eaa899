// The script side's start: the game's scripts run on the engine stand-in (stubs/EngineHost) with two small scenes
// built in code; frames run while keys are pressed, and what the scripts make the engine do is printed.
using System;
using EngineHost;

static class Program
{
    static void Main()
    {
        // The internal calls are registered here, before any script method runs.
        Engine.Reset();
        // Echo prints each engine event as it happens, which is how the script side's effects show
        // up in the output.
        Engine.Echo = true;
        Run();
    }

    /// <summary>
    /// Entities are made at z = 0; Engine.None as parent makes a root entity.
    /// </summary>
    static uint Make(string name, uint parent = Engine.None, float x = 0, float y = 0)
    {
        return Engine.CreateEntity(name, parent, new Vector3(x, y, 0));
    }

    static void Run()
    {
        // Engine data: the map list, what each map holds, and the prefabs the scripts spawn.
        Engine.Maps.AddRange(new[] { "Cutscene", "Level" });
        Engine.Scenes["Cutscene"] = () =>
        {
            Engine.AddComponent<CutsceneCameraControllerComponent>(Make("CutsceneCamera"));
            Engine.AddComponent<EmptyComponent>(Make("EscToolTip"));
            Engine.AddComponent(Make("Speaker"), "SoundTestComponent");
            Engine.AddComponent<Cloning>(Make("Cloner")).count = 2;
        };
        Engine.Scenes["Level"] = () =>
        {
            var grid = Engine.AddComponent<PathfinderGridGraph>(Make("Grid"));
            grid.mMin = new Vector2(0, 0);
            grid.mMax = new Vector2(5, 5);
            grid.mDetail = 1;
            Entity rock = Engine.Get(Make("Rock", Engine.None, 2.5f, 2.5f));
            rock.Radius = 1.2f;
            rock.Obstacle = true;
            Engine.AddComponent(Make("Pathfinder"), "PathfinderComponent");
            Engine.AddComponent<LightSpinningComponent>(Make("Lamp")).speed = 90;
            Engine.AddComponent<UIComponent>(Make("Menu"));
        };
        // A prefab maps a name to a builder that fills the root entity the engine spawned for it.
        Engine.Prefabs["Instances/Clone"] = root => Engine.AddComponent<EmptyComponent>(root);
        Engine.Prefabs["SpiderTransitionScreen"] = root =>
        {
            // The four parts are made as children of the spawned root before SpiderTransition is
            // added to that root.
            foreach (string part in new[] { "SpiderTransition1", "SpiderTransition2", "SpiderTransition3", "SpiderTransitionAni" })
                Engine.AddComponent<EmptyComponent>(Make(part, root));
            Engine.AddComponent<SpiderTransition>(root);
        };

        Console.WriteLine("== map Cutscene");
        Engine.LoadMap("Cutscene");
        Engine.Frames(5);
        Console.WriteLine("== Space (sound test), then P (cloning on)");
        Tap(Input.KeyCode.SPACE);
        Tap(Input.KeyCode.P);
        Engine.Frames(4);
        Console.WriteLine("== Escape twice (skip the cutscene), then the transition runs and the next map loads");
        Tap(Input.KeyCode.Escape);
        Tap(Input.KeyCode.Escape);
        // Stops as soon as the map changes; the 400-frame cap ends the wait if it never does.
        for (int i = 0; i < 400 && Engine.CurrentMap == "Cutscene"; ++i)
            Engine.Frame();
        // One more frame, so the newly loaded map runs once before W is held.
        Engine.Frame();
        Console.WriteLine("== holding W for 30 frames");
        Engine.Press(Input.KeyCode.W);
        Engine.Frames(30);
        Engine.Release(Input.KeyCode.W);

        Console.WriteLine("== engine state after " + Engine.FrameCount + " frames");
        Console.WriteLine("  map " + Engine.CurrentMap + ", " + GOList.allGo.Count + " objects in GOList, " + Engine.Entities.Count + " entities");
        Console.WriteLine("  ambient " + Engine.AmbientColor + ", lens glare " + Engine.LensGlare + ", perspective " + Engine.Perspective);
        foreach (Entity en in Engine.Entities.Values)
            Console.WriteLine("  " + en.Name + ": position " + en.Position + ", rotation " + en.Rotation);
    }

    /// <summary>
    /// The key is down for exactly one frame and up on the next, so scripts see both the press and
    /// the release.
    /// </summary>
    static void Tap(Input.KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
        Engine.Release(key);
        Engine.Frame();
    }
}
