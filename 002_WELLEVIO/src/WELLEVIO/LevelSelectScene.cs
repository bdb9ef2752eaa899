/*
 * Builds and runs a side-scrolling level-select map in which a parallax camera pans across a row
 * of level buttons laid out from save data and level JSON. The constructor builds ten layered
 * containers, registers them with a Camera2d at different parallax factors, fills each layer, and
 * places the camera on the last played or newly unlocked level. Each Update clamps the shared
 * cameraSmooth target, eases the camera toward it, and applies held arrow scrolling. It then bobs
 * the buttons, steps particles, culls off-screen children, and moves the idle characters and the
 * passing rover. Pointer drags, the arrow buttons, tweens and gamepad or keyboard focus all steer
 * the camera only by writing cameraSmooth. Clicking a level or the back or settings button
 * dispatches the scene's next, home or pause signal.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELLEVIO.Particles;
using WELLEVIO.Core;
using static WELLEVIO.EasingFunctions;
using Newtonsoft.Json.Linq;


namespace WELLEVIO
{
	class LevelSelectScene : BaseScene
	{
		/// <summary>
		/// Drives all parallax layers; position is read for culling and reveal checks, and target
		/// is eased toward cameraSmooth each frame.
		/// </summary>
		private Camera2d            camera;

		/// <summary>
		/// Arrow-button scroll rate, multiplied by deltaTime; if deltaTime is in seconds at 60
		/// frames, that is about 20.7 units per frame.
		/// </summary>
		private int      scrollSpeed    = 1240;
		/// <summary>
		/// Pointer-down ignores input while this is false; the unlock animation and the
		/// locked-level camera tween clear it until they finish.
		/// </summary>
		private bool     scrollable     = true;

		/// <summary>
		/// Set while the previous or next arrow is held; Update moves cameraSmooth by scrollSpeed
		/// each frame while set.
		/// </summary>
		private bool     scrollLeft;
		private bool     scrollRight;

		/// <summary>
		/// dragging starts on pointer down; dragOffset holds pointer position plus camera position
		/// at that moment, so a later move can turn pointer travel into a camera position.
		/// </summary>
		private bool     dragging;
		private Vector2 dragOffset;
		/// <summary>
		/// Desired camera position, written by drags, arrows, tweens and keyboard or gamepad focus,
		/// and clamped to 0..8192 in Update; the camera itself only follows it gradually.
		/// </summary>
		public Vector2 cameraSmooth    = new Vector2();

		/// <summary>
		/// Full-screen interactive layer that receives mouse and touch input for dragging the map.
		/// </summary>
		Container interactionLayer;
		Container skyLayer;
		Container starLayer;
		Container backgroundLayer;
		Container caveLayer;
		Container midgroundLayer;
		Container particleLayer;
		/// <summary>
		/// Level buttons and the idle character animations are placed on these layers in world
		/// coordinates; the camera shifts each layer by its parallax factor.
		/// </summary>
		Container spineLayer;
		Container buttonLayer;
		Container foregroundLayer;
		Container roverLayer;

		List<LevelSelectButton> levelButtons = new List<LevelSelectButton>();
		
		/// <summary>
		/// After CreateButtonLayer, lastUnlocked is the highest-index unlocked level and lastPlayed
		/// is the button whose index equals the saved level.
		/// </summary>
		LevelSelectButton lastUnlocked     = null;
		LevelSelectButton lastPlayed       = null;
		/// <summary>
		/// True while the unlock animation runs; OnLevelButtonClick ignores every click until it
		/// ends.
		/// </summary>
		bool              unlockingLevel   = false;

		/// <summary>
		/// Id of the pointer that owns the current drag, or -1 when none does; other pointers are
		/// ignored during a drag.
		/// </summary>
		int              currentPointerId = -1;

		Button backButton;
		Button nextButton;
		Button previousButton;
		Button settingsButton;

		/// <summary>
		/// Index order matters: Update, the spine code and the rover code address layers by
		/// position, such as 4 for the spine layer, 7 for buttons and 9 for the rover.
		/// </summary>
		Camera2dLayer[] cameraLayers;

		List<MenuSpine> spineAnimations = new List<MenuSpine>();

		List<SmokeStack> smokeStacks = new List<SmokeStack>();
        
        /// <summary>
        /// One-shot emitters, such as the unlock star burst, that Update steps each frame when not
        /// in low quality.
        /// </summary>
        List<WELLEVIO.Particles.Emitter> emitters = new List<WELLEVIO.Particles.Emitter>();

        /// <summary>
        /// The single rover currently driving by, or null; roverDirection is -1 for right-to-left
        /// and 1 for left-to-right.
        /// </summary>
        Sprite      rover;
        int         roverDirection;
        /// <summary>
        /// Handle to the most recently scheduled random event, kept so that starting a level can
        /// stop the pending drive-by.
        /// </summary>
        DelayedAction randomEventDelay;

        bool lowQuality;

		public LevelSelectScene()
        {
            interactionLayer = new Container();
			// The hit area spans the whole virtual screen, so a drag can start anywhere not
			// covered by a button.
			interactionLayer.HitArea = new Rectangle(0, 0, Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height);
            interactionLayer.Interactive = true;
            // Children are added in back-to-front drawing order, so the rover layer is drawn over
            // everything else in this list.
            AddChild(interactionLayer);

			skyLayer = new Container();
			AddChild(skyLayer);

			starLayer = new Container();
			AddChild(starLayer);

			backgroundLayer = new Container();
			AddChild(backgroundLayer);

			caveLayer = new Container();
			AddChild(caveLayer);
            
            spineLayer = new Container();
            AddChild(spineLayer);

            midgroundLayer = new Container();
			AddChild(midgroundLayer);

            buttonLayer = new Container();
            AddChild(buttonLayer);

            particleLayer = new Container();
			AddChild(particleLayer);

            foregroundLayer = new Container();
			AddChild(foregroundLayer);

			roverLayer = new Container();
			AddChild(roverLayer);

			// Parallax factors: a factor of 1 moves with the camera, lower ones lag behind and
			// higher ones move faster. With the camera at 1000, the sky shifts 24 units, the
			// background 840 and the rover layer 1640.
			cameraLayers = new Camera2dLayer[] {
				new Camera2dLayer(skyLayer,         new Vector2(0.024f, 1)),
				new Camera2dLayer(starLayer,        new Vector2(0.024f, 1)),
				new Camera2dLayer(backgroundLayer,  new Vector2(0.84f, 1)),
				new Camera2dLayer(caveLayer,        new Vector2(0.92f, 1)),
                new Camera2dLayer(spineLayer,       new Vector2(0.96f, 1)),
                new Camera2dLayer(midgroundLayer,   new Vector2(1.0f, 1)),
				new Camera2dLayer(particleLayer,    new Vector2(1.0f, 1)),
				new Camera2dLayer(buttonLayer,      new Vector2(1.0f, 1)),
				new Camera2dLayer(foregroundLayer,  new Vector2(1.42f, 1)),
				new Camera2dLayer(roverLayer,      	new Vector2(1.64f, 1))
			};

			// The second point is the camera offset; CullLayer and CullButtons add offset.X when
			// they turn world positions into screen positions.
			camera = new Camera2d(new Point(0, 0), new Point(Game.Instance.GetLeftEdge(), 0));
			camera.AddLayer(cameraLayers[0]);
			camera.AddLayer(cameraLayers[1]);
			camera.AddLayer(cameraLayers[2]);
			camera.AddLayer(cameraLayers[3]);
			camera.AddLayer(cameraLayers[4]);
			camera.AddLayer(cameraLayers[5]);
			camera.AddLayer(cameraLayers[6]);
			camera.AddLayer(cameraLayers[7]);
			camera.AddLayer(cameraLayers[8]);
			camera.AddLayer(cameraLayers[9]);

			// Build order matters: CreateParticleLayer needs particleLayer for its emitters, and
			// CreateButtonLayer must run before the target calculation because it sets
			// lastUnlocked and lastPlayed.
			CreateSkyLayer();
			CreateBackgroundLayer();
			CreateCaveLayer();
			CreateMidgroundLayer();
			CreateParticleLayer();
			CreateSpineAnimations();
			CreateForegroundLayer();
            CreateButtonLayer();
			
			int target;

			// Centres the camera on the newly unlocked level when it directly follows the last
			// played one, otherwise on the last played level. With a virtual width of 1280 and a
			// button at X 1000, the target is 1000 - 640 - 18 = 342.
			if (lastUnlocked != null && lastUnlocked.Index - 1 == lastPlayed.Index)
			{
				target = (int)(lastUnlocked.X - (Game.Instance.VirtualScreenDimensions.Width * 0.5f) - 18);
			}
			else
			{
				target = (int)(lastPlayed.X - (Game.Instance.VirtualScreenDimensions.Width * 0.5f) - 18);
			}

			// On TV the focused button starts at the last played level so that directional input
			// continues from there.
			if (WELLEVIO.Utils.Device.TV)
            {
                ButtonIndex = (int)lastPlayed.Index;
            }
			
			cameraSmooth.X = target;
			
			// Same clamp to the 0..8192 scroll range as Update and FocusLevel.
			if (cameraSmooth.X < 0)
			    cameraSmooth.X = 0;
            if (cameraSmooth.X > 8192)
                cameraSmooth.X = 8192;

			// SetTarget followed by Update places the camera on the start position at once, so the
			// reveal loop below sees the final camera position.
			camera.SetTarget(cameraSmooth.ToPoint());
			camera.Update();

			int revealed = 0;

			// Buttons whose screen X falls between 0 and half the window width are shown here with
			// a growing delay of 600 + revealed * 140. Reveal is cleared so RevealLevelButtons
			// does not handle them again.
			for (int i = 0; i < levelButtons.Count; i++)
			{
				LevelSelectButton button = levelButtons[i];
				float x = button.X - camera.position.X;

				if (x > 0 && x < Game.Instance.Window.ClientBounds.Width * 0.5f)
				{
					revealed++;

                    button.Reveal = false;
					AnimateLevelButton(button, 600 + (revealed * 0.14f) * 1000);
				}
			}
			
			// Runs after the camera is placed; it only animates when the lastUnlocked save entry
			// is still flagged to animate.
			AnimateLevelUnlock();

			AssetManager assets = Game.Instance.Assets;

            // On TV the arrow buttons keep only their icon; the three state textures are empty.
            nextButton = new Button(
                WELLEVIO.Utils.Device.TV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                WELLEVIO.Utils.Device.TV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                WELLEVIO.Utils.Device.TV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("icon_primary_small_next"))
            {
                Position = new Vector2(Game.Instance.GetRightEdge() - 100, Game.Instance.VirtualScreenDimensions.Height - 80),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            // Down starts scrolling and Up stops it; the ButtonEventArgs check skips events that
            // carry no interaction data.
            Button.ButtonSignalsObject nextButtonButtonSignals = (Button.ButtonSignalsObject)nextButton.Signals;
			nextButtonButtonSignals.Up.Add((object sender, EventArgs e) =>
			{
				if (e is ButtonEventArgs)
				{
					OnNextButtonUp(((ButtonEventArgs)e).Event);
				}
			});
			nextButtonButtonSignals.Down.Add((object sender, EventArgs e) =>
			{
				if (e is ButtonEventArgs)
				{
					OnNextButtonDown(((ButtonEventArgs)e).Event);
				}
			});
			AddChild(nextButton);

            previousButton = new Button(
                WELLEVIO.Utils.Device.TV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                WELLEVIO.Utils.Device.TV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                WELLEVIO.Utils.Device.TV ? TextureRegion2D.Empty : assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("icon_primary_small_previous"))
            {
                Position = new Vector2(Game.Instance.GetLeftEdge() + 100, Game.Instance.VirtualScreenDimensions.Height - 80),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            Button.ButtonSignalsObject previousButtonSignals = (Button.ButtonSignalsObject)previousButton.Signals;
			previousButtonSignals.Up.Add((object sender, EventArgs e) =>
			{
				if (e is ButtonEventArgs)
				{
					OnPreviousButtonUp(((ButtonEventArgs)e).Event);
				}
			});
			previousButtonSignals.Down.Add((object sender, EventArgs e) =>
			{
				if (e is ButtonEventArgs)
				{
					OnPreviousButtonDown(((ButtonEventArgs)e).Event);
				}
			});
			AddChild(previousButton);

            backButton = new Button(
                assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_back"))
            {
                Position = new Vector2((Game.Instance.GetLeftEdge() + 100), 100),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            ((Button.ButtonSignalsObject)backButton.Signals).Click.Add(OnBackButtonClick);
			AddChild(backButton);

            settingsButton = new Button(
                assets.GetTextureRegion("btn_primary_small_out"),
                assets.GetTextureRegion("btn_primary_small_over"),
                assets.GetTextureRegion("btn_primary_small_down"),
                assets.GetTextureRegion("icon_primary_small_settings"))
            {
                Position = new Vector2((Game.Instance.GetRightEdge() - 100), 100),
                OverSoundName = "sfx_btn_rollover_light_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };
            ((Button.ButtonSignalsObject)settingsButton.Signals).Click.Add(OnSettingsButtonClick);
			AddChild(settingsButton);
			
            // Mouse and touch share one set of handlers, and releases outside the layer also end a
            // drag.
            interactionLayer.MouseDown = OnPointerDown;
            interactionLayer.MouseMove = OnPointerMove;
            interactionLayer.MouseUp = OnPointerUp;
            interactionLayer.MouseUpOutside = OnPointerUp;
            interactionLayer.TouchStart = OnPointerDown;
            interactionLayer.TouchMove = OnPointerMove;
            interactionLayer.TouchEnd = OnPointerUp;
            interactionLayer.TouchEndOutside = OnPointerUp;

			// Starts the self-rescheduling chain of rover drive-bys.
			RandomEvent();

            #region tv support code

            // Registers back and settings as a focus row after the level-button row that
            // CreateButtonLayer added.
            buttonLayers.Add(new ButtonLayer(new Button[] { backButton, settingsButton }));

            if (WELLEVIO.Utils.Device.TV)
            {
                // On TV a back-hint icon is attached to the back button's animation container,
                // offset to its upper right.
                var back_fire = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
                back_fire.SetAnchor(0.5f);
                back_fire.X = 40f;
                back_fire.Y = -40f;

                backButton.Animation.AddChild(back_fire);
            }
            #endregion
        }

		public override void Init()
		{
			base.Init();
		}

		public override void Show()
		{
			// Settings is disabled when clicked, so showing the scene again re-enables it.
			base.Show();

			settingsButton.Enabled = true;

			// UpdateInput is skipped while blockKeyInput is set, so keys and buttons are ignored
			// for 0.2 after the scene shows.
			blockKeyInput = true;
			
			Utils.Delay(0.2f, () => { blockKeyInput = false; });

            if (WELLEVIO.Utils.Device.TV)
            {
                // On TV the focused button is highlighted after 0.5 by simulating a mouse-over.
                Utils.Delay(0.5f, () =>
                {
                    currentButton.OnMouseOver(new InteractionData());
                });
            }
		}

		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			// The camera uses the target eased on the previous frame; the new easing step below
			// takes effect on the next Update.
			camera.Update();

			int maxScroll = 8192;

			if (cameraSmooth.X < 0)
				cameraSmooth.X = 0;
			if (cameraSmooth.X > maxScroll)
				cameraSmooth.X = maxScroll;

			// At either end of the range the matching arrow is hidden, its pressed state is
			// released and its scroll flag is cleared, so holding it cannot keep pushing past the
			// limit. The arrow becomes visible again once the camera leaves the edge.
			if (cameraSmooth.X == 0)
			{
				if (previousButton.Visible)
				{
					previousButton.Visible = false;
					previousButton.OnMouseUp(new InteractionData());
                    scrollLeft = false;
                }
			}
			else
			{
				previousButton.Visible = true;
			}

			if (cameraSmooth.X == maxScroll)
			{
				if (nextButton.Visible)
				{
					nextButton.Visible = false;
					nextButton.OnMouseUp(new InteractionData());
                    scrollRight = false;
                }
			}
			else
			{
				nextButton.Visible = true;
			}

			// Moves the camera target 14% of the remaining distance each frame, cut to whole
			// units. From 0 toward 1000 the steps are 140, then 120, and the target stops about 7
			// units short because 0.14 * 7 rounds down to 0.
			float lerp = 0.14f;

			camera.target.X += (int)((cameraSmooth.X - camera.target.X) * lerp);
			camera.target.Y += (int)((cameraSmooth.Y - camera.target.Y) * lerp);

			// Scroll is applied after the clamp, so any overshoot is clamped on the next frame.
			if (scrollLeft)
			{
				cameraSmooth.X -= scrollSpeed * (float)deltaTime;
			}

			if (scrollRight)
			{
				cameraSmooth.X += scrollSpeed * (float)deltaTime;
			}

			// Low quality skips button bobbing and all button and one-shot particle updates; smoke
			// stacks still update.
			if (!lowQuality)
			{
				for (int i = 0; i < levelButtons.Count; i++)
				{
					LevelSelectButton button = levelButtons[i];

					// Each button's Time counter advances by one per frame, giving a bob of ±14
					// with a period of about 2π / 0.016 ≈ 393 frames.
					button.Animation.Y = Mathf.Sin(++button.Time * 0.016f) * 14f;

					if (button.emitter != null)
					{
						button.emitter.Update(deltaTime);
						// The attract emitter follows the button's position, which matters for the
						// one that turns on when a level unlocks.
						button.emitter.UpdateOwnerPos(button.X, button.Y);
					}
				}

				for (int i = 0; i < emitters.Count; i++)
				{
					emitters[i].Update(deltaTime);
				}
			}

			for (int i = 0; i < smokeStacks.Count; i++)
			{
				SmokeStack stack = smokeStacks[i];

				if (stack.Visible)
				{
					// A smoke stack's emitter only advances while the stack is visible and its
					// world X lies between the screen edges.
					if (stack.WorldMatrix.Translation.X > Game.Instance.GetLeftEdge() && stack.WorldMatrix.Translation.X < Game.Instance.GetRightEdge())
					{
						stack.emitter.Update(deltaTime);
					}
				}
			}

			// Layer 7 holds level buttons, which are containers, so it uses CullButtons; the other
			// layers cull only their Sprite children.
			CullLayer(cameraLayers[0]);
			CullLayer(cameraLayers[1]);
			CullLayer(cameraLayers[2]);
			CullLayer(cameraLayers[3]);
			CullLayer(cameraLayers[4]);
			CullLayer(cameraLayers[5]);
			CullLayer(cameraLayers[6]);
			CullButtons(cameraLayers[7]);
			CullLayer(cameraLayers[8]);
			CullLayer(cameraLayers[9]);

			UpdateRoverDriveBy(deltaTime);
			UpdateSpineAnimations(deltaTime);

            // Buttons still flagged for reveal become visible once they scroll onto the screen.
            RevealLevelButtons();

			if (!blockKeyInput)
			    UpdateInput();
		}

		public void UpdateInput()
		{
			// Gamepad state is rotated before reading, so each check below compares this frame
			// with the previous one. A, B and up or down act on release, while left and right act
			// on press.
			lastFrameGamePadState = currentGamePadState;
			currentGamePadState = GamePad.GetState(PlayerIndex.One);

			if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed && currentGamePadState.Buttons.A == ButtonState.Released)
            {
                // Row 0 is the level-button row, so confirm starts the focused level instead of
                // running the generic confirm.
                if (ButtonLayerIndex == 0)
                {
                    OnLevelButtonClick(currentButton as LevelSelectButton);
                }
                else
                {
                    GamePadConfirm();
                }
            }
			if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed && currentGamePadState.Buttons.B == ButtonState.Released)
			{
				OnBackButtonClick(new object(), new EventArgs());
			}

			if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed && currentGamePadState.DPad.Up == ButtonState.Released)
			{
                // Up and down move between focus rows; ButtonIndex moves within the current row.
                ButtonLayerIndex++;
			}

			if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed && currentGamePadState.DPad.Down == ButtonState.Released)
			{
                ButtonLayerIndex--;
            }

			if (currentGamePadState.DPad.Left == ButtonState.Pressed && lastFrameGamePadState.DPad.Left == ButtonState.Released)
			{
				ButtonIndex--;

                // Moving focus along the level row also recentres the camera on the newly focused
                // button.
                if (ButtonLayerIndex == 0)
                {
                    FocusLevel();
                }
            }

            if (currentGamePadState.DPad.Right == ButtonState.Pressed && lastFrameGamePadState.DPad.Right == ButtonState.Released)
			{
                ButtonIndex++;

                if (ButtonLayerIndex == 0)
                {
                    FocusLevel();
                }
			}

			// Keyboard follows the same mapping: Enter and Back on release, arrows on press.
			// Up/down and left/right are each exclusive within a frame because of the else-if
			// branches. lastKeyboardState is saved at the end.
			currentKeyboardState = Keyboard.GetState();

			if (currentKeyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
			{
                if (ButtonLayerIndex == 0)
                {
                    OnLevelButtonClick(currentButton as LevelSelectButton);
                }
                else
                {
                    GamePadConfirm();
                }
			}
			if (currentKeyboardState.IsKeyUp(Keys.Back) && lastKeyboardState.IsKeyDown(Keys.Back))
			{
				OnBackButtonClick(new object(), new EventArgs());
			}
			if (currentKeyboardState.IsKeyDown(Keys.Up) && lastKeyboardState.IsKeyUp(Keys.Up))
			{
                ButtonLayerIndex++;
			}
			else if (currentKeyboardState.IsKeyDown(Keys.Down) && lastKeyboardState.IsKeyUp(Keys.Down))
			{
                ButtonLayerIndex--;
            }
			if (currentKeyboardState.IsKeyDown(Keys.Left) && lastKeyboardState.IsKeyUp(Keys.Left))
			{
				ButtonIndex--;

                if (ButtonLayerIndex == 0)
                {
                    FocusLevel();
                }
            }
			else if (currentKeyboardState.IsKeyDown(Keys.Right) && lastKeyboardState.IsKeyUp(Keys.Right))
			{
				ButtonIndex++;

                if (ButtonLayerIndex == 0)
                {
                    FocusLevel();
                }
            }

			lastKeyboardState = currentKeyboardState;
		}
		
		public void FocusLevel()
		{
			// Unlike the startup and locked-click targets, no extra 18 is subtracted here.
			// FocusLevel only sets cameraSmooth, so the camera still eases there over the
			// following frames.
			int target = (int)(currentButton.X - Game.Instance.VirtualScreenDimensions.Width * 0.5f);
			
			cameraSmooth.X = target;

			if (cameraSmooth.X < 0)
				cameraSmooth.X = 0;
			if (cameraSmooth.X > 8192)
				cameraSmooth.X = 8192;

			camera.Update();
		}
		
		public void CreateSpineAnimations()
        {
			AssetManager assets = Game.Instance.Assets;

			// screen 1: luna
			MenuSpine luna1       = new MenuSpine(assets.GetSpineData("lunagirl_menus"));
			luna1.SetPosition(612, 562);
			luna1.to              = luna1.Position;
            luna1.from            = luna1.Position;
            luna1.from.Y         += 400;
            luna1.SetScale(0.2f);
            luna1.Visible         = false;
            luna1.StateData.DefaultMix = 0.2f;
            luna1.State.SetAnimation(0, "idle", false);
            luna1.State.Complete += (trackEntry) =>
            {
				luna1.State.SetAnimation(0, Utils.SelectRandom("idle", "idle2", "idle3"), false);
            };
			spineLayer.AddChild(luna1);
			spineAnimations.Add(luna1);

			// screen 2: romeo with ball
			MenuSpine romeo1      = new MenuSpine(assets.GetSpineData("romeo_ball_menu"));
            romeo1.SetPosition(1924, 646);
            romeo1.to             = romeo1.Position;
            romeo1.from           = romeo1.Position;
            romeo1.from.Y        += 400;
            romeo1.SetScale(0.16f);
            romeo1.Visible        = false;
            romeo1.StateData.DefaultMix = 0.2f;
            romeo1.State.SetAnimation(0, "idle", false);
            romeo1.State.Complete += (trackEntry) =>
            {
				romeo1.State.SetAnimation(0, Utils.SelectRandom("idle", "idle2", "idle3"), false);
            };
			// This character is placed on the background layer, while UpdateSpineAnimations
			// measures every character with the spine layer's parallax factor of 0.96.
			backgroundLayer.AddChild(romeo1);
			spineAnimations.Add(romeo1);

			// screen 2: romeo robot
			MenuSpine robot1      = new MenuSpine(assets.GetSpineData("romeo_robot_menu"));
            robot1.SetPosition(3420, 684);
            robot1.to             = robot1.Position;
            robot1.from           = robot1.Position;
            robot1.from.Y        += 400;
            robot1.SetScale(0.3f);
            robot1.Visible        = false;
            robot1.StateData.DefaultMix = 0.2f;
            robot1.Skeleton.SetSkin("side");
            robot1.State.SetAnimation(0, "idle_1", false);
            robot1.State.Complete += (trackEntry) =>
            {
                robot1.State.SetAnimation(0, Utils.SelectRandom("idle_1", "idle_2", "idle_3"), false);
            };
			spineLayer.AddChild(robot1);
			spineAnimations.Add(robot1);

			// screen 3: luna
			MenuSpine luna2     = new MenuSpine(assets.GetSpineData("lunagirl_menus"));
            luna2.SetPosition(6538, 586);
            luna2.to            = luna2.Position;
            luna2.from          = luna2.Position;
            luna2.from.Y       += 400;
            luna2.SetScale(0.2f);
            luna2.Visible       = false;
            luna2.StateData.DefaultMix = 0.2f;
            luna2.State.SetAnimation(0, "idle", false);
            luna2.State.Complete += (trackEntry) =>
            {
                luna2.State.SetAnimation(0, Utils.SelectRandom("idle", "idle2", "idle3"), false);
            };
			spineLayer.AddChild(luna2);
			spineAnimations.Add(luna2);
			
			// screen 3: romeo robot
			MenuSpine robot2      = new MenuSpine(assets.GetSpineData("romeo_robot_menu"));
            robot2.SetPosition(7580, 680);
            robot2.to             = robot2.Position;
            robot2.from           = robot2.Position;
            robot2.from.Y        += 400;
            robot2.SetScale(0.3f);
            robot2.Visible        = false;
            robot2.StateData.DefaultMix = 0.2f;
            robot2.Skeleton.SetSkin("side");
            robot2.State.SetAnimation(0, "idle_1", false);
            robot2.State.Complete += (trackEntry) =>
            {
                robot2.State.SetAnimation(0, Utils.SelectRandom("idle_1", "idle_2", "idle_3"), false);
            };
			spineLayer.AddChild(robot2);
			spineAnimations.Add(robot2);
		}

        /// <summary>
        /// Characters near the screen centre rise into view and those that drift away sink and
        /// hide. The tween field marks a rise that has started.
        /// </summary>
        public void UpdateSpineAnimations(float deltaTime)
        {
			// The trigger zone is ±400 around half the virtual width. With a width of 1280, a
			// character whose parallax-adjusted X is between 240 and 1040 rises.
			float margins = 400;

			for (int i = 0; i < spineAnimations.Count; i++)
			{
				MenuSpine spine = spineAnimations[i];

				if (spine.Visible)
				{
					spine.Update(deltaTime);
				}
				
				Camera2dLayer layer = cameraLayers[4];

				float x = spine.X - camera.position.X * layer.parallax.X;

				if (x > (Game.Instance.VirtualScreenDimensions.Width * 0.5f) - margins &&
					x < (Game.Instance.VirtualScreenDimensions.Width * 0.5f) + margins)
				{
					// The !Visible check means a character that is still sinking does not rise
					// again until its sink tween hides it. The rise begins after a random 200 to
					// 600 delay.
					if (spine.tween == null && !spine.Visible)
					{
						spine.Y = spine.from.Y;
						spine.tween = this.Tweener.TweenTo(spine, a => a.Position, spine.to, 480, 200 + Mathf.Random() * 400).Easing(CubicInOut).OnBegin(() => spine.Visible = true);
					}
				}
				else
				{
					// Clearing tween before sinking lets the next entry into the zone start a new
					// rise. The sink tween itself is not stored.
					if (spine.tween != null)
					{
						spine.tween = null;
						this.Tweener.TweenTo(spine, a => a.Position, spine.from, 440, 0).Easing(CubicInOut).OnEnd(() => spine.Visible = false);
					}
				}
			}
		}

		public void CreateSkyLayer()
		{
			int   width = Game.Instance.VirtualScreenDimensions.Width;
			int  height = Game.Instance.VirtualScreenDimensions.Height;
			// Two copies of the same sky image are laid side by side, each stretched to one
			// screen, at X 0 and one screen width.
			string[]  i = new string[] { "level_select_bg_5x", "level_select_bg_5x" };

			for (int x = 0; x < i.Length; x++)
			{
				Sprite bg = new Sprite(Game.Instance.Assets.GetTextureRegion(i[x]));
				bg.Height = height;
				bg.Width = width;
				bg.X = x * bg.Width;

				skyLayer.AddChild(bg);
			}

			Sprite bigPlanet = new Sprite(Game.Instance.Assets.GetTextureRegion("level_select_earth_bg"));
			bigPlanet.SetPosition(1280, 200);
			bigPlanet.SetAnchor(0.5f);

			skyLayer.AddChild(bigPlanet);
		}

		public void CreateBackgroundLayer()
        {
            (string image, int x, int y, int width, int height)[] bg_bottom = new (string image, int x, int y, int width, int height)[]
			{
				("crater_plains_bg_object_1", 120, -120, -1, -1),
				("crater_plains_bg_object_2", 720, -60, -1, -1),
				("boulder_canyon_mg", 1866, -60, 1400, -1),
				("crystal_cave_mg", 3126, 0, 33 * 40, 768),
				("crystal_plains_bg_object_1", 5300, -120, -1, -1),
				("crystal_plains_bg_object_2", 5540, -80, -1, -1),
				("crystal_plains_bg_object_3", 6060, -60, -1, -1),
				("boulder_cave_mg", 6980, 0, 33 * 40, 768)
            };

			for (int i = 0; i < bg_bottom.Length; i++)
			{
				(string image, int x, int y, int width, int height) bg = bg_bottom[i];

                Sprite sprite = new Sprite(Game.Instance.Assets.GetTextureRegion(bg.image));
                sprite.SetPosition(bg.x, Game.Instance.VirtualScreenDimensions.Height + bg.y);
 				// Anchored at bottom centre, so y is where the object's base sits relative to the
 				// screen bottom.
 				sprite.SetAnchor(0.5f, 1);

				if (bg.width != -1)
				{
					sprite.Width = bg.width;
				}
				if (bg.height != -1)
				{
					sprite.Height = bg.height;
				}

				backgroundLayer.AddChild(sprite);
			}
		}

		public void CreateCaveLayer()
		{
			(string image, int x, int y)[] bg_cave_stuff = new (string image, int x, int y)[]
			{
				("crystal_cave_bg_object_1", 3180, -200),
				("crystal_cave_bg_object_2", 3630, -140),
				("crystal_cave_bg_object_3", 3240, -648),
				("boulder_cave_bg_object_1", 7760, -194)
			};

			for (int i = 0; i < bg_cave_stuff.Length; i++)
			{
				(string image, int x, int y) bg = bg_cave_stuff[i];

                Sprite sprite = new Sprite(Game.Instance.Assets.GetTextureRegion(bg.image));
                sprite.SetPosition(bg.x, Game.Instance.VirtualScreenDimensions.Height + bg.y);
				sprite.SetAnchor(0.5f);

				caveLayer.AddChild(sprite);
			}
		}

		public void CreateMidgroundLayer()
		{
			(string image, int x, int y)[] ground_levels = new (string image, int x, int y)[]
			{
				("crater_plains_ground", -1024, 0),
				("crater_plains_ground",     0, 0),
				("crater_plains_ground",  1024, 0),
				("crater_plains_ground",  2048, 0),
				("crater_plains_ground",  3072, 0),
				("crater_plains_ground",  4096, 0),
				("crater_plains_ground",  5120, 0),
				("crater_plains_ground",  6144, 0),
				("crater_plains_ground",  7168, 0),
				("crater_plains_ground",  8192, 0),
				("crater_plains_ground",  9216, 0),
			};

			(string image, int x, int y, int width)[] crystal_cave_levels = new (string image, int x, int y, int width)[]
			{
				("crystal_cave_ceiling", 2882, -483, 1524),
				("crystal_cave_ceiling", 7482, -483, 1524),
			};

			for (int i = 0; i < ground_levels.Length; i++)
			{
				(string image, int x, int y) bg = ground_levels[i];

                Sprite sprite = new Sprite(Game.Instance.Assets.GetTextureRegion(bg.image));
                sprite.SetPosition(bg.x, Game.Instance.VirtualScreenDimensions.Height + bg.y);
				sprite.SetAnchor(0, 1);

				midgroundLayer.AddChild(sprite);
			}

			for (int i = 0; i < crystal_cave_levels.Length; i++)
			{
				(string image, int x, int y, int width) bg = crystal_cave_levels[i];

                Sprite sprite = new Sprite(Game.Instance.Assets.GetTextureRegion(bg.image));
                sprite.SetPosition(bg.x, Game.Instance.VirtualScreenDimensions.Height + bg.y);
                sprite.Width = bg.width;
				sprite.SetAnchor(0, 1);

				midgroundLayer.AddChild(sprite);
			}
		}

        public void CreateParticleLayer()
        {
            (int x, int y)[] positions = new (int x, int y)[]
			{
				(1440, 0),
				(2954, 0),
				(4488, 0),
				(6014, 0),
				(7540, 0),
				(9066, 0),
			};

			AssetManager assets = Game.Instance.Assets;

			for (int i = 0; i < positions.Length; i++)
			{
				(int x, int y) pos = positions[i];

				SmokeStack stack = new SmokeStack(assets.GetTextureRegion("boulder_canyon_smoke_transition"));
				stack.SetPosition(pos.x, Game.Instance.VirtualScreenDimensions.Height + pos.y);
				stack.SetAnchor(0.5f, 1);
				// The stack sprite goes on the midground layer, while its particles are drawn on
				// particleLayer, which has the same parallax.
				midgroundLayer.AddChild(stack);

				stack.emitter = new WELLEVIO.Particles.Emitter(particleLayer, new TextureRegion2D[]{
					assets.GetTextureRegion("particle_smoke_01"),
					assets.GetTextureRegion("particle_smoke_02"),
					assets.GetTextureRegion("particle_smoke_04"),
					assets.GetTextureRegion("particle_smoke_05"),
				}, new WELLEVIO.Particles.EmitterConfig(assets.GetJson("particle_emitter_smoke_01")));

				// The emitter origin is placed 100 left of and 360 above the stack's anchor point.
				stack.emitter.UpdateOwnerPos(stack.Position.X - 100, stack.Position.Y - 360);
				stack.emitter.Update(4000f);
				stack.emitter.Emit = true;

				smokeStacks.Add(stack);
            }
        }

        public void CreateForegroundLayer()
        {
			(string image, int x, int y)[] bg_fg_objects = new (string image, int x, int y)[]
			{
				("crater_plains_fg_object_2", 40, 20),
				("crater_plains_fg_object_1", 1020, 10),
				("boulder_canyon_fg_object_1", 2400, 10),
				("boulder_canyon_fg_object_2", 6360, 10),
				("boulder_canyon_fg_object_2", 4400, 10),
				("boulder_canyon_fg_object_1", 4640, 10),
				("crystal_plains_fg_object_1", 9420, 10),
				("boulder_cave_fg_object_1", 11020, 10),
				("boulder_cave_fg_object_2", 11900, 10)
			};

			for (int i = 0; i < bg_fg_objects.Length; i++)
			{
				(string image, int x, int y) bg = bg_fg_objects[i];

                Sprite sprite = new Sprite(Game.Instance.Assets.GetTextureRegion(bg.image));
                sprite.SetPosition(bg.x, Game.Instance.VirtualScreenDimensions.Height + bg.y);
				sprite.SetAnchor(0.5f, 1);

				foregroundLayer.AddChild(sprite);
			}
		}

        public void CreateButtonLayer()
        {
            // The first button sits at (146, 280), and buttons are normally 212 apart.
            Point pos = new Point(146, 280);
            int sep = 212;

            // Level JSON entries are matched to save entries by position, so levels.data needs at
            // least as many entries as levelProgress.
            JArray levelInfo = (JArray)Game.Instance.Assets.GetJson("levels")["data"];

            SaveData.LevelProgression[] levelProgress = Game.Instance.Common.save.levelProgress;

            // index starts at 7, so the wider gap of 212 * 1.6 = 339 follows buttons 4 and 5 and
            // then every sixth pair. X positions run 146, 358, 570, 782, 994, 1333, 1672, 1884 and
            // so on.
            int index = 7;
            SaveData saveData = Game.Instance.Common.save;

            ButtonLayer buttonLayer = new ButtonLayer();
            buttonLayer.buttons = new Button[levelProgress.Length];
            buttonLayers.Add(buttonLayer);

            for (int i = 0; i < levelProgress.Length; i++)
            {
                SaveData.LevelProgression level = levelProgress[i];
                JToken jtok = levelInfo[i];

                LevelSelectButton button = CreateLevelButton();
                button.Index = (uint)i;
                button.Data = jtok;
                // Vertical wave: index 0 sits at 280 and index 1 at 280 - 60 * sin(0.7) ≈ 241.
                button.SetPosition(pos.X, pos.Y + Mathf.Sin(button.Index * 0.7f) * -60f);
                // Buttons start hidden with Reveal set; the constructor or RevealLevelButtons
                // shows them when they scroll into view.
                button.Reveal = true;
                button.Visible = false;
                ((Button.ButtonSignalsObject)button.Signals).Down.Add((object sender, EventArgs e) =>
                {
                    if (e is ButtonEventArgs)
                    {
                        OnLevelButtonClick((LevelSelectButton)((ButtonEventArgs)e).Button);
                    }
                });
                // Inserted at child index 0, so each later button is drawn beneath the earlier
                // ones.
                this.buttonLayer.AddChildAt(button, 0);

                string type = (string)jtok["mode"];

                // Any mode not listed here leaves the Icon texture unchanged.
                switch (type)
                {
                    case "chase":
                        button.Icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("level_tracktype_chase");
                        break;
                    case "fight":
                        button.Icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("level_tracktype_battle");
                        break;
                    case "navigate":
                        button.Icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("level_tracktype_follow");
                        break;
                    case "race":
                        button.Icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("level_tracktype_race");
                        break;
                    case "rocket_earth":
                        button.Icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("level_tracktype_rocket");
                        break;
                    case "rocket":
                        button.Icon.TextureRegion = Game.Instance.Assets.GetTextureRegion("level_tracktype_rocket");
                        break;
                }

                int i20 = index % 6;

                if (i20 == (5) || i20 == (0))
                {
                    pos.X += (int)(sep * 1.6f);
                }
                else
                {
                    pos.X += sep;
                }

                index += 1;

                button.IndexLabel.Value = (int)((button.Index == 0) ? 0 : button.Index);
                button.ScoreLabel.Value = saveData.levelProgress[i].score;
                    
                Sprite[] stars = new Sprite[] { button.Star1, button.Star2, button.Star3 };

                // rank -1 shows no stars and rank 0, 1 or 2 shows one, two or three.
                for (int rank = 0; rank < saveData.levelProgress[i].rank + 1; rank++)
                {
                    stars[rank].Visible = true;
                }
                // Buttons are visited in order, so lastUnlocked ends as the highest-index unlocked
                // level.
                if (!level.locked)
                {
                    lastUnlocked = button;
                }
                if (button.Index == saveData.level)
                {
                    lastPlayed = button;
                }

                levelButtons.Add(button);
                buttonLayer.buttons[i] = button;

                // The first level hides its normal panel and shows a tutorial badge tinted FFF001
                // instead.
                if (button.Index == 0)
                {
                    button.Panel.Visible = false;

                    Sprite panel = new Sprite(Game.Instance.Assets.GetTextureRegion("level_tracktype_tutorial"));
                    panel.SetAnchor(0.5f);
                    panel.Y = -25f;
                    panel.SetScale(1.4f);
                    panel.Tint = ColorExtensions.FromHex(new Color(), "FFF001");

                    button.Animation.AddChild(panel);
                }
            }

            AssetManager assets = Game.Instance.Assets;

            for (int i = 0; i < levelButtons.Count; i++)
            {
                LevelSelectButton button = levelButtons[i];
                SaveData.LevelProgression level = saveData.levelProgress[i];

                Button.ButtonStates states = button.States;

                // A level that is unlocked but still flagged to animate is drawn locked, so
                // AnimateLevelUnlock can play its unlock.
                if (level.locked || (!level.locked && lastUnlocked == button && level.animate == true))
                {
                    button.Locked = true;
                    button.ScoreLabel.Visible = false;
                    button.Lock.Visible = true;

                    states.normal = assets.GetTextureRegion("btn_level_icon_locked_out");
                    states.over = assets.GetTextureRegion("btn_level_icon_locked_over");
                    states.down = assets.GetTextureRegion("btn_level_icon_locked_down");

                    button.ClickSoundName = "sfx_ui_level_icon_locked_00";
                }
                else if (level.rank > -1)
                {
                    button.Locked = false;

                    states.normal = assets.GetTextureRegion("btn_level_icon_played_out");
                    states.over = assets.GetTextureRegion("btn_level_icon_played_over");
                    states.down = assets.GetTextureRegion("btn_level_icon_played_down");
                }

                button.SetStates(states);
            }
        }

		public void CullLayer(Camera2dLayer layer)
		{
			for (int i = 0; i < layer.view.Children.Count; i++)
			{
				Sprite child = layer.view.Children[i] as Sprite;

				if (child != null)
				{
					// Screen X is world X minus the camera position scaled by this layer's
					// parallax, plus the camera offset. For example, X 3000 on the 0.84 background
					// layer with the camera at 2000 gives 3000 - 1680 = 1320 before the offset.
					float screenPosX = child.X - camera.position.X * layer.parallax.X + camera.offset.X;

					// The extent past the anchor is taken as twice the texture width, scaled by
					// the anchor: a centred sprite counts one width on each side. A sprite stays
					// visible while any of that span overlaps the screen edges.
					child.Visible = screenPosX + child.TextureRegion.Size.X * 2 * (1 - child.Anchor.X) > Game.Instance.GetLeftEdge() && screenPosX - child.TextureRegion.Size.X * 2 * child.Anchor.X < Game.Instance.GetRightEdge();
				}
			}
		}

        public void CullButtons(Camera2dLayer layer)
        {
            for (int i = 0; i < layer.view.Children.Count; i++)
            {
                Container child = layer.view.Children[i] as Container;

                if (child != null)
                {
                    float screenPosX = child.X - camera.position.X * layer.parallax.X + camera.offset.X;

                    // Buttons are treated as centred, with half their Width on each side.
                    child.Visible = screenPosX + child.Width * 0.5f > Game.Instance.GetLeftEdge() && screenPosX - child.Width * 0.5f < Game.Instance.GetRightEdge();
                }
            }
        }

		public LevelSelectButton CreateLevelButton()
		{
			AssetManager assets = Game.Instance.Assets;

			LevelSelectButton button = new LevelSelectButton(
				assets.GetTextureRegion("btn_level_icon_current_out"),
				assets.GetTextureRegion("btn_level_icon_current_over"),
				assets.GetTextureRegion("btn_level_icon_current_down"),
				null
			)
            {
                OverSoundName = "sfx_ui_level_icon_rollover_00",
                ClickSoundName = "sfx_btn_click_light_00"
            };

			// Each button gets a magic-dust attract emitter that starts switched off;
			// AnimateLevelUnlock turns it on for the unlocked level.
			EmitterConfig config = new EmitterConfig(Game.Instance.Assets.GetJson("particle_new_level_attract_00"));

			button.emitter = new WELLEVIO.Particles.Emitter(particleLayer, new TextureRegion2D[] {
					Game.Instance.Assets.GetTextureRegion("particle_magic_dust_particle_00")
			}, config);

			button.emitter.Emit = false;

			return button;
		}

		public void RevealLevelButtons()
        {
            for (int i = 0; i < levelButtons.Count; i++)
            {
                LevelSelectButton button = levelButtons[i];

                // Uses the raw camera position because the button layer's parallax factor is 1.
                float x = button.X - camera.position.X;

                if (x > 0)
                {
                    if (x < Game.Instance.VirtualScreenDimensions.Width && button.Reveal == true)
                    {
                        button.Reveal = false;
                        AnimateLevelButton(button, 0f);
                    }
                }
            }
        }

		/// <summary>
		/// Makes the button visible; the startup reveal and RevealLevelButtons both route through
		/// here.
		/// </summary>
		public void AnimateLevelButton(LevelSelectButton button, float delay = 0f)
		{
			button.Visible = true;
		}

        public void AnimateLevelUnlock()
        {
            if (lastUnlocked == null)
            {
                return;
            }

            uint index = lastUnlocked.Index;

            // The animate flag is cleared and saved before the animation starts, so the unlock
            // plays only once even if the scene is left early.
            if (Game.Instance.Common.save.levelProgress[index].animate == true)
            {
                // Dragging and level clicks stay blocked until the final tween ends.
                scrollable = false;
                unlockingLevel = true;

                Game.Instance.Common.save.levelProgress[index].animate = false;
                Game.Instance.Common.save.SaveGame();

                Utils.Delay(2.0f, () =>
                {
                    // After 2.0, the button grows to 1.6 over 200, then swaps to current-level
                    // textures, fades the lock over 240, starts its attract particles, bursts
                    // stars and shrinks back to 1.0 over 240.
                    this.Tweener.TweenTo(lastUnlocked, a => a.Scale, new Vector2(1.6f), 200, 0).Easing(QuadraticIn).OnEnd(() =>
                    {
                        Button.ButtonStates states = lastUnlocked.States;
                        states.normal = Game.Instance.Assets.GetTextureRegion("btn_level_icon_current_out");
                        states.over = Game.Instance.Assets.GetTextureRegion("btn_level_icon_current_over");
                        states.down = Game.Instance.Assets.GetTextureRegion("btn_level_icon_current_down");
                        lastUnlocked.SetStates(states);

                        lastUnlocked.ScoreLabel.Visible = true;

                        this.Tweener.TweenTo(lastUnlocked.Lock, c => c.Alpha, 0, 240).Easing(QuadraticInOut).OnEnd(() => { lastUnlocked.Lock.Visible = false; });

                        lastUnlocked.emitter.Emit = true;
                        
                        AssetManager assets = Game.Instance.Assets;

                        var config = new WELLEVIO.Particles.EmitterConfig(Game.Instance.Assets.GetJson("particle_emitter_results_star_stamp_00"));

                        var emitter = new WELLEVIO.Particles.Emitter(particleLayer, new TextureRegion2D[] {
                            assets.GetTextureRegion("result_star_particle_00"),
                            assets.GetTextureRegion("result_star_particle_01"),
                            assets.GetTextureRegion("result_star_particle_02"),
                            assets.GetTextureRegion("result_star_particle_03"),
                        }, config);

                        emitter.UpdateOwnerPos(lastUnlocked.X, lastUnlocked.Y);
                        // The burst emitter is kept in emitters so Update steps it while it plays.
                        emitter.PlayOnceAndDestroy();

                        emitters.Add(emitter);

                        Audio.PlayOneShot("sfx_ui_level_unlocked_00");

                        this.Tweener.TweenTo(lastUnlocked, a => a.Scale, new Vector2(1.0f), 240, 0).Easing(CubicOut).OnEnd(() =>
                        {
                            // Input is restored only here, at the end of the shrink-back tween.
                            lastUnlocked.Enabled = true;
                            lastUnlocked.Locked = false;
                            scrollable = true;
                            unlockingLevel = false;
                        });
                    });
                });
            }
        }

        public void RandomEvent()
        {
            // Each drive-by schedules the next one 12 to 24 later, so only one pending delay
            // exists and randomEventDelay always refers to it.
            randomEventDelay = Utils.Delay(Mathf.Random(12f, 24f), () =>
            {
                AnimateRoverDriveBy();
                RandomEvent();
            });
        }

        public void AnimateRoverDriveBy()
        {
            Camera2dLayer roverLayer = cameraLayers[9];

            string[] roverNames = new string[] { "char_catboy", "char_owlette", "char_gekko" };

            TextureRegion2D roverTexture = Game.Instance.Assets.GetTextureRegion(Utils.SelectRandom(roverNames));
            // rover is replaced without removing an earlier one; UpdateRoverDriveBy only tracks
            // the newest.
            rover = new Sprite(roverTexture);
            rover.Y = Game.Instance.VirtualScreenDimensions.Height - 80;
            rover.SetAnchor(0.5f);
            this.roverLayer.AddChild(rover);

            int direction = Mathf.RandomSign();
            roverDirection = direction;

            // The rover starts just off-screen in rover-layer coordinates, which move at 1.64
            // times the camera. Moving left, it starts one texture width past the right edge and
            // is mirrored; moving right, it starts one width before the left edge.
            if (direction == -1)
            {
                rover.X = camera.position.X * roverLayer.parallax.X + roverTexture.Size.X + Game.Instance.VirtualScreenDimensions.Width;
                rover.SetScale(-1, 1);

            }
            else if (direction == 1)
            {
                rover.X = camera.position.X * roverLayer.parallax.X - roverTexture.Size.X;
            }

            Audio.PlayOneShot("sfx_rover_start_play_00");
        }

        public void UpdateRoverDriveBy(float deltaTime)
        {
            if (rover == null)
            {
                return;
            }

            Camera2dLayer roverLayer = cameraLayers[9];

            float speed = 2800f;

            // Screen X is measured before this frame's move, and the rover is removed once it is a
            // full texture width past the far edge.
            float screenPosX = rover.X - camera.position.X * roverLayer.parallax.X;

            rover.X += speed * roverDirection * deltaTime;

            if (roverDirection == -1)
            {
                if (screenPosX < -rover.TextureRegion.Size.X)
                {
                    // Removes every child of the rover layer along with the rover.
                    this.roverLayer.RemoveAllChildren();
                    rover.Destroy();
                    rover = null;

                    return;
                }
            }
            else if (roverDirection == 1)
            {
                if (screenPosX > Game.Instance.VirtualScreenDimensions.Width + rover.TextureRegion.Size.X)
                {
                    this.roverLayer.RemoveAllChildren();
                    rover.Destroy();
                    rover = null;

                    return;
                }
            }
        }

        public void OnLevelButtonClick(LevelSelectButton button)
		{
			if (unlockingLevel)
			{
				return;
			}

			// Clicking a locked level plays a narrator line if voice-over is on and eases the
			// camera to the newest unlocked level over 340. Dragging is blocked until the tween
			// ends, and TV focus moves to that level.
			if (button.Locked)
			{
                if (Game.Instance.Common.save.playVo)
                {
                    Audio.PlayVO("vo_rg_level_014_narrator_01a", 1, false);
                }

				if (lastUnlocked != null)
				{
					scrollable = false;
					
					this.Tweener.TweenTo(this, scene => scene.cameraSmooth, new Vector2(lastUnlocked.X - Game.Instance.Window.ClientBounds.Width * 0.5f - 18, cameraSmooth.Y), 340).Easing(QuadraticInOut).OnEnd(() => { scrollable = true; });
                    ButtonIndex = (int)this.lastUnlocked.Index;
				}
			}
			else
			{
				// Starting the first level resets raceTutorialComplete.
				if (button.Index == 0)
				{
					Game.Instance.Common.save.raceTutorialComplete = false;
				}

                // Stops the pending drive-by before leaving the scene.
                randomEventDelay.Stop();

                ((SceneSignalsObject)Signals).next.Dispatch(new LevelSelectSceneEventArgs(this, button.Index));
                if (Game.Instance.Common.save.playVo)
                {
                    // The rocket voice line plays for every sixth level after the first, such as
                    // indices 6, 12 and 18.
                    if (button.Index > 0 && button.Index % 6 == 0)
                    {
                        Audio.PlayVO("vo_catboy_rocketmode_00", 1, false);
                    }
                }
			}
		}
		
		public void OnPointerDown(InteractionData e)
		{
			// A second pointer cannot take over a drag already owned by another pointer.
			if (!scrollable || (currentPointerId != -1 && e.PointerId != currentPointerId))
			{
				return;
			}

            Vector2 glob = e.Global;

            // The offset is pointer position plus camera position, so a move can set cameraSmooth
            // to offset minus pointer. Pressing at 500 with the camera at 1000 gives 1500, and
            // moving to 400 gives 1100, so dragging left scrolls right.
            dragOffset.X = glob.X + camera.position.X;
            dragOffset.Y = glob.Y + camera.position.Y;
            dragging = true;
            currentPointerId = e.PointerId;
        }

		public void OnPointerUp(InteractionData e)
        {
            dragging = false;
            currentPointerId = -1;

            // Any pointer release also releases a held arrow, so scrolling stops even when the
            // release happens off the arrow.
            if (scrollRight)
            {
                nextButton.OnMouseUp(e);
            }
            if (scrollLeft)
            {
                previousButton.OnMouseUp(e);
            }
        }
		
		public void OnPointerMove(InteractionData e)
		{
			if (!dragging || (currentPointerId != -1 && e.PointerId != currentPointerId))
			{
				return;
			}

            Vector2 glob = e.Global;

            // Only X follows the drag; the camera never scrolls vertically this way.
            cameraSmooth.X = -glob.X + dragOffset.X;
		}
		
		public void OnNextButtonDown(InteractionData e)
		{
			scrollRight    = true;

			// Pressing one arrow cancels the opposite one and releases its pressed state, so the
			// two never scroll against each other.
			if (scrollLeft)
			{
				scrollLeft = false;
				previousButton.OnMouseUp(e);
			}
		}
		
		public void OnNextButtonUp(InteractionData e)
		{
			scrollRight    = false;
		}

		public void OnPreviousButtonDown(InteractionData e)
		{
			scrollLeft     = true;
			
			if (scrollRight)
			{
				scrollRight = false;
				nextButton.OnMouseUp(e);
			}
		}
		
		public void OnPreviousButtonUp(InteractionData e)
		{
			scrollLeft     = false;
		}
		
		private void OnBackButtonClick(object sender, EventArgs e)
		{
			((SceneSignalsObject)Signals).home.Dispatch(new SceneEventArgs(this));
		}
		private void OnSettingsButtonClick(object sender, EventArgs e)
		{
			// Disabled so repeated clicks cannot dispatch several pauses; Show enables it again.
			settingsButton.Enabled = false;
			((SceneSignalsObject)Signals).pause.Dispatch(new SceneEventArgs(this));
		}
	}
}
