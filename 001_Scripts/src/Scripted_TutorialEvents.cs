/*
 * Runs the scripted tutorial as a chain of public step methods, each marked by a header naming a
 * dialogue event, plus an Update that polls the game every frame. Each step turns abilities on
 * Scripted_TutorialPlayer on or off, shows or hides tooltip objects and raises boolean flags.
 * Update runs one check for each raised flag and lowers the flag once its condition holds, often
 * writing a named value to Moirai or starting a countdown. Start must run before any step, since
 * every step uses the references it resolves. Slowed time is applied to the camera's shared time
 * scale with this object as its owner key, and ResumeActions removes it.
 */
using System.Collections.Generic;
using System;

#pragma warning disable 169 // never used
#pragma warning disable 414 // assigned but never read
#pragma warning disable 649 // never assigned

public class Scripted_TutorialEvents : Template
{
	// ---- INTERNAL VARIABLES ----
	private bool mRunWorkerCanMove = false;
	/// <summary>
	/// Each m-Check or timer flag below turns on one block in Update; the step methods raise them
	/// and Update lowers them once their condition is met.
	/// </summary>
	private bool mCheckIfDead = false;
	private bool mCheckInLight = false;
	private bool mCheckOutOfLight = false;
	private bool mStartRemoveWarningTimer = false;
	private bool mCheckRemoveTransformTooltip = false;
	private bool mSlowDown = false;
	private bool mResumeTime = false;
	private bool mGrabEnabled = false;
	private bool mStoppedGrabbing = false;
	private bool mChewingDone = false;
	private bool mCheckLightBroken = false;
	private bool mCheckRemoveHealthBurnTooltip = false;
	/// <summary>
	/// Enables the hold-SPACE skip during the grand priest scene; while it is false, Update hides
	/// the skip tooltip every frame.
	/// </summary>
	private bool mCheckSkipEnd = false;

	/// <summary>
	/// Public so other code can raise it; Update then returns the camera to the player once the
	/// runaway worker dies or gets more than 20 units away.
	/// </summary>
	public bool mLookAtRunawayTriggered = false;
	
	/// <summary>
	/// Time scale being eased during the grab step; SlowTimeUpdate lowers it and ResumeTimeUpdate
	/// raises it, and both push it to the camera's time scale.
	/// </summary>
	private float mCurrTimeScale = 0;
	/// <summary>
	/// The countdown fields are set in Start and never refilled, so each tooltip timeout runs at
	/// most once per Start.
	/// </summary>
	private float mRemoveWarningTime = 0;
	private float mRemoveChewtextTime = 0;
	private float mRemoveHealthBurnTextTime = 0;
	/// <summary>
	/// Seconds SPACE must be held to skip the ending; Update resets it to 2 on any frame SPACE is
	/// up.
	/// </summary>
	private float mSkipEventTime = 0;

	// ---- PLAYER ---- 
	private Scripted_TutorialPlayer mPlayer;
	private CameraControllerComponent mCamera;

	// ---- OTHER SCRIPTS ----
	private Enemy_Manager mEnemyManager;
	private CamHandler mCamHandler;
	
	// --- WORKERS ----
	private Component_Enemy mDeadWorker;
    private Scripted_EnemyTag mDeadWorkerTag;
	private Component_Enemy mRunawayWorker;
    private Scripted_EnemyTag mRunawayWorkerTag;
	private Component_Enemy mTopAggroWorker;
	private Component_Enemy mBottomAggroWorker;
	
	// ---- GRAND PRIEST ----
	private Component_Enemy mGrandPriest;
	
	// ---- DIALOGUE -----
	private DialogueManager dm;

	// ---- LIGHT ----
	private Component_Destructible mLightToBreak;
	/// <summary>
	/// Light component on the "Unbroken Object" child of the lamp that gets switched on; Start
	/// turns it off and TurnOnNearbyLight turns it back on.
	/// </summary>
	private LightComponentCS mLightToOn;

