/*
 * Drives the title screen and the menu panels of one scene. Start looks up the scene's objects by
 * name, wires the button actions, spawns the level, exit and volume buttons plus particle
 * children, then hides every panel. Update runs a timed intro on a shared timer: the title card
 * zooms in and a prompt appears, and after Space the menu shows while the title shrinks and the
 * letterbox panels slide away. The Show methods make one panel active and record it in currState,
 * which Escape reads to decide between quitting and reloading the menu scene.
 */
using System;

public class MainMenu : Template
{
    private enum MenuState
    {
        InMainMenu = 0,
        InCredits = 1,
        InLevelSelect = 2,
        InOptions = 3,
        InHowToPlay = 4
    }

    /// <summary>
    /// Prefab used for every button this class spawns, including the level select buttons.
    /// </summary>
    private string buttonPrefabName = "Instances/Menu Button";

    private string bloodName = "blood";

    private GameObject mouseGO;

    private GameObject mainMenuGO;
    private GameObject levelSelectGO;
    private GameObject creditsGO;
    private GameObject optionsGO;
    private GameObject howtoplayGO;

    private GameObject clickStartGO;

    private GameObject letterBoxTopGO;
    private GameObject letterBoxBottomGO;

    private GameObject titlecardGO;

    /// <summary>
    /// Which panel is open; Escape in Update uses it to choose between quitting and reloading the
    /// main menu.
    /// </summary>
    private MenuState currState;

    private string[] allMapName;
    private string[] allMapSceneName;

    /// <summary>
    /// Object id of the volume text widget, rewritten on each volume change and whenever Options
    /// opens.
    /// </summary>
    private uint VolDisplay;

    private Vector3 moveUp;
    private Vector3 moveDown;

    private Vector3 titleScaleZoomIn;
    private Vector3 titleScaleZoomOut;
    private Vector3 titleScaleZoomStart;

    private Vector3 titlePositionZoomIn;
    private Vector3 titlePositionZoomOut;

    /// <summary>
    /// Seconds of intro elapsed; it stops advancing near 4.45 and is jumped to 99 when Space skips
    /// the intro.
    /// </summary>
    private float timer = 0.0f;

    /// <summary>
    /// Static and false until the first Update sets it true, so the volume buttons ignore clicks
    /// made before then.
    /// </summary>
    public static bool clickCheck = false;

    /// <summary>
    /// True while timer is below 4.5, recomputed at the top of every Update; ShowMenu only acts
    /// while it holds.
    /// </summary>
    public static bool cutSceneMode = false;

    public MainMenu(uint e)
    : base(e)
    {
    }

