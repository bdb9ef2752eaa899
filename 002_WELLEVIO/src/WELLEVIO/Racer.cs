/*
 * Rival AI car that steers toward arriveX with an arrival rule and cycles through a state machine.
 * DEFAULT holds its lane and tracks the player's speed. After a random delay, SEEK aims at the
 * nearest power pickup ahead. Collecting pickups up to MaxPower triggers BOOST. OnBoostEnd returns
 * to DEFAULT unless the race is over, and OnRaceEnd stops pending timers and queues END, which
 * eases speed to zero.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class Racer : AI
	{
		public const string STATE_NONE = "none";
		public const string STATE_DEFAULT = "default";
		public const string STATE_SEEK = "seek";
		public const string STATE_BOOST = "boost";
		public const string STATE_END = "end";
		public bool Finished;
		readonly string racerType;
		/// <summary>
		/// A random starting phase for the sine speed wobble in UpdateMaxSpeed, so the racers do
		/// not surge in step.
		/// </summary>
		float speedCurve = Mathf.Random () * 1400f;
		DelayedAction seekDelay;
		protected RaceEntity targetPickup;
		float pickupDistance = 1600f;

		public Racer (Player target, string racerType = "catboy") : base (target)
		{
			MaxAcceleration = 400f;
			MaxSpeed = 1240f;
			this.racerType = racerType;

			switch (this.racerType) {
			case "catboy":
			case "owlette":
				vehicleView = new BikeView (this.racerType);
				break;
			case "gekko":
				vehicleView = new TrikeView (this.racerType);
				break;
			}

			AddChild (vehicleView);
			SetState (STATE_DEFAULT);
		}

		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);
			float dx = arriveX - WorldPosition.X;
			float distance = Math.Abs (dx);
			// Arrival steering: inside arriveRadius the desired lateral speed scales with
			// distance. Example with Steering 600, arriveRadius 200 and timeToTargetX 0.1: dx 100
			// gives a target of 300, and from rest the acceleration is 300 / 0.1 = 3000, adding 48
			// at deltaTime 0.016.
			float targetVelocityX = distance <= arriveRadius ? Steering * distance / arriveRadius : Steering;
			// A dx of 0 gives direction 0, so the lateral velocity is braked toward zero once the
			// car is on target.
			float direction = Math.Sign (dx);
			float targetAccelX = ((direction * targetVelocityX) - velocity.X) / timeToTargetX;
			velocity.X += targetAccelX * deltaTime;
			vehicleView.Update (this, curve, slope, deltaTime);
		}

		public override void UpdateFSM (float deltaTime)
		{
			if (nextState != null && nextState != state) {
				state = nextState;

				switch (state) {
				case STATE_DEFAULT:
					// Freezes the lane at the current X so the arrival step holds position until a
					// new target is set.
					arriveX = WorldPosition.X;
					StartDelayedSeekPickup ();
					break;
				case STATE_SEEK:
					// Cleared first so that a search that finds nothing leaves null, and the
					// per-frame SEEK check then falls back to DEFAULT.
					targetPickup = null;
					StopDelayedSteer ();
					float minDist = float.MaxValue;

					for (var i = 0; i < World.DynamicEntities.Count; i++) {
						RaceEntity entity = World.DynamicEntities [i];

						if (entity is PowerPickup) {
							Vector3 diff = new Vector3 (entity.WorldPosition.X - WorldPosition.X, entity.WorldPosition.Y - WorldPosition.Y, entity.CameraZ - CameraZ);

							// Only pickups ahead and within pickupDistance along Z count.
							// The nearest pickup by full squared distance wins.
							if (diff.Z >= 0f && diff.Z < pickupDistance && diff.LengthSquared () < minDist) {
								minDist = diff.LengthSquared ();
								targetPickup = entity;
								// Updated with every closer candidate, so after the loop it
								// matches the nearest pickup.
								arriveX = entity.WorldPosition.X;
							}
						}
					}

					break;
				case STATE_BOOST:
					StopDelayedSteer ();
					StartBoost (4f, 1.14f, true);
					break;
				case STATE_END:
					Finished = true;
					MaxSpeed = 1250f;
					tweener.TweenTo (this, a => a.MaxSpeed, 0f, 2800f, 0f).Easing (EasingFunctions.QuadraticInOut);
					tweener.TweenTo (this, a => a.MaxAcceleration, 0f, 2800f, 0f).Easing (EasingFunctions.QuadraticInOut);
					break;
				}
			}

			switch (state) {
			case STATE_DEFAULT:
				UpdateMaxSpeed (deltaTime);
				break;
			case STATE_SEEK:
				// No pickup was found, or it is now behind the car, so seeking is dropped.
				if (targetPickup == null || targetPickup.CameraZ - CameraZ < 0f) {
					// Returning to DEFAULT re-arms the seek delay, so the racer keeps alternating
					// between holding its lane and seeking.
					SetState (STATE_DEFAULT);
				}

				UpdateMaxSpeed (deltaTime);
				break;
			case STATE_BOOST:
				break;
			case STATE_END:
				break;
			}
		}

		[MethodImpl (MethodImplOptions.AggressiveInlining)]
		public void UpdateMaxSpeed (float deltaTime)
		{
			// While the player is slowing, MaxSpeed keeps its last value.
			if (target.Slowing) {
				return;
			}

			float z = target.WorldPosition.Z - WorldPosition.Z;
			float MaxSpeedDelta =target.MaxSpeed;

			if (z > 400f) {
				MaxSpeedDelta *= 1.4f;
			}

			// Example: a player with MaxSpeed 1000 who is 500 ahead gives 1400, plus a wobble of
			// up to ±160. speedCurve advances by 1 per call, so one wobble cycle takes about 748
			// calls.
			MaxSpeed = MaxSpeedDelta + Mathf.Sin ((speedCurve += 1f) * 0.0084f) * 160f;
		}

		public void StartDelayedSeekPickup (float min = 0.4f, float max = 4f)
		{
			if (seekDelay != null) {
				return;
			}

			var rand = Mathf.Random (min, max);
			seekDelay = Utils.Delay (rand, () => {
				// Only one seek timer is pending at a time, and it queues SEEK once instead of
				// repeating.
				SetState (STATE_SEEK);
				seekDelay = null;
			});
		}

		public void StopDelayedSeekPickup ()
		{
			if (seekDelay == null) {
				return;
			}

			seekDelay.Stop ();
			seekDelay = null;
		}

		public override void OnCollision (RaceEntity entityA, RaceEntity entityB)
		{
			if (entityA is Car) {
				var diffA = new Microsoft.Xna.Framework.Vector3 (entityA.WorldPosition.X - WorldPosition.X, entityA.WorldPosition.Y - WorldPosition.Y, entityA.CameraZ - CameraZ).NormalizeSafe ();
				// Scaled to the sum of the two hit radii, this vector points from the other car
				// back toward this one. Only its X part is applied, which pushes this car sideways
				// out of contact.
				diffA *= -(float)(HitRadius + entityA.HitRadius);
				WorldPosition.X = entityA.WorldPosition.X + diffA.X;
				// Resetting the lane target keeps the arrival step from steering straight back
				// into the other car.
				arriveX = WorldPosition.X;
				return;
			}

			var pickup = entityA as PowerPickup;

			if (pickup != null && pickup.Visible && pickup.Collectable && !IsPowerFull) {
				pickup.Collect (this);
				Signals.collect.Dispatch ();
				AddPower (1);

				// Full power switches to BOOST, and OnBoostEnd later returns to DEFAULT.
				if (Power >= MaxPower) {
					SetState (STATE_BOOST);
				}
			}
		}

		public override void OnBoostEnd (RaceEntity car)
		{
			base.OnBoostEnd (car);

			if (!Finished) {
				SetState (STATE_DEFAULT);
			}
		}

		public override void OnRaceEnd ()
		{
			// Stopping both timers keeps a pending callback from steering or queuing SEEK after
			// the race ends.
			StopDelayedSteer ();
			StopDelayedSeekPickup ();
			SetState (STATE_END);
			Finished = true;
		}
	}
}
