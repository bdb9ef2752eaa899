/*
 * Moves an EMP projectile straight down the track at 3000 per second, following ramps and the
 * floor, until it reaches its target car or has flown 2200 along Z. Generic collision is switched
 * off through CollideWith. Instead, Update tests the single target each frame with a wide box, and
 * on a hit it runs collideAction and marks itself for removal.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class EmpBlast : RaceCar
	{
		private AnimatedSprite view;

		private Car target;
		private float distanceTravelled;

		public Action collideAction = null;

		public float flyDistance = 2200;

		public EmpBlast (Car target) : base()
		{
			view = CreateEnergyAnimation();
			view.Y = -150;
			view.SetAnchor(0.5f);
			view.SetScale(14);
			view.GotoAndPlay(0);
			AddChild (view);

			HitRadius = 80;
			MaxSpeed = 3000;
			velocity = new Vector3 (0, 0, MaxSpeed);

			this.target = target;
			distanceTravelled = 0;

			Collides = true;
		}


		public void SetTarget(Car target)
		{
			this.target = target;
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			// move on z-axis
			WorldPosition.X += velocity.X * deltaTime;
			WorldPosition.Y += velocity.Y * deltaTime;
			WorldPosition.Z += velocity.Z * deltaTime;
			// Only Z progress counts toward the range, so at 3000 per second the blast lasts about
			// 0.73 seconds if velocity.Z is unchanged.
			distanceTravelled += velocity.Z * deltaTime;

			// check for ramps
			CollideWithRamp (this, CurrentSegment);

			// floor
			if (WorldPosition.Y <= floor)
			{
				WorldPosition.Y = floor;
				IsGrounded = true;
			} else // air
			{
				IsGrounded = false;
			}

			// check for collision
			if (CollideWithTarget (target))
			{
				// set as dead
				DestroyNextFrame = true;
			}

			// kill when distance travelled is greater than the fly distance
			if (distanceTravelled > flyDistance)
			{
				DestroyNextFrame = true;
			}

			view.Update(deltaTime);
		}
		

		public AnimatedSprite CreateEnergyAnimation ()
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


		/// <summary>
		/// Returning false stops the base collision path from reacting; hits come only from
		/// CollideWithTarget.
		/// </summary>
		public override bool CollideWith (RaceEntity entityA)
		{
			return false;
		}

		public bool CollideWithTarget(RaceEntity entity)
		{
			if (entity.Collides && Collides)
			{
				float hitRadius = 600;
				float gridSize = 200;
				// The box is 1200 wide in X but only 200 deep in Z. For example, a blast at Z 1000
				// hits a target with Z between 900 and 1100 and X within 600 of its own.
				bool colliding =
					entity.WorldPosition.X > WorldPosition.X - hitRadius &&
						entity.WorldPosition.X < WorldPosition.X + hitRadius &&
						entity.WorldPosition.Z > WorldPosition.Z - gridSize*0.5f &&
						entity.WorldPosition.Z < WorldPosition.Z + gridSize*0.5f;

				if (colliding)
				{
					OnCollision(entity, this);
				}
				return colliding;
			}
			return false;
		}


		public override void OnCollision (RaceEntity entityA, RaceEntity entityB)
		{
			if (collideAction != null)
			{
				collideAction.Invoke();
			}
		}
	}
}
