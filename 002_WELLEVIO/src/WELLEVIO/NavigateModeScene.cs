/*
 * Runs a navigate race with a passive AI companion, while the camera switches between a high view
 * and a low view around roofed track. TunnelCheck runs on every update and looks 1600 units ahead
 * to choose the view. OnFinish ends the race once, slowing the player and calling End a second
 * after they stop.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class NavigateModeScene : GameScene
	{
		public static string CAM_STATE_NONE = "none";
		public static string CAM_STATE_LOW = "low";
		public static string CAM_STATE_HIGH = "high";

		private Passive passiveAI;

		/// <summary>
		/// Current camera view: none until Begin, then high or low.
		/// </summary>
		private string camState = CAM_STATE_NONE;

		private float camHigh = 560f;
		private float camHighDistance = 520f;

		public NavigateModeScene() : base()
		{
			camState = NavigateModeScene.CAM_STATE_NONE;
		}

		public override void Init()
		{
			base.Init();

			gameover = false;

			hud.LifeMeter.Visible = false;

			// The companion is owlette when the player is catboy, otherwise catboy. It is placed
			// 2000 units ahead, shares the first end flag as its finish line, and its own finish
			// signal ends its race.
			passiveAI = new Passive(player, selectedCharacter == "catboy" ? "owlette" : "catboy");
			passiveAI.EntitySignals.finish.Add((sender, e) =>
				{
					passiveAI.OnRaceEnd();
				});
			world.AddEntity(passiveAI, new Vector3(0f, 0f, 2000f), true);

			passiveAI.FinishLine = endFlags[0].WorldPosition.Z;

			ClearFinishLine();

			CreateStartRocks("follow");
		}

		public override void Begin()
		{
			base.Begin();

			passiveAI.Dropping = true;

			// Begin moves to the high view, offset 520 and minimum height 560, over 1400.
			camState = CAM_STATE_HIGH;
			Tweener.TweenTo(this, (NavigateModeScene a) => cameraOffset, camHighDistance, 1400f).Easing(EasingFunctions.QuadraticInOut);
			Tweener.TweenTo(this, (NavigateModeScene a) => cameraMinHeight, camHigh, 1400f).Easing(EasingFunctions.QuadraticInOut);
		}

		public override void Show()
		{
			base.Show();

			Audio.PlayMusic("music_navigate_race_loop_00");
		}

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			TunnelCheck();
		}

		public override void OnFinish()
		{
			// Guards against repeated finish calls. The controller gets a release before it is
			// destroyed, then power, boost and dust are shut down.
			if (gameover) { return; }
			gameover = true;

			hud.Controller.OnUp(new InteractionData());
			hud.Controller.Destroy();

			hud.PowerBar.Visible = false;
			if (player.dustEmitter != null)
			{
				player.dustEmitter.Emit = false;
				player.dustEmitter.Destroy();
				player.dustEmitter = null;
			}
			player.StopBoost();
			DeactivatePower();

			Tweener.TweenTo(this, (NavigateModeScene a) => a.cameraMinHeight, 320f, 2000f).Easing(EasingFunctions.QuadraticInOut);
			Tweener.TweenTo(this, (NavigateModeScene a) => a.cameraOffset, 400f, 2000f).Easing(EasingFunctions.QuadraticInOut);

			PlayerSlowToStop(() =>
				{
					Utils.Delay(1f, () =>
						{
							End();
						});
				});

			robotFinish.Enter();

			OnEnd();
			PlayEndSting();
		}

		public override void End()
		{
			base.End();
		}

		public void TunnelCheck()
		{
			RaceRoadSegment segment = world.Track.GetSegment(player.WorldZ);
			RaceRoadSegment futureSegment = world.Track.GetSegment(player.WorldZ + 1600f);

			// The camera drops as soon as the segment 1600 ahead has a roof, but rises only when
			// both the current and the ahead segment are clear, so it stays low through the whole
			// tunnel. Both checks can run in one call without undoing each other, because the low
			// check needs the ahead segment to be clear.
			if (camState == NavigateModeScene.CAM_STATE_HIGH)
			{
				if (futureSegment.Roof != null)
				{
					camState = NavigateModeScene.CAM_STATE_LOW;
					ToLow();
				}
			}

			if (camState == NavigateModeScene.CAM_STATE_LOW)
			{
				if (segment.Roof == null && futureSegment.Roof == null)
				{
					camState = NavigateModeScene.CAM_STATE_HIGH;
					ToHigh();
				}
			}
		}

		public void ToHigh()
		{
			Tweener.TweenTo(this, (NavigateModeScene a) => a.cameraMinHeight, camHigh, 1400f).Easing(EasingFunctions.QuadraticInOut);
		}

		public void ToLow()
		{
			Tweener.TweenTo(this, (NavigateModeScene a) => a.cameraMinHeight, 320f, 1400f).Easing(EasingFunctions.QuadraticInOut);
		}

		public override void ShowIntroMessage(string message = "")
		{
			base.ShowIntroMessage(Game.Instance.GetTranslation("modes.navigate"));

			if (Game.Instance.Common.save.playVo)
			{
				// Half the time a general line plays; otherwise the line depends on the
				// companion's racer type.
				if (Mathf.Random() < 0.5f)
				{
					Audio.PlayVO("vo_rg_game_019_narrator_01b");
				}
				else
				{
					switch (passiveAI.racerType)
					{
					case "gekko":
						Audio.PlayVO("vo_rg_end_090_narrator_01b");
						break;

					case "owlette":
						Audio.PlayVO("vo_rg_end_091_narrator_01a");
						break;

					case "catboy":
						Audio.PlayVO("vo_rg_end_092_narrator_01a");
						break;
					}
				}
			}
		}
	}
}
