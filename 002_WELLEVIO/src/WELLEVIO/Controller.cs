/*
 * Turns touch or mouse drags anywhere on screen, the left and right arrow keys and the gamepad
 * D-pad into steering values dispatched on Signals.playerSteered. OnDown records where a press
 * starts. OnMove maps horizontal drag distance from that point into a smoothed steering value Dir
 * and a knob offset JoyDir, and OnUp tweens both back to zero. Update runs each frame: it advances
 * the tweens, sends Dir when non-zero, positions the knob, then polls keys and pad. The first
 * input while steerTutorialComplete is set fires that signal and clears its listeners.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace WELLEVIO
{
	public class Controller : Container
	{
		public bool Active { get; set; } = true;
		public float Sensitivity { get; set; } = 16;
		/// <summary>
		/// Id of the pointer that started the current press, or -1 when there is none; OnMove
		/// ignores every other pointer.
		/// </summary>
		public int DownId { get; set; } = -1;
		public GameSignals Signals { get; set; }
		public float Dir;
		public float JoyDir;
		/// <summary>
		/// Centre of the steering graphic; Hud uses it to place the tutorial hand.
		/// </summary>
		public Vector2 Location { get { return bg.Position; } }

		private bool isDown = false;
		/// <summary>
		/// Sets the drag scale in OnMove; the knob travels at most stickDistance * 0.5 = 100 units
		/// either way.
		/// </summary>
		private float stickDistance = 200;
		/// <summary>
		/// Null while no press is active, which OnMove treats as nothing to track.
		/// </summary>
		private float? startX = 0;
		private readonly Sprite bg;
		private readonly Sprite joyStick;
		private readonly Tweener tweener = new Tweener();
		protected GamePadState lastFrameGamePadState;
		protected GamePadState currentGamePadState;

		public Controller()
		{
			var assets = Game.Instance.Assets;
			bg = new Sprite(assets.GetTextureRegion("hud_steering_bg"));
			bg.SetAnchor(0.5f);
			bg.X = Game.Instance.GetRightEdge() - 200;
			bg.Y = Game.Instance.VirtualScreenDimensions.Height - 100;
			// On Fire TV the steering graphic is built but not added, so Location and the knob
			// still work in Update but nothing is drawn.
			if (!Utils.Device.FireTV)
            {
				AddChild(bg);
			}

			joyStick = new Sprite(assets.GetTextureRegion("hud_steering_fg"));
			joyStick.SetAnchor(0.5f);
			bg.AddChild(joyStick);

			Interactive = true;
			// The hit area covers the whole virtual screen, so a press anywhere steers.
			HitArea = new Rectangle(0, 0, Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height);
			MouseDown = TouchStart = OnDown;
			MouseUp = MouseUpOutside = TouchEnd = TouchEndOutside = OnUp;
			MouseMove = TouchMove = OnMove;
		}

		public void Update(float deltaTime)
		{
			tweener.Update(deltaTime);

			// Tweens still run while inactive or hidden, but no steering is sent.
			if (!Active || !Visible)
			{
				return;
			}
			if (Dir != 0)
			{
				Signals.playerSteered.Dispatch(
					new GameEventArgs(Dir)
				);
			}

			// A JoyDir of 1 puts the knob 200 * 0.5 = 100 units right of centre.
			joyStick.X = JoyDir * stickDistance * 0.5f;

			var keyboardState = Keyboard.GetState();

			// Holding both arrows cancels out to a zero steer; otherwise each held arrow sends
			// full steering of 1 or -1 every frame.
			if (keyboardState.IsKeyDown(Keys.Right) && keyboardState.IsKeyDown(Keys.Left))
			{
				Signals.playerSteered.Dispatch(
					new GameEventArgs(0f)
				);
			}
			else if (keyboardState.IsKeyDown(Keys.Right))
			{
				Signals.playerSteered.Dispatch(
					new GameEventArgs(1f)
				);
				CheckTutorial();
			}
			else if (keyboardState.IsKeyDown(Keys.Left))
			{
				Signals.playerSteered.Dispatch(
					new GameEventArgs(-1f)
				);
				CheckTutorial();
			}

			// The D-pad is read every frame a direction is held, not only on the frame it is
			// pressed.
			lastFrameGamePadState = currentGamePadState;
			currentGamePadState = GamePad.GetState(PlayerIndex.One);
			if (currentGamePadState.DPad.Left == ButtonState.Pressed)
			{
				Signals.playerSteered.Dispatch(
					new GameEventArgs(-1f)
				);
				CheckTutorial();
			}
			if (currentGamePadState.DPad.Right == ButtonState.Pressed)
			{
				Signals.playerSteered.Dispatch(
					new GameEventArgs(1f)
				);
				CheckTutorial();
			}
		}

		private void CheckTutorial()
		{
			// The reset and dispatch run only while the tutorial signal exists; its listeners are
			// detached right after dispatching, so they hear it once.
			if (Signals.steerTutorialComplete != null)
			{
				Dir = 0;
				JoyDir = 0;
				joyStick.X = 0;
				Signals.steerTutorialComplete.Dispatch(null);
				Signals.steerTutorialComplete.DetachAll();
			}
		}

		public void OnDown(InteractionData e)
		{
			isDown = true;
			startX = e.Global.X;
			DownId = e.PointerId;
			tweener.TweenTo(bg, a => a.Alpha, 0.2f, 140)
				.Easing(EasingFunctions.QuadraticInOut);

			if (Signals.steerTutorialComplete != null)
			{
				Dir = 0;
				JoyDir = 0;
				joyStick.X = 0;
				Signals.steerTutorialComplete.Dispatch(null);
				Signals.steerTutorialComplete.DetachAll();
			}
		}
		public void OnUp(InteractionData e)
		{
			isDown = false;
			startX = null;
			DownId = -1;
			tweener.TweenTo(bg, a => a.Alpha, 1, 140)
				.Easing(EasingFunctions.QuadraticInOut);
			tweener.TweenTo(this, a => a.Dir, 0, 140)
				.Easing(EasingFunctions.QuadraticInOut);
			tweener.TweenTo(this, a => a.JoyDir, 0, 140)
				.Easing(EasingFunctions.QuadraticInOut);
		}
		/// <summary>
		/// Same release handling for callers that have no InteractionData.
		/// </summary>
		public void OnUp()
		{
			isDown = false;
			startX = null;
			DownId = -1;
			tweener.TweenTo(bg, a => a.Alpha, 1, 140)
				.Easing(EasingFunctions.QuadraticInOut);
			tweener.TweenTo(this, a => a.Dir, 0, 140)
				.Easing(EasingFunctions.QuadraticInOut);
			tweener.TweenTo(this, a => a.JoyDir, 0, 140)
				.Easing(EasingFunctions.QuadraticInOut);
		}
		public void OnMove(InteractionData e)
		{
			if (!isDown || startX == null || e.PointerId != DownId)
			{
				return;
			}
			var x = e.Global.X;
			var direction = Math.Sign(x - (float)startX);
			var distance = Math.Abs(x - (float)startX);
			var distanceTotal = stickDistance * 2;

			// Steering grows with the square of the drag. With stickDistance 200 and Sensitivity
			// 16, a 50-unit drag gives 2500 / 160000 * 16 = 0.25, and a drag of 100 units or more
			// reaches the cap of 1.
			var a = Math.Min((distance * distance)/ (distanceTotal * distanceTotal) * Sensitivity, 1);
			var dir = a * direction;
			// Each move event closes 40% of the gap to the target, so Dir and JoyDir follow the
			// finger smoothly.
			Dir += (dir - Dir) * 0.4f;
			// The knob value grows linearly and also reaches 1 at 100 units.
			var b = Math.Min(distance / (stickDistance * 0.5f), 1);
			var jDir = b * direction;
			JoyDir += (jDir - JoyDir) * 0.4f;
		}		
	}
}
