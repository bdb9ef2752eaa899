/*
 * Plays one upgrade animation per hero after a run, then lets the player browse the heroes and
 * pick one. Init builds the background, carousel, stats panel and buttons, all hidden and not yet
 * interactive. AnimateIn then chains AnimateUpgrade calls through NextUpgrade, one for each entry
 * of characters. Each step flies a LootReward into the stats panel and blinks the newly earned
 * bar. When the chain finishes, the buttons scale in and upgradesComplete turns on confirm and
 * left/right input. Buttons, gamepad and keyboard all lead to the same handlers, which dispatch
 * the scene's next, home or previous signals.
 */
namespace WELLEVIO
{
	using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using WELLEVIO.Core;

	public class UpgradeScene : BaseScene
    {
        /// <summary>
        /// Each entry of upgrades is a stat row (0 to 3) and is indexed by hero slot: 0 catboy, 1
        /// owlette, 2 gekko. A null array becomes three zeros, so every hero's upgrade goes to row
        /// 0. The array length sets how many upgrade steps NextUpgrade runs.
        /// </summary>
        public UpgradeScene(int[] upgrades)
        {
            if(upgrades == null)
            {
                upgrades = new int[3];
            }
            this.upgrades = upgrades;
        }

        // ------------------------------------------------------------------- //
        // Init
        // ------------------------------------------------------------------- //

        public override void Init()
        {
            base.Init();

            var assets = Game.Instance.Assets;
            int width = Game.Instance.VirtualScreenDimensions.Width;
            int height = Game.Instance.VirtualScreenDimensions.Height;

            // The background is anchored at its top centre and stretched to the virtual screen
            // size.
            background = new Sprite(assets.GetTextureRegion("ui_bg_loot_1x"));
            background.SetPosition(width * 0.5f, 0);
            background.SetAnchor(0.5f, 0);
            background.Width = width;
            background.Height = height;
            AddChild(background);

            var character = Game.Instance.Common.selectedCharacter;
            // Order of carousel indices; the character just played comes last so the upgrade
            // sequence ends on it.
            if(character == "catboy")
            {
                characters = new int[] { 1, 2, 0 };
            }
            else if(character == "owlette")
            {
                characters = new int[] { 2, 0, 1 };
            }
            else if(character == "gekko")
            {
                characters = new int[] { 0, 1, 2 };
            }
            else
            {
                characters = new int[] { 1, 2, 0 };
            }

            // The upgrade steps take the hero from carousel.SelectedCharacter but the upgrade slot
            // from characters. The carousel order and the characters order therefore have to
            // advance together through carousel.Next.
            carousel = new CharacterCarousel(characters);
            carousel.SetPosition(width * 0.5f, height * 0.5f);
            // The carousel stays non-interactive until the last upgrade step's callback in
            // AnimateIn switches it on.
            carousel.Interactive = false;
            AddChild(carousel);
            // These hooks shrink the stats panel when a carousel move starts and rebuild it when
            // the move ends.
            carousel.animateBegin = OnCarouselBegin;
            carousel.animateEnd = OnCarouselEnd;

            statsPanel = new StatsPanel();
            // The panel is hidden until AnimateIn. AnimateUpgrade flies rewards to statsPanel.X -
            // 88 at fixed row heights, so moving the panel also changes where rewards land.
            statsPanel.SetPosition(width * 0.5f + 220, 200);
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
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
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
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
            };
            ((Button.ButtonSignalsObject)settingsButton.Signals).Click.Add(OnSettingsButtonClick);
            AddChild(settingsButton);

            // The next and previous buttons sit 100 units in from the screen edge on windows
            // narrower than 1400 pixels and 200 otherwise. On FireTV their idle texture is
            // TextureRegion2D.Empty.
            nextButton = new Button(
            Utils.Device.FireTV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
            assets.GetTextureRegion("btn_primary_small_over"),
            assets.GetTextureRegion("btn_primary_small_down"),
            assets.GetTextureRegion("icon_primary_small_next"))
            {
                Position = new Vector2(Game.Instance.GetRightEdge() - (Game.Instance.Window.ClientBounds.Width < 1400 ? 100 : 200), height * 0.5f),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
            };
            ((Button.ButtonSignalsObject)nextButton.Signals).Down.Add(OnNextButtonClick);
            AddChild(nextButton);

