/*
 * Plays a two-stage splash before handing control to the next scene. The first stage shows a
 * full-screen image background with a centred logo container holding a sprite and a half-scale
 * caption beneath it. After a delay of 2, it switches to a white background and fades a second
 * centred logo in over 600. A further delay of 1.6 then dispatches the next-scene signal.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class IntroScene : BaseScene
	{
		Sprite background1, background2;
		Container logo1;
		Sprite logo2;

		public IntroScene ()
		{
			AssetManager assets = Game.Instance.Assets;
			int virtualWidth = Game.Instance.VirtualScreenDimensions.Width;
			int virtualHeight = Game.Instance.VirtualScreenDimensions.Height;

			background1 = new Sprite (assets.GetTextureRegion ("ui_bg_loot_1x"));
			background1.SetPosition (virtualWidth * 0.5f, 0);
			background1.SetAnchor (0.5f, 0f);
			background1.Width = virtualWidth;
			background1.Height = virtualHeight;
			AddChild (background1);

			background2 = new Sprite (TextureRegion2D.White);
			background2.Visible = false;
			background2.Width = virtualWidth;
			background2.Height = virtualHeight;
			AddChild (background2);

			logo1 = new Container ();
			logo1.SetPosition (virtualWidth * 0.5f, virtualHeight * 0.5f);
			AddChild (logo1);

			var logo = new Sprite (assets.GetTextureRegion ("pj_masks_logo_en"));
			logo.SetAnchor (0.5f);
			logo1.AddChild (logo);

			// The caption is a child of the logo sprite, so it follows the logo's position and is
			// hidden along with logo1 in AnimateIn.
			var logoText = new Text ("Sample Show © Example Studio / Demo Media Co. / Placeholder Pictures Co. 2014", new TextStyle (assets.GetSpriteFont ("Noto-Small"), Color.Black));
			logoText.SetScale (0.5f);
			logoText.Y = 80;
			logoText.SetAnchor (0.5f, 0f);
			logo.AddChild (logoText);

			logo2 = new Sprite (assets.GetTextureRegion ("eone_logo"));
			logo2.SetPosition (virtualWidth * 0.5f, virtualHeight * 0.5f);
			logo2.SetAnchor (0.5f);
			logo2.Visible = false;
			AddChild (logo2);
		}

		public override void AnimateIn (AnimateDelegate callback = null)
		{
			base.AnimateIn (callback);

			Utils.Delay (2, delegate() {
				background1.Visible = false;
				background2.Visible = true;
				logo1.Visible = false;

				// The logo starts nearly transparent before it is made visible, so the fade up to
				// 1 begins without a full-opacity flash.
				logo2.Alpha = 0.001f;
				logo2.Visible = true;
				Tweener.TweenTo (logo2, t => t.Alpha, 1, 600).Easing (EasingFunctions.QuadraticInOut).OnEnd (delegate() {
					Utils.Delay (1.6f, delegate() {
						// Fires only after the fade's end callback and the following delay, so the
						// whole sequence runs before the scene advances.
						Signals.next.Dispatch (new SceneEventArgs (this));
					});
				});
			});
		}
	}
}
