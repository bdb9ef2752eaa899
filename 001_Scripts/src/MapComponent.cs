/*
 * Drives a level's play, pause, win and lose flow with a small state machine held in currState.
 * Start finds the player and enemy manager and instantiates hidden pause, lose, win and
 * how-to-play screens whose buttons call back into this class. Update reads input each frame,
 * counts down to a loss after the player dies, and routes Escape by state. Pausing, winning and
 * losing all hide the game UI and dialogue and apply a zero time scale keyed by this component,
 * which only ResumeGame removes, so retry, menu and quit paths call ResumeGame first. Confirmation
 * prompts disable Escape through control until their "no" action restores the screen they
 * replaced.
 */
using System;
using System.Collections.Generic;

public class MapComponent : Template
{
    //Enumerator for pausing game
    private enum MapState
    {
        InPlay,
        InPause,
        InWin,
        InLose,
        InPauseHowToPlay
    }
    /// <summary>
    /// Only InPlay lets the death timer and win check run, and only InPause counts as paused for
    /// GameIsPaused.
    /// </summary>
    private MapState currState = MapState.InPlay;
    private GameObject pauseMenuGO;
    private GameObject winScreenGO;
    private GameObject loseScreenGO;
    private GameObject howToPlayGO;
    private GameObject howToButtonExitGO;
    private GameObject tooltipsGO;

    //GameObject player
    private PlayerControllerComponent player = null;
    private Enemy_Manager enemManager = null;
    /// <summary>
    /// Seconds the player must stay dead before the lose screen appears.
    /// </summary>
    private float loseCD = 2.0f;
    /// <summary>
    /// Accumulates frame time while the player is dead and is compared against loseCD.
    /// </summary>
    private float timer = 0.0f;
    /// <summary>
    /// Cleared while a confirmation prompt is open so Escape cannot change state underneath it; the
    /// MMNo handlers set it again.
    /// </summary>
    private bool control = true;

    public GameUI m_GU = null;

    public MapComponent(uint e) :
    base(e)
    {

    }

    public override void Start()
    {
        //Finds player
        GameObject playerObj = GOList.FindGameObjectName("Player");
        if (playerObj != null)
        {
            player = playerObj.GetComponent<PlayerControllerComponent>();
        }
        // Unlike the player lookup, this result is not null-checked, so the scene needs an object
        // carrying Enemy_Manager.
        enemManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
        // The screens must be built here before any pause, win or lose call, because those methods
        // write to their transforms without null checks.
        SetUpPauseMenu();
        SetUpLoseScreen();
        SetUpWinScreen();

        howToPlayGO = GOList.GetGo(Template.InstantiateAsChild(transform.GetParent(), "Instances/HowToPlay"));
        // Looked up after the how-to-play instance exists. Its button returns to the pause menu
        // through PauseGame, which also hides the how-to-play screen.
        howToButtonExitGO = GOList.FindGameObjectName("HowToExit");
        howToButtonExitGO.GetComponent<ButtonComponent>().ButtonAction = PauseGame;
        howToPlayGO.transform.isActive = false;
        // May be null; pause and resume check it before toggling.
        tooltipsGO = GOList.FindGameObjectName("Tutorial Tooltips");
    }


    public override void Update()
    {
        // Key shortcuts that force a win, a loss, a map load or a reload regardless of the current
        // state.
        if (Input.GetKeyDownTriggered(Input.KeyCode.KEY_I))
        {
            GameWin();
        }

        if (Input.GetKeyDownTriggered(Input.KeyCode.KEY_O))
        {
            GameLose();
        }

        if (Input.GetKeyDownTriggered(Input.KeyCode.KEY_M))
        {
            Map.Load(" ");
        }

        if (Input.GetKeyDownTriggered(Input.KeyCode.KEY_N))
        {
            Map.Reload();
        }
        //If the game is paused, this key quits the game
        if (currState == MapState.InPause)
        {
            // Enter while paused resumes first, so the zero time scale and lowered volume are
            // undone before Map.Quit.
            if (Input.GetKeyDown(Input.KeyCode.KEY_ENTER))
            {
                ResumeGame();
                Map.Quit();
            }
        }
        //lose condition upon player is defeated
        if (currState == MapState.InPlay && player != null)
        {
            if (PlayerControllerComponent.GetCurrState() == ePlayerState.Dead)
            {
                timer += Time.deltaTime;
                if (timer >= loseCD)
                {
                    GameLose();
                }
            }
        }
        //win conditions
        if (currState == MapState.InPlay && enemManager != null)
        {
            if (enemManager.IsEveryEnemyDead())
            {
            }
        }

        //If pressed escape
        if (Input.GetKeyDownTriggered(Input.KeyCode.KEY_ESC) && control)
        {
            //If the game is in play, then pause it
            switch (currState)
            {
                case MapState.InPlay:
                    PauseGame();
                    break;
                case MapState.InPause:
                    ResumeGame();
                    break;
                case MapState.InPauseHowToPlay:
                    PauseGame();
                    break;
            }
        }
    }

