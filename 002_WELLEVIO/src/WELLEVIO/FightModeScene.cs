/*
 * Runs a boss fight as a string-keyed state machine, like the chase mode: SetState records a
 * request that UpdateFSM applies on the next update. After the intro the scene alternates between
 * two states. In chase, orbs are shown and a duel starts once the player's power is full. In duel,
 * that charge becomes missiles fired through ActivatePower, and running out of missiles returns to
 * chase. Signals decide the outcome: the villain's death requests the end state, and the player's
 * death during a duel requests the lose state. Both slow the player and call End after a delay.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class FightModeScene : GameScene
	{
		public const string STATE_NONE = "none";
		public const string STATE_CHASE = "chase";
		public const string STATE_DUEL = "duel";
		public const string STATE_FLEE = "flee";
		public const string STATE_END = "end";
		public const string STATE_INTRO = "intro";
		public const string STATE_LOSE = "lose";

		public const string TUTORIAL_NONE = "none";
		public const string TUTORIAL_BEGIN = "begin";
		public const string TUTORIAL_SHOOT = "shoot";

		private Villain villain;

		private string state = STATE_NONE;
		private string nextState;

		/// <summary>
		/// Handles to the running camera tweens, kept so a new camera move can cancel the old one
		/// before starting.
		/// </summary>
		private Tween cameraHeightTween;
		private Tween cameraZoomTween;
		private Tween cameraOffsetTween;

		private SegmentedLifeMeter villainLifeMeter;

		/// <summary>
		/// Keeps the low-health voice line to at most one play per fight.
		/// </summary>
		private bool playedLowHealthVO;

		private readonly float introDistance = 1000f;

		public FightModeScene() : base()
		{

		}

		public override void Init()
		{
			base.Init();

			powerType = "missile";
			score = 2000;

			villain = new Villain(player, Game.Instance.Common.level.Villain);
			// Villain signals are routed to the handlers below. The villain is placed 820 units
			// ahead with an attack range of 4500.
			villain.AiSignals.lifeLost.Add((sender, e) =>
				{
					OnVillainLifeLost();
				});
			villain.AiSignals.dead.Add((sender, e) =>
				{
					OnVillainDead();
				});
			world.AddEntity(villain, new Vector3(0f, 0f, 820f), true);
			villain.AttackRange = 4500f;
			villain.player = player;

			hud.LifeMeter.Visible = false;

			player.Signals.dead.Add((sender, e) =>
				{
					OnPlayerDead();
				});

			player.PowerType = "missile";

			villainLifeMeter = new SegmentedLifeMeter(Game.Instance.Common.level.Villain);
			hud.AddChild(villainLifeMeter);

			villain.shake = cameraShake;

			SetState(STATE_INTRO);

			player.Signals.lifeLost.Add((sender, e) =>
				{
					// Only in duel a hit costs one health; the meter then shows the health left.
					if (state == STATE_DUEL) { hud.LifeMeter.SetLives(--player.health); };
				});

			endFlags[0].Visible = false;
			endFlags[1].Visible = false;
			world.Track.GetSegment(endFlags[0].WorldPosition.Z).View.TextureRegion = Game.Instance.Assets.GetTextureRegion("track_tile_00");

			CreateStartRocks("battle");

			// Turns off respawn on every crystal pickup already in the world.
			for (int i = 0; i < world.Entities.Count; i++)
			{
				CrystalPickup p = world.Entities[i] as CrystalPickup;
				if (p != null)
				{
					p.Respawn = false;
				}
			}
		}

		public override void Begin()
		{
			base.Begin();

			// The tutorial runs only on the first fight. The flag is saved before the tutorial
			// starts, so leaving part-way does not repeat it.
			if (!Game.Instance.Common.save.fightTutorialComplete)
			{
				Game.Instance.Common.save.fightTutorialComplete = true;
				Game.Instance.Common.save.SaveGame();

				SetTutorialState(TUTORIAL_BEGIN);
			}
		}

		public override void Show()
		{
			base.Show();

			Audio.PlayMusic("music_boss_fight_loop_01");
		}

		public override void Appear()
		{
			// The villain begins only from its intro animation's callback, not as soon as the
			// camera move ends.
			AnimateIntroCamera(() =>
				{
					player.Exclaim(true);

					if (villain.view != null)
					{
						villain.view.FightIntro(() =>
							{
								villain.Begin();
							});
					}
					else if (villain.romeoLabView != null)
					{
						villain.romeoLabView.FightIntro(() =>
							{
								villain.Begin();
							});
					}
				});
		}
			
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			UpdateFSM(deltaTime);
			UpdateTutorialState();

			// The meter follows the villain: 680 times its Y scale above it (a scale of 0.5 puts
			// it 340 up), drawn at twice its X scale.
			if (villain != null && villain.Visible)
			{
				villainLifeMeter.SetPosition(villain.X, villain.Y - villain.Scale.Y * 680f);
				villainLifeMeter.SetScale(villain.Scale.X * 2f);
			}
		}

		public void UpdateFSM(float deltaTime)
		{
			// Same rule as chase mode: a pending state is applied once, and re-requesting the
			// current state does nothing.
			if (nextState != null && nextState != state)
			{
				state = nextState;

				switch (state)
				{
				case STATE_INTRO:
					villain.SetState(STATE_INTRO);
					villainLifeMeter.Visible = false;
					break;

				case STATE_CHASE:
					// Entering chase resets power, so it has to be filled again; both health
					// meters hide and the orbs appear.
					player.ResetPower();
					villain.SetState(STATE_DUEL);
					SetChaseCamera();
					hud.LifeMeter.Visible = false;
					villainLifeMeter.Visible = false;
					ShowOrbs();
					break;

				case STATE_DUEL:
					// Entering a duel restores player health and loads MaxPower missiles.
					player.ResetHealth();
					player.missiles = player.MaxPower;
					SetAttackCamera();
					hud.LifeMeter.Visible = true;
					villainLifeMeter.Visible = true;
					HideOrbs();
					break;

				case STATE_END:
					DisablePads();
					HideOrbs();
					gameover = true;

					switch (Game.Instance.Common.selectedCharacter)
					{
					case "owlette":
						Audio.PlayVO(new string[] { "vo_owlette_yeah_00", "vo_owlette_yess_00"});
						break;

					case "gekko":
						Audio.PlayVO("vo_gekko_yeah_00");
						break;
					}

					if (player.dustEmitter != null)
					{
						player.dustEmitter.Emit = false;
						player.dustEmitter.Destroy();
						player.dustEmitter = null;
					}
					hud.PowerBar.Visible = false;
					player.StopBoost();
					hud.ShowBoostEffect(false);
					world.Camera.Boost = 0f;
					villainLifeMeter.Visible = false;

					SetChaseCamera();

					// After the player slows to a stop, End runs 2 seconds later.
					PlayerSlowToStop(() =>
						{
							Utils.Delay(2f, () =>
								{
									End();
								});
						});

					OnEnd();

					robotFinish.Enter();

					villain.SetState(STATE_END);
					{
						PlayEndSting();

						if (villain.view != null)
						{
							villain.view.canAttack = false;
						}
						else if (villain.romeoLabView != null)
						{
							villain.romeoLabView.canAttack = false;
						}
					}
					break;

				case STATE_LOSE:
					// On a loss the player slows and End runs 3 seconds after the stop. The
					// villain is put in its win state and robotFinish enters with false.
					gameover = true;
					player.StopBoost();
					hud.ShowBoostEffect(false);
					world.Camera.Boost = 0f;
					SetChaseCamera();
					hud.PowerBar.Visible = false;
					hud.LifeMeter.Visible = false;
					villainLifeMeter.Visible = false;

					PlayerSlowToStop(() =>
						{
							Utils.Delay(3f, () =>
								{
									End();
								});
						});
					OnEnd();
					villain.SetState("win");

					robotFinish.Enter(false);
					break;
				}
			}

			switch (state)
			{
			case STATE_INTRO:
				
				// Begin runs only once the villain passes introDistance, so base Begin and the
				// tutorial wait for the intro.
				if (villain.WorldZ > introDistance)
				{
					Begin();
					SetState(STATE_CHASE);
				}
				break;

			case STATE_CHASE:
				
				// Full power starts a duel; an empty missile count ends it in the next case.
				if (player.IsPowerFull)
				{
					SetState(STATE_DUEL);
				}
				break;

			case STATE_DUEL:
				
				if (player.missiles <= 0)
				{
					SetState(STATE_CHASE);
				}
				break;
			}
		}

		public void SetState(string state)
		{
			nextState = state;
		}

		public void SetAttackCamera()
		{
			// Each running tween on the same property is cancelled first, so two tweens never
			// drive one value. The attack camera goes to Y 300, zoom 110 and offset 540; the chase
			// camera returns to Y 0, MinZoom and 380 with a shorter duration.
			if (cameraHeightTween != null) { cameraHeightTween.Cancel(); }
			cameraHeightTween = Tweener.TweenTo (world.Camera, (RaceCamera a) => a.Y, 300f, 840f).Easing(EasingFunctions.QuadraticInOut);
			if (cameraZoomTween != null) { cameraZoomTween.Cancel(); }
			cameraZoomTween = Tweener.TweenTo (world.Camera, (RaceCamera a) => a.Zoom, 110f, 840f).Easing(EasingFunctions.QuadraticInOut);
			if (cameraOffsetTween != null) { cameraOffsetTween.Cancel(); }
			cameraOffsetTween = Tweener.TweenTo (this, (FightModeScene a) => a.cameraOffset, 540f, 840f).Easing(EasingFunctions.QuadraticInOut);
		}

		public void SetChaseCamera()
		{
			if (cameraHeightTween != null) { cameraHeightTween.Cancel(); }
			cameraHeightTween = Tweener.TweenTo (world.Camera, (RaceCamera a) => a.Y, 0f, 720f).Easing(EasingFunctions.QuadraticInOut);
			if (cameraZoomTween != null) { cameraZoomTween.Cancel(); }
			cameraZoomTween = Tweener.TweenTo (world.Camera, (RaceCamera a) => a.Zoom, world.Camera.MinZoom, 720f).Easing(EasingFunctions.QuadraticInOut);
			if (cameraOffsetTween != null) { cameraOffsetTween.Cancel(); }
			cameraOffsetTween = Tweener.TweenTo (this, (FightModeScene a) => a.cameraOffset, 380f, 720f).Easing(EasingFunctions.QuadraticInOut);
		}

		public override bool ActivatePower()
		{
			// Returns false unless power is full and a duel is on. Otherwise it returns true, even
			// when no missile is left.
			if (player.IsPowerFull == false) { return false; }
			if (state != STATE_DUEL) { return false; }

			if (player.missiles > 0)
			{
				player.ShootMissile(villain);
				// Each shot removes one bar charge. When no missiles remain, power is cleared and
				// the next duel check returns to chase.
				hud.PowerBar.Charge--;
				hud.PowerBar.Pulse();

				if (player.missiles <= 0)
				{
					powerActive = false;
					player.ResetPower();
				}

				// The low-health line needs villain health under 3, no earlier play, a 50% roll
				// and player power at 0. Villains not listed fall through to the default pair.
				if (Game.Instance.Common.save.playVo && villain.health < 3 && playedLowHealthVO == false && Mathf.Random() < 0.5f)
				{
					if (player.Power == 0 && playedLowHealthVO == false)
					{
						playedLowHealthVO = true;

						switch (Game.Instance.Common.level.Villain)
						{
						case "lunagirl":
							Audio.PlayVO("vo_rg_game_043_narrator_02b");
							break;

						case "romeo_robot":
						case "romeo_pod":
						case "romeo_lab":
						default:
							Audio.PlayVO(new string[] { "vo_rg_game_045_narrator_01a", "vo_rg_game_044_narrator_02c"});
							break;
						}
					}
				}
			}

			return true;
		}

		public void OnVillainLifeLost()
		{
			// The meter shows the remaining health; the villain panics only while it still has at
			// least one.
			villainLifeMeter.SetLives(villain.health);

			if (villain.health >= 1)
			{
				if (villain.view != null)
				{
					villain.view.Panic();
				}
				else if (villain.romeoLabView != null)
				{
					villain.romeoLabView.Panic();
				}
			}
		}

		public void OnVillainDead()
		{
			robotFinish.Enter();
			SetState(STATE_END);

			// Plays a closing voice line per villain; other villain names play none.
			if (Game.Instance.Common.save.playVo)
			{
				switch (Game.Instance.Common.level.Villain)
				{
				case "lunagirl":
					Audio.PlayVO("vo_rg_end_086_narrator_01c");
					break;

				case "romeo_robot":
					Audio.PlayVO("vo_rg_end_087_narrator_01a");
					break;

				case "romeo_pod":
				case "romeo_lab":
					Audio.PlayVO("vo_rg_end_088_narrator_01b");
					break;
				}
			}
		}

		public void OnPlayerDead()
		{
			// Player death counts only during a duel; in any other state it changes nothing.
			if (state == STATE_DUEL)
			{
				SetState(STATE_LOSE);
			}
		}

		public override void ShowIntroMessage(string message = "")
		{
			// Builds the intro text the same way as chase mode, then adds a per-villain voice
			// line.
			string result = Game.Instance.GetTranslation("modes.fight");
			string villain = Game.Instance.GetTranslation("villain." + Game.Instance.Common.level.Villain);
			result = result.Replace("@name", villain);

			base.ShowIntroMessage(result);

			if (Game.Instance.Common.save.playVo)
			{
				switch (Game.Instance.Common.level.Villain)
				{
				case "lunagirl":
					Audio.PlayVO("vo_rg_game_015_narrator_02c");
					break;
				
				case "romeo_robot":
					Audio.PlayVO("vo_rg_game_017_narrator_01a");
					break;

				case "romeo_pod":
				case "romeo_lab":
					Audio.PlayVO("vo_rg_game_016_narrator_01a");
					break;
				}
			}
		}

		public override void UpdateTutorialState()
		{
			switch (tutorialState)
			{
			// The tutorial waits for full power, then moves to the shoot step.
			case TUTORIAL_BEGIN:
				if (player.IsPowerFull)
				{
					SetTutorialState(TUTORIAL_SHOOT);
				}
				break;

			case TUTORIAL_SHOOT:
				break;
			}
		}

		public override void OnTutorialStateStart()
		{
			switch (tutorialState)
			{
			case TUTORIAL_SHOOT:
				// The shoot step plays its voice line, shows the reminder and runs BulletTime with
				// 0.1 and 3, destroying the hud finger in the completion callback.
				Audio.PlayVO("vo_rg_game_035_narrator_01a");
				Remind();

				BulletTime(0.1f, 3f, () =>
					{
						hud.finger.Destroy();
					});
				break;
			}
		}

		public override void Pause()
		{
			base.Pause();

			if (villain.romeoLabView != null)
			{
				if (villain.romeoLabView.engineSFX != null)
				{
					villain.romeoLabView.engineSFX.Stop();
				}
			}
		}

		public override void Resume()
		{
			base.Resume();

			if (villain.romeoLabView != null)
			{
				if (villain.romeoLabView.engineSFX != null)
				{
					// A paused engine sound is resumed; in any other state a new loop is started
					// and replaces the stored instance.
					if (villain.romeoLabView.engineSFX.State == Microsoft.Xna.Framework.Audio.SoundState.Paused)
					{
						villain.romeoLabView.engineSFX.Resume();
					}
					else
					{
						villain.romeoLabView.engineSFX = Audio.PlaySound("sfx_romeo_lab_drive_loop_01", true);
					}
				}
			}
		}
	}
}
