/*
 * Moves this object, used as a camera, between positions over several frames. Start looks up the
 * player and takes its position as the focus target. LerpTowardsTarget, SinWaveToTarget and
 * DirectionalMoveToTarget store anchors and speed and set mMove. Update then runs
 * CameraMotionHandler each frame until it returns true on arrival, which clears mMove and falls
 * back to FOCUSTARGET. The Snap methods jump at once, and debug keys nudge the position on every
 * Update, whether or not a motion is running.
 */
using System;

public class CamHandler : Template
{
	public enum MotionType
	{
		FOCUSTARGET,
		SMOOTHLERP,
		SINWAVE,
		DIRECTIONAL
	}


	MotionType mMotionType;
	Vector3 mStartAnchorPoint;
	Vector3 mEndAnchorPoint;
	Vector3 mFocusTarget;
	float mCurrMotionTime;
	float mMoveSpeed;
	float mAmplitude;
	float mSinWaveOffset;
	bool mMove;

	PlayerControllerComponent mPlayer;

	public CamHandler(uint e) : base (e)
	{
	}
	public override void Start()
	{
		mPlayer = GOList.GetGameObjectWithComponent<PlayerControllerComponent>().GetComponent<PlayerControllerComponent>();
		mMotionType = MotionType.FOCUSTARGET;
		mFocusTarget = mPlayer.transform.globalPosition;
		mStartAnchorPoint = transform.globalPosition;
		mCurrMotionTime = 0.0f;
	}
	public override void Update()
	{
		// While mMove is set and the type is FOCUSTARGET (for example after SetCanMove(true)), the
		// camera is pinned to mFocusTarget every frame and mMove stays on, because that branch
		// never returns true.
		if (mMove)
		{
			if (CameraMotionHandler())
			{
				mMove = false;
			}
		}

		ControlCamHandler();
	}

	//True denotes back to focussing on focus target
	bool CameraMotionHandler()
	{
		Vector3 newPos;
		switch (mMotionType)
		{
		case MotionType.FOCUSTARGET:
			transform.globalPosition = mFocusTarget;
			return false;
		case MotionType.SMOOTHLERP:
			// This time counter is advanced but not read by this motion.
			mCurrMotionTime += Time.deltaTime * mMoveSpeed;
			// Covers the fraction mMoveSpeed/10 of the remaining distance each frame, not scaled
			// by Time.deltaTime: with speed 1 and 10 units left, the gap goes 10, 9, 8.1 and so
			// on.
			transform.globalPosition += (mEndAnchorPoint - transform.globalPosition) * mMoveSpeed / 10.0f;

			// Arrival means a squared distance under 0.1, about 0.32 units.
			if ((mEndAnchorPoint - transform.globalPosition).GetSquaredMagnitude() < 0.1f)
			{
				Debug.Log("CAM HANDLER REACHED TARGET");
				mMotionType = MotionType.FOCUSTARGET;

				return true;
			}
			return false;
		case MotionType.DIRECTIONAL:
			newPos = mEndAnchorPoint - transform.globalPosition;
			newPos.Normalize();
			// Steps a fixed length of mMoveSpeed per frame along the unit direction: with speed
			// 0.5 and 2 units left, 1.5 remain after one frame.
			transform.globalPosition += newPos * mMoveSpeed;	
			if ((mEndAnchorPoint - transform.globalPosition).GetSquaredMagnitude() < 0.1f)
			{
				Debug.Log("CAM HANDLER REACHED TARGET");
				mMotionType = MotionType.FOCUSTARGET;

				return true;
			}
			return false;
		case MotionType.SINWAVE:
			// Progress runs from 0 to 1 at speed per second, so the trip takes 1/speed seconds,
			// e.g. 2 seconds at speed 0.5.
			mCurrMotionTime += Time.deltaTime * mMoveSpeed;
			if (mCurrMotionTime >= 1.0f)
			{
				Debug.Log("CAM HANDLER REACHED TARGET");
				transform.globalPosition = mEndAnchorPoint;
				mMotionType = MotionType.FOCUSTARGET;

				return true;
			}
			newPos = mStartAnchorPoint + (mEndAnchorPoint - mStartAnchorPoint) * mCurrMotionTime;
			// Straight-line point plus a vertical bump of amplitude*sin(pi*t + offset); with
			// offset 0 the bump is 0 at both ends and reaches the full amplitude at t = 0.5.
			transform.globalPosition = newPos + new Vector3(0, 1, 0) * (mAmplitude * (float)Math.Sin(Math.PI * mCurrMotionTime + mSinWaveOffset));
			return false;
		default:
			throw new AccessViolationException("CamHandler: Undefined Motion Type");
		}
	}

	//Simple state setters
	public void SnapToPlayer()
	{
		transform.globalPosition = mFocusTarget = mPlayer.transform.globalPosition;
	}
	public void SnapToTarget(Vector3 target)		//Non motion, moving items say beast jump, require other scripts to set a target for the cam handler to focus on
	{
		transform.globalPosition = mFocusTarget = target;
	}
	public void LerpTowardsTarget(Vector3 target, float speed)
	{
		Debug.Log("CAM HANDLER STARTS LERPING TOWARDS TARGET");
		mMotionType = MotionType.SMOOTHLERP;
		mCurrMotionTime = 0.0f;
		mStartAnchorPoint = transform.globalPosition;
		// The target also becomes the focus target, so the FOCUSTARGET branch holds the camera
		// there after arrival.
		mEndAnchorPoint = mFocusTarget = target;
		mMoveSpeed = speed;
		mMove = true;
	}
	public void SinWaveToTarget(Vector3 target, float speed, float amplitude, float mOffset = 0.0f)
	{
		Debug.Log("CAM HANDLER STARTS MOVING TOWARDS TARGET");
		mMotionType = MotionType.SINWAVE;
		mCurrMotionTime = 0.0f;
		mStartAnchorPoint = transform.globalPosition;
		mEndAnchorPoint = mFocusTarget = target;
		mMoveSpeed = speed;
		mAmplitude = amplitude;
		mSinWaveOffset = mOffset;
		mMove = true;
	}
	public void DirectionalMoveToTarget(Vector3 target, float speed)
	{
		Debug.Log("CAM HANDLER STARTS MOVING TOWARDS TARGET");
		mMotionType = MotionType.DIRECTIONAL;
		mCurrMotionTime = 0.0f;
		mStartAnchorPoint = transform.globalPosition;
		mEndAnchorPoint = mFocusTarget = target;
		mMoveSpeed = speed;
		mMove = true;
	}

	//testing tool lol
	private void ControlCamHandler()
	{
		if (Input.GetKeyDown(Input.KeyCode.T))
		{
			Debug.Log("CAMHANDLER MOVING UP");
			transform.globalPosition += new Vector3(0, 1, 0);
		}
		if (Input.GetKeyDown(Input.KeyCode.G))
		{
			Debug.Log("CAMHANDLER MOVING DOWN");
			transform.globalPosition += new Vector3(0, -1, 0);
		}
		if (Input.GetKeyDown(Input.KeyCode.H))
		{
			Debug.Log("CAMHANDLER MOVING RIGHT");
			transform.globalPosition += new Vector3(1, 0, 0);
		}
		if (Input.GetKeyDown(Input.KeyCode.F))
		{
			Debug.Log("CAMHANDLER MOVING LEFT");
			transform.globalPosition += new Vector3(-1, 0, 0);
		}
	}

	public void SetCanMove(bool move)
	{
		mMove = move;
	}

}
