using System;

/// <summary>
/// The player: moves through the rigid body, switches between Shade and Nightmare, and in Nightmare
/// aims, grabs with the Projectile claw, holds, drops, throws and chews. State, held prop and light
/// count are static so lights, enemies, props and the HUD read them without a reference.
/// Scripted_TutorialPlayer overrides the state hooks to gate them.
/// </summary>
public class PlayerControllerComponent : Template
{
	// ---- READ BY OTHER SCRIPTS ------
	public static bool HoldingObject, GrabbingObject, AimedObject;
	public static GameObject PropHeld, PropAimed;
	/// <summary>
	/// Number of lit lights the player stands in, counted by LightComponentCS.
	/// </summary>
	public static int mInLight;
	public static Vector3 position;
	/// <summary>
	/// Lens glare others set on impacts; sent to PostProcess every frame and faded out.
	/// </summary>
	public static float glareAmount;
	/// <summary>
	/// Raised by broken destructibles; passed to the player music.
	/// </summary>
	public static float progression;
	static ePlayerState currState, nextState;
	static PlayerControllerComponent sPlayer;
	static int combo;
	static float comboTimer;

	public float Health = 100.0f;

	// ---- TUNING ------
	protected float Speed = 4.0f, SpeedNightmare = 6.0f;
	protected float transformCooldown = 1.0f;
	protected float arrowMax = 6.0f, arrowGrowth = 0.05f, aimCD = 0.2f;
	protected float mLightInvestigateDist = 5.0f;
	protected Vector4 highlightHeldColor = new Vector4(0.4f, 1.0f, 0.0f, 1.0f);
	const float MaxHealth = 100.0f, TransformDuration = 0.5f, BurnRate = 4.0f, RegenRate = 8.0f, RegenDelay = 2.0f;
	const float HoldDistance = 1.5f, ThrowForce = 20.0f, Knockback = 10.0f, BiteRadius = 2.0f, ChewInterval = 0.5f;
	const int MaxChewCount = 4, BiteHeal = 5;

	// ---- STATE ------
	protected Vector2 velocity;
	protected bool control, levelStarted;
	protected float arrowLength, aimDistance, aimDuration, splatTimer, transformtimer, timer, regenTimer;
	float stateTimer, chewTimer;
	int chewCount, prevInLight;
	Component_Enemy chewTarget;
	Action flashStrong, flashWeak;
	Random rand = new Random();

	// ---- OTHER SCRIPTS ------
	protected AnimatorAccessComponent childAnimator;
	protected MapComponent mMapComponent;
	protected Enemy_Manager currEnemyManager;
	protected GameObject arrow;
	Projectile claw;
	TransformUIComponent transformUI;

	public PlayerControllerComponent(uint e) : base(e) {}

	/// <summary>
	/// Resets the statics, which outlive a level, and fetches the scripts the states use.
	/// </summary>
	public override void Start()
	{
		sPlayer = this;
		HoldingObject = GrabbingObject = AimedObject = false;
		PropHeld = PropAimed = null;
		mInLight = prevInLight = combo = 0;
		glareAmount = progression = 0.0f;
		currState = nextState = ePlayerState.Shade;
		position = transform.globalPosition;
		control = levelStarted = true;
		aimDuration = aimCD;

		mMapComponent = GOList.GetGameObjectWithComponent<MapComponent>().GetComponent<MapComponent>();
		currEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
		foreach (GameObject go in GOList.GetAllGameObjectWithComponent<AnimatorAccessComponent>())
		{
			if (go.transform.GetParent() == goId) childAnimator = go.GetComponent<AnimatorAccessComponent>();
		}
		arrow = gameObject.GetChildByName("Arrow");
		transformUI = GOList.GetGameObjectWithComponent<TransformUIComponent>()?.GetComponent<TransformUIComponent>();
		GameAudioManager.PlayPlayerMusic(Health, true, combo, progression);
	}

