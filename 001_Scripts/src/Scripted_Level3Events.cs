/*
 * Runs the final level's scripted intro and finale. Start collects the player, its camera, the
 * enemy manager, the camera handler and the dialogue manager, throwing if any component is
 * missing, then finds the enemy tagged "GrandPriest" and applies the public light settings. The
 * public step methods move the camera handler, resize the camera and drive dialogue. Between
 * IntroMagicCarpet and CamToPlayer the player is locked, and Update lets a two-second Space hold
 * set the "SkipIntro" value. ResumeActions hands control back and sends the priest on patrol,
 * while FinaleStart kills every other enemy and starts the closing conversation.
 */
using System;
using System.Collections.Generic;

public class Scripted_Level3Events : Template
{
    public Vector4 lightDirection;
    public Vector4 lightAmbience;
    public Vector4 lightFog;

    private Scripted_TutorialPlayer mPlayer;
    private CameraControllerComponent mCamera;
    private Enemy_Manager mEnemyManager;
    private CamHandler mCamHandler;
    private DialogueManager dm;
    private Component_Enemy mGrandPriest;
    private GameObject mHoldSpaceToSkipTooltip;
    /// <summary>
    /// Seconds of Space still needed to skip; reset to 2.0 whenever Space is released.
    /// </summary>
    private float mSkipEventTime;
    /// <summary>
    /// True only from IntroMagicCarpet until CamToPlayer, the span in which the skip tooltip and
    /// hold timer are active.
    /// </summary>
    private bool mCheckSkipEnd;

    public Scripted_Level3Events(uint e) :
    base(e)
    {

    }

    public override void Start()
    {
        mPlayer = GOList.GetGameObjectWithComponent<Scripted_TutorialPlayer>().GetComponent<Scripted_TutorialPlayer>();
        // Each lookup below throws an exception naming the missing piece instead of leaving a null
        // field.
        if (mPlayer == null) { throw new AccessViolationException("Scripted_Level3Events: missing player"); }
        mCamera = mPlayer.gameObject.GetComponent<CameraControllerComponent>();
        if (mCamera == null) { throw new AccessViolationException("Scripted_Level3Events: missing camera"); }

        mEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
        if (mEnemyManager == null) { throw new AccessViolationException("Scripted_Level3Events: missing Enemy Manager"); }

        mCamHandler = GOList.GetGameObjectWithComponent<CamHandler>().GetComponent<CamHandler>();
        if (mCamHandler == null) { throw new AccessViolationException("Scripted_Level3Events: missing Cam Handler"); }

        dm = GOList.GetGameObjectWithComponent<DialogueManager>().GetComponent<DialogueManager>();
        if (dm == null) { throw new AccessViolationException("Scripted_Level3Events: missing Dialogue Manager"); }

        mGrandPriest = mEnemyManager.FindTaggedEnemy("GrandPriest");

        mSkipEventTime = 2.0f;
        mCheckSkipEnd = false;

        mHoldSpaceToSkipTooltip = GOList.FindGameObjectName("Tooltip_Event_Skip");
        // Hidden until skipping is allowed.
        mHoldSpaceToSkipTooltip.transform.isActive = false;

        LightManager.SetDirectional(lightDirection);
        LightManager.SetAmbient(lightAmbience);
        LightManager.SetFog(lightFog);
    }

    public override void Update()
    {
        if (mCheckSkipEnd)
        {
            if (Input.GetKeyDown(Input.KeyCode.KEY_SPACE))
            {
                // Example: at 0.016 s per frame, the timer drops below zero after about 126 frames
                // of unbroken holding.
                mSkipEventTime = mSkipEventTime - Time.deltaTime;          
            }
            else
            {
                mSkipEventTime = 2.0f;
            }

            if (mSkipEventTime < 0.0f)
            {
                mHoldSpaceToSkipTooltip.transform.isActive = false;
                // Set again on every frame the timer stays below zero while Space is held, and the
                // tooltip stays hidden meanwhile.
                Moirai.SetValue("SkipIntro", true);
            } 
            else
            {
                mHoldSpaceToSkipTooltip.transform.isActive = true;
            }
        }
        else
        {
            mHoldSpaceToSkipTooltip.transform.isActive = false;
        }
      
        // While the flag stays set this runs every frame, keeping the camera at size 2.0 on both
        // indexes and not following the attack direction.
        if (Enemy_Manager.m_GrandPriestDead)
        {
            mCamera.SetFollowAttackDirection(false);
            mCamera.SetNewCamSize(2.0f, 0);
            mCamera.SetNewCamSize(2.0f, 1);
        }
    }

    void CheckToOnLight(ref bool check, LightComponentCS light, float distance)
    {
        // check is passed by ref so the caller's flag is cleared once the light turns on, which
        // makes later calls do nothing.
        if (check)
        {
            var enemyList = mEnemyManager.GetNearbyEnemies(light.transform.globalPosition, distance);

            if (enemyList.Count > 0)
            {
                foreach (var enemy in enemyList)
                {
                    // Any nearby enemy in one of these four states switches the light on; other
                    // states leave it unchanged.
                    if (enemy.GetCurrentState() == eEnemyState.HideInLight ||
                        enemy.GetCurrentState() == eEnemyState.HuntPlayer ||
                        enemy.GetCurrentState() == eEnemyState.Investigate ||
                        enemy.GetCurrentState() == eEnemyState.DeadEnd)
                    {
                        light.isOn = true;
                        check = false;
                    }
                }
            }
        }
    }

