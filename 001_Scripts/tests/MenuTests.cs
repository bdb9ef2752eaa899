using System.Linq;
using EngineHost;
using Xunit;

/// <summary>
/// The title and main menus through the real scripts on the engine stand-in: the menu map as the engine loads it,
/// driven with the mouse (hovering sets the entity the renderer picks) and keys.
/// </summary>
public class MenuTests
{
    static readonly string[] maps = { "Intro", "Gym", "Level 1", "Level 2", "Level 3", "Outro" };

    public MenuTests()
    {
        Engine.Reset();
        Engine.Maps.AddRange(maps);
        Level.TransitionPrefab();
        Level.ConfirmationPrefab();
        Engine.Scenes[Engine.MainMenuMap] = MenuScene;
        CollectibleManager.mAllCollectibles.Clear();
    }

    /// <summary>The menu map of the new menu: the panels, their widgets and buttons, and the camera points.</summary>
    static void MenuScene()
    {
        Level.Ui<EmptyComponent>("Options_VolumeString", "EscToolTip", "mouse", "MT", "MTClick", "MTBlank", "MMTitle", "ControlTitle",
            "Control_HTP", "OptionsTitle", "MasterVolumeTitle", "LevelSelectTitle", "CreditsTitle", "CreditsLogo",
            "Article01", "Article02", "Article03", "Article05", "Article06", "Article07", "Article08");
        // The options title sits 1 above its panel's origin and is drawn twice as wide.
        Level.Named("OptionsTitle").Position = new Vector3(0, 1, 0);
        Level.Named("OptionsTitle").Widget(0).Scale = new Vector2(2, 1);
        for (int i = 0; i < 6; ++i)
            Engine.AddComponent<EmptyComponent>(Engine.CreateEntity("MM_P" + i, Engine.None, new Vector3(3 * (i % 3), -3 * (i / 3), 0)));
        Level.Ui<ButtonComponent>("MM_StartButton", "MM_OptionsButton", "MM_ControlsButton", "MM_CreditsButton", "MM_ExitButton",
            "Control_BackButton", "Options_BackButton", "Options_PlusVolumeButton", "Options_MinusVolumeButton", "LevelSelect_BackButton",
            "LevelSelect_Intro", "LevelSelect_PeerlessWhispers", "LevelSelect_FadedScreams", "LevelSelect_LockdownAnguish",
            "LevelSelect_Outro", "LevelSelect_Foreshadows", "Credits_BackButton");
        Engine.AddComponent<Menu_TitleAnimationYL>(Engine.CreateEntity("Title"));
        Engine.AddComponent<Menu_MMAnimationYL>(Engine.CreateEntity("Main"));
        Engine.AddComponent<Menu_ControlsAnimationYL>(Engine.CreateEntity("Controls"));
        Engine.AddComponent<Menu_OptionsAnimationYL>(Engine.CreateEntity("Options"));
        Engine.AddComponent<Menu_LevelSelectAnimationYL>(Engine.CreateEntity("LevelSelect"));
        Engine.AddComponent<Menu_CreditsAnimationYL>(Engine.CreateEntity("Credits"));
        Engine.AddComponent<MainMenuYL>(Engine.CreateEntity("MainMenu"));
    }

    static void Click(string button) { Level.Click(Level.Named(button).Id); }

    static AudioEvent Music(string name) { return Engine.AudioEvents.Values.Single(e => e.Name == name); }

    /// <summary>From the map's start to the title, then two clicks: one ends the title's intro, one passes the title.</summary>
    static void ToMainMenu()
    {
        Engine.Frames(60);
        Level.Tap(Input.KeyCode.MB_1);
        Level.Tap(Input.KeyCode.MB_1);
        Engine.Frames(120);
    }

    [Fact]
    public void TitleClickLeadsToTheMainMenuWhereStartAndALevelLoadThatMap()
    {
        Engine.LoadMap(Engine.MainMenuMap);
        ToMainMenu();
        Assert.True(Music("/MenuMusic").Playing);
        // The camera has panned from the title's point to the main menu's.
        Assert.Equal(3f, Engine.CameraPosition.x, 1);

        Click("MM_StartButton");
        Click("LevelSelect_PeerlessWhispers");
        Assert.Contains(Engine.Events, e => e.StartsWith("spawn SpiderTransitionScreen"));
        Engine.Frames(160);
        Assert.Equal("Level 1", Engine.CurrentMap);
        Assert.Single(Engine.Events, e => e.StartsWith("map load"));
    }

    [Fact]
    public void HoveringAButtonFlashesTheLensGlareForAMoment()
    {
        Engine.LoadMap(Engine.MainMenuMap);
        ToMainMenu();
        Engine.Hovered = Level.Named("MM_OptionsButton").Id;
        Engine.Frame();
        Assert.True(Engine.LensGlare > 0.15f);
        Engine.Frames(30);
        Assert.Equal(0f, Engine.LensGlare);
    }

    [Fact]
    public void OptionsPanelMovesItsWidgetsAndItsPlusButtonRaisesTheVolume()
    {
        // On a 600 px high screen the menu scales its widgets, the Escape tooltip's too, by 0.9.
        Engine.ScreenCenter = new Vector2(400, 300);
        Engine.LoadMap(Engine.MainMenuMap);
        Assert.Equal(new Vector3(3, -3, 0), Level.Named("Options").Position);
        Assert.Equal(new Vector3(3, -2, 0), Level.Named("OptionsTitle").Position);
        Assert.Equal(new Vector2(1.8f, 0.9f), Level.Named("OptionsTitle").Widget(0).Scale);
        Assert.Equal(new Vector2(0.9f, 0.9f), Level.Named("EscToolTip").Widget(0).Scale);

        Click("Options_PlusVolumeButton");
        Assert.Equal(6, Audio.CurrentVolume);
        Assert.Equal("6", Level.Named("Options_VolumeString").Widget(0).Text);
        Assert.Equal(0.6f, Engine.Volume, 5);
        Assert.Contains("play1shot Sounds/SFX/UI Sounds/UI_Select.oga", Engine.Events);
    }

