/*
 * Drives one enemy, either a worker or a priest, through a state machine made of three delegates:
 * init, update and end. Start registers the enemy with Enemy_Manager, finds the child animator and
 * enters Patrol through a CtrlRestart transition. Each Update runs the current state's update
 * delegate, steers the rigid body toward mMovementTarget, then lets UpdateStateMachine apply any
 * pending mNextState by running the old end, swapping the delegates and running the new init.
 * States, the manager and other components request changes through SetNextState and the Ping
 * methods, so at most one transition happens per frame. Pathfinding moves the enemy node by node
 * along mPathFound, and dialogue, damage, throwing and dead-body memory all feed back into the
 * same state requests.
 */
using System;
using System.Collections.Generic;

//Class to host all functions related to the Enemy behaviour
public class Component_Enemy: Template
{

    /// <summary>
    /// Passes the entity id to the Template base; every other setup step waits for Start, which
    /// needs the scene's manager and map objects to exist.
    /// </summary>
    public Component_Enemy(uint e) : base(e) { }

    ///How long before the enemy gives up
    public float mLoiterLimit = 3.0f;
    /// <summary>
    /// Seconds spent in NoPathIsConfused before NoPathIsConfusedUpdate returns to the state that
    /// came before it.
    /// </summary>
    public float mNoPathConfuseDuration = 2.0f;

    public float mLightGeneralDist = 6.0f;

    /// <summary>
    /// Half-angle in degrees of the view cone. A target is seen when its bearing differs from
    /// mCurrentFacingAngle by no more than this, so 30 gives a 60-degree cone.
    /// </summary>
    public float mSightFOV = 30.0f;
    /// <summary>
    /// Sight distance, compared against the unsquared 3D distance in both PlayerInSight and
    /// NewDeadBodyInSight.
    /// </summary>
    public float mSightrange = 9.0f;


    /// <summary>
    /// Worker walk and run speeds. SetIsRunning copies one of these into mCurrentMaxSpeed, which
    /// ApplyVelocityControl uses as the length of the target velocity.
    /// </summary>
    public int walkSpeed = 2;
    public int runSpeed = 4;

    /// <summary>
    /// Nothing else in this class reads this field; the comfort-zone check uses mComfortZoneRange
    /// instead.
    /// </summary>
    public int mTooCloseDist = 3;

    public int mMaxHealth = 1;

    public int mInLight = 0;


    //To allow for priests and workers to be reused in different scenes and for values/times to vary,
    //Set these values to the appropriate values in the editor component
    public int walkSpeedPriest = 1;
    /// <summary>
    /// Priest counterpart of runSpeed, picked by SetIsRunning whenever mIsPriest is set.
    /// </summary>
    public int runSpeedPriest = 2;
    /// <summary>
    /// mMovementTarget is the single node being walked to right now, while mPathfindTarget is the
    /// final goal that the path in mPathFound was built for. A change in the goal forces a replan.
    /// </summary>
    protected Vector2 mMovementTarget;
    protected Vector2 mPathfindTarget;
    /// <summary>
    /// Where Investigate walks to; set by the Ping methods, InvestigateNearby and
    /// InvestigateExactLocation.
    /// </summary>
    protected Vector3 mInvestigationTarget;
    protected float mCurrentInvestigateTimer;
    protected Vector3 playerLastSeenPos;
    /// <summary>
    /// Anchor used by HideInLight to detect being cornered. It only moves once the enemy gets 0.3
    /// units away from it.
    /// </summary>
    protected Vector3 mPrevPosition;
    protected Vector3 mHuntTarget;
    /// <summary>
    /// Counts down only while a worker is within mStartAttackDistance during HuntPlayer.
    /// AggroPauseStateInit zeroes it, so the first attack after an aggro pause can start at once.
    /// </summary>
    protected float mCurrentAttackCD;

    /// <summary>
    /// The state whose delegates are installed. It only changes inside UpdateStateMachine.
    /// </summary>
    protected eEnemyState mCurrState;

    /// <summary>
    /// A requested state. It equals mCurrState when nothing is pending, and SetNextState uses that
    /// equality to let only the first request in a frame through.
    /// </summary>
    protected eEnemyState mNextState;
    /// <summary>
    /// Set on every transition. Attack and NoPathIsConfused go back to it when they finish.
    /// </summary>
    protected eEnemyState mPrevState;

    //Temp return from temporary states (nothing here at the moment)
    protected eEnemyState mTempReturnState;

    /// <summary>
    /// Created by SpawnDialogue at the end of Start; AddDialogue checks it for null because states
    /// can ask for dialogue before it exists.
    /// </summary>
    public DialogueComponent dialogue;


    //Display name
    public string mName;

    //Required velocity to kill this enemy
    public float mVelocityToKill;

    /// <summary>
    /// Counts down in Investigate and Suspicious for priests. Each time it drops below zero, a
    /// search call goes out and it resets to mMaxSearchRallyTimer. DelaySearchRally adds to it.
    /// </summary>
    protected float mSearchRallyTimer;

    /// <summary>
    /// Starts at mMaxComfortZoneTimer and drains only while the player is inside mComfortZoneRange;
    /// see PlayerTooCloseForComfort.
    /// </summary>
    protected float mComfortZoneTimer;
    protected float mCurrentSuspiciousTimer;

    /// <summary>
    /// World point Suspicious turns to face, stored by PingSuspicious.
    /// </summary>
    protected Vector3 mSuspiciousDirection;
    /// <summary>
    /// Point the enemy was pushed or thrown from; FallDownStateInit faces toward its x coordinate.
    /// </summary>
    protected Vector3 mPushSource;

    //0 is not used, may want enum for this in the future instead.
    public int mPatrolPath = 0;
    /// <summary>
    /// Index into the manager's patrol path mPatrolPath. PatrolStateInit advances it by one step
    /// before each Patrol run.
    /// </summary>
    public int mCurrentPatrolNode = 0;

    //Prefab to spawn on enemy defeated
    public PrefabAsset mDeathDropPrefab;

    /// <summary>
    /// while interrupting current state, hold the value
    /// after interruption end, direct facing angle to the current forced direction
    /// make adjustment(look around)
    /// </summary>
    protected float mCurrentForcedLookDirection;
    protected float mLookLeftWaitTime;
    protected float mLookRightWaitTime;
    /// <summary>
    /// True while HideInLight has the enemy standing at its light, or after that state ends. False
    /// while it is still running. Read through GetStoppedRunningAway.
    /// </summary>
    protected bool mStoppedRunningAway;

    /// <summary>
    /// Radius for the investigation ping that DealDamage sends to other enemies on every hit.
    /// </summary>
    public float mDeathPingDistance = 10.0f;

    /// <summary>
    /// Range for random investigation.
    /// </summary>
    public Vector2 minMaxInvestigationDistance = new Vector2(4.0f, 6.5f);
    /// <summary>
    /// Seconds between the new random investigation points a priest picks once it reaches its
    /// investigation target.
    /// </summary>
    public float mInvestigateTimer = 4.0f;

    /// <summary>
    /// Priest things
    /// </summary>
    public bool mIsPriest = false;
    /// <summary>
    /// Turns on PriestSenseCheck, the proximity check that does not need sight, with
    /// mPriestSenseRange as its radius.
    /// </summary>
    public bool mPriestSense = false;
    public float mPriestSenseRange = 20.0f;

    public bool mIsGrandPriest = false;
    public bool mGrandPriestAggroSense = false;
    public float mGrandPriestAggroRange = 45.0f;


    /// <summary>
    /// Set from mMaxHealth in Start. DealDamage ignores every hit once this is at or below zero.
    /// </summary>
    protected int mCurrentHealth = 0;

    protected float mTimeSpentIdling = 0.0f;
    /// <summary>
    /// When false, Update neither turns the enemy nor drives its velocity, which leaves the rigid
    /// body free for throws and death. DeadStateInit and ThrowWithForce clear it; several state
    /// inits set it again.
    /// </summary>
    protected bool mMovementInControl = true;
    /// <summary>
    /// True while walking to mMovementTarget. ApplyVelocityControl clears it on arrival through
    /// StopMove, and that is what tells PathfindMoveTowards to drop the reached node.
    /// </summary>
    protected bool mIsMoving = false;

    /// <summary>
    /// mCurrentFacingAngle is the view direction in degrees, in the range -180 to 180, used for
    /// sight checks. Update eases it toward mDesiredFacingAngle, or toward
    /// mCurrentForcedLookDirection while a forced look is active.
    /// </summary>
    protected float mCurrentFacingAngle = 0.0f;

    protected float mDesiredFacingAngle = 0.0f;

    /// <summary>
    /// Speed used by ApplyVelocityControl; only SetIsRunning writes it.
    /// </summary>
    protected float mCurrentMaxSpeed = 0.0f;

    /// <summary>
    /// Time spent heading for the current node. PathfindMoveTowards replans when this passes 1.5
    /// seconds, which unsticks an enemy pushed off its route.
    /// </summary>
    protected float mTimeSpentMovingToTarget = 0.0f;

    /// <summary>
    /// Remaining waypoints. Index 0 is always the node being walked to.
    /// </summary>
    protected List<Vector2> mPathFound = new List<Vector2>();

    public string childSpriteName = "Enemy Mesh";
    public string dialogueName = "Instances/DialogueUI";
    public string pickupName = "PickUp";

    /// <summary>
    /// Patrol direction along the path. PatrolStateInit flips it at either end of the path.
    /// </summary>
    protected bool mPatrolForward = true;
    /// <summary>
    /// When true, the next PatrolStateInit jumps to the path node closest to the enemy and picks a
    /// random direction, instead of stepping from mCurrentPatrolNode.
    /// </summary>
    protected bool mFindNewPatrolNode = true;
    /// <summary>
    /// HideInLight counts as arrived once the enemy is this close to the light in the x/y plane
    /// (compared squared, 2.25 for 1.5).
    /// </summary>
    public float mSafeInLightDistance = 1.5f;
    /// <summary>
    /// Search radius for lights used by SafeLightFound. Start overwrites it with 9, and Update
    /// divides it by 3 once mFranticMeter reaches 3.
    /// </summary>
    public float mLightFoundRange = 8.0f;
    protected float mTimeSpentHiding = 0.0f;
    /// <summary>
    /// Seconds spent within 0.3 units of mPrevPosition while fleeing with no light to go to.
    /// </summary>
    protected float mTimeOnSameLocation = 0.0f;

    protected float deathRadius = 5.0f;


    //Durations and Timers
    ///Time to hide in light before going back to investigating
    public float mHideInLightDuration = 5.0f;


    public float alertOthersRadius = 10.0f;
    /// <summary>
    /// DeadEnd gives up and investigates once the player is farther than this (compared squared,
    /// 225 for 15).
    /// </summary>
    public float mPlayerIsFarAwayRange = 15.0f;



    /// <summary>
    /// Panic counter. Start adds 0 or 1 at random, and each PingPanic with addFrantic adds 1. At 3
    /// it shrinks the light search range; at 4 or more SafeLightFound also rejects lights whose
    /// reach covers the player.
    /// </summary>
    protected int mFranticMeter = 0;
    /// <summary>
    /// Makes the division of mLightFoundRange happen only once, however high the meter climbs.
    /// </summary>
    private bool mFranticRangeReduced = false;


    /// <summary>
    /// Distance within which TriggerAttack actually damages the player; it is larger than
    /// mStartAttackDistance, so a player who steps back during the swing can still be hit.
    /// </summary>
    public float mAttackRange = 4.0f;
    /// <summary>
    /// HuntPlayer starts an attack, or stops a priest, inside this distance, compared squared (4
    /// for 2).
    /// </summary>
    public float mStartAttackDistance = 2.0f;
    public float mAttackDamage = 40.0f;
    /// <summary>
    /// While the player is within this distance, HuntPlayer keeps retargeting to the player's live
    /// position; beyond it the enemy heads for the last tracked position.
    /// </summary>
    public float huntTrackingRange = 9.0f;

    protected bool isDead = false;
    /// <summary>
    /// Set by MaxChewed. DeadStateUpdate then jumps the burn effect to its final value and
    /// deactivates the object in the same frame.
    /// </summary>
    protected bool maxChew = false;

    /// <summary>
    /// Burn-dissolve value for the death effect. Start sets it to 2, and DeadStateUpdate lerps it
    /// toward -6 until it passes -2.25.
    /// </summary>
    protected float deathBurn = 0.0f;



    public float mAttackCD = 1.0f;
    /// <summary>
    /// Set by StopAttack. AttackStateUpdate watches it to leave Attack.
    /// </summary>
    protected bool mEndAttack = false;

    /// <summary>
    /// While true, Update skips ApplyVelocityControl, so the hop is not overridden by walking
    /// velocity. QueryHopOver sets it and StopHop or loss of movement control clears it.
    /// </summary>
    protected bool mIsHopping = false;

    //State machine callbacks
    protected Action mStateInit = null;
    /// <summary>
    /// Swapped as a set by UpdateStateMachine. Update calls mStateUpdate with no null check, so
    /// Start must run one transition before the first Update.
    /// </summary>
    protected Action mStateUpdate = null;
    protected Action mStateEnd = null;

