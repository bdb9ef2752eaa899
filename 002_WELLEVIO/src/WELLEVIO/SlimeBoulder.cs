/*
 * Drops a burning boulder. On first touching the ground it leaves a ShrinkTrap, aimed at its
 * player field, at its landing point, plays the shrink-ray hit sound, and queues its own removal.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class SlimeBoulder : RaceCar
	{
		private bool impact;
		public Player player;

		public SlimeBoulder () : base()
		{
			MaxAcceleration = 300;
			Restitution = 0;
			Friction = 0.2f;

			View = CreateVFXAnimation();
			AddChild(View);

			// View was just set to an AnimatedSprite, so the cast succeeds here; the check only
			// matters if View is replaced.
			var anim = View as AnimatedSprite;
			if (anim != null)
			{
				anim.GotoAndPlay(0);
			}
		}


		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);

			var anim = View as AnimatedSprite;
			if (anim != null)
			{
				anim.Update(deltaTime);
			}

			// impact
			if (IsGrounded && !impact)
			{
				// The flag stops a second trap on the next frame, since destruction is only
				// queued.
				impact = true;

				// shrink player
				ShrinkTrap shrink = new ShrinkTrap();
				shrink.player = this.player;
				World.AddEntity(shrink, WorldPosition, true);
				Audio.PlayOneShot("sfx_rover_hit_shrinkray_00");
				shrink.Appear();

				// remove
				DestroyNextFrame = true;
			}
		}


		private AnimatedSprite CreateVFXAnimation ()
		{
			AssetManager assets = Game.Instance.Assets;
			var textures = new List<TextureRegion2D> ();
			for (int i = 0; i <= 9; i++)
			{
				textures.Add (assets.GetTextureRegion ("fx_fire_047_" + Utils.PadNum(i, 2)));
			}
			
			var anim = new AnimatedSprite (textures.ToArray ());
			anim.SetScale(2);
			anim.SetAnchor (0.5f);
			anim.Looping = true;

			return anim;
		}
	}
}