    [Fact]
    public void EscapeOnTheTitleAsksFirstAndQuitsOnlyOnYes()
    {
        Engine.LoadMap(Engine.MainMenuMap);
        Engine.Frames(60);
        Level.Tap(Input.KeyCode.Escape);
        Assert.False(Level.Named("Title").Active);
        Click("Confirm No");
        Assert.True(Level.Named("Title").Active);
        Assert.False(Engine.QuitRequested);

        Level.Tap(Input.KeyCode.Escape);
        Click("Confirm Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ControlsPanelSlidesInAndEscapeGoesBackToTheMainMenu()
    {
        Engine.LoadMap(Engine.MainMenuMap);
        ToMainMenu();
        Click("MM_ControlsButton");
        Engine.Frames(120);
        // Everything moves so the controls panel, placed at (-3,-3), sits at the origin.
        Assert.Equal(0f, Level.Named("Controls").Position.x, 1);
        Assert.Equal(0f, Level.Named("Controls").Position.y, 1);

        Level.Tap(Input.KeyCode.Escape);
        Engine.Frames(120);
        Assert.Equal(0f, Level.Named("Main").Position.y, 1);
    }

    [Fact]
    public void CreditsPlayTheCreditsTrackAndScrollTheTitleUntilBack()
    {
        Engine.LoadMap(Engine.MainMenuMap);
        Engine.Frame();
        // Until the credits run, the title stays on its panel, which the menu has moved off the title screen.
        Assert.Equal(Level.Named("Credits").Position, Level.Named("CreditsTitle").Position);
        ToMainMenu();
        Click("MM_CreditsButton");
        Assert.Equal(1f, Music("/MenuMusic").Params["Credits"]);
        Engine.Frames(60);
        // The title starts below the screen and scrolls up a tenth of a unit a second.
        Assert.InRange(Level.Named("CreditsTitle").Position.y, -1.1f, -0.9f);

        Click("Credits_BackButton");
        Assert.Equal(0f, Music("/MenuMusic").Params["Credits"]);
    }

    [Fact]
    public void CollectedItemIsRevealedAsAnArticleInTheMenu()
    {
        Level.Build();
        uint item = Engine.CreateEntity("Collectible", Engine.None, new Vector3(3, 0, 0));
        Engine.Get(item).Radius = 0.5f;
        Engine.Get(item).IsTrigger = true;
        Engine.AddComponent<CollectibleItem>(item).collectibleID = 0;
        Level.Ui<EmptyComponent>("text", "image", "main", "access");
        Level.Ui<ButtonComponent>("back");
        Engine.AddComponent<CollectibleUI>(Engine.CreateEntity("Collectibles"));
        Engine.StartAll();
        Engine.Press(Input.KeyCode.D);
        Engine.Frames(60);
        Assert.Null(Engine.Get(item));
        Assert.Equal(new[] { 0 }, CollectibleManager.mAllCollectibles);
        // The level's collectible list shows its notice and names the find on its first entry.
        Assert.True(Level.Named("access").Active);
        Assert.Contains(Engine.Entities.Values, e => e.Widget(0).Text == "Collectible Found 0");
        // The level's dialogue data opens the list through the script's private ShowUI.
        Engine.DialogueCalls["Collectibles"] = new[] { "ShowUI" }.ToList();
        Engine.PlayDialogue("Collectibles");
        Assert.True(Level.Named("main").Active);

        // The article of item 0 burns in on the title; the others stay at the start cutoff.
        Engine.Scenes[Engine.MainMenuMap] = MenuScene;
        Engine.LoadMap(Engine.MainMenuMap);
        Engine.Frames(120);
        Assert.True((float)Level.Named("Article01").Material(0).Uniforms["cutoff"] > 0.2f);
        Assert.Equal(0.16f, Level.Named("Article02").Material(0).Uniforms["cutoff"]);
    }

    [Fact]
    public void OldMenuShowsOnSpaceAndItsLevelListLoadsTheChosenMap()
    {
        Engine.SceneNames.AddRange(maps.Select(m => m + " scene"));
        Engine.Prefabs["Instances/Menu Button"] = id => Engine.AddComponent<ButtonComponent>(id);
        Engine.Prefabs["blood"] = id => Engine.AddComponent<UIParticleComponent>(id);
        Level.Ui<EmptyComponent>("Volume Value", "Title Image", "mouse", "Menu", "Level Select", "Credits", "Options", "Click Start",
            "panelBottom", "panelTop", "HowToPlay");
        Level.Ui<ButtonComponent>("Level Select Button", "Credits Button", "Options Button", "Exit Button", "How To Play Button");
        Engine.AddComponent<MainMenu>(Engine.CreateEntity("MainMenu"));
        Engine.StartAll();
        Assert.False(Level.Named("Menu").Active);

        Engine.Frames(30);
        Level.Tap(Input.KeyCode.Space);
        Assert.True(Level.Named("Menu").Active);
        Click("Level Select Button");
        Assert.True(Level.Named("Level Select").Active);

        uint level3 = Engine.Entities.Values.Single(e => e.Widgets.TryGetValue(1, out Widget w) && w.Text == "Level 3 scene").Id;
        Level.Click(level3);
        Engine.Frames(160);
        Assert.Equal("Level 3", Engine.CurrentMap);
    }
}
