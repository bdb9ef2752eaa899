/*
 * Drives the player's racer on top of Car. Each frame, Update advances the view, the tweens and
 * the emitters, switches the engine and gravel audio, and pulls nearby pickups sideways.
 * OnCollision turns contact with cars, pickups, bombs and obstacles into slowdowns, damage
 * signals, screen shake, voice lines and effect sprites. One Tweener runs every scale, alpha and
 * steering-boost animation, and it moves only while Update is called. Timed states (amulet power,
 * shrink, bump cooldown, infected effect) end in Utils.Delay callbacks that undo what they set.
 * The dust and off-track emitters exist only after InitDustEmitter and InitOffTrackEmitter are
 * given a holder container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELLEVIO.Core;
using WELLEVIO.Particles;

namespace WELLEVIO
{
	public class Player : Car
	{
		/// <summary>
		/// Starting and reset value for health, used by the constructor and ResetHealth.
		/// </summary>
		private static readonly int maxHealth = 3;
		public const string POWER_TYPE_AMULET = "amulet";
		public const string POWER_TYPE_MISSILE = "missile";
		
		public float  baseHeight;
		
		// power up
		public float BoostStrength { get; set; }
		public int Crumbs { get; set; }
		
		/// <summary>
		/// Pending DeactivateAmulet timer. ActivateAmulet stops it first, so activating again while
		/// the power runs restarts the full duration instead of ending early.
		/// </summary>
		private DelayedAction amuletPowerDelay = null;
		/// <summary>
		/// Seconds passed to Utils.Delay before DeactivateAmulet runs.
		/// </summary>
		public int            amuletDuration   = 4;
		public string         PowerType        = "none";
		
		public string    racerType;
		
		public  bool shrunk     = false;
		
		public bool owlVision   = false;
		
		public int health;
		
		protected bool jumped     = false;

		private Sprite exclamation;
		
		private Tween amuletTween;
		
		/// <summary>
		/// Set by OnPause only while an infected loop exists, so OnResume resumes only what it
		/// paused.
		/// </summary>
		protected bool restartInfectedEffects;
		
		// bump animation
		private DelayedAction vfxDelay;
		/// <summary>
		/// Looping electricity effect shown after a bomb hit. vfxDelay is non-null while its
		/// 2-second window runs.
		/// </summary>
		private AnimatedSprite vfxAnimation;
		private AnimatedSprite energyAnimation;
		public  Shake shake;
		private AnimatedSprite bumpVFX;
		private AnimatedSprite leftBumpVFX;
		private AnimatedSprite rightBumpVFX;

		/// <summary>
		/// Only Update advances this, so every animation it runs freezes while Update is not
		/// called.
		/// </summary>
		private Tweener tweener = new Tweener();

		/// <summary>
		/// True for one second after a side bump effect, so repeated contacts do not stack shake or
		/// restart the side effects.
		/// </summary>
		private bool bumpCoolDown;
		
		// amulet missiles
		public int missiles;
		/// <summary>
		/// Passed to each missile as its lock distance in ShootMissile.
		/// </summary>
		public float targetLockDistance = 280f;
		
		// pickup magnet
		public float attractDistance = 100f;
		public float attractStrength = 800f;
		
		// audio
		public SoundEffectInstance engineSFX;
		public SoundEffectInstance offRoadSFX;
		/// <summary>
		/// Loop for the bomb "infected" effect. It is stopped by the 2-second vfxDelay callback, by
		/// a new hit, or by Destroy.
		/// </summary>
		private SoundEffectInstance infectedLoopSFX;

		// emitters
		public Emitter dustEmitter;
		public Emitter offTrackEmitter;
		public Emitter shrunkEmitter;
		
		public Player(string racerType = "catboy") : base()
		{
			// Each new Player replaces these shared signals, so listeners must attach after
			// construction or they stay on the old instances.
			Signals.dead = new Signal();
			Signals.owlVision = new Signal();
			
			this.racerType = racerType;

			// Movement tuning for the player. RocketPlayer changes MaxSpeed and Steering after
			// this runs.
			AutoSteering = 3000f;

			MaxAcceleration = 1200;
			MaxSpeed        = 1240f;
			Steering        = 480f;
			BoostStrength   = 1.24f;

			health = maxHealth;
			invunerable = false;
			
			PowerType = POWER_TYPE_AMULET;

			// Gekko racers get a trike view. Every other racer type gets a bike view.
			if (racerType == "gekko")
			{
				vehicleView = new TrikeView(this.racerType);
			}
			else
			{
				vehicleView = new BikeView(this.racerType);
			}

			AddChild(vehicleView);
			
			vfxAnimation = CreateVFXAnimation();
			vfxAnimation.Y = -160f;
			vfxAnimation.Visible = false;
			AddChild(vfxAnimation);
			
			energyAnimation = CreateEnergyAnimation();
			energyAnimation.SetPosition(4f, -160f);
			energyAnimation.Visible = false;
			// The energy effect does not loop, so it hides itself when its frames finish.
			energyAnimation.Signals.animationComplete.Add((o, e) => {
				energyAnimation.Visible = false;
			});
			AddChild(energyAnimation);
			
			// The engine loop starts paused. Update resumes it only while forward speed is above
			// 10.
			engineSFX = Audio.PlaySound("sfx_rover_loop_00", true);
			engineSFX.Pause();
			
			bumpVFX = CreateBumpVFXAnimation();
			bumpVFX.Visible = false;
			AddChild(bumpVFX);

			leftBumpVFX = CreateSideBumpVFX();
			leftBumpVFX.SetPosition(-60f, -120f);
			leftBumpVFX.Visible = false;
			AddChild(leftBumpVFX);
			
			leftBumpVFX.Signals.animationComplete.Add((o, e) => {
				leftBumpVFX.Visible = false;
			});
			
			rightBumpVFX = CreateSideBumpVFX();
			rightBumpVFX.SetPosition(60f, -120);
			// Mirrors the right-side effect by giving it the negative of the left one's X scale,
			// so 4 becomes -4.
			rightBumpVFX.SetScale(-leftBumpVFX.Scale.X, rightBumpVFX.Scale.Y);
			rightBumpVFX.Visible = false;
			AddChild(rightBumpVFX);
			
			rightBumpVFX.Signals.animationComplete.Add((o, e) => {
				rightBumpVFX.Visible = false;
			});

			exclamation = new Sprite(Game.Instance.Assets.GetTextureRegion("character_exclamation_mark"));
			exclamation.SetAnchor(0.5f, 1);
			exclamation.Y = -220;
			exclamation.Visible = false;
			AddChild(exclamation);

			// Racer types other than these three keep the sprite's default tint.
			if (racerType == "catboy")
			{
				exclamation.Tint = ColorExtensions.FromHex(default(Color), "b3fbfb");
			}
			else if (racerType == "owlette")
			{
				exclamation.Tint = ColorExtensions.FromHex(default(Color), "ec4a74");
			}
			else if (racerType == "gekko")
			{
				exclamation.Tint = ColorExtensions.FromHex(default(Color), "8ef765");
			}
			
			// The shrunk emitter is created here with the player as its parent. The dust emitters
			// wait for their Init calls.
			InitShrunkEmitter();
		}
		
		public override void Update(float curve, float slope, float deltaTime)
		{
			base.Update(curve, slope, deltaTime);
			
			vehicleView.Update(this, curve, slope, deltaTime);
			tweener.Update(deltaTime);
			
			// The threshold of 10 keeps the engine sound paused when the car is stopped or nearly
			// stopped.
			if (velocity.Z > 10f)
			{
				if (engineSFX != null) engineSFX.Resume();
			}
			else
			{
				if (engineSFX != null) engineSFX.Pause();
			}
			
			// vfx
			vfxAnimation.Rotation += 0.4f * deltaTime;
			vfxAnimation.Update(deltaTime);
			energyAnimation.Update(deltaTime);
			
			bumpVFX.Update(deltaTime);
			leftBumpVFX.Update(deltaTime);
			rightBumpVFX.Update(deltaTime);

			// Counts as off-road 20 units inside the road edge. With RoadWidth 1000, any |WorldX|
			// above 980 calls OffRoad every frame.
			if (Math.Abs(WorldX) > World.Track.RoadWidth - 20)
			{
				OffRoad();
				
				// Particles appear only while grounded. Only the emitter for the current surface
				// is on.
				if (offTrackEmitter != null) offTrackEmitter.Emit = IsGrounded;
				if (dustEmitter != null) dustEmitter.Emit = false;
			}
			else
			{
				OnRoad();
				
				if (dustEmitter != null) dustEmitter.Emit = IsGrounded;
				if (offTrackEmitter != null) offTrackEmitter.Emit = false;
			}
			
			// dust
			if (dustEmitter != null)
			{
				dustEmitter.Update(deltaTime);
				// Dust particles live in an outside holder, so the source is moved to 40 above the
				// player's position each frame.
				dustEmitter.UpdateOwnerPos(X, Y - 40);
			}
			
			if (offTrackEmitter != null)
			{
				offTrackEmitter.Update(deltaTime);
				offTrackEmitter.UpdateOwnerPos(X, Y - 40);
			}
			
			// shrunk particles
			if (shrunkEmitter != null)
			{
				shrunkEmitter.Update(deltaTime);
			}
			
			// Runs after movement, so the pull uses this frame's position.
			MagneticAttract();
		}
		
		public virtual void OnRoad()
		{
			if (offRoadSFX != null)
			{
				// Nulling the field lets OffRoad start a fresh gravel loop the next time the car
				// leaves the road.
				offRoadSFX.Stop();
				offRoadSFX = null;
			}
		}

		public virtual void OffRoad()
		{
			if (shake != null)
			{
				// Assigns the trauma instead of adding to it, so staying off-road holds a steady
				// light shake rather than building it up.
				shake.Trauma = 0.15f;
			}
			
			// Called every frame while off-road, so this check keeps exactly one gravel loop
			// playing.
			if (offRoadSFX == null)
			{
				offRoadSFX = Audio.PlaySound("sfx_rover_gravel_loop_layer_00", true);
			}
		}
		
		public void ActivateAmulet()
		{
			if (amuletPowerDelay != null)
			{
				amuletPowerDelay.Stop();
			}

			switch (racerType)
			{
				case "catboy":

					// Cancelling first stops an earlier steering tween from fighting this one. The
					// boost rises to 1.4 and OnSteer multiplies it in.
					if (amuletTween != null) amuletTween.Cancel();

					amuletTween = tweener.TweenTo(this, o => o.steeringBoost, 1.4f, 1000)
						.Easing(EasingFunctions.CubicInOut);

					break;

				case "owlette":

					// Doubling only when vision is off keeps repeated activations from
					// compounding. For example, 100 becomes 200 once and DeactivateAmulet halves
					// it back to 100.
					if (!owlVision) attractDistance *= 2;

					owlVision = true;

					Signals.owlVision.Dispatch(new PlayerEventArgs(true));
					break;

				case "gekko":

					// Invulnerability blocks car, bomb and obstacle effects in OnCollision. The
					// view's alpha pulses between 0.2 and 0.4 until deactivation.
					invunerable = true;
					vehicleView.Alpha = 0.2f;

					if (amuletTween != null) amuletTween.Cancel();

					amuletTween = tweener.TweenTo(vehicleView, o => o.Alpha, 0.4f, 300)
						.Easing(EasingFunctions.QuadraticInOut)
						.AutoReverse().RepeatForever();

					break;
			}

			// Racer types not named above get only this timer and the sound.
			amuletPowerDelay = Utils.Delay(amuletDuration, DeactivateAmulet);

			Audio.PlayOneShot("sfx_amulet_power_activates_00");
		}
		
		public void DeactivateAmulet()
		{
			// Cleared first, so ActivateAmulet does not try to stop a timer that has already
			// fired.
			amuletPowerDelay = null;

			switch (racerType)
			{
				case "catboy":

					// Eases the steering boost back to 1 instead of snapping it.
					if (amuletTween != null) amuletTween.Cancel();

					amuletTween = tweener.TweenTo(this, o => o.steeringBoost, 1f, 840)
						.Easing(EasingFunctions.CubicInOut);

					break;

				case "owlette":

					owlVision = false;
					// Halves without checking owlVision, so it undoes exactly one doubling from
					// ActivateAmulet.
					attractDistance *= 0.5f;

					Signals.owlVision.Dispatch(new PlayerEventArgs(false));
					break;

				case "gekko":

					invunerable = false;
					vehicleView.Alpha = 1f;

					if (amuletTween != null)
					{
						amuletTween.Cancel();
						amuletTween = null;
					}
					break;
			}
		}

		public void Exclaim(bool shake = true)
		{
			// Ignores calls while the mark is showing, so its chain of animations is never
			// restarted halfway.
			if (exclamation.Visible) return;

			exclamation.SetScale(0);
			exclamation.Visible = true;

			// Chains three tweens: pop in to scale 1, pulse to 1.1 and back five times, then
			// shrink to 0 and hide.
			tweener.TweenTo(exclamation, a => a.Scale, new Vector2(1f), 300)
				.Easing(EasingFunctions.BackOut)
				.OnEnd(() => {

					tweener.TweenTo(exclamation, a => a.Scale, new Vector2(1.1f), 100)
						.Easing(EasingFunctions.CubicInOut)
						.AutoReverse().Repeat(5)
						.OnEnd(() => {

							tweener.TweenTo(exclamation, a => a.Scale, new Vector2(0), 300)
								.Easing(EasingFunctions.BackIn)
								.OnEnd(() => {
									exclamation.Visible = false;
								});
						});

				});

		}

		public void OnSteer(float dir)
		{
			// Steering does nothing in the air.
			if (!IsGrounded) return;

			// Scales steering by forward speed. With Z 620 of MaxSpeed 1240, Steering 480, boost
			// 1.4 and dir 1, X becomes 480 × 1.4 × 0.5 = 336.
			var speedFactor = velocity.Z / MaxSpeed;

			velocity.X = Steering * steeringBoost * dir * speedFactor;
		}

		public override void OnCollision(RaceEntity entityA, RaceEntity entityB)
		{
			// The base handling runs first. The checks below are tried in order, and the first
			// matching type wins.
			base.OnCollision(entityA, entityB);

			if (entityA is Car)
			{
				if (invunerable) return;

				// Every car contact cuts sideways speed to 60%, even during the bump cooldown.
				velocity.X *= 0.6f;
				
				if (!bumpCoolDown)
				{
					if (Mathf.Random() < 0.25f)
					{
						PlayPainVO();
					}
					
					// The side effect is chosen by which side the other car is on: lower WorldX
					// shows the left effect.
					if (entityA.WorldX < WorldX)
					{
						if (!leftBumpVFX.Visible)
						{
							leftBumpVFX.Visible = true;
							leftBumpVFX.GotoAndPlay(0);
							shake.Trauma += 0.2f;
							bumpCoolDown = true;
							Utils.Delay(1f, () => { bumpCoolDown = false; });
						}
					}
					else
					{
						if (!rightBumpVFX.Visible)
						{
							rightBumpVFX.Visible = true;
							rightBumpVFX.GotoAndPlay(0);
							shake.Trauma += 0.2f;
							bumpCoolDown = true;
							Utils.Delay(1f, () => { bumpCoolDown = false; });
						}
					}
				}
			}
			else if (entityA is PowerPickup)
			{
				// Unlike the other pickups, a PowerPickup is made active and visible again 5
				// seconds after it is collected.
				var pickup = (PowerPickup) entityA;

				if (pickup.Visible && pickup.Collectable)
				{
					pickup.Collect(this);
					
					Signals.collect.Dispatch(new GameEventArgs(this, pickup));

					Utils.Delay(5f, () => {
						pickup.Active = true;
						pickup.Hidden = false;
					});
				}
			}
			else if (entityA is Pickup)
			{
				var pickup = (Pickup) entityA;

				if (pickup.Visible && pickup.Collectable)
				{
					pickup.Collect(this);
					
					Signals.collect.Dispatch(new GameEventArgs(this, pickup));
				}
			}
			else if (entityA is AmuletPickup)
			{
				var pickup = (AmuletPickup) entityA;

				if (pickup.Visible && pickup.Collectable)
				{
					pickup.Collect(this);
					
					Signals.collect.Dispatch(new GameEventArgs(this, pickup));
				}
			}
			else if (entityA is BombProjectile)
			{
				var projectile = entityA as BombProjectile;

				// Unarmed bombs and invulnerable players ignore the hit, and the projectile is not
				// detonated.
				if (!projectile.isArmed) return;
				if (invunerable) return;

				TakeDamage();
				
				if (Mathf.Random() < 0.15f)
				{
					PlayPainVO();
				}

				// Pushes the player away from the bomb. A bomb at lower WorldX gives side 1, so X
				// is 340, Y pops 540 upward, and Z of 1000 drops to 460.
				var side = Math.Sign(WorldX - projectile.WorldX);
				velocity.X = side * 340;
				velocity.Y = 540;
				velocity.Z *= 0.46f;

				projectile.Detonate();

				if (Mathf.Random() < 0.25) {
					Audio.PlayOneShot("vo_lunagirl_hahaha_00");
				}
				Audio.PlayOneShot("sfx_hit_fizzleball_00");

				// Every hit starts a new infected loop, stopping the one from an earlier hit whose
				// effect still runs.
				if (infectedLoopSFX != null)
				{
					infectedLoopSFX.Stop();
				}
				infectedLoopSFX = Audio.PlaySound("sfx_fizzle_ball_infected_loop_00", true);

				// While an earlier hit's 2-second window still runs, the effect is neither
				// restarted nor extended. That window's callback then stops whichever loop is
				// current, including one started by this hit.
				if (vfxDelay == null)
				{
					vfxAnimation.SetScale(0.5f);
					vfxAnimation.Visible = true;
					vfxAnimation.Play();

					tweener.TweenTo(vfxAnimation, a => a.Scale, new Vector2(2), 600f)
						.Easing(EasingFunctions.BackOut);

					vfxDelay = Utils.Delay(2f, () => {

						vfxAnimation.Visible = false;
						vfxAnimation.Stop();
						vfxDelay = null;

						if (infectedLoopSFX != null)
						{
							infectedLoopSFX.Stop();
							infectedLoopSFX = null;
						}
					});
				}
			}
			else if (entityA is Obstacle)
			{
				// While invulnerable, obstacles cause no effects at all.
				if (invunerable) return;

				var obstacle = (Obstacle) entityA;
				
				if (!bumpVFX.Visible)
				{
					bumpVFX.Visible = true;
					// The impact effect appears at a random offset: X from -40 to 0 and Y from -40
					// to 40.
					bumpVFX.SetPosition(Mathf.RandomInt(-40, 0), Mathf.RandomInt(-40, 40));
					bumpVFX.GotoAndPlay(0);

					// Once registers a one-time listener, so repeated hits do not pile up
					// handlers.
					bumpVFX.Signals.animationComplete.Once((o, e) => {
						bumpVFX.Visible = false;
					});
				}

				// playedSFX is kept on the obstacle, so each obstacle plays its hit sound and any
				// pain voice only once.
				if (!obstacle.playedSFX) {
					if (Mathf.Random() < 0.15f)
					{
						PlayPainVO();
					}
					
					obstacle.playedSFX = true;
					Audio.PlayOneShot(
						"sfx_rover_hit_obstacle_00",
						"sfx_rover_hit_obstacle_01"
					);
				}
				
				if (!bumpCoolDown)
				{
					if (entityA.WorldPosition.X < WorldPosition.X)
					{
						if (!leftBumpVFX.Visible)
						{
							leftBumpVFX.Visible = true;
							leftBumpVFX.GotoAndPlay(0);
							// Obstacles shake harder than cars, 0.34 against 0.2, and use the same
							// one-second cooldown.
							shake.Trauma += 0.34f;
							bumpCoolDown = true;
							Utils.Delay(1f, () => { bumpCoolDown = false; });
						}
					}
					else
					{
						if (!rightBumpVFX.Visible)
						{
							rightBumpVFX.Visible = true;
							rightBumpVFX.GotoAndPlay(0);
							shake.Trauma += 0.34f;
							bumpCoolDown = true;
							Utils.Delay(1f, () => { bumpCoolDown = false; });
						}
					}
				}
			}
		}
		
		// attacks
		public Missile ShootMissile(Car target)
		{
			var missile = new Missile();

			// The missile spawns 400 units ahead in Z. Each shot uses up one from missiles.
			World.AddEntity(missile, new Vector3(WorldX, WorldY, WorldZ + 400f), true);
			missile.SetTarget(target, targetLockDistance);
			
			missiles--;
			Audio.PlayOneShot("sfx_amulet_emp_launch_00");

			return missile;
		}
		
		public EmpBlast ShootEmpBlast(Car target)
		{
			var empBlast = new EmpBlast(target);
			
			// The blast spawns 300 units ahead. It uses no count and plays no sound.
			World.AddEntity(empBlast, new Vector3(WorldX, WorldY, WorldZ + 300f), true);

			return empBlast;
		}
		
		public void PlayPainVO()
		{
			switch (racerType)
			{
				// Catboy has no pain voice line.
				case "catboy":
					break;

				case "owlette":
					Audio.PlayVO("vo_owlette_oof_00");
					break;

				case "gekko":
					Audio.PlayVO("vo_gekko_eugh_00");
					break;
			}
		}
		
		public void ResetHealth()
		{
			health = maxHealth;
		}

		/// <summary>
		/// Always dispatches lifeLost. dead is dispatched only when health is already zero or less,
		/// since this method leaves health unchanged.
		/// </summary>
		public override void TakeDamage(float duration = 1f)
		{
			Signals.lifeLost.Dispatch(null);

			if (health <= 0) Signals.dead.Dispatch(null);
		}

		public void Shrink(Action callback)
		{
			// shrunk stays true until the UnShrink tween ends, so shrinking again is blocked for
			// the whole shrink period.
			if (shrunk) return;

			shrunk = true;

			tweener.TweenTo(vehicleView, a => a.Scale, new Vector2(0.6f), 120)
				.Easing(EasingFunctions.QuadraticInOut)
				.OnEnd(() => {

					// The current limits are read when the tween ends. After 6 seconds they are
					// restored: 1240 drops to 992 and then returns to 1240.
					var oldSpeed           = MaxSpeed;
					var oldAcceleration    = MaxAcceleration;

					MaxSpeed        *= 0.8f;
					MaxAcceleration *= 0.8f;
					
					shrunkEmitter.Emit = true;
					
					Utils.Delay(6f, () => {
						UnShrink(() => {
							MaxSpeed        = oldSpeed;
							MaxAcceleration = oldAcceleration;
						});
					});

					// The callback runs after the shrink tween finishes, not when Shrink is
					// called.
					callback.Invoke();
				});
			
			Audio.PlayOneShot("sfx_rover_hit_shrink_slime_01");
		}
		
		public void PlayEnergyAnimation()
		{
			energyAnimation.Visible = true;
			energyAnimation.GotoAndPlay(0);
		}

		/// <summary>
		/// Same as Shrink(Action) but with no callback.
		/// </summary>
		public void Shrink()
		{
			if (shrunk) return;
			
			shrunk = true;
			
			tweener.TweenTo(vehicleView, a => a.Scale, new Vector2(0.6f), 120)
				.Easing(EasingFunctions.QuadraticInOut)
				.OnEnd(() => {

					var oldSpeed           = MaxSpeed;
					var oldAcceleration    = MaxAcceleration;

					MaxSpeed        *= 0.8f;
					MaxAcceleration *= 0.8f;
					
					shrunkEmitter.Emit = true;
					
					Utils.Delay(6f, () => {
						UnShrink(() => {
							MaxSpeed        = oldSpeed;
							MaxAcceleration = oldAcceleration;
						});
					});
				});
			
			Audio.PlayOneShot("sfx_rover_hit_shrink_slime_01");
		}
		
		public void UnShrink()
		{
			// Flickers the view's scale toward 0.8 and back six times. It clears shrunk and the
			// emitter at the end, restores no speed and plays no sound.
			tweener.TweenTo(vehicleView, a => a.Scale, new Vector2(0.8f), 80)
				.Easing(EasingFunctions.QuadraticInOut)
				.AutoReverse()
				.Repeat(6, 10f)
				.OnEnd(() => {
					shrunk = false;
					shrunkEmitter.Emit = false;
				});
		}
		
		public void UnShrink(Action callback)
		{
			// Same flicker as UnShrink(), but it then runs the callback that restores speed, and
			// it plays the resize sound.
			tweener.TweenTo(vehicleView, a => a.Scale, new Vector2(0.8f), 80)
				.Easing(EasingFunctions.QuadraticInOut)
				.AutoReverse()
				.Repeat(6, 10f)
				.OnEnd(() => {
					shrunk = false;
					shrunkEmitter.Emit = false;
					callback.Invoke();
				});
			
			Audio.PlayOneShot("sfx_rover_shrink_slime_resize_to_normal_00");
		}
		
		public void MagneticAttract()
		{
			var entities = World.ActiveEntities;

			for (int i = 0; i < entities.Count; i++)
			{
				Pickup pickup = entities[i] as Pickup;
				
				if (pickup != null)
				{
					// The vector runs from the pickup to a point 200 ahead of the player. For (30,
					// 40), length 50 is under 100, it normalises to (0.6, 0.8), and X speed
					// becomes 0.6 × 800 = 480.
					var delta = new Vector2(WorldX - pickup.WorldX, WorldZ + 200 - pickup.WorldZ);
					
					if (delta.Length() < attractDistance)
					{
						delta = delta.NormalizeSafe();
						// Only sideways speed is set. The pull steers pickups into the player's
						// lane without moving them along Z.
						pickup.velocity.X = delta.X * attractStrength;
					}
				}
			}
		}
		
		private AnimatedSprite CreateVFXAnimation()
		{
			var assets = Game.Instance.Assets;

			var frames = new List<TextureRegion2D>();

			// Frames 00 through 09 are loaded, 10 in all. The effect loops until the bomb timer
			// stops it.
			for (int i = 0; i <= 9; i++)
			{
				frames.Add(assets.GetTextureRegion("fx_electricity2_024_" + Utils.PadNum(i, 2)));
			}

			var sprite = new AnimatedSprite(frames.ToArray());
			sprite.SetScale(2);
			sprite.SetAnchor(0.5f);
			sprite.Looping = true;

			return sprite;
		}
		
		private AnimatedSprite CreateEnergyAnimation()
		{
			var assets = Game.Instance.Assets;

			var frames = new List<TextureRegion2D>();

			// Loads eight frames and plays them once, with no looping.
			for (int i = 0; i <= 7; i++)
			{
				frames.Add(assets.GetTextureRegion("fx_energy_038_transparent_" + Utils.PadNum(i, 2)));
			}

			var sprite = new AnimatedSprite(frames.ToArray());
			sprite.SetAnchor(0.5f);
			sprite.Looping = false;

			return sprite;
		}
		
		private AnimatedSprite CreateBumpVFXAnimation()
		{
			var assets = Game.Instance.Assets;

			var frames = new List<TextureRegion2D>();

			for (int i = 0; i <= 4; i++)
			{
				frames.Add(assets.GetTextureRegion("fx_impact_017_" + Utils.PadNum(i, 2)));
			}

			var sprite = new AnimatedSprite(frames.ToArray());
			sprite.SetScale(4f);
			sprite.SetAnchor(0.5f);

			return sprite;
		}
		
		private AnimatedSprite CreateSideBumpVFX()
		{
			var assets = Game.Instance.Assets;

			var frames = new List<TextureRegion2D>();

			for (int i = 0; i <= 4; i++)
			{
				frames.Add(assets.GetTextureRegion("fx_side_impact_017_" + Utils.PadNum(i, 2)));
			}

			var sprite = new AnimatedSprite(frames.ToArray());
			sprite.SetScale(4f);
			sprite.SetAnchor(0.5f);

			return sprite;
		}

		public void InitDustEmitter(Container holder)
		{
			var assets = Game.Instance.Assets;
			var json = assets.GetJson("particle_emitter_rover_01");
			var config = new EmitterConfig(json);

			dustEmitter = new Emitter(holder, new[] {
				assets.GetTextureRegion("dust_particle")
			}, config);
			
			dustEmitter.Emit = false;
		}
		
		public void InitOffTrackEmitter(Container holder)
		{
			var assets = Game.Instance.Assets;
			var json = assets.GetJson("particle_emitter_rover_offtrack_01");
			var config = new EmitterConfig(json);

			offTrackEmitter = new Emitter(holder, new[] {
				assets.GetTextureRegion("dust_offtrack_particle")
			}, config);
			
			offTrackEmitter.Emit = false;
		}
		
		public void InitShrunkEmitter()
		{
			var assets = Game.Instance.Assets;
			var json = assets.GetJson("particle_shrunken_rover_emitter_00");
			var config = new EmitterConfig(json);

			// Parented to the player, so its particles follow the car without the UpdateOwnerPos
			// call the dust emitters need.
			shrunkEmitter = new Emitter(this, new[] {
				assets.GetTextureRegion("shrunken_rover_particle")
			}, config);
			
			shrunkEmitter.Emit = false;
		}

		public override void Destroy()
		{
			// Stops every audio loop this player owns before the base teardown.
			if (engineSFX != null)
			{
				engineSFX.Stop();
			}
			
			if (offRoadSFX != null)
			{
				offRoadSFX.Stop();
			}
			
			if (infectedLoopSFX != null)
			{
				infectedLoopSFX.Stop();
			}
			
			base.Destroy();
		}

		public override void OnBoostStart()
		{
			if (engineSFX != null)
			{
				// Swaps the engine loop for the boost loop. The new instance is not paused, so
				// Update's speed check decides whether it stays audible.
				engineSFX.Stop();
				engineSFX = Audio.PlaySound("sfx_rover_boost_loop_00", true);
			}
			
			vehicleView.StartBoostVFX();
		}
		
		public override void OnBoostEnd(RaceEntity car = null)
		{
			if (engineSFX != null)
			{
				engineSFX.Stop();
				engineSFX = Audio.PlaySound("sfx_rover_loop_00", true);
			}
			
			vehicleView.StopBoostVFX();
		}
		
		public void OnPause()
		{
			if (boostDelay != null)
			{
				// Freezes the boost timer so a pause does not use up boost time.
				boostDelay.Paused = true;
			}
			
			if (infectedLoopSFX != null)
			{
				infectedLoopSFX.Pause();
				// Only the infected effects are remembered. OnResume checks this flag before
				// resuming them.
				restartInfectedEffects = true;
				
				if (vfxDelay != null)
				{
					vfxDelay.Paused = true;
				}
			}
		}
		
		public void OnResume()
		{
			if (boostDelay != null)
			{
				boostDelay.Paused = false;
			}
			
			// Clears the flag first, so a second resume does nothing.
			if (restartInfectedEffects)
			{
				restartInfectedEffects = false;
				
				if (infectedLoopSFX != null)
				{
					infectedLoopSFX.Resume();
				}
				
				if (vfxDelay != null)
				{
					vfxDelay.Paused = false;
				}
			}
		}
	}
}
