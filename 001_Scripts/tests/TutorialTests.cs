/*
 * Builds small scripted levels, attaches the level-script components, maps dialogue names to the
 * step methods they call, then presses keys, runs frames and checks player position, UI activity
 * and the Moirai values the scripts set. Each test builds every entity and fills
 * Engine.DialogueCalls before calling Engine.StartAll, and plays dialogues only after that. Scene,
 * Trigger and Lamp are shared builders that the two tests combine with their own UI names and
 * triggers.
 */
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using Xunit;

/// <summary>
/// The scripted levels through the real scripts on the engine stand-in. Their step methods have no C# caller: the
/// engine's dialogue flow calls them by name when it reaches a label, which the tests do with Engine.PlayDialogue.
/// </summary>
public class TutorialTests
{
    /// <summary>A scripted level: the tutorial player with its camera, the camera handler, and tagged enemies.</summary>
    static void Scene(params string[] enemyTags)
    {
        Level.Build<Scripted_TutorialPlayer>();
        Engine.AddComponent<CameraControllerComponent>(Level.Player);
        Engine.AddComponent<CamHandler>(Engine.CreateEntity("CamHandler"));
        Level.Node(0, -20, 10);
        // Enemies are spaced 8 units apart from x = -20 in tag order, so five tags put them at
        // -20, -12, -4, 4 and 12.
        for (int i = 0; i < enemyTags.Length; ++i)
            Engine.AddComponent<Scripted_EnemyTag>(Level.Enemy<Component_Enemy>(-20 + 8 * i, 10).goId).mScriptedTag = enemyTags[i];
    }

    /// <summary>
    /// Makes a 0.5-radius trigger entity at (x, 0, 0) carrying the given script tag, and returns
    /// its id so a test can check whether it is still active.
    /// </summary>
    static uint Trigger(string tag, float x)
    {
        uint e = Engine.CreateEntity("Trigger " + tag, Engine.None, new Vector3(x, 0, 0));
        Engine.Get(e).Radius = 0.5f;
        Engine.Get(e).IsTrigger = true;
        Engine.AddComponent<Scripted_TriggerEvents>(e).mScriptedTag = tag;
        return e;
    }

    /// <summary>
    /// A destructible lamp at (-20, -10) with two child entities created under it, "Unbroken
    /// Object" holding the light and "Broken Object".
    /// </summary>
    static uint Lamp(string name)
    {
        uint lamp = Engine.CreateEntity(name, Engine.None, new Vector3(-20, -10, 0));
        Engine.AddComponent<Component_Destructible>(lamp);
        Engine.AddComponent<LightComponentCS>(Engine.CreateEntity("Unbroken Object", lamp));
        Engine.AddComponent<EmptyComponent>(Engine.CreateEntity("Broken Object", lamp));
        return lamp;
    }