    //Function to pause game
    void PauseGame()
    {
        // Also reached from the how-to-play exit button and from Escape in InPauseHowToPlay, so it
        // hides howToPlayGO as well as showing the pause menu.
        GameUI.active = false;
        DialogueManager.HideAll = true;
        currState = MapState.InPause;
        pauseMenuGO.transform.isActive = true;
        howToPlayGO.transform.isActive = false;
        Audio.SetVolume(Audio.PausedVolume);
        if (tooltipsGO != null)
            tooltipsGO.transform.isActive = false;
        // The time-scale entry is tied to this component so ResumeGame can remove exactly this
        // one.
        CameraControllerComponent.timeScale.Apply(0.0f, this);
    }
    //Function to resume game
    void ResumeGame()
    {
        // Retry, Play Again, the Enter quit and both confirmation "yes" actions call this first,
        // undoing what PauseGame, GameWin and GameLose set. It deactivates the pause and
        // how-to-play screens but leaves the win and lose screens as they are.
        GameUI.active = true;
        DialogueManager.HideAll = false;
        currState = MapState.InPlay;
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        // Restores Audio.CurrentVolume after PauseGame lowered it to Audio.PausedVolume.
        Audio.SetVolume(Audio.CurrentVolume);
        if (tooltipsGO != null)
            tooltipsGO.transform.isActive = true;
        CameraControllerComponent.timeScale.Remove(this);
    }
    //Function for lose condition
    void GameLose()
    {
        // Depends on the player found in Start: it marks the level as not started on the player
        // and plays the death sound from the player's object.
        GameUI.active = false;
        DialogueManager.HideAll = true;
        currState = MapState.InLose;
        loseScreenGO.transform.isActive = true;
        player.SetLevelStarted(false);
        Audio.PlaySfx(player.goId, "PlayerDeath");
        CameraControllerComponent.timeScale.Apply(0.0f, this);
    }
    //Function for win condition
    void GameWin()
    {
        // Same freeze as GameLose but without touching the player or audio.
        GameUI.active = false;
        DialogueManager.HideAll = true;
        currState = MapState.InWin;
        winScreenGO.transform.isActive = true;
        CameraControllerComponent.timeScale.Apply(0.0f, this);
    }

    void ShowHowToPlay()
    {
        // A separate state so that Escape here goes back to the pause menu via PauseGame;
        // GameIsPaused returns false in this state.
        currState = MapState.InPauseHowToPlay;
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = true;
    }

    //Function for creating pause menu
    void SetUpPauseMenu()
    {
        //Create game object and set to false

        uint parentID = Template.InstantiateAsChild(transform.GetParent(), "Instances/Pause Menu");

        // Every button position below is scaled by this shared value. With scale 1.0 the four
        // buttons get second values 0.5, 0.4, 0.3 and 0.2 in the order listed.
        float scale = MainMenuYL.scale;

        pauseMenuGO = GOList.GetGo(parentID);
        pauseMenuGO.transform.position = Vector3.ZERO;
        // Hidden until PauseGame shows it.
        pauseMenuGO.transform.isActive = false;

        string buttonText = "RESUME GAME";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentID, ResumeGame, buttonText, 0.5f * scale, 0.5f * scale);

