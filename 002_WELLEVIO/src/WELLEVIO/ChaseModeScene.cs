/*
 * Runs a chase level as a small state machine keyed on strings. SetState only records a request;
 * UpdateFSM applies it on the next update, mirrors it onto the villain, then polls the
 * player-to-villain Z gap to request the following state. The loop runs intro, flee, chase,
 * close-in. Each close-in fires an EMP blast whose hit sends the villain back to flee and, after a
 * delay, drops crystals. After the third close-in the finish line is placed ahead of the villain,
 * and OnFinish then leads to the end state, which slows the player and ends the scene.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class ChaseModeScene : GameScene
	{
		public const string STATE_NONE = "none";
		public const string STATE_CHASE = "chase";
		public const string STATE_FLEE = "flee";
		public const string STATE_END = "end";
		public const string STATE_INTRO = "intro";
		public const string STATE_SEPERATE = "seperate";
		public const string STATE_CLOSEIN = "closein";

		/// <summary>
		/// Z distances in world units: FleeRange is how far ahead the villain may get during flee
		/// before the chase resumes, and IntroDistance is how far the villain must run before play
		/// begins.
		/// </summary>
		public const float ChaseRange = 400f;
		public const float FleeRange = 3200f;
		public const float IntroDistance = 1000f;

		public Villain villain;

		/// <summary>
		/// chaseCount counts close-ins so far; once it reaches chaseMax the chase is complete.
		/// </summary>
		private int chaseMax = 3;
		private int chaseCount = 0;

		private string state;
		private string nextState;

		/// <summary>
		/// Set once the final close-in has happened; it stops the chase and flee distance checks
		/// from requesting further states.
		/// </summary>
		private bool complete;

		private int villainLife = 9;

		public ChaseModeScene() : base()
		{
			
		}

		public override void Init()
		{
			base.Init();

			state = STATE_NONE;

			// The player starts behind the villain, who is added at the origin; camera X follows
			// at 0.86 of player X, so -240 gives -206.4.
			player.WorldPosition.X = -240f;
			world.Camera.Position.X = player.WorldPosition.X * 0.86f;

			villain = new Villain(player, Game.Instance.Common.level.Villain);
			villain.player = player;
			world.AddEntity(villain, new Vector3(0f, 0f, 0f), true);

			hud.LifeMeter.Visible = false;

			SetState(STATE_INTRO);

			// The end flags stay hidden and the tile under the first flag is swapped for a plain
			// track tile, because the real finish line is only placed once the chase is complete.
			endFlags[0].Visible = false;
			endFlags[1].Visible = false;
			world.Track.GetSegment(endFlags[0].WorldPosition.Z).View.TextureRegion = Game.Instance.Assets.GetTextureRegion("track_tile_00");

			CreateStartRocks(STATE_CHASE);
		}

		public override void Begin()
		{
			base.Begin();

			if (Game.Instance.Common.save.playVo)
			{
				switch (Game.Instance.Common.level.Villain)
				{
				case "lunagirl":
					Audio.PlayVO("vo_rg_game_050_narrator_01b");
					break;
				
				case "romeo_robot":
					Audio.PlayVO("vo_rg_game_052_narrator_01b");
					break;

				case "romeo_pod":
					Audio.PlayVO("vo_rg_game_051_narrator_01b");
					break;

				case "romeo_lab":
					Audio.PlayVO("vo_rg_game_049_narrator_01b");
					break;
				}
			}
		}

		public override void Show()
		{
			base.Show();

			Audio.PlayMusic("music_follow_stealth_one_loop_00");
		}

		public override void Appear()
		{
			// When the intro camera move ends, the villain starts and plays its chase intro on
			// whichever view it has, standard or lab.
			AnimateIntroCamera(() =>
				{
					villain.Begin();
					if (villain.view != null)
					{
						villain.view.ChaseIntro();
					}
					else if (villain.romeoLabView != null)
					{
						villain.romeoLabView.ChaseIntro();
					}

					player.Exclaim(true);
				});
		}

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			UpdateFSM(deltaTime);
		}

		public void UpdateFSM(float deltaTime)
		{
			// A pending request is applied at most once, and asking for the state already current
			// does nothing, so repeated SetState calls with the same value are harmless. Entry
			// actions run in the same frame as the switch, before the polling switch below.
			if (nextState != null && nextState != state)
			{
				state = nextState;
				switch (state)
				{
				case STATE_INTRO:
					villain.SetState(STATE_INTRO);
					break;

				case STATE_CHASE:
					villain.SetState(STATE_CHASE);
					break;

				case STATE_FLEE:
					villain.SetState(STATE_FLEE);
					break;

				case STATE_CLOSEIN:
					villain.SetState(STATE_CLOSEIN);

					if (villain.view != null)
					{
						villain.view.Exclaim(true);
					}
					else if (villain.romeoLabView != null)
					{
						villain.romeoLabView.Exclaim(true);
					}

					// Timeline after a close-in: at 1s the crystal count is fixed from chaseCount
					// (0, 1, 2 give 1, 3, 6), chaseCount is incremented and the blast fires; 2.4s
					// later crystals spawn and completion is checked. Because the increment runs
					// first, the third close-in sees chaseCount 3 and completes.
					Utils.Delay(1f, () =>
						{
							int crystalCount = 0;
							switch (chaseCount)
							{
							case 0:
								crystalCount = 1;
								break;

							case 1:
								crystalCount = 3;
								break;

							case 2:
								crystalCount = 6;
								break;
							}

							Utils.Delay(2.4f, () =>
								{
									// Each iteration declares its own crystal, so every delayed
									// spawn adds a different one. Spawns are 0.1s apart and use
									// the villain's position at spawn time, 200 units up.
									for (int i = 0; i < crystalCount; i++)
									{
										CrystalPickup crystal = new CrystalPickup();
										crystal.Respawn = false;
										crystal.MaxAcceleration = 200f;
										crystal.MaxSpeed = 4000f;
										crystal.velocity = new Vector3(Mathf.RandomInt(-1, 1) * 60, 1000f, 1000f);

										Utils.Delay(i * 0.1f, () =>
											{
												Vector3 position = villain.WorldPosition;
												position.Y += 200f;
												world.AddEntity(crystal, position);
											});
									}

									if (chaseCount >= chaseMax)
									{
										villain.SetState(STATE_FLEE);
										Utils.Delay(2f, () =>
											{
												villain.SetState(STATE_END);
											});

										// The finish line and both end flags move 1600 units past
										// the villain; the flags are hidden and shown again 0.1s
										// later, after the move.
										complete = true;
										player.FinishLine = villain.WorldPosition.Z + 1600f;
										EndFlagsTo(villain.WorldPosition.Z + 1600f);
										endFlags[0].Visible = false;
										endFlags[1].Visible = false;

										Utils.Delay(0.1f, () =>
											{
												endFlags[0].Visible = true;
												endFlags[1].Visible = true;
											});
									}
								});

							chaseCount++;
							EmpBlast();
						});
					break;

				case STATE_SEPERATE:
					break;

				case STATE_END:
					// Wrap-up: pads and orbs are disabled, boost and power stop, the camera pulls
					// back, and End runs 3 seconds after the player has slowed to a stop.
					DisablePads();
					HideOrbs();
					gameover = true;

					switch (Game.Instance.Common.selectedCharacter)
					{
					case "owlette":
						Audio.PlayVO(Utils.SelectRandom<string>("vo_owlette_yeah_00", "vo_owlette_yess_00"));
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
					DeactivatePower();

					Tweener.TweenTo(this, (ChaseModeScene a) => a.cameraOffset, 600f, 2000f).Easing(EasingFunctions.QuadraticOut);
					Tweener.TweenTo(this, (ChaseModeScene a) => a.cameraMinHeight, 520f, 2000f).Easing(EasingFunctions.QuadraticOut);

					PlayerSlowToStop(() =>
						{
							Utils.Delay(3f, () =>
								{
									End();
								});
						});

					OnEnd();
					PlayEndSting();

					robotFinish.Enter();

					// The villain has either a standard view or a lab view. The lab view also owns
					// a looping engine sound, which is stopped here.
					if (villain.view != null)
					{
						villain.view.canAttack = false;
					}
					else if (villain.romeoLabView != null)
					{
						villain.romeoLabView.canAttack = false;

						if (villain.romeoLabView.engineSFX != null)
						{
							villain.romeoLabView.engineSFX.Stop();
						}
					}
					break;
				}
			}

			switch (state)
			{
			case STATE_INTRO:
				
				// Begin runs here rather than at scene start, so base Begin and the intro voice
				// line wait until the villain is IntroDistance ahead.
				if (villain.WorldPosition.Z > IntroDistance)
				{
					Begin();
					SetState(STATE_FLEE);

					if (villain.view != null)
					{
						villain.view.Taunt();
					}
					else if (villain.romeoLabView != null)
					{
						villain.romeoLabView.Taunt();
					}
				}
				break;

			case STATE_CHASE:
				float dist = Math.Abs(player.WorldPosition.Z - villain.WorldPosition.Z);
				// Close-in triggers 100 units inside the villain's CloseInDistance, for example at
				// 900 if that distance is 1000.
				if (!complete && dist < villain.CloseInDistance - 100f)
				{
					SetState(STATE_CLOSEIN);
				}
				break;

			case STATE_FLEE:
				// During flee the villain pulls away; once the gap passes 3200 the chase resumes.
				float dist2 = Math.Abs(player.WorldPosition.Z - villain.WorldPosition.Z);
				if (!complete && dist2 > FleeRange)
				{
					SetState(STATE_CHASE);
				}
				break;

			case STATE_SEPERATE:
				if (Math.Abs(player.WorldPosition.Z - villain.WorldPosition.Z) > 800f)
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

		/// <summary>
		/// Shoots a blast at the villain that may fly the whole track length while its X is tweened
		/// to 0. On its first hit it marks itself for removal and stops colliding, so it hits only
		/// once; it then sends the villain to flee and deals damage.
		/// </summary>
		public void EmpBlast()
		{
			EmpBlast missile = player.ShootEmpBlast(villain);
			missile.flyDistance = world.Track.WorldLength;
			Tweener.TweenTo (missile, (EmpBlast a) => a.WorldX, 0f, 600f);

			missile.collideAction = () =>
			{
				missile.DestroyNextFrame = true;
				missile.Collides = false;

				SetState(STATE_FLEE);

				if (villain.view != null)
				{
					villain.view.Jump();
				}
				else if (villain.romeoLabView != null)
				{
					villain.romeoLabView.Jump();
				}

				villain.TakeDamage(4f);

				villainLife -= 3;
			};
		}

		public override void OnFinish()
		{
			if (complete)
			{
				SetState(STATE_END);
			}
		}

		public override void End()
		{
			base.End();
		}

		public override void Pause()
		{
			base.Pause();

			// The lab villain's engine loop is stopped while paused.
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

			// If the engine sound is not playing it is resumed; otherwise a new loop is started
			// and replaces the stored instance.
			if (villain.romeoLabView != null)
			{
				if (villain.romeoLabView.engineSFX != null)
				{
					if (villain.romeoLabView.engineSFX.State != Microsoft.Xna.Framework.Audio.SoundState.Playing)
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

		public override void ShowIntroMessage(string message = "")
		{
			// The intro text is the translated chase-mode string with @name replaced by the
			// translated villain name.
			string result = Game.Instance.GetTranslation("modes.chase");
			string villain = Game.Instance.GetTranslation("villain." + Game.Instance.Common.level.Villain);
			result = result.Replace("@name", villain);

			base.ShowIntroMessage(result);
		}
	}
}
