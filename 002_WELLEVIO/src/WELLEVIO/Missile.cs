/*
 * Flies a homing projectile down the track at 3000 per second. It steers sideways toward its
 * target while behind it, damages the target by 1 on contact, and expires after 2200 of Z travel.
 * SetTarget decides once, from the X gap at that moment, whether the missile will home at all.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class Missile : RaceCar
	{
		private AnimatedSprite projectileView;
		private bool inBounds = false;
		public float distanceTravelled;

		private Car target;
		private float flyDistance = 2200;

		public Missile () : base()
		{
			projectileView = CreateAnimation();
			projectileView.Y = -150;
			projectileView.SetScale(3);
			projectileView.GotoAndPlay(0);
			AddChild (projectileView);

			HitRadius = 80;
			MaxSpeed = 3000;
			velocity = new Vector3 (0, 0, MaxSpeed);
		}


		public void SetTarget(Car target, float lockDistance)
		{
			this.target = target;
			// The missile locks only if the target is within lockDistance on X right now. For
			// example, with lockDistance 500 and the missile at X 0, it accepts a target between
			// -500 and 500.
			inBounds = target.WorldX > WorldX - lockDistance && target.WorldX < WorldX + lockDistance;
		}

		public void Intercept (float deltaTime)
		{
			Vector2 dir = new Vector2(target.WorldX - WorldX, 0);
			dir = dir.NormalizeSafe();
			// Only the direction is used, so steering adds 2000 per second to X velocity
			// regardless of distance, and the X speed is not capped here.
			velocity.X += dir.X * 2000 * deltaTime;
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			// aim at target when in bounds and in front
			if (inBounds && CameraZ < target.CameraZ)
			{
				Intercept(deltaTime);
			}

			// move on z-axis
			WorldPosition.X += velocity.X * deltaTime;
			WorldPosition.Y += velocity.Y * deltaTime;
			WorldPosition.Z += velocity.Z * deltaTime;
			distanceTravelled += velocity.Z * deltaTime;

			// check for ramps
			CollideWithRamp (this, CurrentSegment);

			// floor
			if (WorldY < floor)
			{
				WorldY = floor;
				IsGrounded = true;
			} else // air
			{
				IsGrounded = false;
			}

			// check for collision
			if (target != null && Collides && CollideWith(target))
			{
				Collides = false;
				DestroyNextFrame = true;
				target.TakeDamage(1);
			}

			// kill when distance travelled is greater than the fly distance
			if (distanceTravelled > flyDistance)
			{
				DestroyNextFrame = true;
			}

			projectileView.Update(deltaTime);
		}


		private AnimatedSprite CreateAnimation ()
		{
			AssetManager assets = Game.Instance.Assets;
			var textures = new List<TextureRegion2D> ();
			for (int i = 0; i <= 5; i++)
			{
				textures.Add (assets.GetTextureRegion ("fx_emp_blast_" + Utils.PadNum(i, 2)));
			}
			
			var anim = new AnimatedSprite (textures.ToArray ());
			anim.SetAnchor (0.5f);
			anim.Looping = true;

			return anim;
		}


		public override void OnCollision (RaceEntity entityA, RaceEntity entityB)
		{
			if (OnCollisionAction != null)
			{
				OnCollisionAction();
			}
		}
	}
}