            previousButton = new Button(
            Utils.Device.FireTV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
            assets.GetTextureRegion("btn_primary_small_over"),
            assets.GetTextureRegion("btn_primary_small_down"),
               assets.GetTextureRegion("icon_primary_small_previous"))
            {
                Position = new Vector2(Game.Instance.GetLeftEdge() + (Game.Instance.Window.ClientBounds.Width < 1400 ? 100 : 200), height * 0.5f),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
            };
            ((Button.ButtonSignalsObject)previousButton.Signals).Down.Add(OnPreviousButtonClick);
            AddChild(previousButton);

            playButton = new Button(
         assets.GetTextureRegion("btn_primary_large_out"),
         assets.GetTextureRegion("btn_primary_large_over"),
         assets.GetTextureRegion("btn_primary_large_down"),
               assets.GetTextureRegion("icon_primary_large_play"))
            {
                Position = new Vector2(width * 0.5f, 560),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00",
                Visible = false
            };
            ((Button.ButtonSignalsObject)playButton.Signals).Click.Add(OnPlayButtonClick);
            AddChild(playButton);

            // Layer 0 holds the play button and layer 1 holds home and settings. Up and down
            // change ButtonLayerIndex, and on layer 0 left and right drive the carousel instead of
            // ButtonIndex.
            buttonLayers.Add(new ButtonLayer(playButton));
            buttonLayers.Add(new ButtonLayer(homeButton, settingsButton));

            // On FireTV the current button is highlighted straight away, and a back-key icon is
            // attached to the home button's animation.
            if(Utils.Device.FireTV)
            {
                currentButton.OnMouseOver(new InteractionData());
                var backButton = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
                backButton.SetAnchor(0.5f);
                backButton.X = 40;
                backButton.Y = -40;
                homeButton.Animation.AddChild(backButton);
            }
        }

        // ------------------------------------------------------------------- //
        // Update
        // ------------------------------------------------------------------- //

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

			// The carousel is updated by hand here every frame.
			carousel.Update(deltaTime);

			// Gamepad buttons act on release: pressed in the previous frame and released in this
			// one. This needs the previous state saved before the new one is read.
			lastFrameGamePadState = currentGamePadState;
			currentGamePadState = GamePad.GetState(PlayerIndex.One);

