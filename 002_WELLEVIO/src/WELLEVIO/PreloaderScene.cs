/*
 * Loading screen with a progress bar whose fill is revealed by a mask sprite that widens toward
 * the reported load fraction.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class PreloaderScene : BaseScene
	{
		private Sprite loadingBar;
		private Sprite loadingBarFill;
		private Sprite loadingBarMask;
		private float loaded;

		public PreloaderScene ()
		{
			int w = Game.Instance.VirtualScreenDimensions.Width;
			int h = Game.Instance.VirtualScreenDimensions.Height;

			Sprite bg;

			bg = new Sprite (Game.Instance.Assets.GetTextureRegion ("ui_loading_1x"));
			bg.SetPosition (w * 0.5f, h * 0.5f);
			bg.SetAnchor (0.5f);
			bg.Width = w;
			bg.Height = h;
			AddChild (bg);

			loadingBar = new Sprite (Game.Instance.Assets.GetTextureRegion ("loading_bar_bg_00"));
			loadingBar.SetPosition (w * 0.5f, 640.0f);
			loadingBar.SetAnchor (0.5f, 0.5f);
			AddChild (loadingBar);

			// The mask starts at zero width, left-anchored at the bar's left edge (bar centre
			// minus half its width). The fill sits at the same point and is clipped by the mask.
			loadingBarMask = new Sprite (TextureRegion2D.White);
			loadingBarMask.Width = 0.0f;
			loadingBarMask.Height = loadingBar.Height;
			loadingBarMask.SetAnchor (0.0f, 0.5f);
			loadingBarMask.Position = loadingBar.Position;
			loadingBarMask.X -= loadingBar.Width * 0.5f;
			AddChild (loadingBarMask);

			loadingBarFill = new Sprite (Game.Instance.Assets.GetTextureRegion ("loading_bar_fg_00"));
			loadingBarFill.SetAnchor (0.0f, 0.5f);
			loadingBarFill.Position = loadingBarMask.Position;
			AddChild (loadingBarFill);

			loadingBarFill.Mask = loadingBarMask;
		}

		public override void Update (float deltaTime)
		{
			base.Update (deltaTime);

			// Each frame the mask closes 14% of the remaining gap. With a 400-wide fill and
			// progress 0.5, the target is 200, so the width goes 0, 28, 52.08, and so on.
			float target = loaded * loadingBarFill.Width;
			loadingBarMask.Width += (target - loadingBarMask.Width) * 0.14f;
		}

		/// <summary>
		/// Progress is treated as a fraction, where 1 reveals the full fill width.
		/// </summary>
		public void OnLoaderProgress (float progress)
		{
			loaded = progress;
		}
	}
}
