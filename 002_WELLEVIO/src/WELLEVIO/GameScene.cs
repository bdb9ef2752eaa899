/*
 * Runs one race. Init builds the track world, the player, the HUD, the countdown and the camera
 * shake. Update then drives the world, camera, skybox, ramps and input each frame while isPaused
 * is false. Control moves from Init to Appear, which tweens the intro camera and starts the
 * countdown, and then to Begin, which gives back the acceleration Init took from the player and
 * releases the start-flag tweens. Player and HUD signals wired in Init route into the pickup, hit,
 * lap, finish, owl-vision and boost handlers. Score comes from pickups, loses 340 per hit and gets
 * a time bonus in End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Newtonsoft.Json;
using MonoGame.Extended.BitmapFonts;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class GameScene : BaseScene
	{
		/// <summary>
		/// While true, Update skips the world, camera, skybox, ramp, score-time and input steps.
		/// The HUD, camera shake and countdown still tick.
		/// </summary>
		public bool isPaused;
		protected RaceWorld world;
		protected Player player;
		protected Hud hud;
		protected Skybox skybox;
		protected RaceTimeout raceIntro;
		/// <summary>
		/// CollectPickup, Remind and Resume check this flag. When it is set, pickups are ignored,
		/// reminders are skipped and Resume unpauses without replaying the countdown.
		/// </summary>
		protected bool gameover = false;
		protected RobotFinish robotFinish;
		protected int score = 0;
		/// <summary>
		/// Accumulated by HitPlayer at 340 per hit and subtracted from score in End.
		/// </summary>
		protected float scorePenalty = 0;
		/// <summary>
		/// Sums scaled seconds while unpaused. End turns it into a time bonus that shrinks the
		/// longer the race takes.
		/// </summary>
		protected float scoreTime = 0;
		protected int crystals = 0;
		protected int amulets = 0;
		protected DelayedAction messageDelay;

		protected Container game;
		protected Container particleLayer;

		protected Shake cameraShake;
		/// <summary>
		/// Copied from the player's velocity in each UpdateCamera call. Only Z is read here, to
		/// drive the skybox scroll.
		/// </summary>
		protected Vector3 cameraVelocity;

		/// <summary>
		/// Holds the player's acceleration from Init while the player is held at zero during the
		/// intro. Begin restores it.
		/// </summary>
		protected float playerMaxAcceleration;

		/// <summary>
		/// The Z distance the camera sits behind the player while tracking. SetIntroCamera uses the
		/// same value to place the intro camera.
		/// </summary>
		public float cameraOffset = 380;
		/// <summary>
		/// Floor for the camera height. SetIntroCamera raises it to 440 and AnimateIntroCamera
		/// tweens it back to 340.
		/// </summary>
		public float cameraMinHeight = 340;

		/// <summary>
		/// False during the intro, so camera X and Z stay put while the player is tweened into
		/// place.
		/// </summary>
		protected bool cameraTracking = true;
		/// <summary>
		/// Keeps at most one 5-second power reminder check pending at a time.
		/// </summary>
		protected bool checkingPowerFull = false;
		protected bool powerActive = false;

		protected bool raceStarted = false;
		protected bool introComplete = false;

		protected readonly string selectedCharacter = "catboy";
		protected string powerType = "amulet";

		protected RaceEntity startRockBaseL;
		protected RaceEntity startRockBaseR;

		/// <summary>
		/// Scales deltaTime for the shake, world, camera, ramps and score time. The HUD, countdown
		/// and robot finish use unscaled time. BulletTime tweens this value.
		/// </summary>
		public float timeScale = 1;

		protected RampSegment[] ramps;

		protected Tween startFlagTweenL;
		protected Tween startFlagTweenR;
		protected Tween fingerTweenA;
		protected Tween fingerTweenB;

		protected Tween messageTweenA;
		protected Tween messageTweenB;

		/// <summary>
		/// Index 0 is the left flag and 1 the right, both filled by CreateEndFlags. ClearFinishLine
		/// and EndFlagsTo index both, so CreateEndFlags must run first.
		/// </summary>
		protected RaceEntity[] endFlags = new RaceEntity[2];
		protected List<BoostPad> boostPads = new List<BoostPad>();
		protected List<ObstacleLauncher> launchers = new List<ObstacleLauncher>();
		protected List<PowerPickup> orbs = new List<PowerPickup>();
		protected List<HiddenCrystalPickup> hiddenCrystals = new List<HiddenCrystalPickup>();

		/// <summary>
		/// Seconds given both to the power bar's uncharge and to the player's boost, so the bar
		/// empties as the amulet boost runs out.
		/// </summary>
		protected float amuletDuration = 3;
		protected float maxSpeed = 1220;
		protected float steering = 370;
		protected float boostStrength = 1.24f;

		protected MultilineSpriteText messageLabel;

		protected Nearest nearest;

		protected bool playAnnoyingVO = true;

		/// <summary>
		/// Shared with the HUD, its controller and every boost pad. Init subscribes the steer,
		/// power and start-boost handlers to it.
		/// </summary>
		protected GameSignals gameSignals = new GameSignals {
			playerSteered = new Signal(),
			powerActivated = new Signal(),
			startBoost = new Signal(),
			lap = new Signal(),
			finish = new Signal()
		};

		/// <summary>
		/// Changed through SetTutorialState, which runs the end hook for the old state and the
		/// start hook for the new one around the assignment.
		/// </summary>
		protected string tutorialState = "none";

		public GameScene()
		{
			// Replaces the readonly default with the character chosen in the shared game state.
			selectedCharacter = Game.Instance.Common.selectedCharacter;
		}

		public override void Init()
		{
			// Order in Init matters. The track must be loaded before walls, Populate and GetRamps.
			// The player must exist before the camera setup reads it. The end flags must exist
			// before ClearFinishLine.
			base.Init();

			// This container holds the skybox and world and is the target handed to cameraShake.
			// The particle layer, HUD, countdown and robot finish are added to the scene itself,
			// outside it.
			game = new Container();
			AddChild(game);

			var assets = Game.Instance.Assets;

			skybox = new Skybox();
			game.AddChild(skybox);

			var trackTextures = new[]
			{
				assets.GetTextureRegion("track_tile_00"),
				assets.GetTextureRegion("track_tile_01"),
				assets.GetTextureRegion("track_tile_02"),
			};
			var trackSideTextures = new[]
			{
				assets.GetTextureRegion("trackside_tile"),
			};

			var @common = Game.Instance.Common;
			// The pool receives the level's default and draw sections, and the Track built from it
			// is handed to the world.
			var pool = new Pool
			{
				DefaultSections = @common.level.DefaultSections,
				DrawSections = @common.level.Sections,
			};
			world = new RaceWorld(
				Game.Instance.VirtualScreenDimensions.Width,
				Game.Instance.VirtualScreenDimensions.Height,
				new Track(pool)
				);

			// The track geometry is loaded before walls and Populate, which place things along it.
			world.Track.LoadTrack(@common.track, trackTextures, trackSideTextures);

			// A first wall value of -1 means the level has no walls. Otherwise all three values go
			// to GenerateWalls. The null-conditional call skips walls if the track is not a Track.
			if (@common.level.Wall[0] != -1)
			{
				var track = world.Track as Track;
				track?.GenerateWalls(@common.level.Wall[0], @common.level.Wall[1], @common.level.Wall[2]);
			}

			world.Track.Populate();
			game.AddChild(world);

			particleLayer = new Container();
			AddChild(particleLayer);

			player = new Player(selectedCharacter);
			player.Signals.collect.Add((sender, e) =>
			{
				// The cast throws if the collect signal ever dispatches another args type.
				var args = (GameEventArgs) e;
				CollectPickup(args.Entity, args.Pickup);
			});
			player.EntitySignals.lap.Add((sender, e) =>
			{
				OnLap();
			});
			player.EntitySignals.finish.Add((sender, e) =>
			{
				OnFinish();
			});
			player.Signals.owlVision.Add((sender, e) =>
			{
				var args = (PlayerEventArgs) e;
				OnOwlVision(args.OwlVision);
			});
			player.Signals.hit.Add((sender, e) => { HitPlayer(); });

			// The player starts at the origin. AnimateIntroCamera later tweens its WorldZ to 400.
			world.AddEntity(player, new Vector3(0, 0, 0), true);

			gameSignals.playerSteered.Add((sender, e) =>
			{
				var args = (GameEventArgs) e;
				player.OnSteer(args.Dir);
			});
			gameSignals.powerActivated.Add((sender, e) =>
			{
				ActivatePower();
			});
			gameSignals.startBoost.Add((sender, e) =>
			{
				StartPlayerBoost(false);
			});

			hud = new Hud(
				Game.Instance.Common.selectedCharacter,
				Game.Instance.Common.level.Mode != "fight" ? "amulet" : "missile"
				);

			hud.Signals = gameSignals;
			hud.SceneSignals = Signals;
			hud.Controller.Signals = gameSignals;
			AddChild(hud);

			raceIntro = new RaceTimeout();
			raceIntro.SetPosition(Game.Instance.VirtualScreenDimensions.Width*0.5f, 380);
			AddChild(raceIntro);

			// Stored before zeroing so that Begin can restore it.
			playerMaxAcceleration = player.MaxAcceleration;

			// Pause player
			player.MaxAcceleration = 0;

			// The shake is sized to the virtual screen and limited to 20 units of offset per axis.
			cameraShake = new Shake(
				Game.Instance.VirtualScreenDimensions.Width,
				Game.Instance.VirtualScreenDimensions.Height
				);

			cameraShake.MaxOffsetX = 20;
			cameraShake.MaxOffsetY = 20;
			cameraShake.TraumaFade = 1.8f;
			cameraShake.SetTarget(game);
			player.shake = cameraShake;

			// Ramps are gathered once here and animated each frame by UpdateRamps.
			ramps = GetRamps();

			// SetIntroCamera calls UpdateCamera, which reads the player, so the player must
			// already be in the world.
			SetIntroCamera();
			InitEntities();
			CreateStartFlags();
			CreateEndFlags();

			// Runs only after CreateEndFlags has filled endFlags, which it indexes.
			ClearFinishLine();

			// The segment at three segment lengths into the track gets the start tile, as the
			// finish segment does in ClearFinishLine.
			var findStartSegment = world.Track.GetSegment(world.Track.SegmentLength*3);
			findStartSegment.View.TextureRegion = Game.Instance.Assets.GetTextureRegion("track_tile_start");

			robotFinish = new RobotFinish();
			AddChild(robotFinish);

			// Scans all entities once and keeps, for each of orb, crystal, pad and obstacle, the
			// one with the lowest WorldZ. A kind with no entities leaves its field in nearest
			// unassigned.
			var nearestOrb = float.MaxValue;
			var nearestCrystal = float.MaxValue;
			var nearestPad = float.MaxValue;
			var nearestObstacle = float.MaxValue;
			nearest = new Nearest();

			for (var i = 0; i < world.Entities.Count; i++)
			{
				var e = world.Entities[i];
				if (e is PowerPickup && e.WorldZ < nearestOrb)
				{
					nearestOrb = e.WorldZ;
					nearest.orb = (PowerPickup) e;
				}

				if (e is CrystalPickup && e.WorldZ < nearestCrystal)
				{
					nearestCrystal = e.WorldZ;
					nearest.crystal = (CrystalPickup) e;
				}

				if (e is BoostPad && e.WorldZ < nearestPad)
				{
					nearestPad = e.WorldZ;
					nearest.pad = (BoostPad) e;
				}

				if (e is Obstacle && e.WorldZ < nearestObstacle)
				{
					nearestObstacle = e.WorldZ;
					nearest.obstacle = (Obstacle) e;
				}
			}
		}

		public override void Destroy()
		{
			// The world is torn down and nulled before the player's engine and off-road sounds are
			// stopped. The countdown audio is stopped last.
			world.Destroy();
			world = null;

			if (player.engineSFX != null)
			{
				player.engineSFX.Stop();
			}

			if (player.offRoadSFX != null)
			{
				player.offRoadSFX.Stop();
			}

			raceIntro.StopAudio();

			base.Destroy();
		}

		public virtual void Begin()
		{
			// Gives the player back its stored acceleration, creates the dust and off-track
			// emitters on the particle layer, and resumes the start-flag tweens that
			// CreateStartFlags left paused.
			raceStarted = true;
			player.MaxAcceleration = playerMaxAcceleration;
			player.InitDustEmitter(particleLayer);
			player.InitOffTrackEmitter(particleLayer);

			if (startFlagTweenL != null)
			{
				startFlagTweenL.Resume();
			}

			if (startFlagTweenR != null)
			{
				startFlagTweenR.Resume();
			}
		}

		public override void Appear()
		{
			base.Appear();

			// The intro camera animation runs first. When it ends, the countdown starts, and when
			// the countdown finishes, Begin releases the player.
			AnimateIntroCamera(() =>
			{
				raceIntro.Start(() =>
				{
					Begin();
				});
			});
		}

		public override void Show()
		{
			hud.Show();

			// Don't land button input immediately as player spam hitting begin
			blockKeyInput = true;
			// After 0.5 seconds the block on input is lifted.
			Utils.Delay(0.5f, () =>
			{
				blockKeyInput = false;
			});
		}

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			// Only the world-side updates use dt. The HUD and countdown receive the raw deltaTime,
			// so they keep normal speed in bullet time.
			var dt = deltaTime*timeScale;
			cameraShake.Update(dt);
			hud.Update(deltaTime);
			raceIntro.Update(deltaTime);

			if (!isPaused)
			{
				robotFinish.Update(deltaTime);
				world.Update(dt);
				UpdateCamera(dt);

				// The skybox scroll is the curve of the segment under the camera times the
				// camera's Z speed, negated. For example, a curve of 2 at speed 1000 gives
				// skybox.Update(-2000, dt).
				var cameraSegment = world.Track.GetSegment(world.Camera.Position.Z);
				var cameraRate = cameraSegment.Curve*cameraVelocity.Z;
				skybox.Update(-cameraRate, dt);

				// Ramp animation runs at 5% of scaled time. A 1/60-second frame advances it by
				// about 0.00083.
				UpdateRamps(dt*0.05f);

				scoreTime += dt;

				// Once power is full, a check runs 5 seconds later. If power is still full, unused
				// and the player is not boosting, Remind shows the finger prompt. The flag is
				// cleared either way so that a later full bar can schedule another check.
				if (!checkingPowerFull && player.IsPowerFull)
				{
					checkingPowerFull = true;
					Utils.Delay(5f, () =>
					{
						if (!powerActive && player.IsPowerFull && !player.IsBoosting)
						{
							Remind();
						}

						checkingPowerFull = false;
					});
				}

				if (!blockKeyInput)
				{
					UpdateInput();
				}
			}
		}

		public void UpdateInput()
		{
			// Pause
			currentGamePadState = GamePad.GetState(PlayerIndex.One);
			// Fires on the release frame: B was pressed last frame and is released now. Holding B
			// therefore triggers pause only once.
			if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed)
			{
				if (currentGamePadState.Buttons.B == ButtonState.Released)
				{
					// Trigger pause
					hud.OnPauseButtonClick(new object(), new EventArgs());
				}
			}
			lastFrameGamePadState = currentGamePadState;

			// Escape pauses through Game.Update's BackAction; a second pause on its release here
			// would pause again right after Escape resumed.
		}

		public virtual void UpdateCamera(float deltaTime)
		{
			var camera = world.Camera;
			cameraVelocity.X = player.velocity.X;
			cameraVelocity.Y = player.velocity.Y;
			cameraVelocity.Z = player.velocity.Z;

			if (cameraTracking)
			{
				// Camera X moves 40% of the way toward 86% of the player's X on each call. With
				// the camera at 0 and the player at 100, it moves to 34.4.
				camera.Position.X += (player.WorldPosition.X*0.86f - camera.Position.X)*0.4f;
			}

			// FOV eases 2.4% per call toward Zoom plus Boost, so boost zooms ramp in and out
			// smoothly.
			camera.FOV += (camera.Zoom + camera.Boost - camera.FOV)*0.024f;

			// lerp
			var damp = 0.6f;
			var upperLimit = 8000f;
			// The target height is twice the player's Y plus 300 plus camera Y, approached 60% per
			// call and clamped between cameraMinHeight and 8000. From 500 with player Y and camera
			// Y at 0, it goes to 380.
			camera.Height = Mathf.Clamp(camera.Height + (player.WorldPosition.Y*2 + 300 + camera.Position.Y - camera.Height)*damp, cameraMinHeight, upperLimit);

			if (cameraTracking)
			{
				camera.Position.Z = player.WorldPosition.Z - cameraOffset;
			}

			// Wraps Z into the range 0 to WorldLength. With a length of 10000, -200 becomes 9800.
			for (; camera.Position.Z >= world.Track.WorldLength;)
				camera.Position.Z -= world.Track.WorldLength;
			for (; camera.Position.Z < 0;)
				camera.Position.Z += world.Track.WorldLength;
		}

		public void UpdateRamps(float deltaTime)
		{
			// ramps stays null until Init calls GetRamps.
			if (ramps == null)
			{
				return;
			}

			for (var i = 0; i < ramps.Length; i++)
			{
				ramps[i].UpdateAnimation(deltaTime);
			}
		}

		public void SetIntroCamera()
		{
			cameraTracking = false;
			cameraMinHeight = 440;
			world.Camera.Zoom = 110;
			world.Camera.FOV = world.Camera.Zoom;

			// 0 in local space is 400 in world space.
			world.Camera.Position.Z = 400 - cameraOffset;

			// Runs one camera step so that height and FOV take the intro values before the first
			// frame. With cameraOffset 380, the camera Z is 20.
			UpdateCamera(0.1f);
		}

		public void AnimateIntroCamera(Action callback)
		{
			// An empty intro message still clears any earlier label, because ShowMessage destroys
			// the old one first.
			ShowIntroMessage("");
			// Only this 2000-unit height tween has the end callback, so tracking and the countdown
			// wait for the slowest of the three intro tweens.
			Tweener.TweenTo(this, a => a.cameraMinHeight, 340, 2000)
				.Easing(EasingFunctions.QuadraticInOut)
				.OnEnd(() =>
				{
					introComplete = true;
					cameraTracking = true;
					callback();
				});

			Tweener.TweenTo(world.Camera, a => a.Zoom, 100, 1000)
				.Easing(EasingFunctions.QuadraticInOut);

			// The player is moved to Z 400, matching 400 minus cameraOffset used for the camera,
			// so the camera sits exactly cameraOffset behind the player when tracking resumes.
			Tweener.TweenTo(player, a => a.WorldZ, 400, 1000, 420)
				.Easing(EasingFunctions.QuadraticInOut);
		}

		public virtual bool ActivatePower()
		{
			// Returns false only when power is not full. A full bar returns true even if no power
			// is used.
			if (!player.IsPowerFull)
			{
				return false;
			}

			if (player.PowerType == "amulet" && !hud.PowerBar.Charging)
			{
				player.ActivateAmulet();
				hud.ShowVignetteEffect(true);

				// A running boost is stopped first so that the amulet boost, with its power reset,
				// replaces it.
				if (player.IsBoosting)
				{
					player.StopBoost();
				}
				StartPlayerBoost(true);
			}

			return true;
		}

		public virtual void DeactivatePower()
		{
			if (world != null)
			{
				world.Camera.Boost = 0;
			}

			if (hud != null)
			{
				hud.ShowBoostEffect(false);
				hud.ShowVignetteEffect(false);
			}
		}

		public virtual void StartPlayerBoost(bool powerReset = true)
		{
			// When powerReset is true, this is an amulet boost. The bar uncharges over
			// amuletDuration and then resets the player's power. The boost runs for amuletDuration
			// at strength 1.24 and the camera boost is set to 20.
			if (powerReset)
			{
				hud.PowerBar.Uncharge(amuletDuration, () =>
				{
					player.ResetPower();
				});

				player.StartBoost(() =>
				{
					DeactivatePower();
				}, amuletDuration, boostStrength);
				world.Camera.Boost = 20;

				// Fancy particles
				hud.ShowBoostEffect(true);
			}

			// Player boost
			else if (!hud.PowerBar.Charging)
			{
				// Pad boost, taken from the startBoost signal with powerReset false. It runs only
				// while the bar is not charging: 2 seconds at 1.14 strength with a camera boost of
				// 10. Both kinds call DeactivatePower on end, which clears the camera boost and
				// screen effects.
				player.StartBoost(() =>
				{
					DeactivatePower();
				}, 2, 1.14f, powerReset);

				world.Camera.Boost = 10;
			}

			// This call and the sound below run even when the pad branch was skipped because the
			// bar was charging.
			hud.PowerBar.ActivatePower(!powerReset, () =>
			{
			});

			Audio.PlayOneShot("sfx_rover_powerboost_trigger_0" + Mathf.RandomInt(0, 1));

			if (Game.Instance.Common.save.playVo && playAnnoyingVO)
			{
				// The first roll succeeds 10% of the time. For this character a second 10% roll
				// then gives a 1% chance of the character line. Otherwise the narrator has a 10%
				// chance of the remaining 90%, which is 9% overall.
				if (Mathf.Random() < 0.1f)
				{
					if (selectedCharacter == "catboy")
					{
						if (Mathf.Random() < 0.1f)
						{
							Utils.Delay(0.4f, () =>
							{
								Audio.PlayVO("vo_catboy_supercatspeed_00", 1, false);
							});
						}
					}
				}
				else if (Mathf.Random() < 0.1f)
				{
					Audio.PlayVO(new[]
					{
						"vo_rg_game_077_narrator_01b",
						"vo_rg_game_078_narrator_01c",
						"vo_rg_game_079_narrator_01c",
					}, 1, false);
				}
			}
		}

		public virtual void Pause()
		{
			// Disables the pause button, releases the HUD controller and freezes the power bar's
			// charge delay. It then pauses the player, both player sounds and the countdown.
			isPaused = true;
			if (hud != null)
			{
				hud.pauseButton.Enabled = false;
				hud.Controller.OnUp();

				if (hud.PowerBar.ChargeDelay != null)
				{
					hud.PowerBar.ChargeDelay.Paused = true;
				}
			}

			player.OnPause();

			if (player.engineSFX != null)
			{
				player.engineSFX.Pause();
			}

			if (player.offRoadSFX != null)
			{
				player.offRoadSFX.Pause();
			}

			raceIntro.Paused = true;

			Tracking.Track("game_paused", "paused", true);
		}

		public virtual void Resume()
		{
			raceIntro.Paused = false;
			hud.pauseButton.Enabled = true;

			// After the intro, resuming replays the countdown and unpauses only when it ends.
			// Begin is called there if the race never started. Before the intro completes, or
			// after game over, everything unpauses immediately.
			if (!gameover && introComplete)
			{
				raceIntro.Start(() =>
				{
					if (!raceStarted)
					{
						raceStarted = true;
						Begin();
					}

					if (player.engineSFX != null)
					{
						player.engineSFX.Resume();
					}

					if (player.offRoadSFX != null)
					{
						player.offRoadSFX.Resume();
					}

					isPaused = false;
					player.OnResume();

					if (hud.PowerBar.ChargeDelay != null)
					{
						hud.PowerBar.ChargeDelay.Paused = false;
					}
				});
			}
			else
			{
				if (player.engineSFX != null)
				{
					player.engineSFX.Resume();
				}

				if (player.offRoadSFX != null)
				{
					player.offRoadSFX.Resume();
				}

				isPaused = false;
				player.OnResume();

				if (hud.PowerBar.ChargeDelay != null)
				{
					hud.PowerBar.ChargeDelay.Paused = false;
				}
			}

			Tracking.Track("game_paused", "paused", false);
		}

		public virtual void CollectPickup(RaceEntity entity, Pickup pickup)
		{
			if (gameover)
			{
				return;
			}

			// The pickup's own texture, scale and anchor are copied into a HUD sprite that flies
			// from the pickup's position.
			var pos = pickup.LocalMatrix.Translation;
			Sprite icon;
			var icon2 = new Sprite(pickup.View.TextureRegion);
			icon = icon2;
			icon2.SetPosition(pos);
			icon.SetScale(pickup.Scale);
			icon.SetAnchor(pickup.View.Anchor);

			// Orbs give 30 and crystals 120. Each crumb gives 20, and every third crumb also
			// counts as a crystal, so that crumb totals 140. Amulets give 200.
			var crystalScore = 120;
			var orbScore = 30;
			var crumbScore = 20;

			hud.AddChild(icon);

			if (pickup is PowerPickup)
			{
				// Charge is added only while the bar is not full, but the orb score is still
				// awarded.
				if (!hud.PowerBar.Charged)
				{
					player.AddPower();
					hud.PowerBar.Charge += 1;
				}

				score += orbScore;

				hud.PowerBar.Pulse();

				// The flight target is a random point near the power bar. The closures capture
				// pos, so the last tween reads this updated value.
				pos = hud.PowerBar.LocalMatrix.Translation;
				// Multiplied by π instead of 2π as in the other branches, so the scatter angle
				// spans only half the range.
				var angle = Mathf.Random()*Mathf.PI;
				var dist = Mathf.Random()*34;
				pos.X += (float) (Mathf.Cos(angle)*dist);
				pos.Y += (float) (Mathf.Sin(angle)*dist);

				// The icon flies 280 above the player and pops up by 0.2 scale. It then shrinks to
				// zero while flying to pos and is destroyed.
				Tweener.TweenTo(icon, a => a.Position, new Vector2(player.X, player.Y - 280), 360)
					.Easing(EasingFunctions.CubicInOut)
					.OnEnd(() =>
					{
						Tweener.TweenTo(icon, a => a.Scale, new Vector2(icon.Scale.X + 0.2f, icon.Scale.Y + 0.2f), 160)
							.OnEnd(() => {
								Tweener.TweenTo(icon, a => a.Scale, new Vector2(0), 120, 120)
									.Easing(EasingFunctions.CubicInOut);
								Tweener.TweenTo(icon, a => a.Position, new Vector2(pos.X, pos.Y), 320)
									.Easing(EasingFunctions.QuadraticInOut)
									.OnEnd(() =>
									{
										icon.Destroy();
										icon = null;
									});
							});
					});

				// Sfx
				Audio.PlayOneShot("sfx_powerball_pickup_00");
			}
			else if (pickup is CrystalPickup)
			{
				crystals++;
				hud.SetCrystalCount(crystals);

				score += crystalScore;

				// Crystal icons fly to a random point within 34 units of the HUD avatar, shifted
				// by -16 in X and -80 in Y.
				pos = hud.Avatar.WorldMatrix.Translation;
				var angle = Mathf.Random()*Mathf.PI*2;
				var dist = Mathf.Random()*34;
				pos.X += (float) (-16 + Mathf.Cos(angle)*dist);
				pos.Y += (float) (-80 + Mathf.Sin(angle)*dist);

				Tweener.TweenTo(icon, a => a.Position, new Vector2(player.X, player.Y - 280), 360)
					.Easing(EasingFunctions.CubicInOut)
					.OnEnd(() =>
					{
						Tweener.TweenTo(icon, a => a.Scale, new Vector2(icon.Scale.X + 0.2f, icon.Scale.Y + 0.2f), 160)
							.OnEnd(() => {
								Tweener.TweenTo(icon, a => a.Scale, new Vector2(0), 120, 120)
									.Easing(EasingFunctions.CubicInOut);
								Tweener.TweenTo(icon, a => a.Position, new Vector2(pos.X, pos.Y), 320)
									.Easing(EasingFunctions.QuadraticInOut)
									.OnEnd(() =>
									{
										icon.Destroy();
										icon = null;
									});
							});
					});

				// Sfx
				Audio.PlayOneShot("sfx_crystal_pickup_00");
			}
			else if (pickup is CrumbPickup)
			{
				player.Crumbs += 1;

				score += crumbScore;

				// Every third crumb: with counts 3, 6, 9, and so on, the icon switches to the
				// crystal texture and both the crystal count and score rise.
				if (player.Crumbs%3 == 0)
				{
					icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("pickup_moon_crystal_01");

					hud.SetCrystalCount(crystals+=1);

					score += crystalScore;

					pos = hud.Avatar.WorldMatrix.Translation;
					var angle = Mathf.Random()*Mathf.PI*2;
					var dist = Mathf.Random()*34;
					pos.X += (float) (-16 + Mathf.Cos(angle)*dist);
					pos.Y += (float) (-80 + Mathf.Sin(angle)*dist);

					Tweener.TweenTo(icon, a => a.Position, new Vector2(player.X, player.Y - 280), 360)
						.Easing(EasingFunctions.CubicInOut)
						.OnEnd(() =>
						{
							Tweener.TweenTo(icon, a => a.Scale, new Vector2(icon.Scale.X + 0.2f, icon.Scale.Y + 0.2f), 160)
								.OnEnd(() => {
									Tweener.TweenTo(icon, a => a.Scale, new Vector2(0), 120, 120)
										.Easing(EasingFunctions.CubicInOut);
									Tweener.TweenTo(icon, a => a.Position, new Vector2(pos.X, pos.Y), 320)
										.Easing(EasingFunctions.QuadraticInOut)
										.OnEnd(() =>
										{
											icon.Destroy();
											icon = null;
										});
								});
						});

					// Sfx
					Audio.PlayOneShot("sfx_crystal_pickup_00");
				}
				else
				{
					// Ordinary crumbs do not fly to the HUD. After the pop they shrink to zero
					// where they are and are destroyed.
					Tweener.TweenTo(icon, a => a.Position, new Vector2(player.X, player.Y - 280), 360)
						.Easing(EasingFunctions.CubicInOut)
						.OnEnd(() =>
						{
							Tweener.TweenTo(icon, a => a.Scale, new Vector2(icon.Scale.X + 0.2f, icon.Scale.Y + 0.2f), 160)
								.OnEnd(() => {
									Tweener.TweenTo(icon, a => a.Scale, new Vector2(0), 120, 120)
										.Easing(EasingFunctions.CubicInOut)
										.OnEnd(() =>
										{
											icon.Destroy();
											icon = null;
										});
								});
						});

					// Sfx
					Audio.PlayOneShot("sfx_crystal_crumb_pickup_00");
				}
			}
			else if (pickup is AmuletPickup)
			{
				score += 200;
				amulets++;

				pos = hud.Avatar.WorldMatrix.Translation;
				var angle = Mathf.Random()*Mathf.PI*2;
				var dist = Mathf.Random()*34;
				pos.X += (float) (-16 + Mathf.Cos(angle)*dist);
				pos.Y += (float) (-80 + Mathf.Sin(angle)*dist);

				// The amulet icon rises 340 instead of 280, then pops and shrinks away without
				// flying to the HUD.
				Tweener.TweenTo(icon, a => a.Position, new Vector2(player.X, player.Y - 340), 360)
					.Easing(EasingFunctions.CubicInOut)
					.OnEnd(() =>
					{
						Tweener.TweenTo(icon, a => a.Scale, new Vector2(icon.Scale.X + 0.2f, icon.Scale.Y + 0.2f), 160)
							.OnEnd(() => {
								Tweener.TweenTo(icon, a => a.Scale, new Vector2(0), 120, 120)
									.Easing(EasingFunctions.CubicInOut)
									.OnEnd(() =>
									{
										icon.Destroy();
										icon = null;
									});
							});
					});

				// Fills the player's power and the bar to their maximums at once, unless the bar
				// is already charged.
				if (!hud.PowerBar.Charged)
				{
					player.AddPower(player.MaxPower);
					hud.PowerBar.Charge = hud.PowerBar.MaxCharge;
					player.PlayEnergyAnimation();
				}

				// Sfx
				Audio.PlayOneShot("sfx_amulet_icon_pickup_00");
			}
		}

		/// <summary>
		/// Each entity is matched against at most one type in order, because each match ends with
		/// continue. Pads get the shared signals, launchers and popup obstacles get the player and
		/// are reset, and orbs and hidden crystals are kept for later show and hide calls.
		/// </summary>
		public void InitEntities()
		{
			var entities = world.Entities;
			for (var i = 0; i < entities.Count; i++)
			{
				var entity = entities[i];
				var pad = entity as BoostPad;
				if (pad != null)
				{
					boostPads.Add(pad);
					pad.Signals = gameSignals;
					continue;
				}

				var launcher = entity as ObstacleLauncher;
				if (launcher != null)
				{
					launcher.Player = player;
					launcher.Reset();
					continue;
				}

				var popup = entity as PopupObstacle;
				if (popup != null)
				{
					popup.Player = player;
					popup.Reset();
					continue;
				}

				var orb = entity as PowerPickup;
				if (orb != null)
				{
					orbs.Add(orb);
					continue;
				}

				var crystal = entity as HiddenCrystalPickup;
				if (crystal != null)
				{
					hiddenCrystals.Add(crystal);
					continue;
				}
			}
		}

		/// <summary>
		/// Places two start rocks at X ±500 and Z 2800. The left icon is mirrored with a negative X
		/// scale. The icon texture name is built from gameMode.
		/// </summary>
		public RaceEntity[] CreateStartRocks(string gameMode)
		{
			// LEFT BASE
			startRockBaseL = new RaceEntity();
			startRockBaseL.View = new Sprite(Game.Instance.Assets.GetTextureRegion("start_rock_base"));
			startRockBaseL.View.SetAnchor(0.5f, 1);
			startRockBaseL.View.SetScale(2f);
			startRockBaseL.AddChild(startRockBaseL.View);

			var icon = new Sprite(Game.Instance.Assets.GetTextureRegion("start_rock_icon_" + gameMode));
			icon.SetAnchor(0.5f, 1);
			icon.SetScale(-2, 2);
			startRockBaseL.AddChild(icon);

			world.AddEntity(startRockBaseL, new Vector3(-500, -10, 2800));

			// RIGHT BASE
			startRockBaseR = new RaceEntity();
			startRockBaseR.View = new Sprite(Game.Instance.Assets.GetTextureRegion("start_rock_base"));
			startRockBaseR.View.SetAnchor(0.5f, 1);
			startRockBaseR.View.SetScale(2f);
			startRockBaseR.AddChild(startRockBaseR.View);

			icon = new Sprite(Game.Instance.Assets.GetTextureRegion("start_rock_icon_" + gameMode));
			icon.SetAnchor(0.5f, 1);
			icon.SetScale(2);
			startRockBaseR.AddChild(icon);

			world.AddEntity(startRockBaseR, new Vector3(500, -10, 2800));

			return new[] { startRockBaseL, startRockBaseR };
		}

		/// <summary>
		/// Both flags stand 14000 units before the track end, at X ±500, with their views hidden.
		/// The player's finish line takes the left flag's Z. For example, a WorldLength of 100000
		/// puts it at 86000.
		/// </summary>
		public void CreateEndFlags()
		{
			var l = new RaceEntity();
			l.View = new Sprite(Game.Instance.Assets.GetTextureRegion("finish_flag_l"));
			l.View.SetAnchor(0.5f, 1);
			l.View.SetScale(2f);
			l.AddChild(l.View);
			world.AddEntity(l, new Vector3(-500, -20, world.Track.WorldLength - 14000));

			var r = new RaceEntity();
			r.View = new Sprite(Game.Instance.Assets.GetTextureRegion("finish_flag_r"));
			r.View.SetAnchor(0.5f, 1);
			r.View.SetScale(2f);
			r.AddChild(r.View);
			world.AddEntity(r, new Vector3(500, -20, world.Track.WorldLength - 14000));

			l.View.Visible = false;
			r.View.Visible = false;

			endFlags[0] = l;
			endFlags[1] = r;

			player.FinishLine = l.WorldPosition.Z;
		}

		public virtual void ClearFinishLine()
		{
			// In modes other than chase and fight, entities beyond WorldLength minus 16000 are
			// cleared. With a length of 100000, that is Z above 84000, which starts 2000 units
			// before the end flags.
			var radius = 16000;

			endFlags[0].View.Visible = true;
			endFlags[1].View.Visible = true;

			var findStartSegment = world.Track.GetSegment(endFlags[0].WorldPosition.Z);
			// The segment under the end flags gets the start tile texture.
			findStartSegment.View.TextureRegion = Game.Instance.Assets.GetTextureRegion("track_tile_start");

			if (Game.Instance.Common.level.Mode == "chase" || Game.Instance.Common.level.Mode == "fight")
			{
				return;
			}

			for (var i = 0; i < world.Entities.Count; i++)
			{
				var e = world.Entities[i];
				if (e.WorldZ <= world.Track.WorldLength - radius)
				{
					continue;
				}

				var pad = e as BoostPad;
				if (pad != null)
				{
					// Pads in the zone are disabled and hidden rather than destroyed. Pickups,
					// obstacles, popups, launchers and hoops are flagged with DestroyNextFrame.
					pad.Collides = false;
					pad.Active = false;
					pad.boostSegment.Visible = false;
					continue;
				}

				if (e is Pickup)
				{
					e.DestroyNextFrame = true;
					continue;
				}

				if (e is Obstacle)
				{
					e.DestroyNextFrame = true;
					continue;
				}

				if (e is PopupObstacle)
				{
					e.DestroyNextFrame = true;
					continue;
				}

				if (e is ObstacleLauncher)
				{
					e.DestroyNextFrame = true;
					continue;
				}

				if (e is Hoop)
				{
					e.DestroyNextFrame = true;
					continue;
				}
			}
		}

		public void PlayerSlowToStop(Action callback)
		{
			// If the player is off the road, the target X is pulled back to 40 inside the road
			// edge at ±RoadWidth. A player on the road keeps its X.
			var setX = player.WorldPosition.X;
			if (setX < -world.Track.RoadWidth)
			{
				setX = -world.Track.RoadWidth + 40;
			}
			else if (setX > world.Track.RoadWidth)
			{
				setX = world.Track.RoadWidth - 40;
			}

			player.Slowing = true;
			// MaxSpeed, MaxAcceleration and X all tween over 1800. The callback is tied to the
			// MaxSpeed tween.
			Tweener.TweenTo(player, a => a.MaxSpeed, 0, 1800)
				.Easing(EasingFunctions.QuadraticInOut)
				.OnEnd(() =>
				{
					callback();
				});
			Tweener.TweenTo(player, a => a.MaxAcceleration, 0, 1800)
				.Easing(EasingFunctions.QuadraticInOut);
			Tweener.TweenTo(player, a => a.WorldX, setX, 1800)
				.Easing(EasingFunctions.QuadraticInOut);

			// The controller is released, deactivated and destroyed, so no steering input arrives
			// after this.
			hud.Controller.OnUp(new InteractionData());
			hud.Controller.Active = false;
			hud.Controller.Destroy();

			if (player.engineSFX != null)
			{
				player.engineSFX.Stop();
			}

			if (player.offRoadSFX != null)
			{
				player.offRoadSFX.Stop();
			}

			// With both sounds nulled, the null checks in Pause, Resume and Destroy skip them from
			// here on.
			player.engineSFX = null;
			player.offRoadSFX = null;
		}

		public RampSegment[] GetRamps()
		{
			var segments = world.Track.Segments;
			var ramps = new List<RampSegment>();

			// Collects the Ramp of every track segment that has one, in segment order.
			for (var i = 0; i < segments.Length; i++)
			{
				var segment = segments[i];
				if (segment.Ramp != null)
				{
					ramps.Add(segment.Ramp);
				}
			}

			return ramps.ToArray();
		}

		public void HitPlayer()
		{
			scorePenalty += 340;
		}

		public void DisablePads()
		{
			// Turns off only collision. Active and the boost segment's visibility stay as they
			// are, unlike in ClearFinishLine.
			for (var i = 0; i < boostPads.Count; i++)
			{
				boostPads[i].Collides = false;
			}
		}

		public void ShowOrbs()
		{
			for (var i = 0; i < orbs.Count; i++)
			{
				var orb = orbs[i];
				orb.Hidden = false;
				// Alpha is reset as well, so orbs come back fully opaque whatever their alpha was.
				orb.View.Alpha = 1;
				orb.View.Visible = true;
			}
		}

		public void HideOrbs()
		{
			for (var i = 0; i < orbs.Count; i++)
			{
				var orb = orbs[i];
				orb.Hidden = true;
				orb.View.Visible = false;
			}
		}

		public void EndFlagsToPlayer(float z)
		{
			// Moves both flags to 1800 ahead of the player's current Z. This sets Visible on the
			// entities, while ClearFinishLine sets it on their views.
			endFlags[0].WorldPosition.Z = player.WorldPosition.Z + 1800;
			endFlags[1].WorldPosition.Z = player.WorldPosition.Z + 1800;
			endFlags[0].Visible = true;
			endFlags[1].Visible = true;
		}

		public void EndFlagsTo(float z)
		{
			endFlags[0].WorldPosition.Z = z;
			endFlags[1].WorldPosition.Z = z;
			endFlags[0].Visible = true;
			endFlags[1].Visible = true;
		}

		public override void End()
		{
			base.End();
			// The time bonus is max(0, round(time_bonus − scoreTime × time_bonus_decay)). With a
			// bonus of 3000, a decay of 10 and 120 seconds, the bonus is 1800. A score of 1500
			// with 680 of penalty then ends at 2620.
			float bonusScale = (float) Game.Instance.Common.config["game"]["time_bonus_decay"];
			float bonus = (float) Game.Instance.Common.config["game"]["time_bonus"];
			float bonusTimeScore = (float) Math.Max(0, Math.Round((bonus - scoreTime * bonusScale)));
			score = Mathf.RoundToInt(score - scorePenalty + bonusTimeScore);

			// The final score and crystal count are dispatched on the scene's next signal.
			Signals.next.Dispatch(new GameSceneEventArgs(this, score, crystals));
		}

		public override void Resize()
		{
		}

		public void BulletTime(float scale, float time, Action callback = null)
		{
			// timeScale eases to scale over 340. Then, with time × 1000 as the last argument, it
			// eases back to 1 over 340 and runs the callback if one was given.
			Tweener.TweenTo(this, a => a.timeScale, scale, 340)
				.Easing(EasingFunctions.QuadraticInOut)
				.OnEnd(() =>
				{
					Tweener.TweenTo(this, a => a.timeScale, 1, 340, time*1000)
						.Easing(EasingFunctions.QuadraticInOut)
						.OnEnd(() =>
						{
							if (callback != null)
								callback();
						});
				});
		}

		public void CreateStartFlags()
		{
			var left = new RaceEntity();
			left.View = new Sprite(Game.Instance.Assets.GetTextureRegion("start_flag_l"));
			// Both flags pivot at their bottom inner corner and start tilted 0.05π outward. Each
			// is tweened to ±π with BackIn and flagged for destruction at the end. The tweens are
			// created paused, and Begin resumes them when the race starts.
			left.View.SetAnchor(1);
			left.View.SetScale(2f, 2f);
			left.View.Rotation = 1*-0.1f*Mathf.PI/2;
			left.AddChild(left.View);

			startFlagTweenL = Tweener.TweenTo(left.View, a => a.Rotation, -Mathf.PI, 460)
				.Easing(EasingFunctions.BackIn)
				.OnEnd(() =>
				{
					left.DestroyNextFrame = true;
				});
			startFlagTweenL.Pause();

			world.AddEntity(left, new Vector3(-500, -20, 800));

			var right = new RaceEntity();
			right.View = new Sprite(Game.Instance.Assets.GetTextureRegion("start_flag_r"));
			right.View.SetAnchor(0, 1);
			right.View.SetScale(2f, 2f);
			right.View.Rotation = 1*0.1f*Mathf.PI/2;
			right.AddChild(right.View);

			startFlagTweenR = Tweener.TweenTo(right.View, a => a.Rotation, Mathf.PI, 460)
				.Easing(EasingFunctions.BackIn)
				.OnEnd(() =>
				{
					right.DestroyNextFrame = true;
				});
			startFlagTweenR.Pause();

			world.AddEntity(right, new Vector3(500, -20, 800));
		}

		public virtual void SetTutorialState(string state)
		{
			// The end hook still sees the old tutorialState and the start hook sees the new one.
			OnTutorialStateEnd();
			tutorialState = state;
			OnTutorialStateStart();
		}

		public virtual void UpdateTutorialState()
		{
		}

		public virtual void OnTutorialStateStart()
		{
		}

		public virtual void OnTutorialStateEnd()
		{
		}

		public virtual void PlayEndSting()
		{
			// Stops the music, then passes three finish-sting names to PlayOneShot.
			Audio.StopMusic();
			Audio.PlayOneShot(new[]
			{
				"music_finish_stage_complete_01",
				"music_finish_stage_complete_02",
				"music_finish_stage_complete_03",
			});
		}

		public void Remind()
		{
			if (gameover)
			{
				return;
			}

			// Any running pulse is cancelled first so that repeated reminders do not stack.
			if (fingerTweenA != null)
			{
				fingerTweenA.Cancel();
				fingerTweenA = null;
			}

			if (fingerTweenB != null)
			{
				fingerTweenB.Cancel();
				fingerTweenB = null;
			}

			var finger = hud.finger;
			if (finger == null)
			{
				return;
			}

			finger.Visible = true;
			finger.X = Game.Instance.GetLeftEdge() + 120;
			finger.Y = Game.Instance.VirtualScreenDimensions.Height - 140;

			AnimateReminder();

			// After 4 seconds the finger is hidden and the current pulse tweens are cancelled,
			// which ends the AnimateReminder loop.
			Utils.Delay(4f, () =>
			{
				hud.finger.Visible = false;

				if (fingerTweenA != null)
				{
					fingerTweenA.Cancel();
				}
				fingerTweenA = null;

				if (fingerTweenB != null)
				{
					fingerTweenB.Cancel();
				}
				fingerTweenB = null;
			});

			// Narrator voice-over has a 20% chance when enabled, with a separate line for fight
			// mode.
			if (playAnnoyingVO && Game.Instance.Common.save.playVo && Mathf.Random() < 0.2f)
			{
				if (Game.Instance.Common.level.Mode == "fight")
				{
					Audio.PlayVO("vo_rg_game_054_narrator_01a", 1, false);
				}
				else
				{
					Audio.PlayVO("vo_rg_game_053_narrator_01a", 1, false);
				}
			}
		}

		private void AnimateReminder()
		{
			var finger = hud.finger;
			// Each cycle waits, shrinks the finger to 0.9 over 200, grows it back to 1 over 240,
			// and then calls itself again. Each new tween is stored in the fields so that Remind's
			// cancel always hits the current one.
			fingerTweenA = Tweener.TweenTo(finger, a => a.Scale, new Vector2(0.9f), 200, 200)
				.Easing(EasingFunctions.CubicInOut)
				.OnEnd(() =>
				{
					fingerTweenB = Tweener.TweenTo(finger, a => a.Scale, new Vector2(1), 240)
						.Easing(EasingFunctions.QuadraticInOut)
						.OnEnd(() =>
						{
							AnimateReminder();
						});
				});
		}

		public virtual void ShowIntroMessage(string message = "")
		{
			// Overridable hook. Here it just shows the message with default duration and no
			// callback.
			ShowMessage(message);
		}

		public void ShowMessage(string message, float duration = 3, Action callback = null)
		{
			// A new message cancels the previous label's tweens, stops its pending delay and
			// destroys it.
			if (messageTweenA != null)
			{
				messageTweenA.Cancel();
				messageTweenA = null;
			}

			if (messageTweenB != null)
			{
				messageTweenB.Cancel();
				messageTweenB = null;
			}

			if (messageDelay != null)
			{
				messageDelay.Stop();
				messageDelay = null;
			}

			if (messageLabel != null)
			{
				messageLabel.Destroy();
				messageLabel = null;
			}

			var padding = 180;

			BitmapFont bitmap;
			// Language "cn" and "kr" use their own fonts. Every other language uses the default
			// 32-point font.
			if (Game.Instance.Common.language == "cn")
			{
				bitmap = Game.Instance.Assets.GetBitmapFont("noto_sans_sc_32pt");
			}
			else if (Game.Instance.Common.language == "kr")
			{
				bitmap = Game.Instance.Assets.GetBitmapFont("noto_sans_kr_32pt");
			}
			else
			{
				bitmap = Game.Instance.Assets.GetBitmapFont("pj_masks_bold_32pt");
			}

			messageLabel = new MultilineSpriteText(message, bitmap, 500);
			messageLabel.SetAnchor(0.5f);
			messageLabel.SetPosition(Game.Instance.VirtualScreenDimensions.Width*0.5f, padding);

			if (hud != null)
			{
				hud.AddChild(messageLabel);
			}

			messageLabel.Alpha = 0;

			// The label fades in over 240 while rising 40 units over 440. After duration seconds
			// it fades out, is destroyed, and the callback runs. If the label is already null when
			// the delay fires, only the callback runs.
			messageTweenA = Tweener.TweenTo(messageLabel, a => a.Alpha, 1, 240)
				.Easing(EasingFunctions.QuadraticInOut);

			var origY = messageLabel.Y;
			messageLabel.Y += 40;
			messageTweenB = Tweener.TweenTo(messageLabel, a => a.Y, origY, 440)
				.Easing(EasingFunctions.QuadraticOut)
				.OnEnd(() =>
				{
					messageDelay = Utils.Delay(duration, () =>
					{
						if (messageLabel == null)
						{
							if (callback != null)
							{
								callback();
							}
							return;
						}
						// Fades a separate value and copies it into the label's alpha on each
						// update, with a null check, since messageLabel can be cleared by another
						// message meanwhile.
						var outro = new TweenableValue(1);
							messageTweenA = Tweener.TweenTo(outro, a => a.value, 0, 240)
								.OnUpdate(()=>
								{
									if (messageLabel != null)
									{
										messageLabel.Alpha = outro.value;
									}
								})
								.Easing(EasingFunctions.QuadraticInOut)
								.OnEnd(() =>
								{
									if (messageLabel != null)
									{
										messageLabel.Destroy();
										messageLabel = null;
									}

									if (callback != null)
									{
										callback();
									}
								});
					});
				});
		}

		public virtual void OnLap()
		{
		}

		public virtual void OnFinish()
		{
		}

		public virtual void OnOwlVision(bool active)
		{
			// Shows every hidden crystal while owl vision is active and hides them all when it
			// ends.
			for (var i = 0; i < hiddenCrystals.Count; i++)
			{
				var crystal = hiddenCrystals[i];
				if (active)
				{
					crystal.Show();
					continue;
				}
				crystal.Hide();
			}
		}

		public void OnEnd()
		{
			// Hides the finger and pause button, deactivates the controller and clears the shared
			// pause reference.
			hud.finger.Renderable = false;
			hud.pauseButton.Visible = false;
			hud.Controller.Active = false;
			Game.Instance.Common.pause = null;
		}
	}
}