    [Fact]
    public void TutorialStepsLockThePlayerThenLetItWalkThroughItsTriggerIntoTheLightSettingMoirai()
    {
        Scene("FirstDeadWorker", "RunawayWorker", "TopAggroWorker", "BottomAggroWorker", "GrandPriest");
        Lamp("light_Lamp_ToBreak");
        Lamp("light_Lamp_ToOn");
        Level.Ui<EmptyComponent>("Tutorial_Atk", "Tutorial_Move", "Tutorial_LightWarning", "Tutorial_Transform", "Tutorial_Grab", "Tutorial_ChewHold",
            "Tutorial_Throw", "Tutorial_HealthBurn", "Tutorial_Skip");
        uint grabTrigger = Trigger("EnablePlayerGrab", 2);
        Level.Light(5, 0, 1);
        Engine.AddComponent<Scripted_TutorialEvents>(Engine.CreateEntity("Tutorial"));
        // Each DialogueCalls entry lists the step methods that PlayDialogue calls, in order, for
        // that dialogue name.
        Engine.DialogueCalls["Dialogue_Tutorial_Start"] = new List<string> { "TutorialStart" };
        Engine.DialogueCalls["Dialogue_Tutorial_WorkerOne_Move"] = new List<string> { "EnablePlayerMove", "CheckPlayerEnterLight" };
        Engine.StartAll();

        Engine.PlayDialogue("Dialogue_Tutorial_Start");
        // D is pressed and never released, so it stays held through the rest of the test,
        // including after the player is unlocked.
        Engine.Press(Input.KeyCode.D);
        Engine.Frames(30);
        // Thirty frames with D held leave x at 0, which shows that TutorialStart locked movement.
        Assert.Equal(0f, Engine.Get(Level.Player).Position.x);
        Assert.False(Level.Named("Tutorial_Move").Active);

        // EnablePlayerMove and CheckPlayerEnterLight run here, so the held D now walks the player
        // right, first into the trigger at x = 2 and then into the light at x = 5.
        Engine.PlayDialogue("Dialogue_Tutorial_WorkerOne_Move");
        Assert.True(Level.Named("Tutorial_Move").Active);
        Engine.Frames(30);
        // Reaching the grab trigger sets CanGrab and deactivates the trigger, so it cannot fire a
        // second time.
        Assert.True(Engine.MoiraiValues["CanGrab"]);
        Assert.False(Engine.Get(grabTrigger).Active);
        // The key is absent rather than false until the player first reaches the light.
        Assert.False(Engine.MoiraiValues.ContainsKey("PlayerInLight"));
        Engine.Frames(20);
        Assert.True(Engine.MoiraiValues["PlayerInLight"]);
        Engine.Frames(40);
        // Forty more frames carry the player past the light, and the value flips back to false.
        Assert.False(Engine.MoiraiValues["PlayerInLight"]);
    }

    [Fact]
    public void FinalLevelIntroIsSkippedByHoldingSpaceAndTheFinaleKillsAllButThePriestWhoSpeaks()
    {
        Scene("GrandPriest", "Worker");
        Level.Ui<EmptyComponent>("Tooltip_Event_Skip");
        Trigger("Finale", 2);
        Engine.AddComponent<Component_PatrolNode>(Engine.CreateEntity("Node", Engine.None, new Vector3(-20, 12, 0))).mPathIndex = 13;
        Engine.AddComponent<Scripted_Level3Events>(Engine.CreateEntity("Level3"));
        Engine.DialogueCalls["Level3_Intro"] = new List<string> { "IntroMagicCarpet" };
        Engine.DialogueCalls["Level3_Resume"] = new List<string> { "CamToPlayer", "ResumeActions" };
        Engine.StartAll();

        Engine.PlayDialogue("Level3_Intro");
        // Space is held for 130 frames in all: the skip tooltip is checked after 60, and SkipIntro
        // after release.
        Engine.Press(Input.KeyCode.SPACE);
        Engine.Frames(60);
        Assert.True(Level.Named("Tooltip_Event_Skip").Active);
        Engine.Frames(70);
        Engine.Release(Input.KeyCode.SPACE);
        Assert.True(Engine.MoiraiValues["SkipIntro"]);

        Engine.PlayDialogue("Level3_Resume");
        // After the resume steps, holding D walks the player into the Finale trigger at x = 2.
        Engine.Press(Input.KeyCode.D);
        Engine.Frames(60);
        // Index 0 is taken as the GrandPriest and index 1 as the Worker, which relies on
        // GOList.allGo listing enemies in their creation order.
        Component_Enemy[] enemies = GOList.allGo.SelectMany(go => go.allComponent.OfType<Component_Enemy>()).ToArray();
        Assert.Equal(eEnemyState.Dead, enemies[1].GetCurrentState());
        Assert.NotEqual(eEnemyState.Dead, enemies[0].GetCurrentState());
        // The priest's bubble shows its first closing line under its name.
        Entity bubble = Engine.Get(enemies[0].dialogue.goId);
        // Widget 1 holds the speaker name followed by " : ", and widget 2 holds the line itself.
        Assert.Equal(enemies[0].mName + " : ", bubble.Widget(1).Text);
        Assert.Equal("This... cannot be...", bubble.Widget(2).Text);
    }
}
