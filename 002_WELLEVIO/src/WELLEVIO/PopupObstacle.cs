/*
 * Hides an obstacle until the player comes close enough ahead of it, then raises its view out of
 * the ground with a smoke effect. Update checks distance only while the obstacle is hidden. When
 * the base reports ShouldRespawn on a shown obstacle, Reset hides it again with a new random
 * range, or marks it for removal when Repeating is false.
 */
using System;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class PopupObstacle : Obstacle
	{
		public Player Player = null;
		private Tweener tweener = new Tweener();
		public bool AutoFire = true;
		public bool Hidden = true;
		public bool Repeating = true;
		
		private float popupRange = 1400;

		public PopupObstacle()
		{
		}

		public override void Update(float curve, float slope, float deltaTime)
		{
			base.Update(curve, slope, deltaTime);
			tweener.Update(deltaTime);
			
			if (AutoFire && Player != null && Hidden)
			{
				CheckPlayerDistance();
			}
			
			if (ShouldRespawn && !Hidden)
			{
				Reset();
			}
		}

		public void CheckPlayerDistance()
		{
			// side is -1 when the obstacle is behind the player, making the right-hand side
			// negative, and 0 when level with it. In both cases a sum of squares can never be
			// smaller, so it pops up only when ahead.
			var side = Math.Sign(CameraZ - Player.CameraZ);

			// Compares squared distances. With range 1400 the limit is 1,960,000; dz 1000 and dx
			// 300 give 1,090,000, so it appears.
			if (
				(LocalZ - Player.LocalZ) * (LocalZ - Player.LocalZ)
				+ (WorldPosition.X - Player.WorldPosition.X) * (WorldPosition.X - Player.WorldPosition.X)
				< popupRange * popupRange * side
			)
			{
				Appear();
			}
		}

		public void Appear()
		{
			Hidden = false;

			smokeVFX.Visible = true;
			smokeVFX.GotoAndPlay(0);

			tweener.TweenTo(View, a => a.Y, 0f, 180)
				.Easing(EasingFunctions.QuadraticOut);
		}

		public void Reset()
		{
			// Each respawn picks a new trigger range between 1000 and 2400.
			popupRange = Mathf.RandomInt(1000, 2400);
			
			// Moves the view down by its height, so Appear's tween to 0 raises it into place.
			View.Y = View.Height;

			if (Repeating)
			{
				Hidden = true;
			}
			else
			{
				DestroyNextFrame = true;
			}
		}
	}
}