	// --- TOOLTIPS ----
	private GameObject mAttackTooltip;
	private GameObject mMoveTooltip;
	private GameObject mLightWarningTooltip;
	private GameObject mTransformTooltip;
	private GameObject mGrabTooltip;
	private GameObject mChewHoldTooltip;
	private GameObject mThrowTooltip;
	private GameObject mHealthBurnTooltip;
	private GameObject mHoldSpaceToSkipTooltip;

	// ---- PLAYER LIGHT AND FOG ----	
	public Vector4 lightDirection;
	/// <summary>
	/// These three public vectors go to LightManager unchanged at the end of Start.
	/// </summary>
	public Vector4 lightAmbience;
	public Vector4 lightFog;
	
	public Scripted_TutorialEvents(uint e) : base( e ) {}
	
	/// <summary>
	/// Looks up every object the steps use and throws AccessViolationException when the player, its
	/// camera, the enemy manager or the dialogue manager is null. Then it hides all tooltips,
	/// freezes the two scripted workers in the Dummy state and resets every flag, so steps and
	/// Update begin from a known state.
	/// </summary>
	public override void Start()
	{
		// ---- PLAYER -----
		mPlayer = GOList.GetGameObjectWithComponent<Scripted_TutorialPlayer>().GetComponent<Scripted_TutorialPlayer>();
		if( mPlayer == null )
		{
			throw new AccessViolationException("Scripted_TutorialEvents: missing player (tutorial)");
		}
		mCamera = mPlayer.gameObject.GetComponent<CameraControllerComponent>();
        if( mCamera == null )
		{
			throw new AccessViolationException("Scripted_TutorialEvents: missing camera");
		}
		// ---- OTHER SCRIPTS ------
		mEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
		if (mEnemyManager == null)
		{
			throw new AccessViolationException("Scripted_TutorialEvents: missing Enemy Manager");
		}
		mCamHandler = GOList.GetGameObjectWithComponent<CamHandler>().GetComponent<CamHandler>();
		// --- WORKERS -----
		mDeadWorker = mEnemyManager.FindTaggedEnemy("FirstDeadWorker");
        mDeadWorkerTag = mDeadWorker.GetComponent<Scripted_EnemyTag>();
		mRunawayWorker = mEnemyManager.FindTaggedEnemy("RunawayWorker");
        mRunawayWorkerTag = mRunawayWorker.GetComponent<Scripted_EnemyTag>();
		mTopAggroWorker = mEnemyManager.FindTaggedEnemy("TopAggroWorker");
		mBottomAggroWorker = mEnemyManager.FindTaggedEnemy("BottomAggroWorker");
		// ---- GRAND PRIEST -----
		mGrandPriest = mEnemyManager.FindTaggedEnemy("GrandPriest");
		// ---- DIALOGUE -----
		dm = GOList.GetGameObjectWithComponent<DialogueManager>().GetComponent<DialogueManager> ();
		if (dm == null)
		{
			throw new AccessViolationException("Scripted_TutorialEvents: missing Dialogue Manager");
		}
		// ---- LIGHT -----
		mLightToBreak = GOList.FindGameObjectName("light_Lamp_ToBreak").GetComponent<Component_Destructible>();
		mLightToOn = GOList.FindGameObjectName("light_Lamp_ToOn").GetChildByName("Unbroken Object").GetComponent<LightComponentCS>();

		// ---- TOOLTIPS -----
		mAttackTooltip = GOList.FindGameObjectName("Tutorial_Atk");
		mAttackTooltip.transform.isActive = false;
		mMoveTooltip = GOList.FindGameObjectName("Tutorial_Move");
		mMoveTooltip.transform.isActive = false;
		mLightWarningTooltip = GOList.FindGameObjectName("Tutorial_LightWarning");
		mLightWarningTooltip.transform.isActive = false;
		mTransformTooltip = GOList.FindGameObjectName("Tutorial_Transform");
		mTransformTooltip.transform.isActive = false;
		mGrabTooltip = GOList.FindGameObjectName("Tutorial_Grab");
		mGrabTooltip.transform.isActive = false;
		mChewHoldTooltip = GOList.FindGameObjectName("Tutorial_ChewHold");
		mChewHoldTooltip.transform.isActive = false;
		mThrowTooltip = GOList.FindGameObjectName("Tutorial_Throw");
		mThrowTooltip.transform.isActive = false;
		mHealthBurnTooltip = GOList.FindGameObjectName("Tutorial_HealthBurn");
		mHealthBurnTooltip.transform.isActive = false;
		mHoldSpaceToSkipTooltip = GOList.FindGameObjectName("Tutorial_Skip");
		mHoldSpaceToSkipTooltip.transform.isActive = false;


		// ---- INITIALISE -----
		mDeadWorker.ForceState(eEnemyState.Dummy);
		mRunawayWorker.ForceState(eEnemyState.Dummy);

		// The default view size is replaced by the zoomed size, so the camera starts the tutorial
		// at the zoomed size.
		mCamera.defaultViewportSize = mCamera.zoomedViewportSize;
		
		mRemoveWarningTime = 3.0f;
		mRemoveChewtextTime = 3.0f;
		mRemoveHealthBurnTextTime = 10.0f;
		mSkipEventTime = 2f;

		mRunWorkerCanMove = false;
		mCheckIfDead = false;
		mCheckInLight = false;
		mCheckOutOfLight = false;
		mStartRemoveWarningTimer = false;
		mCheckRemoveTransformTooltip = false;
		mSlowDown = false;
		mResumeTime = false;
		mGrabEnabled = false;
		mStoppedGrabbing = false;
		mChewingDone = false;
		mCheckRemoveHealthBurnTooltip = false;
		mCheckSkipEnd = false;
		mLookAtRunawayTriggered = false;

		mLightToOn.isOn = false;

		// The grand priest ignores the player throughout; nothing in this class turns this off.
		mGrandPriest.SetIgnorePlayer(true);

		// ---- PLAYER LIGHT AND FOG ----
		LightManager.SetDirectional(lightDirection);
		LightManager.SetAmbient(lightAmbience);
		LightManager.SetFog(lightFog);
	}

