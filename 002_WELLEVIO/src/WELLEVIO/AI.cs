/*
 * Base for computer-driven cars. Each Update runs the Car update, then the subclass state machine
 * in UpdateFSM, then the tweener. SetState only queues nextState, which subclasses apply inside
 * UpdateFSM. StartDelayedSteer runs a self-rescheduling timer that feeds random lateral targets to
 * SteerTo until StopDelayedSteer is called.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.CompilerServices;

namespace WELLEVIO
{
	public class AI : Car
	{
		public Shake shake;
		protected float arriveRadius = 200f;
		protected float timeToTargetX = 0.1f;
		protected Tweener tweener = new Tweener();
		public Player target;
		public RocketPlayer rocketTarget;
		protected string state;
		protected string nextState;
		protected float arriveX;
		protected float arriveZ;
		public AiSignals AiSignals;
		private DelayedAction steerDelay;

		public Player player;

		public AI (Player target)
		{
			this.target = target;
			Fadable = false;
			Steering = 600f;
			SteeringDamping = 0.9f;
		}
		public AI (RocketPlayer target)
		{
			this.rocketTarget = target;
			Fadable = false;
			Steering = 600f;
			SteeringDamping = 0.9f;
		}

		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);
			UpdateFSM (deltaTime);
			tweener.Update (deltaTime);
		}

		public virtual void UpdateFSM (float deltaTime)
		{

		}

		public void SetState (string state)
		{
			nextState = state;
		}

		public void StartDelayedSteer (float min = 0.6f, float max = 2f, float scalar = 0.84f)
		{
			// This guard keeps a single pending steer chain, so a second call while one is waiting
			// does nothing.
			if (steerDelay != null) {
				return;
			}

			steerDelay = Utils.Delay (Mathf.Random (min, max), () => {
				// The new target X is World.Track.RoadWidth times a random factor and scalar, with
				// its sign set by Mathf.RandomSign().
				float x = Mathf.Random () * World.Track.RoadWidth * scalar * Mathf.RandomSign ();
				SteerTo (x);
				// The field is cleared before re-arming so that the recursive call passes the
				// guard and the loop continues until StopDelayedSteer.
				steerDelay = null;
				StartDelayedSteer (min, max, scalar);
			});
		}

		public void StopDelayedSteer ()
		{
			if (steerDelay == null) {
				return;
			}

			steerDelay.Stop ();
			steerDelay = null;
		}

		public void SteerTo (float x)
		{
			arriveX = x;
		}

		public virtual void OnRaceEnd ()
		{

		}
	}
}