            // Confirm only works after upgradesComplete, so it cannot interrupt the upgrade
            // sequence.
            if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed)
            {
                if (currentGamePadState.Buttons.A == ButtonState.Released && upgradesComplete)
                {
                    GamePadConfirm();
                }
            }

            // B goes home at any time, even while the upgrade animations are still playing.
            if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed)
            {
                if (currentGamePadState.Buttons.B == ButtonState.Released)
                {
                    OnHomeButtonClick(new Object(), new EventArgs());
                }
            }

            if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed)
            {
                if (currentGamePadState.DPad.Up == ButtonState.Released)
                {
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

            // On layer 0 the carousel steps every frame the D-pad is held, with no release check.
            // On other layers the button index moves once on release.
            if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed && upgradesComplete)
            {
                if (ButtonLayerIndex == 0)
                {
                    OnPreviousButtonClick(new Object(), new EventArgs());
                }
                else if (currentGamePadState.DPad.Left == ButtonState.Released)
                {
                    ButtonIndex--;
                }
            }

			if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed && upgradesComplete)
			{
                if (ButtonLayerIndex == 0)
                {
                    OnNextButtonClick(new Object(), new EventArgs());
                }
				else if (currentGamePadState.DPad.Right == ButtonState.Released)
				{
					ButtonIndex++;
				}
			}

			// The keyboard follows the same release pattern, comparing against lastKeyboardState,
			// which is saved at the end of Update.
			var keyboardState = Keyboard.GetState();

            if (keyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
            {
                if (upgradesComplete)
                {
                    GamePadConfirm();
                }
            }

            if (keyboardState.IsKeyUp(Keys.Back) && lastKeyboardState.IsKeyDown(Keys.Back))
            {
                OnHomeButtonClick(new Object(), new EventArgs());
            }

            if (keyboardState.IsKeyUp(Keys.Up) && lastKeyboardState.IsKeyDown(Keys.Up))
            {
                ButtonLayerIndex++;
            }

            if (keyboardState.IsKeyUp(Keys.Down) && lastKeyboardState.IsKeyDown(Keys.Down))
            {
                ButtonLayerIndex--;
            }

            // Left and right act every frame the key is held on layer 0; on other layers they act
            // once per press.
            if (keyboardState.IsKeyDown(Keys.Left) && upgradesComplete)
            {
                if (ButtonLayerIndex == 0 )
                {
                    OnPreviousButtonClick(new Object(), new EventArgs());
                }
                else if (lastKeyboardState.IsKeyUp(Keys.Left))
                {
                    ButtonIndex--;
                }
            }

			if (keyboardState.IsKeyDown(Keys.Right) && upgradesComplete)
			{
                if (ButtonLayerIndex == 0)
                {
                    OnNextButtonClick(new Object(), new EventArgs());
                }
				else if (lastKeyboardState.IsKeyUp(Keys.Right))
				{
					ButtonIndex++;
				}
			}

			// This must stay last so that next frame's release checks compare against this frame's
			// keys.
			lastKeyboardState = keyboardState;
		}

		// ------------------------------------------------------------------- //
		// AnimateIn
		// ------------------------------------------------------------------- //

        public override void AnimateIn(AnimateDelegate callback = null)
        {
            base.AnimateIn(callback);

            // The post-increment leaves upgradeIndex at 1 after the first step, which is where
            // NextUpgrade carries on.
            statsPanel.Visible = true;
            // Shows the first upgrade on the first character; upgradeIndex advances as each
            // upgrade starts. upgrades is indexed by hero (catboy, owlette, gekko), so the shown
            // hero's entry of characters picks it.
            AnimateStatsPanelIn(characters[upgradeIndex]);
            AnimateUpgrade(characters[upgradeIndex++], () => 
            {
                // This runs once every upgrade has played. Each button scales in from 0, and the
                // last argument steps through 140, 240, 340, 440 and 540 so they appear one after
                // another.
                NextUpgrade(() => 
                {
                    carousel.Interactive = true;

					homeButton.SetScale(0);
					Tweener
						.TweenTo(homeButton, a => a.Scale, new Vector2(1), 340, 140)
                        .Easing(EasingFunctions.BackOut)
                        .OnBegin(() => { homeButton.Visible = true; });

					settingsButton.SetScale(0);
					Tweener
						.TweenTo(settingsButton, a => a.Scale, new Vector2(1), 340, 240)
						.Easing(EasingFunctions.BackOut)
						.OnBegin(() => { settingsButton.Visible = true; });

                    nextButton.SetScale(0);
                    Tweener
                        .TweenTo(nextButton, a => a.Scale, new Vector2(1), 340, 340)
                        .Easing(EasingFunctions.BackOut)
                        .OnBegin(() => { nextButton.Visible = true; })
                        .OnEnd(() =>
                        {
                            // After scaling in, next and previous pulse between scale 1 and 1.24
                            // for as long as the scene lives.
                            Tweener
							.TweenTo(nextButton, a => a.Scale, new Vector2(1.24f), 800)
							.Easing(EasingFunctions.QuadraticInOut)
							.AutoReverse()
                            .RepeatForever();
                        });

                    previousButton.SetScale(0);
					Tweener
						.TweenTo(previousButton, a => a.Scale, new Vector2(1), 340, 440)
						.Easing(EasingFunctions.BackOut)
                        .OnBegin(() => { previousButton.Visible = true; })
						.OnEnd(() =>
						{
						    Tweener
						    .TweenTo(previousButton, a => a.Scale, new Vector2(1.24f), 800)
						    .Easing(EasingFunctions.QuadraticInOut)
						    .AutoReverse()
						    .RepeatForever();
						});

                    playButton.SetScale(0);
                    Tweener
                        .TweenTo(playButton, a => a.Scale, new Vector2(1), 340, 540)
                        .Easing(EasingFunctions.BackOut)
                        .OnBegin(() => { playButton.Visible = true; upgradesComplete = true; });
                });
            });
		}

		public void AnimateCharacterSelect()
		{
			var signals = (SceneSignalsObject)Signals;

            // The selection is read before any tween starts, so the hero passed to next is the one
            // on screen when the player confirmed.
            var selectedCharacter = carousel.SelectedCharacter;


			Tweener.
				TweenTo(statsPanel, a => a.Scale, new Vector2(0), 400)
                .Easing(EasingFunctions.BackIn);

			var option = (CharacterCarouselOption)carousel.SelectedOption;
            // The chosen option is moved to child index 0 of the carousel before its spine slides
            // out to three quarters of the screen width.
            carousel.AddChildAt(option, 0);
			Audio.PlayOneShot("sfx_rover_start_play_00");
			Tweener
				.TweenTo(option.spine, a => a.X, Game.Instance.VirtualScreenDimensions.Width * 0.75f, 420)
				.Easing(EasingFunctions.QuadraticIn)
				.OnEnd(() =>
				{
					// The next signal fires only after the slide-out finishes.
					signals.next.Dispatch(new CharacterSelectEventArgs(this, selectedCharacter));
				});

            // The voice line plays only when the save has playVo on. Names other than the three
            // heroes play nothing.
            if (Game.Instance.Common.save.playVo)
            {
                switch(selectedCharacter)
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

        /// <summary>
        /// index is a hero slot used to look up upgrades[index]. Any earlier scale tween is
        /// cancelled first, so quick repeated calls do not end with two tweens on the panel.
        /// </summary>
        public void AnimateStatsPanelIn(int index)
        {
            statsPanel.SetScale(0);

            if(statsScaleTween != null)
            {
                statsScaleTween.Cancel();
                statsScaleTween = null;
            }

            // Hero names outside the three cases fall back to progress slot 0.
            var characterId = 0;
            switch (carousel.SelectedCharacter)
            {
                case "catboy":
                    characterId = 0;
                    break;
                case "owlette":
                    characterId = 1;
                    break;
                case "gekko":
                    characterId = 2;
                    break;
            }

            // The saved progress is copied and the upgraded stat lowered by one (never below 0),
            // so the panel first shows the stats from before this upgrade. For example, progress
            // {3,2,4,1} with upgrades[index] = 1 is shown as {3,1,4,1}.
            var beforeProgressIndices = (int[])Game.Instance.Common.save.characterProgress[characterId].progressIndices.Clone();
            var progressIndices = new int[beforeProgressIndices.Length];
            Array.Copy(beforeProgressIndices, progressIndices, beforeProgressIndices.Length);
            
            progressIndices[upgrades[index]] = Math.Max(0, progressIndices[upgrades[index]] - 1);

            // Every bar is hidden, then bars are shown row by row on a delay of i * rows * 0.02 +
            // ii * 0.032 seconds. With 4 rows, bar 1 of row 2 appears at 0.192 seconds.
            for(var i = 0; i < statsPanel.bars.Length; i++)
            {
                for(var ii = 0; ii < statsPanel.bars[i].Length; ii++)
                {
                    statsPanel.bars[i][ii].Visible = false;
                }
            }

            for(var i = 0; i < progressIndices.Length; i++)
            {
                var index2 = progressIndices[i];
                for(var ii = 0; ii < index2; ii++)
                {
                    var _ii = ii;
                    var _i = i;
                    var bar = statsPanel.bars[_i][_ii];
                    
                    Utils.Delay(_i * progressIndices.Length * 0.02f + _ii * 0.032f, () => 
                    {
                        bar.Visible = true;
                    });
                }
            }

		    // The tween is kept so the next call can cancel it. When it ends,
		    // AnimateCharacterStats goes over the same bars again.
		    statsScaleTween = Tweener.TweenTo(statsPanel, a => a.Scale, new Vector2(0.8f), 400)
                .Easing(EasingFunctions.BackOut)
                .OnEnd(() =>
                {
                    AnimateCharacterStats(index);
                });
        }

        /// <summary>
        /// Applies the same lowered progress as AnimateStatsPanelIn but with shorter delays, 0.008
        /// per row step and 0.006 per bar. With 4 rows, bar 1 of row 2 is shown at 0.07 seconds.
        /// </summary>
        public void AnimateCharacterStats(int index)
        {
			var characterId = 0;
			switch (carousel.SelectedCharacter)
			{
				case "catboy":
					characterId = 0;
					break;
				case "owlette":
					characterId = 1;
					break;
				case "gekko":
					characterId = 2;
					break;
			}
            var beforeProgressIndices = (int[])Game.Instance.Common.save.characterProgress[characterId].progressIndices.Clone();
            var progressIndices = new int[beforeProgressIndices.Length];
            Array.Copy(beforeProgressIndices, progressIndices, beforeProgressIndices.Length);
			progressIndices[upgrades[index]] = Math.Max(0, progressIndices[upgrades[index]] - 1);
			for (var i = 0; i < progressIndices.Length; i++)
			{
				var index2 = progressIndices[i];
				for (var ii = 0; ii < index2; ii++)
				{
					var _ii = ii;
					var _i = i;
					var bar = statsPanel.bars[_i][_ii];

					Utils.Delay(_i * progressIndices.Length * 0.008f + _ii * 0.006f, () =>
					{
						bar.Visible = true;
					});
				}
			}
		}

        public void AnimateUpgrade(int index, Action callback)
        {
            // index picks the hero slot in upgrades, and the value found there is the stat row
            // being upgraded.
            var upgrade = upgrades[index];
            var character = carousel.SelectedCharacter;
            var reward = new LootReward(character, upgrade, Tweener);
            reward.SetPosition(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height * 0.5f);
            reward.Visible = false;
            AddChild(reward);
            reward.SetScale(0);
            // y is the panel height of that stat row's bar, where the reward lands. Rows other
            // than 0 to 3 leave y at 0.
            var y = 0;
            switch (upgrade)
            {
                case 0:
                    y = 126;
                    break;
                case 1:
                    y = 200;
                    break;
                case 2:
                    y = 272;
                    break;
				case 3:
					y = 342;
					break;
			}
            // The reward appears after a delay of 400. When it begins, it jumps 100 units below
            // centre and rises back while it scales up.
            Tweener
                .TweenTo(reward, a => a.Scale, new Vector2(1), 400, 400)
                .Easing(EasingFunctions.BackOut)
                .OnBegin(() => 
                { 
                    reward.Visible = true;

                    var position = reward.Position;
                    reward.SetPosition(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height * 0.5f + 100);
                    Tweener
                        .TweenTo(reward, a => a.Position, position, 400)
                        .Easing(EasingFunctions.CubicInOut);
                })
                .OnEnd(() => 
                {
                    Audio.PlayOneShot("sfx_ui_rover_upgrade_applied_00");

                    // The shrink and the flight to the stats row start together; the shrink is
                    // delayed by 80.
                    Tweener
                        .TweenTo(reward, a => a.Scale, new Vector2(0), 320, 80)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnEnd(() => 
                        {
                            reward.Destroy();

							var characterId = 0;
							switch (character)
							{
								case "catboy":
									characterId = 0;
									break;
								case "owlette":
									characterId = 1;
									break;
								case "gekko":
									characterId = 2;
									break;
							}

							// The live progress is read here rather than the lowered copy, so
							// progressIndices[upgrade] - 1 picks the bar that was just earned.
							var progressIndices = Game.Instance.Common.save.characterProgress[characterId].progressIndices;

                            var bar = statsPanel.bars[upgrade][progressIndices[upgrade] - 1];
                            // t runs from 0 to 1 and repeats, so the bar is visible only in the
                            // second half of each pass and blinks before it stays on.
                            var t = new TweenableValue();
                            Tweener
                                .TweenTo(t, a => a.value, 1, 200)
                                .Repeat(2)
                                .OnUpdate(() => 
                                { 
                                    bar.Visible = t.value >= 0.5f;
                                });

                            // The callback runs 0.9 seconds after the reward is destroyed, which
                            // gives the blink time to finish before the next step starts.
                            Utils.Delay(0.9f, () => 
                            {
                                if(callback != null)
                                {
                                    callback();
                                }
                            });
                        });

                    Tweener
                        .TweenTo(reward, a => a.Position, new Vector2(statsPanel.X - 88, y), 400)
                        .Easing(EasingFunctions.CubicInOut)
                        .OnEnd(() => 
                        {
                            // When the reward lands, the panel bumps up to full scale, then eases
                            // back to 0.8.
                            Tweener.TweenTo(statsPanel, a => a.Scale, new Vector2(1), 160).OnEnd(() => 
                            {
                                Tweener.TweenTo(statsPanel, a => a.Scale, new Vector2(0.8f), 180)
                                    .Easing(EasingFunctions.BackOut);
                            });
                        });
                });
        }

        /// <summary>
        /// Steps through the remaining upgrades by recursion. Each step moves the carousel on,
        /// rebuilds the panel, and schedules the next call from its own completion callback. With
        /// three upgrades, AnimateIn plays step 0, this method plays steps 1 and 2, and at 3 it
        /// runs callback.
        /// </summary>
        public void NextUpgrade(Action callback)
        {
            if(upgradeIndex < upgrades.Length)
            {
                carousel.Next();
                AnimateStatsPanelIn(characters[upgradeIndex]);
                AnimateUpgrade(characters[upgradeIndex++], () =>
                {
                    NextUpgrade(callback);
                });
            }
            else
            {
                if(callback != null)
                {
                    callback();
                }
            }
        }

        // ------------------------------------------------------------------- //
        // Callbacks
        // ------------------------------------------------------------------- //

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
            // Buttons and carousel are locked before the select animation, so a second press
            // cannot start another selection.
            playButton.Enabled = false;
            nextButton.Enabled = false;
            previousButton.Enabled = false;

            carousel.Interactive = false;

            AnimateCharacterSelect();
        }

        /// <summary>
        /// Buttons are disabled before the home signal is dispatched. This handler can also run
        /// from B or Back while the upgrade sequence is still playing.
        /// </summary>
        public void OnHomeButtonClick(object sender, EventArgs e)
        {
            playButton.Enabled = false;
            nextButton.Enabled = false;
            previousButton.Enabled = false;

            var signals = (SceneSignalsObject)Signals;

            signals.home.Dispatch(new SceneEventArgs(this));
        }

        public void OnSettingsButtonClick(object sender, EventArgs e)
        {
            // Settings is reported through the scene's previous signal.
            var signals = (SceneSignalsObject)Signals;

            signals.previous.Dispatch(new SceneEventArgs(this));
        }

        public void OnCarouselBegin()
        {
			Tweener.
				TweenTo(statsPanel, a => a.Scale, new Vector2(0), 400)
				.Easing(EasingFunctions.BackIn);
		}

		/// <summary>
		/// Runs only after upgradesComplete, because during the sequence NextUpgrade rebuilds the
		/// panel itself. Each hero name maps to its hero slot in upgrades.
		/// </summary>
		public void OnCarouselEnd()
        {
            if (upgradesComplete)
            {
                Audio.PlayOneShot("sfx_ui_rover_next_whoosh_00");

                switch (carousel.SelectedCharacter)
                {
                    case "catboy":
                        {
							AnimateStatsPanelIn(0);
                            break;
                        }
                    case "owlette":
                        {
							AnimateStatsPanelIn(1);
							break;
                        }
                    case "gekko":
                        {
							AnimateStatsPanelIn(2);

							break;
                        }
                }
            }
        }

		// ------------------------------------------------------------------- //
		// Private
		// ------------------------------------------------------------------- //

		private Sprite background;
		private CharacterCarousel carousel;
		private Button nextButton;
		private Button previousButton;
		private Button playButton;
		private Button homeButton;
		private Button settingsButton;
		private StatsPanel statsPanel;
	    /// <summary>
	    /// This is kept so AnimateStatsPanelIn can cancel an unfinished scale tween.
	    /// </summary>
	    private Tween statsScaleTween;
        /// <summary>
        /// This is the next position in characters to animate. It is advanced by AnimateIn and
        /// NextUpgrade.
        /// </summary>
        private int upgradeIndex;
        private int[] upgrades;
        private int[] characters;
        /// <summary>
        /// This stays false until the play button starts to appear. It gates confirm, left/right
        /// input and OnCarouselEnd.
        /// </summary>
        private bool upgradesComplete;
	}
}
