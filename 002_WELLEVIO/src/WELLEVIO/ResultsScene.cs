/*
 * Builds and plays the end-of-level results screen: it shows the score, crystals, a loot-fill bar
 * and up to three rank stars, counts the numbers up, and then offers home, replay and next
 * buttons. Init creates every sprite and button hidden or scaled out, and AnimateIn starts a timed
 * sequence. AnimateScorePanel pops the panel parts and counts the numbers up, and after its fixed
 * delay it calls back into AnimateRank, the info panel and the button reveals. Update drives the
 * star emitters and polls gamepad and keyboard input each frame. The playedVO flag is shared by
 * three callbacks, so each scene plays at most one narrator line.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using System;
using System.Linq;
using System.Collections.Generic;


using WELLEVIO;
using WELLEVIO.Core;
using WELLEVIO.Particles;

namespace WELLEVIO
{
    public class ResultsScene : BaseScene
    {
        /// <summary>
        /// Picks how many stars AnimateRank shows: rank 0 gives one star, 1 gives two, and 2 or
        /// more gives three.
        /// </summary>
        private int rank;
        private int score;
        private int crystals;
        /// <summary>
        /// Loot-bar fill fractions: index 0 is the starting fill set in Init, and index 1 is the
        /// fill the bar tweens to while crystals count up. A value of exactly 1 triggers the
        /// crate-unlocked effects.
        /// </summary>
        private float[] xp;
        /// <summary>
        /// When true, AnimateIn slides up the "new level unlocked" info panel.
        /// </summary>
        private bool unlock = true;
        private int highscore;

        /// <summary>
        /// Holds the one-shot burst emitters made during the animations, so Update can advance them
        /// every frame.
        /// </summary>
        private List<Emitter> emitters = new List<Emitter>();

        //assets
        private Sprite background;
        Sprite midground;
        private ScorePanel scorePanel;
        private Sprite infoPanel;
        private Container character;

        private Button homeButton;
        private Button replayButton;
        private Button nextButton;

        Emitter starEmitter;
        private Container particleLayer;

        /// <summary>
        /// Looping tick sounds for the score and crystal count-ups. They stay null unless their
        /// count-up tween actually begins, which is why Destroy checks them before stopping them.
        /// </summary>
        SoundEffectInstance scoreTickSFX;
        SoundEffectInstance scoreTickSFX2;

        /// <summary>
        /// Set by whichever narrator trigger fires first: the delayed random line, the crate-full
        /// line or the one-star line. Every trigger checks it, so at most one voice line plays per
        /// scene.
        /// </summary>
        private bool playedVO;

        public ResultsScene(int rank = 0, int score = 0, int crystals = 0, float[] xp = null, bool unlock = true, int highscore = 0)
        {
            this.rank = rank;
            this.score = score;
            this.crystals = crystals;
            this.xp = xp;
            // A null xp becomes {0, 0}, so the bar starts and stays empty. Any array passed in
            // needs at least two entries, because Init reads index 0 and the crystal animation
            // reads index 1.
            if (xp == null) this.xp = new float[] { 0, 0 };
            this.unlock = unlock;
            this.highscore = highscore;
        }

        public override void Init()
        {
            base.Init();

            AssetManager assets = Game.Instance.Assets;

            int width = Game.Instance.VirtualScreenDimensions.Width;
            int height = Game.Instance.VirtualScreenDimensions.Height;

            background = new Sprite(assets.GetTextureRegion("ui_bg_results_1x"));
            // Starts 40 units above the top; AnimateIn tweens Y to 0 so the backdrop slides down
            // into place.
            background.SetPosition(width * 0.5f, -40);
            background.SetAnchor(0.5f, 0.0f);
            background.Width = width;
            background.Height = height;
            AddChild(background);

            Container starContainer = new Container();
            AddChild(starContainer);
            EmitterConfig starEmitterConfig = new EmitterConfig(assets.GetJson("particle_stars_menu_background_00"));
            starEmitter = new Emitter(starContainer, new TextureRegion2D[] { 
            assets.GetTextureRegion("particle_twinkle_star_menu_bg_01"),
            assets.GetTextureRegion("particle_twinkle_star_menu_bg_02"),
            assets.GetTextureRegion("particle_twinkle_star_menu_bg_03"),
            assets.GetTextureRegion("particle_twinkle_star_menu_bg_04"),
            assets.GetTextureRegion("particle_twinkle_star_menu_bg_05") }, starEmitterConfig);
            // The twinkle stars spawn across the whole window width and only in its upper half,
            // from the left edge used by this game.
            starEmitter.spawnRect.X = Game.Instance.GetLeftEdge();
            starEmitter.spawnRect.Y = 0;
            starEmitter.spawnRect.Width = Game.Instance.Window.ClientBounds.Width;
            starEmitter.spawnRect.Height = (int)(Game.Instance.Window.ClientBounds.Height * 0.5f);
            starEmitter.Emit = true;

            midground = new Sprite(assets.GetTextureRegion("results_bg_bottom"));
            // Placed 80 units lower than its resting spot; AnimateIn tweens it up to height minus
            // its own height.
            midground.SetPosition(width * 0.5f, height - midground.Height + 80);
            midground.SetAnchor(0.5f, 0.0f);
            AddChild(midground);

            scorePanel = new ScorePanel();
            scorePanel.SetPosition(width * 0.5f, (height * 0.5f) - 30);
            // Sets the starting loot fill by scaling the mask height by xp[0]. For example, a
            // 200-unit fill texture with xp[0] = 0.25 gives a 50-unit visible bar.
            scorePanel.lootFillMask.Height = scorePanel.lootFill.TextureRegion.Size.Y * xp[0];
            AddChild(scorePanel);

            // Added after the score panel, so star-stamp bursts draw over the panel but under the
            // character and buttons.
            particleLayer = new Container();
            AddChild(particleLayer);

            character = new Container();
            character.SetPosition(width * 0.5f - 364, height - 100);
            // Hidden until its scale tween in AnimateScorePanel begins.
            character.Visible = false;
            AddChild(character);
            TextureRegion2D charImg = assets.GetTextureRegion("results_catboy");
            // The catboy art is the default, so any character name not matched below still gets an
            // image.
            switch (Game.Instance.Common.selectedCharacter)
            {
                case "catboy":
                    charImg = assets.GetTextureRegion("results_catboy");
                    break;
                case "owlette":
                    charImg = assets.GetTextureRegion("results_owlette");
                    break;
                case "gekko":
                    charImg = assets.GetTextureRegion("results_gekko");
                    break;
            }
            Sprite charSprite = new Sprite(charImg);
            charSprite.SetPosition(20, -200);
            charSprite.SetAnchor(0.5f);
            character.AddChild(charSprite);

            infoPanel = CreateInfoPanel();
            infoPanel.SetPosition(width * 0.5f, height);
            // Its anchor is the bottom centre at the screen bottom; AnimateIn first moves it below
            // the screen before sliding it back up.
            infoPanel.Visible = false;
            AddChild(infoPanel);

            nextButton = new Button(assets.GetTextureRegion("btn_primary_large_out"),
                assets.GetTextureRegion("btn_primary_large_over"),
                assets.GetTextureRegion("btn_primary_large_down"),
                assets.GetTextureRegion("icon_primary_large_play"));
            nextButton.Position = new Vector2(Game.Instance.GetRightEdge() - 100, height - 100);
            nextButton.OverSoundName = "sfx_btn_rollover_light_00";
            nextButton.ClickSoundName = "sfx_btn_click_light_00";
            // All three buttons start hidden and only appear once AnimateIn reaches its button
            // reveal.
            nextButton.Visible = false;
            AddChild(nextButton);
            nextButton.Signals.Click.Add((object sender, EventArgs e) =>
            {
                // The scene only raises signals; the listener decides what next, previous and home
                // actually lead to.
                Signals.next.Dispatch(new SceneEventArgs(this));
            });

            replayButton = new Button(assets.GetTextureRegion("btn_primary_large_out"),
                  assets.GetTextureRegion("btn_primary_large_over"),
                  assets.GetTextureRegion("btn_primary_large_down"),
                  assets.GetTextureRegion("icon_primary_large_replay"));
            replayButton.Position = new Vector2(Game.Instance.GetLeftEdge() + 100, height - 100);
            replayButton.OverSoundName = "sfx_btn_rollover_light_00";
            replayButton.ClickSoundName = "sfx_btn_click_light_00";
            replayButton.Visible = false;
            AddChild(replayButton);
            replayButton.Signals.Click.Add((object sender, EventArgs e) =>
            {
                Signals.previous.Dispatch(new SceneEventArgs(this));
            });

            homeButton = new Button(assets.GetTextureRegion("btn_primary_small_out"),
                  assets.GetTextureRegion("btn_primary_small_over"),
                  assets.GetTextureRegion("btn_primary_small_down"),
                  assets.GetTextureRegion("icon_primary_small_home"));
            homeButton.Position = new Vector2(Game.Instance.GetLeftEdge() + 80, 80);
            homeButton.OverSoundName = "sfx_btn_rollover_light_00";
            homeButton.ClickSoundName = "sfx_btn_click_light_00";
            homeButton.Visible = false;
            AddChild(homeButton);
            homeButton.Signals.Click.Add((object sender, EventArgs e) =>
            {
                Signals.home.Dispatch(new SceneEventArgs(this));
            });

            // Level ID 0 hides the level display and blanks its label, and AnimateRank still
            // scales that display in afterwards.
            if (Game.Instance.Common.level.ID == 0)
            {
                scorePanel.level.Renderable = false;
                scorePanel.levelLabel.SetText("");
            }

            // Layer 0 holds next and replay, and layer 1 holds home; UpdateInput moves between
            // layers with up and down, and between buttons in a layer with left and right.
            buttonLayers.Add(new ButtonLayer(new Button[] { nextButton, replayButton }));
            buttonLayers.Add(new ButtonLayer(new Button[] { homeButton }));

            // On Fire TV a back-key hint is attached to the home button's animation, matching the
            // B/Back shortcut in UpdateInput.
            if (Utils.Device.FireTV)
            {
                Sprite fireBack = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
                fireBack.SetAnchor(0.5f);
                fireBack.X = 40;
                fireBack.Y = -40;
                homeButton.Animation.AddChild(fireBack);
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // The background star emitter is updated apart from the list, because it was created
            // in Init rather than during the animations.
            starEmitter.Update(deltaTime);

            for (int i = 0; i < emitters.Count; i++)
            {
                emitters[i].Update(deltaTime);
            }

            UpdateInput();
        }

        public void UpdateInput()
        {
            // Rolls the previous pad state forward before polling, so each check below fires once
            // on the frame a button is released, not while it is held.
            lastFrameGamePadState = currentGamePadState;

            // Current state of the controller for player 1
            currentGamePadState = GamePad.GetState(PlayerIndex.One);

            // A or Enter confirms the focused button through the base scene, while B or Back go
            // home directly whatever is focused.
            if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed)
            {
                if (currentGamePadState.Buttons.A == ButtonState.Released)
                {
                    GamePadConfirm();
                }
            }
            if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed)
            {
                if (currentGamePadState.Buttons.B == ButtonState.Released)
                {
                    Signals.home.Dispatch(new SceneEventArgs(this));
                }
            }
            if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Up == ButtonState.Released)
                {
                    // Up raises the layer index and down lowers it; in this scene layer 1 is the
                    // home button at the top of the screen.
                    ButtonLayerIndex++;
                }
            }
            if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Down == ButtonState.Released)
                {
                    ButtonLayerIndex--;
                }
            }
            if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Left == ButtonState.Released)
                {
                    ButtonIndex--;
                }
            }
            if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Right == ButtonState.Released)
                {
                    ButtonIndex++;
                }
            }

            var kstate = Keyboard.GetState();
            // Keyboard edge detection mirrors the gamepad checks: a key counts when it was down
            // last frame and is up now, and the saved state is updated only at the end.
            if (kstate.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
            {
                GamePadConfirm();
            }
            if (kstate.IsKeyUp(Keys.Back) && lastKeyboardState.IsKeyDown(Keys.Back))
            {
                Signals.home.Dispatch(new SceneEventArgs(this));
            }
            if (kstate.IsKeyUp(Keys.Up) && lastKeyboardState.IsKeyDown(Keys.Up))
            {
                ButtonLayerIndex++;
            }
            if (kstate.IsKeyUp(Keys.Down) && lastKeyboardState.IsKeyDown(Keys.Down))
            {
                ButtonLayerIndex--;
            }
            if (kstate.IsKeyUp(Keys.Left) && lastKeyboardState.IsKeyDown(Keys.Left))
            {
                ButtonIndex--;
            }
            if (kstate.IsKeyUp(Keys.Right) && lastKeyboardState.IsKeyDown(Keys.Right))
            {
                ButtonIndex++;
            }
            lastKeyboardState = kstate;
        }

        public override void Show()
        {
            base.Show();
            // On Fire TV there is no pointer, so the focused button is given a hover state
            // straight away so that focus is visible.
            if (Utils.Device.FireTV)
            {
                currentButton.OnMouseOver(new InteractionData());
            }
        }

        public override void AnimateIn(AnimateDelegate callback = null)
        {
            int width = Game.Instance.VirtualScreenDimensions.Width;
            int height = Game.Instance.VirtualScreenDimensions.Height;

            // Uses the same seconds-based delay as AnimateScorePanel and AnimateRank. When
            // voice-over is enabled, no line has played yet and the random roll is under 0.3, the
            // narrator speaks.
            Utils.Delay(4, () =>
            {
                if (Game.Instance.Common.save.playVo && !playedVO && Mathf.Random() < 0.3f)
                {
                    playedVO = true;
                    Audio.PlayVO("vo_rg_end_085_narrator_01c");
                }
            });

            // Brings the backdrop from its -40 offset and the midground from its +80 offset into
            // their resting positions together.
            Tweener.TweenTo(background, _ => background.Y, 0, 800).Easing(EasingFunctions.CubicOut);
            Tweener.TweenTo(midground, _ => midground.Y, height - midground.Height, 800).Easing(EasingFunctions.CubicOut);

            // The callback runs only after AnimateScorePanel's fixed 1.5 delay, not after its
            // tweens end, so the rank stars and buttons follow a set schedule.
            AnimateScorePanel(() =>
            {
                AnimateRank();

                if (unlock)
                {
                    float originalY = infoPanel.Y;
                    // Moves the panel fully off the bottom of the screen, then tweens it back to
                    // the Y set in Init after a 640 delay, and makes it visible only when the
                    // tween begins.
                    infoPanel.Y = Game.Instance.VirtualScreenDimensions.Height + infoPanel.Height;
                    Tweener.TweenTo(infoPanel, _ => infoPanel.Y, originalY, 400, 640).Easing(EasingFunctions.CubicOut)
                    .OnBegin(() =>
                    {
                        infoPanel.Visible = true;
                    });
                }

                // The buttons pop in staggered: home at once, replay after 100, next after 200.
                // Each starts at scale 0 so the BackOut easing overshoots into view.
                homeButton.SetScale(0);
                homeButton.Visible = true;
                Tweener.TweenTo(homeButton, _ => homeButton.Scale, new Vector2(1), 340).Easing(EasingFunctions.BackOut);

                replayButton.SetScale(0);
                Tweener.TweenTo(replayButton, _ => replayButton.Scale, new Vector2(1), 340, 100)
                .OnBegin(() =>
                {
                    replayButton.Visible = true;
                }).Easing(EasingFunctions.BackOut);

                nextButton.SetScale(0);
                Tweener.TweenTo(nextButton, _ => nextButton.Scale, new Vector2(1), 340, 200)
                .OnBegin(() =>
                {
                    nextButton.Visible = true;
                }).Easing(EasingFunctions.BackOut)
                .OnEnd(() =>
                {
                    // When its pop-in ends, the next button keeps pulsing between 1 and 1.24 scale
                    // with no end, drawing the eye to it.
                    Tweener.TweenTo(nextButton, _ => nextButton.Scale, new Vector2(1.24f), 800).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever(0);
                });
            });
        }

        public void AnimateScorePanel(Action callback = null)
        {
            // Starts the callback timer at the same moment as the tweens below, so the callback
            // does not wait for the count-ups to finish.
            Utils.Delay(1.5f, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            });

            scorePanel.score.SetScale(0);
            // Panel parts are staggered by tween delay: character 120, score 500, crystals 640,
            // rank 780 and loot 920. The loot icon has no delay.
            Tweener.TweenTo(scorePanel.score, _ => scorePanel.score.Scale, new Vector2(1), 340, 500).Easing(EasingFunctions.BackOut)
            .OnBegin(() =>
            {
                scorePanel.score.Visible = true;
                Audio.PlayOneShot("sfx_results_window_appear_00");
            })
            .OnEnd(() =>
            {
                TweenableValue t = new TweenableValue(0);

                // The count-up waits 2120 after the score pops, then runs for 1200, setting the
                // label to round(score * t). For example, score 500 at t = 0.5 shows 250. A score
                // of 0 skips the count-up and its loop sound.
                if (score > 0)
                {
                    Tweener.TweenTo(t, _ => t.value, 1, 1200, 2120)
                        .OnBegin(() =>
                        {
                            scoreTickSFX = Audio.PlaySound("sfx_lootbox_icons_float_loop_00", true);
                        })
                        .OnUpdate(() =>
                        {
                            scorePanel.scoreLabel.SetText(Mathf.RoundToInt(score * t.value).ToString());
                        })
                        .OnEnd(() =>
                        {
                            scoreTickSFX.Stop();
                        });
                }

                // The high score counts up the same way but starts 300 later, and only when both
                // the high score and the score are positive.
                if (highscore > 0)
                {
                    TweenableValue tt = new TweenableValue(0);

                    if (score > 0)
                    {
                        Tweener.TweenTo(tt, _ => tt.value, 1, 1200, 2420)
                        .OnUpdate(() =>
                        {
                            scorePanel.highScoreLabel.SetText(Mathf.RoundToInt(highscore * tt.value).ToString());
                        }).OnEnd(() =>
                        {

                        });
                    }
                }
            });

            scorePanel.crystals.SetScale(0);
            Tweener.TweenTo(scorePanel.crystals, _ => scorePanel.crystals.Scale, new Vector2(1), 340, 640).Easing(EasingFunctions.BackOut)
            .OnBegin(() =>
            {
                scorePanel.crystals.Visible = true;
                Audio.PlayOneShot("sfx_results_window_appear_00");
            })
            .OnEnd(() =>
            {
                scorePanel.crystalIcon.SetScale(0);
                Tweener.TweenTo(scorePanel.crystalIcon, _ => scorePanel.crystalIcon.Scale, new Vector2(1), 340).Easing(EasingFunctions.BackOut)
                  .OnBegin(() =>
                  {
                      scorePanel.crystalIcon.Visible = true;
                  });

                if (crystals > 0)
                {
                    TweenableValue t = new TweenableValue(0);

                    float crystalTickSpeed = 34;
                    // Duration grows with the crystal count at 34 crystals per second. For
                    // example, 68 crystals gives 68 / 34 * 1000 = 2000, so larger totals take
                    // longer.
                    float duration = (crystals / crystalTickSpeed) * 1000;

                    Tweener.TweenTo(t, _ => t.value, 1, duration, 600)
                   .OnBegin(() =>
                   {
                       scoreTickSFX2 = Audio.PlaySound("sfx_lootbox_icons_float_loop_00", true);

                       // The loot bar tweens to xp[1] of the fill height over the same duration as
                       // the crystal count, so the two finish close together.
                       Tweener.TweenTo(scorePanel.lootFillMask, _ => scorePanel.lootFillMask.Height, scorePanel.lootFill.TextureRegion.Size.Y * xp[1], duration, 100)
                       .OnEnd(() =>
                       {
                           // Only a completely full bar triggers the crate music, the icon bump to
                           // 1.64 scale, the burst and a narrator line.
                           if (xp[1] == 1)
                           {
                               Audio.PlayOneShot("music_loot_crate_unlocked_00");

                               Tweener.TweenTo(scorePanel.lootIcon, _ => scorePanel.lootIcon.Scale, new Vector2(1.64f), 200).OnEnd(() =>
                               {
                                   Container emitterContainer = new Container();
                                   // The burst container is inserted at index 0 so the particles
                                   // draw behind the rest of the score panel.
                                   scorePanel.AddChildAt(emitterContainer, 0);
                                   AssetManager am = Game.Instance.Assets;
                                   EmitterConfig emitterConfig = new EmitterConfig(Game.Instance.Assets.GetJson("particle_emitter_results_loot_crate_full_00"));
                                   Emitter emitter = new Emitter(emitterContainer, new TextureRegion2D[] { am.GetTextureRegion("result_star_particle_00"), am.GetTextureRegion("result_star_particle_01"), am.GetTextureRegion("result_star_particle_02"), am.GetTextureRegion("result_star_particle_03") }, emitterConfig);
                                   // Offsets the burst from the loot icon's position by fixed
                                   // amounts so it centres on the crate art.
                                   emitter.UpdateOwnerPos(scorePanel.lootIcon.X + 132, scorePanel.lootIcon.Y + 26);
                                   emitter.PlayOnceAndDestroy();
                                   emitters.Add(emitter);

                                   if (Game.Instance.Common.save.playVo && !playedVO)
                                   {
                                       playedVO = true;
                                       Audio.PlayVO(new string[]{
                                    "vo_rg_end_081_narrator_01a",
                                    "vo_rg_end_082_narrator_01a"});
                                   }

                                   Tweener.TweenTo(scorePanel.lootIcon, _ => scorePanel.lootIcon.Scale, new Vector2(1), 240).Easing(EasingFunctions.BackOut);
                               });
                           }
                       });
                   })
                   .OnUpdate(() =>
                   {
                       scorePanel.crystalLabel.SetText(Mathf.RoundToInt(crystals * t.value).ToString());
                   })
                   .OnEnd(() =>
                   {
                       // Stopping the loop sound here ends the tick as the crystal label reaches
                       // its final value.
                       scoreTickSFX2.Stop();
                   });
                }
            });

            scorePanel.rank.SetScale(0);
            Tweener.TweenTo(scorePanel.rank, _ => scorePanel.rank.Scale, new Vector2(1), 440, 780).Easing(EasingFunctions.BackOut)
             .OnBegin(() =>
             {
                 scorePanel.rank.Visible = true;
                 Audio.PlayOneShot("sfx_results_window_appear_00");
             });

            scorePanel.lootIcon.SetScale(0);
            Tweener.TweenTo(scorePanel.lootIcon, _ => scorePanel.lootIcon.Scale, new Vector2(1), 340).Easing(EasingFunctions.BackOut)
            .OnBegin(() =>
            {
                scorePanel.lootIcon.Visible = true;
            });

            scorePanel.loot.SetScale(0);
            Tweener.TweenTo(scorePanel.loot, _ => scorePanel.loot.Scale, new Vector2(1), 340, 920).Easing(EasingFunctions.BackOut)
            .OnBegin(() =>
            {
                scorePanel.loot.Visible = true;
                Audio.PlayOneShot("sfx_results_window_appear_00");
            })
            .OnEnd(() =>
            {

            });

            character.SetScale(0);
            // As the character's scale tween begins, it is also moved 480 left and 160 up and then
            // slid back to its Init position, so it swoops in while growing.
            Tweener.TweenTo(character, _ => character.Scale, new Vector2(1), 440, 120).Easing(EasingFunctions.QuadraticInOut)
            .OnBegin(() =>
            {
                character.Visible = true;
                Vector2 targetPos = character.Position;
                character.SetPosition(targetPos.X - 480, targetPos.Y - 160);
                Tweener.TweenTo(character, _ => character.Position, targetPos, 460).Easing(EasingFunctions.CubicInOut);
                Audio.PlayOneShot("sfx_ui_rover_next_whoosh_00");
            });
        }

        public void AnimateRank()
        {
            scorePanel.level.SetScale(0);
            Tweener.TweenTo(scorePanel.level, _ => scorePanel.level.Scale, new Vector2(1), 320).Easing(EasingFunctions.BackOut)
            .OnBegin(() =>
            {
                scorePanel.level.Visible = true;
            });

            Sprite[] stars = { scorePanel.star1, scorePanel.star2, scorePanel.star3 };

            // Caps the star count at three. A negative rank gives zero or fewer and shows no
            // stars.
            int starsLength = Math.Min(rank + 1, stars.Length);
            for (int i = 0; i < starsLength; i++)
            {
                if (i > 2) break;

                // Copies the loop index so the delayed closure below keeps this star's index
                // rather than the final loop value.
                int starIndex = i;
                Sprite star = stars[i];
                star.SetScale(0);
                // Star i pops at 320 + 320·i after a 240-long scale, so for rank 2 the stars land
                // at 320, 640 and 960.
                Tweener.TweenTo(star, _ => star.Scale, new Vector2(1), 240, 320 + (i * 320)).Easing(EasingFunctions.BackOut)
                .OnBegin(() =>
                {
                    star.Visible = true;
                }).OnEnd(() =>
                {
                    // This narrator line is for one-star results only, since starsLength under 2
                    // means rank 0. It is skipped if another line has already played.
                    if (Game.Instance.Common.save.playVo && starsLength < 2 && !playedVO)
                    {
                        playedVO = true;
                        Audio.PlayVO("vo_rg_end_084_narrator_01a");
                    }
                });

                // Fires 0.14 after star i starts popping, matching the 320 stagger in seconds, so
                // the stamp burst lands partway through the star's 240-long scale-in.
                Utils.Delay(0.32f + 0.14f + (i * 0.32f), () =>
                {
                    if (starIndex > 2) return;
                    AssetManager am = Game.Instance.Assets;

                    EmitterConfig emitterConfig = new EmitterConfig(Game.Instance.Assets.GetJson("particle_emitter_results_star_stamp_00"));
                    Emitter emitter = new Emitter(particleLayer, new TextureRegion2D[] { am.GetTextureRegion("result_star_particle_00"), am.GetTextureRegion("result_star_particle_01"), am.GetTextureRegion("result_star_particle_02"), am.GetTextureRegion("result_star_particle_03") }, emitterConfig);
                    emitter.PlayOnceAndDestroy();
                    emitters.Add(emitter);

                    // Uses the star's world translation because the burst lives in particleLayer,
                    // not inside the score panel, so panel-local coordinates would be wrong.
                    Vector2 mtx = star.WorldMatrix.Translation;
                    emitter.UpdateOwnerPos(mtx.X, mtx.Y);

                    // Each star plays its own reward sound, named from its index padded to two
                    // digits.
                    Audio.PlayOneShot("sfx_results_star_reward_" + Utils.PadNum(starIndex, 2));

                    // Only reaching the third star adds the extra activation sound and the delayed
                    // reaction sound.
                    if (starIndex == stars.Length - 1)
                    {
                        Audio.PlayOneShot("sfx_amulet_power_activates_00");

                        Utils.Delay(0.64f, () =>
                        {
                            Audio.PlayOneShot("sfx_pjrobot_reaction_great_00");
                        });
                    }
                });
            }
        }

        public Sprite CreateInfoPanel()
        {
            Sprite infoPanel = new Sprite(Game.Instance.Assets.GetTextureRegion("ui_results_announcement_bg"));
            // A bottom-centre anchor lets Init place the panel by its lower edge at the screen
            // bottom.
            infoPanel.SetAnchor(0.5f, 1);

            Text unlockLabel;

            // Uses the Noto font when the game asks for it or the language is Russian, and MidaRo
            // otherwise. Both use the same colour and text.
            if (Game.Instance.UseNoto() || Game.Instance.Common.language == "ru")
            {
                unlockLabel = new Text(Game.Instance.GetTranslation("new_level_unlocked"), new TextStyle(Game.Instance.Assets.GetSpriteFont("Noto-Regular"), default(Color).FromHex("#01FED0")));
            }
            else
            {
                unlockLabel = new Text(Game.Instance.GetTranslation("new_level_unlocked"), new TextStyle(Game.Instance.Assets.GetSpriteFont("MidaRo-Regular"), default(Color).FromHex("#01FED0")));
            }

            unlockLabel.SetPosition(0, -54);
            unlockLabel.SetAnchor(0.5f, 0);
            unlockLabel.SetScale(0.6f);
            infoPanel.AddChild(unlockLabel);

            return infoPanel;
        }

        public override void Destroy()
        {
            // Stops any loop sound still playing, for example when the scene is torn down
            // mid-count, before the base teardown runs.
            if (scoreTickSFX != null) scoreTickSFX.Stop();
            if (scoreTickSFX2 != null) scoreTickSFX2.Stop();

            base.Destroy();
        }
    }
}