    public AnimatorAccessComponent mChildAnimator = null;
    protected Enemy_Manager mEnemyManager = null;
    protected MapComponent mMapComponent = null;

    /// <summary>
    /// Set by ThrowWithForce and cleared by ThrowableInit and ThrowableEnd. While true, OnCollision
    /// applies impact damage.
    /// </summary>
    public bool mThrown = false;
    /// <summary>
    /// Radius QueryHopOver uses to decide whether a prop is close enough to hop over.
    /// </summary>
    public float mThrowableNearbyRange = 1.0f;

    /// <summary>
    /// Makes the priest attack sound play only on the first AggroPause.
    /// </summary>
    protected bool mKnowOfPlayer = false;

    //Search rally (priests calling others to search)
    public float mMaxSearchRallyTimer = 5.0f;
    /// <summary>
    /// Radius and size passed to RequestBackup when a priest calls a search.
    /// </summary>
    public float mSearchRadius = 15.0f;
    public int mSearchRallySize = 4;
    public float mSearchRallyDelay = 3.0f;

    //Attack rally (priests calling others to attack)
    protected bool mFound = false;
    /// <summary>
    /// Counts up during HuntPlayer or priest sense. AttackRally fires a call when it passes the
    /// limit and starts again from zero. HuntPlayerStateEnd clears it.
    /// </summary>
    protected float mRallyTimer = 0.0f;
    /// <summary>
    /// Limit AttackRally uses when mFound is false; the other limit, 5 seconds, is used after
    /// PingAggroPause set mFound.
    /// </summary>
    protected float mRallyTimerLimitMax = 3.0f;
    protected float mRallyTimerLimitReduced = 5.0f;
    public float mRallyRange = 12.0f;
    public int rallySize = 3;

    /// <summary>
    /// Seconds the player may stay inside mComfortZoneRange before the enemy investigates the
    /// player's position.
    /// </summary>
    public float mMaxComfortZoneTimer = 0.5f;
    protected float mComfortZoneRange = 3.0f;

    /// <summary>
    /// Length of a Suspicious episode; SuspiciousStateInit copies it into mCurrentSuspiciousTimer.
    /// </summary>
    public float mSuspiciousTimer = 5.0f;

    /// <summary>
    /// Child holding the vision cone object. Grabbing and death deactivate its transform;
    /// ThrowableEnd activates it again.
    /// </summary>
    public Component_EnemyFOV fovComponent = null;

    /// <summary>
    /// Seconds held at each side during the left and right look of InvestigatePause, once the turn
    /// is complete.
    /// </summary>
    public float mLookWaitTime = 0.8f;
    protected bool mForceLookingDirection = false;
    /// <summary>
    /// Separates the two halves of LookLeftRightUpdate: false while turning and holding left, true
    /// while turning and holding right.
    /// </summary>
    protected bool mDoneLookingLeft = false;

    public float mDialogueTime = 3.0f;

    /// <summary>
    /// Light that only priests have. Start requires it, and DeadStateUpdate switches it off.
    /// </summary>
    private LightComponentCS mLight = null;

    /// <summary>
    /// Collision mask for the sight ray in PlayerInSight, built in Start.
    /// </summary>
    protected uint layerMask = 0u;


    /// <summary>
    /// Startup the component.
    /// </summary>
    public override void Start()
    {
        // Two mask bits are combined with |=. The ray in PlayerInSight only considers objects on
        // these layers.
        layerMask |= 64u;
        layerMask |= 1u;

        System.Random random = new System.Random();
        // Next(0, 2) returns 0 or 1, so about half of all enemies start one step further along the
        // panic counter.
        mFranticMeter += random.Next(0, 2);
        mLightFoundRange = 9.0f;
        deathBurn = 2.0f;

        // The map and the manager are looked up by component type. Only the manager result is
        // checked here, because Update and nearly every state depend on it.
        mMapComponent = GOList.GetGameObjectWithComponent<MapComponent>().GetComponent<MapComponent>();

        mEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
        if(mEnemyManager == null)
        {
            throw new AccessViolationException("Enemy: Missing Enemy Manager");
        }
        
        // Registering lets the manager use this enemy in its flocking, backup and ping calls.
        mEnemyManager.RegisterEnemy(this);

        mCurrentHealth = 1;
        // The health set just above is at once replaced by mMaxHealth.
        mCurrentHealth = mMaxHealth;

        isDead = false;


        // The first patrol therefore steps from the mCurrentPatrolNode set in the editor, instead
        // of snapping to the closest node.
        mFindNewPatrolNode = false;

        // Several objects can share childSpriteName, so only the one parented to this enemy is
        // taken as its animator. If none matches, mChildAnimator stays null, and the animator
        // calls that follow would fail.
        var childernEntities = GOList.FindAllGameObjectName(childSpriteName);
        foreach(GameObject gameobject in childernEntities)
        {
            if(gameobject.transform.GetParent() == goId)
            {
                mChildAnimator = gameobject.GetComponent<AnimatorAccessComponent>();
                break;
            }
        }

        if (mIsPriest)
        {
            mLight = base.gameObject.GetChildByName("LightSource").GetComponent<LightComponentCS>();
            if(mLight == null)
            {
                throw new AccessViolationException("Enemy Priest: Cant get my light");
            }
        }

        // This must come after the animator lookup, because SetIsRunning writes to the animator as
        // well as setting the walk speed.
        SetIsRunning(false);

        //Transition into a patrol state first.
        mCurrState = eEnemyState.Patrol;
        // CtrlRestart makes UpdateStateMachine treat Patrol as a new state. mStateEnd is still
        // null at this point, so no end callback runs, and PatrolStateInit runs once.
        mNextState = eEnemyState.CtrlRestart;
        UpdateStateMachine();
        // Starts the burn uniform at 10, which DeadStateUpdate later drives down as the body
        // dissolves.
        Material.UpdateUniform(mChildAnimator.goId, 0, "effectBurn", 10.0f);
        SpawnDialogue();
        mComfortZoneTimer = mMaxComfortZoneTimer;

        mCurrentSuspiciousTimer = mSuspiciousTimer;


    }
    /// <summary>
    /// Runs once, from DeadStateInit or BeingChewedInit, whichever comes first; the isDead guard
    /// stops a second death drop. The drop copies the sprite's position, rotation and scale with z
    /// fixed at 2.8, and the vision cone is disabled so the corpse stops seeing.
    /// </summary>
    public void MarkAsDead()
    {
        if (isDead)
            return;

        isDead = true;


        Component_EnemyDeathDrop deathObj =
            GetComponent<Component_EnemyDeathDrop>(Instantiate(mDeathDropPrefab));
        Vector3 pos = mChildAnimator.transform.globalPosition;
        pos.z = 2.8f;
        deathObj.transform.globalPosition = pos;
        deathObj.transform.rotation = mChildAnimator.transform.rotation;
        deathObj.transform.scale = mChildAnimator.transform.scale;

        fovComponent.transform.isActive = false;
    }

    /// <summary>
    /// Function called every frame.
    /// </summary>
    public override void Update()
    {
        // Inactive or paused enemies skip everything, including their state timers, so no timer
        // advances during a pause.
        if (!transform.isActive)
            return;
        if (mMapComponent.GameIsPaused()) return;


        // Throttle for collision sounds; OnCollision allows a new sound only once this has dropped
        // to zero.
        soundTimer -= Time.deltaTime;
        UpdateRenderHighlight();

        // The state logic runs before movement, so a target set this frame is steered toward in
        // the same frame. Transitions it requests wait for UpdateStateMachine below.
        mStateUpdate();


        if (mMovementInControl)
        {
            // LoopedLerp eases across the ±180 wrap at 10 times deltaTime per frame; while
            // mForceLookingDirection is set, the forced angle replaces the movement heading.
            mCurrentFacingAngle = MathHelper.LoopedLerp(
                mCurrentFacingAngle,
                (!mForceLookingDirection) ? mDesiredFacingAngle : mCurrentForcedLookDirection,
                -180.0f, 180.0f, Time.deltaTime * 10.0f);

            mChildAnimator.SetValue("isMove", mIsMoving);
            if (!mIsHopping)
                ApplyVelocityControl();
        }
        else
        {
            // Stop ticking - we're not trying to go somewhere anymore.
            mTimeSpentMovingToTarget = 0.0f;
            // A hop stops as soon as movement control is lost, for example when the enemy is
            // thrown.
            mIsHopping = false;
        }

        // Applies whatever the state update, collisions or outside pings requested this frame; the
        // new state's init runs now, and its update runs next frame.
        UpdateStateMachine();
        // CheckDialogue releases this enemy's share of the manager's dialogue count once its line
        // has timed out.
        CheckDialogue();

        // Once the meter reaches 3 the range is divided by 3 a single time (9 becomes 3).
        if (mFranticMeter >= 3 && !mFranticRangeReduced)
        {
            mLightFoundRange /= 3.0f;
            mFranticRangeReduced = true;
        }


    }

