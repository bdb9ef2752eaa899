/*
 * Moves and sizes the camera every frame by easing the viewport size, a position toward the
 * average of its follow targets, an offset toward the player's attack direction and a small tilt.
 * It then adds a random shake and a decaying directional shake before writing the camera. Static
 * methods let any code request a shake or an instant zoom through static fields that the next
 * Update consumes. FollowTargetsToggle re-anchors the eased values to the live camera, so resuming
 * control does not jump.
 */
using System;
using System.Collections.Generic;

public class CameraControllerComponent : Template
{
    /// <summary>
    /// Starts at 1, so a brief shake plays on the first frames; Update drains it by 20 per second,
    /// so a request of 10 fades out in half a second.
    /// </summary>
    static private float shakeIntensity = 1f; //Amount of move per second
    static private Vector3 m_DDirection = Vector3.ZERO; //Unit Direction of Camera move
    static private float m_DAmplitude = 0f; // Amplitude of Shake
    static private float m_DPeriod = 0f; // Frequency of Shake
    static private float m_DTimer = 0f; // Duration of shake
    static private float m_DIntensity = 0f; // Decay exponent of shake
    /// <summary>
    /// Scales the countdown of m_DTimer, so a value of 2 ends a directional shake in half its
    /// duration.
    /// </summary>
    static private float m_DTimeMulti = 1f;
    /// <summary>
    /// Applied through Time.SetTimeScale at the top of every Update, even while camera control is
    /// off, and reset in Start.
    /// </summary>
    public static MinGroupFloat timeScale = new MinGroupFloat(1f);

    public bool doCameraControl = true;
    public float LerpSpeed = 16f;
    public float shakeAmount = 0.25f;
    public float camAnchorY = 5.5f;
    public float camAnchorZ = 10f;

	/// <summary>
	/// Update eases toward this size while W, A, S or D is held and toward zoomedViewportSize
	/// otherwise; both drift toward the values set by SetNewCamSize.
	/// </summary>
	public float defaultViewportSize = 2.5f;
	public float zoomedViewportSize = 5.5f;

	/// <summary>
	/// Averaged by ComputeFollowTarget; Start seeds it with this entity's own transform until
	/// SetFollowTargets replaces the list.
	/// </summary>
	List<Transform> followTargets = new List<Transform>();

    // Components to track
    PlayerControllerComponent playerComponent = null;

    // Lerped countdown floats
    QuadraLerpFloat lerpedViewportSize, lerpedAttackY = 0f, lerpedAttackX = 0f, lerpedYaw,
                    lerpedPosX, lerpedPosY;

    /// <summary>
    /// Seconds left during which the attack offset eases back to zero instead of following the
    /// player; it only counts down in that branch.
    /// </summary>
    float noAttackOffsetTime = 0f;

    float shakeTime = 0f;
    Random shakeRand = new Random();
    float currentShakeX = 0f, currentShakeY = 0f;

    bool doInstantViewportLerp = false;
    float instantViewportProgress, instantViewportTarget, instantViewportOriginal;
    /// <summary>
    /// The shake is multiplied by the viewport size divided by this, so at viewport 5 it is twice
    /// as strong.
    /// </summary>
    const float shakeBaseViewportSize = 2.5f;

    public CameraControllerComponent(uint e) : base(e)
    {
    }

    const float tilt = 2f; // About 2 degrees of Tilt

    /// <summary>
    /// Lets InstantZoom be called without an instance; the next Update copies the request into the
    /// instance fields and clears it.
    /// </summary>
    static bool s_doInstantViewportLerp = false;

    /// <summary>
    /// Keeps the larger of the current and requested intensity, and ignores requests while a
    /// directional shake has more than 0.2 s left.
    /// </summary>
    public static void AddScreenshake(float shake)
    {
        if (m_DTimer > 0.2f)
            return;
        if (shake > shakeIntensity)
            shakeIntensity = shake;
    }

