using System;
using System.Linq;
using EngineHost;
using Xunit;

/// <summary>
/// A level as the engine loads one, for the tests: managers, a pathfinding grid, the player and the prefabs the level's
/// scripts spawn. Each test adds its enemies, nodes, lights and props, then calls Start. Also the builders and input
/// helpers the tests share.
/// </summary>
static class Level
{
    public static uint Player;
    public static PlayerControllerComponent PC;

    public static void Build()
    {
        Build<PlayerControllerComponent>();
    }

    /// <summary>The level with the given player script (the tutorial's player derives from the controller).</summary>
    public static void Build<TPlayer>() where TPlayer : PlayerControllerComponent
    {
        Engine.Reset();
        Engine.Prefabs["Instances/Pause Menu"] = Engine.Prefabs["Instances/Lose Screen"] = Engine.Prefabs["Instances/Win Screen"] = id => { };
        Engine.Prefabs["Instances/Menu Button"] = id => Engine.AddComponent<ButtonComponent>(id);
        Engine.Prefabs["Instances/HowToPlay"] = id => Engine.AddComponent<ButtonComponent>(Engine.CreateEntity("HowToExit", id));
        Engine.Prefabs["Instances/Pincer"] = Engine.Prefabs["Instances/Boom Particle"] = id => { };
        Engine.Prefabs["Instances/Claw"] = id =>
        {
            Template claw = Engine.AddComponent(id, "Projectile");
            claw.GetType().GetField("attackTime").SetValue(claw, 0.2f);
        };
        Engine.Prefabs["Instances/DialogueUI"] = id => Engine.AddComponent<DialogueComponent>(id);
        Engine.Prefabs["ImpactVFX"] = id => Engine.AddComponent<ImpactVFX>(id);
        Engine.Prefabs["PickUp"] = id => Engine.AddComponent<PickupItem>(id);
        Engine.PrefabAssets[0] = "DeathDrop";
        Engine.Prefabs["DeathDrop"] = id => Engine.AddComponent<Component_EnemyDeathDrop>(id);

        uint level = Engine.CreateEntity("Level");
        Engine.AddComponent<MapComponent>(level);
        Engine.AddComponent<Enemy_Manager>(level);
        Engine.AddComponent<Throwable_Manager>(level);
        // Its Start also clears the bubble-hiding flag a lost or won level leaves set.
        Engine.AddComponent<DialogueManager>(level);
        var grid = Engine.AddComponent<PathfinderGridGraph>(level);
        grid.mMin = new Vector2(-10, -10);
        grid.mMax = new Vector2(10, 10);
        grid.mDetail = 2;

        Player = Engine.CreateEntity("Player");
        Body(Player, 0.4f, 10, Physics.CollisionLayer.PLAYER);
        PC = Engine.AddComponent<TPlayer>(Player);
        Engine.AddComponent<AnimatorAccessComponent>(Engine.CreateEntity("Player Mesh", Player));
        Engine.CreateEntity("Arrow", Player);
        GameUI.active = true;
    }

    /// <summary>The rigid body and circle collider the scene data gives an entity.</summary>
    public static void Body(uint e, float radius, float drag, Physics.CollisionLayer layer)
    {
        Entity en = Engine.Get(e);
        en.Radius = radius;
        en.Drag = drag;
        en.Layer = (int)layer;
    }

    public static T Enemy<T>(float x, float y) where T : Component_Enemy
    {
        return Enemy<T>(Engine.CreateEntity("Enemy", Engine.None, new Vector3(x, y, 0)));
    }

    /// <summary>An enemy's body, script and child parts on the entity (also an enemy prefab's contents).</summary>
    public static T Enemy<T>(uint e) where T : Component_Enemy
    {
        Body(e, 0.4f, 5, Physics.CollisionLayer.ENEMY);
        T enemy = Engine.AddComponent<T>(e);
        Engine.AddComponent<AnimatorAccessComponent>(Engine.CreateEntity("Enemy Mesh", e));
        Engine.AddComponent<Component_EnemyFOV>(Engine.CreateEntity("FOV", e));
        return enemy;
    }

    public static void Node(int index, float x, float y)
    {
        Engine.AddComponent<Component_PatrolNode>(Engine.CreateEntity("Node", Engine.None, new Vector3(x, y, 0))).mNodeIndex = index;
    }

