/*
 * A stone obstacle with a hit radius of 80 that removes itself once it lands without a parent
 * node.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class Rock : Obstacle
	{
		private Tweener tweener = new Tweener();
		public Rock () : base()
		{
			View = new Sprite (Game.Instance.Assets.GetTextureRegion("stone_00"));
			View.SetAnchor(0.5f, 1);
			AddChild (View);

			HitRadius = 80;
		}

		public override void Update (float curve, float slope, float deltaTime)
		{
			base.Update (curve, slope, deltaTime);
			tweener.Update(deltaTime);

			// hide if it falls into the emptiness
			if (IsGrounded && parent == null)
			{
				Hide ();
			}
		}

		/// <summary>
		/// Hide only queues destruction for the next frame; it does not detach or hide the view at
		/// once.
		/// </summary>
		public void Hide ()
		{
			DestroyNextFrame = true;
		}
	}
}
