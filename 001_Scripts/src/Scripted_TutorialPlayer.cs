/*
 * Changes the base player controller so that each action is allowed only by public flags, which
 * the tutorial events script turns on and off. Moving, transforming, biting, grabbing and losing
 * health each have their own flag, and mScriptedFreeze also blocks movement, grabbing, biting and
 * health loss when it is true. The Shade and Nightmare updates repeat the base behaviour, with
 * these flags added to the conditions. Start finds the camera before the base starts, then can put
 * the player straight into Nightmare.
 */
using System;
using System.Diagnostics.CodeAnalysis;

public class Scripted_TutorialPlayer : PlayerControllerComponent
{
	// ---- INTERNAL VARIABLES ------
	public bool mStartInNightmare = true;
	
	/// <summary>
	/// These flags start false, so the player can do none of these actions until a script enables
	/// them.
	/// </summary>
	public bool mCanMove;
	public bool mCanTransform;
	public bool mCanBite;
	public bool mCanGrab;
	public bool mCanLoseHealth;
	public bool mScriptedFreeze = false;
	
	// ---- OTHER SCRIPTS ------
	protected CameraControllerComponent mCamera;
	
	public Scripted_TutorialPlayer(uint e) : base(e) {}
	
	public override void Start()
	{
		mCamera = GOList.GetGameObjectWithComponent<CameraControllerComponent>().GetComponent<CameraControllerComponent>();
		if(mCamera == null)
		{
			throw new AccessViolationException("Scripted_TutorialPlayer: missing camera");
		}
		
		// The base is started before StartNightmare, so the animator and the state machine are
		// ready when the state is set.
		base.Start();
		if (mStartInNightmare) StartNightmare();
	}


	////UPDATE AND PHYSICS
	protected override void ShadeStateUpdate()
	{
		// While lit in Shade form, every frame pings nearby enemies to investigate the player's
		// position, using mLightInvestigateDist as the range.
		if( PlayerControllerComponent.mInLight > 0 )
		{
			currEnemyManager.PingAllInvestigation( this.transform.globalPosition, mLightInvestigateDist );
		}
		// ---- TRANSFORMER ----
		if (control && mCanTransform)
		{
			// Because && binds tighter than ||, SPACE alone transforms whenever control is on.
			// Left or right mouse transforms only when out of light (mInLight is 0) and
			// transformtimer has reached transformCooldown.
			if ((Input.GetKeyDownTriggered(Input.KeyCode.SPACE) && control) || Input.GetKeyDownTriggered(Input.KeyCode.MOUSE_LEFT) && mInLight == 0 && transformtimer >= transformCooldown || 
				Input.GetKeyDownTriggered(Input.KeyCode.MOUSE_RIGHT) && mInLight == 0 && transformtimer >= transformCooldown)
				ChangeForm();
		}

		// Each frame shrinks the aiming arrow by 1.2 times the growth step and clamps it at 0, so
		// the arrow fades out while in Shade form.
		if (arrowLength > 0)
		{
			arrowLength -= arrowGrowth*arrowMax*1.2f;
		}
		if (arrowLength<0)
		{
			arrowLength = 0;
		}
		Material.UpdateUniform(arrow.goId, 0, "arrowLength", arrowLength);

		transformtimer += Time.deltaTime;
	}

