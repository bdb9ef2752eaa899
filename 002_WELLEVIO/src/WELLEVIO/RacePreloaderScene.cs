/*
 * Race loading screen. A lock sprite spins on the background while three additive overlays pulse
 * in turn, and 3.4 s after Appear the scene dispatches next.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class RacePreloaderScene : BaseScene
	{
		private Sprite spinner;
		private Sprite red;
		private Sprite green;
		private Sprite blue;

		public RacePreloaderScene () : base ()
		{
			AssetManager assets = Game.Instance.Assets;

			int w = Game.Instance.VirtualScreenDimensions.Width;
			int h = Game.Instance.VirtualScreenDimensions.Height;

			Sprite bg = new Sprite (assets.GetTextureRegion ("ui_bg_loot_1x"));
			bg.SetPosition (w * 0.5f, 0.0f);
			bg.SetAnchor (0.5f, 0.0f);
			bg.Width = w;
			bg.Height = h;
			AddChild (bg);

			spinner = new Sprite (assets.GetTextureRegion("ui_loot_lock"));
			spinner.SetPosition (w * 0.5f, h * 0.5f);
			spinner.SetAnchor (0.5f);
			AddChild (spinner);

			// The three overlays are children of the spinner, so they turn with it. They start
			// almost transparent and are only pulsed from Appear.
			red = new Sprite (assets.GetTextureRegion ("ui_loot_lock_owlette"));
			red.Alpha = 0.01f;
			red.SetAnchor (0.5f);
			red.Material.blendState = BlendState.Additive;
			spinner.AddChild (red);

			green = new Sprite (assets.GetTextureRegion ("ui_loot_lock_gekko"));
			green.Alpha = 0.01f;
			green.SetAnchor (0.5f);
			green.Material.blendState = BlendState.Additive;
			spinner.AddChild (green);

			blue = new Sprite (assets.GetTextureRegion ("ui_loot_lock_catboy"));
			blue.Alpha = 0.01f;
			blue.SetAnchor (0.5f);
			blue.Material.blendState = BlendState.Additive;
			spinner.AddChild (blue);
		}

		public override void Appear ()
		{
			base.Appear ();

			// The duration is in milliseconds for the tweens and is divided by 1000 for
			// Utils.Delay, which takes seconds. Red starts at once, green 0.22 s later and blue
			// 0.44 s later, each fading up over 440 ms and back, forever.
			float duration = 440.0f;

			Tweener.TweenTo (red, a => a.Alpha, 1.0f, duration).Easing (EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
			Utils.Delay (duration * 0.5f / 1000.0f, ()=> {
				Tweener.TweenTo (green, a => a.Alpha, 1.0f, duration).Easing (EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();	
			});
			Utils.Delay (duration / 1000.0f, ()=> {
				Tweener.TweenTo (blue, a => a.Alpha, 1.0f, duration).Easing (EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
			});

			Utils.Delay (3.4f, ()=> {
				Signals.next.Dispatch (new SceneEventArgs (this));
			});
		}

		public override void Update (float deltaTime)
		{
			base.Update (deltaTime);

			// Rotation grows by 1.4 per unit of deltaTime and carries the overlays with it.
			spinner.Rotation += 1.4f * deltaTime;
		}
	}
}