    public static void InstantZoom()
    {
        s_doInstantViewportLerp = true;
    }

    bool mFollowAttackDirection;

    public override void Start()
    {
        Camera.SetPerspective(false);
        Light.SetAmbientColor(new Vector4(0f, 0f, 0f, 1f));
        Light.SetDirectionalColor(new Vector4(1, 1f, 1f, 1f));
        timeScale.Reset();
        lerpedYaw = 0f;
        // Starting at 9 makes the first frames ease in from far out toward the chosen size.
        lerpedViewportSize = 9f; // Smaller = Closer, Larger = Further
        Debug.Log("Camera Initialize");
        // Begin by doing lerping on player
        followTargets.Add(transform);
        // If no object has a PlayerControllerComponent, this stays null and the attack offset is
        // skipped.
        playerComponent = GOList.GetGameObjectWithComponent<PlayerControllerComponent>()?.GetComponent<PlayerControllerComponent>();

        Vector3 camFollow = ComputeFollowTarget();
        lerpedPosX = camFollow.x;
        lerpedPosY = camFollow.y;

        mFollowAttackDirection = true;

        newDefaultViewportSize = defaultViewportSize;
        newZoomedViewportSize = zoomedViewportSize;


    }
    float Sinf(float x) => (float)Math.Sin(x);
    float Cosf(float x) => (float)Math.Cos(x);