        buttonText = "HOW TO PLAY";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentID, ShowHowToPlay, buttonText, 0.5f * scale, 0.4f * scale);


        buttonText = "EXIT TO MENU";
        // The exit and quit buttons open a confirmation prompt rather than acting at once.
        ButtonComponent.SpawnButton("Instances/Menu Button", parentID, () =>
        { ReturnToMainMenuPause(); }, buttonText, 0.5f * scale, 0.3f * scale);

        buttonText = "QUIT GAME";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentID, () =>
        { QuitGamePause(); }, buttonText, 0.5f * scale, 0.2f * scale);

    }

    //Function for creating lose screen
    void SetUpLoseScreen()
    {
        //Create game object and set to false

        uint parentId = Template.InstantiateAsChild(transform.GetParent(), "Instances/Lose Screen");

        float scale = MainMenuYL.scale;

        // Built hidden; GameLose shows it.
        loseScreenGO = GOList.GetGo(parentId);
        loseScreenGO.transform.position = Vector3.ZERO;
        loseScreenGO.transform.isActive = false;

        string buttonText = "Exit To Menu";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentId, () =>
        { ReturnToMainMenuLose(); }, buttonText, 0.5f * scale, 0.4f * scale);

        buttonText = "Quit Game";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentId, () =>
        { QuitGameLose(); }, buttonText, 0.5f * scale, 0.3f * scale);
        buttonText = "Retry";
        // Retry reloads the map and then calls ResumeGame, which clears the zero time scale and
        // the InLose state. It is spawned last but gets the largest second value, 0.5.
        ButtonComponent.SpawnButton("Instances/Menu Button", parentId, () =>
        { Map.Reload(); ResumeGame(); }, buttonText, 0.5f * scale, 0.5f * scale);

    }

    void SetUpWinScreen()
    {
        //Create game object and set to false

        uint parentId = Template.InstantiateAsChild(transform.GetParent(), "Instances/Win Screen");

        float scale = MainMenuYL.scale;
        // Built hidden; GameWin shows it.
        winScreenGO = GOList.GetGo(parentId);
        winScreenGO.transform.position = Vector3.ZERO;
        winScreenGO.transform.isActive = false;

        string buttonText = "Exit To Menu";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentId, () =>
        { ReturnToMainMenuWin(); }, buttonText, 0.5f * scale, 0.4f * scale);

        buttonText = "Quit Game";
        ButtonComponent.SpawnButton("Instances/Menu Button", parentId, () =>
        { QuitGameWin(); }, buttonText, 0.5f * scale, 0.3f * scale);
        buttonText = "Play Again";
        // Same reload-then-resume pair as Retry on the lose screen.
        ButtonComponent.SpawnButton("Instances/Menu Button", parentId, () =>
        { Map.Reload(); ResumeGame(); }, buttonText, 0.5f * scale, 0.5f * scale);

    }

    public bool GameIsPaused()
    {
        // True only for the plain pause menu; InPauseHowToPlay, InWin and InLose all return false.
        return (currState == MapState.InPause);
    }

    public static void StaticPauseGame()
    {
        // Lets code without a reference pause through whichever MapComponent the object list
        // finds; when none is found it only mutes audio.
        GameObject mapGameObject = GOList.GetGameObjectWithComponent<MapComponent>();

        if (mapGameObject != null)
        {
            MapComponent mapComponent = mapGameObject.GetComponent<MapComponent>();
            mapComponent.PauseGame();
        }
        else
        {
            Audio.SetVolume(0);
        }
    }
    public static void StaticResumeGame()
    {
        // When a MapComponent is present nothing happens here; without one the volume goes back to
        // Audio.CurrentVolume.
        GameObject mapGameObject = GOList.GetGameObjectWithComponent<MapComponent>();

        if (mapGameObject != null)
        {
        }
        else
        {
            Audio.SetVolume(Audio.CurrentVolume);
        }
    }

    void ReturnToMainMenuPause()
    {
        // The prompt is a separate top-level instance. Every level screen is hidden and Escape is
        // disabled while it is open; "yes" loads the main menu and "no" reopens the pause menu.
        uint parentId = Template.Instantiate("Instances/Confirmation");
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = false;
        Menu_AYSAnimationYL are_you_sure = GOList.GetGo(parentId).GetComponent<Menu_AYSAnimationYL>();
        are_you_sure.AssignMe(MMYes, MMNoPause);
        are_you_sure.ChangeText(RandomLoseQuote());

    }

    void ReturnToMainMenuWin()
    {
        // Same as the pause version, but declining reopens the win screen.
        uint parentId = Template.Instantiate("Instances/Confirmation");
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = false;
        Menu_AYSAnimationYL are_you_sure = GOList.GetGo(parentId).GetComponent<Menu_AYSAnimationYL>();
        are_you_sure.AssignMe(MMYes, MMNoWin);
        are_you_sure.ChangeText(RandomLoseQuote());

    }

    void ReturnToMainMenuLose()
    {
        // Same as the pause version, but declining reopens the lose screen.
        uint parentId = Template.Instantiate("Instances/Confirmation");
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = false;
        Menu_AYSAnimationYL are_you_sure = GOList.GetGo(parentId).GetComponent<Menu_AYSAnimationYL>();
        are_you_sure.AssignMe(MMYes, MMNoLose);
        are_you_sure.ChangeText(RandomLoseQuote());
    }

    void MMYes()
    {
        // Resumes before leaving so the time scale, volume, game UI and dialogue are restored for
        // the next scene.
        ResumeGame();
        Map.LoadMainMenu();
    }

    void MMNoPause()
    {
        // Restores the pause menu the prompt replaced and re-enables Escape; MMNoWin and MMNoLose
        // do the same for their own screens.
        pauseMenuGO.transform.isActive = true;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = true;
    }

    void MMNoWin()
    {
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = true;
        loseScreenGO.transform.isActive = false;
        control = true;
    }

    void MMNoLose()
    {
        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = true;
        control = true;
    }

    void QuitGamePause()
    {
        // Like ReturnToMainMenuPause, but the yes action quits the application through QuitYes.
        uint parentId = Template.Instantiate("Instances/Confirmation");

        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = false;
        Menu_AYSAnimationYL are_you_sure = GOList.GetGo(parentId).GetComponent<Menu_AYSAnimationYL>();
        are_you_sure.AssignMe(QuitYes, MMNoPause);
        are_you_sure.ChangeText(RandomLoseQuote());
    }

    void QuitGameWin()
    {
        // Quit prompt from the win screen; declining restores the win screen.
        uint parentId = Template.Instantiate("Instances/Confirmation");

        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = false;
        Menu_AYSAnimationYL are_you_sure = GOList.GetGo(parentId).GetComponent<Menu_AYSAnimationYL>();
        are_you_sure.AssignMe(QuitYes, MMNoWin);
        are_you_sure.ChangeText(RandomLoseQuote());
    }

    void QuitGameLose()
    {
        // Quit prompt from the lose screen; declining restores the lose screen.
        uint parentId = Template.Instantiate("Instances/Confirmation");

        pauseMenuGO.transform.isActive = false;
        howToPlayGO.transform.isActive = false;
        winScreenGO.transform.isActive = false;
        loseScreenGO.transform.isActive = false;
        control = false;
        Menu_AYSAnimationYL are_you_sure = GOList.GetGo(parentId).GetComponent<Menu_AYSAnimationYL>();
        are_you_sure.AssignMe(QuitYes, MMNoLose);
        are_you_sure.ChangeText(RandomLoseQuote());
    }

    //This is where the AYS and yes is happening
    void QuitYes()
    {
        // Resumes before quitting, matching MMYes.
        ResumeGame();
        Map.Quit();
    }

    string RandomLoseQuote()
    {
        // A new Random is created on each call, and all six prompts use this text.
        Random numberGen = new Random();
        int numMax = 7;
        // Next(numMax + 1) gives 0 to 7 inclusive. Values 0 to 6 have their own case and 7 falls
        // to default, so each of the eight lines is equally likely; for example, a roll of 7
        // returns the default line.
        int selectNum = numberGen.Next(numMax + 1);

        switch (selectNum)
        {
            case 0:
                return "QUITTING SO SOON? GUESS THE WORKERS WEREN'T THE ONLY ONES SHAKING IN THEIR BOOTS";
            case 1:
                return "PLEASE DON'T LEAVE, I PROMISE THERE'RE MORE VICTIMS TO KILL";
            case 2:
                return "FORFEIT TO THE PUNY HUMANS? PATHETIC!";
            case 3:
                return "DON'T QUIT NOW! YOU'RE ON A ROLL!";
            case 4:
                return "I WOULDN'T LEAVE IF I WERE YOU";
            case 5:
                return "I KNOW WHERE YOU LIVE";
            case 6:
                return "LAST CHANCE. OR I'LL CONSUME YOUR SAVE FILE.";
            default:
                return "IF YOU LEAVE, I'M COMING FOR YOU NEXT!";
        }
    }

}
