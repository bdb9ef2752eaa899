/*
 * Drops a bomb that falls under strong gravity, arms itself on the first frame it is grounded, and
 * detonates when the inherited fuse runs out. Arming starts the smoke and tweens the electric
 * effect up from zero. Detonation hides the effect and shrinks the bomb to nothing before marking
 * it for removal. The sprite texture switches between grounded and airborne art each frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	/// <summary>
	/// Fizzle Bomb: It's a bomb, with fizz
	/// </summary>
	public class FizzleBomb : BombProjectile
	{
		private AnimatedSprite electricVFX;
		private AnimatedSprite smokeVFX;

		public FizzleBomb(TextureRegion2D texture) : base(texture)
		{
			View.Y = 14;
			Restitution = 0;
			HitRadius = 48;

			gravity = 4800;
			electricVFX = CreateElectricAnimation();
			electricVFX.SetPosition(0, 40);
			electricVFX.Visible = false;
			AddChild(electricVFX);

			// create smoke animation
			smokeVFX = CreateSmokeAnimation();
			smokeVFX.SetPosition(0, -18);
			smokeVFX.Visible = false;
			smokeVFX.Signals.animationComplete.Add (delegate{
				smokeVFX.Visible = false;
			});
			// The smoke goes in at child index 0, ahead of the bomb's View. Because it does not
			// loop, it hides itself when its animation completes.
			AddChildAt(smokeVFX, 0);
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);

			// arm bomb
			if (IsGrounded)
			{
				// After detonation isArmed is false again, but base Arm refuses because isDead is
				// set, so later grounded frames cannot re-arm the bomb.
				if (!isArmed)
				{
					// arm bomb
					Arm();
				}
				View.TextureRegion = Game.Instance.Assets.GetTextureRegion("obstacle_fizzle_bomb_grounded_00");
			} else
			{
				View.TextureRegion = Game.Instance.Assets.GetTextureRegion("obstacle_fizzle_bomb_airborn_00");
			}

			// update animation
			electricVFX.Rotation += 0.4f * deltaTime;
			electricVFX.Update (deltaTime);
			smokeVFX.Update(deltaTime);
		}


		public override bool Arm (int fuse = 6)
		{
			bool result = base.Arm (fuse);
			// The effects start only when the base class actually armed the bomb, so repeated
			// calls leave them untouched.
			if (result)
			{
				// show explosion vfx
				electricVFX.SetScale(0);
				tweener.TweenTo(electricVFX, t => t.Scale, new Vector2(2, 2), 800, 140).Easing(EasingFunctions.BackOut).OnBegin(delegate {
					electricVFX.Visible = true;
					electricVFX.Play ();
				});

				// show smoking
				smokeVFX.Visible = true;
				smokeVFX.Play ();
			}
			return result;
		}

		public override void Detonate ()
		{
			base.Detonate ();

			// hide vfx
			electricVFX.Visible = false;

			// set as dead
			tweener.TweenTo (View, t => t.Scale, new Vector2 (0, 0), 240, 0).Easing (EasingFunctions.CubicIn).OnEnd (delegate {
				// Removal waits for the shrink tween to end, so the bomb keeps updating until
				// then.
				DestroyNextFrame = true;
			});
		}


		private AnimatedSprite CreateElectricAnimation ()
		{
			AssetManager assets = Game.Instance.Assets;
			var textures = new List<TextureRegion2D> ();
			for (int i = 0; i <= 9; i++)
			{
				textures.Add (assets.GetTextureRegion ("fx_electricity2_024_" + Utils.PadNum(i, 2)));
			}
			
			var anim = new AnimatedSprite (textures.ToArray ());
			anim.SetScale(2);
			anim.SetAnchor (0.5f);
			anim.Looping = true;

			return anim;
		}

		private AnimatedSprite CreateSmokeAnimation ()
		{
			AssetManager assets = Game.Instance.Assets;
			var textures = new List<TextureRegion2D> ();
			for (int i = 0; i <= 20; i++)
			{
				textures.Add (assets.GetTextureRegion ("fx_smoke_011_" + Utils.PadNum(i, 2)));
			}
			
			var anim = new AnimatedSprite (textures.ToArray ());
			anim.SetScale(2);
			anim.SetAnchor (0.5f);
			anim.Looping = false;

			return anim;
		}
	}
}
