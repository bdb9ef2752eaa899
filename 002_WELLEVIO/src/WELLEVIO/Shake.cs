/*
 * Shakes a point, and optionally a Node, around a fixed origin using two simplex noise channels
 * scaled by a trauma value that fades over time. Call SetTarget first to fix the origin. Setting
 * Trauma starts a shake, and each Update call then moves the target by fresh noise offsets from
 * that origin. Once trauma drops below zero, End puts the target back on the origin and fires
 * OnShakeEnd.
 */
namespace WELLEVIO
{
	using System;
	using Microsoft.Xna.Framework;

	public class Shake
	{
		public float TraumaFade { get; set; } = 0.5f;
		public int MaxOffsetX { get; set; } = 15;
		public int MaxOffsetY { get; set; } = 15;

		private int width;
		private int height;
		private SimplexNoise simplex;
		private Point shakeTarget;
		private Point shakeStart;
		private Node displayTarget;
		private bool shaking;

		private int step;
		private float _trauma;
		private float seed = Mathf.Random();

		public Action OnShakeEnd;

		/// <summary>
		/// The origin is recorded only when no shake is running, so a new hit during a shake keeps
		/// the first origin. Values above 1 are clamped to 1.
		/// </summary>
		public float Trauma
		{
			get { return _trauma; }
			set 
			{
				if (!shaking)
				{
					shakeStart = new Point(shakeTarget.X, shakeTarget.Y);
				}
				shaking = true;
				_trauma = value;
				if (_trauma > 1)
				{
					_trauma = 1.0f;
				}
			}
		}
		public bool UseRotation { get; set; }
		public Point Target { get { return shakeTarget; } }

		public Shake(int width, int height)
		{
			this.width = width;
			this.height = height;
            this.simplex = new SimplexNoise();
		}

		public void Update(float deltaTime)
		{
			if (!shaking)
			{
				return;
			}

			// The target is reset to the origin before new offsets are added, so offsets replace
			// each other instead of piling up frame after frame.
			ResetTarget();

			// The x and y offsets read separate noise channels (seed and seed + 1) at the same
			// step. For example, trauma 0.5, MaxOffsetX 15 and noise 0.4 give floor(3.0) = 3
			// pixels.
			int offsetX = Mathf.FastFloorToInt(_trauma * MaxOffsetX * simplex.Noise(seed, step));
			int offsetY = Mathf.FastFloorToInt(_trauma * MaxOffsetY * simplex.Noise(seed + 1, step));

			shakeTarget.X += offsetX;
			shakeTarget.Y += offsetY;

			if(displayTarget != null)
			{
				displayTarget.SetPosition(shakeTarget.X, shakeTarget.Y);
			}

			// With the default TraumaFade of 0.5, trauma 1 ends once the deltaTime values passed
			// in add up to just over 2.
			_trauma -= deltaTime * TraumaFade;
			step++;

			if (_trauma < 0)
			{
                End();
			}
		}

		public void SetTarget(Point target)
		{
			this.shakeTarget = target;
			this.shakeStart = new Point(target.X, target.Y);
			this.displayTarget = null;
			step = 0;
		}

		public void SetTarget(Node target)
		{
			this.shakeTarget = target.Position.ToPoint();
			this.shakeStart = target.Position.ToPoint();
			this.displayTarget = target;
			step = 0;
		}

		private void ResetTarget()
		{
			shakeTarget.X = shakeStart.X;
			shakeTarget.Y = shakeStart.Y;
		}

		private void End()
		{
			ResetTarget();
			shaking = false;
			if (OnShakeEnd != null)
			{
				OnShakeEnd();
			}
		}
	}
}