	public override void Update()
	{
		if (nextState != currState)
		{
			currState = nextState;
			stateTimer = 0.0f;
			if (currState == ePlayerState.Chewing) StartChewing();
			if (currState == ePlayerState.Dead)
			{
				control = false;
				if (HoldingObject) DropProp();
				childAnimator.SetValue("isDead", true);
			}
		}
		float dt = Time.deltaTime;
		timer += dt;
		stateTimer += dt;
		position = transform.globalPosition;

		// Stepping into light flashes the screen, harder in Nightmare, which the light ends.
		if (mInLight > 0 && prevInLight == 0)
			(currState == ePlayerState.Nightmare ? flashStrong : flashWeak)?.Invoke();
		prevInLight = mInLight;

		switch (currState)
		{
			case ePlayerState.Shade:
				ShadeStateUpdate();
				if (regenTimer <= 0) Health = Math.Min(Health + RegenRate * dt, MaxHealth);
				break;
			case ePlayerState.Nightmare:
				NightmareStateUpdate();
				HealthDecrease();
				break;
			case ePlayerState.TransformingNightmare:
			case ePlayerState.TransformingShade:
				if (stateTimer >= TransformDuration)
					SetNextState(currState == ePlayerState.TransformingNightmare ? ePlayerState.Nightmare : ePlayerState.Shade);
				break;
			case ePlayerState.Chewing:
				ChewingUpdate();
				break;
		}
		regenTimer -= dt;
		comboTimer -= dt;
		if (comboTimer <= 0) combo = 0;

		PostProcess.SetLensGlare(glareAmount);
		glareAmount = MathHelper.LerpFloat(glareAmount, 0.0f, dt * 5.0f);
		// Running fills splatTimer five times faster, so the trail is denser.
		if (splatTimer >= 1.0f)
		{
			splatTimer = 0.0f;
			Render.PaintArea(position, new Vector3(0.1f, 0.35f, 0.05f), 1.5f);
		}
		Vector2 aim = AttackDirection();
		arrow.transform.rotation = new Vector3(0, 0, (float)(Math.Atan2(aim.y, aim.x) * 180.0 / Math.PI));
		GameAudioManager.UpdatePlayerMusic(Health, !IsNightmare(), combo, progression);

		if (transformUI != null)
		{
			if (IsNightmare() || currState == ePlayerState.TransformingNightmare) transformUI.ActiveMe();
			else if (mInLight > 0 || transformtimer < transformCooldown) transformUI.UnActiveMe();
			else transformUI.UnReadyMe();
		}
	}

	/// <summary>
	/// Only Shade and Nightmare move; every other state holds the player still.
	/// </summary>
	public override void FixedUpdate()
	{
		if (currState == ePlayerState.Shade) ShadeStateFixedUpdate();
		else if (currState == ePlayerState.Nightmare) NightmareStateFixedUpdate();
		else SetRigidBodyVelocity(Vector2.ZERO);
	}

	////STATE HOOKS
	protected virtual void ShadeStateUpdate()
	{
		if (mInLight > 0)
		{
			currEnemyManager.PingAllInvestigation(transform.globalPosition, mLightInvestigateDist);
		}
		// Space transforms at any time; a click only outside light once transformCooldown has passed.
		if (control && (Input.GetKeyDownTriggered(Input.KeyCode.SPACE) || mInLight == 0 && transformtimer >= transformCooldown &&
			(Input.GetKeyDownTriggered(Input.KeyCode.MOUSE_LEFT) || Input.GetKeyDownTriggered(Input.KeyCode.MOUSE_RIGHT))))
			ChangeForm();

		ShrinkArrow();
		Material.UpdateUniform(arrow.goId, 0, "arrowLength", arrowLength);
		transformtimer += Time.deltaTime;
	}

	protected virtual void ShadeStateFixedUpdate()
	{
		Move(Speed);
	}

