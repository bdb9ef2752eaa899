/*
 * Builds and runs the opening menu scene. The constructor creates the background, star particles,
 * title, logo, characters, crystals and two buttons, and most of them start hidden; AnimateIn then
 * runs staggered tweens that reveal them. Each frame, Update advances the Spine characters, the
 * robot and the emitter, then polls the gamepad and keyboard to move between button layers or
 * confirm. The play button ends the scene and dispatches next, and settings dispatches previous.
 * playButtonTween is shared pulse state: it is cancelled before every layer change and restarted
 * only when ButtonLayerIndex is 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELLEVIO.Core;
using WELLEVIO.Particles;

namespace WELLEVIO
{
    public class SplashScene : BaseScene
    {
        #region Private

        private Sprite background;
        private Sprite logo;
        private Sprite title;
        private Sprite crystal1;
        private Sprite crystal2;
        private Sprite overlay1;
        private Sprite overlay2;
        /// <summary>
        /// Each Spine sits inside its own container, so entrance tweens can scale and move the
        /// container while the Spine keeps its own offset and scale.
        /// </summary>
        private Container owletteContainer;
        private Container catboyContainer;
        private Container gekkoContainer;
        private Spine owlette;
        private Spine catboy;
        private Spine gekko;
        private RobotAI robot;
        private Sprite lunagirl;
        private Button playButton;
        private Button settingsButton;
        private Emitter starEmitter;
        /// <summary>
        /// Looping scale pulse that marks the play button as focused for gamepad or keyboard
        /// navigation; null while no pulse runs.
        /// </summary>
        private Tween playButtonTween;

        #endregion

        #region Construction

        /// <summary>
        /// Elements created with Visible = false stay hidden until the OnBegin of their tween in
        /// AnimateIn; the background and crystals show at once.
        /// </summary>
        public SplashScene()
        {
            //Cache some values
            var assets = Game.Instance.Assets;
            // Layout uses virtual screen units, so with a width of 1920 catboy sits at x 960 and
            // the crystals at x 480 and 1440.
            var screenWidth = Game.Instance.VirtualScreenDimensions.Width;
            var screenHeight = Game.Instance.VirtualScreenDimensions.Height;

            //Add background
            background = new Sprite(assets.GetTextureRegion("ui_bg_menu_splash_1x")) { Width = screenWidth, Height = screenHeight };
            AddChild(background);

            //Add container for FX
            var fxContainer = new Container();
            AddChild(fxContainer);

            //Add star emitter
            var starEmitterConfig = new EmitterConfig(assets.GetJson("particle_stars_menu_background_00"));
            // Particles are parented to fxContainer and use the five star regions, with behaviour
            // read from the JSON config.
            starEmitter = new Emitter(fxContainer, new TextureRegion2D[] {
                assets.GetTextureRegion("particle_twinkle_star_menu_bg_01"),
                assets.GetTextureRegion("particle_twinkle_star_menu_bg_02"),
                assets.GetTextureRegion("particle_twinkle_star_menu_bg_03"),
                assets.GetTextureRegion("particle_twinkle_star_menu_bg_04"),
                assets.GetTextureRegion("particle_twinkle_star_menu_bg_05")
            }, starEmitterConfig);
            // The spawn area uses the real window client bounds rather than the virtual size,
            // starting at the left edge and covering the top half; a 1280x720 window gives a
            // 1280x360 area.
            starEmitter.spawnRect = new Rectangle(Game.Instance.GetLeftEdge(), 0, Game.Instance.Window.ClientBounds.Width, (int)(Game.Instance.Window.ClientBounds.Height * 0.50f));
            // Emission is switched on here, but particles only advance when Update calls
            // starEmitter.Update.
            starEmitter.Emit = true;

            //Add title
            title = new Sprite(assets.GetTextureRegion("game_title_" + Game.Instance.Common.language)) { Position = new Vector2(screenWidth * 0.5f, 200f), Anchor = new Vector2(0.5f, 0.5f), Visible = false };
            AddChild(title);

            //Add logo
            logo = new Sprite(assets.GetTextureRegion("pj_masks_logo_en")) { Position = new Vector2(screenWidth * 0.5f, 80f), Anchor = new Vector2(0.5f, 0.5f), Visible = false };
            AddChild(logo);

            //Add lunagirl
            lunagirl = new Sprite(assets.GetTextureRegion("lunagirl_splash")) { Position = new Vector2(screenWidth * 0.5f + 380f, 180f), Anchor = new Vector2(0.5f, 0.5f), Visible = false };
            AddChild(lunagirl);

            //Add robot
            robot = new RobotAI()
            {
                Position = new Vector2(screenWidth * 0.5f - 400f, 520f),
                Scale = new Vector2(0.84f, 0.84f),
                Visible = false,
                PlaySounds = false
            };
            AddChild(robot);

            //Add owlette
            owletteContainer = new Container()
            {
                Position = new Vector2(screenWidth * 0.5f + 140f, 680f),
                Visible = false
            };
            AddChild(owletteContainer);

            // All three characters load the same Spine data and differ only by skin, container
            // position and scale.
            owlette = new Spine(assets.GetSpineData("char_select_0.4x"));
            owlette.Skeleton.SetSkin("owlette");
            owlette.State.SetAnimation(0, "idle", true);
            // Sets a 0.2 blend time for any later animation change on this skeleton.
            owlette.StateData.DefaultMix = 0.2f;
            // Offsets the skeleton 48 units up inside its container, so the container position
            // acts as the reference point.
            owlette.SetPosition(0, -48);
            owlette.SetScale(0.28f);
            // Advances the idle loop by a random amount up to 10000, so the three characters do
            // not animate in step.
            owlette.Update(Mathf.Random(0f, 10000f));
            owletteContainer.AddChild(owlette);

            //Add catboy
            catboyContainer = new Container()
            {
                Position = new Vector2(screenWidth * 0.5f, 700f),
                Visible = false
            };
            AddChild(catboyContainer);

            catboy = new Spine(assets.GetSpineData("char_select_0.4x"));
            catboy.Skeleton.SetSkin("catboy");
            catboy.State.SetAnimation(0, "idle", true);
            catboy.StateData.DefaultMix = 0.2f;
            catboy.SetPosition(0, -48);
            catboy.SetScale(0.32f);
            catboy.Update(Mathf.Random(0f, 10000f));
            catboyContainer.AddChild(catboy);

            //Add gekko
            gekkoContainer = new Container()
            {
                Position = new Vector2(screenWidth * 0.5f - 180f, 720f),
                Visible = false
            };
            AddChild(gekkoContainer);

            gekko = new Spine(assets.GetSpineData("char_select_0.4x"));
            gekko.Skeleton.SetSkin("gekko");
            gekko.State.SetAnimation(0, "idle", true);
            gekko.StateData.DefaultMix = 0.2f;
            gekko.SetPosition(0, -48);
            gekko.SetScale(0.34f);
            gekko.Update(Mathf.Random(0f, 10000f));
            gekkoContainer.AddChild(gekko);

            //Add crystals
            crystal1 = new Sprite(assets.GetTextureRegion("crystal_splash")) { Position = new Vector2(screenWidth * 0.5f - 480f, 560f), Anchor = new Vector2(0.5f, 1f) };
            AddChild(crystal1);

            // A second copy of the crystal, drawn additively at 0.34 alpha as a child of crystal1,
            // so it moves with crystal1; AnimateIn pulses its alpha.
            overlay1 = new Sprite(assets.GetTextureRegion("crystal_splash")) { Anchor = new Vector2(0.5f, 1f), Alpha = 0.34f };
            overlay1.Material.blendState = BlendState.Additive;
            crystal1.AddChild(overlay1);

            crystal2 = new Sprite(assets.GetTextureRegion("crystal_splash")) { Position = new Vector2(screenWidth * 0.5f + 480f, 560f), Anchor = new Vector2(0.5f, 1f) };
            AddChild(crystal2);

            overlay2 = new Sprite(assets.GetTextureRegion("crystal_splash")) { Anchor = new Vector2(0.5f, 1f), Alpha = 0.34f };
            overlay2.Material.blendState = BlendState.Additive;
            crystal2.AddChild(overlay2);

            //Add play button
            playButton = new Button(
                assets.GetTextureRegion("btn_primary_large_out"),
                assets.GetTextureRegion("btn_primary_large_over"),
                assets.GetTextureRegion("btn_primary_large_down"),
                assets.GetTextureRegion("icon_primary_large_play")
            )
            {
                Position = new Vector2(screenWidth * 0.5f, 580f),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
            };
            AddChild(playButton);
            // Play leads to End, which dispatches the next signal.
            playButton.Signals.Click.Add(delegate (object sender, EventArgs e)
            {
                End();
            });

            //Add settings button
            settingsButton = new Button(
                assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_settings")
            )
            {
                Position = new Vector2(Game.Instance.GetRightEdge() - 80, 80f),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
            };
            AddChild(settingsButton);
            settingsButton.Signals.Click.Add(delegate (object sender, EventArgs e)
            {
                OnSettingsButtonClick();
            });

            //Add button layers
            buttonLayers.Add(new ButtonLayer(playButton));
            buttonLayers.Add(new ButtonLayer(settingsButton));
        }

        #endregion

        #region Init

        public override void Init()
        {
            base.Init();
        }

        #endregion

        #region Destroy

        public override void Destroy()
        {
            base.Destroy();
        }

        #endregion

        #region Update

        /// <summary>
        /// Advances the Spines, robot and emitter by deltaTime, then polls input.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            owlette.Update(deltaTime);
            catboy.Update(deltaTime);
            gekko.Update(deltaTime);
            robot.Update(deltaTime);

            starEmitter.Update(deltaTime);

            UpdateInput();
        }

        /// <summary>
        /// Input acts on release, so it fires when the previous frame had the button down and this
        /// frame has it up. Holding a button fires once, on let-go.
        /// </summary>
        public void UpdateInput()
        {
            // The previous state must be shifted before the new state is read, or the release edge
            // could never be seen.
            lastFrameGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState(PlayerIndex.One);

            if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed && currentGamePadState.Buttons.A == ButtonState.Released)
            {
                GamePadConfirm();
            }
            if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Up == ButtonState.Released)
                {
                    // Up raises the index and Down lowers it. Any running pulse is cancelled and
                    // the scale reset to 1, so the button is not frozen mid-pulse. For example,
                    // going from the settings layer (1) back down to 0 starts the pulse again.
                    ButtonLayerIndex++;
                    if (playButtonTween != null)
                    {
                        playButtonTween.Cancel();
                        playButtonTween = null;
                        playButton.SetScale(1f);
                    }
                    if (ButtonLayerIndex == 0)
                    {
                        // Grows the button to 1.24 and back over 800 per half-cycle, repeating
                        // until it is cancelled.
                        playButtonTween = Tweener.TweenTo(playButton, (a) => a.Scale, new Vector2(1.24f), 800).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
                    }
                }
            }
            if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Down == ButtonState.Released)
                {
                    ButtonLayerIndex--;
                    if (playButtonTween != null)
                    {
                        playButtonTween.Cancel();
                        playButtonTween = null;
                        playButton.SetScale(1f);
                    }
                    if (ButtonLayerIndex == 0)
                    {
                        playButtonTween = Tweener.TweenTo(playButton, (a) => a.Scale, new Vector2(1.24f), 800).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
                    }
                }
            }

            // Keyboard input mirrors the gamepad: Enter works like A, and Up and Down work like
            // the DPad.
            var keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
            {
                GamePadConfirm();
            }
            if (keyboardState.IsKeyUp(Keys.Up) && lastKeyboardState.IsKeyDown(Keys.Up))
            {
                ButtonLayerIndex++;
                if (playButtonTween != null)
                {
                    playButtonTween.Cancel();
                    playButtonTween = null;
                    playButton.SetScale(1f);
                }
                if (ButtonLayerIndex == 0)
                {
                    playButtonTween = Tweener.TweenTo(playButton, (a) => a.Scale, new Vector2(1.24f), 800).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
                }
            }
            if (keyboardState.IsKeyUp(Keys.Down) && lastKeyboardState.IsKeyDown(Keys.Down))
            {

                ButtonLayerIndex--;
                if (playButtonTween != null)
                {
                    playButtonTween.Cancel();
                    playButtonTween = null;
                    playButton.SetScale(1f);
                }
                if (ButtonLayerIndex == 0)
                {
                    playButtonTween = Tweener.TweenTo(playButton, (a) => a.Scale, new Vector2(1.24f), 800).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
                }
            }

            // Stored last so the next frame compares against this frame's keys.
            lastKeyboardState = keyboardState;
        }

#endregion

#region Show, Appear

        /// <summary>
        /// Re-enables both buttons, which OnSettingsButtonClick disables, so they respond again
        /// when the scene is shown again.
        /// </summary>
        public override void Show()
        {
            base.Show();

            //Enable buttons
            playButton.Enabled = true;
            settingsButton.Enabled = true;

            if (Utils.Device.FireTV)
            {
                // With no mouse on this device, the current button is given its hover state so
                // that focus is visible.
                currentButton.OnMouseOver(new InteractionData());
            }
            if (Utils.Device.FireTV)
            {
                // Clears MonoGameAndroidGameView.PreventDefaultBack while this scene is showing.
                MonoGameAndroidGameView.PreventDefaultBack = false;
            }
        }

        /// <summary>
        /// Voice lines start 1 s after Appear, and only if the saved playVo setting is on; the
        /// second call comes 2 s later, 3 s after Appear, with two names passed together.
        /// </summary>
        public override void Appear()
        {
            base.Appear();

            //Play VO
            Utils.Delay(1f, () =>
            {
                if (Game.Instance.Common.save.playVo)
                {
                    Audio.PlayVO("vo_en_midaro_00");

                    Utils.Delay(2f, () =>
                    {
                        Audio.PlayVO(new string[] { "vo_rg_splash_001_narrator_02b", "vo_rg_splash_002_narrator_01a" });
                    });
                }
            });
        }

#endregion

#region AnimateIn

        /// <summary>
        /// Entrance timeline by delay: logo 320, catboy 320, owlette 520, lunagirl 640, title 660,
        /// gekko 720, robot 800, settings 1040 and play 1240. The play button finishes at 1580.
        /// </summary>
        public override void AnimateIn(AnimateDelegate callback = null)
        {
            //Animate catboy
            AnimateCharacterIn(catboyContainer, 320f);

            //Animate owlette
            AnimateCharacterIn(owletteContainer, 520f);

            //Animate gekko
            AnimateCharacterIn(gekkoContainer, 720f);

            //Animate lunagirl
            AnimateLunagirlIn();

            //Animate robot
            AnimateRobotIn();

            //Animate crystal1
            Tweener.TweenTo<Sprite, float>(crystal1, (a) => a.Position.Y, crystal1.Position.Y + 20f, 1400f).Easing(EasingFunctions.QuadraticInOut).RepeatForever().AutoReverse().OnBegin(()=>{
                Tweener.TweenTo<Sprite, float>(overlay1, o => o.Alpha, 0.1f, 840f).Easing(EasingFunctions.QuadraticInOut).RepeatForever().AutoReverse();
            });

            //Animate crystal2
            Tweener.TweenTo<Sprite, float>(crystal2, (a) => a.Position.Y, crystal1.Position.Y + 20f, 1400f, delay : 340f).Easing(EasingFunctions.QuadraticInOut).RepeatForever().AutoReverse().OnBegin(()=>{
                Tweener.TweenTo<Sprite, float>(overlay2, o => o.Alpha, 0.1f, 840f).Easing(EasingFunctions.QuadraticInOut).RepeatForever().AutoReverse();
            });

            //Animate logo
            AnimateLogoIn();

            //Animate title
            AnimateTitleIn();

            //Animate buttons
            settingsButton.SetScale(0f);
            Tweener.TweenTo<Button, Vector2>(settingsButton, (a) => a.Scale, new Vector2(1f), 340f, 1040f).Easing(EasingFunctions.BackOut).OnBegin(delegate ()
            {
                settingsButton.Visible = true;
            });

            playButton.SetScale(0f);
            Tweener.TweenTo<Button, Vector2>(playButton, (a) => a.Scale, new Vector2(1f), 340f, 1240f)
                .Easing(EasingFunctions.BackOut)
                .OnBegin(delegate ()
                {
                    playButton.Visible = true;
                })
                .OnEnd(delegate ()
                {
                    // Once the play button has landed, this device gets hover focus and the pulse,
                    // matching the rule that the starting layer is index 0.
                    if (Utils.Device.FireTV)
                    {
                        currentButton.OnMouseOver(new InteractionData());
                        playButtonTween = Tweener.TweenTo(playButton, (a) => a.Scale, new Vector2(1.24f), 800).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
                    }
                });
        }

        /// <summary>
        /// Scales the container from 0 to 1 over 440 after the delay. When that begins, the
        /// container jumps 480 left and 160 up and slides back over 460. The rest position is
        /// captured inside OnBegin, so catboy at (w/2, 700) starts from (w/2-480, 540).
        /// </summary>
        protected void AnimateCharacterIn(Container character, float delay = 0f)
        {
            character.Scale = new Vector2(0f, 0f);
            Tweener.TweenTo<Container, Vector2>(character, (a) => a.Scale, new Vector2(1f, 1f), 440f, delay).Easing(EasingFunctions.QuadraticInOut).OnBegin(delegate ()
            {
                character.Visible = true;
                var characterPosition = character.Position;
                character.Position = new Vector2(characterPosition.X - 480f, characterPosition.Y - 160f);
                Tweener.TweenTo<Container, Vector2>(character, (a) => a.Position, characterPosition, 460f).Easing(EasingFunctions.CubicInOut);
            });
        }

        /// <summary>
        /// Lunagirl scales in over 520 after 640 while sliding back from 160 to the right over 500.
        /// After that she hovers.
        /// </summary>
        protected void AnimateLunagirlIn()
        {
            lunagirl.Scale = new Vector2(0f, 0f);
            Tweener.TweenTo<Sprite, Vector2>(lunagirl, (a) => a.Scale, new Vector2(1f, 1f), 520f, 640f).OnBegin(delegate ()
            {
                lunagirl.Visible = true;
                var lunagirlPosition = lunagirl.Position;
                lunagirl.Position = new Vector2(lunagirlPosition.X + 160f, lunagirlPosition.Y);
                Tweener.TweenTo<Sprite, Vector2>(lunagirl, (a) => a.Position, lunagirlPosition, 500f).Easing(EasingFunctions.CubicInOut);
            }).OnEnd(delegate ()
            {
                // The position slide ends at 1140, before the scale tween ends at 1160, so Y is
                // read at its rest value; she then bobs 8 units down and back every 1000.
                Tweener.TweenTo<Sprite, float>(lunagirl, (a) => a.Position.Y, lunagirl.Position.Y + 8f, 1000f).Easing(EasingFunctions.QuadraticInOut).RepeatForever().AutoReverse();
            });
        }

        /// <summary>
        /// The robot drops from 240 above and 20 left, with the slide ending at 1440, and scales
        /// from 0 to 1, ending at 1320; Open is called once the scale tween ends.
        /// </summary>
        protected void AnimateRobotIn()
        {
            robot.Scale = new Vector2(0, 0);
            Tweener.TweenTo<RobotAI, Vector2>(robot, (a) => a.Scale, new Vector2(1f, 1f), 520f, 800f).Easing(EasingFunctions.QuadraticOut).OnBegin(delegate ()
            {
                robot.Visible = true;
                var robotPosition = robot.Position;
                robot.Position = new Vector2(robotPosition.X - 20f, robotPosition.Y - 240f);
                Tweener.TweenTo<RobotAI, Vector2>(robot, (a) => a.Position, robotPosition, 640f).Easing(EasingFunctions.CubicOut);
            }).OnEnd(delegate ()
            {
                robot.Open();
            });
        }

        protected void AnimateLogoIn()
        {
            // The rest position is copied before the logo is moved 120 up, then the logo slides
            // back from 320. Scaling runs separately from 560, so from 320 to 560 it is visible at
            // scale 0.2.
            var logoPosition = new Vector2(logo.Position.X, logo.Position.Y);
            logo.Position = new Vector2(logo.Position.X, logo.Position.Y - 120f);
            Tweener.TweenTo<Sprite, float>(logo, (a) => a.Position.Y, logoPosition.Y, 460, delay : 320).Easing(EasingFunctions.QuadraticInOut).OnBegin(delegate ()
            {
                logo.Visible = true;
            });

            logo.Scale = new Vector2(0.2f, 0.2f);
            Tweener.TweenTo<Sprite, Vector2>(logo, (a) => a.Scale, new Vector2(1f, 1f), 640, delay: 560).Easing(EasingFunctions.BackOut);
        }

        protected void AnimateTitleIn()
        {
            // Same slide as the logo, starting at 660. Because the scale starts at 0 and only
            // grows from 900, the title is visible but drawn at zero size until then.
            var titlePosition = new Vector2(title.Position.X, title.Position.Y);
            title.Position = new Vector2(title.Position.X, title.Position.Y - 120f);
            Tweener.TweenTo<Sprite, float>(title, (a) => a.Position.Y, titlePosition.Y, 460, delay: 660).Easing(EasingFunctions.QuadraticInOut).OnBegin(delegate ()
            {
                title.Visible = true;
            });

            title.Scale = new Vector2(0f, 0f);
            Tweener.TweenTo<Sprite, Vector2>(title, (a) => a.Scale, new Vector2(1f, 1f), 640, delay: 900).Easing(EasingFunctions.BackOut);
        }

        #endregion

        #region Handle input

        /// <summary>
        /// Without this call, the title keeps the language it had when the scene was constructed.
        /// </summary>
        public void OnLanguageChanged()
        {
            title.TextureRegion = Game.Instance.Assets.GetTextureRegion("game_title_" + Game.Instance.Common.language);
        }

        /// <summary>
        /// Both buttons are disabled so that no second click can fire while leaving; Show enables
        /// them again.
        /// </summary>
        public void OnSettingsButtonClick()
        {
            playButton.Enabled = false;
            settingsButton.Enabled = false;

            Signals.previous.Dispatch(new SceneEventArgs(this));
        }

        #endregion

        #region End

        /// <summary>
        /// Base End runs first, then the next signal carries this scene to its listener.
        /// </summary>
        public override void End()
        {
            base.End();

            Signals.next.Dispatch(new SceneEventArgs(this));
        }

        #endregion
    }
}