    public override void Update()
    {

        Time.SetTimeScale(timeScale);

        if (!GameUI.active || !doCameraControl)
            return;

        if (Input.GetKeyDownTriggered(Input.KeyCode.Z))
            AddScreenshake(10f);

        if (Input.GetKeyDownTriggered(Input.KeyCode.X))
            InstantZoom();

		// W tilts by -2 and S by +2; with both held S wins because it is checked last.
		float yawBot = 0f;
        bool zoomedOut = false;
        if (Input.GetKeyDown(Input.KeyCode.W))
        {
            zoomedOut = true;
            yawBot = -2f;
        }
        if (Input.GetKeyDown(Input.KeyCode.S))
        {
            zoomedOut = true;
            yawBot = 2f;
        }

        if (Input.GetKeyDown(Input.KeyCode.D) ||
            Input.GetKeyDown(Input.KeyCode.A))
        {
            zoomedOut = true;
        }

        lerpedYaw.LerpTo(yawBot, Time.deltaTime * LerpSpeed);

        if (s_doInstantViewportLerp)
        {
            // Targets 95% of the current size, so 5.5 becomes 5.225, and also suppresses the
            // attack offset for 2 s.
            instantViewportOriginal = lerpedViewportSize;
            instantViewportTarget = instantViewportOriginal * 0.95f;
            doInstantViewportLerp = true;
            instantViewportProgress = 0f;
            s_doInstantViewportLerp = false;

            // Cancel offset as well
            noAttackOffsetTime = 2f;
        }

        if (doInstantViewportLerp)
        {
            // Progress gains 30 per second, so the zoom finishes in about 1/30 s and then lands
            // exactly on the target.
            instantViewportProgress += Time.deltaTime * 30f;

            if (instantViewportProgress >= 1f)
            {
                lerpedViewportSize = instantViewportTarget;
                doInstantViewportLerp = false;
            }
            else
            {
                lerpedViewportSize = MathHelper.Lerp(instantViewportOriginal, instantViewportTarget, instantViewportProgress);
            }
        }
        else
        {
            var size = zoomedOut == true ? defaultViewportSize : zoomedViewportSize;
            lerpedViewportSize.LerpTo(size, Time.deltaTime * LerpSpeed);
        }

		if (followTargets.Count > 0)
        {
            Vector3 target = ComputeFollowTarget();

            // The extra LerpTo arguments come from the viewport: at 5.5, X gets 1.375 and 2.75,
            // and Y gets 0 and 1.375.
            float viewHalfX = lerpedViewportSize * 0.5f;
            float viewQuarterX = viewHalfX * 0.5f;
			lerpedPosX.LerpTo(target.x, Time.deltaTime * LerpSpeed, viewQuarterX, viewHalfX);
            lerpedPosY.LerpTo(target.y, Time.deltaTime * LerpSpeed, 0f, viewQuarterX);
        }

        // The camera sits camAnchorY below the eased target; FollowTargetsToggle adds camAnchorY
        // back when it re-anchors.
        Vector3 camPosition = new Vector3(lerpedPosX, lerpedPosY - camAnchorY, camAnchorZ);
        if (noAttackOffsetTime <= 0f && playerComponent != null && mFollowAttackDirection)
        {
            Vector2 offset = playerComponent.AttackDirection().Normalize() * 2f;
            lerpedAttackX.LerpTo(offset.x, Time.deltaTime * LerpSpeed);
            lerpedAttackY.LerpTo(offset.y, Time.deltaTime * LerpSpeed);
        }
        else
        {
            lerpedAttackX.LerpTo(0, Time.deltaTime * LerpSpeed);
            lerpedAttackY.LerpTo(0, Time.deltaTime * LerpSpeed);

            if (noAttackOffsetTime > 0f)
                noAttackOffsetTime -= Time.deltaTime;
        }

        camPosition.x += lerpedAttackX;
        camPosition.y += lerpedAttackY;

		// Finally, shake the camera.
		if (shakeIntensity > 0f)
        {
            // Shake for every 100ms
            shakeTime += Time.deltaTime * 10f;

            // Factor in viewport size, so that we reduce the shake accordingly
            float finalShake = shakeAmount * shakeIntensity * (lerpedViewportSize / shakeBaseViewportSize);

            // Each axis moves halfway toward a fresh random value in [-1, 1) every frame, which
            // smooths the jitter before scaling.
            camPosition.x += (currentShakeX = MathHelper.Lerp(currentShakeX, GetShakeRand(), 0.5f)) * finalShake;
            camPosition.y += (currentShakeY = MathHelper.Lerp(currentShakeY, GetShakeRand(), 0.5f)) * finalShake;

            shakeIntensity -= Time.deltaTime * 20f;

            if (shakeIntensity <= 0f)
            {
                shakeIntensity = 0f;
                shakeTime = 0f;
                currentShakeX = 0f;
                currentShakeY = 0f;
            }
        }
        // With duration 1, period 2 and decay 3, x runs from 0 to 1: the offset starts at full
        // amplitude and is about -0.47 times it at x = 0.25.
        if (m_DTimer >= 0f)
        {
            var variation = ExpCosCurve(m_DAmplitude, m_DPeriod, 1 - m_DTimer, m_DIntensity);
            camPosition.x += m_DDirection.x * variation;
            camPosition.y += m_DDirection.y * variation;
            m_DTimer -= Time.deltaTime * m_DTimeMulti;
        }
        Camera.position = camPosition;
        
        Camera.viewportSize = lerpedViewportSize;

        Camera.rotation = new Vector2(-90, 30 + lerpedYaw); 

        // Runs after the camera is written, so size changes show from the next frame.
        LinearChangeCamSizes();
    }

    float GetShakeRand() => 2f * (float)shakeRand.NextDouble() - 1f;

    /// <summary>
    /// Returns the mean global position; targets at (0,0) and (4,2) give (2,1), and an empty list
    /// gives the origin.
    /// </summary>
    private Vector3 ComputeFollowTarget()
    {
        var pos = new Vector3(0, 0);

        if (followTargets.Count == 0)
            return pos;

        // Average out the followTargets list
        foreach (Transform t in followTargets)
        {
            pos += t.globalPosition;
        }

        return pos / followTargets.Count;
    }

