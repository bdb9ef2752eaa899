/*
 * Runs a modal gate that asks for a four-digit number on an on-screen keypad. If the current year
 * minus that number falls strictly between two configured bounds, it opens the configured privacy
 * policy link and closes. The constructor builds a dimming overlay and a panel, and files the
 * keypad buttons into three ButtonLayers so the gamepad, the keyboard arrows and clicks all drive
 * the same buttons. Keypad clicks go to OnKeypadDown, which fills the shared text and schedules
 * Next. Next either succeeds or shakes the panel, and every close runs AnimateOut before the
 * previous-scene signal is dispatched.
 */
using System;
using MonoGame.Extended.BitmapFonts;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class AgeGateScene : BaseScene
	{
		private Sprite overlay;

		private SlicePanel panel;
		private Button closeButton;
		/// <summary>
		/// Counts wrong entries for the life of this scene; when the count reaches 3, Next closes
		/// the scene instead of shaking the panel again.
		/// </summary>
		private int failCount;
		/// <summary>
		/// Set by Next on a wrong entry so that OnKeypadDown ignores presses until the shake tween
		/// ends and clears the field.
		/// </summary>
		private bool inputLocked;
		/// <summary>
		/// Holds the digits entered so far; OnKeypadDown stops appending at four characters, and
		/// Next parses them.
		/// </summary>
		private string text = "";
		private Text inputLabel;
		private Container keypad;
		/// <summary>
		/// Navigation rows: otherLayer holds only the clear key, numberLayerBottom holds keys 6-9
		/// and 0, and numberLayerTop holds keys 1-5, each in the slot given by the key value modulo
		/// 5.
		/// </summary>
		private ButtonLayer numberLayerTop;
		private ButtonLayer numberLayerBottom;
		private ButtonLayer otherLayer;

		public AgeGateScene()
		{
			int width = Game.Instance.VirtualScreenDimensions.Width;
			int height = Game.Instance.VirtualScreenDimensions.Height;
			WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

			// Setup Overlay
			overlay = new Sprite(TextureRegion2D.White);
			overlay.Alpha = 0.8f;
			overlay.Tint = Microsoft.Xna.Framework.Color.Black;
			overlay.Interactive = true;
			overlay.Width = width;
			overlay.Height = height;
			overlay.SetAnchor(0.5f);
			overlay.SetPosition(width * 0.5f, height * 0.5f);
			// The overlay starts hidden; AnimateIn fades its alpha from 0 up to 0.8 and makes it
			// visible when that tween begins.
			overlay.Visible = false;
			AddChild(overlay);

			// Setup Panel
			panel = new SlicePanel(new TextureRegion2D[] {
				assets.GetTextureRegion("ui_panel_pause_setting_top"),
				assets.GetTextureRegion("ui_panel_pause_setting_middle"),
				assets.GetTextureRegion("ui_panel_pause_setting_bottom")
			});
			panel.SetPosition(width * 0.5f, height * 0.5f);
			panel.SetAnchor(0, 0.5f);
			panel.SetHeight(620);
			AddChild(panel);

			// Adding BL
			buttonLayers.Add(otherLayer = new ButtonLayer());
			// The add order fixes the layer indices Update relies on: otherLayer above is 0, this
			// row is 1 and numberLayerTop is 2. Both number rows get five empty slots here because
			// CreateKeypad writes into them by index.
			buttonLayers.Add(numberLayerBottom = new ButtonLayer()
			{
				buttons = new Button[5]
			});
			buttonLayers.Add(numberLayerTop = new ButtonLayer()
			{
				buttons = new Button[5]
			});

			// This must run after the layers exist, since CreateKeypad fills their button arrays.
			keypad = CreateKeypad();

			keypad.Y = 72;
			panel.AddChild(keypad);

			// Create the Age Icon
			Sprite ageIcon = new Sprite(assets.GetTextureRegion("ui_icon_age"));
			ageIcon.SetPosition(0, -194);
			ageIcon.SetScale(0.9f);
			ageIcon.SetAnchor(0.5f);
			panel.AddChild(ageIcon);

			// Create the Description Text
			string descriptionValue = (string)Game.Instance.Common.copy["age_gate"]["description"][Game.Instance.Common.language];
			BitmapFont font = Game.Instance.UseNoto() ? Game.Instance.Assets.GetBitmapFont("noto_sans_kr_42pt") : Game.Instance.Assets.GetBitmapFont("arial_regular_white_42");
			SpriteText descriptionText = new SpriteText(descriptionValue, font);
			descriptionText.SetPosition(0, -132);
			descriptionText.SetAnchor(0.5f, 0);
			descriptionText.SetScale(0.8f);
			panel.AddChild(descriptionText);

			// Add the Container
			Container inputContainer = new Container();
			inputContainer.SetPosition(0, -58);
			panel.AddChild(inputContainer);

			// Create the Input Background
			Sprite inputBackground = new Sprite(assets.GetTextureRegion("age_text_field_9slice"));
			inputBackground.SetAnchor(0.5f);
			inputBackground.Y = 20;
			inputContainer.AddChild(inputBackground);

			// Create the Input Label
			inputLabel = new Text("", new TextStyle(Game.Instance.Assets.GetSpriteFont("MidaRo-Regular"), Microsoft.Xna.Framework.Color.White));
			inputLabel.SetAnchor(0.5f);
			inputLabel.SetScale(0.9f);
			inputLabel.Y = 20;
			inputContainer.AddChild(inputLabel);

			// Create the Close Button
			closeButton = new Button(
				assets.GetTextureRegion("btn_secondary_small_out"),
				assets.GetTextureRegion("btn_secondary_small_over"),
				assets.GetTextureRegion("btn_secondary_small_down"),
				assets.GetTextureRegion("icon_primary_small_close"))
			{
				Position = new Microsoft.Xna.Framework.Vector2(panel.GetWidth() * 0.5f - 20, -panel.GetHeight() * 0.5f + 12),
				OverSoundName = "sfx_btn_rollover_light_00",
				ClickSoundName = "sfx_btn_click_light_00",
				Visible = false
			};
			// The close button is placed by its initializer at half the panel width less 20 across
			// and half the panel height less 12 up, and it stays hidden until AnimateIn grows it.
			panel.AddChild(closeButton);
			closeButton.Signals.Click.Add(OnCloseButtonClick);


			// On Fire TV, the current navigation button gets its hover state at once, and a
			// back-button icon is added to the close button's animation node at (40, -40).
			if (Utils.Device.FireTV)
			{
				currentButton.OnMouseOver(new InteractionData());

				Sprite firebackIcon = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_fire_back"));
				firebackIcon.SetAnchor(0.5f);
				firebackIcon.X = 40;
				firebackIcon.Y = -40;
				closeButton.Animation.AddChild(firebackIcon);
			}
		}
		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Each input acts on release: a gamepad button counts when it was pressed last frame and
		/// is released now, and a key counts when it is up now and was down last frame, so holding
		/// a direction moves the selection only once.
		/// </summary>
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			currentGamePadState = GamePad.GetState(PlayerIndex.One);
			if (lastFrameGamePadState.Buttons.A == ButtonState.Pressed)
			{
				if (currentGamePadState.Buttons.A == ButtonState.Released)
				{
					GamePadConfirm();
				}
			}
			if (lastFrameGamePadState.DPad.Up == ButtonState.Pressed)
			{
				if (currentGamePadState.DPad.Up == ButtonState.Released)
				{
					// Up moves to the next layer and keeps the slot index. Arriving at layer 1
					// selects slot 3, which holds key 8, the key directly above the clear key.
					int buttonIndex = ButtonIndex;
					ButtonLayerIndex += 1;
					ButtonIndex = buttonIndex;
					if (ButtonLayerIndex == 1)
					{
						ButtonIndex = 3;
					}
				}
			}
			if (lastFrameGamePadState.DPad.Down == ButtonState.Pressed)
			{
				if (currentGamePadState.DPad.Down == ButtonState.Released)
				{
					// The clear key's layer has a single button, so slot 0 is chosen before the
					// layer changes. Whenever the new layer is 2, slot 3 (key 3, in the middle
					// column) is selected.
					if (ButtonLayerIndex == 0)
					{
						ButtonIndex = 0;
					}
					int buttonIndex = ButtonIndex;
					ButtonLayerIndex -= 1;
					ButtonIndex = buttonIndex;
					if (ButtonLayerIndex == 2)
					{
						ButtonIndex = 3;
					}
				}
			}
			if (lastFrameGamePadState.DPad.Left == ButtonState.Pressed)
			{
				if (currentGamePadState.DPad.Left == ButtonState.Released)
				{
					// Left and right step through slots, and slots follow the key value modulo 5
					// rather than screen order: in the top row, key 5 sits in slot 0 and keys 1-4
					// in slots 1-4.
					ButtonIndex -= 1;

				}
			}
			if (lastFrameGamePadState.DPad.Right == ButtonState.Pressed)
			{
				if (currentGamePadState.DPad.Right == ButtonState.Released)
				{
					ButtonIndex += 1;

				}
			}
			if (lastFrameGamePadState.Buttons.B == ButtonState.Pressed)
			{
				if (currentGamePadState.Buttons.B == ButtonState.Released)
				{
					// Gamepad B here and keyboard Back below close the scene the same way the
					// close button does.
					OnCloseButtonClick(new object(), new EventArgs());
				}
			}
			// Both previous states are stored after all checks, so next frame's release tests
			// compare against this frame.
			lastFrameGamePadState = currentGamePadState;
			currentKeyboardState = Keyboard.GetState();

			if (currentKeyboardState.IsKeyUp(Keys.Back) && lastKeyboardState.IsKeyDown(Keys.Back))
			{
				OnCloseButtonClick(new object(), new EventArgs());
			}

			// Enter confirms like gamepad A, and the arrow-key handlers below repeat the D-pad
			// logic above.
			if (currentKeyboardState.IsKeyUp(Keys.Enter) && lastKeyboardState.IsKeyDown(Keys.Enter))
			{
				GamePadConfirm();
			}
			if (currentKeyboardState.IsKeyUp(Keys.Up) && lastKeyboardState.IsKeyDown(Keys.Up))
			{
				int buttonIndex = ButtonIndex;
				ButtonLayerIndex += 1;
				ButtonIndex = buttonIndex;
				if (ButtonLayerIndex == 1)
				{
					ButtonIndex = 3;
				}
			}
			if (currentKeyboardState.IsKeyUp(Keys.Down) && lastKeyboardState.IsKeyDown(Keys.Down))
			{
				if (ButtonLayerIndex == 0)
				{
					ButtonIndex = 0;
				}
				int buttonIndex = ButtonIndex;
				ButtonLayerIndex -= 1;
				ButtonIndex = buttonIndex;
				if (ButtonLayerIndex == 2)
				{
					ButtonIndex = 3;
				}
			}
			if (currentKeyboardState.IsKeyUp(Keys.Left) && lastKeyboardState.IsKeyDown(Keys.Left))
			{
				ButtonIndex -= 1;

			}
			if (currentKeyboardState.IsKeyUp(Keys.Right) && lastKeyboardState.IsKeyDown(Keys.Right))
			{
				ButtonIndex += 1;

			}
			lastKeyboardState = currentKeyboardState;
		}

		/// <summary>
		/// Each time the scene is shown on Fire TV, the hover state is applied again to the current
		/// button.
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
		/// The panel's current scale is saved before it is zeroed so the tween grows it back to its
		/// own size, while the close button always grows to scale 1. Each element becomes visible
		/// only when its tween begins, and the callback is called as soon as the tweens are queued
		/// rather than from an OnEnd handler.
		/// </summary>
		public override void AnimateIn(AnimateDelegate callback = null)
		{
			overlay.Alpha = 0;
			Tweener.TweenTo(overlay, a => a.Alpha, 0.8f, 240f, 340f).Easing(EasingFunctions.QuadraticInOut).OnBegin(() =>
			{
				overlay.Visible = true;
			});

			Vector2 scalePanelTemp = panel.Scale;
			panel.SetScale(0);
			Tweener.TweenTo(panel, a => a.Scale, scalePanelTemp, 340f, 400f).Easing(EasingFunctions.BackOut).OnBegin(() =>
			{
				panel.Visible = true;
			});

			closeButton.SetScale(0);
			Tweener.TweenTo(closeButton, a => a.Scale, new Vector2(1), 340f, 640f).Easing(EasingFunctions.BackOut).OnBegin(() =>
			{
				closeButton.Visible = true;
			});
			if (callback != null) callback(this);
		}

		/// <summary>
		/// The callback runs from the panel tween's OnEnd, so the previous-scene signal in
		/// OnCloseButtonClick fires only after the panel has shrunk to zero and been hidden. The
		/// close button's scale is left unchanged.
		/// </summary>
		public override void AnimateOut(AnimateDelegate callback = null)
		{

			Tweener.TweenTo(overlay, a => a.Alpha, 0f, 240f, 0f).Easing(EasingFunctions.QuadraticInOut).OnEnd(() =>
			{
				overlay.Visible = false;
			});
			Tweener.TweenTo(panel, a => a.Scale, new Vector2(), 240f, 0).Easing(EasingFunctions.BackIn).OnEnd(() =>
			{
				panel.Visible = false;
				if (callback != null) callback(this);
			});
		}

		/// <summary>
		/// Lays out the 13 entries five per row, centred on x = 0: x = (i % 5) * 82 - 164 and y =
		/// (i / 5) * 82, using integer division. The NaN entries create no button but keep their
		/// positions, so the -1 entry at index 12 lands at (0, 164), directly under key 8 at (0,
		/// 82).
		/// </summary>
		public Container CreateKeypad()
		{
			int COLUMNS = 5;
			Vector2 spacing = new Vector2(82, 82);
			Container container = new Container();
			AssetManager assets = Game.Instance.Assets;

			float[] numbers = new float[] {
				1, 2, 3,  4,  5,
				6, 7, 8,  9,  0,
				float.NaN, float.NaN, -1
			};

			for (int i = 0; i < numbers.Length; i++)
			{
				float number = numbers[i];

				if (!float.IsNaN(number))
				{
					KeypadButton btn = new KeypadButton(
						assets.GetTextureRegion("btn_secondary_small_out"),
						assets.GetTextureRegion("btn_secondary_small_over"),
						assets.GetTextureRegion("btn_secondary_small_down"),
						number == -1 ? assets.GetTextureRegion("icon_primary_small_close") : TextureRegion2D.Empty
					)
					{
						Position = new Vector2(
							(i % COLUMNS) * (spacing.X) -
							(spacing.X) * (COLUMNS - 1) * 0.5f,
							Mathf.Floor(i / COLUMNS) * (spacing.Y)
						),
						OverSoundName = "sfx_btn_rollover_light_00",
						ClickSoundName = "sfx_btn_click_light_00"
					};
					btn.SetScale(0.8f);
					// The id holds the key value; -1 marks the clear key, which shows the close
					// icon instead of a number label.
					btn.id = (int)number;
					if (btn.id >= 0)
					{
						btn.label.SetText(number.ToString());
					}

					btn.Signals.Click.Add(OnKeypadDown);
					container.AddChild(btn);
					if (number == -1)
					{
						otherLayer.buttons = new Button[1];
						otherLayer.buttons[0] = btn;
					}
					else if (i < 5)
					{
						// Indices 0-4 are keys 1-5, stored at slot id % 5, so key 5 goes to slot
						// 0; in the second row, key 0 likewise goes to slot 0.
						numberLayerTop.buttons[btn.id % COLUMNS] = btn;
					}
					else
					{
						numberLayerBottom.buttons[btn.id % COLUMNS] = btn;
					}
				}

			}

			return container;
		}

		/// <summary>
		/// Subtracts the four digits, read as a number, from the current year. For example, a value
		/// 30 below the current year gives 30, which passes only if it lies strictly between
		/// privacy_policy_age_min and privacy_policy_age_max from config.
		/// </summary>
		public void Next()
		{
			int age = int.Parse(text);
			int yearAge = DateTime.Now.Year - age;

			if (yearAge > (int)Game.Instance.Common.config["privacy_policy_age_min"] && yearAge < (int)Game.Instance.Common.config["privacy_policy_age_max"])
			{
				Utils.OpenURL((string)Game.Instance.Common.config["privacy_policy_link"]);
				Tracking.Track("parental_gate", "success", true);
				OnCloseButtonClick();
			}
			else
			{
				inputLocked = true;
				failCount++;
				if (failCount >= 3)
				{
					OnCloseButtonClick();
				}
				else
				{
					// A wrong entry shakes the panel 20 pixels to the right and back, repeated 5
					// times; input is unlocked and the field cleared only when that tween ends. On
					// the third failure the scene closes instead and input stays locked.
					Tweener.TweenTo(panel, a => a.X, panel.X + 20, 60f, 0).Easing(EasingFunctions.CubicInOut).AutoReverse().Repeat(5).OnEnd(() =>
						{
							inputLocked = false;
							text = "";
							inputLabel.SetText(text);
						});
				}
				// The failed attempt is tracked on both failure paths.
				Tracking.Track("parental_gate", "success", false);

			}
		}

		private void OnKeypadDown(object sender, EventArgs e)
		{

			if (inputLocked)
			{
				return;
			}

			// The click arguments are cast to ButtonEventArgs, and only senders that are
			// KeypadButtons are handled.
			KeypadButton sending = ((ButtonEventArgs)e).Button as KeypadButton;
			if (sending != null)
			{
				if (sending.id >= 0)
				{
					// Digits are appended only while fewer than four are present; reaching four
					// schedules Next through Utils.Delay with 0.01 rather than calling it
					// directly.
					if (text.Length < 4)
					{
						text += sending.id.ToString();
					}
					if (text.Length == 4)
					{
						Utils.Delay(0.01f, () => Next());
					}
				}
				else
				{
					// A negative id, which only the clear key has, empties the field.
					text = "";
				}
				inputLabel.SetText(text);
			}
		}

		public void OnCloseButtonClick(object sender = null, EventArgs e = null)
		{
			// Panel interaction is switched off before the out animation starts, and the
			// previous-scene signal is dispatched from AnimateOut's callback.
			panel.Interactive = false;
			AnimateOut(scene =>
			{
				Signals.previous.Dispatch(new SceneEventArgs(this));
			});
		}


		private void OnInputDown(InteractionData e)
		{
			// Calls the game's ShowKeyboardAction hook only when one is assigned.
			if (Game.Instance.ShowKeyboardAction != null) Game.Instance.ShowKeyboardAction();
		}

	}
}
