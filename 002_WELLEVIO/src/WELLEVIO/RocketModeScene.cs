/*
 * Flies a solo rocket course. Init builds the whole scene itself without calling base.Init: track,
 * rocket player, HUD, signal wiring, decorative asteroids, and start and finish hoops. It also
 * removes track items near the end. Appear raises the rocket and unlocks its speed. Update spins
 * the asteroids and hoops and awards score and boosts when the player touches a hoop. UpdateCamera
 * follows the player and wraps around the track length. OnFinish lands the rocket through a set of
 * tweens and calls End after 6 seconds. OnFinish and the camera tweens depend on gameover and
 * cameraTracking, which stop further updates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class RocketModeScene : GameScene
	{
		protected RaceEntity endHoop;
		protected List<Obstacle> obstacles = new List<Obstacle>();
		protected List<DecorativeAsteroid> asteroids = new List<DecorativeAsteroid>();
		protected List<Hoop> hoops = new List<Hoop>();

		public RocketModeScene() : base()
		{
			// Set before Init runs, because Init copies cameraMinHeight into the camera height.
			cameraMinHeight = 2400f;
			cameraOffset = 800f;
		}

		public override void Init()
		{
			game = new Container();
			AddChild(game);

			var assets = Game.Instance.Assets;
			skybox = new Skybox();
			game.AddChild(skybox);

			var tileArray = new TextureRegion2D[] { assets.GetTextureRegion("track_tile_00"), assets.GetTextureRegion("track_tile_01"), assets.GetTextureRegion("track_tile_02") };
			var sides = new TextureRegion2D[] { assets.GetTextureRegion("trackside_tile") };

			var common = Game.Instance.Common;
			var pool = new Pool() {
				DefaultSections = common.level.DefaultSections,
				DrawSections = common.level.Sections
			};
			world = new RaceWorld(Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height, new Track(pool, 384, 192));
			world.Track.LoadTrack(common.track, tileArray, sides, 3, 4);
			world.Track.Populate();

			game.AddChild(world);
			// Only entities that exist after Populate are sorted into these lists. Hoops added
			// later would not spin or score in Update.
			for(int i=0; i<world.Entities.Count; ++i)
			{
				var entity = world.Entities[i];
				if(entity is Obstacle)
					obstacles.Add((Obstacle)entity);
				else if(entity is Hoop)
					hoops.Add((Hoop)entity);
			}

			world.Camera.Height = cameraMinHeight;
			world.Camera.Zoom = world.Camera.MinZoom = 100;
			world.Camera.Boost = 0;

			player = new RocketPlayer("catboy");
			player.MaxAcceleration = 1200;
			// Zero top speed holds the rocket in place until the lift tween in Appear finishes and
			// sets 2400.
			player.MaxSpeed = 0f;
			world.AddEntity(player, new Vector3(0, 0, 1000), true);
			player.baseHeight = 400f;

			hud = new Hud(Game.Instance.Common.selectedCharacter, "amulet");
			hud.Signals = gameSignals;
			hud.SceneSignals = base.Signals;
			hud.Controller.Signals = gameSignals;

			AddChild(hud);

			gameSignals.playerSteered.Add((sender, e) => {
				var args = (GameEventArgs)e;
				player.OnSteer(args.Dir);
			});

			player.Signals.collect.Add((sender, e) => {
				var args = (GameEventArgs)e;
				CollectPickup(args.Entity, args.Pickup);
			});

			player.Signals.hit.Add((sender, e) => {
				var args = (GameEventArgs)e;
				HitPlayer();
			});

			player.Signals.smash.Add((sender, e) => {
				var args = (GameEventArgs)e;
				BreakObstacle();
			});

			hud.Controller.Signals = gameSignals;
			hud.Signals = gameSignals;
			hud.PowerBar.Signals = gameSignals;

			hud.LifeMeter.Visible = false;
			hud.PowerBar.Visible = false;

			// Once, together with the gameover check in OnFinish, makes the finish run a single
			// time.
			player.EntitySignals.finish.Once((sender, e) => {
				var args = (GameEventArgs)e;
				OnFinish();
			});

			hud.Controller.Visible = false;

			cameraShake = new Shake(Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height);
			cameraShake.MaxOffsetX = 20;
			cameraShake.MaxOffsetY = 20;
			cameraShake.TraumaFade = 1.8f;
			cameraShake.SetTarget(game);

			player.shake = cameraShake;

			// The count rounds track length over 1600, then scales by 0.8 and truncates. For
			// example, a WorldLength of 40000 gives 25, then 20 high asteroids and 40 low ones.
			// Both layers are spaced WorldLength / asteroidCount apart in Z.
			int asteroidCount = (int)(Mathf.Round(world.Track.WorldLength / 1600f) * 0.8f);
			for(int i=0; i<asteroidCount; ++i)
			{
				var asteroid = new DecorativeAsteroid();
				asteroid.View = new Sprite(Game.Instance.Assets.GetTextureRegion("asteroid_0"+(Mathf.RandomInt(0, 2).ToString())));
				asteroid.View.SetAnchor(0.5f);
				asteroid.View.SetScale(3);
				asteroid.AddChild(asteroid.View);
				// The spin rate is between π/10 and 0.15π per second, with a random direction.
				asteroid.rotSpeed = Mathf.Random((float)Math.PI / 10f, (float)Math.PI * 0.15f) * Mathf.RandomSign();
				world.AddEntity(asteroid, new Vector3(Mathf.Random(-1, 1) * world.Track.RoadWidth * 4, 1800, i * world.Track.WorldLength / asteroidCount), true);
				asteroids.Add(asteroid);
			}
			for(int i=0; i<asteroidCount * 2; ++i)
			{
				var asteroid = new DecorativeAsteroid();
				asteroid.View = new Sprite(Game.Instance.Assets.GetTextureRegion("asteroid_0"+(Mathf.RandomInt(0, 2).ToString())));
				asteroid.View.SetAnchor(0.5f);
				asteroid.View.SetScale(3);
				asteroid.AddChild(asteroid.View);
				asteroid.rotSpeed = Mathf.Random((float)Math.PI / 10f, (float)Math.PI * 0.15f) * Mathf.RandomSign();
				world.AddEntity(asteroid, new Vector3(Mathf.Random(-1, 1) * world.Track.RoadWidth * 10, 400, i * world.Track.WorldLength / asteroidCount), true);
				asteroids.Add(asteroid);
			}

			var rocks = CreateStartRocks("rocket");

			// The start rocks are raised to 900 and then bob between 900 and 1100 without
			// stopping.
			rocks[0].WorldY = 900f;
			rocks[1].WorldY = 900f;

			this.Tweener.TweenTo(rocks[0], rock => rock.WorldY, 1100, 2600).AutoReverse().RepeatForever(0).Easing(EasingFunctions.QuadraticInOut);
			this.Tweener.TweenTo(rocks[1], rock => rock.WorldY, 1100, 2600).AutoReverse().RepeatForever(0).Easing(EasingFunctions.QuadraticInOut);

			raceIntro = new RaceTimeout();
			raceIntro.SetPosition(Game.Instance.VirtualScreenDimensions.Width * 0.5f, 380f);
			raceIntro.idleSoundName = "sfx_rocket_loop_start_idle_00";
			raceIntro.raceSoundName = "sfx_rocket_idle_to_race";
			AddChild(raceIntro);

			var startHoop = new RaceEntity();
			startHoop.View = new Sprite(Game.Instance.Assets.GetTextureRegion("track_holohoop_start_00"));
			startHoop.View.SetScale(4);
			startHoop.View.SetAnchor(0.5f);
			startHoop.AddChild(startHoop.View);
			world.AddEntity(startHoop, new Vector3(0, 1000f, player.WorldZ + 100), false);

			endHoop = new RaceEntity();
			endHoop.View = new Sprite(Game.Instance.Assets.GetTextureRegion("track_holohoop_finish_00"));
			endHoop.View = new Sprite(Game.Instance.Assets.GetTextureRegion("track_holohoop_finish_00"));
			endHoop.View.SetScale(4);
			endHoop.View.SetAnchor(0.5f);
			endHoop.AddChild(endHoop.View);
			// The finish hoop sits 14000 before the end of the track. ClearFinishLine empties the
			// last 16000, so the final stretch, starting 2000 before the hoop, has no obstacles or
			// pickups.
			world.AddEntity(endHoop, new Vector3(0, 1000f, world.Track.WorldLength - 14000), false);

			player.FinishLine = (float)endHoop.WorldZ;

			ClearFinishLine();

			robotFinish = new RobotFinish();
			AddChild(robotFinish);
		}

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			if(!gameover)
			{
				for(int i=0; i<asteroids.Count; ++i)
				{
					var asteroid = asteroids[i];
					// Asteroids behind the player are drawn half transparent.
					if(asteroid.LocalZ < player.LocalZ)
						asteroid.View.Alpha = 0.5f;
					else
						asteroid.View.Alpha = 1;

					asteroid.View.Rotation += asteroid.rotSpeed * deltaTime;
				}
			}

			for(int i=0; i<hoops.Count; ++i)
			{
				var hoop = hoops[i];
				if(hoop.Active)
				{
					if(!hoop.stopRotate)
						hoop.View.Rotation += (float)Math.PI*0.44f*deltaTime;
				
					// Clearing Active means each hoop scores 40 and plays its effect at most once.
					// Hoops that boost call StartPlayerBoost(false), which is the short boost that
					// does not drain the power bar.
					if(hoop.CollideWith(player))
					{
						Audio.PlayOneShot("sfx_amulet_boost_ready_00");
						hoop.Active = false;
						score += 40;
						hoop.stopRotate = true;
						if(hoop.boost)
						{
							StartPlayerBoost(false);
							((RocketPlayer)player).rocketView.StartBoostVFX();
							hud.ShowBoostEffect(true);
						}
					}
				}
			}
		}

		public override void Appear()
		{
			ShowIntroMessage("");
			// Lifts the rocket from its base height of 400 to 1000. The race only starts, and top
			// speed is only restored, when this tween ends.
			this.Tweener.TweenTo(player, a=>a.baseHeight, 1000, 2000).Easing(EasingFunctions.QuadraticOut)
			.OnEnd(() => {
				introComplete = true;
				raceStarted = true;

				player.MaxSpeed = 2400f;
			});

			Utils.Delay(1, () => {
				((RocketPlayer)player).rocketView.CloseLandingGear(() => {
					hud.Controller.Visible = true;
				});
			});
		}

		public override void OnFinish()
		{
			if(gameover)
				return;

			gameover = true;

			switch(selectedCharacter)
			{
				case "catboy":
					break;
				case "owlette":
					Audio.PlayVO(new string[] { "vo_owlette_yeah_00", "vo_owlette_yess_00" });
					break;
				case "gekko":
					Audio.PlayVO("vo_gekko_yeah_00");
					break;
			}

			endHoop.Visible = false;
			player.Steering = 0;
			hud.PowerBar.Visible = false;
			hud.Controller.Active = false;
			hud.Controller.OnUp(new InteractionData());
			hud.Controller.Destroy();
			for(int i=0; i<asteroids.Count; ++i)
			{
				asteroids[i].View.Visible = false;
			}
			// Zeroing camera Z velocity and gravity leaves the descent to the tweens below.
			cameraVelocity.Z = 0;
			player.gravity = 0;

			var rocketPlayer = (RocketPlayer)player;
			this.Tweener.TweenTo(rocketPlayer.rocketView, a => a.Y, 0, 600).Easing(EasingFunctions.QuadraticInOut);

			this.Tweener.TweenTo(player, a=>a.baseHeight, 100, 4000).Easing(EasingFunctions.QuadraticIn)
						.OnEnd(() => { 
							DustCloud dustcloud = new DustCloud(1);
							dustcloud.dustVFX.SetScale(12);
							dustcloud.dustVFX.Y = 360;
							var pos = player.WorldPosition;
							world.AddEntity(dustcloud, new Vector3(pos.X, pos.Y, pos.Z+4), true);
						});
			this.Tweener.TweenTo(player, p=>p.WorldY, 200, 4000).Easing(EasingFunctions.QuadraticIn);

			// When the pull-back ends, camera tracking is switched off, so UpdateCamera leaves the
			// camera where it is for the landing.
			this.Tweener.TweenTo(this, a=>a.cameraOffset, 1200, 2000).Easing(EasingFunctions.QuadraticOut)
						.OnEnd(() => { 
							cameraTracking = false; 
							rocketPlayer.rocketView.OpenLandingGear();
						});

			this.Tweener.TweenTo(world.Camera, a=>a.Height, 300, 3800, 320).Easing(EasingFunctions.QuadraticInOut);
			// Acceleration is zeroed after speed reaches zero, so the rocket cannot speed up
			// again.
			this.Tweener.TweenTo(player, p => p.MaxSpeed, 0f, 1400).Easing(EasingFunctions.QuadraticOut)
						.OnEnd(() => {
							player.MaxAcceleration = 0;
						});

			robotFinish.Enter(true);

			Utils.Delay(6, () => {
				End();
			});
		}

		/// <summary>
		/// Eases the camera toward the player each call: X by 12% of the gap, FOV by 2.4% toward
		/// Zoom+Boost, and height by 60% toward player Y+300+camera Y, clamped between
		/// cameraMinHeight and 8000. X is then limited to ±200. Z trails the player by cameraOffset
		/// and is wrapped into [0, WorldLength); for example, player Z 500 with offset 800 gives
		/// WorldLength-300.
		/// </summary>
		public override void UpdateCamera(float deltaTime)
		{
			if(!cameraTracking)
				return;

			var camera = world.Camera;
			cameraVelocity.X = player.velocity.X;
			cameraVelocity.Y = player.velocity.Y;
			cameraVelocity.Z = player.velocity.Z;

			camera.Position.X += ((player.WorldPosition.X) - (camera.Position.X)) * 0.12f;
			camera.FOV += ((camera.Zoom + camera.Boost) - camera.FOV)*0.024f;

			float f = 0.6f;
			float max = 8000f;
			camera.Height = Mathf.Clamp(camera.Height + ((player.WorldPosition.Y + 300 + camera.Position.Y) - camera.Height) * f, cameraMinHeight, max);

			float maxOffset = 200;
			camera.Position.X = (Math.Abs(camera.Position.X) > maxOffset ? maxOffset * Math.Sign(camera.Position.X) : camera.Position.X);

			camera.Position.Z = player.WorldZ - cameraOffset;
			while(camera.Position.Z >= world.Track.WorldLength)
				camera.Position.Z -= world.Track.WorldLength;
			while(camera.Position.Z < 0)
				camera.Position.Z += world.Track.WorldLength;
		}

		public override void ClearFinishLine()
		{
			var tol = 16000;
			for(int i=0; i<world.Entities.Count; ++i)
			{
				var entity = world.Entities[i];
				if(entity.WorldZ > world.Track.WorldLength - tol)
				{
					// Boost pads are drawn as children of their segment's view, so they are hidden
					// and detached at once instead of waiting for the next-frame destroy.
					if(entity is BoostPad)
					{
						entity.View.Visible = false;
						entity.CurrentSegment.View.RemoveChild(entity.View);
						entity.DestroyNextFrame = true;
					}
					else if(entity is Pickup)
						entity.DestroyNextFrame = true;
					else if(entity is Obstacle)
						entity.DestroyNextFrame = true;
					else if(entity is PopupObstacle)
						entity.DestroyNextFrame = true;
					else if(entity is ObstacleLauncher)
						entity.DestroyNextFrame = true;
					else if(entity is Hoop)
						entity.DestroyNextFrame = true;
				}
			}
		}

		/// <summary>
		/// With powerReset, this is the amulet boost: it drains the power bar over amuletDuration
		/// and sets the camera boost to 20. Without it, this is the hoop boost: 2 seconds at 1.14
		/// with a camera boost of 10, skipped while the bar is charging. ActivatePower runs in both
		/// cases.
		/// </summary>
		public override void StartPlayerBoost(bool powerReset=true)
		{
			if(powerReset) {
				hud.PowerBar.Uncharge(amuletDuration, () => {
					player.ResetPower();
				});
				player.StartBoost(() => {
					DeactivatePower();
				}, amuletDuration, boostStrength, true);

				world.Camera.Boost = 20;
				hud.ShowBoostEffect(true);
			}
			else if(!hud.PowerBar.Charging)
			{
				player.StartBoost(() => {
					DeactivatePower();
				}, 2f, 1.14f, true);

				world.Camera.Boost = 10;
			}

			hud.PowerBar.ActivatePower(!powerReset, () => {
			});

			// A roughly 11% chance of a catboy voice line, played 0.4 seconds after the boost
			// starts.
			if(Game.Instance.Common.save.playVo && selectedCharacter == "catboy" && Mathf.Random() < 0.11)
			{
				Utils.Delay(0.4f, () => {
					Audio.PlayVO("vo_catboy_supercatspeed_00");
				});
			}
		}

		public void BreakObstacle()
		{
			// Breaking an obstacle drops a crystal 100 units ahead of the player.
			var crystal = new CrystalPickup();
			crystal.WorldPosition = player.WorldPosition;
			crystal.WorldZ += 100;
			world.AddEntity(crystal, crystal.WorldPosition, false);
		}

		public override void ShowIntroMessage(string message="")
		{
			// The message argument is ignored, and the rocket-mode title is always shown.
			base.ShowIntroMessage(Game.Instance.GetTranslation("modes.rocket"));
			if(Game.Instance.Common.save.playVo)
				Audio.PlayVO(new string[] { "vo_rg_game_020_narrator_01a", "vo_rg_game_055_narrator_01b" });
		}
	}
}