    public void IntroMagicCarpet()
    {
        Debug.Log("~~~>><< START MAGIC CARPET! >><<~~~");
        // Locks the player and makes the camera follow the handler, so the later camera steps move
        // the view independently of the player.
        EnablePlayerFunctions(false);
        mCamHandler.SnapToPlayer();
        mCheckSkipEnd = true;

        mCamera.SetFollowTargets(new Transform[] { mCamHandler.transform });
        mCamera.SetFollowAttackDirection(false);
        mCamera.SetNewCamSize(9.0f, 0);
        mCamera.SetNewCamSize(9.0f, 1);
    }

    public void CamGoUp()
    {
        Debug.Log("~~~>><< CAM GOIN UP! >><<~~~");

        mCamera.SetNewCamSize(7.5f, 1);

        // The target is 35 times (0.2, 0.9, 0), an offset of (7, 31.5, 0) from the handler's
        // current position.
        mCamHandler.DirectionalMoveToTarget(mCamHandler.transform.globalPosition + new Vector3(0.2f, 0.9f, 0.0f) * 35.0f, 0.18f);
    }

    public void CamGoDiagonal()
    {
        Debug.Log("~~~>><< CAM FLYING DIAGONAL >><<~~~");

        mCamera.SetNewCamSize(12.0f, 1);

        // The offset is 75 times (0.8, -1.0, 0), giving (60, -75, 0).
        mCamHandler.DirectionalMoveToTarget(mCamHandler.transform.globalPosition + new Vector3(0.8f, -1.0f, 0.0f) * 75.0f, 0.30f);
    }

    public void CamToPriest()
    {
        Debug.Log("~~~>><< CAM TO PRIEST >><<~~~");
        mCamera.SetNewCamSize(8.0f, 1);

        // Aims 6 units along negative x from the priest rather than at the priest itself.
        mCamHandler.DirectionalMoveToTarget(mGrandPriest.transform.globalPosition + new Vector3(-6.0f, 0.0f, 0.0f), 0.35f);
    }

    public void StartGrandPriestTalking() 
    {
        Debug.Log("~~~>><< GRAND PRIEST TALKING >><<~~~");
        // Clears any running dialogue so the intro conversation starts on its own.
        dm.StopAndClear();
        dm.FinalLevelIntroConvo();
        dm.StartScenario();
    }

    public void SkipEvent() 
    {
        Debug.Log("~~~>><< EVENT SKIPPED >><<~~~");
        dm.StopAndClear();
    }

    public void CamToPlayer() 
    {
        // Ends the skip window, after which Update hides the tooltip.
        mCheckSkipEnd = false;

        Debug.Log("~~~>><< CAM TO PLAYER >><<~~~");

        mCamera.SetNewCamSize(9.0f, 0);
        mCamera.SetNewCamSize(7.5f, 1);

        mCamHandler.DirectionalMoveToTarget(mPlayer.transform.globalPosition, 1.0f);
    }

    public void ResumeActions()
    {
        Debug.Log("~~~>><< PLAYER CAN PLAY >><<~~~");

        // The order matters: the handler snaps to the player and is frozen before the camera
        // switches back to following the player.
        EnablePlayerFunctions(true);
        mCamHandler.SnapToPlayer();
        mCamHandler.SetCanMove(false);
        mCamera.SetFollowTargets(new Transform[] { mPlayer.transform });
        mCamera.SetFollowAttackDirection(true);

        PriestPathChange();
        
        mPlayer.ChangeForm();
    }

    public void StartCheckingLights()
    {
        
    }

    public void EnablePlayerFunctions(bool setActive)
    {
        // All five abilities are toggled together, so one call fully locks or unlocks the player.
        mPlayer.mCanBite = setActive;
        mPlayer.mCanGrab = setActive;
        mPlayer.mCanLoseHealth = setActive;
        mPlayer.mCanMove = setActive;
        mPlayer.mCanTransform = setActive;
    }

    public void PriestPathChange() 
    {
        mGrandPriest.SetNextState(eEnemyState.Patrol);
        mGrandPriest.mPatrolPath = 13;
    }

    public void FinaleStart() 
    {
        List<Scripted_EnemyTag> dontKillEnemies = new List<Scripted_EnemyTag>();

        // The priest's tag is the only exclusion passed to KillAllEnemies.
        dontKillEnemies.Add(mGrandPriest.GetComponent<Scripted_EnemyTag>());

        mEnemyManager.KillAllEnemies(dontKillEnemies);
        CameraControllerComponent.AddScreenshake(3.0f);
        // The priest is forced into Dummy and then passed to the end conversation.
        mGrandPriest.ForceState(eEnemyState.Dummy);

        dm.StopAndClear();
        dm.FinalLevelEndConvo(mGrandPriest);
        dm.StartScenario();
    }
}