	protected virtual void NightmareStateUpdate()
	{
		// The claw pulls the prop in; within 2 units the pull is over and holding takes over.
		if (GrabbingObject)
		{
			if (Vector3.GetDistance(transform.position, PropHeld.transform.position) <= 2f) GrabbingObject = false;
		}
		else if (HoldingObject)
		{
			HoldProp();
		}
		// Light forces the player out of Nightmare.
		if (control && (mInLight > 0 || Input.GetKeyDownTriggered(Input.KeyCode.SPACE)))
		{
			ChangeForm(false);
		}
		if (!HoldingObject)
		{
			FindProp();
			FindEnemy();
		}
		else if (PropHeld.HasComponent<Component_Throwable>())
		{
			Render.SetHighlightColor(PropHeld.goId, highlightHeldColor);
			Render.SetHighlightIntensity(PropHeld.goId, (0.5f + (float)Math.Cos(timer * 4.0f) / 4.0f) * 0.75f);
		}

		if (control && Input.GetKeyDown(Input.KeyCode.E) && HoldingObject && !GrabbingObject)
		{
			DropProp();
		}
		if (control && Input.GetKeyUpTriggered(Input.KeyCode.MOUSE_RIGHT) && !GrabbingObject)
		{
			if (HoldingObject) ThrowProp();
			else Grab();
		}

		// The arrow grows while aiming or holding, up to the aimed prop or to arrowMax, after aimCD.
		if (control && Input.GetKeyDown(Input.KeyCode.MOUSE_RIGHT) || HoldingObject && !GrabbingObject || AimedObject && !GrabbingObject)
		{
			if (aimDuration > 0) aimDuration -= Time.deltaTime * 1.2f;
			else arrowLength = Math.Min(arrowLength + arrowGrowth * arrowMax, AimedObject && !HoldingObject ? aimDistance : arrowMax);
		}
		else
		{
			aimDuration = aimCD;
			ShrinkArrow();
		}
		// Falls back to Shade when health is 10 or less and regenTimer has run out.
		if (Health <= 10 && regenTimer <= 0)
		{
			ChangeForm();
		}
		if (control && Input.GetKeyDown(Input.KeyCode.MOUSE_LEFT))
		{
			SetNextState(ePlayerState.Chewing);
		}
		Material.UpdateUniform(arrow.goId, 0, "arrowLength", arrowLength);
	}

	protected virtual void NightmareStateFixedUpdate()
	{
		Move(SpeedNightmare);
	}

	/// <summary>
	/// Nightmare burns health every frame.
	/// </summary>
	protected virtual void HealthDecrease()
	{
		Health -= BurnRate * Time.deltaTime;
	}

