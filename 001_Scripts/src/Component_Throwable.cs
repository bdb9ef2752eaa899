/*
 * Lets an object be thrown to hurt enemies. ThrowThis applies a force and sets mThrown.
 * FixedUpdate and Update both clear mThrown once speed falls below 0.15. While thrown, contact
 * with an enemy goes through ThrownAtEnemy, and hard collisions near the player add goo,
 * screenshake and paint. While not thrown, an enemy touching the object can push it aside through
 * QueryHopOver.
 */
using System;

public class Component_Throwable : Template
{
	public bool mThrown = false;
	public int mInLight = 0;

	Throwable_Manager mThrowableManager = null;
	Enemy_Manager mEnemyManager = null;

	public Component_Throwable(uint e) : base (e)
	{
	}

	public override void Start()
	{
		mThrowableManager = GOList.GetGameObjectWithComponent<Throwable_Manager>().GetComponent<Throwable_Manager>();
		if (mThrowableManager == null) throw new AccessViolationException("Throwable: Missing Throwable Manager");
		mEnemyManager = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
		if (mEnemyManager == null) throw new AccessViolationException("Throwable: Missing Enemy Manager");
		mThrowableManager.RegisterThrowable(this);
	}

	//Controls sound stuffs
	float soundTimer = -1;
	uint prevSoundEmitter = 5000;
	/// <summary>
	/// A hit sound plays only for a caller other than the last one that sounded, and only after the
	/// 0.3 second cooldown, which Update counts down.
	/// </summary>
	protected void PlayHitSound(uint caller)
	{
		if (caller == prevSoundEmitter)
			return;
		if (soundTimer > 0)
			return;
		Audio.PlaySfx(goId, "ObjThrow");
		prevSoundEmitter = caller;
		soundTimer = 0.3f;
	}

	public override void OnTriggerEnter(uint other)
	{
		if (mThrown)
        {
			float speed = GetRigidBodyVelocity().GetMagnitude();

			if (GetComponent<EnemyColliderCheckViaMeshComp>(other) is EnemyColliderCheckViaMeshComp ecc)
            {
				if (ThrownAtEnemy(ecc.GetParentEnemComp()))
				{
					PlayHitSound(other);
				}

			}

        }
	}

	public override void OnCollision(uint other)
	{
		if (mThrown)
		{
			float speed = GetRigidBodyVelocity().GetMagnitude();

			if (Template.GetComponent<Component_Enemy>(other) is Component_Enemy enemy)
			{
				// A hit on an enemy that deals no damage sets speed to 0, which skips both the
				// sound and the goo effects below.
				if (!ThrownAtEnemy(enemy))
					speed = 0;
			}

			if (speed > 2)
				PlayHitSound(other);

			if ((PlayerControllerComponent.position - transform.position).GetMagnitude() < 5 && speed > 2)
			{
				if (!Template.HasComponent<PlayerControllerComponent>(other))
				{
					PlayerControllerComponent.triggerGooEffect();
					CameraControllerComponent.AddScreenshake(2f);
					// Paint depth grows with speed: at speed 4 the z size is 0.3.
					Render.PaintArea(transform.position, new Vector3(0.1f, 0.35f, 0.075f * speed), 10);
				}
			}
		}
		else
		{
			//if this registers as an enemy, 
			if (Template.GetComponent<Component_Enemy>(other) is Component_Enemy ece)
            {
				Vector2 planeDiffToCarry;
				// The enemy decides whether the object is in its way and returns the plane offset;
				// the object is moved by that offset and pushed with a force of 3 along it.
				if (ece.QueryHopOver(transform, out planeDiffToCarry))
				{
					transform.position += planeDiffToCarry;
					Vector2 force = planeDiffToCarry.Normalize() * 3f;
					AddForce(ref force);
				}
			}
		}
	}

	//Thrown behaviour boi
	bool ThrownAtEnemy(Component_Enemy enemy)
	{
		// The glare and the investigation ping within 8 units happen on every enemy hit; 1 damage
		// is dealt only above speed 3, and DealDamage's result is returned.
		PlayerControllerComponent.glareAmount = 0.2f;
		mEnemyManager.PingAllInvestigation(enemy.transform.globalPosition, 8f);

		if (GetRigidBodyVelocity().GetMagnitude() > 3f)
		{
			Vector3 dir = enemy.transform.position - PlayerControllerComponent.position;
			dir.Normalize();

			CameraControllerComponent.DirectionCameraShake(dir);

			return enemy.DealDamage(1);
		}
		return false;
	}

	public override void FixedUpdate()
	{
		if (mThrown)
        {
			// Comparing squared speed against 0.15 squared avoids a square root.
			if (GetRigidBodyVelocity().GetSquaredMagnitude() < (0.15f * 0.15f))
			{
				mThrown = false;
			}

		}
	}

	public override void Update()
    {
		if (soundTimer > 0)
		{
			soundTimer -= Time.deltaTime;

		}
		if (mThrown)
        {
			if (GetRigidBodyVelocity().GetSquaredMagnitude() < (0.15f * 0.15f))
			{
				mThrown = false;
			}
        }
    }


	public void ThrowThis(Vector2 force)
	{
		mThrown = true;
		AddForce(ref force);

	}

}