	/// <summary>
	/// The checks run in a fixed order, and that order matters. When the in-light check succeeds it
	/// raises mCheckOutOfLight, and the exit check then runs in the same frame but returns false,
	/// because mInLight was just seen above zero. A detected grab lowers mGrabEnabled and raises
	/// mResumeTime, so ResumeTimeUpdate, which comes later in this method, starts easing time back
	/// up in that same frame.
	/// </summary>
	public override void Update()
	{
		if (mCheckIfDead)
		{
			if (CheckWorkerDeadUpdate())
			{
				mCheckIfDead = false;
			}
		}

		if (mCheckInLight)
		{
			if (CheckInLightUpdate())
			{
				mCheckInLight = false;
				mCheckOutOfLight = true;
			}
		}

		if (mCheckOutOfLight)
		{
			if (CheckExitLightUpdate())
			{
				mCheckOutOfLight = false;
			}
		}

		// While grab is enabled, time keeps slowing each frame until the player grabs something.
		if (mGrabEnabled)
		{
			if (mSlowDown)
			{
				SlowTimeUpdate();
			}
			if (CheckGrabUpdate())
			{
				mSlowDown = false;
				mResumeTime = true;
				mGrabEnabled = false;
			}
		}
		// Time.deltaTime is subtracted each frame, so with the 3.0 set in Start the warning hides
		// about 3 seconds after the player leaves the light.
		if (mStartRemoveWarningTimer)
		{
			mRemoveWarningTime -= Time.deltaTime;
			if (mRemoveWarningTime < 0.0f)
			{
				ShowTooltip(mLightWarningTooltip, false);
				mStartRemoveWarningTimer = false;
			}
		}
		// Watches for the player's state reaching Nightmare, then hides the transform tooltip.
		if (mCheckRemoveTransformTooltip)
		{
			if (PlayerControllerComponent.GetCurrState() == ePlayerState.Nightmare)
			{
				ShowTooltip(mTransformTooltip, false);
				mCheckRemoveTransformTooltip = false;
			}
		}
		if (mResumeTime)
		{
			if (ResumeTimeUpdate())
			{
				mResumeTime = false;
			}
		}
		if (mStoppedGrabbing)
		{
			if (StoppedGrabbingCheck())
			{
				mStoppedGrabbing = false;
			}
		}
		if (mChewingDone)
		{
			mRemoveChewtextTime -= Time.deltaTime;
			if (mRemoveChewtextTime < 0.0f)
			{
				ShowTooltip(mChewHoldTooltip, false);
				mChewingDone = false;
			}
		}
		if (mCheckLightBroken)
		{
			if (LightIsBroken())
			{
				mCheckLightBroken = false;
			}
		}
		if (mCheckRemoveHealthBurnTooltip)
		{
			mRemoveHealthBurnTextTime -= Time.deltaTime;
			if (mRemoveHealthBurnTextTime < 0.0f)
			{
				ShowTooltip(mHealthBurnTooltip, false);
				mCheckRemoveHealthBurnTooltip = false;
			}
		}
		// The counter drops only on frames SPACE is down. At 60 frames per second, 2 seconds is
		// about 120 frames held in a row. Once it is below zero, SkipEnd is written on every frame
		// SPACE stays down, and releasing SPACE refills the counter to 2.
		if (mCheckSkipEnd)	{
			if (Input.GetKeyDown(Input.KeyCode.SPACE))
			{
				mSkipEventTime -= Time.deltaTime;
			}
			else
			{
				mSkipEventTime = 2f;
			}

			if (mSkipEventTime < 0.0f)
			{
				ShowTooltip(mHoldSpaceToSkipTooltip, false);
				Moirai.SetValue("SkipEnd", true);
			}
			else
			{
				ShowTooltip(mHoldSpaceToSkipTooltip, true);
			}
		}
		else ShowTooltip(mHoldSpaceToSkipTooltip, false);

		// Squared lengths are compared so no square root is needed; a squared distance above 400
		// means the worker is more than 20 units from the player.
		if (mLookAtRunawayTriggered)
		{
			if (mRunawayWorker.GetCurrentState() == eEnemyState.Dead ||
				(mPlayer.transform.globalPosition - mRunawayWorker.transform.globalPosition).GetSquaredMagnitude() > 20*20)
			{
				mCamera.SetFollowTargets(new Transform[] {mPlayer.transform});
				mLookAtRunawayTriggered = false;
			}
		}
	}
	// ********* Dialogue_Tutorial_Start *********
	public void TutorialStart()
	{
		// Locks every player ability, including health loss, and makes the camera follow only the
		// player, without turning toward the attack direction.
		Debug.Log("~~~>><< TUTORIAL START >><<~~~");
		mCamera.SetFollowTargets (new Transform[] {mPlayer.transform});
		mCamera.SetFollowAttackDirection(false);
		mPlayer.mCanMove = false;
		mPlayer.mCanTransform = false;
		mPlayer.mCanBite = false;
		mPlayer.mCanGrab = false;
		mPlayer.mCanLoseHealth = false;
	}
	// ********* Dialogue_Tutorial_WorkerOne_Start *********
	public void StartWorkerConvo()
	{
		// The dead worker is stopped only when it exists and is active. The runaway worker is
		// stopped only until the first worker has died and set mRunWorkerCanMove. Both are then
		// turned to face each other before the tutorial conversation starts.
		Debug.Log("~~~>><< START WORKER CONVO >><<~~~");
		// ---- STOP WORKERS -----
		if (mDeadWorker != null && mDeadWorker.transform.isActive) mDeadWorker.StopEnemyMove();
		if (!mRunWorkerCanMove) mRunawayWorker.StopEnemyMove();

		// ---- MAKE THEM LOOK AT EACH OTHER ----
		mDeadWorker.ForceEnemyLookDir(mRunawayWorker.transform.globalPosition);
		mRunawayWorker.ForceEnemyLookDir(mDeadWorker.transform.globalPosition);

		dm.StopAndClear();
		dm.TutorialConvo();
		dm.StartScenario();
	}
	