	void Move(float speed)
	{
		if (mMapComponent.GameIsPaused() || !GameUI.active || !levelStarted) return;
		velocity.Zero();
		bool isRunning = false;
		if (control)
		{
			if (Input.GetKeyDown(Input.KeyCode.W)) { velocity += Vector2.UP; isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.S)) { velocity += Vector2.DOWN; isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.D)) { velocity += Vector2.RIGHT; childAnimator.SetValue("facingRight", true); isRunning = true; }
			if (Input.GetKeyDown(Input.KeyCode.A)) { velocity += Vector2.LEFT; childAnimator.SetValue("facingRight", false); isRunning = true; }
		}
		childAnimator.SetValue("isRun", isRunning);
		Render.SetHighlightColor(childAnimator.goId, new Vector4(0.2f, 2.5f, 0.4f, 1.0f) * 1.4f);
		Render.SetHighlightIntensity(childAnimator.goId, 0.6f);

		splatTimer += Time.deltaTime * (isRunning ? 5.0f : 1.0f);
		if (isRunning && Health >= 0)
		{
			velocity.Normalize();
			SetRigidBodyVelocity(velocity * speed);
		}
	}

	void ShrinkArrow()
	{
		arrowLength = Math.Max(arrowLength - arrowGrowth * arrowMax * 1.2f, 0.0f);
	}

	////STATE
	public static ePlayerState GetCurrState()
	{
		return currState;
	}

	/// <summary>
	/// Takes effect at the next Update; the first request in a frame wins and Dead is final, as for
	/// enemies.
	/// </summary>
	protected void SetNextState(ePlayerState state)
	{
		if (nextState == currState && currState != ePlayerState.Dead) nextState = state;
	}

	/// <summary>
	/// Shade to Nightmare or back. With transition the switch plays the transform for
	/// TransformDuration seconds; without, as when light burns the Nightmare away, it is instant.
	/// Back in Shade, clicks wait transformCooldown before transforming again.
	/// </summary>
	public void ChangeForm(bool transition = true)
	{
		if (currState != ePlayerState.Shade && currState != ePlayerState.Nightmare) return;
		bool toNightmare = currState == ePlayerState.Shade;
		if (!toNightmare)
		{
			if (HoldingObject) DropProp();
			AimedObject = false;
			transformtimer = 0.0f;
		}
		childAnimator.SetValue("isNightmare", toNightmare);
		if (transition) SetNextState(toNightmare ? ePlayerState.TransformingNightmare : ePlayerState.TransformingShade);
		else SetNextState(toNightmare ? ePlayerState.Nightmare : ePlayerState.Shade);
	}

	public bool IsNightmare()
	{
		return currState == ePlayerState.Nightmare || currState == ePlayerState.Chewing;
	}

	public bool IsChewing()
	{
		return currState == ePlayerState.Chewing;
	}

	public void SetLevelStarted(bool started)
	{
		levelStarted = started;
	}

	////AIM, GRAB AND THROW
	/// <summary>
	/// Unit direction from the player to the mouse in the world.
	/// </summary>
	public Vector2 AttackDirection()
	{
		return new Vector2(UI.WorldPosFromScreenPos() - transform.globalPosition).Normalize();
	}

	public static Vector2 StaticAttackDirection()
	{
		return sPlayer != null ? sPlayer.AttackDirection() : Vector2.ZERO;
	}

	/// <summary>
	/// Aims at the nearest throwable in the aim cone within arrowMax, or at nothing.
	/// </summary>
	protected void FindProp()
	{
		AimedObject = false;
		foreach (GameObject go in GOList.GetAllGameObjectWithComponent<Component_Throwable>())
			TryAim(go);
	}

	/// <summary>
	/// Aims at a live enemy instead if it is nearer than what FindProp found.
	/// </summary>
	protected void FindEnemy()
	{
		foreach (Component_Enemy enemy in currEnemyManager.GetNearbyEnemies(transform.globalPosition, arrowMax))
		{
			if (!enemy.GetIsDead()) TryAim(enemy.gameObject);
		}
	}

	void TryAim(GameObject go)
	{
		Vector2 diff = new Vector2(go.transform.globalPosition - transform.globalPosition);
		float dist = diff.GetMagnitude();
		if (!go.transform.isActive || dist > arrowMax || AimedObject && dist >= aimDistance || diff.Normalize().DotProduct(AttackDirection()) < 0.8f)
			return;
		AimedObject = true;
		PropAimed = go;
		aimDistance = dist;
	}

	/// <summary>
	/// Shoots the claw at the aimed prop; it pulls the prop in while GrabbingObject, then it is held.
	/// A grabbed enemy turns Throwable.
	/// </summary>
	protected void Grab()
	{
		if (!AimedObject) return;
		PropHeld = PropAimed;
		AimedObject = false;
		GrabbingObject = HoldingObject = true;
		PropHeld.GetComponent<Component_Enemy>()?.SetNextStateHighPriority(eEnemyState.Throwable);

		claw = GetComponent<Projectile>(InstantiateAsChild("Instances/Claw"));
		claw.targetTrans = PropHeld.transform;
		claw.parentTrans = transform;
		claw.flash = flashWeak;
		claw.SetSeed((float)rand.NextDouble());
		claw.Init();
	}

	/// <summary>
	/// Keeps the held prop HoldDistance in front of the player, toward the mouse.
	/// </summary>
	protected void HoldProp()
	{
		Vector2 dir = AttackDirection();
		Vector3 pos = transform.globalPosition + new Vector3(dir.x, dir.y, 0.0f) * HoldDistance;
		pos.z = PropHeld.transform.globalPosition.z;
		PropHeld.transform.globalPosition = pos;
		PropHeld.GetComponent<Component_Enemy>()?.UpdateThrownAnimation(dir.x > 0, false);
	}

	protected void DropProp()
	{
		Release(Vector2.ZERO);
	}

	protected void ThrowProp()
	{
		Release(AttackDirection() * ThrowForce);
	}

	/// <summary>
	/// A released enemy is thrown too, even with no force, so it leaves Throwable once it stops.
	/// </summary>
	void Release(Vector2 force)
	{
		Component_Enemy enemy = PropHeld.GetComponent<Component_Enemy>();
		if (enemy != null) enemy.ThrowWithForce(ref force);
		else PropHeld.GetComponent<Component_Throwable>()?.ThrowThis(force);
		LetGo();
	}

	/// <summary>
	/// Ends the hold and the claw with it, so the claw's return phase doesn't drag the prop back.
	/// </summary>
	void LetGo()
	{
		HoldingObject = GrabbingObject = false;
		PropHeld = null;
		if (claw != null) { Destroy(claw.goId); claw = null; }
	}

	////CHEWING
	/// <summary>
	/// Chews the held enemy, or else the first enemy within BiteRadius; with none, back to Nightmare.
	/// </summary>
	void StartChewing()
	{
		chewTarget = HoldingObject ? PropHeld.GetComponent<Component_Enemy>() : currEnemyManager.ChewAttack(transform.globalPosition, BiteRadius);
		if (chewTarget == null)
		{
			SetNextState(ePlayerState.Nightmare);
			return;
		}
		chewTarget.SetNextStateHighPriority(eEnemyState.BeingChewed);
		chewCount = 0;
		chewTimer = 0.0f;
		childAnimator.SetValue("isChewing", true);
	}

	/// <summary>
	/// Each ChewInterval of holding the bite heals; MaxChewCount chews eat the enemy whole. Letting
	/// go earlier still kills it.
	/// </summary>
	void ChewingUpdate()
	{
		if (chewTarget == null) return;
		bool held = Input.GetKeyDown(Input.KeyCode.MOUSE_LEFT);
		chewTimer += Time.deltaTime;
		if (held && chewTimer >= ChewInterval)
		{
			chewTimer = 0.0f;
			++chewCount;
			BiteReward();
			if (MaxChew()) chewTarget.MaxChewed();
		}
		if (!held || MaxChew())
		{
			chewTarget.DealDamage(chewTarget.GetCurrHealth());
			if (HoldingObject && PropHeld == chewTarget.gameObject) LetGo();
			chewTarget = null;
			childAnimator.SetValue("isChewing", false);
			SetNextState(ePlayerState.Nightmare);
		}
	}

	public Component_Enemy WhoChewEnemy()
	{
		return chewTarget;
	}

	public bool MaxChew()
	{
		return chewCount >= MaxChewCount;
	}

	public void BiteReward()
	{
		HealPlayer(BiteHeal);
	}

	public static void AddCombo()
	{
		++combo;
		comboTimer = 3.0f;
	}

	////HEALTH
	/// <summary>
	/// Pushes the player away from source and stops regeneration for RegenDelay; at zero health the
	/// player dies.
	/// </summary>
	public void TakeDamage(float damage, Vector2 source)
	{
		if (currState == ePlayerState.Dead) return;
		Health -= damage;
		regenTimer = RegenDelay;
		glareAmount = 0.5f;
		Vector2 push = (new Vector2(transform.globalPosition) - source).Normalize() * Knockback;
		AddForce(ref push);
		if (Health <= 0)
		{
			Health = 0;
			nextState = ePlayerState.Dead;
		}
	}

	public void HealPlayer(int amount)
	{
		Health = Math.Min(Health + amount, MaxHealth);
	}

	/// <summary>
	/// GameUI hands in its light-entry flashes: the strong one for Nightmare, the weak one for Shade.
	/// </summary>
	public void AssignFlash(Action strong, Action weak)
	{
		flashStrong = strong;
		flashWeak = weak;
	}

	/// <summary>
	/// Restarts every on-screen goo splat (GameSplat UI particles).
	/// </summary>
	public static void triggerGooEffect()
	{
		foreach (GameObject go in GOList.GetAllGameObjectWithComponent<UIParticleComponent>())
		{
			UIParticleComponent splat = go.GetComponent<UIParticleComponent>();
			if (splat.mode == UIParticleComponent.ParticleState.GameSplat) splat.Reset();
		}
	}
}
