/*
 * Pause screen shown over gameplay. It has a dimmed full-screen sprite, a sliced panel with a
 * two-by-two grid of buttons (music mute, sound mute, home, help), a close button and a Spine
 * robot. The constructor builds everything hidden or at rest. AnimateIn brings the pieces in on
 * staggered tweens, and AnimateOut reverses them, calling its callback when the robot's exit tween
 * ends. Close, help and home each run AnimateOut and then dispatch the previous, next or home
 * signal, while Update polls gamepad and keyboard once key input is unblocked.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class PauseScene : BaseScene
	{
		private Sprite overlay;
		private SlicePanel panel;
		private Button muteButton;
		private Button muteMusicButton;
		private Button closeButton;
		private Button helpButton;
		private Button homeButton;
		private Spine robot;

		public PauseScene () : base ()
		{
			int w = Game.Instance.VirtualScreenDimensions.Width;
			int h = Game.Instance.VirtualScreenDimensions.Height;

			AssetManager assets = Game.Instance.Assets;

			// The overlay is centred, sized to the whole virtual screen and marked interactive. It
			// starts hidden and is shown only when its AnimateIn fade begins.
			overlay = new Sprite (TextureRegion2D.White);
			overlay.Alpha = 0.8f;
			overlay.Tint = Color.Black;
			overlay.Interactive = true;
			overlay.Width = w;
			overlay.Height = h;
			overlay.SetAnchor (0.5f);
			overlay.SetPosition (w * 0.5f, h * 0.5f);
			overlay.Visible = false;
			AddChild (overlay);

			// The buttons below are children of this panel, so their positions are measured in the
			// panel's space.
			panel = new SlicePanel (new TextureRegion2D[]{ assets.GetTextureRegion("ui_panel_pause_setting_top"), assets.GetTextureRegion("ui_panel_pause_setting_middle"), assets.GetTextureRegion("ui_panel_pause_setting_bottom") });
			panel.SetPosition (w * 0.5f, h * 0.5f);
			panel.SetAnchor (0.0f, 0.5f);
			panel.SetHeight (550);
			AddChild (panel);

			robot = new Spine (assets.GetSpineData ("pj_robot"));
			// This is the robot's resting spot. AnimateIn and AnimateOut both treat it as the
			// position to return to.
			robot.SetPosition (w * 0.5f - 280.0f, h * 0.5f + 220.0f);
			robot.SetScale (0.3f);
			robot.StateData.DefaultMix = 0.2f;
			robot.State.Event += OnAnimationEvent;
			// Loops "closed" until the entrance tween lands. AnimateIn then plays "closed_to_open"
			// followed by a looping "open_idle", and the 0.2 default mix blends those changes.
			robot.State.SetAnimation (0, "closed", true);
			AddChild (robot);

			// The grid buttons sit at x = -70 or 70, and at y = -50 (mute row) or 90 (home and
			// help row), which is ±sep shifted by 20.
			int sep = 70;
			homeButton = new Button (assets.GetTextureRegion ("btn_secondary_small_out"), assets.GetTextureRegion ("btn_secondary_small_over"), assets.GetTextureRegion ("btn_secondary_small_down"), assets.GetTextureRegion ("icon_primary_small_home")) { Position = new Vector2 (-sep, sep + 20), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };
			panel.AddChild (homeButton);
			homeButton.Signals.Click.Add (OnHomeButtonClick);

			muteMusicButton = new MusicMuteButton (assets.GetTextureRegion ("btn_secondary_small_out"), assets.GetTextureRegion ("btn_secondary_small_over"), assets.GetTextureRegion ("btn_secondary_small_down"), assets.GetTextureRegion ("icon_tertiary_small_music_on"), assets.GetTextureRegion ("icon_tertiary_small_music_off")) { Position = new Vector2 (-sep, -sep + 20), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };
			panel.AddChild (muteMusicButton);

			muteButton = new SfxMuteButton (assets.GetTextureRegion ("btn_secondary_small_out"), assets.GetTextureRegion ("btn_secondary_small_over"), assets.GetTextureRegion ("btn_secondary_small_down"), assets.GetTextureRegion ("icon_primary_small_sound"), assets.GetTextureRegion ("icon_primary_small_mute")) { Position = new Vector2 (sep, -sep + 20), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };
			panel.AddChild (muteButton);

			helpButton = new Button (assets.GetTextureRegion ("btn_secondary_small_out"), assets.GetTextureRegion ("btn_secondary_small_over"), assets.GetTextureRegion ("btn_secondary_small_down"), assets.GetTextureRegion ("icon_primary_small_help")) { Position = new Vector2 (sep, sep + 20), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };
			panel.AddChild (helpButton);
			helpButton.Signals.Click.Add (OnHelpButtonClick);

			// Pinned near the panel's top-right corner: x is 20 in from half the width, and y is
			// -275 + 12 = -263 for the 550 height.
			closeButton = new Button (assets.GetTextureRegion ("btn_secondary_small_out"), assets.GetTextureRegion ("btn_secondary_small_over"), assets.GetTextureRegion ("btn_secondary_small_down"), assets.GetTextureRegion ("icon_primary_small_close")) { Position = new Vector2 (panel.GetWidth () * 0.5f - 20.0f, -panel.GetHeight () * 0.5f + 12.0f), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };
			panel.AddChild (closeButton);
			closeButton.Signals.Click.Add (OnCloseButtonClick);

			// Navigation moves through these layers. Layer 0 is the mute row and layer 1 is home
			// and help. In both, index 0 is the left button (x = -70) and index 1 the right (x =
			// 70). The close button is in no layer and is reached with B or Back.
			buttonLayers.Add (new ButtonLayer (new Button[]{ muteMusicButton, muteButton }));
			buttonLayers.Add (new ButtonLayer (new Button[]{ homeButton, helpButton }));

			if (Utils.Device.FireTV == true) 
			{
				currentButton.OnMouseOver (new InteractionData ());
				Sprite icon = new Sprite(Game.Instance.Assets.GetTextureRegion ("icon_fire_back"));
				icon.SetAnchor (0.5f);
				icon.X = 40.0f;
				icon.Y = -40.0f;
				closeButton.Animation.AddChild (icon);
			}

			// Stays true until 0.5 s after Show, so UpdateInput does not run before then.
			blockKeyInput = true;
		}

		public override void Show ()
		{
			base.Show ();

			Utils.Delay (0.5f, ()=> {
				blockKeyInput = false;
			});

			if (Utils.Device.FireTV == true) 
			{
				currentButton.OnMouseOver (new InteractionData ());
			}
		}

		/// <summary>
		/// The robot's Spine state is advanced here by deltaTime every frame.
		/// </summary>
		public override void Update (float deltaTime)
		{
			base.Update (deltaTime);

			robot.Update (deltaTime);

			if (blockKeyInput == false) 
			{
				UpdateInput ();
			}
		}

		/// <summary>
		/// Each action fires on release: it counts when the input was down in the stored previous
		/// state and is up now, so one press gives one action. The previous state of each device is
		/// stored only after all of its checks have run.
		/// </summary>
		public void UpdateInput ()
		{
			// gamepad
			currentGamePadState = GamePad.GetState (PlayerIndex.One);

			if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed) 
			{
				if (currentGamePadState.Buttons.A == ButtonState.Released) 
				{
					GamePadConfirm ();

					// quick hack for toggle sound
					if (currentButton == muteButton) 
					{
						muteButton.MouseUp (new InteractionData ());
					} 
					else if (currentButton == muteMusicButton) 
					{
						muteMusicButton.MouseUp (new InteractionData ());
					}
				}
			}
			if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed) 
			{
				if (currentGamePadState.DPad.Up == ButtonState.Released) 
				{
					// ButtonIndex is saved before the layer changes and written back after, so
					// rows change but the column stays. For example, from the right-hand sound
					// button (layer 0, index 1), Up lands on help (layer 1, index 1).
					int index = ButtonIndex;
					ButtonLayerIndex++;
					ButtonIndex = index;
				}
			}
			if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed) 
			{
				if (currentGamePadState.DPad.Down == ButtonState.Released) 
				{
					int index = ButtonIndex;
					ButtonLayerIndex--;
					ButtonIndex = index;
				}
			}
			if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed) 
			{
				if (currentGamePadState.DPad.Left == ButtonState.Released) 
				{
					ButtonIndex--;
				}
			}
			if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed) 
			{
				if (currentGamePadState.DPad.Right == ButtonState.Released) 
				{
					ButtonIndex++;
				}
			}
			if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed) 
			{
				if (currentGamePadState.Buttons.B == ButtonState.Released) 
				{
					// B closes the screen the same way the close button does. The handler does not
					// read its sender or arguments.
					OnCloseButtonClick (new object (), new EventArgs ());
				}
			}
			lastFrameGamePadState = currentGamePadState;

			// keyboard
			currentKeyboardState = Keyboard.GetState ();

			// The keyboard mirrors the gamepad: Back acts as B, Enter as A, and the arrow keys as
			// the D-pad.
			if (currentKeyboardState.IsKeyUp (Keys.Back) == true && lastKeyboardState.IsKeyDown (Keys.Back) == true) 
			{
				OnCloseButtonClick (new object (), new EventArgs ());
			}
			if (currentKeyboardState.IsKeyUp (Keys.Enter) == true && lastKeyboardState.IsKeyDown (Keys.Enter) == true) 
			{
				GamePadConfirm ();

				// quick hack for toggle sound
				if (currentButton == muteButton) 
				{
					muteButton.MouseUp (new InteractionData ());
				} 
				else if (currentButton == muteMusicButton) 
				{
					muteMusicButton.MouseUp (new InteractionData ());
				}
			}
			if (currentKeyboardState.IsKeyUp (Keys.Up) == true && lastKeyboardState.IsKeyDown (Keys.Up) == true) 
			{
				int index = ButtonIndex;
				ButtonLayerIndex++;
				ButtonIndex = index;
			}
			if (currentKeyboardState.IsKeyUp (Keys.Down) == true && lastKeyboardState.IsKeyDown (Keys.Down) == true) 
			{
				int index = ButtonIndex;
				ButtonLayerIndex--;
				ButtonIndex = index;
			}
			if (currentKeyboardState.IsKeyUp (Keys.Left) == true && lastKeyboardState.IsKeyDown (Keys.Left) == true) 
			{
				ButtonIndex--;
			}
			if (currentKeyboardState.IsKeyUp (Keys.Right) == true && lastKeyboardState.IsKeyDown (Keys.Right) == true) 
			{
				ButtonIndex++;
			}
			lastKeyboardState = currentKeyboardState;
		}

		/// <summary>
		/// Each tween takes a target, a duration and a delay in milliseconds, and OnBegin reveals
		/// each hidden element when its delay runs out. By delay, the overlay fades in at 340, the
		/// panel pops at 400, the grid buttons at 540, the robot at 580 and the close button at
		/// 640. The callback runs as soon as the tweens are scheduled.
		/// </summary>
		public override void AnimateIn (AnimateDelegate callback = null)
		{
			overlay.Alpha = 0.0f;
			Tweener.TweenTo (overlay, a => a.Alpha, 0.8f, 240.0f, 340.0f).Easing (EasingFunctions.QuadraticInOut).OnBegin (() => {
				overlay.Visible = true;
			});

			panel.SetScale (0.0f);
			Tweener.TweenTo (panel, a => a.Scale, new Vector2 (1.0f), 340.0f, 400.0f).Easing (EasingFunctions.BackOut).OnBegin (() => {
				panel.Visible = true;
			});

			// The robot starts 400 further along Y and slides back to its saved spot. Its opening
			// animations begin on arrival, 580 + 440 = 1020 ms in.
			Vector2 p = robot.Position;
			robot.Y += 400.0f;
			robot.Visible = true;
			Tweener.TweenTo (robot, a => a.Position, p, 440.0f, 580.0f).Easing (EasingFunctions.BackOut).OnEnd (() => {
				robot.State.SetAnimation (0, "closed_to_open", false);
				robot.State.AddAnimation (0, "open_idle", true, 0.0f);
			});

			homeButton.SetScale (0.0f);
			Tweener.TweenTo (homeButton, a => a.Scale, new Vector2 (1.0f), 340.0f, 540.0f).Easing (EasingFunctions.BackOut).OnBegin (() => {
				homeButton.Visible = true;
			});

			muteButton.SetScale (0.0f);
			Tweener.TweenTo (muteButton, a => a.Scale, new Vector2 (1.0f), 340.0f, 540.0f).Easing (EasingFunctions.BackOut).OnBegin (() => {
				muteButton.Visible = true;
			});

			muteMusicButton.SetScale (0.0f);
			Tweener.TweenTo (muteMusicButton, a => a.Scale, new Vector2 (1.0f), 340.0f, 540.0f).Easing (EasingFunctions.BackOut).OnBegin (() => {
				muteMusicButton.Visible = true;
			});

			helpButton.SetScale (0.0f);
			Tweener.TweenTo (helpButton, a => a.Scale, new Vector2 (1.0f), 340.0f, 540.0f).Easing (EasingFunctions.BackOut).OnBegin (() => {
				helpButton.Visible = true;
			});

			closeButton.SetScale (0.0f);
			Tweener.TweenTo (closeButton, a => a.Scale, new Vector2 (1.0f), 340.0f, 640.0f).Easing (EasingFunctions.BackOut).OnBegin (() => {
				closeButton.Visible = true;
			});

			if (callback != null) {
				callback (this);
			}
		}

		/// <summary>
		/// Overlay and panel go over 240 ms with no delay. The robot sinks after 140 ms for 200 ms,
		/// ending at 340 ms, so the callback waiting on it runs last.
		/// </summary>
		public override void AnimateOut (AnimateDelegate callback = null)
		{
			Tweener.TweenTo (overlay, a => a.Alpha, 0.0f, 240.0f, 0.0f).Easing (EasingFunctions.QuadraticInOut).OnEnd (() => {
				overlay.Visible = false;
			});

			Tweener.TweenTo (panel, a => a.Scale, new Vector2 (0.0f), 240.0f, 0.0f).Easing (EasingFunctions.BackIn).OnEnd (() => {
				panel.Visible = false;
			});

			Vector2 p = robot.Position;
			p.Y += 400.0f;
			Tweener.TweenTo (robot, a => a.Position, p, 200.0f, 140.0f).Easing (EasingFunctions.BackIn).OnEnd (() => {
				robot.Visible = false;
				// Restores the resting Y after hiding. AnimateIn reads this position as its
				// target, so without the restore each opening would land the robot 400 further
				// off.
				robot.Y -= 400.0f;

				if (callback != null) {
					callback (this);
				}
			});
		}

		/// <summary>
		/// The signal is dispatched only once the exit animation completes.
		/// </summary>
		public void OnCloseButtonClick (object sender, EventArgs e)
		{
			AnimateOut (scene=>{
				Signals.previous.Dispatch (new SceneEventArgs (this));
			});
		}

		public void OnHelpButtonClick (object sender, EventArgs e)
		{
			AnimateOut (scene=>{
				Signals.next.Dispatch (new SceneEventArgs (this));
			});
		}

		public void OnHomeButtonClick (object sender, EventArgs e)
		{
			// These buttons are disabled first so they cannot be clicked again during the roughly
			// 340 ms exit.
			homeButton.Enabled = false;
			muteButton.Enabled = false;
			helpButton.Enabled = false;
			closeButton.Enabled = false;

			AnimateOut (scene=>{
				Signals.home.Dispatch (new SceneEventArgs (this));
			});
		}

		private void OnAnimationEvent (global::Spine.TrackEntry trackEntry, global::Spine.Event e)
		{
			
		}
	}
}
