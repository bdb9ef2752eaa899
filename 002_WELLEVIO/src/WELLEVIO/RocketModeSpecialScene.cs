/*
 * Rocket mode variant with a raised start, a floating companion figure, and a scripted intro and
 * finish. Init sets the player's base height to 1000 and adds the companion to the world. Appear
 * sends the companion ahead, and only after that gives the player speed, controls and engine
 * sound. OnFinish runs once: it shuts down controls and camera tracking, then ends the scene six
 * seconds later.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class RocketModeSpecialScene : RocketModeScene
	{
		private Passive lunagirl;

		public RocketModeSpecialScene ()
		{
			cameraMinHeight = 2400.0f;
			cameraOffset = 800.0f;
		}

		public override void Init ()
		{
			base.Init ();

			skybox.SetScale (1.1f);
			skybox.X = 240.0f;

			RocketPlayer p = player as RocketPlayer;
			p.baseHeight = 1000.0f;
			p.WorldY = p.baseHeight;

			// The companion is a non-colliding, gravity-free Passive that steers itself. Its
			// vehicle is hidden, and a Spine figure bobs in its place, moving 100 up over 800 ms
			// and back.
			lunagirl = new Passive (player, "catboy");
			lunagirl.gravity = 0.0f;
			lunagirl.Collides = false;
			lunagirl.vehicleView.Visible = false;
			lunagirl.spineView = new Spine (Game.Instance.Assets.GetSpineData ("lunagirl"));
			lunagirl.spineView.SetScale (0.2f);
			lunagirl.spineView.StateData.DefaultMix = 0.2f;
			lunagirl.spineView.State.SetAnimation(0, "idle_earth", true);
			lunagirl.AddChild(lunagirl.spineView);
			lunagirl.AutoSteering = 200.0f;
			lunagirl.AutoSteer = true;
			Tweener.TweenTo (lunagirl.spineView, a => a.Y, -100.0f, 800.0f, 0.0f).Easing (EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();

			world.AddEntity (lunagirl, new Vector3 (320.0f, p.baseHeight, -200.0f), true);

			p.rocketView.CloseLandingGear ();
		}

		public override void Appear ()
		{
			ShowIntroMessage (Game.Instance.GetTranslation ("modes.rocket"));

			if (Game.Instance.Common.save.playVo == true) 
			{
				Audio.PlayVO (new string[] { "vo_rg_game_020_narrator_01a", "vo_rg_game_055_narrator_01b" });
			}

			// Player control arrives 3.8 s after Appear: a 1 s delay, an 800 ms tween delay, then
			// a 2000 ms move of the companion to WorldZ 2000.
			Utils.Delay (1.0f, ()=> {
				Tweener.TweenTo (lunagirl, a => a.WorldZ, 2000.0f, 2000.0f, 800.0f).Easing (EasingFunctions.QuadraticOut).OnEnd(()=>{					
					player.MaxSpeed = 2400.0f;
					hud.Controller.Visible = true;
					player.engineSFX.Resume ();
				});
			});
		}

		public override void Update (float deltaTime)
		{
			base.Update (deltaTime);
			lunagirl.spineView.Update (deltaTime);
		}

		public override void OnFinish ()
		{
			// The gameover flag makes repeat calls return at once.
			if (gameover == true) 
			{
				return;
			}
			gameover = true;

			switch (selectedCharacter) 
			{
			case "owlette":
				Audio.PlayVO (new string[] { "vo_owlette_yeah_00", "vo_owlette_yess_00" });
				break;
			case "gekko":
				Audio.PlayVO ("vo_gekko_yeah_00");
				break;
			case "catboy":
				// no vo
				break;
			}

			player.Steering = 0.0f;

			hud.PowerBar.Visible = false;
			hud.Controller.Active = false;
			// OnUp is sent before Destroy so any held controller input is released.
			hud.Controller.OnUp (new InteractionData ());
			hud.Controller.Destroy ();

			for (int i = 0; i < asteroids.Count; i++) 
			{
				DecorativeAsteroid asteroid = asteroids[i];
				Tweener.TweenTo (asteroid.View, a => a.Alpha, 0.0f, 300.0f, 0.0f).Easing (EasingFunctions.QuadraticInOut);
			}

			cameraTracking = false;
			cameraVelocity.Z = 0.0f;
			player.engineSFX.Stop ();
			player.engineSFX = null;

			// The camera drifts 2000 further along Z over 3 s, replacing the tracking that was
			// switched off above.
			Tweener.TweenTo (world.Camera, a=> a.Z, world.Camera.Z + 2000, 3000.0f).Easing (EasingFunctions.QuadraticOut);

			robotFinish.Enter (true);
			// play whoosh sfx
			Audio.PlayOneShot ("sfx_rocket_zoom_off_to_earth");

			Utils.Delay (6.0f, ()=> {
				this.End();
			});
		}
	}
}