	protected override void ShadeStateFixedUpdate()
	{
		// Nothing moves while the game is paused, while the UI is inactive or before the level has
		// started.
		if (mMapComponent.GameIsPaused() || !GameUI.active || !levelStarted) return;
		// ---- VELOCITY AND MOVEMENT ------
		velocity.Zero();
		// Pressing both D and A leaves facingRight false, since A is checked last.
		bool isRunning = false;

		if( control && mCanMove && !mScriptedFreeze )
		{
			if (Input.GetKeyDown(Input.KeyCode.W)) { velocity += Vector2.UP; isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.S)) { velocity += Vector2.DOWN; isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.D)) { velocity += Vector2.RIGHT; childAnimator.SetValue("facingRight", true); isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.A)) { velocity += Vector2.LEFT; childAnimator.SetValue("facingRight", false); isRunning = true; }
        }

		childAnimator.SetValue("isRun", isRunning);
		Render.SetHighlightColor(childAnimator.goId, new Vector4(0.2f, 2.5f, 0.4f, 1.0f) * 1.4f);
		Render.SetHighlightIntensity(childAnimator.goId, 0.6f);

		// Normalizing keeps diagonal speed equal to straight speed, so W plus D, which sums to
		// (1,1), moves at Speed and not about 1.41 times Speed. A running frame adds 5 times
		// deltaTime to splatTimer, and an idle frame adds 1 times deltaTime.
		if (isRunning && Health >= 0) 
		{
			splatTimer += Time.deltaTime;
			velocity.Normalize();
			SetRigidBodyVelocity(velocity * Speed);
			splatTimer += Time.deltaTime * 4.0f;
		}
		else
		{
			splatTimer += Time.deltaTime;
		}
	}

	protected override void NightmareStateUpdate()
	{
		// HOLDING OBJECTS
		if(PlayerControllerComponent.GrabbingObject)
		{
			// While a prop is being pulled in, the pull ends once it is within 2 units; after that
			// HoldProp keeps it held on later frames.
			if (Vector3.GetDistance(this.transform.position, PlayerControllerComponent.PropHeld.transform.position) <= 2f)
			{
				Debug.Log("stopped!");
				PlayerControllerComponent.GrabbingObject = false;
			}
		}
		else if(PlayerControllerComponent.HoldingObject)
		{
			HoldProp();
		}
		// ---- TRANSFORMER ----
		if (control)
		{
			// Light forces a change back to Shade even when mCanTransform is false. Only the
			// voluntary SPACE change is gated by the flag.
			if (PlayerControllerComponent.mInLight > 0)
			{
				ChangeForm(false);
			}
			else if (Input.GetKeyDownTriggered(Input.KeyCode.SPACE) && mCanTransform)
			{
				Debug.Log("ALLOWED TO TRANSFORM: " + mCanTransform);
				ChangeForm(false);
			}
		}
		// Targets are searched only when grabbing is allowed and nothing is held. FindEnemy runs a
		// second time when no AimedObject was found.
		if (!PlayerControllerComponent.HoldingObject && mCanGrab && !mScriptedFreeze)
        {
			FindProp();
			FindEnemy ();
			if (!PlayerControllerComponent.AimedObject) {
				FindEnemy ();
			}
        }
		if (PlayerControllerComponent.HoldingObject)
        {
			if (PlayerControllerComponent.PropHeld.HasComponent<Component_Throwable>())
			{
				Render.SetHighlightColor(PlayerControllerComponent.PropHeld.goId, highlightHeldColor);
				// The held throwable's highlight pulses with a cosine; (0.5 + cos/4) times 0.75
				// stays between 0.1875 and 0.5625.
				Render.SetHighlightIntensity(PlayerControllerComponent.PropHeld.goId, (0.5f + (float)Math.Cos((double)(timer * 4.0f)) / 4.0f) * 0.75f);
			}
        }

		if (Input.GetKeyDown(Input.KeyCode.E) && control)
        {
			if (PlayerControllerComponent.HoldingObject && !PlayerControllerComponent.GrabbingObject)
			{
				DropProp();
			}
		}
        // On right-mouse release with no pull in progress, a held prop is thrown; with nothing
        // held, a grab is attempted.
        if (Input.GetKeyUpTriggered(Input.KeyCode.MOUSE_RIGHT) && control && mCanGrab && !mScriptedFreeze)
        {
			if (!PlayerControllerComponent.GrabbingObject)
			{
				if (PlayerControllerComponent.HoldingObject)
				{
					ThrowProp();
				}
				else
				{
					Grab();
				}
			}
        }

		if (mCanGrab && !mScriptedFreeze)
		{
			if ((Input.GetKeyDown(Input.KeyCode.MOUSE_RIGHT) && control) || (((PlayerControllerComponent.HoldingObject && !PlayerControllerComponent.GrabbingObject)
                || (PlayerControllerComponent.AimedObject && !PlayerControllerComponent.HoldingObject && !PlayerControllerComponent.GrabbingObject))))
            {
                // THIS IS THE GRAB AIMING CODE. TO PREVENT CAMERA SHIT IN TUTORIAL, HIDE WHEN PLAYER CANT GRAB
                if (aimDuration > 0)
                {
                    aimDuration -= Time.deltaTime * 1.2f;
                }
                // Once the aim delay runs out, the arrow grows to arrowMax when there is no target
                // or a prop is held, and to aimDistance when a target is aimed at.
                if (aimDuration <= 0)
                {
                    if (!PlayerControllerComponent.AimedObject || PlayerControllerComponent.HoldingObject)
                    {
                        if (arrowLength < arrowMax)
                        {
                            arrowLength += arrowGrowth * arrowMax;
                        }
                        if (arrowLength > arrowMax)
                        {
                            arrowLength = arrowMax;
                        }
                    }
                    else
                    {
                        if (arrowLength < aimDistance)
                        {
                            arrowLength += arrowGrowth * arrowMax;
                        }
                        if (arrowLength > aimDistance)
                        {
                            arrowLength = aimDistance;
                        }
                    }
                }
            }
            else
            {
                // When not aiming, the delay resets to aimCD and the arrow shrinks back to 0.
                aimDuration = aimCD;

                if (arrowLength > 0)
                {
                    arrowLength -= arrowGrowth * arrowMax * 1.2f;
                }
                if (arrowLength < 0)
                {
                    arrowLength = 0;
                }

            }
        }
		// At health of 10 or less with regenTimer run out, the player changes form even when
		// mCanTransform is false.
		if (Health <= 10 && regenTimer <= 0)
		{
			ChangeForm();
		}
        // Biting is holding left mouse while mCanBite is true, which enters the Chewing state;
        // this is why the tutorial turns mCanBite off during the grab step.
        if (Input.GetKeyDown(Input.KeyCode.MOUSE_LEFT) && control && mCanBite && !mScriptedFreeze)
		{
			SetNextState(ePlayerState.Chewing);
		}
		Material.UpdateUniform(arrow.goId, 0, "arrowLength", arrowLength);
	}

	protected override void NightmareStateFixedUpdate()
	{
		if (mMapComponent.GameIsPaused() || !GameUI.active || !levelStarted) return;
		// ---- VELOCITY AND MOVEMENT ------
		velocity.Zero();
		bool isRunning = false;

		if (control && mCanMove && !mScriptedFreeze)
		{
            if (Input.GetKeyDown(Input.KeyCode.W)) { velocity += Vector2.UP; isRunning = true; }
            if (Input.GetKeyDown(Input.KeyCode.S)) { velocity += Vector2.DOWN; isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.D)) { velocity += Vector2.RIGHT; childAnimator.SetValue("facingRight", true); isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.A)) { velocity += Vector2.LEFT; childAnimator.SetValue("facingRight", false); isRunning = true; }
        }

        childAnimator.SetValue("isRun", isRunning);
        Render.SetHighlightColor(childAnimator.goId, new Vector4(0.2f, 2.5f, 0.4f, 1.0f) * 1.4f);
        Render.SetHighlightIntensity(childAnimator.goId, 0.6f);

        // This is the same movement as in Shade form, except that the speed is SpeedNightmare.
        if (isRunning && Health >= 0)
		{
			splatTimer += Time.deltaTime;
			velocity.Normalize();
			SetRigidBodyVelocity(velocity * SpeedNightmare);
			splatTimer += Time.deltaTime * 4.0f;
		}
		else
		{
			splatTimer += Time.deltaTime;
		}
	}

	/// <summary>
	/// Health is lost only when the script has enabled it and the player is not frozen; otherwise
	/// the base decrease is skipped entirely.
	/// </summary>
	protected override void HealthDecrease()
	{
		if (mCanLoseHealth && !mScriptedFreeze)
		{
			base.HealthDecrease();
		}
	} 
	//// ACCESSORS
	public CameraControllerComponent GetCamera()
    {
		return mCamera;
    }

	/// # TUTORIAL SCRIPT RELATED # ///
	public void StartNightmare()
	{
		// The animator flag is set here along with the state, since the tutorial calls this
		// directly without going through ChangeForm.
		childAnimator.SetValue("isNightmare", true);
		SetNextState(ePlayerState.Nightmare);
	}

	public bool PlayerInLight()
	{
		if (PlayerControllerComponent.mInLight > 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// mScriptedFreeze is not changed by this method.
	/// </summary>
	public void DisableAllControls()
	{
		mCanMove = false;
		mCanTransform = false;
		mCanBite = false;
		mCanGrab = false;
		mCanLoseHealth = false;
	}
}