    /// <summary>
    /// Two-frame handshake: MaintainRenderHighlight must be called every frame to keep the pulse
    /// on. UpdateRenderHighlight compares this frame's request with last frame's state to detect
    /// the start and the end.
    /// </summary>
    protected bool mRenderHighlighted = true;
    protected bool mDoRenderHighlight = false;
    /// <summary>
    /// Highlight colour in RGBA; red at full alpha.
    /// </summary>
    protected static readonly Vector4 highlightColor = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);

    /// <summary>
    /// Highlighting is a per-frame request; stop calling this and the highlight fades out on the
    /// next Update.
    /// </summary>
    public void MaintainRenderHighlight()
    {
        mDoRenderHighlight = true;
    }

    protected float mRenderTimer = 0.0f;

    //Functions
    private void UpdateRenderHighlight()
    {
        // Dead enemies never highlight, even while still requested.
        if (mDoRenderHighlight && !isDead)
        {
            // The colour is only sent on the first highlighted frame, not every frame.
            if (!mRenderHighlighted)
                Render.SetHighlightColor(mChildAnimator.goId, highlightColor);

            mRenderTimer += Time.deltaTime;

            // Pulses between 0 and 2.85: at timer 0, cos is 1, giving (0.5 + 0.5) * 2.85 = 2.85;
            // at cos -1 it is 0. The period is about 1.57 seconds.
            Render.SetHighlightIntensity(mChildAnimator.goId,
                (0.5f + (float)Math.Cos(mRenderTimer * 4.0f) / 2.0f) * 2.85f);


        }
        else if (mRenderHighlighted)
        {
            // Resetting the timer makes the next highlight start at full brightness.
            mRenderTimer = 0.0f;
            Render.SetHighlightIntensity(mChildAnimator.goId, 0.0f);

        }

        // Remembers this frame's request and clears it; a caller has to ask again next frame.
        mRenderHighlighted = mDoRenderHighlight;
        mDoRenderHighlight = false;
    }

    //Controls the motion of the enemy towards its movement target

    protected void ApplyVelocityControl()
    {
        // Builds a velocity toward mMovementTarget of length mCurrentMaxSpeed, snaps onto the
        // target when the next step would overshoot, and adds flocking repulsion even while the
        // enemy stands still.
        Vector3 currPos = transform.globalPosition;
        Vector2 targetVelocity = new Vector2(0.0f, 0.0f);

        float speed = mCurrentMaxSpeed;

        if (mIsMoving)
        {
            Vector2 currentPos = new Vector2(currPos.x, currPos.y);
            Vector2 distance = mMovementTarget - currentPos;
            float distanceMag = distance.GetMagnitude();

            // Scales the offset to exactly the current speed: for an offset of (3, 4), distance 5
            // and speed 2, the velocity is (1.2, 1.6).
            targetVelocity = distance * (speed / distanceMag);

            // Arrival test: the target is closer than one frame of travel. At speed 2 and
            // deltaTime 0.016 that is 0.032, so a target 0.03 away is reached now.
            if (distanceMag < speed * Time.deltaTime)
            {
                // StopMove clears mIsMoving. The next PathfindMoveTowards call sees this and moves
                // on to the next waypoint.
                StopMove();
                // Placing the enemy exactly on the node keeps small leftover distances from
                // building up; z is kept as it was.
                transform.globalPosition = new Vector3(mMovementTarget.x, mMovementTarget.y, transform.globalPosition.z);
                targetVelocity = Vector2.ZERO;
            }
            else
            {
                // Only time spent actually moving counts toward the 1.5-second replan in
                // PathfindMoveTowards.
                mTimeSpentMovingToTarget += Time.deltaTime;
            }
        }
        else
        {
            // Stop ticking - we're not trying to go somewhere anymore.
            mTimeSpentMovingToTarget = 0.0f;
        }


        //Perform flocking - add repulsion away from nearby enemies.
        if (mEnemyManager.FlockingAvoidanceBehaviour(currPos, 1.0f, out Vector2 dir))
        {
            // The repulsion is weighted at half speed, so an enemy walking at speed 2 gets at most
            // 1 unit of sideways push per unit of the direction the manager returns.
            targetVelocity += dir * (speed * 0.5f);
        }

        // The velocity is always set, so a standing enemy is set to zero velocity plus repulsion.
        SetRigidBodyVelocity(targetVelocity);
    }



    /// <summary>
    /// Normal-priority request. It is ignored once dead, and ignored when another request is
    /// already pending this frame, so the first caller wins. For example, Patrol asking for Idle
    /// after a ping already asked for Investigate changes nothing.
    /// </summary>
    public virtual void SetNextState(eEnemyState newState)
    {
        if (mCurrState == eEnemyState.Dead)
            return;

        if (mCurrState == mNextState)
            mNextState = newState;
    }

    /// <summary>
    /// Overrides any pending request, but still never leaves Dead; DealDamage uses this so death
    /// cannot be lost to a request made earlier in the same frame.
    /// </summary>
    public virtual void SetNextStateHighPriority(eEnemyState newState)
    {
        if (mCurrState == eEnemyState.Dead)
            return;

        mNextState = newState;
    }

    /// <summary>
    /// Runs only when a request is pending. The old state's end callback runs before the delegates
    /// are swapped, and the new init runs last. A transition made during an init is therefore only
    /// applied at the next call.
    /// </summary>
    protected void UpdateStateMachine()
    {
        //No change of state
        if (mNextState == mCurrState)
            return;

        // CtrlRestart turns into a request for the current state. The code below then runs that
        // state's end and init again, which re-initialises it in place.
        if (mNextState == eEnemyState.CtrlRestart)
        {
            mNextState = mCurrState;
        }

        // mPrevState is taken before the swap, so a restart records the state itself as the
        // previous one.
        mPrevState = mCurrState;
        mCurrState = mNextState;

        //If we have cleanup for this state, run it.
        if (mStateEnd != null)
        {
            // mStateEnd still holds the outgoing state's callback here, because the delegates are
            // only replaced in the switch below.
            mStateEnd();
        }

        // About one transition in four sets mFearFriendMissing; nothing in this class resets it.
        int x = new System.Random().Next() % 4;
        if (x == 1)
        {
            mFearFriendMissing = true;
        }

        //Setup new state
        switch (mCurrState)
        {
            case eEnemyState.Idle:
                mStateInit = IdleStateInit;
                mStateUpdate = IdleStateUpdate;
                mStateEnd = IdleStateEnd;
                break;
            case eEnemyState.Dummy:
                mStateInit = DummyStateInit;
                mStateUpdate = DummyStateUpdate;
                mStateEnd = DummyStateEnd;
                break;
            case eEnemyState.Patrol:
                mStateInit = PatrolStateInit;
                mStateUpdate = PatrolStateUpdate;
                mStateEnd = PatrolStateEnd;
                break;
            case eEnemyState.Investigate:
                mStateInit = InvestigateStateInit;
                mStateUpdate = InvestigateStateUpdate;
                mStateEnd = InvestigateStateEnd;
                break;
            case eEnemyState.HideInLight:
                mStateInit = HideInLightStateInit;
                mStateUpdate = HideInLightStateUpdate;
                mStateEnd = HideInLightStateEnd;
                break;
            case eEnemyState.Dead:
                // Dialogue is cut when entering Dead, before the dead state's init runs.
                StopDialogue();
                mStateInit = DeadStateInit;
                mStateUpdate = DeadStateUpdate;
                mStateEnd = DeadStateEnd;
                break;
            case eEnemyState.HuntPlayer:
                mStateInit = HuntPlayerStateInit;
                mStateUpdate = HuntPlayerStateUpdate;
                mStateEnd = HuntPlayerStateEnd;
                break;
            case eEnemyState.Attack:
                mStateInit = AttackStateInit;
                mStateUpdate = AttackStateUpdate;
                mStateEnd = AttackStateEnd;
                break;
            case eEnemyState.NoPathIsConfused:
                mStateInit = NoPathIsConfusedInit;
                mStateUpdate = NoPathIsConfusedUpdate;
                mStateEnd = NoPathIsConfusedEnd;
                break;
            case eEnemyState.Throwable:
                mStateInit = ThrowableInit;
                mStateUpdate = ThrowableUpdate;
                mStateEnd = ThrowableEnd;
                break;
            case eEnemyState.BeingChewed:
                mStateInit = BeingChewedInit;
                mStateUpdate = BeingChewedUpdate;
                mStateEnd = BeingChewedEnd;
                break;
            case eEnemyState.AggroPause:
                mStateInit = AggroPauseStateInit;
                mStateUpdate = AggroPauseStateUpdate;
                mStateEnd = AggroPauseStateEnd;
                break;
            case eEnemyState.PanicPause:
                mStateInit = PanicPauseStateInit;
                mStateUpdate = PanicPauseStateUpdate;
                mStateEnd = PanicPauseStateEnd;
                break;
            case eEnemyState.Suspicious:
                mStateInit = SuspiciousStateInit;
                mStateUpdate = SuspiciousStateUpdate;
                mStateEnd = SuspiciousStateEnd;
                break;
            case eEnemyState.FallDown:
                mStateInit = FallDownStateInit;
                mStateUpdate = FallDownStateUpdate;
                mStateEnd = FallDownStateEnd;
                break;
            case eEnemyState.TripOver:
                mStateInit = TripOverStateInit;
                mStateUpdate = TripOverStateUpdate;
                mStateEnd = TripOverStateEnd;
                break;
            case eEnemyState.DeadEnd:
                mStateInit = DeadEndStateInit;
                mStateUpdate = DeadEndStateUpdate;
                mStateEnd = DeadEndStateEnd;
                break;
            case eEnemyState.InvestigatePause:
                mStateInit = InvestigatePauseStateInit;
                mStateUpdate = InvestigatePauseStateUpdate;
                mStateEnd = InvestigatePauseStateEnd;
                break;

            default:
                // Any enum value without a case here, including CtrlRestart itself, throws an
                // exception instead of leaving stale delegates in place.
                throw new InvalidOperationException("Enemy: Invalid new state");
        }

        // Run init for the new state.
        mStateInit();
    }

    public eEnemyState GetCurrentState()
    {
        return mCurrState;
    }



    //****** IDLE STATE ******
    
    protected void IdleStateInit()
    {
        // Idle stands still and counts loiter time; the loiter time only advances while the player
        // is out of sight.
        StopMove();
        mMovementInControl = true;

        mTimeSpentIdling = 0.0f;
    }

    protected void IdleStateUpdate()
    {
        // The comfort-zone check and priest sense come first; their requests win over anything
        // asked for later in this update, since SetNextState keeps the first pending request.
        PlayerTooCloseForComfort();
        PriestSenseCheck();

        //See new dead body? (put before sight cos panic priority)
        if (NewDeadBodyInSight(out Vector3 deadPos))
        {
            // A newly seen body makes the enemy panic toward it, through PingPanic with
            // addFrantic, which also raises the panic counter. Priests return from PingPanic
            // without panicking.
            AddDialogue("DeadBodyPanic",mDialogueTime);
            PingPanic(deadPos, true);
        }

        if (PlayerInSight())
        {
            
            //Priests barely ever just react in fear. If they see the player, they'll be aggro'd
            //Workers might be scared and panic if dead bodies around.
            if (mIsPriest)
            {

                AddDialogue("PriestSeePlayerAggro",mDialogueTime);

                SetNextState(eEnemyState.AggroPause);

            }
            else
            {
                // For workers this checks for Nightmare exactly. Any player state other than
                // Nightmare, including Normal, leads to AggroPause.
                if (PlayerControllerComponent.GetCurrState() == ePlayerState.Nightmare)
                {
                    AddDialogue("WorkerSeePlayerNightmarePanic",mDialogueTime);

                    // PanicPause and HideInLight flee relative to this stored threat position.
                    UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);

                    SetNextState(eEnemyState.PanicPause);
                }
                else
                {
                    AddDialogue("WorkerSeePlayerSmallAggro",mDialogueTime);

                    SetNextState(eEnemyState.AggroPause);
                }
            }




        }
        else
        {
            //If no idle timer remains
            if (mTimeSpentIdling >= mLoiterLimit)
            {
                //No path to pathfind, just stay idle.
                if (mEnemyManager.GetPathLength(mPatrolPath) > 1)
                {
                    // An enemy with a patrol path of one node or fewer stays idle for good unless
                    // something pings it.
                    SetNextState(eEnemyState.Patrol);
                }

            }
            else
                mTimeSpentIdling += Time.deltaTime;
        }
    }

    protected void IdleStateEnd()
    {

    }
    //****** END IDLE STATE ******

    //****** Dummy(Halloween) STATE ******
    protected void DummyStateInit()
    {
        // The Dummy state only halts the enemy; its update does nothing, so it stays put until
        // ForceState or another request moves it on.
        StopMove();
        mMovementInControl = true;
    }

    protected void DummyStateUpdate()
    {

    }

    protected void DummyStateEnd()
    {

    }
    //****** END Dummy(Halloween) STATE ******

    //****** Patrol STATE ******
    private void PatrolStateInit()
    {
        // Moves the patrol index one step, turning around at the ends. For a 4-node path going
        // forward at node 3, node 3 + 1 equals the length 4, so the direction flips and the index
        // becomes 2. Going backward at node 0, it flips and becomes 1.
        SetIsRunning(false);

        if (mFindNewPatrolNode)
        {
            // Jumps to the nearest node of the path and picks a direction at random, which avoids
            // walking back across the map to a stale index.
            mCurrentPatrolNode = mEnemyManager.GetClosestNodeInPath(transform.globalPosition, mPatrolPath);

            mPatrolForward = new System.Random().NextDouble() > 0.5;
            mFindNewPatrolNode = false;
        }
        else
        {
            var _length = mEnemyManager.GetPathLength(mPatrolPath);
            if (_length > 1)
            {
                if (mPatrolForward)
                {
                    if (mCurrentPatrolNode + 1 == _length)
                        mPatrolForward = false;
                }
                else
                {
                    if (mCurrentPatrolNode == 0)
                        mPatrolForward = true;
                }

                mCurrentPatrolNode += (mPatrolForward) ? 1 : (-1);
            }
        }

    }

    /// <summary>
    /// Same sight reactions as Idle. When nothing is seen, the enemy walks to the current patrol
    /// node and switches to Idle on arrival. Idle then returns to Patrol, whose init advances the
    /// node.
    /// </summary>
    protected void PatrolStateUpdate()
    {
        PlayerTooCloseForComfort();
        PriestSenseCheck();

        //See new dead body?
        if (NewDeadBodyInSight(out Vector3 deadPos))
        {
            AddDialogue("DeadBodyPanic",mDialogueTime);
            PingPanic(deadPos, true);
        }

        if (PlayerInSight())
        {
            
            if (mIsPriest)
            {
                AddDialogue("PriestSeePlayerAggro",mDialogueTime);

                SetNextState(eEnemyState.AggroPause);
            }
            else
            {
                if (PlayerControllerComponent.GetCurrState() == ePlayerState.Nightmare)
                {
                    AddDialogue("WorkerSeePlayerNightmarePanic",mDialogueTime);

                    UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);

                    SetNextState(eEnemyState.PanicPause);

                }
                else
                {
                    AddDialogue("WorkerSeePlayerSmallAggro",mDialogueTime);

                    SetNextState(eEnemyState.AggroPause);
                }
            }

        }
        else if (PathfindMoveTowards(mEnemyManager.GetPathNode(mPatrolPath, mCurrentPatrolNode)))
        {
            // PathfindMoveTowards also returns true when no path exists, so an unreachable node
            // leads to Idle and then to the next node.
            SetNextState(eEnemyState.Idle);
        }

    }

    protected void PatrolStateEnd()
    {

    }
    //****** END Patrol STATE ******

    //****** INVESTIGATE STATE ******

    protected void InvestigateStateInit()
    {
        // Priests search at a run and workers walk.
        SetIsRunning(mIsPriest);

        mMovementInControl = true;
        mCurrentInvestigateTimer = mInvestigateTimer;
        // Zero means a priest's first search call goes out on the first frame after it reaches its
        // target.
        mSearchRallyTimer = 0.0f;
    }

    protected void InvestigateStateUpdate()
    {
        PlayerTooCloseForComfort();

        if (NewDeadBodyInSight(out Vector3 deadPos))
        {
            AddDialogue("DeadBodyPanic",mDialogueTime);
            PingPanic(deadPos, true);
        }

        if (PlayerInSight())
        {
            if (mIsPriest)
            {
                AddDialogue("PriestSeePlayerAggro",mDialogueTime);

                SetNextState(eEnemyState.AggroPause);
            }
            else
            {
                // Unlike Idle and Patrol, this branch checks for Normal exactly: workers treat
                // every player state other than Normal as a reason to panic.
                if (PlayerControllerComponent.GetCurrState() == ePlayerState.Normal)
                {
                    AddDialogue("WorkerSeePlayerSmallAggro",mDialogueTime);

                    SetNextState(eEnemyState.AggroPause);
                }
                else
                {
                    AddDialogue("WorkerSeePlayerNightmarePanic",mDialogueTime);

                    UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);
                    SetNextState(eEnemyState.PanicPause);
                }
            }

        }

        // This runs even when the player was just seen. A pending AggroPause or PanicPause request
        // then takes priority over the arrival request, because SetNextState keeps the first one.
        if (PathfindMoveTowards(mInvestigationTarget))
        {
            if (!mIsPriest)
            {
                AddDialogue("WorkerInvestigatePause",mDialogueTime);
                SetNextState(eEnemyState.InvestigatePause);
            }
            else
            {
                // Priests stay in Investigate and wander: every mInvestigateTimer seconds they
                // pick a point at twice the usual range, 8 to 13 units with the defaults.
                mCurrentInvestigateTimer -= Time.deltaTime;
                if (mCurrentInvestigateTimer < 0)
                {
                    mCurrentInvestigateTimer = mInvestigateTimer;
                    InvestigateNearby(minMaxInvestigationDistance.x * 2.0f, minMaxInvestigationDistance.y * 2.0f);
                }

                mSearchRallyTimer -= Time.deltaTime;
                if (mSearchRallyTimer < 0.0f)
                {
                    Audio.PlaySfx(goId, "LanternShake", 1.0f);
                    AddDialogue("PriestSearchCall", mDialogueTime);
                    mEnemyManager.RequestBackup(mSearchRallySize, 0, transform.globalPosition, mSearchRadius, 0);
                    mSearchRallyTimer = mMaxSearchRallyTimer;
                }


            }

        }
        // Every investigating frame pushes up the reinforce level of spawn tents within 10 units.
        PingSpawnTent(transform.globalPosition, 10.0f);
    }

    protected void InvestigateStateEnd()
    {

    }
    //****** END INVESTIGATE STATE ******

    //****** DEAD STATE ******

    protected void DeadStateInit()
    {
        // Reports the death to the manager and records this enemy in its priest or worker position
        // list, which NewDeadBodyInSight reads. Movement control is dropped so the body is not
        // steered.
        mEnemyManager.AddDeadEnemyNameToList(mName);

        mChildAnimator.SetValue("isDead", true);
        mEnemyManager.ReportEnemyDead();
        mMovementInControl = false;
        if (mIsPriest)
            mEnemyManager.AddDeadPriestPositionToList(this);
        else
            mEnemyManager.AddDeadWorkerPositionToList(this);

        MarkAsDead();

    }

    /// <summary>
    /// Dissolves the body each frame. deathBurn moves from 2 toward -6 by 0.45 times deltaTime of
    /// the remaining gap, and the object is deactivated once it passes -2.25; a max chew skips
    /// straight to the end.
    /// </summary>
    protected void DeadStateUpdate()
    {
        if (maxChew)
        {
            Material.UpdateUniform(mChildAnimator.goId, 0, "effectBurn", -6.0f);
            transform.isActive = false;
        }
        else
        {
            deathBurn = MathHelper.LerpFloat(deathBurn, -6.0f, Time.deltaTime * 0.45f);
            Material.UpdateUniform(mChildAnimator.goId, 0, "effectBurn", deathBurn);

            if (deathBurn < -2.25f)
                transform.isActive = false;
        }

        if (mIsPriest)
        {
            // Priests switch their light off every frame until the object is deactivated.
            mLight.SetLightOn(false);
        }

        if (mIsGrandPriest)
        {
            // While it is dying, a grand priest sends a panic ping with radius 30 every frame and
            // sets the shared flag on the manager.
            mEnemyManager.PingAllPanic(gameObject.transform.globalPosition, 30.0f, null);
            Enemy_Manager.m_GrandPriestDead = true;
        }
    }

    protected void DeadStateEnd()
    {
        mChildAnimator.SetValue("isDead", false);
    }
    //****** END DEAD STATE ******



	protected EnemyColliderCheckViaMeshComp mMyCollider = null;

    /// <summary>
    /// Stores the mesh collider checker that another component attaches to this enemy.
    /// </summary>
    public void SetmMyCollider(EnemyColliderCheckViaMeshComp newmMyCollider) { mMyCollider = newmMyCollider; }
    public EnemyColliderCheckViaMeshComp GetmMyCollider() { return mMyCollider; }


    //BIOLUMINESCENT STATE
    protected void HideInLightStateInit()
    {
        // Fleeing is done at a run. Priests only pass through: they record the player's position
        // and request AggroPause, which the next UpdateStateMachine applies.
        SetIsRunning(true);

        if (mIsPriest)
        {
            playerLastSeenPos = mEnemyManager.GetPlayer().transform.globalPosition;
            SetNextState(eEnemyState.AggroPause);

        }

        mMovementInControl = true;
        mTimeSpentHiding = 0.0f;
        Audio.PlaySfx(goId, "ContrPanicRun", 1.0f);

        // Starts the cornered check from where the flight begins.
        mPrevPosition = transform.position;
        mTimeOnSameLocation = 0.0f;
    }

    /// <summary>
    /// Runs to the best safe light and waits there for mHideInLightDuration before investigating.
    /// With no light, it flees straight away from the player and gives up in DeadEnd if cornered. A
    /// Normal player in sight turns the fear into aggro.
    /// </summary>
    protected virtual void HideInLightStateUpdate()
    {
        //call to move towards safe light

        if (SafeLightFound(out Vector3 _lightSourcePos))
        {
            Vector2 lightPos = new Vector2(_lightSourcePos.x, _lightSourcePos.y);
            Vector2 enemyPos = new Vector2(transform.globalPosition.x, transform.globalPosition.y);

            // Compared squared: with the default 1.5, an enemy more than 1.5 units from the light
            // keeps running.
            if ((lightPos - enemyPos).GetSquaredMagnitude() > mSafeInLightDistance * mSafeInLightDistance)
            {
                PathfindMoveTowards(_lightSourcePos);
                // Fleeing enemies make Patrol, Idle and Dummy enemies within 10 units suspicious.
                mEnemyManager.PingAllSuspicious(transform.position, 10.0f);
                mStoppedRunningAway = false;
            }
            else
            {
                //Stop at light
                StopMove();
                mStoppedRunningAway = true;

                mTimeSpentHiding += Time.deltaTime;
                // The hiding time only passes while standing at the light; seeing the player,
                // below, resets it to zero.
                if (mTimeSpentHiding > mHideInLightDuration)
                {
                    AddDialogue("WorkerScaredInvestigate", mDialogueTime);
                    InvestigateNearby();

                    SetNextState(eEnemyState.Investigate);
                }
            }

        }
        else
        {
            //No light found - run directly away from the player

            Vector3 pos = mEnemyManager.GetPlayer().transform.globalPosition;
            Vector3 curr = transform.globalPosition;
            // Mirrors the player through the enemy to get a point the same distance beyond it:
            // player (0,0) and enemy (3,0) give target (6,0). SetMoveTowards then walks straight
            // there without pathfinding.
            Vector3 target = (2 * curr) - pos;

            SetMoveTowards(new Vector2(target.x, target.y));

            mStoppedRunningAway = false;

            // Staying within 0.3 units of the same spot for 2.6 s in a row counts as cornered and
            // goes to DeadEnd.
            if (Vector3.GetDistance(mPrevPosition, transform.position) < 0.3f)
            {
                mTimeOnSameLocation += Time.deltaTime;
                if (mTimeOnSameLocation > 2.6f)
                {
                    AddDialogue("WorkerDeadEndStart", mDialogueTime);
                    SetNextState(eEnemyState.DeadEnd);
                }
            }
            else
            {
                mTimeOnSameLocation = 0.0f;
                // Moving more than 0.3 units resets the stall timer and moves the anchor.
                mPrevPosition = transform.position;
            }

            mEnemyManager.PingAllSuspicious(transform.position, 10.0f);

        }

        if (PlayerInSight())
        {
            mTimeSpentHiding = 0.0f;

        }

        // The aggro switch only applies while the player is in the Normal state; a player in any
        // other state only resets the hiding timer.
        if (PlayerInSight() && PlayerControllerComponent.GetCurrState() == ePlayerState.Normal)
        {
            AddDialogue("WorkerSeePlayerSmallAggro", mDialogueTime);

            SetNextState(eEnemyState.AggroPause);
        }

        // Two calls raise each nearby tent's reinforce level twice per frame.
        PingSpawnTent(transform.globalPosition, 10.0f);
        PingSpawnTent(transform.globalPosition, 10.0f);
    }

    protected void HideInLightStateEnd()
    {
        // Marks the flight as over for GetStoppedRunningAway, whatever state comes next.
        mStoppedRunningAway = true;

    }

    //HUNT STATE
    protected void HuntPlayerStateInit()
    {
        SetIsRunning(true);
        mMovementInControl = true;

        // Starts by chasing the player's position at the moment the hunt begins.
        mHuntTarget = mEnemyManager.GetPlayer().transform.globalPosition;
    }

    /// <summary>
    /// Chases the player. It updates the target while the player is within huntTrackingRange,
    /// attacks or holds position inside mStartAttackDistance, and falls back to investigating
    /// nearby once the last target has been reached without the player in reach.
    /// </summary>
    protected void HuntPlayerStateUpdate()
    {
        Vector2 currPosVect2 = new Vector2(transform.globalPosition.x, transform.globalPosition.y);

        Vector3 playerPos = mEnemyManager.GetPlayer().transform.globalPosition;
        Vector2 playerPosVect2 = new Vector2(playerPos.x, playerPos.y);

        // A worker seeing a player who is not Normal drops the hunt and panics instead.
        if (!mIsPriest && PlayerInSight() && PlayerControllerComponent.GetCurrState() != ePlayerState.Normal)
        {
            AddDialogue("WorkerSeePlayerNightmarePanic",mDialogueTime);
            SetNextState(eEnemyState.PanicPause);
        }

        // Priests call for attack backup on a timer; see AttackRally.
        if (mIsPriest)
        {
            if (mFound)
                AttackRally(mRallyTimerLimitReduced);
            else
                AttackRally(mRallyTimerLimitMax);
        }

        // Squared once, so the distance tests below avoid a square root.
        float _startAttackDist = mStartAttackDistance * mStartAttackDistance;

        if ((currPosVect2 - playerPosVect2).GetSquaredMagnitude() < (huntTrackingRange * huntTrackingRange))
        {
            mHuntTarget = playerPos;
        }

        //NewAttackDetector
        if ((currPosVect2 - playerPosVect2).GetSquaredMagnitude() < _startAttackDist)
        {
            //Min distance reached for attack, yet outside detector range
            if (mIsPriest)
            {
                // Priests do not attack; they stop within reach and rely on the backup they call.
                StopMove();
            }
            else
            {
                // The cooldown only runs down while the worker is within range. Leaving and coming
                // back keeps whatever time is left.
                if (mCurrentAttackCD <= 0.0f)
                {
                    mCurrentAttackCD = mAttackCD;
                    SetNextState(eEnemyState.Attack);
                }
                else
                {
                    mCurrentAttackCD -= Time.deltaTime;
                }
            }
        }
        else if (PathfindMoveTowards(mHuntTarget))
        {
            //Couldnt route to the lost player
            AddDialogue("LostPlayerLocation",mDialogueTime);
            // Reaching the hunt target, or finding no route to it, means the player was lost; the
            // enemy then searches a random spot near itself.
            InvestigateNearby();
            SetNextState(eEnemyState.Investigate);
        }



        // Hunting pushes up the reinforce level of tents within 10 units every frame.
        PingSpawnTent(transform.globalPosition, 10.0f);
    }


    protected void HuntPlayerStateEnd()
    {
        // Resets the state AttackRally reads, so the next hunt waits out a full rally period
        // before its first call.
        mFound = false;
        mRallyTimer = 0.0f;
    }


    /// <summary>
    /// Adds deltaTime every call and fires when the total passes the limit. With a limit of 3, a
    /// call goes out on the first frame after 3 seconds of hunting, and the timer restarts from
    /// zero.
    /// </summary>
    protected void AttackRally(float mRallyTimerLimit)
    {
        if (mRallyTimer > mRallyTimerLimit)
        {
            Audio.PlaySfx(goId, "LanternShake", 1.0f);
            AddDialogue("PriestAttackCall", mDialogueTime);
            mRallyTimer = 0.0f;
            // Sends the same RequestBackup call as the search call, but with rallySize and
            // mRallyRange, and 1 instead of 0 as its last argument.
            mEnemyManager.RequestBackup(rallySize, 0, transform.globalPosition, mRallyRange, 1);
        }
        mRallyTimer += Time.deltaTime;

    }

    /// <summary>
    /// Being chewed stops the enemy and alerts enemies within 10 units to investigate. MarkAsDead
    /// then leaves the death drop at once, even though the state is not Dead.
    /// </summary>
    protected void BeingChewedInit()
    {
        StopMove();
        mEnemyManager.PingAllInvestigation(transform.globalPosition, 10.0f);
        // forceDialogue bypasses the manager's dialogue limit for this line.
        AddDialogue("WorkerBeingChewed",mDialogueTime,true);

        mChildAnimator.SetValue("isChewed", true);
        MarkAsDead();
    }

    /// <summary>
    /// Three calls raise each tent within 8 units by three levels per frame while chewed.
    /// </summary>
    protected void BeingChewedUpdate()
    {
        PingSpawnTent(transform.globalPosition, 8.0f);
        PingSpawnTent(transform.globalPosition, 8.0f);
        PingSpawnTent(transform.globalPosition, 8.0f);

    }

    protected void BeingChewedEnd()
    {

        mChildAnimator.SetValue("isChewed", false);

    }


    /// <summary>
    /// The attack animation drives the rest. TriggerAttack, AttackSound and StopAttack are public
    /// so they can be called from outside while the animation plays.
    /// </summary>
    protected void AttackStateInit()
    {
        StopMove();
        mChildAnimator.SetValue("isAttack", true);

        mEndAttack = false;
        // Half the normal duration, so the shout fits the short attack.
        AddDialogue("WorkerStartAttack", mDialogueTime / 2);
    }

    protected void AttackStateUpdate()
    {
        // Either the end signal, or a player who is no longer Normal, returns the enemy to the
        // state it attacked from, normally HuntPlayer.
        PingSpawnTent(transform.globalPosition, 8.0f);

        // move on asap
        if (mEndAttack || PlayerControllerComponent.GetCurrState() != ePlayerState.Normal)
            SetNextState(mPrevState);
    }

    protected void AttackStateEnd()
    {
        mChildAnimator.SetValue("isAttack", false);
    }

    public void StopAttack()
    {
        mEndAttack = true;
    }

    /// <summary>
    /// Damage lands only if the player is still within mAttackRange (squared: 16 for 4) and still
    /// Normal when this is called. The enemy's position is passed as the damage source.
    /// </summary>
    public void TriggerAttack()
    {
        PlayerControllerComponent player = mEnemyManager.GetPlayer();

        Vector2 curr = new Vector2(transform.globalPosition.x, transform.globalPosition.y);
        Vector2 p = new Vector2(player.transform.globalPosition.x, player.transform.globalPosition.y);

        float distance = mAttackRange * mAttackRange;

        if ((curr - p).GetSquaredMagnitude() <= distance && PlayerControllerComponent.GetCurrState() == ePlayerState.Normal)
        {
            player.TakeDamage(mAttackDamage, new Vector2(transform.position.x, transform.position.y));
        }
    }

    public void AttackSound()
    {
        Audio.PlaySfx(goId, "WorkerKick", 1.0f);
    }

    //Confused state - plays for when enemy cant pathfind, similar to idle, but has an explicit confusion
    protected void NoPathIsConfusedInit()
    {
        // Stands still for mNoPathConfuseDuration and then returns to the state before it.
        StopMove();
        mMovementInControl = true;

        mTimeSpentIdling = 0.0f;
    }

    protected void NoPathIsConfusedUpdate()
    {
        // Checked before adding time, so the return request is made on the first frame after the
        // duration has passed.
        if (mTimeSpentIdling >= mNoPathConfuseDuration)
            SetNextState(mPrevState);

        mTimeSpentIdling += Time.deltaTime;
    }

    protected void NoPathIsConfusedEnd()
    {
    }


    //Status / being grabbed by player


    protected void ThrowableInit()
    {
        // The enemy is being held; it stops moving, stops seeing, and makes enemies within 3 units
        // panic. Passing this to PingAllPanic is how the manager can tell which enemy is being
        // held.
        mThrown = false;
        mChildAnimator.SetValue("isGrabbed", true);

        mEnemyManager.PingAllPanic(transform.globalPosition, 3.0f, this);
        AddDialogue("WorkerGrabbed",mDialogueTime,true);


        fovComponent.transform.isActive = false;
        StopMove();
    }

    protected void ThrowableUpdate()
    {
        float velocity = GetRigidBodyVelocity().GetMagnitude();
        // After a throw, HideInLight is requested once the body has slowed below 0.5, with the
        // player as the push source. A Dead request already pending is left alone.
        if (mThrown && velocity < 0.5f)
        {
            SetTempReturnState(eEnemyState.HideInLight);
            SetPushSource(mEnemyManager.GetPlayer().transform.globalPosition);
            if (mNextState != eEnemyState.Dead)
                SetNextState(eEnemyState.HideInLight);
        }

        PingSpawnTent(transform.globalPosition, 10.0f);
    }

    protected void ThrowableEnd()
    {
        // Whatever follows the throw gets movement control and vision back.
        mThrown = false;
        mMovementInControl = true;
        fovComponent.transform.isActive = true;
        mChildAnimator.SetValue("isGrabbed", false);
    }

    /// <summary>
    /// Trigger overlaps are ignored; the throw logic works through OnCollision instead.
    /// </summary>
    public override void OnTriggerEnter(uint other)
    {
    }

    /// <summary>
    /// A thrown enemy that hits another enemy deals one damage to both, and dims the player's glare
    /// to 0.2.
    /// </summary>
    protected void ThrownAtEnemy(Component_Enemy enemy)
    {
        DealDamage(1);
        PlayerControllerComponent.glareAmount = 0.2f;
        enemy.DealDamage(1);
    }

    /// <summary>
    /// soundTimer counts down in Update, and prevSoundEmitter holds the last collider that played a
    /// sound. Together they stop one bounce from playing many sounds.
    /// </summary>
    float soundTimer = -1.0f;
    uint prevSoundEmitter = 5000U;

    /// <summary>
    /// Collisions only matter while thrown, which includes the knockback from DealDamage. Each
    /// contact costs this enemy one health, so bouncing can kill it. The first contact also
    /// requests PanicPause, unless death is already pending.
    /// </summary>
    public override void OnCollision(uint other)
    {
        if (mThrown)
        {
            Component_Enemy enemy = GetComponent<Component_Enemy>(other);

            if (enemy != null)
            {
                ThrownAtEnemy(enemy);
            }
            else
            {
                DealDamage(1);

            }


            if (mNextState != eEnemyState.Dead)
                SetNextState(eEnemyState.PanicPause);
            float mag = GetRigidBodyVelocity().GetMagnitude();

            // A sound needs a new collider, 0.3 seconds since the last one, and an impact speed
            // above 2.
            if (other != prevSoundEmitter && soundTimer <= 0.0f && mag > 2.0f)
            {
                Audio.PlaySfx(goId, "ObjThrow", 1.0f);
                prevSoundEmitter = other;
                soundTimer = 0.3f;
            }

            // A fast impact within 5 units of the player, against anything except the player, adds
            // screen shake, a goo effect and a paint splash. The splash depth grows with speed: at
            // speed 4 its third size value is 0.3.
            if ((PlayerControllerComponent.position - transform.globalPosition).GetMagnitude() < 5.0f
                && mag > 2.0f)
            {
                if (!HasComponent<PlayerControllerComponent>(other))
                {
                    PlayerControllerComponent.triggerGooEffect();
                    CameraControllerComponent.AddScreenshake(5.0f);
                    PlayerControllerComponent.glareAmount = 0.1f;
                    Render.PaintArea(transform.globalPosition, new Vector3(0.1f, 0.35f, 0.075f * mag), 10.0f);
                }
            }
        }
    }

    //Update facing direction and animation during being grabbed (throwable)
    //Set restartAnimation to true when we want to play the starting animation again
    public void UpdateThrownAnimation(bool facingRight, bool restartAnimation)
    {
        // Called while the enemy is held to flip the sprite, and to replay the grab animation when
        // asked.
        mChildAnimator.SetValue("facingRight", facingRight);

        if (restartAnimation)
            mChildAnimator.RestartAnimation();
    }

    /// <summary>
    /// Starts a throw: mThrown arms collision damage, and losing movement control keeps
    /// ApplyVelocityControl from cancelling the force.
    /// </summary>
    public void ThrowWithForce(ref Vector2 force)
    {
        mThrown = true;
        mMovementInControl = false;
        AddForce(ref force);
    }


    //Reacting to player
    protected void AggroPauseStateInit()
    {
        // Faces the stored threat only if it is more than 0.05 units away horizontally, so a
        // threat straight above or below keeps the sprite's current facing.
        float directionToLook = playerLastSeenPos.x - transform.globalPosition.x;

        if (Math.Abs(directionToLook) > 0.05f)
            mChildAnimator.SetValue("facingRight", directionToLook > 0.0f);

        StopMove();
        // The stored threat is replaced after the facing was chosen, so this frame's facing uses
        // the older position.
        UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);
        mChildAnimator.SetValue("isScared", true);
        mChildAnimator.SetValue("isAggroPause", true);

        mCurrentAttackCD = 0.0f;


        if (mIsPriest && !mKnowOfPlayer)
        {
            Audio.PlaySfx(goId, "PriestAttackTriggered", 1.0f);
            mKnowOfPlayer = true;

        }

    }

    /// <summary>
    /// AggroPause only waits and pushes up nearby tents; StopAggroPause has to be called from
    /// outside to move on to HuntPlayer.
    /// </summary>
    protected void AggroPauseStateUpdate()
    {
        PingSpawnTent(transform.globalPosition, 8.0f);
    }

    protected void AggroPauseStateEnd()
    {

    }

    /// <summary>
    /// Ends the aggro pause and requests HuntPlayer.
    /// </summary>
    public void StopAggroPause()
    {
        mChildAnimator.SetValue("isAggroPause", false);
        SetNextState(eEnemyState.HuntPlayer);
    }

    /// <summary>
    /// Same facing and threat update as AggroPauseStateInit, with the panic animation flag instead.
    /// </summary>
    protected void PanicPauseStateInit()
    {
        float directionToLook = playerLastSeenPos.x - transform.globalPosition.x;

        if (Math.Abs(directionToLook) > 0.05f)
            mChildAnimator.SetValue("facingRight", directionToLook > 0.0f);

        StopMove();
        UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);

        mChildAnimator.SetValue("isScared", true);
        mChildAnimator.SetValue("isPanicPause", true);

    }

    protected void PanicPauseStateUpdate()
    {
        PingSpawnTent(transform.globalPosition, 8.0f);

    }

    protected void PanicPauseStateEnd()
    {


    }

    /// <summary>
    /// Ends the panic pause and requests HideInLight to flee.
    /// </summary>
    public void StopPanicPause()
    {
        mChildAnimator.SetValue("isPanicPause", false);
        SetNextState(eEnemyState.HideInLight);
    }


    //Distracted state, for clicking / throwing at uninmportant enemy
    protected void SuspiciousStateInit()
    {
        // Locks the view onto the disturbance; Update's lerp turns toward it while this state
        // lasts.
        mForceLookingDirection = true;
        mCurrentForcedLookDirection = VectorToDeg(transform.position, mSuspiciousDirection);
        mCurrentSuspiciousTimer = mSuspiciousTimer;


    }

    /// <summary>
    /// Stays looking at the disturbance until mCurrentSuspiciousTimer runs out, then returns to
    /// mTempReturnState, which PingSuspicious set to the state it interrupted. Seeing the player or
    /// a new body ends it early, and priests keep searching while they wait.
    /// </summary>
    protected void SuspiciousStateUpdate()
    {
        PlayerTooCloseForComfort();

        if (NewDeadBodyInSight(out Vector3 deadPos))
        {
            AddDialogue("DeadBodyPanic",mDialogueTime);
            PingPanic(deadPos, true);
        }

        if (PlayerInSight())
        {
            if (mIsPriest)
            {
                AddDialogue("PriestSeePlayerAggro",mDialogueTime);

                SetNextState(eEnemyState.AggroPause);






            }
            else
            {
                if (PlayerControllerComponent.GetCurrState() == ePlayerState.Nightmare)
                {
                    AddDialogue("WorkerSeePlayerNightmarePanic",mDialogueTime);

                    UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);
                    SetNextState(eEnemyState.PanicPause);
                }
                else
                {
                    AddDialogue("WorkerSeePlayerSmallAggro",mDialogueTime);

                    SetNextState(eEnemyState.AggroPause);
                }
            }
        }
        else
        {
            if (mIsPriest)
            {
                mCurrentInvestigateTimer -= Time.deltaTime;
                if (mCurrentInvestigateTimer < 0)
                {
                    mCurrentInvestigateTimer = mInvestigateTimer;
                    InvestigateNearby(minMaxInvestigationDistance.x * 2.0f, minMaxInvestigationDistance.y * 2.0f);
                }

                mSearchRallyTimer -= Time.deltaTime;
                if (mSearchRallyTimer < 0.0f)
                {
                    Audio.PlaySfx(goId, "LanternShake", 1.0f);
                    AddDialogue("PriestSearchCall", mDialogueTime);
                    mEnemyManager.RequestBackup(mSearchRallySize, 0, transform.globalPosition, mSearchRadius, 0);
                    mSearchRallyTimer = mMaxSearchRallyTimer;
                }


            }

            // A second turn step on top of the one in Update, so the enemy turns toward the
            // disturbance about twice as fast.
            mCurrentFacingAngle = MathHelper.LoopedLerp(
                mCurrentFacingAngle,
                mCurrentForcedLookDirection,
                -180.0f, 180.0f, Time.deltaTime * 10.0f);

            mCurrentSuspiciousTimer -= Time.deltaTime;
            if (mCurrentSuspiciousTimer < 0.0f)
            {
                SetNextState(mTempReturnState);
            }
            PingSpawnTent(transform.globalPosition, 8.0f);


        }
    }

    protected void SuspiciousStateEnd()
    {
        mForceLookingDirection = false;
    }

    //Fall down state, no current aggro meter, and not in investigation states currently.
    protected void FallDownStateInit()
    {
        // Only faces the push source. FallDown and TripOver have empty updates, so they last until
        // ForceState or another request moves the enemy on.
        StopMove();

        float directionToLook = mPushSource.x - transform.globalPosition.x;

        if (Math.Abs(directionToLook) > 0.05f)
            mChildAnimator.SetValue("facingRight", directionToLook > 0.0f);


    }

    protected void FallDownStateUpdate()
    {

    }

    protected void FallDownStateEnd()
    {
    }

    //Trip over backward state, no current aggro meter, and not in investigation states currently.
    protected void TripOverStateInit()
    {
        StopMove();
    }

    protected void TripOverStateUpdate()
    {
    }

    protected void TripOverStateEnd()
    {
    }

    //DEAD END

    protected void DeadEndStateInit()
    {
        // Cornered: the enemy stops and faces the last threat. mForceLookingDirection is set, but
        // mCurrentForcedLookDirection is not updated here; DeadEndStateUpdate turns the view
        // itself.
        StopMove();
        mForceLookingDirection = true;
        float direction = playerLastSeenPos.x - transform.globalPosition.x;

        if (Math.Abs(direction) > 0.05f)
            mChildAnimator.SetValue("facingRight", direction > 0.0f);

        mChildAnimator.SetValue("isDeadEnd", true);
    }

    protected virtual void DeadEndStateUpdate()
    {
        // Turns the view toward the last threat at the default turn speed each frame.
        LerpLookTowards(VectorToDeg(transform.globalPosition, playerLastSeenPos));
        if (PlayerInSight())
        {
            UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);

            // Seeing a player who is not Normal only refreshes the threat position; the enemy
            // stays cornered.
            if (PlayerControllerComponent.GetCurrState() == ePlayerState.Normal)
            {
                AddDialogue("WorkerAggroFromDeadEnd",mDialogueTime);

                SetNextState(eEnemyState.AggroPause);
            }

        }
        else
        {
            // Compared squared: with the default 15, the enemy calms down once the player is more
            // than 15 units away and out of sight.
            if ((mEnemyManager.GetPlayer().transform.globalPosition - transform.globalPosition).GetSquaredMagnitude()
                    > mPlayerIsFarAwayRange * mPlayerIsFarAwayRange)
            {
                AddDialogue("WorkerScaredInvestigate", mDialogueTime);
                InvestigateNearby();

                SetNextState(eEnemyState.Investigate);
            }
        }

        PingSpawnTent(transform.globalPosition, 8.0f);
    }

    protected void DeadEndStateEnd()
    {
        mForceLookingDirection = false;
        mChildAnimator.SetValue("isDeadEnd", false);
    }

    /// <summary>
    /// Investigate pause state.
    /// </summary>
    protected void InvestigatePauseStateInit()
    {
        LookLeftRightInit();
    }

    /// <summary>
    /// Looks left, then right. Enemies that have a patrol path then go back to it; those without
    /// one stay here after looking. A dead body or the player in sight interrupts the look at any
    /// time.
    /// </summary>
    protected void InvestigatePauseStateUpdate()
    {
        PlayerTooCloseForComfort();


        // The early return skips the body and player checks on the frame patrol resumes.
        if (LookLeftRightUpdate())
        {
            if (mEnemyManager.GetPathLength(mPatrolPath) > 1)
            {
                AddDialogue("WorkerInvestigateEnd",mDialogueTime);
                SetNextState(eEnemyState.Patrol);
                return;
            }
        }

        if (NewDeadBodyInSight(out Vector3 deadPos))
        {
            AddDialogue("DeadBodyPanic",mDialogueTime);
            PingPanic(deadPos, true);
        }


        if (PlayerInSight())
        {
            if (mIsPriest)
            {
                AddDialogue("PriestSeePlayerAggro",mDialogueTime);

                SetNextState(eEnemyState.AggroPause);
            }
            else
            {
                if (PlayerControllerComponent.GetCurrState() == ePlayerState.Normal)
                {
                    AddDialogue("WorkerSeePlayerSmallAggro",mDialogueTime);

                    // This uses the player's local position, while the other states record
                    // globalPosition.
                    UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.position);
                    SetNextState(eEnemyState.AggroPause);
                }
                else
                {
                    AddDialogue("WorkerSeePlayerNightmarePanic",mDialogueTime);

                    SetNextState(eEnemyState.PanicPause);
                }
            }
        }
        PingSpawnTent(transform.globalPosition, 8.0f);
    }

    protected void InvestigatePauseStateEnd()
    {
        mForceLookingDirection = false;
    }


    //*******************************************************************
    // General gameplay functions that must be coded on a per archetype basis.

    protected bool PathfindMoveTowards(Vector3 target)
    {
        // Returns true when there is nothing left to walk, either because the goal was reached or
        // because no path exists; otherwise it returns false and keeps steering toward
        // mPathFound[0]. Callers treat true as "done", so an unreachable goal reads the same as
        // arrival.
        Vector2 goal = new Vector2(target.x, target.y);
        Vector2 curr = new Vector2(transform.globalPosition.x, transform.globalPosition.y);

        // If our current path is no good, recompute it.
        if (mPathFound.Count <= 0 || goal != mPathfindTarget || mTimeSpentMovingToTarget > 1.5f)
        {
            // A replan happens when the path is used up, when the goal moved, or after 1.5 seconds
            // on one node.
            mPathfindTarget = goal;
            mPathFound.Clear();
            mPathFound.AddRange(Pathfinding.GetPath(curr, mPathfindTarget));

            // Clearing mIsMoving here makes the block below drop the first node of the fresh path
            // at once.
            StopMove();

            if (mPathFound.Count <= 0)
            {
                // An empty result means no route, reported as done.
                return true;
            }
        }

        // Remove node if we've reached it
        if (!mIsMoving)
        {
            // Reached when the last node was arrived at, since ApplyVelocityControl cleared
            // mIsMoving, or right after a replan.
            mPathFound.RemoveAt(0);

            // Stop moving if we're done.
            if (mPathFound.Count <= 0)
            {
                StopMove();
                return true;
            }
        }

        // Set up the next correct move if we need one.
        SetMoveTowards(mPathFound[0]);

        // Still travelling; the walking itself happens in ApplyVelocityControl.
        return false;
    }

    /// <summary>
    /// Only a new target resets things, so calling this every frame with the same target does not
    /// restart the 1.5-second replan clock.
    /// </summary>
    protected void SetMoveTowards(Vector2 target)
    {
        if (!mIsMoving || target != mMovementTarget)
        {
            mIsMoving = true;
            mMovementTarget = target;

            mTimeSpentMovingToTarget = 0.0f;

            float dirToFace = mMovementTarget.x - transform.globalPosition.x;
            if (Math.Abs(dirToFace) > 0.05f)
            {
                // The sprite flips only when the horizontal offset is more than 0.05 units, so
                // near-vertical moves keep the current facing.
                mChildAnimator.SetValue("facingRight", dirToFace > 0.0f);
            }

            // Heading in degrees from atan2: a target straight above gives atan2(1, 0) = 90, and
            // one straight left gives 180.
            mDesiredFacingAngle = (float)(Math.Atan2(mMovementTarget.y - transform.globalPosition.y, dirToFace) * (180 / Math.PI));
        }
    }

    /// <summary>
    /// Halts the walk; the velocity drops to zero, apart from flocking, on the next
    /// ApplyVelocityControl.
    /// </summary>
    protected void StopMove()
    {
        mIsMoving = false;
        mTimeSpentMovingToTarget = 0.0f;
    }

    //DIALOGUE
    public virtual void AddDialogue(string label, float time, bool forceDialogue = false)
    {
        // Speech is limited by distance and by the manager's budget. Unforced lines need
        // AttemptDialogue to succeed. Forced lines skip that check and lower mDialogueCount
        // directly, and CheckDialogue calls EndedDialogue once a line has timed out.
        if (mEnemyManager == null || dialogue == null)
            return;

        //Too far away from the player to be heard
        if ((mEnemyManager.GetPlayer().transform.globalPosition - transform.globalPosition).GetMagnitude() > 20.0f)
            return;

        if (!forceDialogue)
        {
            if (!mEnemyManager.AttemptDialogue())
                return;
        }
        else
        {
            mEnemyManager.mDialogueCount--;
        }

        if (mIsPriest)
        {
            Debug.Log("*****Priest TALKING: " + label);
        }
        else
        {
            Debug.Log("*****Worker TALKING: " + label);
        }

        // mName, set by GrabName, is passed as the speaker label.
        dialogue.NewDialogue(label, time, mName);
    }

    protected void StopDialogue()
    {
        dialogue.StopDialogue();
    }

    /// <summary>
    /// Creates the speech UI as a child and starts it by hand. GrabName must run after this,
    /// because it reads names through the new dialogue component.
    /// </summary>
    protected void SpawnDialogue()
    {
        uint dialogueId = InstantiateAsChild(dialogueName);
        dialogue = GetComponent<DialogueComponent>(dialogueId);
        dialogue.parent = GOList.GetGo(goId);
        dialogue.Start();
        GrabName();
    }

    /// <summary>
    /// Releases the speaker once per line: dialogueOn is cleared at the same moment EndedDialogue
    /// is called, so the manager is told only once.
    /// </summary>
    protected void CheckDialogue()
    {
        if (dialogue.dialogueOn)
        {
            if (dialogue.GetTimer() < 0.0f)
            {
                mEnemyManager.EndedDialogue();
                dialogue.dialogueOn = false;
            }
        }
    }

    public void SpawnPickUp(int amount)
    {
        // Every pickup starts 0.15 above the enemy's position and is given the player from the
        // manager.
        Vector3 spawnPos = transform.globalPosition + new Vector3(0.0f, 0.0f, 0.15f);
        for (int i = 0; i < amount; i++)
        {
            GetComponent<PickupItem>(Instantiate(pickupName)).Initialize(spawnPos, mEnemyManager.GetPlayer());
        }
    }

    /// <summary>
    /// Called from outside when chewing is complete; see the maxChew branch of DeadStateUpdate.
    /// </summary>
    public void MaxChewed()
    {
        maxChew = true;
    }

    /// <summary>
    /// Always false while mIgnorePlayer is set. A player closer than 0.01 counts as seen. Otherwise
    /// the player must be inside mSightrange and within mSightFOV degrees of the facing angle, and
    /// the ray's hit must be the player's object.
    /// </summary>
    protected bool PlayerInSight()
    {
        if (mIgnorePlayer)
            return false;

        Vector3 toPlayer = mEnemyManager.GetPlayer().transform.globalPosition - transform.globalPosition;
        float distance = toPlayer.GetMagnitude();

        if (distance < 0.01f)
            return true;

        if (distance >= mSightrange)
            return false;

        // Bearing to the player in degrees, in the same ±180 range as mCurrentFacingAngle.
        float diffDeg = (float)(Math.Atan2(toPlayer.y, toPlayer.x) * (180.0 / Math.PI));

        //not in this guys fov
        if (MathHelper.DegUnsignedDiff(diffDeg, mCurrentFacingAngle) > mSightFOV)
            return false;

        //check nothing blocks the line of sight
        Physics.RayHit hit = Physics.RayCast(transform.globalPosition, mEnemyManager.GetPlayer().transform.globalPosition, false, layerMask);
        // The hit is cast to an object id and compared with the player's id, so anything on the
        // masked layers that comes first blocks the view.
        return (uint)hit == mEnemyManager.mPlayer.goId;
    }

    /// <summary>
    /// Returns false and does nothing once health is gone. Otherwise it spawns the impact effect,
    /// and on the killing blow drops 2 pickups, adds to the player's combo and forces Dead. Every
    /// hit plays a scream, makes nearby enemies investigate, and knocks the enemy away from the
    /// player.
    /// </summary>
    public bool DealDamage(int damage)
    {
        if (mCurrentHealth <= 0)
            return false;

        uint vfx = Instantiate("ImpactVFX");
        Transform fx = GOList.GetGo(vfx).transform;

        // The impact effect sits 4 units above the enemy in z.
        fx.position = transform.globalPosition + new Vector3(0.0f, 0.0f, 4.0f);

        mCurrentHealth -= damage;

        if (mCurrentHealth <= 0)
        {
            SpawnPickUp(2);
            PlayerControllerComponent.AddCombo();
            // High priority, so death wins over any request already pending this frame.
            SetNextStateHighPriority(eEnemyState.Dead);
        }
        if (mIsPriest)
        {
            Audio.PlaySfx(goId, "DeadGrunt", 1.0f);
        }
        else Audio.PlaySfx(goId, "EHScream", 1.0f);
        mEnemyManager.PingAllInvestigation(transform.globalPosition, mDeathPingDistance);

        //force

        Vector3 fdir = transform.globalPosition - mEnemyManager.mPlayer.transform.globalPosition;
        // The knockback points from the player to the enemy; normalised and scaled by 25, an enemy
        // 3 units to the player's right is pushed with force (25, 0).
        fdir.Normalize();

        Vector2 forceDir = new Vector2(fdir.x, fdir.y) * 25.0f;
        // ThrowWithForce arms mThrown, so the knockback bounce can deal more collision damage.
        ThrowWithForce(ref forceDir);

        return true;

    }

    public float GetCurrentFacingAngle() { return mCurrentFacingAngle; }

    /// <summary>
    /// Accepted only in the calm states Patrol, Idle, Investigate and InvestigatePause, and only
    /// within maxDistance in the x/y plane. It then retargets the investigation and requests
    /// Investigate.
    /// </summary>
    public void PingInvestigation(Vector3 target, float maxDistance)
    {
        if (mCurrState != eEnemyState.Patrol && mCurrState != eEnemyState.Idle
            && mCurrState != eEnemyState.Investigate && mCurrState != eEnemyState.InvestigatePause)
            return;

        // Square it for comparison - saves time to ignore the sqrt.
        Vector2 goal = new Vector2(target.x, target.y);
        Vector2 curr = new Vector2(transform.globalPosition.x, transform.globalPosition.y);

        if ((goal - curr).GetSquaredMagnitude() <= maxDistance * maxDistance)
        {
            mInvestigationTarget = target;
            SetNextState(eEnemyState.Investigate);
        }

    }

    /// <summary>
    /// Also accepted from DeadEnd and Suspicious. mFound makes a priest use the 5-second rally
    /// limit for the hunt that follows.
    /// </summary>
    public void PingAggroPause(Vector3 target, float maxDistance)
    {
        if (mCurrState != eEnemyState.Patrol && mCurrState != eEnemyState.Idle && mCurrState != eEnemyState.DeadEnd
            && mCurrState != eEnemyState.Investigate && mCurrState != eEnemyState.InvestigatePause && mCurrState != eEnemyState.Suspicious)
            return;

        // Square it for comparison - saves time to ignore the sqrt.
        Vector2 goal = new Vector2(target.x, target.y);
        Vector2 curr = new Vector2(transform.globalPosition.x, transform.globalPosition.y);

        if ((goal - curr).GetSquaredMagnitude() <= maxDistance * maxDistance)
        {
            mFound = true;
            SetNextState(eEnemyState.AggroPause);
        }


    }

    /// <summary>
    /// justSpawned aggroes at once, from any state except Throwable and Dead. Otherwise it goes
    /// through PingAggroPause with a radius of 10 around the player, so busy or distant enemies
    /// ignore it.
    /// </summary>
    public void PingInstantAggro(bool justSpawned = true)
    {
        if (justSpawned)
        {
            if (!mIsPriest)
                AddDialogue("WorkerAttackCallResponse",mDialogueTime);

            if (mCurrState != eEnemyState.Throwable && mCurrState != eEnemyState.Dead)
            {
                UpdateLatestThreatPosition(mEnemyManager.GetPlayer().transform.globalPosition);
                SetNextState(eEnemyState.AggroPause);
            }
        }
        else
        {
            if (!mIsPriest && mCurrState != eEnemyState.Throwable && mCurrState != eEnemyState.Dead)
                AddDialogue("WorkerAttackCallResponse",mDialogueTime);

            PingAggroPause(mEnemyManager.GetPlayer().transform.globalPosition, 10f);
        }
        
    }

    /// <summary>
    /// No state check here: the enemy investigates a random nearby point, unless its own request
    /// queue is already taken.
    /// </summary>
    public void PingInstantInvestigateNearby()
    {
        if (!mIsPriest)
            AddDialogue("WorkerSearchCallResponse",mDialogueTime);
        InvestigateNearby();
        SetNextState(eEnemyState.Investigate);
    }

    /// <summary>
    /// Ends a hop, so velocity control resumes on the next Update.
    /// </summary>
    public void StopHop()
    {
        mIsHopping = false;
        mChildAnimator.SetValue("isHop", false);
    }

    /// <summary>
    /// A walking enemy that bumps a resting prop within mThrowableNearbyRange hops over it; offset
    /// carries the prop across the enemy to the same distance on its far side, so the enemy walks on
    /// past it.
    /// </summary>
    public bool QueryHopOver(Transform t, out Vector2 offset)
    {
        offset = Vector2.ZERO;
        Vector2 diff = new Vector2(transform.globalPosition - t.globalPosition);
        // A hop needs the enemy to be walking, not already hopping, and within
        // mThrowableNearbyRange of the prop.
        if (!mIsMoving || mIsHopping || diff.GetMagnitude() >= mThrowableNearbyRange)
            return false;

        mIsHopping = true;
        mChildAnimator.SetValue("isHop", true);
        // Twice the prop-to-enemy offset: a prop 0.4 behind the enemy gets an offset of 0.8.
        offset = diff * 2.0f;
        return true;
    }

    //Shared so that every grand priest uses the same name
    private static string sGrandPriestName = null;
    protected void GrabName()
    {
        // The first grand priest draws a name and stores it in the static field; later ones reuse
        // it with the same title.
        if (mIsGrandPriest)
        {
            if (sGrandPriestName == null)
                sGrandPriestName = dialogue.GetDialogueFromLabel("Names");
            mName = "Father " + sGrandPriestName;
        }
        else
        {
            mName = dialogue.GetDialogueFromLabel("Names");
            if (mIsPriest) mName = "Pastor " + mName;
        }
    }


    /// <summary>
    /// Draws the two edges of the view cone as debug lines from 0.3 units out to mSightrange, at
    /// the facing angle plus and minus mSightFOV, with z fixed at 1.
    /// </summary>
    protected void DrawVisionCone()
    {
        Vector3 visionOriginPos = transform.globalPosition;
        visionOriginPos.z = 1.0f;

        float leftAngle = (mCurrentFacingAngle + mSightFOV) * (float)(Math.PI / 180);
        Vector2 left = new Vector2((float)Math.Cos(leftAngle), (float)Math.Sin(leftAngle));
        float rightAngle = (mCurrentFacingAngle - mSightFOV) * (float)(Math.PI / 180);
        Vector2 right = new Vector2((float)Math.Cos(rightAngle), (float)Math.Sin(rightAngle));

        Debug.AddLine(visionOriginPos + left * 0.3f, visionOriginPos + left * mSightrange, 0);
        Debug.AddLine(visionOriginPos + right * 0.3f, visionOriginPos + right * mSightrange, 0);

    }

    public int GetCurrHealth() { return mCurrentHealth; }

    /// <summary>
    /// Every panic, aggro and dead-end reaction reads the threat position stored here.
    /// </summary>
    public void UpdateLatestThreatPosition(Vector3 pos) { playerLastSeenPos = pos; }

    //Returns false if no light nearby, true if light found, and passes out the lightFoundPos.
    protected virtual bool SafeLightFound(out Vector3 lightFoundPos)
    {
        // Picks a lit refuge. Lights must be inside mLightFoundRange and lie more than 90 degrees
        // away from the direction of the last threat. Once mFranticMeter reaches 4, the player
        // must also be beyond the light's own distance. Of those, the light with the smallest
        // distance value from the manager wins.
        Vector2 enemyPos = new Vector2(transform.globalPosition.x, transform.globalPosition.y);

        LightComponentCS bestLight = null;
        float bestLightSqrdWayDistance = float.MaxValue;

        List<LightComponentCS> nearbyTorch;
        List<float> nearbyTorchflatDist;

        mEnemyManager.GetLightsInRange(enemyPos, mLightFoundRange, out nearbyTorch, out nearbyTorchflatDist);


        if (nearbyTorch.Count > 0)
        {
            for (int i = 0; i < nearbyTorch.Count; i++)
            {
                Vector3 pos = nearbyTorch[i].transform.globalPosition;
                Vector2 nearbyLightPos = new Vector2(pos.x, pos.y);

                //ensure within light found range
                if ((nearbyLightPos - enemyPos).GetSquaredMagnitude() < mLightFoundRange * mLightFoundRange)
                {
                    // A negative dot product between the two unit vectors means the light is on
                    // the far side from the threat. With threat (0,0), enemy (2,0) and light
                    // (5,0), the vectors are (-1,0) and (1,0), the dot is -1, and the light is
                    // accepted.
                    Vector2 playerToMe = (new Vector2(playerLastSeenPos.x, playerLastSeenPos.y) - enemyPos).Normalize();
                    Vector2 lightToMe = (nearbyLightPos - enemyPos).Normalize();
                    float distLightToPlayer = (new Vector2(playerLastSeenPos.x, playerLastSeenPos.y) - nearbyLightPos).GetMagnitude();
                    //only lights that lie away from the player
                    if (playerToMe.x * lightToMe.x + playerToMe.y * lightToMe.y < 0)
                    {
                        // Below 4 on the meter, any light away from the threat will do; at 4 or
                        // more, a light within its own reach of the player is skipped.
                        if (mFranticMeter < 4 || distLightToPlayer > nearbyTorch[i].GetLightDistance()) 
                        {
                            if (bestLight == null)
                            {
                                bestLight = nearbyTorch[i];
                                bestLightSqrdWayDistance = nearbyTorchflatDist[i];
                            }
                            else
                            {
                                // Ties keep the earlier light in the list.
                                if (nearbyTorchflatDist[i] < bestLightSqrdWayDistance)
                                {
                                    bestLight = nearbyTorch[i];
                                    bestLightSqrdWayDistance = nearbyTorchflatDist[i];
                                }
                            }
                        }
                        
                    }
                }
            }

        }
        else
        {
            //nothing nearby
            lightFoundPos = Vector3.ZERO;
            return false;
        }

        if (bestLight == null)
        {
            lightFoundPos = Vector3.ZERO;
            return false;
        }
        else
        {
            lightFoundPos = bestLight.transform.globalPosition;
            return true;
        }
    }

    public void InvestigateNearby(float minInvestigateDistance, float maxInvestigateDistance)
    {
        // Only stores the target; the callers request Investigate themselves.
        mInvestigationTarget = InvestigateLocation(minInvestigateDistance, maxInvestigateDistance);
    }

    public void InvestigateNearby()
    {
        InvestigateNearby(minMaxInvestigationDistance.x, minMaxInvestigationDistance.y);
    }

    /// <summary>
    /// Picks a random point near the enemy, then usually pulls it toward the player. Every call
    /// makes a new System.Random, so calls made in quick succession can return the same sequence.
    /// </summary>
    public Vector3 InvestigateLocation(float minInvestigateDistance, float maxInvestigateDistance)
    {
        System.Random random = new System.Random();
        float bit = maxInvestigateDistance - minInvestigateDistance;
        // Each term is (1..9 minus 0..19) / 10, giving -1.8 to 0.9, scaled by bit on each axis.
        // Example: 4 and 6.5 give bit 2.5.
        Vector3 target = new Vector3(
            (random.Next(1, 10) - random.Next(0, 20)) / 10.0f, 
            (random.Next(1, 10) - random.Next(0, 20)) / 10.0f, 
            0.0f)
         * bit + transform.globalPosition;

        Vector3 playerDir = mEnemyManager.GetPlayer().transform.globalPosition - target;
        float playerDis = playerDir.GetMagnitude();
        playerDir.Normalize();
        // Values 1 to 6 of the 1 to 9 range, six chances in nine, move the point toward the player
        // by half or a third of its distance to the player. A point 12 units from the player moves
        // 6 or 4 units closer.
        int offsetPct = random.Next(1, 10);
        if (offsetPct < 7)
        {
            target += (playerDis / random.Next(2, 4)) * playerDir;
        }


        return target;
    }

    public Vector3 InvestigateLocation()
    {
        return InvestigateLocation(minMaxInvestigationDistance.x, minMaxInvestigationDistance.y);
    }

    /// <summary>
    /// Unlike the Ping methods, this sets the target and requests Investigate from any state; the
    /// only thing that can block it is a pending request.
    /// </summary>
    public void InvestigateExactLocation(Vector3 pos)
    {
        mInvestigationTarget = pos;
        SetNextState(eEnemyState.Investigate);
    }

    /// <summary>
    /// Adds time to the next search call, so the manager can stagger the calls of several priests.
    /// </summary>
    public void DelaySearchRally(float delay)
    {
        mSearchRallyTimer += delay;
    }

    /// <summary>
    /// Only Patrol, Idle and Dummy enemies get suspicious. The current state is saved first so
    /// Suspicious can return to it when its timer ends.
    /// </summary>
    public void PingSuspicious(Vector3 target, float maxDistance)
    {
        if (mCurrState != eEnemyState.Patrol && mCurrState != eEnemyState.Idle && mCurrState != eEnemyState.Dummy)
            return;

        Vector2 goal = new Vector2(target.x, target.y);
        Vector2 curr = new Vector2(transform.globalPosition.x, transform.globalPosition.y);
        if ((goal - curr).GetSquaredMagnitude() <= maxDistance * maxDistance)
        {
            SetTempReturnState(GetCurrentState());
            mSuspiciousDirection = target;
            SetNextState(eEnemyState.Suspicious);
        }
    }

    /// <summary>
    /// Workers in calm states panic toward target. The point is remembered as a known body, so the
    /// same spot does not trigger NewDeadBodyInSight again. addFrantic raises the panic counter.
    /// </summary>
    public void PingPanic(Vector3 target, bool addFrantic = false)
    {
        //Ignore when busy with other states
        if (mCurrState != eEnemyState.Patrol && mCurrState != eEnemyState.Idle
            && mCurrState != eEnemyState.Investigate && mCurrState != eEnemyState.InvestigatePause && mCurrState != eEnemyState.Suspicious)
            return;

        //priests do not panic
        if (mIsPriest)
            return;

        UpdateLatestThreatPosition(target);
        mRememberedDeadBodiesList.Add(target);
        if (addFrantic)
            mFranticMeter++;
        SetNextState(eEnemyState.PanicPause);
    }

    /// <summary>
    /// Two bodies within this distance of each other count as one (compared squared, 4).
    /// </summary>
    protected float mIgnoreRadius = 2;
    protected bool mFearFriendMissing = false;
    /// <summary>
    /// Bodies this enemy has already reacted to, filled by NewDeadBodyInSight and PingPanic.
    /// </summary>
    protected List<Vector3> mRememberedDeadBodiesList = new List<Vector3>();

    /// <summary>
    /// returns true if dead body position is known. passes out result via reference variable.
    /// </summary>
    /// <returns></returns>
    protected bool NewDeadBodyInSight(out Vector3 _deadPos)
    {
        // Scans the manager's dead priest positions, then its dead worker positions, and returns
        // the first one that is in range, inside the view cone and more than mIgnoreRadius from
        // every remembered body. That body is added to memory, so each body causes one reaction.
        // No ray is cast, so walls do not hide bodies.
        _deadPos = Vector3.ZERO; //init

        //priests share dead body detection list
        foreach (Vector3 dPPos in mEnemyManager.deadPriestPos)
        {
            Vector3 distance = dPPos - transform.globalPosition;

            // Uses the same range and cone tests as PlayerInSight, without its line-of-sight ray.
            if (distance.GetMagnitude() >= mSightrange)
            {
                continue;
            }

            float diffDeg = (float)(Math.Atan2(distance.y, distance.x) * (180.0 / Math.PI));

            {
                //not in this guys fov
                if (MathHelper.DegUnsignedDiff(diffDeg, mCurrentFacingAngle) > mSightFOV)
                {
                    continue;
                }

                bool mightReact = true;

                //if he doesnt remember any other dead bodies
                if (mRememberedDeadBodiesList.Count == 0)
                {
                    // With an empty memory the first visible body is always new.
                    _deadPos = dPPos;
                    mRememberedDeadBodiesList.Add(dPPos);
                    return true;
                }

                foreach (Vector3 old in mRememberedDeadBodiesList)
                {

                    //if it's familiar, im not going to react
                    if ((old - dPPos).GetSquaredMagnitude() <= mIgnoreRadius * mIgnoreRadius)
                    {
                        // A single nearby remembered body is enough to ignore this one; the loop
                        // still checks the rest.
                        mightReact = false;
                    }

                }

                if (mightReact)
                {
                    _deadPos = dPPos;
                    mRememberedDeadBodiesList.Add(dPPos);

                    return true;
                }

            }

        }


        // The worker positions go through the same tests as the priest positions above.
        foreach (Vector3 dWPos in mEnemyManager.deadWorkerPos)
        {
            Vector3 distance = dWPos - transform.globalPosition;

            if (distance.GetMagnitude() >= mSightrange)
            {
                continue;
            }

            float diffDeg = (float)(Math.Atan2(distance.y, distance.x) * (180.0 / Math.PI));

            {
                //not in this guys fov
                if (MathHelper.DegUnsignedDiff(diffDeg, mCurrentFacingAngle) > mSightFOV)
                {
                    continue;
                }

                bool mightReact = true;

                //if he doesnt remember any other dead bodies
                if (mRememberedDeadBodiesList.Count == 0)
                {
                    _deadPos = dWPos;
                    mRememberedDeadBodiesList.Add(dWPos);
                    return true;
                }

                foreach (Vector3 old in mRememberedDeadBodiesList)
                {

                    //if it's familiar, im not going to react
                    if ((old - dWPos).GetSquaredMagnitude() <= mIgnoreRadius * mIgnoreRadius)
                    {
                        mightReact = false;
                    }

                }

                if (mightReact)
                {
                    _deadPos = dWPos;
                    mRememberedDeadBodiesList.Add(dWPos);

                    return true;
                }

            }

        }

        return false;

    }

    /// <summary>
    /// A grand priest with sense on calls for attack backup on the rally timer while the player is
    /// within mPriestSenseRange. An ordinary priest with sense on aggroes directly, without needing
    /// sight.
    /// </summary>
    private void PriestSenseCheck()
    {
        if (mIsGrandPriest && mPriestSense)
        {
            if ((transform.globalPosition - mEnemyManager.GetPlayer().transform.globalPosition).GetMagnitude() < mPriestSenseRange)
            {
                AttackRally(mRallyTimerLimitMax);
            }
        }
        else if (mIsPriest && mPriestSense)
        {
            if ((transform.globalPosition - mEnemyManager.GetPlayer().transform.globalPosition).GetMagnitude() < mPriestSenseRange)
            {
                mHuntTarget = mEnemyManager.GetPlayer().transform.globalPosition;
                SetNextState(eEnemyState.AggroPause);
            }
        }
    }

    /// <summary>
    /// The timer drains only while the player is inside mComfortZoneRange (squared: 9 for 3) and
    /// refills to the maximum when they step out. Once it goes negative, the enemy investigates the
    /// player's exact position every frame until the player leaves.
    /// </summary>
    public void PlayerTooCloseForComfort()
    {
        float distance = (mEnemyManager.GetPlayer().transform.globalPosition - transform.globalPosition).GetSquaredMagnitude();
        if (distance < mComfortZoneRange * mComfortZoneRange)
        {
            mComfortZoneTimer -= Time.deltaTime;
        }
        else
        {
            mComfortZoneTimer = mMaxComfortZoneTimer;
        }

        if (mComfortZoneTimer < 0.0f)
        {
            InvestigateExactLocation(mEnemyManager.GetPlayer().transform.globalPosition);
        }
    }

    /// <summary>
    /// The state that Suspicious returns to when its timer ends.
    /// </summary>
    protected void SetTempReturnState(eEnemyState state)
    {
        mTempReturnState = state;
    }

    protected void SetPushSource(Vector3 sourcePos)
    {
        mPushSource = sourcePos;
    }

    public void ReturnToPatrol()
    {
        SetNextState(eEnemyState.Patrol);
    }

    public float VectorToDeg(Vector3 from, Vector3 to)
    {
        // Converts the direction between two points into degrees relative to +x, for facing and
        // forced-look angles.
        return MathHelper.AngleDeg(to - from, new Vector3(1, 0, 0));
    }

    /// <summary>
    /// Eases mCurrentFacingAngle toward the given angle with wrap-around, then reports true once
    /// the dot product of the two direction vectors built from the angles is above 0.99.
    /// </summary>
    public bool LerpLookTowards(float lookToAngle, float turnSpeed = 10.0f)
    {
        mCurrentFacingAngle = MathHelper.LoopedLerp(mCurrentFacingAngle, lookToAngle, -180.0f, 180.0f, Time.deltaTime * turnSpeed);

        Vector2 currDir = new Vector2((float)Math.Cos(mCurrentFacingAngle), (float)Math.Sin(mCurrentFacingAngle));

        Vector2 targetDir = new Vector2((float)Math.Cos(lookToAngle), (float)Math.Sin(lookToAngle));

        float mag = currDir.x * targetDir.x + currDir.y * targetDir.y;

        if (mag > 0.99f)
        {
            return true;
        }
        return false;
    }

    public void LookToLeft()
    {
        // Fixed forced angles of -179 and -1 degrees for left and right, with the sprite flipped
        // to match.
        mCurrentForcedLookDirection = -179.0f;
        mChildAnimator.SetValue("facingRight", false);

    }

    public void LookToRight()
    {
        mCurrentForcedLookDirection = -1.0f;
        mChildAnimator.SetValue("facingRight", true);
    }

    /// <summary>
    /// Starts the look sequence with both holds set to mLookWaitTime and the view forced to the
    /// left.
    /// </summary>
    public void LookLeftRightInit()
    {
        mForceLookingDirection = true;
        mDoneLookingLeft = false;
        mLookLeftWaitTime = mLookWaitTime;
        mLookRightWaitTime = mLookWaitTime;
        LookToLeft();
    }

    //Return true when done / inital lookwait locking
    public bool LookLeftRightUpdate()
    {
        // Each side must first be reached at turn speed 5, and then held until its wait runs out.
        // Forced looking ends when the right-hand hold finishes, and true is returned then.
        if (!mDoneLookingLeft)
        {
            LookToLeft();
            if (LerpLookTowards(mCurrentForcedLookDirection, 5.0f))
            {
                mLookLeftWaitTime -= Time.deltaTime;
                if (mLookLeftWaitTime < 0.0f)
                    mDoneLookingLeft = true;
            }
        }
        else
        {
            LookToRight();
            if (LerpLookTowards(mCurrentForcedLookDirection, 5.0f))
            {
                mLookRightWaitTime -= Time.deltaTime;
                if (mLookRightWaitTime < 0.0f)
                {
                    mForceLookingDirection = false;
                    return true;
                }

            }
        }


        return false;

    }

    /// <summary>
    /// Lets other components ask whether a fleeing enemy has reached its light or stopped fleeing.
    /// </summary>
    public bool GetStoppedRunningAway() { return mStoppedRunningAway; }




    //Alert all nearby tents
    protected void PingSpawnTent(Vector3 position, float maxDistance)
    {
        // The position argument is not used; spawners are searched around the enemy's own
        // position.
        var tents = mEnemyManager.FindNearbySpawners(transform.globalPosition, maxDistance);
        if (tents.Count > 0)
        {
            foreach (Component_Enemy_Spawner tent in tents)
            {
                tent.IncreaseReinforceLevel();
            }
        }
    }

    /// <summary>
    /// Sets the run animation flag and the matching speed for the enemy's type. Speeds only change
    /// through this method.
    /// </summary>
    private void SetIsRunning(bool isRun)
    {
        mChildAnimator.SetValue("isRun", isRun);
        if (mIsPriest)
        {
            mCurrentMaxSpeed = (!isRun) ? walkSpeedPriest : runSpeedPriest;
        }
        else mCurrentMaxSpeed = (!isRun) ? walkSpeed : runSpeed;
    }
    public bool GetIsDead()
    {
        return isDead;
    }

    /// <summary>
    /// Applies the state at once, without waiting for Update, and makes the enemy blind to the
    /// player until SetIgnorePlayer(false). Forcing the current state uses CtrlRestart, so its end
    /// and init run again.
    /// </summary>
    public void ForceState(eEnemyState state)
    {
        mIgnorePlayer = true;
        mNextState = (mCurrState != state) ? state : eEnemyState.CtrlRestart;
        UpdateStateMachine();
        Debug.Log("FORCING STATE");
    }

    public void SetIgnorePlayer(bool canSee)
    {
        // The parameter is stored as given: true makes PlayerInSight always report false.
        mIgnorePlayer = canSee;
    }

    protected bool mIgnorePlayer = false;

    /// <summary>
    /// Lets outside code halt movement without changing state.
    /// </summary>
    public void StopEnemyMove()
    {
        StopMove();
    }

    /// <summary>
    /// Locks the view on a world point. Until StopForceLookDir is called, Update turns toward it
    /// instead of the movement heading.
    /// </summary>
    public void ForceEnemyLookDir(Vector3 direction)
    {
        mForceLookingDirection = true;

        float directionToLook = direction.x - transform.globalPosition.x;

        if (Math.Abs(directionToLook) > 0.05f)
            mChildAnimator.SetValue("facingRight", directionToLook > 0.0f);

        mCurrentForcedLookDirection = VectorToDeg(transform.globalPosition, direction);
    }

    public void StopForceLookDir()
    {
        mForceLookingDirection = false;
        // Restores the sprite facing from the movement heading: a desired angle with positive
        // cosine, between -90 and 90 degrees, faces right.
        mChildAnimator.SetValue("facingRight", (Math.Cos(mDesiredFacingAngle * Math.PI / 180.0) > 0) ? true : false);

    }

}
