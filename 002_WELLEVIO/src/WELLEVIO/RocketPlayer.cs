/*
 * Makes a rocket variant of the player that reuses Player's update, amulet and signals but swaps
 * in a rocket view, faster limits and rocket sounds. Sideways position is clamped, and ramps are
 * flattened to baseHeight. OnCollision replaces the base handling completely: pickups are
 * collected, and obstacles are smashed, hurting the rocket only when Boost is exactly 1.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class RocketPlayer : Player
	{
		public RocketView rocketView;
		
		/// <summary>
		/// The base is built as catboy, so it creates a bike view and a catboy exclamation tint.
		/// The bike view is then removed, and racerType is set afterwards.
		/// </summary>
		public RocketPlayer(string racerType) : base ("catboy")
		{
			vehicleView.Visible = false;
			// The removed bike view is still updated by Player.Update but no longer drawn.
			RemoveChild(vehicleView);
			
			this.racerType = racerType;
			
			MaxSpeed = 2000f;
			Steering = 700f;

			HitRadius = 80;
			
			rocketView = new RocketView();
			
			AddChild(rocketView);
			
			// Replaces the base engine loop with the rocket loop, paused until Update sees forward
			// speed.
			engineSFX.Stop();
			engineSFX = Audio.PlaySound("sfx_rocket_loop_00", true);
			engineSFX.Pause();
		}
		
		public override void Update(float curve, float slope, float deltaTime)
		{
			base.Update(curve, slope, deltaTime);
			
			// Runs after the base movement, so the rocket can never go past ±400, whatever the
			// road width.
			WorldX = Mathf.Clamp(
				WorldX,
				-400f,
				400f
			);
			
			rocketView.Update(this, curve, slope, deltaTime);
		}

		public override float CollideWithRamp(RaceEntity entity, RaceSegment segment)
		{
			// Always returns baseHeight, so ramps never lift the rocket.
			return baseHeight;
		}
		
		/// <summary>
		/// This hides rather than overrides Player.OnSteer, so it runs only through a RocketPlayer
		/// reference. It sets X to Steering × dir with no grounded check and no speed scaling.
		/// </summary>
		public void OnSteer(float dir)
		{
			velocity.X = Steering * dir;
		}
		
		/// <summary>
		/// Only adds a full unit of shake. No lifeLost or dead signal is sent.
		/// </summary>
		public override void TakeDamage(float duration = 1f)
		{
			if (shake != null)
			{
				shake.Trauma += 1f;
			}
		}

		public override void OnCollision(
			RaceEntity entityA,
			RaceEntity entityB
		) {
			if (entityA is Pickup)
			{
				var pickup = (Pickup) entityA;

				if (pickup.Visible && pickup.Collectable)
				{
					pickup.Collect(this);
					
					Signals.collect.Dispatch(
						new GameEventArgs(this, pickup)
					);
				}
			}
			else if (entityA is Obstacle)
			{
				var obstacle = entityA as Obstacle;

				if (obstacle.Smashed) return;

				if (invunerable) return;

				// With Boost exactly 1 the rocket is hurt. An obstacle at higher WorldX gives X
				// 100, Y 400, and Z of 1000 becomes 300.
				if (Boost == 1f)
				{
					var side      = Math.Sign(obstacle.WorldX - WorldX);
					// The Z argument also writes 0.3 × Z into velocity before the whole vector is
					// replaced, so the result is the same.
					velocity      = new Vector3(side * 100f, 400, velocity.Z *= 0.3f);

					TakeDamage();
					
					Signals.hit.Dispatch(null);
				}
				else
				{
					Signals.smash.Dispatch(null);
				}
				
				// Smashed obstacles return early above, so each obstacle affects the rocket once.
				obstacle.Smash(this);
				
				if (!obstacle.playedSFX) {
					if (Mathf.Random() < 0.15f)
					{
						PlayPainVO();
					}
					
					obstacle.playedSFX = true;
					Audio.PlayOneShot(
						"sfx_rover_hit_obstacle_00",
						"sfx_rover_hit_obstacle_01"
					);
				}
			}
		}

		/// <summary>
		/// Empty, so the rocket gets no gravel sound or off-road shake.
		/// </summary>
		public override void OnRoad()
		{
			
		}

		public override void OffRoad()
		{
			
		}
		
		public override void OnBoostStart()
		{
			Audio.PlayOneShot("sfx_rocket_race_to_boost");
			
			if (engineSFX != null)
			{
				engineSFX.Stop();
				engineSFX = Audio.PlaySound("sfx_rocket_loop_boost_00", true);
			}
		}
		
		public override void OnBoostEnd(RaceEntity car = null)
		{
			if (engineSFX != null)
			{
				engineSFX.Stop();
				engineSFX = Audio.PlaySound("sfx_rocket_loop_00", true);
			}
		}
		
		public override void StartBoost(
			float duration = 4,
			float strength = 1.14f,
			bool powerReset = true
		) {
			// Changes only the default arguments to 4 seconds and strength 1.14 before passing
			// them to the base.
			base.StartBoost(duration, strength, powerReset);
		}
		
		public override void StopBoost(bool powerReset)
		{
			base.StopBoost(powerReset);
			
			// The boost effect is turned off after the base has stopped the boost.
			rocketView.StopBoostVFX();
		}
	}
}
