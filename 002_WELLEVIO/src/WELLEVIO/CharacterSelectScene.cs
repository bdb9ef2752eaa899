/*
 * Runs the character selection screen: a stretched background, a character carousel, a stats panel
 * and home, settings, previous, next and play buttons. The carousel's animateBegin and animateEnd
 * hooks shrink the stats panel and then rebuild it from the saved progress of the character at the
 * carousel's index. Each frame, Update advances the carousel. After a short block that follows
 * Show, it maps gamepad and keyboard input onto the same click handlers or onto moves between
 * button layers. Play disables navigation, slides the chosen character off and dispatches the next
 * signal with its name once the slide ends, while home and settings dispatch the home and previous
 * signals.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace WELLEVIO
{
    public class CharacterSelectScene : WELLEVIO.Core.BaseScene
    {
        private Sprite background;
        private CharacterCarousel carousel;
        private Button nextButton;
        private Button previousButton;
        private Button playButton;
        private Button homeButton;
        private Button settingsButton;
        private StatsPanel statsPanel;
        private Tween statsScaleTween;

        public CharacterSelectScene()
        {
            var assets = Game.Instance.Assets;
            var vw = Game.Instance.VirtualScreenDimensions.Width;
            var vh = Game.Instance.VirtualScreenDimensions.Height;

            background = new Sprite(assets.GetTextureRegion("ui_bg_loot_1x"));
            // With the anchor at (0.5, 0), placing the sprite at half the virtual width and y 0
            // pins its top-center to the top-center of the screen, and the size below stretches it
            // to fill the virtual screen.
            background.SetPosition(vw * 0.5f, 0);
            background.SetAnchor(0.5f, 0);
            background.Width = vw;
            background.Height = vh;
            AddChild(background);

            carousel = new CharacterCarousel(null);
            carousel.SetPosition(vw * 0.5f, vh * 0.5f);
            AddChild(carousel);
            // These hooks keep the stats panel in step with the carousel: it shrinks when a spin
            // begins and regrows for the new index when the spin ends.
            carousel.animateBegin = OnCarouselBegin;
            carousel.animateEnd = OnCarouselEnd;

            statsPanel = new StatsPanel();
            statsPanel.SetPosition(vw * 0.5f + 220, 200);
            // Stays hidden until AnimateIn turns it on, so it never shows before the scene
            // animates in.
            statsPanel.Visible = false;
            AddChild(statsPanel);

            homeButton = new Button(
                assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_home"))
            {
                Position = new Vector2(Game.Instance.GetLeftEdge() + 100, 100),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            ((Button.ButtonSignalsObject)homeButton.Signals).Click.Add(OnHomeButtonClick);
            AddChild(homeButton);

            settingsButton = new Button(
                assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_settings"))
            {
                Position = new Vector2(Game.Instance.GetRightEdge() - 100, 100),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            AddChild(settingsButton);
            ((Button.ButtonSignalsObject)settingsButton.Signals).Click.Add((sender, e) => { OnSettingsButtonClick(); });

            // On FireTV the normal-state texture is TextureRegion2D.Empty, and only the over and
            // down textures are real. The horizontal inset depends on the window width: a
            // 1280-wide window puts the button 100 from the right edge, while 1400 or wider puts
            // it 200 away.
            nextButton = new Button(
                Utils.Device.FireTV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_next"))
            {
                Position = new Vector2(Game.Instance.GetRightEdge() - (Game.Instance.Window.ClientBounds.Width < 1400 ? 100 : 200), vh * 0.5f),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            ((Button.ButtonSignalsObject)nextButton.Signals).Click.Add(OnNextButtonClick);
            AddChild(nextButton);

            previousButton = new Button(
                Utils.Device.FireTV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_previous"))
            {
                Position = new Vector2(Game.Instance.GetLeftEdge() + (Game.Instance.Window.ClientBounds.Width < 1400 ? 100 : 200), vh * 0.5f),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            ((Button.ButtonSignalsObject)previousButton.Signals).Click.Add(OnPreviousButtonClick);
            AddChild(previousButton);

            playButton = new Button(
                assets.GetTextureRegion("btn_primary_large_out"),
                assets.GetTextureRegion("btn_primary_large_over"),
                assets.GetTextureRegion("btn_primary_large_down"),
                assets.GetTextureRegion("icon_primary_large_play"))
            {
                Position = new Vector2(vw * 0.5f, 560),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            ((Button.ButtonSignalsObject)playButton.Signals).Click.Add(OnPlayButtonClick);
            AddChild(playButton);

            // Layer 0 holds only play, and layer 1 holds home and settings. Update treats left and
            // right on layer 0 as carousel spins and, on other layers, as moves of ButtonIndex
            // within the layer.
            buttonLayers.Add(new ButtonLayer(playButton));
            buttonLayers.Add(new ButtonLayer(homeButton, settingsButton));

            // assign FireTV home button indicator item
            if (Utils.Device.FireTV)
            {
                // Puts the base scene's currentButton into its over state right away, so a remote
                // user sees a focused button without touching anything.
                currentButton.OnMouseOver(new InteractionData());
                var icon = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
                icon.SetAnchor(0.5f);
                // The back-key icon is centered and offset 40 right and 40 up inside the home
                // button's Animation child, so it moves with the button.
                icon.X = 40;
                icon.Y = -40;
                homeButton.Animation.AddChild(icon);
            }
        }

        public override void Init()
        {
            base.Init();
            if (Utils.Device.FireTV)
            {
                // Set only on FireTV during Init, and nothing in this class sets it back.
                MonoGameAndroidGameView.PreventDefaultBack = true;
            }
        }

        public override void Show()
        {
            base.Show();

            // Re-enables every button that the play, home and settings handlers disable, so
            // returning to this scene leaves them usable again.
            playButton.Enabled = true;
            settingsButton.Enabled = true;
            nextButton.Enabled = true;
            previousButton.Enabled = true;

            // For 0.2 seconds after Show, Update stops reading input. A release that belongs to
            // the previous scene is then not taken as a press here.
            blockKeyInput = true;
            Utils.Delay(0.2f, () => {
                blockKeyInput = false;
            });

            // make sure FireTV button indicator has focus
            if (Utils.Device.FireTV)
            {
                currentButton.OnMouseOver(new InteractionData());
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            // The carousel is updated before the input block check, so it keeps animating while
            // input is blocked.
            carousel.Update(deltaTime);

            if (blockKeyInput)
            {
                // possible that transition animation not yet completed
                return;
            }

            // Keeps last frame's pad state and then polls, so each check below can compare two
            // frames; A and B act on release, pressed last frame and released now.
            lastFrameGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState(PlayerIndex.One);

            if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed && currentGamePadState.Buttons.A == ButtonState.Released)
            {
                GamePadConfirm();
            }

            if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed && currentGamePadState.Buttons.B == ButtonState.Released)
            {
                OnHomeButtonClick(new object(), new EventArgs());
            }

            // Up raises the button layer index and Down lowers it, each once per release.
            if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed && currentGamePadState.DPad.Up == ButtonState.Released)
            {
                ButtonLayerIndex += 1;
            }

            if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed && currentGamePadState.DPad.Down == ButtonState.Released)
            {
                ButtonLayerIndex -= 1;
            }

            // Only last frame's state is tested here. On layer 0 a held Left calls the previous
            // handler every frame while it stays down, and the carousel decides whether to move.
            // On other layers ButtonIndex steps only on the frame of release.
            if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed)
            {
                if (ButtonLayerIndex == 0)
                {
                    OnPreviousButtonClick(new object(), new EventArgs());
                }
                else if (currentGamePadState.DPad.Left == ButtonState.Released)
                {
                    ButtonIndex -= 1;
                }
            }

            if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed)
            {
                if (ButtonLayerIndex == 0)
                {
                    OnNextButtonClick(new object(), new EventArgs());
                }
                else if (currentGamePadState.DPad.Right == ButtonState.Released)
                {
                    ButtonIndex += 1;
                }
            }

            // Keyboard Enter, Back, Up and Down mirror the pad's A, B and D-pad and also act on
            // release.
            currentKeyboardState = Keyboard.GetState();

            if (currentKeyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
            {
                GamePadConfirm();
            }

            if (currentKeyboardState.IsKeyUp(Keys.Back) && lastKeyboardState.IsKeyDown(Keys.Back))
            {
                OnHomeButtonClick(new object(), new EventArgs());
            }

            if (currentKeyboardState.IsKeyUp(Keys.Up) && lastKeyboardState.IsKeyDown(Keys.Up))
            {
                ButtonLayerIndex += 1;
            }

            if (currentKeyboardState.IsKeyUp(Keys.Down) && lastKeyboardState.IsKeyDown(Keys.Down))
            {
                ButtonLayerIndex -= 1;
            }

            // On layer 0 Left spins the carousel on every frame the key is down. On other layers
            // it steps ButtonIndex once, on the frame the key goes down, and not on release as the
            // pad does.
            if (currentKeyboardState.IsKeyDown(Keys.Left))
            {
                
                if (ButtonLayerIndex == 0)
                {
                    OnPreviousButtonClick(new object(), new EventArgs());
                }
                else if (lastKeyboardState.IsKeyUp(Keys.Left))
                {
                    ButtonIndex -= 1;
                }
            }

            if (currentKeyboardState.IsKeyDown(Keys.Right))
            {
                if (ButtonLayerIndex == 0)
                {
                    OnNextButtonClick(new object(), new EventArgs());
                }
                else if (lastKeyboardState.IsKeyUp(Keys.Right))
                {
                    ButtonIndex += 1;
                }
            }

            // Must stay the last step, because every keyboard edge test above depends on it
            // holding the previous frame's state.
            lastKeyboardState = currentKeyboardState;
        }


        #region Animations

        public override void AnimateIn(WELLEVIO.Core.BaseScene.AnimateDelegate callback = null)
        {
            base.AnimateIn(callback);
            // Calling OnCarouselEnd directly makes the stats panel grow in for the starting index
            // and plays the whoosh, as if a spin had just finished.
            statsPanel.Visible = true;
            OnCarouselEnd();

            // Both arrows pulse to 1.24 scale over 800 ms with an eased auto-reverse and repeat
            // without end, drawing the eye to the spin controls.
            Tweener
                .TweenTo(nextButton, a => a.Scale, new Vector2(1.24f), 800, delay: 0)
                .Easing(EasingFunctions.QuadraticInOut)
                .AutoReverse()
                .RepeatForever(0);
            Tweener
                .TweenTo(previousButton, a => a.Scale, new Vector2(1.24f), 800, delay: 0)
                .Easing(EasingFunctions.QuadraticInOut)
                .AutoReverse()
                .RepeatForever(0);

            // Narration starts 2 seconds after the scene animates in, and only when the save
            // allows voice-over. TV devices get their own first clip.
            if (Game.Instance.Common.save.playVo)
            {
                Utils.Delay(2f, () =>
                {
                    Audio.PlayVO(new[]
                    {
                        (Utils.Device.TV ? "vo_rg_char_004_narrator_01c_tv" :"vo_rg_char_004_narrator_01c"),
                        "vo_rg_char_006_narrator_01a",
                        "vo_rg_char_007_narrator_01b",
                        "vo_rg_char_008_narrator_01a"
                    }, 1f, false);
                });
            }
        }

        public void AnimateCharacterSelect()
        {
            var signals = (SceneSignalsObject)Signals;

            // The default name covers any carousel index other than 0, 1 or 2, so the next signal
            // always gets a name.
            var selected = "catboy";
            switch (carousel.Index)
            {
                case 0: selected = "catboy"; break;
                case 1: selected = "owlette"; break;
                case 2: selected = "gekko"; break;
            }

            // Shrinks the stats panel to nothing over 400 ms while the character leaves.
            Tweener
                .TweenTo(statsPanel, a => a.Scale, new Vector2(0), 400)
                .Easing(EasingFunctions.BackIn);

            var option = (CharacterCarouselOption)carousel.SelectedOption;
            // Moves the selected option to child index 0 of the carousel before its spine slides.
            carousel.AddChildAt(option, 0);
            Audio.PlayOneShot("sfx_rover_start_play_00");
            // The spine slides to three quarters of the virtual width in 420 ms. The next signal
            // goes out only in OnEnd, so the scene change waits for the slide to finish.
            Tweener
                .TweenTo(option.spine, a => a.X, Game.Instance.VirtualScreenDimensions.Width * 0.75f, 420)
                .Easing(EasingFunctions.QuadraticIn)
                .OnEnd(() =>
                {
                    signals.next.Dispatch(new CharacterSelectEventArgs(this, selected));
                });

            if (Game.Instance.Common.save.playVo)
            {
                switch (selected)
                {
                    case "catboy":
                        Audio.PlayVO("vo_catboy_selected_00");
                        break;
                    case "owlette":
                        Audio.PlayVO("vo_owlette_selected_00");
                        break;
                    case "gekko":
                        Audio.PlayVO("vo_gekko_selected_00");
                        break;
                }
            }
        }

        public void AnimateStatsPanelIn(int index)
        {
            // The panel restarts at scale 0, and any scale-up still running is cancelled, so only
            // one scale-up is ever in flight.
            statsPanel.SetScale(0);

            if (statsScaleTween != null)
            {
                statsScaleTween.Cancel();
                statsScaleTween = null;
            }

            // Hides every bar first, so bars from the previous character never stay on screen.
            for (var i = 0; i < statsPanel.bars.Length; i++)
            {
                for (var j = 0; j < statsPanel.bars[i].Length; j++)
                {
                    statsPanel.bars[i][j].Visible = false;
                }
            }

            // Each entry gives how many bars to light in that row. It must not exceed that row's
            // bar count, and there must be no more entries than rows, or indexing bars throws.
            var stats = Game.Instance.Common.save.characterProgress[index].progressIndices;

            statsScaleTween = Tweener
                .TweenTo(statsPanel, a => a.Scale, new Vector2(0.8f), 400)
                .Easing(EasingFunctions.BackOut)
                .OnEnd(() =>
                {
                    for (var i = 0; i < stats.Length; i++)
                    {
                        var tmp = stats[i];
                        for (var j = 0; j < tmp; j++)
                        {
                            // The bar is copied into a local so that each delayed lambda turns on
                            // its own bar.
                            var cache = statsPanel.bars[i][j];
                            // Bars appear row by row and left to right. With 3 stats, row 1 and
                            // bar 2 show after 1*3*0.008 + 2*0.006 = 0.036 seconds.
                            Utils.Delay(i * stats.Length * 0.008f + j * 0.006f, () =>
                            {
                                cache.Visible = true;
                            });
                        }
                    }
                });

        }

        #endregion

        public void OnNextButtonClick(object sender, EventArgs e)
        {
            carousel.Next();
        }

        public void OnPreviousButtonClick(object sender, EventArgs e)
        {
            carousel.Previous();
        }

        public void OnPlayButtonClick(object sender, EventArgs e)
        {
            // Disables navigation and the carousel, so extra clicks or key presses can't spin or
            // start a second selection while the character leaves.
            playButton.Enabled = false;
            nextButton.Enabled = false;
            previousButton.Enabled = false;
            carousel.Interactive = false;

            AnimateCharacterSelect();
        }

        /// <summary>
        /// Also reached by the pad's B and the keyboard's Back key. It disables play and the arrows
        /// and then dispatches the home signal.
        /// </summary>
        public void OnHomeButtonClick(object sender, EventArgs e)
        {
            playButton.Enabled = false;
            nextButton.Enabled = false;
            previousButton.Enabled = false;

            ((SceneSignalsObject)Signals).home.Dispatch(new WELLEVIO.Core.SceneEventArgs(this));
        }

        /// <summary>
        /// Dispatches the previous signal, not a dedicated settings signal.
        /// </summary>
        public void OnSettingsButtonClick()
        {
            playButton.Enabled = false;
            settingsButton.Enabled = false;

            ((SceneSignalsObject)Signals).previous.Dispatch(new WELLEVIO.Core.SceneEventArgs(this));
        }

        public void OnCarouselBegin()
        {
            Tweener
                .TweenTo(statsPanel, a => a.Scale, new Vector2(0), 400)
                .Easing(EasingFunctions.BackIn);
        }

        /// <summary>
        /// Rebuilds the stats panel for the carousel's new index and plays the whoosh sound.
        /// </summary>
        public void OnCarouselEnd()
        {
            AnimateStatsPanelIn(carousel.Index);
            Audio.PlayOneShot("sfx_ui_rover_next_whoosh_00");
        }

    }
}