    public override void Start()
    {
        GameAudioManager.Start();

        PostProcess.SetLensGlare(0.0f);

        // Negative start scale, so the title card's first blends toward (2, 2, 1) pass through
        // zero before it grows.
        titleScaleZoomStart.x = titleScaleZoomStart.y = titleScaleZoomStart.z = -1.1f;
        titleScaleZoomIn.x = 2.0f;
        titleScaleZoomIn.y = 2.0f;
        titleScaleZoomIn.z = 1.0f;
        titleScaleZoomOut.x = titleScaleZoomOut.y = titleScaleZoomOut.z = 1.0f;

        // Title card positions: centred at y 0.5 during the intro, raised to y 0.7 once the menu
        // shows.
        titlePositionZoomOut.x = 0.5f;
        titlePositionZoomOut.y = 0.7f;
        titlePositionZoomOut.z = 1.0f;
        titlePositionZoomIn.x = 0.5f;
        titlePositionZoomIn.y = 0.5f;
        titlePositionZoomIn.z = 1.0f;

        moveDown.x = moveUp.x = 0.5f;
        moveUp.y = moveDown.y = moveUp.z = moveDown.z = 3.0f;
        // The chained assignment set both y values to 3; this flips the bottom panel's target to
        // -3, leaving the top panel's at +3.
        moveDown.y = -moveDown.y;

        timer = 0.0f;

        Debug.Log("Main Menu");

        // Both arrays are read in parallel by index in SpawnLevelSelectButtons, so the scene-name
        // array must be at least as long as the map-name array.
        allMapName = Map.GetAllMapString();
        allMapSceneName = Map.GetAllMapSceneString();

        // Start and the Show methods use these objects without null checks, so each lookup must
        // find its object.
        VolDisplay = GOList.FindGameObjectName("Volume Value").goId;
        titlecardGO = GOList.FindGameObjectName("Title Image");
        mouseGO = GOList.FindGameObjectName("mouse");
        mainMenuGO = GOList.FindGameObjectName("Menu");
        levelSelectGO = GOList.FindGameObjectName("Level Select");
        creditsGO = GOList.FindGameObjectName("Credits");
        optionsGO = GOList.FindGameObjectName("Options");
        clickStartGO = GOList.FindGameObjectName("Click Start");
        letterBoxBottomGO = GOList.FindGameObjectName("panelBottom");
        letterBoxTopGO = GOList.FindGameObjectName("panelTop");
        howtoplayGO = GOList.FindGameObjectName("HowToPlay");

        titlecardGO.transform.scale = titleScaleZoomStart;

        GOList.FindGameObjectName("Level Select Button").GetComponent<ButtonComponent>().ButtonAction = ShowLevelSelect;
        GOList.FindGameObjectName("Credits Button").GetComponent<ButtonComponent>().ButtonAction = ShowCredits;
        GOList.FindGameObjectName("Options Button").GetComponent<ButtonComponent>().ButtonAction = ShowOptions;
        GOList.FindGameObjectName("Exit Button").GetComponent<ButtonComponent>().ButtonAction = Map.Quit;
        GOList.FindGameObjectName("How To Play Button").GetComponent<ButtonComponent>().ButtonAction = ShowHowToPlay;

        SpawnLevelSelectButtons();

        // Each panel gets its own Exit to Menu button; level select places it at (0.2, 0.1), the
        // other panels at (0.5, 0.2).
        SpawnExitToMenuButton(levelSelectGO.goId, 0.2f, 0.1f);
        SpawnExitToMenuButton(creditsGO.goId, 0.5f, 0.2f);
        SpawnExitToMenuButton(optionsGO.goId, 0.5f, 0.2f);
        SpawnExitToMenuButton(howtoplayGO.goId, 0.5f, 0.2f);

        // The Options panel's plus and minus buttons change Audio.CurrentVolume by one and rewrite
        // the displayed number, doing nothing until clickCheck is set.
        ButtonComponent.SpawnButton(buttonPrefabName, optionsGO.goId, () =>
        {
            if (!clickCheck) return;
            Audio.CurrentVolume++;
            UI.Widget_UpdateText(VolDisplay, 0, Audio.CurrentVolume.ToString());
        }, "+", 0.9f, 0.7f);

        ButtonComponent.SpawnButton(buttonPrefabName, optionsGO.goId, () =>
        {
            if (!clickCheck) return;
            Audio.CurrentVolume--;
            UI.Widget_UpdateText(VolDisplay, 0, Audio.CurrentVolume.ToString());
        }, "-", 0.7f, 0.7f);

        // Eighteen particle children cycle through mode i % 3, giving six each of modes 0, 1 and
        // 2.
        for (int i = 0; i < 18; i++)
        {
            uint bloodGO = InstantiateAsChild(goId, bloodName);
            var gohblood = GetComponent<UIParticleComponent>(bloodGO);
            gohblood.mode = (UIParticleComponent.ParticleState)(i % 3);

            gohblood.Reset();
        }

        // Leaves every panel hidden with the state at InMainMenu, so only the intro shows until
        // ShowMenu runs.
        HideMenu();
    }