    /// <summary>
    /// Turning control on copies the live camera into the eased values and clears the random shake
    /// and instant zoom, but leaves any running directional shake.
    /// </summary>
    public void FollowTargetsToggle(bool followPlayer)
    {
        doCameraControl = followPlayer;

        if (doCameraControl)
        {
            // Before playing the camera perspective, we need to anchor position
            // and attack values onto the player, to ensure smooth movement
            var pos = Camera.position;
            lerpedPosX = pos.x;
            lerpedPosY = pos.y + camAnchorY;
            lerpedAttackX = 0;
            lerpedAttackY = 0;
            noAttackOffsetTime = 1f;
            lerpedViewportSize = Camera.viewportSize;

            shakeIntensity =
            instantViewportTarget = 0f;

            doInstantViewportLerp = false;
        }

        Debug.Log("Camera following targets: " + doCameraControl);
    }

    /// <summary>
    /// Flips the flag; the overload then assigns the same value again and re-anchors when it
    /// becomes true.
    /// </summary>
    public void FollowTargetsToggle()
    {
        doCameraControl = !doCameraControl;

        FollowTargetsToggle(doCameraControl);
    }

    private float ExpCosCurve(float amplitude, float period, float x, float Ex)
    {
        // f(x) = amplitude * e^(-Ex * x) * cos(x * 2π * period)
        return (float)(amplitude * Math.Exp(-Ex * x) * Math.Cos(x * Math.PI * 2 * period));
    }


    /// <summary>
    /// Cancels any random shake and replaces the directional shake settings, so a new call restarts
    /// it rather than stacking on it.
    /// </summary>
    public static void DirectionCameraShake(Vector3 direction, float period = 2f, float amplitude = 0.5f, float duration = 1f, float ex = 3f, float TimeMulti = 1f)
    {
        if (shakeIntensity > 0f) shakeIntensity = 0f;
        m_DDirection = direction;
        m_DPeriod = period;
        m_DAmplitude = amplitude;
        m_DTimer = duration;
        m_DIntensity = ex;
        m_DTimeMulti = TimeMulti;
    }

    /// <summary>
    /// Passing no transforms empties the list, and Update then holds the camera's last eased
    /// position.
    /// </summary>
    public void SetFollowTargets(params Transform[] follows)
    {
        followTargets.Clear();
        followTargets.AddRange(follows);
    }

    public void SetFollowAttackDirection(bool toFollow)
    {
        mFollowAttackDirection = toFollow;
        Debug.Log("CAMERA TO FOLLOW ATTACK DIR: " + mFollowAttackDirection);
    }

	public void LinearChangeCamSizes()
	{
		GradualValueChange(ref defaultViewportSize, newDefaultViewportSize);
		GradualValueChange(ref zoomedViewportSize, newZoomedViewportSize);
	}

	float newDefaultViewportSize, newZoomedViewportSize;

	/// <summary>
	/// Any viewportType other than 0 or 1 is ignored.
	/// </summary>
	public void SetNewCamSize(float size, int viewportType)
	{
		// (0) is defaultSize and (1) is zoomedOutViewSize
		switch (viewportType)
		{
			case 0:
				newDefaultViewportSize = size;
				break;
			case 1:
				newZoomedViewportSize = size;
				break;
		}
	}

	// Moves value towards finalValue by one unit per second, returns true once reached
	private bool GradualValueChange(ref float value, float finalValue)
	{
		// The exact comparison works because overshoot is clamped to finalValue; going from 2.5 to
		// 5.5 at 60 fps takes about 180 frames.
		if (value == finalValue)
			return true;

		if (finalValue > value)
		{
			float next = value + Time.deltaTime;
			if (next > finalValue)
			{
				value = finalValue;
				return true;
			}
			value = next;
			return false;
		}
		else
		{
			float next = value - Time.deltaTime;
			if (next < finalValue)
			{
				value = finalValue;
				return true;
			}
			value = next;
			return false;
		}
	}
}
