/*
 * Builds and runs the modal settings screen: a dimming overlay, a three-slice panel holding two
 * mute buttons, a language carousel and a close button, plus a privacy-policy text link in the
 * screen corner. Init creates every element hidden or at zero scale, AnimateIn fades and scales
 * them into view, and AnimateOut shrinks them away before calling back. Update turns gamepad and
 * keyboard releases into focus moves between button layers, carousel steps, confirm and close
 * actions. Choosing a language rebuilds the policy label in the new language's copy and font, then
 * fires the Language signal. Closing dispatches the scene's previous signal and the policy link
 * dispatches next, each only after AnimateOut finishes.
 */
namespace WELLEVIO
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MonoGame.Extended.BitmapFonts;
    using WELLEVIO.Core;

    public class SettingsScene : BaseScene
    {
        /// <summary>
        /// Scene-level signals holder that adds a Language signal to the node signals, so outside
        /// code can react when the carousel selection changes.
        /// </summary>
        public class SettingsSignalsObject : Node.NodeSignalsObject
        {
            /// <summary>
            /// Detaches the Language listeners before the base teardown runs, so subscribers are
            /// released along with the signals object.
            /// </summary>
            public override void Destroy()
            {
                this.Language.DetachAll();
                base.Destroy();
            }

            /// <summary>
            /// Dispatched from OnSelectorSelect with a null argument, so listeners get no event
            /// data and must read the current language from shared game state.
            /// </summary>
            public Signal Language { get; protected set; } = new Signal();
        }

        private Sprite overlay;

        private SlicePanel panel;

        private Button muteButton;
        private Button muteMusicButton;
        private Button closeButton;
        private Button policyButton;

        /// <summary>
        /// Public and created in the constructor, so listeners can attach to Language before Init
        /// runs.
        /// </summary>
        public SettingsScene.SettingsSignalsObject settingsSignals;
       
        private SpriteText policyLabel;
        private Sprite underline;

        private LanguageCarousel languageCarousel;

        public SettingsScene()
        {
            this.settingsSignals = new SettingsScene.SettingsSignalsObject();
        }

        /// <summary>
        /// Builds the whole scene tree once; children of the panel are positioned relative to the
        /// panel, while the overlay and policy button use virtual-screen coordinates.
        /// </summary>
        public override void Init()
        {
            base.Init();

            int sceneWidth  = Game.Instance.VirtualScreenDimensions.Width;
            int sceneHeight = Game.Instance.VirtualScreenDimensions.Height;

            var assets = Game.Instance.Assets;

            #region OVERLAY 
            // Full-screen white region tinted black; it starts hidden, and AnimateIn sets its
            // alpha to 0 and then tweens it up to 0.8.
            this.overlay = new Sprite(TextureRegion2D.White);
            this.overlay.Alpha = 0.8F;
            this.overlay.Tint = Microsoft.Xna.Framework.Color.Black;
            this.overlay.Interactive = true;
            this.overlay.Width = sceneWidth;
            this.overlay.Height = sceneHeight;
            this.overlay.SetAnchor(0.5F);
            this.overlay.SetPosition(sceneWidth * 0.5F, sceneHeight * 0.5F);
            this.overlay.Visible = false;
            this.AddChild(this.overlay);
            #endregion

            #region CONTAINER 
            // Top, middle and bottom slices make up the panel; its height is fixed at 550, which
            // also drives the close button placement below.
            this.panel = new SlicePanel(new TextureRegion2D[]
            {
                assets.GetTextureRegion("ui_panel_pause_setting_top"),
                assets.GetTextureRegion("ui_panel_pause_setting_middle"),
                assets.GetTextureRegion("ui_panel_pause_setting_bottom")
            });

            this.panel.SetPosition(sceneWidth * 0.5F, sceneHeight * 0.5F);
            this.panel.SetAnchor(0F, 0.5F);
            this.panel.SetHeight(550);

            this.AddChild(this.panel);
            #endregion

            #region MUTE BUTTON 
            // The two mute buttons sit at x = 90 and x = -90 inside the panel, mirrored around its
            // origin, and stay hidden until their AnimateIn tweens begin.
            this.muteButton = new SfxMuteButton(
                    assets.GetTextureRegion("btn_tertiary_out"),
                    assets.GetTextureRegion("btn_tertiary_over"),
                    assets.GetTextureRegion("btn_tertiary_down"),
                    assets.GetTextureRegion("icon_primary_small_sound"),
                    assets.GetTextureRegion("icon_primary_small_mute"))
            { Position = new Vector2(90F, 74F), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };

            this.panel.AddChild(this.muteButton);

            ((Button.ButtonSignalsObject)this.muteButton.Signals).Click.Add(new EventHandler<EventArgs>(this.OnMuteButtonClick));
            #endregion

            this.muteMusicButton = new MusicMuteButton(
                    assets.GetTextureRegion("btn_tertiary_out"),
                    assets.GetTextureRegion("btn_tertiary_over"),
                    assets.GetTextureRegion("btn_tertiary_down"),
                    assets.GetTextureRegion("icon_tertiary_small_music_on"),
                    assets.GetTextureRegion("icon_tertiary_small_music_off"))
            { Position = new Vector2(-90F, 74F), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false };

            this.panel.AddChild(this.muteMusicButton);
            ((Button.ButtonSignalsObject)this.muteMusicButton.Signals).Click.Add(new EventHandler<EventArgs>(this.OnMuteMusicButtonClick));

            #region LANGUAGE SELECTION 
            // The third argument is true only for the first entry; the language codes here must
            // match the keys used in the copy table read by OnSelectorSelect.
            this.languageCarousel = new LanguageCarousel(new LanguageConfig[]
            {
                new LanguageConfig ("en",    "English",            true),
                new LanguageConfig ("fr",    "Français",           false),
                new LanguageConfig ("de",    "Deutsche",           false),
                new LanguageConfig ("it",    "Italiano",           false),
                new LanguageConfig ("cn",    "中文",               false),
                new LanguageConfig ("kr",    "한국어",             false),
                new LanguageConfig ("ru",    "Pусский",            false),
                new LanguageConfig ("es",    "Español de Castilla",false),
                new LanguageConfig ("es-LA",    "Español (LATAM)",false),
                new LanguageConfig ("pt",    "Português",          false),
                new LanguageConfig ("pl",    "Polski",             false),
                new LanguageConfig ("tr",    "Türk",               false),
            });

            this.panel.AddChild(this.languageCarousel);
            this.languageCarousel.Y = -80F;
            // Every carousel selection goes through OnSelectorSelect, which rebuilds the policy
            // label for the new language.
            this.languageCarousel.signals.select.Add(new EventHandler<EventArgs>(this.OnSelectorSelect));
            #endregion

            #region CLOSE BUTTON 
            // Placed at the panel's top-right from its size: with the height set to 550, y = -550
            // * 0.5 + 12 = -263, and x is half the panel width minus 20.
            this.closeButton = new Button(
                    assets.GetTextureRegion("btn_secondary_small_out"),
                    assets.GetTextureRegion("btn_secondary_small_over"),
                    assets.GetTextureRegion("btn_secondary_small_down"),
                    assets.GetTextureRegion("icon_primary_small_close"))
            { Position = new Vector2(panel.GetWidth() * 0.5F - 20F, -panel.GetHeight() * 0.5F + 12F), OverSoundName = "sfx_btn_rollover_light_00", ClickSoundName = "sfx_btn_click_light_00", Visible = false }; 

            this.panel.AddChild(this.closeButton);
            ((Button.ButtonSignalsObject)this.closeButton.Signals).Click.Add(new EventHandler<EventArgs>(this.OnCloseButtonClick));
            #endregion

            #region POLICY BUTTON 
            // Text link with an empty texture; its visible parts are the label and underline added
            // to its Animation, and Animate = false turns off the button's own animation.
            this.policyButton = new Button(TextureRegion2D.Empty, null, null, null)
            { Position = new Vector2(Game.Instance.GetLeftEdge() + 80, sceneHeight - 60) };

            this.policyButton.Animate = false;

            // The button is only added to the scene when Utils.IsFTU is false, but its click
            // handler is still wired, and the Help key calls OnPolicyButtonClick directly either
            // way.
            if(!Utils.IsFTU)
                this.AddChild(this.policyButton);

            ((Button.ButtonSignalsObject)this.policyButton.Signals).Click.Add(new EventHandler<EventArgs>(this.OnPolicyButtonClick));

            // Seal image attached to the panel at (260, 150), three-quarter scale, anchored at its
            // top centre.
            Sprite kidsafeSealSprite = new Sprite(assets.GetTextureRegion("kidSAFE_COPPA_seal"));
            kidsafeSealSprite.SetPosition(260, 150);
            kidsafeSealSprite.SetScale(0.75F);
            kidsafeSealSprite.SetAnchor(0.5F, 0);
            panel.AddChild(kidsafeSealSprite);

            // Text is looked up by section, key and the current language code; the same lookup and
            // font choice are repeated in OnSelectorSelect.
            string privacyPolicyLabelText = (string)Game.Instance.Common.copy["settings"]["privacy_policy"][Game.Instance.Common.language];
            // UseNoto picks between two 42pt bitmap fonts, and the label is drawn at half scale.
            BitmapFont privacyLabelFont = Game.Instance.UseNoto() ? Game.Instance.Assets.GetBitmapFont("noto_sans_kr_42pt") : Game.Instance.Assets.GetBitmapFont("arial_regular_white_42");

            this.policyLabel = new SpriteText(privacyPolicyLabelText, privacyLabelFont);

            this.policyLabel.SetScale(0.5F);
            this.policyButton.Animation.AddChild(this.policyLabel);

            this.policyLabel.Visible = false;

            // Labels in the Noto font are raised 5 units, and OnSelectorSelect repeats this offset
            // when it rebuilds the label.
            if (Game.Instance.UseNoto())
            {
                this.policyLabel.Y = -5F;
            }

            // Thin 2-unit line under the label, 5 units wider than it; its width has to be
            // recomputed whenever the label is rebuilt.
            this.underline = new Sprite(TextureRegion2D.White);
            this.underline.Y = 26F;
            this.underline.Width = policyLabel.Width + 5F;
            this.underline.Height = 2F;
            this.underline.SetAnchor(0, 0.5F);
            this.policyButton.Animation.AddChild(this.underline);

            this.underline.Visible = false;
            #endregion

            // The mute buttons form one navigation layer; the second layer holds only a
            // placeholder button, and Update treats ButtonLayerIndex 1 as the row where left and
            // right drive the carousel.
            this.buttonLayers.Add(new ButtonLayer(new Button[] { this.muteMusicButton, this.muteButton }));

            Button dummy = new Button(TextureRegion2D.Empty, TextureRegion2D.Empty, TextureRegion2D.Empty, null);
            this.buttonLayers.Add(new ButtonLayer(new Button[] { dummy }));

            #region FIRE TV 
            // When Utils.Device.FireTV is set, the focused button is hovered right away and hint
            // glyphs are attached to the policy label and the close button.
            if (Utils.Device.FireTV)
            {
                this.currentButton.OnMouseOver(new InteractionData());
                Sprite menuGlyph = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_menu"));
                menuGlyph.SetAnchor(0.5F);
                menuGlyph.X = -35f;
                policyLabel.AddChild(menuGlyph);

                Sprite backGlyph = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
                backGlyph.SetAnchor(0.5F);
                backGlyph.X = 40f;
                backGlyph.Y = -40f;
                closeButton.Animation.AddChild(backGlyph);

                // Stops the platform's default back handling, so the Back key reaches Update and
                // closes the scene.
                MonoGameAndroidGameView.PreventDefaultBack = true;
            }
            #endregion 
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// The hit area is rebuilt on each Show from the button's current position and the label's
        /// size: it reaches 100 units above the button and is 100 units taller than the label.
        /// </summary>
        public override void Show()
        {
            base.Show();
            this.policyButton.HitArea = new Rectangle((int)this.policyButton.X, (int)this.policyButton.Y - 100, (int)this.policyLabel.Width, (int)this.policyLabel.Height + 100);

            #region FIRE TV 
            if (Utils.Device.FireTV)
            {
                this.currentButton.OnMouseOver(new InteractionData());
            }
            #endregion 
        }

        /// <summary>
        /// Resets every animated element to its start state, either alpha 0 or scale 0, before the
        /// tweens run; each element becomes visible from its tween's OnBegin.
        /// </summary>
        public override void AnimateIn(AnimateDelegate callback = null)
        {
            this.overlay.Alpha = 0.0F;
            this.policyButton.Alpha = 1F;
            this.policyButton.Visible = true;
            this.Tweener.TweenTo(this.overlay, (Sprite a) => a.Alpha, 0.8F, 240, 340).Easing(EasingFunctions.QuadraticInOut).OnBegin(delegate
            {
                this.overlay.Visible = true;
            }).OnEnd(delegate
            {
                this.policyLabel.Alpha = 0F;
                this.policyLabel.Visible = true;
                // The label and underline fade in only after the overlay tween ends, so the link
                // appears after the screen has darkened.
                this.Tweener.TweenTo(this.policyLabel, (SpriteText a) => a.Alpha, 1F, 240, 100).Easing(EasingFunctions.QuadraticInOut);

                this.underline.Alpha = 0F;
                this.underline.Visible = true;
                this.Tweener.TweenTo(this.underline, (Sprite a) => a.Alpha, 1F, 240, 100).Easing(EasingFunctions.QuadraticInOut);
            });

            // Reads the panel's current scale as the tween target; this relies on AnimateOut
            // restoring the scale after it shrinks the panel.
            Vector2 panelScale = this.panel.Scale;
            this.panel.SetScale(0F);
            this.Tweener.TweenTo(this.panel, (SlicePanel a) => a.Scale, panelScale, 340, 400).Easing(EasingFunctions.BackOut).OnBegin(delegate
            {
                this.panel.Visible = true;
            });
            this.muteButton.SetScale(0F);
            // The staggered last arguments (400, 540, 640) order the panel, the mute buttons and
            // the close button one after another.
            this.Tweener.TweenTo(this.muteButton, (Button a) => a.Scale, new Vector2(1F), 340, 540).Easing(EasingFunctions.BackOut).OnBegin(delegate
            {
                this.muteButton.Visible = true;
            });
            this.muteMusicButton.SetScale(0F);
            this.Tweener.TweenTo(this.muteMusicButton, (Button a) => a.Scale, new Vector2(1F), 340, 540).Easing(EasingFunctions.BackOut).OnBegin(delegate
            {
                this.muteMusicButton.Visible = true;
            });
            this.closeButton.SetScale(0F);
            this.Tweener.TweenTo(this.closeButton, (Button a) => a.Scale, new Vector2(1F), 340, 640).Easing(EasingFunctions.BackOut).OnBegin(delegate
            {
                this.closeButton.Visible = true;
            });

            // The callback runs at the end of this method, not from a tween's OnEnd as in
            // AnimateOut.
            if (callback != null)
            {
                callback(this);
            }
        }

        /// <summary>
        /// Fades out the overlay and policy link and shrinks the panel; its children shrink with
        /// it, and the callback runs only when the panel tween ends.
        /// </summary>
        public override void AnimateOut(AnimateDelegate callback = null)
        {
            this.Tweener.TweenTo(this.overlay, (Sprite a) => a.Alpha, 0.0F, 240, 0).Easing(EasingFunctions.QuadraticInOut).OnEnd(delegate
            {
                this.overlay.Visible = false;
            });
            this.Tweener.TweenTo(this.policyButton, (Button a) => a.Alpha, 0.0F, 240, 0).Easing(EasingFunctions.QuadraticInOut).OnEnd(delegate
            {
                this.policyButton.Visible = false;
            });
            // Saved so the OnEnd handler can restore the original scale once the panel is hidden;
            // without this, the next AnimateIn would tween the panel to zero.
            Vector2 panelScale = this.panel.Scale;
            this.Tweener.TweenTo(this.panel, (SlicePanel a) => a.Scale, default(Vector2), 240, 0).Easing(EasingFunctions.BackIn).OnEnd(delegate
            {
                this.panel.Visible = false;
                this.panel.Scale = panelScale;
                if (callback != null)
                {
                    callback(this);
                }
            });
        }

        /// <summary>
        /// Input acts on release: an action fires when a control was down in the previous frame and
        /// is up in this one.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            #region GAMEPAD 
            // The gamepad snapshots are swapped at the start of the frame, while the keyboard
            // snapshot is stored at the end; both give a one-frame previous/current pair.
            this.lastFrameGamePadState = this.currentGamePadState;
            this.currentGamePadState = GamePad.GetState(PlayerIndex.One);

            if (this.lastFrameGamePadState.Buttons.A == ButtonState.Pressed)
            {
                if (this.currentGamePadState.Buttons.A == ButtonState.Released)
                {
                    // After the generic confirm, a focused mute button also gets a synthetic
                    // MouseUp.
                    GamePadConfirm();
                    
                    if( this.currentButton == this.muteButton)
                    {
                        this.muteButton.MouseUp(new InteractionData());
                    }
                    else if(this.currentButton == this.muteMusicButton)
                    {
                        this.muteMusicButton.MouseUp(new InteractionData());
                    }
                }
            }

            if (this.lastFrameGamePadState.Buttons.B == ButtonState.Pressed)
            {
                if (this.currentGamePadState.Buttons.B == ButtonState.Released)
                {
                    // B acts like the close button, with a throwaway sender and empty args.
                    this.OnCloseButtonClick(new Object(), new EventArgs());
                }
            }

            if (this.lastFrameGamePadState.DPad.Up == ButtonState.Pressed)
            {
                if (this.currentGamePadState.DPad.Up == ButtonState.Released)
                {
                    // Up raises the layer index and Down lowers it; landing on layer 1 turns on
                    // the carousel's hover, and any other layer turns it off.
                    ButtonLayerIndex++;
                    if (ButtonLayerIndex == 1)
                    {
                        this.languageCarousel.SetHover(true);
                    }
                    else
                    {
                        this.languageCarousel.SetHover(false);
                    }
                }
            }

            if (this.lastFrameGamePadState.DPad.Down == ButtonState.Pressed)
            {
                if (this.currentGamePadState.DPad.Down == ButtonState.Released)
                {
                    ButtonLayerIndex--;
                    if (ButtonLayerIndex == 1)
                    {
                        this.languageCarousel.SetHover(true);
                    }
                    else
                    {
                        this.languageCarousel.SetHover(false);
                    }
                }
            }

            if (this.lastFrameGamePadState.DPad.Left == ButtonState.Pressed)
            {
                if (this.currentGamePadState.DPad.Left == ButtonState.Released)
                {
                    // On the carousel layer, left and right step through languages; on other
                    // layers they move focus between buttons in the layer.
                    if (ButtonLayerIndex == 1)
                    {
                        this.languageCarousel.Previous();
                    }
                    else
                    {
                        ButtonIndex--;
                    }    
                }
            }

            if (this.lastFrameGamePadState.DPad.Right == ButtonState.Pressed)
            {
                if (this.currentGamePadState.DPad.Right == ButtonState.Released)
                {
                    if (ButtonLayerIndex == 1)
                    {
                        this.languageCarousel.Next();
                    }
                    else
                    {
                        ButtonIndex++;
                    }
                }
            }

            #endregion

            // The keyboard handling mirrors the gamepad: Enter confirms, Back closes, Help opens
            // the policy, and the arrow keys navigate.
            KeyboardState currentState = Keyboard.GetState();

            if (currentState.IsKeyUp(Keys.Enter) && this.lastKeyboardState.IsKeyDown(Keys.Enter))
            {
                GamePadConfirm();

                if (this.currentButton == this.muteButton)
                {
                    this.muteButton.MouseUp(new InteractionData());
                }
                else if (this.currentButton == this.muteMusicButton)
                {
                    this.muteMusicButton.MouseUp(new InteractionData());
                }
            }

            if (currentState.IsKeyUp(Keys.Back) && this.lastKeyboardState.IsKeyDown(Keys.Back))
            {
                this.OnCloseButtonClick(new Object(), new EventArgs());
            }

            if (currentState.IsKeyUp(Keys.Help) && this.lastKeyboardState.IsKeyDown(Keys.Help))
            {
                this.OnPolicyButtonClick( new Object(), new EventArgs());
            }

            if (currentState.IsKeyUp(Keys.Up) && this.lastKeyboardState.IsKeyDown(Keys.Up))
            {
                ButtonLayerIndex++;
                if (ButtonLayerIndex == 1)
                {
                    this.languageCarousel.SetHover(true);
                }
                else
                {
                    this.languageCarousel.SetHover(false);
                }
            }

            if (currentState.IsKeyUp(Keys.Down) && this.lastKeyboardState.IsKeyDown(Keys.Down))
            {
                ButtonLayerIndex--;
                if (ButtonLayerIndex == 1)
                {
                    this.languageCarousel.SetHover(true);
                }
                else
                {
                    this.languageCarousel.SetHover(false);
                }
            }

            if (currentState.IsKeyUp(Keys.Left) && this.lastKeyboardState.IsKeyDown(Keys.Left))
            {
                if (ButtonLayerIndex == 1)
                {
                    this.languageCarousel.Previous();
                }
                else
                {
                    ButtonIndex--;
                }
            }

            if (currentState.IsKeyUp(Keys.Right) && this.lastKeyboardState.IsKeyDown(Keys.Right))
            {
                if (ButtonLayerIndex == 1)
                {
                    this.languageCarousel.Next();
                }
                else
                {
                    ButtonIndex++;
                }
            }

            // Stored last so that the next frame compares against this frame's keys.
            this.lastKeyboardState = currentState;
        }

        /// <summary>
        /// Waits for AnimateOut to finish, then dispatches previous with this scene as the event
        /// argument.
        /// </summary>
        public void OnCloseButtonClick(object sender, EventArgs e)
        {
            this.AnimateOut(delegate (BaseScene scene)
            {
                ((BaseScene.SceneSignalsObject)this.Signals).previous.Dispatch(new SceneEventArgs(this));
            });
        }

        public void OnMuteButtonClick(object sender, EventArgs e)
        {
           
        }

        public void OnMuteMusicButtonClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the policy label rather than changing its text, since the font can change with
        /// the language through UseNoto.
        /// </summary>
        public void OnSelectorSelect(object sender, EventArgs e)
        {
            string privacyPolicyLabelText = (string)Game.Instance.Common.copy["settings"]["privacy_policy"][Game.Instance.Common.language];
            BitmapFont privacyLabelFont = Game.Instance.UseNoto() ? Game.Instance.Assets.GetBitmapFont("noto_sans_kr_42pt") : Game.Instance.Assets.GetBitmapFont("arial_regular_white_42");

            // The old label is destroyed and a new one is attached to the button's Animation in
            // its place; the underline width is then recalculated from the new label.
            this.policyLabel.Destroy();
            this.policyLabel = new SpriteText(privacyPolicyLabelText, privacyLabelFont);
            this.policyLabel.SetScale(0.5F);
            this.policyButton.Animation.AddChild(this.policyLabel);

            this.underline.Width = policyLabel.Width + 5F;

            // Fired after the label is rebuilt, so listeners run once the new language's text is
            // in place.
            settingsSignals.Language.Dispatch(null);

            if(Game.Instance.UseNoto())
            {
                this.policyLabel.Y = -5F;
            }
        }

        /// <summary>
        /// Like closing, but it dispatches next instead of previous once AnimateOut completes.
        /// </summary>
        void OnPolicyButtonClick(object sender, EventArgs e)
        {
            this.AnimateOut(delegate (BaseScene scene)
            {
                ((SceneSignalsObject)this.Signals).next.Dispatch(new SceneEventArgs(this));
            });
        }
    }
}
