/*
 * A companion car that copies the target's forward speed instead of racing it, steers itself along
 * X with weighted pushes and, while Dropping is set, leaves crumb pickups behind at a fixed
 * interval. Both constructors start in STATE_NONE with ALERT queued, so the first UpdateFSM enters
 * ALERT. Only one of target or rocketTarget is set, and each use picks whichever is non-null.
 * OnRaceEnd queues END, whose entry tweens speed and acceleration down to zero.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class Passive : AI
	{
		public const string STATE_NONE = "none";
		public const string STATE_CHASE = "chase";
		public const string STATE_ALERT = "alert";
		public const string STATE_END = "end";
		public string racerType;

		public Spine spineView;

		private float time;

		public bool Dropping { get; set; }

		/// <summary>
		/// Interval between crumbs in deltaTime units; time counts down from this value.
		/// </summary>
		float dropRate = 0.4f;

		public Passive (Player target, string racerType = "catboy") : base (target)
		{
			this.racerType = racerType;
			Fadable = false;
			Collides = true;
			arriveRadius = 200f;
			timeToTargetX = 0.1f;
			MaxAcceleration = 440f;
			AutoSteering = 900f;
			state = STATE_NONE;
			nextState = STATE_ALERT;
			time = dropRate;

			if (racerType == "gekko") {
				vehicleView = new TrikeView (racerType);
			} else {
				vehicleView = new BikeView (racerType);
			}

			AddChild (vehicleView);
		}

		public Passive (RocketPlayer target, string racerType = "catboy") : base (target)
		{
			this.racerType = racerType;
			Fadable = false;
			Collides = true;
			arriveRadius = 200f;
			timeToTargetX = 0.1f;
			MaxAcceleration = 440f;
			AutoSteering = 900f;
			state = STATE_NONE;
			nextState = STATE_ALERT;
			time = dropRate;

			if (racerType == "gekko") {
				vehicleView = new TrikeView (racerType);
			} else {
				vehicleView = new BikeView (racerType);
			}

			AddChild (vehicleView);
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);
			vehicleView.Update (this, curve, slope, deltaTime);
		}

		public override void UpdateFSM (float deltaTime)
		{
			// Entry actions run once, on the frame nextState first differs from state; ALERT has
			// no entry action.
			if (nextState != null && nextState != state) {
				state = nextState;

				switch (state) {
				case STATE_NONE:
					break;
				case STATE_CHASE:
					MaxAcceleration = 200f;
					MaxSpeed = target == null ? rocketTarget.MaxSpeed : target.MaxSpeed;
					break;
				case STATE_END:
					// MaxSpeed and MaxAcceleration ease to 0 over a 2800 duration with quadratic
					// in-out easing.
					tweener.TweenTo (this, a => a.MaxSpeed, 0f, 2800f, 0f).Easing (EasingFunctions.QuadraticInOut);
					tweener.TweenTo (this, a => a.MaxAcceleration, 0f, 2800f, 0f).Easing (EasingFunctions.QuadraticInOut);
					break;
				}
			}

			switch (state) {
			case STATE_NONE:
				break;
			case STATE_CHASE:
				break;
			case STATE_ALERT:
				// Z velocity is copied every frame rather than accelerated, so the car keeps pace
				// with the target along the track.
				velocity.Z = target == null ? rocketTarget.velocity.Z : target.velocity.Z;
				CalculateAutoSteer (deltaTime);

				if (Dropping) {
					time -= deltaTime;

					// At most one crumb drops per frame, and any time left below zero is discarded
					// on reset.
					if (time <= 0f) {
						time = dropRate;
						DropCrumb ();
					}
				}

				break;
			case STATE_END:
				break;
			}
		}

		public void CalculateAutoSteer (float deltaTime)
		{
			// Pulls the car toward X = 0.
			Vector2 roadDir = new Vector2 (-WorldPosition.X, 0f).NormalizeSafe ();
			var obstacle = FindNearestObstacle (600f);
			var avoid = obstacle == null ? Vector2.Zero : new Vector2 (WorldPosition.X - obstacle.WorldPosition.X, 0f).NormalizeSafe ();
			var pickup = FindNearestPickup (700f);
			var attract = pickup == null ? Vector2.Zero : new Vector2 (pickup.WorldPosition.X - WorldPosition.X, 0f).NormalizeSafe ();
			var ramp = FindNearestRamp (1600f);
			var rampAttract = ramp == null ? Vector2.Zero : new Vector2 (ramp.Point0.World.X - WorldX, 0f).NormalizeSafe ();

			// Any obstacle within 600 cancels the road, pickup and ramp pulls, so the car only
			// steers away from it.
			if (obstacle != null) {
				roadDir = Vector2.Zero;
				attract = Vector2.Zero;
				rampAttract = Vector2.Zero;
			}

			// Example with AutoSteering 900: a car at X 100 with a pickup at X 300 and no obstacle
			// or ramp gets roadDir -1 and attract +1, so velocity.X grows by (-1.6 + 2.1) × 900 =
			// 450 per unit of deltaTime toward the pickup.
			velocity.X += ((roadDir.X * 1.6f + avoid.X * 2.2f + attract.X * 2.1f + rampAttract.X * 2.4f) * AutoSteering) * deltaTime;
		}

		public void DropCrumb ()
		{
			CrumbPickup pickup = new CrumbPickup ();
			pickup.View.Y = 20f;
			pickup.MaxAcceleration = 0f;
			pickup.Restitution = 0.6f;
			// Launched upward at 300 with restitution 0.6, so the crumb pops up and bounces.
			pickup.velocity = new Vector3 (0f, 300f, 0f);
			World.AddEntity (pickup, WorldPosition, true);
		}

		public override void OnRaceEnd ()
		{
			SetState (STATE_END);
		}
	}
}
