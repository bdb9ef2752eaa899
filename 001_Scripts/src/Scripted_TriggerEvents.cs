/// <summary>
/// Fires a scripted level event, picked by mScriptedTag, when the player's object enters this
/// trigger. Start caches the Enemy_Manager, which only LookAtRunawayWorker needs, and throws if it
/// is missing. Each case changes camera settings, tutorial state, Moirai values or the level-3
/// finale. Cases that should fire once deactivate this object afterward.
/// </summary>
public class Scripted_TriggerEvents : Template
{
    public string mScriptedTag;
    public Vector3 mFixedCamPos;
    private Enemy_Manager mEnemyManager;

    public Scripted_TriggerEvents(uint e) : base(e)
    {
    }

    public override void Start()
    {
        // Looks up the object holding Enemy_Manager and takes that component; the null check makes
        // a missing manager fail here at Start rather than inside a trigger event.
        mEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
        if (mEnemyManager == null) { throw new System.AccessViolationException("Scripted_TriggerEvents: missing Enemy Manager"); }
    }

    public override void OnTriggerEnter(uint other)
    {
        PlayerControllerComponent lPlayerController = GOList.GetGameObjectWithComponent<PlayerControllerComponent>().GetComponent<PlayerControllerComponent>();
        // Only the player's object fires an event; the controller is fetched before this check on
        // every entry.
        if (HasComponent<PlayerControllerComponent>(other))
        {
           
            // Tags match exactly; an unknown tag does nothing and leaves the trigger active.
            switch(mScriptedTag)
            {
                case "RemoveMoveTooltip":
                    if (lPlayerController != null)
                    {
                        Scripted_TutorialEvents.ShowTooltip(GOList.FindGameObjectName("Tutorial_Move"), false);
                        CameraControllerComponent lPlayerCam = lPlayerController.gameObject.GetComponent<CameraControllerComponent>();
                        // After the move tooltip is hidden, the camera starts following the attack
                        // direction.
                        lPlayerCam.SetFollowAttackDirection(true);
                        transform.isActive = false;
                    }
                    break;

                case "EnablePlayerGrab":
                    if (lPlayerController != null)
                    {
                        Debug.Log("~~~>><< ENTERED TRIGGER: ENABLE GRAB >><<~~~");
                        // Sets the Moirai value CanGrab to true, then deactivates so it fires
                        // once.
                        Moirai.SetValue("CanGrab", true);
                        transform.isActive = false;
                    }
                    break;

                case "LookAtPortrait":
                    if (lPlayerController != null)
                    {
                        CameraControllerComponent lPlayerCam = lPlayerController.gameObject.GetComponent<CameraControllerComponent>();
                        // Narrows the camera to 6 default and 5 zoomed; StopLookAtPortrait sets 9
                        // and 7.5, and neither deactivates, so both fire on each entry.
                        lPlayerCam.defaultViewportSize = 6.0f;
                        lPlayerCam.zoomedViewportSize = 5.0f;
                    }
                    break;

                case "StopLookAtPortrait":
                    if (lPlayerController != null)
                    {
                        CameraControllerComponent lPlayerCam = lPlayerController.gameObject.GetComponent<CameraControllerComponent>();
                        lPlayerCam.defaultViewportSize = 9.0f;
                        lPlayerCam.zoomedViewportSize = 7.5f;
                    }
                    break;

                case "LookAtRunawayWorker":
                    if (lPlayerController != null)
                    {
                        Component_Enemy lWorker = mEnemyManager.FindTaggedEnemy("RunawayWorker");
                        CameraControllerComponent lPlayerCam = lPlayerController.gameObject.GetComponent<CameraControllerComponent>();
                        Scripted_TutorialEvents lTutorial = GOList.GetGameObjectWithComponent<Scripted_TutorialEvents>().GetComponent<Scripted_TutorialEvents>();
                        // While the worker lives, the camera follows both player and worker and
                        // the trigger stays active; once the worker is dead, entering just
                        // deactivates it.
                        if (!lWorker.GetIsDead())
                        {
                            lTutorial.mLookAtRunawayTriggered = true;
                            lPlayerCam.SetFollowTargets(new[] { lPlayerController.gameObject.transform, lWorker.transform });
                        }
                        else
                        {
                            transform.isActive = false;
                        }
                        
                    }
                    break;

                case "ShowThrowTooltip":
                    if (lPlayerController != null)
                    {
                        Debug.Log("TRIGGER SHOWS THROWTOOLTIP");
                        Scripted_TutorialEvents lTutorial = GOList.GetGameObjectWithComponent<Scripted_TutorialEvents>().GetComponent<Scripted_TutorialEvents>();
                        lTutorial.ShowThrowTooltip();
                        transform.isActive = false;
                    }
                    break;

                case "GrandPriestEvent":
                    if (lPlayerController != null)
                    {
                        Moirai.SetValue("PriestEvent", true);
                        // Hides the object named EventBlocker along with this trigger.
                        GOList.FindGameObjectName("EventBlocker").transform.isActive = false;
                        transform.isActive = false;
                    }
                    break;

                case "MoveGrandPriest":
                    {
                        if (lPlayerController != null)
                        {
                            // Only logs; the trigger stays active.
                            Debug.Log("~~~>><< ENTERED TRIGGER: WALK THE GP AWAY >><<~~~");
                        }
                        break;
                    }

                case "Finale":
                    {
                        if (lPlayerController != null)
                        {
                            Debug.Log("~~~>><< ENTERED TRIGGER: FINALE >><<~~~");
                            // Hands control to Scripted_Level3Events.FinaleStart, then deactivates
                            // so it runs once.
                            Scripted_Level3Events lLastLvlEvents = GOList.GetGameObjectWithComponent<Scripted_Level3Events>().GetComponent<Scripted_Level3Events>();
                            lLastLvlEvents.FinaleStart();
                            transform.isActive = false;
                        }
                        break;
                    }
            }
        }
    }
}