	// ********* Dialogue_Tutorial_WorkerOne_Attack *********
	public void EnablePlayerBite()
	{
		// Makes the camera frame both the player and the runaway worker, and allows biting, which
		// NightmareStateUpdate turns into the Chewing state.
		Debug.Log("~~~>><< ENABLE BITE >><<~~~");
		mCamera.SetFollowTargets(new Transform[] {mPlayer.transform, mRunawayWorker.transform});
		mPlayer.mCanBite = true;
		ShowTooltip(mAttackTooltip, true);
	}

	// ********* Dialogue_Tutorial_WorkerOne_Attack *********
	public void CheckWorkerDead()
	{
		// Only raises the flag; CheckWorkerDeadUpdate does the polling from Update.
		mCheckIfDead = true;
	}

	/// <summary>
	/// Returns true once the first worker is dead. It then hides the attack tooltip, clears the
	/// dialogue, lets the runaway worker move and writes WorkerPanic to Moirai.
	/// </summary>
	private bool CheckWorkerDeadUpdate()
	{
		if (mDeadWorker.GetCurrentState() == eEnemyState.Dead)
		{
			Debug.Log("~~~>><< DEAD WORKER DEAD TRUE >><<~~~");
			ShowTooltip(mAttackTooltip, false);
			dm.StopAndClear();
			mRunWorkerCanMove = true;
			Moirai.SetValue("WorkerPanic", true);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Releases the runaway worker: it stops ignoring the player, its tag colliders go off and its
	/// forced look direction ends. Enemies near the player's position, within the 10f radius passed
	/// in, are pinged as suspicious, and biting is disabled again.
	/// </summary>
	public void WorkerPanicRunAway()
	{
		Debug.Log("~~~>><< WORKER RUNNING AWAY >><<~~~");
		mCamera.SetFollowTargets(new Transform[] {mPlayer.transform, mRunawayWorker.transform});
		mRunawayWorker.SetIgnorePlayer(false);
        mRunawayWorkerTag.SetColliders(false);
        mRunawayWorker.StopForceLookDir();
		mEnemyManager.PingAllSuspicious(mPlayer.transform.globalPosition, 10f);
		Debug.Log("RUNAWAY WORKER STATE: " + mRunawayWorker.GetCurrentState());
		mPlayer.mCanBite = false;
	}

	public void CamToPlayer()
	{
		mCamera.SetFollowTargets(new Transform[] {mPlayer.transform});
	}

	// ********* Tutorial_Workers_Move *********
	public void WorkerTeleport()
	{
		// Sets the camera size, moves the runaway worker to a fixed position and starts it on
		// patrol path 10. The tag colliders that WorkerPanicRunAway turned off are turned back on
		// here.
		Debug.Log("~~~>><< WORKER TELEPORT >><<~~~");
		mCamera.SetNewCamSize(9.0f, 0);
		mRunawayWorker.transform.globalPosition = new Vector3(109.5f, 19.0f, 0.0f);
		mRunawayWorker.mPatrolPath = 10;
		mRunawayWorker.SetNextState(eEnemyState.Patrol);
        mRunawayWorkerTag.SetColliders(true);
	}

	/// <summary>
	/// Gives back movement and biting together, and lets the camera follow its targets and the
	/// attack direction again.
	/// </summary>
	public void EnablePlayerMove()
	{
		Debug.Log("~~~>><< PLAYER CAN MOVE >><<~~~");
		ShowTooltip (mMoveTooltip, true);
		mPlayer.mCanBite = true;
		mPlayer.mCanMove = true;
		mCamera.FollowTargetsToggle(true);
		mCamera.SetFollowAttackDirection(true);
	}

	// ********* Dialogue_Tutorial_WorkerOne_Move *********
	public void CheckPlayerEnterLight()
	{
		// Polled by CheckInLightUpdate. Entering the light also raises the exit-light check
		// automatically, so CheckPlayerExitLight is not required for the exit to be seen.
		Debug.Log("~~~>><< CHECK PLAYER IN LIGHT >><<~~~");
		mCheckInLight = true;
	}

	/// <summary>
	/// Any count above zero in the static mInLight counts as in light. It writes PlayerInLight true
	/// to Moirai once and returns true so Update can switch to the exit check.
	/// </summary>
	private bool CheckInLightUpdate()
	{
		if (PlayerControllerComponent.mInLight > 0)
		{
			Debug.Log("~~~>><< PLAYER ENTERED LIGHT >><<~~~");
			Moirai.SetValue("PlayerInLight",  true);
			return true;
		}
		return false;
	}

	// ********* Dialogue_Tutorial_Light_Warning_Start *********
	public void LightGuideTooltip()
	{
		Debug.Log("~~~>><< LIGHT TOOLTIP >><<~~~");
		ShowTooltip (mLightWarningTooltip, true);
	}

	// ********* Dialogue_Tutorial_Light_Warning_Mid *********
	public void CheckPlayerExitLight()
	{
		Debug.Log("~~~>><< PLAYER EXIT LIGHT >><<~~~");
		mCheckOutOfLight = true;
	}

	/// <summary>
	/// Succeeds once mInLight falls to zero or below. It starts the 3 second warning-tooltip
	/// countdown and writes PlayerInLight false to Moirai.
	/// </summary>
	private bool CheckExitLightUpdate()
	{
		if (PlayerControllerComponent.mInLight <= 0)
		{
			mStartRemoveWarningTimer = true;
			Moirai.SetValue("PlayerInLight", false);
			return true;
		}
		return false;
	}

	// ********* Dialogue_Tutorial_WorkerOne_Transform *********
	public void EnablePlayerTransform()
	{
		// The tooltip stays up until Update sees the player in Nightmare form.
		Debug.Log("~~~>><< PLAYER CAN TRANSFORM >><<~~~");
		ShowTooltip(mTransformTooltip, true);
		mPlayer.mCanTransform = true;
		mCheckRemoveTransformTooltip = true;
		
	}

	// ********* Dialogue_Tutorial_WorkerOne_Grab *********
	public void SlowTimeToStop()
	{
		// Starts the slowdown from 0.95. SlowTimeUpdate lowers it by 2 per second down to a floor
		// of 0.1, reached after about 0.425 seconds.
		Debug.Log("~~~>><< SLOWING DOWN TIME >><<~~~");
		mSlowDown = true;
		mCurrTimeScale = 0.95f;
	}

	private void SlowTimeUpdate()
	{
		Debug.Log("~~~>><< SLOWDOWN UPDATE >><<~~~");
		mCurrTimeScale -= Time.deltaTime*2;
		if (mCurrTimeScale <= 0.1f) mCurrTimeScale = 0.1f;
		CameraControllerComponent.timeScale.Apply(mCurrTimeScale, this);
	}

	/// <summary>
	/// Grab handling exists only in the Nightmare state update, so a player still in Shade form is
	/// forced into Nightmare first. Biting is turned off so that left click cannot start chewing
	/// during the grab step, and mGrabEnabled begins the slowdown and grab polling in Update.
	/// </summary>
	public void EnablePlayerGrab()
	{
		Debug.Log("~~~>><< PLAYER CAN GRAB >><<~~~");
		if (PlayerControllerComponent.GetCurrState() == ePlayerState.Shade)
		{
			mPlayer.StartNightmare();
		}
		ShowTooltip (mGrabTooltip, true);
		mPlayer.mCanGrab = true;

		mPlayer.mCanBite = false;

		mGrabEnabled = true;
	}

	/// <summary>
	/// Reads the static GrabbingObject flag. The first frame it is true, the grab tooltip is hidden
	/// and IsGrabbing true is written to Moirai.
	/// </summary>
	private bool CheckGrabUpdate()
	{
		if (PlayerControllerComponent.GrabbingObject)
		{
			Debug.Log("~~~>><< PLAYER GRABBED >><<~~~");
			ShowTooltip (mGrabTooltip, false);
			Moirai.SetValue("IsGrabbing", true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only sets the value that ResumeTimeUpdate climbs from. Update's own path reaches
	/// ResumeTimeUpdate from the slowed value instead.
	/// </summary>
	public void ResumeTime()
	{
		Debug.Log("~~~>><< SPEEDUP TIME >><<~~~");
		mCurrTimeScale = 0.2f;
	}

	/// <summary>
	/// Raises the scale by 2 per second until it reaches 0.8, then applies exactly 0.8 and reports
	/// done. From the 0.1 floor this takes about 0.35 seconds. The 0.8 stays applied until
	/// ResumeActions removes this owner's entry.
	/// </summary>
	private bool ResumeTimeUpdate()
	{
		if (mCurrTimeScale >= 0.8f)
		{
			mCurrTimeScale = 0.8f;
			CameraControllerComponent.timeScale.Apply(0.8f, this);
			return true;
		}
		else
		{
			mCurrTimeScale += Time.deltaTime * 2.0f;
			CameraControllerComponent.timeScale.Apply(mCurrTimeScale, this);
			return false;
		}
	}

	// ********* Dialogue_Tutorial_WorkerOne_Eat *********
	public void SuperEatTooltip()
	{
		// Locks everything but biting while the chew tooltip shows, and starts polling for the end
		// of the grab.
		Debug.Log("~~~>><< SHOW SUPER EAT TOOLTIP >><<~~~");
		ShowTooltip(mChewHoldTooltip, true);
		mPlayer.mCanMove = false;
		mPlayer.mCanTransform = false;
		mPlayer.mCanBite = true;
		mPlayer.mCanGrab = false;
		mStoppedGrabbing = true;
	}

	/// <summary>
	/// Done only when the player is neither pulling (GrabbingObject) nor holding (HoldingObject)
	/// anything; it then writes IsGrabbing false to Moirai.
	/// </summary>
	private bool StoppedGrabbingCheck()
	{
		if (!PlayerControllerComponent.GrabbingObject && !PlayerControllerComponent.HoldingObject)
		{
			Debug.Log("~~~>><< PLAYER STOPPED GRABBING THE DUDE >><<~~~");
			Moirai.SetValue("IsGrabbing", false);
			return true;
		}
		return false;
	}
	// ********* Dialogue_Tutorial_WorkerOne_End *********

	public void ResumeActions()
	{
		// Removing the entry keyed by this ends the slowed 0.8 time scale. mChewingDone starts the
		// 3 second chew-tooltip countdown in Update.
		CameraControllerComponent.timeScale.Remove(this);
		mChewingDone = true;
		ShowTooltip (mChewHoldTooltip, false);
		Debug.Log("~~~>><< PLAYER CAN DO EVERYTHING >><<~~~");
		mPlayer.mCanMove = true;
		mPlayer.mCanTransform = true;
		mPlayer.mCanBite = true;
		mPlayer.mCanGrab = true;
	}

	// ********* Dialogue_Tutorial_Eat_End *********
	public void ShowThrowTooltip()
	{
		// LightIsBroken is polled until the lamp reports broken, and then the throw tooltip is
		// hidden.
		Debug.Log("~~~>><< SHOW THROW TOOLTIP >><<~~~");
		ShowTooltip(mThrowTooltip, true);
		mCheckLightBroken = true;
	}

	private bool LightIsBroken()
	{
		if (mLightToBreak.mIsBroken)
		{
			ShowTooltip(mThrowTooltip, false);
			return true;
		}
		return false;
	}

	// ********* UTILITY ********* 
	public static void ShowTooltip(GameObject tooltip, bool isActive)
	{
		// Shows or hides a tooltip by setting its transform's isActive flag.
		tooltip.transform.isActive = isActive;
	}

	// ********************************* GRAND PRIEST ************************

	public void StartGrandPriestConvo()
	{
		// The camera handler is snapped to the player and then sent toward the top aggro worker's
		// position, and the camera follows the handler instead of the player. All player abilities
		// are locked, the end conversation starts and the hold-SPACE skip is enabled.
		mCamHandler.SnapToPlayer();
		mCamHandler.DirectionalMoveToTarget(mTopAggroWorker.transform.globalPosition, 0.3f);
		mCamera.SetFollowTargets(new Transform[] { mCamHandler.transform });
		mCamera.SetFollowAttackDirection(false);
		mCamera.SetNewCamSize(5.0f, 0);
		mCamera.SetNewCamSize(4.8f, 1);
		Debug.Log("~~~>><< START GRAND PRIEST CONVO >><<~~~");
		mPlayer.mCanMove = false;
		mPlayer.mCanTransform = false;
		mPlayer.mCanBite = false;
		mPlayer.mCanGrab = false;
		dm.StopAndClear();
		dm.TutorialEndConvo();
		dm.StartScenario();
		mCheckSkipEnd = true;
	}

	public void GrandPriestWalkAway()
	{
		Debug.Log("~~~>><< GRAND PRIEST IS EXITING >><<~~~");
		// The state is set before mPatrolPath, so the patrol path is 9 by the time the patrol can
		// read it on a later frame.
		mGrandPriest.SetNextState(eEnemyState.Patrol);
		mGrandPriest.mPatrolPath = 9;
	}

	public void GrandPriestDisappear()
	{
		mGrandPriest.gameObject.transform.isActive = false;
	}

	public void TurnOnNearbyLight()
	{
		Debug.Log("~~~>><< LET THERE BE LAMP LIGHT >><<~~~");
		// Deactivating the grand priest again when it is already inactive only sets isActive false
		// once more.
		GrandPriestDisappear();
		mCamera.SetNewCamSize(7.5f, 0);
		mCamera.SetNewCamSize(9.0f, 1);
		mLightToOn.isOn = true;
	}

	public void CamBackToPlayer()
	{
		// Ends the skip window; from now on Update hides the skip tooltip every frame.
		mCamHandler.DirectionalMoveToTarget(mPlayer.transform.globalPosition, 1f);
		mCheckSkipEnd = false;
	}

	public void SkipEnding()
	{
		// Clears the dialogue, then removes the priest and switches on the lamp, jumping straight
		// to the scene's final state.
		Debug.Log("~~~>><< SKIP ENDING >><<~~~");
		dm.StopAndClear();
		GrandPriestDisappear();
		TurnOnNearbyLight();
	}

	public void TutorialEnd()
	{
		// Restores every ability, including health loss, and shows the health-burn tooltip for the
		// 10 seconds set in Start.
		Debug.Log("~~~>><< PLAYER IS FREE, TUTORIAL ENDED, GO MURDER EM ALL >><<~~~");
		mCamera.SetFollowTargets (new Transform[] {mPlayer.transform});
		mCamera.SetFollowAttackDirection(true);
		mPlayer.mCanMove = true;
		mPlayer.mCanTransform = true;
		mPlayer.mCanBite = true;
		mPlayer.mCanGrab = true;
		mPlayer.mCanLoseHealth = true;
		ShowTooltip(mHealthBurnTooltip, true);
		mCheckRemoveHealthBurnTooltip = true;
	}
}