    /// <summary>A lit point light of the given reach with its trigger volume.</summary>
    public static LightComponentCS Light(float x, float y, float radius, uint parent = Engine.None)
    {
        uint e = Engine.CreateEntity("Light", parent, new Vector3(x, y, 0));
        Body(e, radius, 0, Physics.CollisionLayer.LIGHTTRIGGERS);
        Engine.Get(e).IsTrigger = true;
        Engine.Get(e).Light = new LightState { Intensity = 45, Distance = radius * 3 };
        return Engine.AddComponent<LightComponentCS>(e);
    }

    public static Component_Throwable Crate(float x, float y)
    {
        uint e = Engine.CreateEntity("Crate", Engine.None, new Vector3(x, y, 0));
        Body(e, 0.4f, 3, Physics.CollisionLayer.THROWABLE);
        return Engine.AddComponent<Component_Throwable>(e);
    }

    public static void MovePlayer(float x, float y)
    {
        Engine.Get(Player).Position = new Vector3(x, y, 0);
    }

    public static Vector3 At(Template t)
    {
        return Engine.GlobalPosition(Engine.Get(t.goId));
    }

    public static bool Anim(Component_Enemy enemy, string value)
    {
        return Engine.Get(enemy.mChildAnimator.goId).AnimatorValues.TryGetValue(value, out bool v) && v;
    }

    /// <summary>Script components of type T on new entities with these names (widgets the scene data holds).</summary>
    public static void Ui<T>(params string[] names) where T : Template
    {
        foreach (string name in names)
            Engine.AddComponent<T>(Engine.CreateEntity(name));
    }

    public static Entity Named(string name)
    {
        return Engine.Entities.Values.Single(e => e.Name == name);
    }

    /// <summary>The transition screen the scripts spawn before a map load: its widgets, then its script.</summary>
    public static void TransitionPrefab()
    {
        Engine.Prefabs["SpiderTransitionScreen"] = root =>
        {
            foreach (string part in new[] { "SpiderTransition1", "SpiderTransition2", "SpiderTransition3", "SpiderTransitionAni" })
                Engine.AddComponent<EmptyComponent>(Engine.CreateEntity(part, root));
            Engine.AddComponent<SpiderTransition>(root);
        };
    }

    /// <summary>The yes/no dialog the menus spawn before quitting or leaving a level.</summary>
    public static void ConfirmationPrefab()
    {
        Engine.Prefabs["Instances/Confirmation"] = root =>
        {
            Engine.AddComponent<Menu_AYSAnimationYL>(root);
            Engine.AddComponent<EmptyComponent>(Engine.CreateEntity("Confirm Text", root));
            Engine.AddComponent<EmptyComponent>(Engine.CreateEntity("Confirm Descript", root));
            Engine.AddComponent<ButtonComponent>(Engine.CreateEntity("Confirm Yes", root));
            Engine.AddComponent<ButtonComponent>(Engine.CreateEntity("Confirm No", root));
        };
    }

    /// <summary>Hovers the button long enough for it to take clicks, then clicks it.</summary>
    public static void Click(uint button)
    {
        Engine.Hovered = button;
        Engine.Frames(20);
        Tap(Input.KeyCode.MOUSE_LEFT);
        Engine.Hovered = Engine.None;
    }

    public static void Tap(Input.KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
        Engine.Release(key);
        Engine.Frame();
    }

    public static void ToNightmare()
    {
        Tap(Input.KeyCode.SPACE);
        Engine.Frames(40);
        Assert.Equal(ePlayerState.Nightmare, PlayerControllerComponent.GetCurrState());
    }

    /// <summary>
    /// Runs frames until the condition holds (false if it does not within max frames). Each frame the enemies'
    /// animations end as their events would: the engine calls those script methods from the clips, the stand-in has no
    /// clips, so here they end on the frame after they start.
    /// </summary>
    public static bool Run(Func<bool> condition, int max = 900)
    {
        for (int i = 0; i < max && !condition(); ++i)
        {
            foreach (Component_Enemy e in GOList.allGo.SelectMany(go => go.allComponent.OfType<Component_Enemy>()).ToList())
            {
                if (e.GetCurrentState() == eEnemyState.AggroPause && Anim(e, "isAggroPause"))
                    e.StopAggroPause();
                if (e.GetCurrentState() == eEnemyState.PanicPause && Anim(e, "isPanicPause"))
                    e.StopPanicPause();
                if (e.GetCurrentState() == eEnemyState.Attack && Anim(e, "isAttack"))
                {
                    e.TriggerAttack();
                    e.StopAttack();
                }
                if (Anim(e, "isHop"))
                    e.StopHop();
            }
            Engine.Frame();
        }
        return condition();
    }

    public static void Run(int frames)
    {
        int n = 0;
        Run(() => n++ >= frames, frames + 1);
    }
}
