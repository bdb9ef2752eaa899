/*
 * Plays a timed loot-crate opening sequence and then offers home and next buttons, navigable by
 * pointer, gamepad or keyboard. The constructor builds every sprite hidden or offscreen, and
 * AnimateIn starts a chain of tweens whose end callbacks call each next stage in turn:
 * AnimateCrateOpen, then AnimateRed, AnimateGreen, AnimateBlue and AnimateLockSpinAndPop.
 * AnimateCrateOpen also starts AnimateCrateReward2 right away, which reveals three rewards built
 * from the first three entries of the upgrades array, each with its own particle emitter. Update
 * advances the robot, the reward wheel and every emitter, and reads input each frame. Both buttons
 * leave the scene by dispatching the next or home signal.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELLEVIO;
using WELLEVIO.Core;
using WELLEVIO.Particles;

namespace WELLEVIO
{
	/// <summary>
	/// Scene that owns the crate, the reward views and the two navigation buttons, and drives them
	/// all through the shared Tweener.
	/// </summary>
	public class LootCrateScene : BaseScene
	{
		/// <summary>
		/// Reward values passed in by the caller; only indices 0, 1 and 2 are read, so the array
		/// needs at least three entries.
		/// </summary>
		int[] upgrades;
		Sprite bg;
		Sprite overlay;
		Sprite overlayEffect;
		Sprite mg;
		LootCrate crate;
		Sprite glow;
		Button homeButton;
		Button nextButton;
		RobotAI robot;
		Spine rewardWheel;
		/// <summary>
		/// Endless lid jitter started in AnimateCrateOpen; it is held so the crate-shake chain can
		/// cancel it when the shake ends.
		/// </summary>
		Tween lidShake;
		/// <summary>
		/// Lid Y captured before the jitter starts, so the lid can be put back exactly, because
		/// cancelling leaves it anywhere in its 3-unit swing.
		/// </summary>
		float lidTo;
		/// <summary>
		/// Looping float sound started by the reward methods; kept so Destroy can stop it.
		/// </summary>
		SoundEffectInstance lootFloatSFX;
		/// <summary>
		/// Parent container handed to every reward emitter, so particles are drawn inside this
		/// layer and not inside the rewards.
		/// </summary>
		Container particleLayer;
		/// <summary>
		/// Emitters made by the reward methods; Update steps each one every frame.
		/// </summary>
		List<Emitter> emitters = new List<Emitter>();

		/// <summary>
		/// Builds all children in their starting state so AnimateIn can move them into place;
		/// nothing animates until AnimateIn is called.
		/// </summary>
		public LootCrateScene(int[] upgrades) : base()
		{
			this.upgrades = upgrades;

			int gameWidth = Game.Instance.VirtualScreenDimensions.Width;
			int gameHeight = Game.Instance.VirtualScreenDimensions.Height;

			AssetManager assets = Game.Instance.Assets;

			bg = new Sprite(assets.GetTextureRegion("ui_bg_results_1x"));
			// With a top anchor at Y -40, AnimateIn's tween to Y 0 drops the background 40 units
			// into place.
			bg.SetPosition(gameWidth * 0.5f, -40);
			bg.SetAnchor(0.5f, 0f);
			bg.Width = gameWidth;
			bg.Height = gameHeight;
			AddChild(bg);

			glow = new Sprite(assets.GetTextureRegion("vortex_mg"));
			glow.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f);
			glow.SetScale(4);
			glow.Alpha = 0.8f;
			glow.SetAnchor(0.5f);
			glow.Tint = new Color().FromHex("88B3FF");
			glow.Visible = false;
			AddChild(glow);

			mg = new Sprite(assets.GetTextureRegion("results_bg_bottom"));
			// Starts 80 units below its resting spot; for a height of 720 and a sprite height of
			// 200 it starts at 600, and AnimateIn slides it up to 520.
			mg.SetPosition(gameWidth * 0.5f, gameHeight - mg.Height + 80);
			mg.SetAnchor(0.5f, 0f);
			AddChild(mg);

			// Full-width flash, shown and faded only when the lid pops in AnimateLockSpinAndPop.
			overlay = new Sprite(assets.GetTextureRegion("ui_bg_loot_1x"));
			overlay.SetPosition(gameWidth * 0.5f, 0f);
			overlay.SetAnchor(0.5f, 0f);
			overlay.Width = gameWidth;
			overlay.Visible = false;
			AddChild(overlay);

			// Second copy of the flash texture, drawn with additive blending so it brightens what
			// lies beneath while it fades.
			overlayEffect = new Sprite(assets.GetTextureRegion("ui_bg_loot_1x"));
			overlayEffect.SetPosition(gameWidth * 0.5f, 0f);
			overlayEffect.SetAnchor(0.5f, 0f);
			overlayEffect.Width = gameWidth;
			overlayEffect.Visible = false;
			overlayEffect.Material.blendState = BlendState.Additive;
			AddChild(overlayEffect);

			particleLayer = new Container();
			AddChild(particleLayer);

			crate = new LootCrate();
			AddChild(crate);

			rewardWheel = new Spine(Game.Instance.Assets.GetSpineData("reward_wheel"));
			// The animation is set on track 0 without looping; Update advances it every frame.
			rewardWheel.State.SetAnimation(0, "reward_wheel", false);
			rewardWheel.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f);
			rewardWheel.SetScale(0.5f);
			AddChild(rewardWheel);

			robot = new RobotAI();
			robot.SetPosition(gameWidth * 0.5f, 620);
			robot.Visible = false;
			AddChild(robot);

			nextButton = new Button(assets.GetTextureRegion("btn_primary_large_out"),
				assets.GetTextureRegion("btn_primary_large_over"),
				assets.GetTextureRegion("btn_primary_large_down"),
				assets.GetTextureRegion("icon_primary_large_play"))
			{
				Position = new Vector2(Game.Instance.GetRightEdge() - 100, gameHeight - 100),
				OverSoundName = "sfx_btn_rollover_light_00",
				ClickSoundName = "sfx_btn_click_light_00",
				Visible = false
			};
			AddChild(nextButton);
			// The next button leaves by dispatching the next signal with this scene as the
			// argument.
			nextButton.Signals.Click.Add((sender, e) => { Signals.next.Dispatch(new SceneEventArgs(this)); });

			homeButton = new Button(assets.GetTextureRegion("btn_primary_small_out"),
				assets.GetTextureRegion("btn_primary_small_over"),
				assets.GetTextureRegion("btn_primary_small_down"),
				assets.GetTextureRegion("icon_primary_small_home"))
			{
				Position = new Vector2(Game.Instance.GetLeftEdge() + 80, 80),
				OverSoundName = "sfx_btn_rollover_light_00",
				ClickSoundName = "sfx_btn_click_light_00",
				Visible = false
			};
			AddChild(homeButton);
			homeButton.Signals.Click.Add((sender, e) => { OnHomeButtonClick(sender, e); });

			// Next is added as the first button layer and home as the second; ButtonLayerIndex
			// moves between them for gamepad and keyboard input.
			buttonLayers.Add(new ButtonLayer(nextButton));
			buttonLayers.Add(new ButtonLayer(homeButton));

			// On FireTV the current button is highlighted at once, and an extra icon is attached
			// to the home button's animation, offset by 40 right and 40 up.
			if (Utils.Device.FireTV)
			{
				currentButton.OnMouseOver(new InteractionData());

				var homeArrows = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
				homeArrows.SetAnchor(0.5f);
				homeArrows.X = 40;
				homeArrows.Y = -40;
				homeButton.Animation.AddChild(homeArrows);
			}
		}

		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// The base update runs first, then the robot, the reward wheel and the emitters, then
		/// input, once per frame.
		/// </summary>
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			robot.Update(deltaTime);
			rewardWheel.Update(deltaTime);

			// An index loop over emitters, which the reward methods append to after the crate
			// opens.
			for (int i = 0; i < emitters.Count; i++)
			{
				emitters[i].Update(deltaTime);
			}

			UpdateInput();
		}

		/// <summary>
		/// Acts only on a release edge: a button or key counts once, on the frame it goes from
		/// pressed to released, and holding it does nothing more.
		/// </summary>
		public void UpdateInput()
		{
			// The previous state must be saved before the new read, or the edge tests below would
			// compare a state with itself.
			lastFrameGamePadState = currentGamePadState;
			currentGamePadState = GamePad.GetState(PlayerIndex.One);

			// A on the gamepad and Enter on the keyboard both confirm the current button through
			// the base GamePadConfirm.
			if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed && currentGamePadState.Buttons.A == ButtonState.Released)
			{
				GamePadConfirm();
			}

			// B dispatches home directly, which is the same signal that OnHomeButtonClick sends.
			if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed && currentGamePadState.Buttons.B == ButtonState.Released)
			{
				Signals.home.Dispatch(new SceneEventArgs(this));
			}

			// Up raises the layer index and Down lowers it; Left and Right change the button index
			// within a layer.
			if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed && currentGamePadState.DPad.Up == ButtonState.Released)
			{
				ButtonLayerIndex++;
			}

			if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed && currentGamePadState.DPad.Down == ButtonState.Released)
			{
				ButtonLayerIndex--;
			}

			if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed && currentGamePadState.DPad.Left == ButtonState.Released)
			{
				ButtonIndex--;
			}

			if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed && currentGamePadState.DPad.Right == ButtonState.Released)
			{
				ButtonIndex++;
			}

			KeyboardState keyboardState = Keyboard.GetState();

			if (keyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
			{
				GamePadConfirm();
			}

			// Back goes through OnHomeButtonClick with placeholder sender and event arguments,
			// since that handler uses neither.
			if (keyboardState.IsKeyUp(Keys.Back) && lastKeyboardState.IsKeyDown(Keys.Back))
			{
				OnHomeButtonClick(new object(), new EventArgs());
			}

			if (keyboardState.IsKeyUp(Keys.Up) && lastKeyboardState.IsKeyDown(Keys.Up))
			{
				ButtonLayerIndex++;
			}

			if (keyboardState.IsKeyUp(Keys.Down) && lastKeyboardState.IsKeyDown(Keys.Down))
			{
				ButtonLayerIndex--;
			}

			if (keyboardState.IsKeyUp(Keys.Left) && lastKeyboardState.IsKeyDown(Keys.Left))
			{
				ButtonIndex--;
			}

			if (keyboardState.IsKeyUp(Keys.Right) && lastKeyboardState.IsKeyDown(Keys.Right))
			{
				ButtonIndex++;
			}

			// Stored last, so the next frame's edge tests compare against this frame's keys.
			lastKeyboardState = keyboardState;
		}

		/// <summary>
		/// Re-applies the FireTV highlight each time the scene is shown, not only when it is built.
		/// </summary>
		public override void Show()
		{
			base.Show();
			if (Utils.Device.FireTV)
		   {
				currentButton.OnMouseOver(new InteractionData());
			}
		}

		/// <summary>
		/// Starts the whole sequence; the crate's Y tween finishing calls AnimateCrateOpen. The
		/// callback parameter is not read here.
		/// </summary>
		public override void AnimateIn(AnimateDelegate callback = null)
		{
			// The background and the bottom strip both settle over 800 with ease-out, while the
			// glow fades from 0 up to 0.8.
			Tweener
				.TweenTo(bg, _ => bg.Y, 0, 800, 0)
				.Easing(EasingFunctions.CubicOut);

			Tweener
				.TweenTo(mg, _ => mg.Y, Game.Instance.VirtualScreenDimensions.Height - mg.Height, 800, 0)
				.Easing(EasingFunctions.CubicOut);

			glow.Visible = true;
			glow.Alpha = 0;
			Tweener
				.TweenTo(glow, _ => glow.Alpha, 0.8f, 800, 0)
				.Easing(EasingFunctions.QuadraticOut);

			// The crate grows from scale 0 to 1 with an overshoot after a delay of 240; it is made
			// visible only when that tween begins.
			crate.SetScale(0);
			Tweener.TweenTo(crate, _ => crate.Scale, new Vector2(1), 400, 240)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					crate.Visible = true;
				});

			// The crate rises from Y 480 to 400 on the same timing as its scale tween, and the end
			// of this rise opens the crate.
			crate.Y = 480;
			Tweener
				.TweenTo(crate, _ => crate.Y, 400, 400, 240)
				.Easing(EasingFunctions.QuadraticOut)
				.OnEnd(() =>
				{
					AnimateCrateOpen();
				});

			// Home appears only after a delay of 5340, late enough for the reveal sequence to play
			// first.
			homeButton.SetScale(0);
			Tweener
				.TweenTo(homeButton, _ => homeButton.Scale, new Vector2(1), 340, 5340)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					homeButton.Visible = true;
				});

			// When the save's level progress entry at index 23 has a rank above -1, next waits
			// 5540 and comes in after home; otherwise it waits only 540.
			bool bonus = (Game.Instance.Common.save.levelProgress[23].rank > -1);
			nextButton.SetScale(0);
			Tweener
				.TweenTo(nextButton, _ => nextButton.Scale, new Vector2(1), 340, bonus ? 5540 : 540)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					nextButton.Visible = true;
				})
				.OnEnd(() =>
				{
					// Once next has popped in, it pulses forever between scale 1 and 1.24 over 800
					// each way.
					Tweener
					.TweenTo(nextButton, _ => nextButton.Scale, new Vector2(1.24f), 800, 0)
					.Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
				});
		}

		/// <summary>
		/// Runs three things at once: the reward reveal, a shake of the crate with a jittering lid,
		/// and the first stage of the colour chain in AnimateRed.
		/// </summary>
		public void AnimateCrateOpen()
		{
			// The rewards start now; their own delays stagger them against the colour chain.
			AnimateCrateReward2();

			float theta = 0.032f;
			float duration = 140;

			// The lid oscillates between its Y and 3 units above it, every 80, until it is
			// cancelled below.
			lidTo = crate.lid.Y;
			lidShake = Tweener
			.TweenTo(crate.lid, _ => crate.lid.Y, crate.lid.Y - 3, 80, 0)
			.AutoReverse().RepeatForever();

			// The shake tilts to -0.032 radians over 70, swings to +0.032 and back over 140 for 13
			// repeats, then returns to 0 over 70.
			Tweener.TweenTo(crate, _ => crate.Rotation, -theta, duration * 0.5f, 0)
				.Easing(EasingFunctions.QuadraticOut)
				.OnEnd(() =>
				{
					Tweener.TweenTo(crate, _ => crate.Rotation, theta, duration, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.AutoReverse()
					.Repeat(13)
					.OnEnd(() =>
					{
						Tweener.TweenTo(crate, _ => crate.Rotation, 0, duration * 0.5f, 0)
						.Easing(EasingFunctions.QuadraticIn)
						.OnEnd(() =>
						{
							// The jitter is cancelled only once the crate is level again, and the
							// lid Y is reset to the value saved before it began.
							lidShake.Cancel();
							crate.lid.Y = lidTo;
						});
					});
				});

			AnimateRed();
		}

		/// <summary>
		/// The first of three identical stages: the lock's red layer fades to 0.8 over 620 after a
		/// delay of 120, and as it begins the trunk's red layer fades to 1 over 440 after 60.
		/// </summary>
		public void AnimateRed()
		{
			crate.lootLockRed.Alpha = 0;
			Tweener
			.TweenTo(crate.lootLockRed, _ => crate.lootLockRed.Alpha, 0.8f, 620, 120)
			.Easing(EasingFunctions.QuadraticInOut)
			.OnBegin(() =>
			{
				crate.lootLockRed.Visible = true;

				crate.trunkRed.Alpha = 0;
				Tweener
				.TweenTo(crate.trunkRed, _ => crate.trunkRed.Alpha, 1, 440, 60)
				.Easing(EasingFunctions.CubicInOut)
				.OnBegin(() =>
				{
					crate.trunkRed.Visible = true;
				})
				.OnEnd(() =>
				{

				});
			})
			.OnEnd(() =>
			{
				// Green starts only when the red lock fade ends, so each stage takes 740 before
				// the next one begins.
				AnimateGreen();
			});
		}

		/// <summary>
		/// Same pattern as AnimateRed with the green layers; it chains to AnimateBlue.
		/// </summary>
		public void AnimateGreen()
		{
			crate.lootLockGreen.Alpha = 0;
			Tweener
			.TweenTo(crate.lootLockGreen, _ => crate.lootLockGreen.Alpha, 0.8f, 620, 120)
			.Easing(EasingFunctions.QuadraticInOut)
			.OnBegin(() =>
			{
				crate.lootLockGreen.Visible = true;

				crate.trunkGreen.Alpha = 0;
				Tweener
				.TweenTo(crate.trunkGreen, _ => crate.trunkGreen.Alpha, 1, 440, 60)
				.Easing(EasingFunctions.CubicInOut)
				.OnBegin(() =>
				{
					crate.trunkGreen.Visible = true;
				})
				.OnEnd(() =>
				{

				});
			})
			.OnEnd(() =>
			{
				AnimateBlue();
			});
		}

		/// <summary>
		/// Same pattern with the blue layers; its end starts the lock spin and the crate burst.
		/// </summary>
		public void AnimateBlue()
		{
			crate.lootLockBlue.Alpha = 0;
			Tweener
			.TweenTo(crate.lootLockBlue, _ => crate.lootLockBlue.Alpha, 0.8f, 620, 120)
			.Easing(EasingFunctions.QuadraticInOut)
			.OnBegin(() =>
			{
				crate.lootLockBlue.Visible = true;

				crate.trunkBlue.Alpha = 0;
				Tweener
				.TweenTo(crate.trunkBlue, _ => crate.trunkBlue.Alpha, 1, 440, 60)
				.Easing(EasingFunctions.CubicInOut)
				.OnBegin(() =>
				{
					crate.trunkBlue.Visible = true;
				})
				.OnEnd(() =>
				{

				});
			})
			.OnEnd(() =>
			{
				AnimateLockSpinAndPop();
			});
		}

		/// <summary>
		/// Spins the lock, pops it, and then bursts the crate open with nested callbacks, so each
		/// step waits for the one before it.
		/// </summary>
		public void AnimateLockSpinAndPop()
		{
			// A target of 8π radians is four full turns, spread over 840 after a delay of 100.
			Tweener.TweenTo(crate.lootLock, _ => crate.lootLock.Rotation, (float)Math.PI * 8, 840, 100)
			.Easing(EasingFunctions.QuadraticInOut)
			.OnBegin(() =>
			{
				float duration = 780;
				// The local named duration is passed as the delay here: the lock grows to 1.16
				// over 340 after waiting 780.
				Tweener.TweenTo(crate.lootLock, _ => crate.lootLock.Scale, new Vector2(1.16f), 340, duration)
				.Easing(EasingFunctions.BackOut)
				.OnEnd(() =>
				{
					// After the lock pop, the lid shrinks to 0.84 over 320 after 100; its start
					// launches the lid lift, the flashes, the trunk drop and the opening sound
					// together.
					Tweener.TweenTo(crate.lid, _ => crate.lid.Scale, new Vector2(0.84f), 320, 100)
					.Easing(EasingFunctions.CubicIn)
					.OnBegin(() =>
					{
						// The lid rises 300 from wherever it is at this moment, with the same
						// duration and easing as its shrink.
						Tweener.TweenTo(crate.lid, _ => crate.lid.Y, crate.lid.Y - 300, 320, 0)
						.Easing(EasingFunctions.CubicIn);

						// The overlay is made visible at a near-zero alpha, fades up to 1 over
						// 440, then fades to 0 over 1000 after 340 and is hidden.
						overlay.Alpha = 0.01f;
						overlay.Visible = true;
						Tweener.TweenTo(overlay, _ => overlay.Alpha, 1, 440, 0)
						.Easing(EasingFunctions.CubicInOut)
						.OnBegin(() =>
						{
							overlay.Visible = true;
						})
						.OnEnd(() =>
						{
							Tweener.TweenTo(overlay, _ => overlay.Alpha, 0, 1000, 340)
							.Easing(EasingFunctions.QuadraticInOut)
							.OnEnd(() =>
							{
								overlay.Visible = false;
							});
						});

						// The additive copy fades out from its current alpha over 1320 after 440,
						// and is shown only for the length of that fade.
						Tweener.TweenTo(overlayEffect, _ => overlayEffect.Alpha, 0, 1320, 440)
						.Easing(EasingFunctions.QuadraticInOut)
						.OnBegin(() =>
						{
							overlayEffect.Visible = true;
						})
						.OnEnd(() =>
						{
							overlayEffect.Visible = false;
						});

						// The trunk shrinks to 0.8 and drops to local (0, 400) over 320, then is
						// hidden; the lid is hidden when its own shrink ends.
						Tweener.TweenTo(crate.trunk, _ => crate.trunk.Scale, new Vector2(0.8f), 320, 40)
						.Easing(EasingFunctions.CubicIn)
					   .OnBegin(() =>
						{
							Tweener.TweenTo(crate.trunk, _ => crate.trunk.Position, new Vector2(0, 400), 320, 0)
							.Easing(EasingFunctions.CubicIn);
						})
						.OnEnd(() =>
						{
							crate.trunk.Visible = false;
						});

						Audio.PlayOneShot("sfx_ui_lootbox_opening_00");
					})
					.OnEnd(() =>
					{
						crate.lid.Visible = false;
					});
				});
			});
		}

		/// <summary>
		/// Reveals three rewards one after another, with delays of 400, 800 and 1200, and then the
		/// robot after 3900; it also starts the float sound loop and the robot's happy reaction.
		/// </summary>
		public void AnimateCrateReward2()
		{
			AssetManager assets = Game.Instance.Assets;

			int gameWidth = Game.Instance.VirtualScreenDimensions.Width;
			int gameHeight = Game.Instance.VirtualScreenDimensions.Height;

			// Reward C uses upgrades[2] and rests 180 to the right of centre; B uses [1] and sits
			// on the left, and A uses [0] and sits 100 above centre.
			var rewardC = new LootReward("gekko", upgrades[2], Tweener);
			rewardC.SetPosition(gameWidth * 0.5f + 180, gameHeight * 0.5f);
			rewardC.Visible = false;
			AddChild(rewardC);

			var emitterC = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));
			// Each reward gets its own emitter from the same particle config and texture; it is
			// added to emitters so Update steps it.
			rewardC.emitter = new Emitter(particleLayer, new TextureRegion2D[]{ assets.GetTextureRegion("particle_magic_dust_particle_00") }, emitterC);
			emitters.Add(rewardC.emitter);

			rewardC.SetScale(0);
			// The pop-in grows the reward to 0.6 over 400; while it begins, the emitter is
			// switched on and placed on the reward.
			Tweener.TweenTo(rewardC, _ => rewardC.Scale, new Vector2(0.6f), 400, 400)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					rewardC.Visible = true;
					rewardC.emitter.Emit = true;
					rewardC.emitter.UpdateOwnerPos(rewardC.X, rewardC.Y);

					// The resting slot is saved, the reward jumps to 100 below centre, and it
					// slides back to the slot over 400, which is the same length as the scale
					// tween.
					Vector2 position = rewardC.Position;

					rewardC.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f + 100);
					Tweener.TweenTo(rewardC, _ => rewardC.Position, position, 400, 0)
					.Easing(EasingFunctions.CubicOut);
				})
				.OnUpdate(() =>
				{
					// During the pop-in, each update of the scale tween moves the emitter to the
					// reward's current position, so the particles trail the slide.
					rewardC.emitter.UpdateOwnerPos(rewardC.X, rewardC.Y);
				})
				.OnEnd(() =>
				{
					// After the pop-in, the reward's icon pops from scale 0 to 1 over 240 and is
					// shown as it begins.
					rewardC.icon.SetScale(0);
					Tweener.TweenTo(rewardC.icon, _ => rewardC.icon.Scale, new Vector2(1), 240, 0)
					.Easing(EasingFunctions.BackOut)
					.OnBegin(() =>
					{
						rewardC.icon.Visible = true;
					});

					// The Y captured here is the resting slot, so the reward bobs between it and
					// 16 below, 1400 each way, forever.
					Tweener.TweenTo(rewardC, _ => rewardC.Y, rewardC.Y + 16, 1400, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.RepeatForever()
					.AutoReverse();
				});

			var rewardB = new LootReward("owlette", upgrades[1], Tweener);
			rewardB.SetPosition(gameWidth * 0.5f - 180, gameHeight * 0.5f);
			rewardB.Visible = false;
			AddChild(rewardB);

			var emitterB = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));
			rewardB.emitter = new Emitter(particleLayer, new TextureRegion2D[] { assets.GetTextureRegion("particle_magic_dust_particle_00") }, emitterB);
			emitters.Add(rewardB.emitter);

			rewardB.SetScale(0);
			// Same reveal as reward C, but delayed 800 so it follows C.
			Tweener.TweenTo(rewardB, _ => rewardB.Scale, new Vector2(0.6f), 400, 800)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					rewardB.Visible = true;
					rewardB.emitter.Emit = true;
					rewardB.emitter.UpdateOwnerPos(rewardB.X, rewardB.Y);

					Vector2 position = rewardB.Position;

					rewardB.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f + 100);
					Tweener.TweenTo(rewardB, _ => rewardB.Position, position, 400, 0)
					.Easing(EasingFunctions.CubicOut);
				})
				.OnUpdate(() =>
				{
					rewardB.emitter.UpdateOwnerPos(rewardB.X, rewardB.Y);
				})
				.OnEnd(() =>
				{
					rewardB.icon.SetScale(0);
					Tweener.TweenTo(rewardB.icon, _ => rewardB.icon.Scale, new Vector2(1), 240, 0)
					.Easing(EasingFunctions.BackOut)
					.OnBegin(() =>
					{
						rewardB.icon.Visible = true;
					});

					Tweener.TweenTo(rewardB, _ => rewardB.Y, rewardB.Y + 16, 1400, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.RepeatForever()
					.AutoReverse();
				});

			var rewardA = new LootReward("catboy", upgrades[0], Tweener);
			rewardA.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f - 100);
			rewardA.Visible = false;
			AddChild(rewardA);

			var emitterA = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));
			rewardA.emitter = new Emitter(particleLayer, new TextureRegion2D[] { assets.GetTextureRegion("particle_magic_dust_particle_00") }, emitterA);
			emitters.Add(rewardA.emitter);

			rewardA.SetScale(0);
			// Same reveal, delayed 1200, so A is the last of the three.
			Tweener.TweenTo(rewardA, _ => rewardA.Scale, new Vector2(0.6f), 400, 1200)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					rewardA.Visible = true;
					rewardA.emitter.Emit = true;
					rewardA.emitter.UpdateOwnerPos(rewardA.X, rewardA.Y);

					Vector2 position = rewardA.Position;

					rewardA.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f + 100);
					Tweener.TweenTo(rewardA, _ => rewardA.Position, position, 400, 0)
					.Easing(EasingFunctions.CubicOut);
				})
				.OnUpdate(() =>
				{
					rewardA.emitter.UpdateOwnerPos(rewardA.X, rewardA.Y);
				})
				.OnEnd(() =>
				{
					rewardA.icon.SetScale(0);
					Tweener.TweenTo(rewardA.icon, _ => rewardA.icon.Scale, new Vector2(1), 240, 0)
					.Easing(EasingFunctions.BackOut)
					.OnBegin(() =>
					{
						rewardA.icon.Visible = true;
					});

					Tweener.TweenTo(rewardA, _ => rewardA.Y, rewardA.Y + 16, 1400, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.RepeatForever()
					.AutoReverse();
				});

			robot.SetScale(0);
			// The robot scales up over 520 after a delay of 3900, rising 240 units into its spot
			// over 640; when the scale tween ends it calls Open.
			Tweener.TweenTo(robot, _ => robot.Scale, new Vector2(1), 520, 3900)
			.Easing(EasingFunctions.QuadraticOut)
			.OnBegin(() =>
			{
				robot.Visible = true;

				Vector2 position = robot.Position;

				robot.SetPosition(position.X, position.Y + 240);
				Tweener.TweenTo(robot, _ => robot.Position, position, 640, 0)
				.Easing(EasingFunctions.CubicOut);
			})
			.OnEnd(() =>
			{
				robot.Open();
			});

			// The loop is kept in a field so Destroy can stop it; each call of a reward method
			// replaces that field with the newly started sound.
			lootFloatSFX = Audio.PlaySound("sfx_lootbox_icons_float_loop_00", true);

			// Runs the robot's happy reaction and its sound after a delay of 1, through
			// Utils.Delay rather than the Tweener.
			Utils.Delay(1, () =>
			{
				robot.Happy();
				Audio.PlayOneShot("sfx_pjrobot_reaction_happy_00");
			});
		}

		/// <summary>
		/// Builds the same three rewards, emitters, sound and robot reaction as
		/// AnimateCrateReward2, but all three rewards start after the same delay of 400 and the
		/// robot starts with no delay.
		/// </summary>
		public void AnimateCrateReware()
		{
			AssetManager assets = Game.Instance.Assets;

			int gameWidth = Game.Instance.VirtualScreenDimensions.Width;
			int gameHeight = Game.Instance.VirtualScreenDimensions.Height;

			var rewardC = new LootReward("gekko", upgrades[2], Tweener);
			rewardC.SetPosition(gameWidth * 0.5f + 180, gameHeight * 0.5f);
			rewardC.Visible = false;
			AddChild(rewardC);

			var emitterC = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));
			rewardC.emitter = new Emitter(particleLayer, new TextureRegion2D[] { assets.GetTextureRegion("particle_magic_dust_particle_00") }, emitterC);
			emitters.Add(rewardC.emitter);

			rewardC.SetScale(0);
			Tweener.TweenTo(rewardC, _ => rewardC.Scale, new Vector2(0.6f), 400, 400)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					rewardC.Visible = true;
					rewardC.emitter.Emit = true;
					rewardC.emitter.UpdateOwnerPos(rewardC.X, rewardC.Y);

					Vector2 position = rewardC.Position;

					rewardC.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f + 100);
					Tweener.TweenTo(rewardC, _ => rewardC.Position, position, 400, 0)
					.Easing(EasingFunctions.CubicOut);
				})
				.OnUpdate(() =>
				{
					rewardC.emitter.UpdateOwnerPos(rewardC.X, rewardC.Y);
				})
				.OnEnd(() =>
				{
					rewardC.icon.SetScale(0);
					Tweener.TweenTo(rewardC.icon, _ => rewardC.icon.Scale, new Vector2(1), 240, 0)
					.Easing(EasingFunctions.BackOut)
					.OnBegin(() =>
					{
						rewardC.icon.Visible = true;
					});

					Tweener.TweenTo(rewardC, _ => rewardC.Y, rewardC.Y + 16, 1400, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.RepeatForever()
					.AutoReverse();
				});

			var rewardB = new LootReward("owlette", upgrades[1], Tweener);
			rewardB.SetPosition(gameWidth * 0.5f - 180, gameHeight * 0.5f);
			rewardB.Visible = false;
			AddChild(rewardB);

			var emitterB = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));
			rewardB.emitter = new Emitter(particleLayer, new TextureRegion2D[] { assets.GetTextureRegion("particle_magic_dust_particle_00") }, emitterB);
			emitters.Add(rewardB.emitter);

			rewardB.SetScale(0);
			Tweener.TweenTo(rewardB, _ => rewardB.Scale, new Vector2(0.6f), 400, 400)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					rewardB.Visible = true;
					rewardB.emitter.Emit = true;
					rewardB.emitter.UpdateOwnerPos(rewardB.X, rewardB.Y);

					Vector2 position = rewardB.Position;

					rewardB.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f + 100);
					Tweener.TweenTo(rewardB, _ => rewardB.Position, position, 400, 0)
					.Easing(EasingFunctions.CubicOut);
				})
				.OnUpdate(() =>
				{
					rewardB.emitter.UpdateOwnerPos(rewardB.X, rewardB.Y);
				})
				.OnEnd(() =>
				{
					rewardB.icon.SetScale(0);
					Tweener.TweenTo(rewardB.icon, _ => rewardB.icon.Scale, new Vector2(1), 240, 0)
					.Easing(EasingFunctions.BackOut)
					.OnBegin(() =>
					{
						rewardB.icon.Visible = true;
					});

					Tweener.TweenTo(rewardB, _ => rewardB.Y, rewardB.Y + 16, 1400, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.RepeatForever()
					.AutoReverse();
				});

			var rewardA = new LootReward("catboy", upgrades[0], Tweener);
			rewardA.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f - 100);
			rewardA.Visible = false;
			AddChild(rewardA);

			var emitterA = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));
			rewardA.emitter = new Emitter(particleLayer, new TextureRegion2D[] { assets.GetTextureRegion("particle_magic_dust_particle_00") }, emitterA);
			emitters.Add(rewardA.emitter);

			rewardA.SetScale(0);
			Tweener.TweenTo(rewardA, _ => rewardA.Scale, new Vector2(0.6f), 400, 400)
				.Easing(EasingFunctions.BackOut)
				.OnBegin(() =>
				{
					rewardA.Visible = true;
					rewardA.emitter.Emit = true;
					rewardA.emitter.UpdateOwnerPos(rewardA.X, rewardA.Y);

					Vector2 position = rewardA.Position;

					rewardA.SetPosition(gameWidth * 0.5f, gameHeight * 0.5f + 100);
					Tweener.TweenTo(rewardA, _ => rewardA.Position, position, 400, 0)
					.Easing(EasingFunctions.CubicOut);
				})
				.OnUpdate(() =>
				{
					rewardA.emitter.UpdateOwnerPos(rewardA.X, rewardA.Y);
				})
				.OnEnd(() =>
				{
					rewardA.icon.SetScale(0);
					Tweener.TweenTo(rewardA.icon, _ => rewardA.icon.Scale, new Vector2(1), 240, 0)
					.Easing(EasingFunctions.BackOut)
					.OnBegin(() =>
					{
						rewardA.icon.Visible = true;
					});

					Tweener.TweenTo(rewardA, _ => rewardA.Y, rewardA.Y + 16, 1400, 0)
					.Easing(EasingFunctions.QuadraticInOut)
					.RepeatForever()
					.AutoReverse();
				});

			robot.SetScale(0);
			Tweener.TweenTo(robot, _ => robot.Scale, new Vector2(1), 520, 0)
			.Easing(EasingFunctions.QuadraticOut)
			.OnBegin(() =>
			{
				robot.Visible = true;

				Vector2 position = robot.Position;

				robot.SetPosition(position.X, position.Y + 240);
				Tweener.TweenTo(robot, _ => robot.Position, position, 640, 0)
				.Easing(EasingFunctions.CubicOut);
			})
			.OnEnd(() =>
			{
				robot.Open();
			});

			lootFloatSFX = Audio.PlaySound("sfx_lootbox_icons_float_loop_00", true);

			Utils.Delay(1, () =>
			{
				robot.Happy();
				Audio.PlayOneShot("sfx_pjrobot_reaction_happy_00");
			});
		}

		/// <summary>
		/// After the base teardown, stops the float loop if a reward method started one.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();

			if (lootFloatSFX != null)
				lootFloatSFX.Stop();
		}

		/// <summary>
		/// Shared by the home button's click, Back on the keyboard and the home route; it
		/// dispatches the home signal with this scene as the argument.
		/// </summary>
		public void OnHomeButtonClick(object sender, EventArgs e)
		{
			Signals.home.Dispatch(new SceneEventArgs(this));
		}
	}
}
