/*
 * Shows a controller hint that animates either the steer arrows or the fire button. SetState picks
 * which overlays are visible and resets the timer. UpdateState must then be called each frame to
 * pulse their alpha with a sine wave. The None state hides the whole remote, and UpdateState
 * leaves it unchanged.
 */
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class TutorialRemote : Container
	{
		public enum State
		{
			None,
			Steer,
			Fire
		}
		State currentState;

		Sprite body;
		Sprite fire;
		Sprite left;
		Sprite right;

		float time;

		public TutorialRemote()
		{
			this.body = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_help_controller"));
			this.body.SetAnchor(0.5f, 1);
			AddChild(this.body);

			this.fire = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_help_controller_fire"));
			this.fire.SetAnchor(0.5f, 1);
			this.fire.Visible = false;
			AddChild(this.fire);

			this.left = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_help_controller_left"));
			this.left.SetAnchor(0.5f, 1);
			this.left.Visible = false;
			AddChild(this.left);

			this.right = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_help_controller_right"));
			this.right.SetAnchor(0.5f, 1);
			this.right.Visible = false;
			AddChild(this.right);
		}

		public void SetState(State state)
		{
			this.currentState = state;
			switch (this.currentState)
			{
				case State.None:
					Visible = false;
					break;
				case State.Steer:
					Visible = true;
					this.time = 0;
					this.left.Visible = true;
					this.right.Visible = true;
					this.fire.Visible = false;
					this.left.Alpha = 0;
					// These starting alphas are replaced on the first UpdateState, which gives
					// both about 0.5 at time 0.
					this.right.Alpha = 1;
					break;
				case State.Fire:
					Visible = true;
					this.time = 0;
					this.left.Visible = false;
					this.right.Visible = false;
					this.fire.Visible = true;
					this.fire.Alpha = 0;
					break;
			}
		}

		public void UpdateState(float deltaTime)
		{
			switch (this.currentState)
			{
				case State.Steer:
					// The phase advances 4 per unit of deltaTime, so one full pulse takes 2π/4 ≈
					// 1.57 units.
					this.time += deltaTime * 4;
					// Maps sine into 0..1. At time π/2, t is 1, so left is fully visible and right
					// is hidden.
					var t = (Mathf.Sin(this.time) + 1) * 0.5f;
					var left = Mathf.Lerp(0, 1, t);
					var right = Mathf.Lerp(0, 1, 1-t);
					this.left.Alpha = left;
					this.right.Alpha = right;
					break;
				case State.Fire:
					this.time += deltaTime * 4;
					var t1 = (Mathf.Sin(this.time) + 1) * 0.5f;
					var fire = Mathf.Lerp(0, 1, t1);
					this.fire.Alpha = fire;
					break;
			}
		}
	}
}
