/*
 * Assembles the in-race overlay for one racer and power: steering controller, looping speed-lines
 * effect, racer-specific vignette, avatar with crystal count, power bar, life meter, tutorial hand
 * and pause button, plus a remote hint on Fire TV. Update advances the controller, power bar,
 * tweens, speed lines and remote hint. It then fires OnActivatePower on a fresh gamepad A press or
 * on release of Enter. Power activation dispatches on Signals and pausing on SceneSignals, so both
 * must be assigned before input or a pause arrives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class Hud : Container
	{
		public readonly Controller Controller;
		public readonly PowerBar PowerBar;
		public readonly LifeMeter LifeMeter;
		public readonly Avatar Avatar;
		private readonly AnimatedSprite boostAnimation;
		private readonly Sprite vignette;
		private readonly string racerType;
		private readonly string powerType;
		public BaseScene.SceneSignalsObject SceneSignals { get; set; }
		private readonly Tweener tweener = new Tweener();
		/// <summary>
		/// Handles to the looping tutorial tweens started by CreateSteerTween.
		/// </summary>
		public Tween fingerTween;
		public Tween joyTween;
		public Button pauseButton;
		public Sprite finger;
		public TutorialRemote tutorialRemote;
		public GameSignals Signals { get; set; }
		protected GamePadState lastFrameGamePadState;
		protected GamePadState currentGamePadState;
		/// <summary>
		/// Previous frame's key state, used to detect Enter being released.
		/// </summary>
		protected KeyboardState lastKeyboardState;

		public Hud(string racerType, string powerType)
		{
			var assets = Game.Instance.Assets;

			this.racerType = racerType;
			this.powerType = powerType;
			Controller = new Controller();
			AddChild(Controller);

			boostAnimation = CreateBoostAnimation();
			boostAnimation.SetPosition(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height * 0.5f);
			boostAnimation.Width = Game.Instance.VirtualScreenDimensions.Width;
			boostAnimation.Height = Game.Instance.VirtualScreenDimensions.Height;
			boostAnimation.Visible = false;
			AddChild(boostAnimation);

			// racerType must be catboy, owlette or gekko; any other value leaves vignette null
			// when it is positioned below.
			switch (this.racerType)
			{
				case "catboy":
					vignette = new Sprite(assets.GetTextureRegion("fx_vingette_catboy_00"));
					break;
				case "owlette":
					vignette = new Sprite(assets.GetTextureRegion("fx_vingette_owlette_00"));
					break;
				case "gekko":
					vignette = new Sprite(assets.GetTextureRegion("fx_vingette_gekko_00"));
					break;
			}
			vignette.SetPosition(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height * 0.5f);
			vignette.SetAnchor(0.5f);
			vignette.Visible = false;
			// Spans from the left to the right screen edge, which can differ from the virtual
			// width.
			vignette.Width = Game.Instance.GetRightEdge() - Game.Instance.GetLeftEdge();
			vignette.Height = Game.Instance.VirtualScreenDimensions.Height;
			AddChild(vignette);

			Avatar = new Avatar(racerType);
			Avatar.SetPosition(Game.Instance.GetLeftEdge() + 100, 100);
			AddChild(Avatar);

			PowerBar = new PowerBar(racerType, powerType);
			PowerBar.SetPosition(Game.Instance.GetLeftEdge() + 130, 640);
			AddChild(PowerBar);
			PowerBar.Interactive = true;
			// Pressing the power bar by mouse or touch activates the power directly.
			this.PowerBar.MouseDown = PowerBar.TouchStart = OnActivatePower;

			LifeMeter = new LifeMeter(racerType);
			LifeMeter.SetPosition(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height - 60);
			AddChild(LifeMeter);

			SetCrystalCount(0);

			finger = new Sprite(assets.GetTextureRegion("ui_help_hand"));
			finger.Visible = false;
			// Gives the hand hint an empty hit area.
			finger.HitArea = new Rectangle(0, 0, 0, 0);
			if (!Utils.Device.FireTV)
            {
				AddChild(finger);
			}

			pauseButton = new Button(assets.GetTextureRegion("btn_primary_small_out"), assets.GetTextureRegion("btn_primary_small_over"), assets.GetTextureRegion("btn_primary_small_down"), assets.GetTextureRegion("icon_primary_small_pause"));
			pauseButton.Position = new Vector2(Game.Instance.GetRightEdge() - 80, 80);
			pauseButton.OverSoundName = "sfx_btn_rollover_light_00";
			pauseButton.ClickSoundName = "sfx_btn_click_light_00";
			AddChild(pauseButton);
			((Button.ButtonSignalsObject)pauseButton.Signals).Click.Add(OnPauseButtonClick);
			// Installs a global pause hook; SceneSignals is read when the hook runs, not when it
			// is assigned.
			Game.Instance.Common.pause = () => { SceneSignals.pause.Dispatch(null); };
			if (Utils.Device.FireTV)
            {
				var backButtonSprite = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
				backButtonSprite.SetAnchor(0.5f);
				backButtonSprite.X = 40;
				backButtonSprite.Y = -40;
				// On Fire TV the back-button icon is attached to the pause button's graphic,
				// offset up and to the right of its centre.
				pauseButton.Animation.AddChild(backButtonSprite);

				tutorialRemote = new TutorialRemote();
				tutorialRemote.Visible = false;
				AddChild(tutorialRemote);
				tutorialRemote.SetPosition(Game.Instance.GetRightEdge() - 100, Game.Instance.VirtualScreenDimensions.Height);
			}
		}

		public void Update(float deltaTime)
		{
			Controller.Update(deltaTime);
			PowerBar.Update(deltaTime);
			tweener.Update(deltaTime);
			boostAnimation.Update(deltaTime);
			if (Utils.Device.FireTV)
            {
				tutorialRemote.UpdateState(deltaTime);
            }


			// gamepad input
			lastFrameGamePadState = currentGamePadState;
			currentGamePadState = GamePad.GetState(PlayerIndex.One);
			// Fires only on the frame A goes from released to pressed, so holding A activates the
			// power once.
			if (currentGamePadState.Buttons.A == ButtonState.Pressed && lastFrameGamePadState.Buttons.A == ButtonState.Released)
			{
				OnActivatePower(new InteractionData());
			}
			// keyboard input
			var keyboardState = Keyboard.GetState();
			// Enter fires on the frame it is up after having been down the frame before, so it
			// triggers on release.
			if (keyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
			{
				OnActivatePower(new InteractionData());
			}
			// Stored after the check so that the next frame compares against this one.
			lastKeyboardState = keyboardState;
		}

		public void Show()
		{
		}

		public void ShowBoostEffect(bool enabled)
		{
			if (enabled)
			{
				boostAnimation.Visible = true;
				boostAnimation.Play();
			}
			else
			{
				boostAnimation.Visible = false;
				boostAnimation.Stop();
			}
		}

		public void ShowVignetteEffect(bool enabled)
		{
			vignette.Visible = enabled;
		}

		/// <summary>
		/// Builds the full-screen speed-lines loop from the listed frames at animation speed 12;
		/// ShowBoostEffect plays or stops it.
		/// </summary>
		public AnimatedSprite CreateBoostAnimation()
		{
			var assets = Game.Instance.Assets;
			var animation = new AnimatedSprite(
				assets.GetTextureRegion("fx_speedlines_00"),
				assets.GetTextureRegion("fx_speedlines_01"),
				assets.GetTextureRegion("fx_speedlines_02"),
				assets.GetTextureRegion("fx_speedlines_03"),
				assets.GetTextureRegion("fx_speedlines_04"),
				assets.GetTextureRegion("fx_speedlines_05"),
				assets.GetTextureRegion("fx_speedlines_06"),
				assets.GetTextureRegion("fx_speedlines_07"),
				assets.GetTextureRegion("fx_speedlines_09"));
			animation.Anchor = new Vector2(0.5f);
			animation.Looping = true;
			animation.AnimationSpeed = 12;
			return animation;
		}

		public void CreateSteerTween()
		{
			finger.Visible = true;
			finger.X = Controller.Location.X - 140;
			finger.Y = Controller.Location.Y - 20;
			// The hand sweeps from 140 units left of the controller to 100 units right and back,
			// with 1000 per leg, repeating forever.
			fingerTween = tweener.TweenTo(finger, a => a.X, Controller.Location.X + 100, 1000)
			   .Easing(EasingFunctions.QuadraticInOut)
			   .AutoReverse()
			   .RepeatForever(0);
			// JoyDir starts at -1 and tweens to 1 on the same timing, so Controller.Update swings
			// the knob in step with the hand.
			Controller.JoyDir = -1;
			joyTween = tweener.TweenTo(Controller, a => a.JoyDir, 1, 1000)
			.Easing(EasingFunctions.QuadraticInOut)
			   .AutoReverse()
			   .RepeatForever(0);
		}
		public void SetCrystalCount(int value)
		{
			Avatar.CrystalLabel.SetText(value.ToString());
		}
		public void OnActivatePower(InteractionData e)
		{
			// Any power activation, including by key or pad, hides the tutorial hand.
			finger.Visible = false;
			Signals.powerActivated.Dispatch(null);
		}
		public void OnPauseButtonClick(object sender, EventArgs e) {
			SceneSignals.pause.Dispatch(null);
		}
	}
}
