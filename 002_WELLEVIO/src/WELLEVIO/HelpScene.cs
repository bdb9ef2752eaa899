/*
 * Runs a modal help screen layered over other scenes: a dimming overlay, a sliced panel, a page
 * carousel and next, previous and close buttons. All of them start hidden. AnimateIn scales or
 * fades each one in on a staggered schedule, and each becomes visible only when its tween begins.
 * Mouse buttons, gamepad and keyboard all feed the same three handlers. Next and previous only
 * move the carousel. Close plays AnimateOut and dispatches the previous-scene signal once the
 * panel's shrink tween ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class HelpScene : BaseScene
	{
		Sprite overlay;
		SlicePanel panel;
		HelpCarousel carousel;
		Button nextButton, previousButton, closeButton;

		public HelpScene ()
		{
			AssetManager assets = Game.Instance.Assets;
			int virtualWidth = Game.Instance.VirtualScreenDimensions.Width;
			int virtualHeight = Game.Instance.VirtualScreenDimensions.Height;

			overlay = new Sprite (TextureRegion2D.White);
			overlay.Width = virtualWidth;
			overlay.Height = virtualHeight;
			overlay.Tint = Color.Black;
			overlay.Alpha = 0.8f;
			overlay.Interactive = true;
			overlay.Visible = false;
			AddChild (overlay);

			panel = new SlicePanel (new TextureRegion2D[] {
				assets.GetTextureRegion ("ui_panel_help_top"),
				assets.GetTextureRegion ("ui_panel_help_middle"),
				assets.GetTextureRegion ("ui_panel_help_bottom")
			});
			panel.SetPosition (virtualWidth * 0.5f, virtualHeight * 0.5f);
			// SlicePanel centres its slices on x itself and reads only the y anchor, so the panel's
			// middle sits at screen centre.
			panel.SetAnchor (0f, 0.5f);
			panel.SetHeight (620);
			panel.Visible = false;
			AddChild (panel);

			carousel = new HelpCarousel ();
			carousel.Visible = false;
			// The carousel sits slightly below the panel's centre (0.55 of the height against
			// 0.5).
			carousel.SetPosition (virtualWidth * 0.5f, virtualHeight * 0.55f);
			AddChild (carousel);

			// On FireTV the resting background texture is empty, so only the icon shows until the
			// button is hovered or pressed. The button is inset 100 from the right edge when the
			// window's client width is under 1400, otherwise 200.
			nextButton = new Button (Utils.Device.FireTV ? TextureRegion2D.Empty : assets.GetTextureRegion ("btn_primary_small_out"), assets.GetTextureRegion ("btn_primary_small_over"), assets.GetTextureRegion ("btn_primary_small_down"), assets.GetTextureRegion ("icon_primary_small_next"))
			{
				Position = new Vector2 (Game.Instance.GetRightEdge () - (Game.Instance.Window.ClientBounds.Width < 1400 ? 100 : 200), virtualHeight * 0.5f),
				OverSoundName = "sfx_btn_rollover_light_00",
				ClickSoundName = "sfx_btn_click_light_00",
				Visible = false
			};
			nextButton.Signals.Down.Add (OnNextButtonClick);
			AddChild (nextButton);

			previousButton = new Button (Utils.Device.FireTV ? TextureRegion2D.Empty : assets.GetTextureRegion ("btn_primary_small_out"), assets.GetTextureRegion ("btn_primary_small_over"), assets.GetTextureRegion ("btn_primary_small_down"), assets.GetTextureRegion ("icon_primary_small_previous"))
			{
				Position = new Vector2 (Game.Instance.GetLeftEdge () + (Game.Instance.Window.ClientBounds.Width < 1400 ? 100 : 200), virtualHeight * 0.5f),
				OverSoundName = "sfx_btn_rollover_light_00",
				ClickSoundName = "sfx_btn_click_light_00",
				Visible = false
			};
			previousButton.Signals.Down.Add (OnPreviousButtonClick);
			AddChild (previousButton);

			closeButton = new Button (assets.GetTextureRegion ("btn_secondary_small_out"), assets.GetTextureRegion ("btn_secondary_small_over"), assets.GetTextureRegion ("btn_secondary_small_down"), assets.GetTextureRegion ("icon_primary_small_close"))
			{
				OverSoundName = "sfx_btn_rollover_light_00",
				ClickSoundName = "sfx_btn_click_light_00",
				Visible = false
			};
			AddChild (closeButton);

			// Puts the close button at the panel's top-right corner, pulled 20 in from the right
			// side and 12 down from the top. If GetHeight returns the 620 set above, Y comes out
			// 298 above screen centre.
			closeButton.X = virtualWidth * 0.5f + panel.GetWidth () * 0.5f - 20;
			closeButton.Y = virtualHeight * 0.5f - panel.GetHeight () * 0.5f + 12;

			closeButton.Signals.Down.Add (OnCloseButtonClick);

			if (Utils.Device.FireTV)
			{
				// On FireTV, a back-button hint icon is attached to the close button's animation
				// node, offset 40 right and 40 up.
				var icon = new Sprite (Game.Instance.Assets.GetTextureRegion ("icon_fire_back"));
				icon.SetAnchor (0.5f);
				icon.X = 40;
				icon.Y = -40;
				closeButton.Animation.AddChild (icon);
			}
		}

		public override void Init ()
		{
			base.Init ();
		}

		public override void Update (float deltaTime)
		{
			base.Update (deltaTime);

			// The carousel is advanced explicitly each frame so its own page motion keeps running.
			carousel.Update (deltaTime);

			// Shifting the previous reading before sampling a new one makes lastFrame hold exactly
			// one frame of history for the edge tests below.
			lastFrameGamePadState = currentGamePadState;
			currentGamePadState = GamePad.GetState (PlayerIndex.One);

			// Closes on the release of B, one frame after it was held, rather than on the press.
			if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed && currentGamePadState.Buttons.B == ButtonState.Released)
			{
				OnCloseButtonClick (new object (), new EventArgs ());
			}

			if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed)
			{
				OnPreviousButtonClick (new object (), new EventArgs ());
			}

			if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed)
			{
				OnNextButtonClick (new object (), new EventArgs ());
			}

			KeyboardState currentKeyboardState = Keyboard.GetState ();

			// Back uses the same release-edge test as B, so holding the key closes the screen only
			// once.
			if ((currentKeyboardState.IsKeyUp (Keys.Back)) && (lastKeyboardState.IsKeyDown (Keys.Back)))
			{
				OnCloseButtonClick (new object (), new EventArgs ());
			}

			if (currentKeyboardState.IsKeyDown (Keys.Left))
			{
				OnPreviousButtonClick (new object (), new EventArgs ());
			}

			if (currentKeyboardState.IsKeyDown (Keys.Right))
			{
				OnNextButtonClick (new object (), new EventArgs ());
			}

			// Stored last so that next frame's Back test compares against this frame's reading.
			// Moving it earlier would make both states identical and the release would never be
			// seen.
			lastKeyboardState = currentKeyboardState;
		}

		public override void AnimateIn (AnimateDelegate callback = null)
		{
			// The overlay is reset to transparent so each showing fades from zero up to the 0.8
			// black dim set in the constructor.
			overlay.Alpha = 0;
			Tweener.TweenTo (overlay, t => t.Alpha, 0.8f, 240, 340).Easing (EasingFunctions.QuadraticInOut).OnBegin (delegate
				{
					overlay.Visible = true;
				});

			// The current scale is captured before zeroing so the panel tweens back to its own
			// size. The buttons instead always return to scale 1.
			var scale = panel.Scale;
			panel.SetScale (0);
			Tweener.TweenTo (panel, t => t.Scale, scale, 340, 400).Easing (EasingFunctions.BackOut).OnBegin (delegate
				{
					panel.Visible = true;
				});

			scale = carousel.Scale;
			carousel.SetScale (0);
			Tweener.TweenTo (carousel, t => t.Scale, scale, 340, 400).Easing (EasingFunctions.BackOut).OnBegin (delegate
				{
					carousel.Visible = true;
				});

			nextButton.SetScale (0);
			Tweener.TweenTo (nextButton, t => t.Scale, new Vector2 (1), 340, 440).Easing (EasingFunctions.BackOut).OnBegin (delegate
				{
					nextButton.Visible = true;
				});

			previousButton.SetScale (0);
			Tweener.TweenTo (previousButton, t => t.Scale, new Vector2 (1), 340, 540).Easing (EasingFunctions.BackOut).OnBegin (delegate
				{
					previousButton.Visible = true;
				});

			closeButton.SetScale (0);
			// The tweens' last argument grows from 340 to 840, so the close button is the last
			// element to appear.
			Tweener.TweenTo (closeButton, t => t.Scale, new Vector2 (1), 340, 840).Easing (EasingFunctions.BackOut).OnBegin (delegate
				{
					closeButton.Visible = true;
				});
		}

		public override void AnimateOut (AnimateDelegate callback = null)
		{
			// Every out tween uses 0 as its last argument and 240 as its length, so the overlay,
			// carousel and panel shrink or fade together.
			Tweener.TweenTo (overlay, t => t.Alpha, 0f, 240, 0).Easing (EasingFunctions.QuadraticInOut).OnEnd (delegate {
				overlay.Visible = false;
			});
			Tweener.TweenTo (carousel, t => t.Scale, new Vector2 (0), 240, 0).Easing (EasingFunctions.BackIn);
			Tweener.TweenTo (panel, t => t.Scale, new Vector2 (0), 240, 0).Easing (EasingFunctions.BackIn).OnEnd (delegate {
				panel.Visible = false;
				// The callback is hooked only to the panel tween's end, so listeners run after the
				// shrink finishes.
				if (callback != null) callback(this);
			});
		}


		void OnCloseButtonClick (object sender, EventArgs e)
		{
			// Dispatching from the AnimateOut callback delays the scene change until the panel has
			// finished shrinking.
			AnimateOut (delegate {
				Signals.previous.Dispatch (new SceneEventArgs (this));
			});
		}

		void OnNextButtonClick (object sender, EventArgs e)
		{
			carousel.Next ();
		}

		void OnPreviousButtonClick (object sender, EventArgs e)
		{
			carousel.Previous ();
		}
	}
}