    public override void Update()
    {
        // cutSceneMode is taken before timer changes this frame, so a Space press in the same
        // frame still sees it true and ShowMenu goes ahead.
        cutSceneMode = (timer < 4.5f);
        clickCheck = true;
        if (timer < 4.45f)
            timer += Time.deltaTime;
        // Alpha pulse: cos spans -1 to 1, so realAlpha spans -0.95 to -0.45 and the title's alpha,
        // its negation, spans 0.45 to 0.95; at timer 0 the alpha is 0.45.
        float realAlpha = -0.7f + (float)Math.Cos(timer * 4.0f) / 4.0f;


        // After a quarter second, Space skips the intro. Timer 99 falls into the timer > 4.5
        // branch below, and ShowMenu is called here because the 4.5 to 4.7 window is jumped over.
        if (timer > 0.25f &&
            Input.GetKeyDownTriggered(Input.KeyCode.Space))
        {
            timer = 99.0f;
            ShowMenu();
        }


        if (mouseGO != null)
        {
            // The cursor object follows the mouse in normalized device coordinates.
            mouseGO.transform.position = new Vector3(Input.GetMousePosNDC());
        }

        if (letterBoxBottomGO != null && letterBoxTopGO != null && titlecardGO != null && clickStartGO != null)
        {
            if (timer <= 4.3f)
            {
                clickStartGO.transform.isActive = false;
                // Each frame moves scale and position a deltaTime-sized step toward the zoom-in
                // targets, so the motion slows as it nears them.
                titlecardGO.transform.scale = MathHelper.Lerp(titlecardGO.transform.scale, titleScaleZoomIn, Time.deltaTime);
                titlecardGO.transform.position = MathHelper.Lerp(titlecardGO.transform.position, titlePositionZoomIn, Time.deltaTime * 2.0f);
            }
            // The prompt turns on once timer passes 4.3, and nothing hides it again until timer
            // exceeds 4.5, so it stays up while the intro holds near 4.45.
            if (timer > 4.3f && timer < 4.4f)
            {
                clickStartGO.transform.isActive = true;
            }
            if (timer > 4.5f && timer < 4.7f)
                ShowMenu();

            // After the skip, the title shrinks to scale 1 and rises to y 0.7, while the letterbox
            // panels drift toward y ±3 in steps a sixth the size of the title's.
            if (timer > 4.5f)
            {
                clickStartGO.transform.isActive = false;
                titlecardGO.transform.scale = MathHelper.Lerp(titlecardGO.transform.scale, titleScaleZoomOut, Time.deltaTime * 2.0f);
                titlecardGO.transform.position = MathHelper.Lerp(titlecardGO.transform.position, titlePositionZoomOut, Time.deltaTime * 2.0f);
                letterBoxBottomGO.transform.position = MathHelper.Lerp(letterBoxBottomGO.transform.position, moveDown, Time.deltaTime / 3.0f);
                letterBoxTopGO.transform.position = MathHelper.Lerp(letterBoxTopGO.transform.position, moveUp, Time.deltaTime / 3.0f);
            }
        }

        // Grey 0.75 tint, using the pulsing alpha computed above.
        var col = new Vector4(0.75f, 0.75f, 0.75f, -realAlpha);

        UI.Widget_SetColor(titlecardGO.goId, 0, col);

        // Escape quits from the main menu; from any sub-panel it reloads the main menu scene
        // instead of just switching panels.
        if (Input.GetKeyDownTriggered(Input.KeyCode.Escape))
        {
            switch (currState)
            {
                case MenuState.InMainMenu:
                    {
                        Map.Quit();
                        break;
                    }
                case MenuState.InCredits:
                case MenuState.InLevelSelect:
                case MenuState.InOptions:
                case MenuState.InHowToPlay:
                {
                    Map.LoadMainMenu();
                    break;
                }
                // Reached only by a value outside the declared states.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Used only by Start: hides all panels but leaves the title card untouched, and starts the
    /// menu music.
    /// </summary>
    private void HideMenu()
    {
        currState = MenuState.InMainMenu;

        mainMenuGO.transform.isActive = false;
        levelSelectGO.transform.isActive = false;
        creditsGO.transform.isActive = false;
        optionsGO.transform.isActive = false;
        howtoplayGO.transform.isActive = false;

        GameAudioManager.PlayMainMenuMusic();
    }

    private void ShowMenu()
    {
        // Acts only during the intro window (timer below 4.5 when Update began); at any other time
        // the call has no effect.
        if (!cutSceneMode) return;
        titlecardGO.transform.isActive = true;

        currState = MenuState.InMainMenu;

        mainMenuGO.transform.isActive = true;
        levelSelectGO.transform.isActive = false;
        creditsGO.transform.isActive = false;
        optionsGO.transform.isActive = false;
        howtoplayGO.transform.isActive = false;

        GameAudioManager.PlayMainMenuMusic();
    }

    private void ShowLevelSelect()
    {
        // Returns only when both flags are false, so the panel switches during the intro or after
        // the first Update.
        if (!clickCheck && !cutSceneMode) return;
        titlecardGO.transform.isActive = false;

        currState = MenuState.InLevelSelect;

        mainMenuGO.transform.isActive = false;
        levelSelectGO.transform.isActive = true;
        creditsGO.transform.isActive = false;
        optionsGO.transform.isActive = false;
        howtoplayGO.transform.isActive = false;

        GameAudioManager.PlayMainMenuMusic();
    }

    private void ShowCredits()
    {
        if (!clickCheck && !cutSceneMode) return;
        currState = MenuState.InCredits;

        titlecardGO.transform.isActive = false;

        mainMenuGO.transform.isActive = false;
        levelSelectGO.transform.isActive = false;
        creditsGO.transform.isActive = true;
        optionsGO.transform.isActive = false;
        howtoplayGO.transform.isActive = false;

        GameAudioManager.PlayCreditsMusic();
    }

    private void ShowOptions()
    {
        if (!clickCheck && !cutSceneMode) return;
        currState = MenuState.InOptions;

        titlecardGO.transform.isActive = false;

        mainMenuGO.transform.isActive = false;
        levelSelectGO.transform.isActive = false;
        creditsGO.transform.isActive = false;
        optionsGO.transform.isActive = true;
        howtoplayGO.transform.isActive = false;

        // Shows the current volume on opening, because the plus and minus buttons only refresh the
        // text after a change.
        UI.Widget_UpdateText(VolDisplay, 0, Audio.CurrentVolume.ToString());

        GameAudioManager.PlayMainMenuMusic();
    }

    /// <summary>
    /// Switches panels without checking either flag, unlike the other panel methods.
    /// </summary>
    private void ShowHowToPlay()
    {
        currState = MenuState.InHowToPlay;

        titlecardGO.transform.isActive = false;

        mainMenuGO.transform.isActive = false;
        levelSelectGO.transform.isActive = false;
        creditsGO.transform.isActive = false;
        optionsGO.transform.isActive = false;
        howtoplayGO.transform.isActive = true;


        GameAudioManager.PlayMainMenuMusic();
    }

    private void SpawnExitToMenuButton(uint parent, float xValue, float yValue=0.2f)
    {
        // The label is passed as two strings instead of one.
        var buttonText = new string[2];
        buttonText[0] = "Exit to ";
        buttonText[1] = "Menu";

        ButtonComponent.SpawnButton(buttonPrefabName, parent, Map.LoadMainMenu, buttonText, xValue, yValue);
    }

    private void SpawnLevelSelectButtons()
    {
        // The first button sits at (0.2, 0.9) and each next one 0.1 lower, so the fifth is at y
        // 0.5.
        var buttonPosition = new Vector3(0.2f, 0.9f);

        int count = 0;

        foreach (var mapName in allMapName)
        {
            var levelSelectButton = InstantiateAsChild(levelSelectGO.goId, buttonPrefabName);

            // Post-increment: the first map reads scene name index 0 while count becomes 1, which
            // the label below shows as "Chapter 1 - ".
            var trueMapName = allMapSceneName[count++];

            // An empty scene name falls back to the map name for the label; loading always uses
            // mapName.
            if (trueMapName == "")
            {
                trueMapName = mapName;
            }

            UI.Widget_UpdateText(levelSelectButton, 1, trueMapName);

            string chapterText = "Chapter " + count + " - ";
            UI.Widget_UpdateText(levelSelectButton, 0, chapterText);

            var comp = GetComponent<ButtonComponent>(levelSelectButton);
            // The lambda captures this iteration's mapName, so each button loads its own map.
            // Clicks are ignored unless the level select panel is active, and the load is handed
            // to SpiderTransition as its callback.
            comp.ButtonAction = () =>
            {
                if (levelSelectGO.transform.isActive)
                    SpiderTransition.StartTransitionTo(goId, () =>
                    {
                        Map.Load(mapName);
                    });
            } ;

            comp.transform.position = buttonPosition;
            buttonPosition.y -= 0.1f;
        }
    }
}
