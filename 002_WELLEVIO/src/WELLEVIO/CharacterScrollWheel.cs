/*
 * A horizontal picker wheel whose options are full-height character cards, each built by
 * CreateOption from the option's value. A card has a tinted, tilted panel, three masked vortex
 * layers, a Spine character and a flash overlay. Update eases the scroll toward the snapped slot,
 * advances the shared tweener, keeps each card's divider beside its panel, and animates only the
 * selected character's Spine. Selecting and unselecting tween that character's scale between 1 and
 * 0.64, cancelling any scale tween still running on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO
{
	public class CharacterScrollWheel : ScrollWheel
	{
		public bool animateScroll = true;
		/// <summary>
		/// Owns the scale tweens started by the select and unselect methods; they only progress
		/// because Update calls tweener.Update each frame.
		/// </summary>
		private Tweener tweener = new Tweener();

		/// <summary>
		/// The base wheel receives spacing minus 134, so the default 80 becomes -54. The hit area
		/// is width wide and centred on x = 0.
		/// </summary>
		public CharacterScrollWheel(string[] options, int width = 380, int height = 90, int spacing = 80, bool wrap = true) : base(options, width, height, spacing - 134, wrap)
		{
			holder.HitArea = new Rectangle((int)(-width * 0.5f), 0, width, height);
		}

		public override void Update(float deltaTime)
		{
			if (!wrap)
			{
				// Without wrapping, the snap index is clamped into the option range: -1 becomes 0,
				// and options.Length becomes options.Length - 1.
				snapIndex = Mathf.Clamp(snapIndex, 0, options.Length - 1);
			}
			// Scrolls by the gap between xPos and the snap target spacing * snapIndex, scaled by
			// ease and deltaTime, so each frame covers part of the remaining distance. For
			// example, xPos 100 with spacing -54 and snapIndex 1 gives a gap of 154. Skipped while
			// dragging or when the step is zero.
			if (animateScroll && !dragging && (xPos - (spacing * snapIndex)) * ease * deltaTime != 0)
			{
				Scroll((xPos - (spacing * snapIndex)) * ease * deltaTime);
			}
			tweener.Update(deltaTime);

			for (var i = 0; i < options.Length; i++)
			{
				var option = options[i];
				// Children[0] is the tinted panel, because CreateOption adds it to the option
				// first.
				var background = option.Children[0] as Container;
				// The divider is a child of the wheel, not of the option, so it is repositioned
				// every frame. It goes 8 units left of the panel's left edge, computed from the
				// option's parent X and half the panel width.
				option.divider.SetPosition(option.parent.X - background.Width * 0.5f - 8, 0);
				// Only the selected option advances its Spine, so the other characters hold their
				// current pose.
				if (Option == option)
				{
					option.character.spine.Update(deltaTime);
				}
			}
		}

		/// <summary>
		/// Left empty: scrolling causes no per-option animation here.
		/// </summary>
		public override void AnimateScrollOption(WheelOption option)
		{
		}

		public override void AnimateSelectOption(WheelOption option)
		{
			// Cancelling first keeps an earlier select or unselect tween from driving Scale
			// alongside the new one.
			if (option.character.scaleTween != null) option.character.scaleTween.Cancel();
			option.character.scaleTween = tweener.TweenTo<WheelCharacter, Vector2>(option.character, a => a.Scale, new Vector2(1), 340)
				.Easing(EasingFunctions.BackOut);
		}

		public override void AnimateUnselectOption(WheelOption option)
		{
			if (option.character.scaleTween != null) option.character.scaleTween.Cancel();
			// 0.64 matches the scale CreateOption gives each character, so an unselected card
			// returns to its starting size.
			option.character.scaleTween = tweener.TweenTo<WheelCharacter, Vector2>(option.character, a => a.Scale, new Vector2(0.64f), 300)
				.Easing(EasingFunctions.QuadraticInOut);
		}

		public override WheelOption CreateOption(string value)
		{
			var width = 860;
			var height = Game.Instance.VirtualScreenDimensions.Height;
			var assets = Game.Instance.Assets;
            var hexcode = new string[] { "", "", "" };
			var animKey = "catboy";
			// Picks the panel, glow and vortex colours and the skin for the three known values;
			// any other value keeps empty colour strings and the catboy skin.
			switch(value)
			{
				case "catboy":
                    hexcode[0] = "#284BFC";
                    hexcode[1] = "#4BFEFF";
                    hexcode[2] = "#4BFEFF";
					animKey = "catboy";
                    var color = new Color(0, 0, 0, 0).FromHex("#114580");
					break;
				case "owlette":
                    hexcode[0] = "#B50100";
                    hexcode[1] = "#FB8685";
                    hexcode[2] = "#FB8685";
					animKey = "owlette";
                    color = new Color(0, 0, 0, 0).FromHex("#510C0C");
                    break;
                case "gekko":
                    hexcode[0] = "#00AE00";
                    hexcode[1] = "#3BFF9F";
                    hexcode[2] = "#3BFF9F";
					animKey = "gekko";
                    color = new Color(0, 0, 0, 0).FromHex("#175111");
                    break;
			}

			var option = new WheelOption();
			option.ValueString = value;
			// Shifts the card left by half its 860 width and up by 0.55 of the screen height
			// relative to its slot.
			option.X = -width * .5f;
			option.Y = -height * 0.55f;

			option.background = new Sprite(TextureRegion2D.White);
			option.background.Y = height * 0.5f;
			option.background.Width = width;
			option.background.Height = height * 1.5f;
			option.background.SetAnchor(0, 0.5f);
			// hexcode[0] tints the panel, hexcode[2] tints both vortex layers and hexcode[1] tints
			// the glow.
			option.background.Tint = new Color(0, 0, 0, 0).FromHex(hexcode[0]);
			option.background.Rotation = 0.15707964f;
			option.AddChild(option.background);

			// Each masked layer gets its own mask sprite with the same position, tilt and size, so
			// the vortex and glow layers are all clipped to the same tilted strip.
			var mask = new Sprite(TextureRegion2D.White);
			mask.X = 434;
			mask.Y = height * 0.5f;
			mask.Rotation = 0.15707964f;
			mask.Width = width;
			mask.Height = height * 1.25f;
			mask.SetAnchor(0.5f);
			option.AddChild(mask);

			var vortexPosition = new Vector2(-120, 0);
			option.vortex1 = new Sprite(assets.GetTextureRegion("vortext_fg"));
			// All vortex and glow layers share one centre, 120 units left of the card's middle.
			option.vortex1.SetPosition(width * 0.5f + vortexPosition.X, height * 0.5f + vortexPosition.Y);
			option.vortex1.SetAnchor(0.5f);
			option.vortex1.SetScale(2);
			option.vortex1.Tint = new Color(0, 0, 0, 0).FromHex(hexcode[2]);
			option.vortex1.Material.blendState = BlendState.Additive;
			option.AddChild(option.vortex1);
			option.vortex1.Mask = mask;

			mask = new Sprite(TextureRegion2D.White);
			mask.X = 434;
			mask.Y = height * 0.5f;
			mask.Rotation = 0.15707964f;
			mask.Width = width;
			mask.Height = height * 1.25f;
			mask.SetAnchor(0.5f);
			option.AddChild(mask);

			option.vortex2 = new Sprite(assets.GetTextureRegion("vortext_fg"));
			option.vortex2.SetPosition(width * 0.5f + vortexPosition.X, height * 0.5f + vortexPosition.Y);
			option.vortex2.Rotation = 0.2f;
			option.vortex2.SetAnchor(0.5f);
			// The negative X scale mirrors the second vortex; with its 0.2 rotation and 0.2 alpha
			// it stands apart from the first layer.
			option.vortex2.SetScale(-3, 3);
			option.vortex2.Tint = new Color(0, 0, 0, 0).FromHex(hexcode[2]);
			option.vortex2.Alpha = 0.2f;
			option.vortex2.Material.blendState = BlendState.Additive;
			option.AddChild(option.vortex2);
			option.vortex2.Mask = mask;

			mask = new Sprite(TextureRegion2D.White);
			mask.X = 434;
			mask.Y = height * 0.5f;
			mask.Rotation = 0.15707964f;
			mask.Width = width;
			mask.Height = height * 1.25f;
			mask.SetAnchor(0.5f);
			option.AddChild(mask);

			option.glow = new Sprite(assets.GetTextureRegion("vortex_mg"));
			option.glow.SetPosition(width * 0.5f + vortexPosition.X, height * 0.5f + vortexPosition.Y);
			option.glow.SetAnchor(0.5f);
			option.glow.SetScale(5);
			option.glow.Tint = new Color(0, 0, 0, 0).FromHex(hexcode[1]);
			option.AddChild(option.glow);
			option.glow.Mask = mask;

			option.divider = new Sprite(assets.GetTextureRegion("divider"));
			AddChild(option.divider);

			option.character = new WheelCharacter();
			option.character.SetPosition(340, 160);
			option.character.SetScale(0.64f);
			option.AddChild(option.character);

			// Every character uses the same Spine data; the skin chosen from the value decides
			// which one is drawn.
			option.character.spine = new Spine(assets.GetSpineData("char_select_0.4x"));
			option.character.spine.Y = height * 0.55f;
			option.character.spine.SetScale(0.5f);
			option.character.spine.StateData.defaultMix = 0.2f;
			option.character.spine.Skeleton.SetSkin(animKey);
			option.character.spine.State.SetAnimation(0, "idle", true);
			// Advancing the looping idle track by 0.2 before the card is shown means it does not
			// start at the very beginning of the idle animation.
			option.character.spine.Update(0.2f);
			option.character.AddChild(option.character.spine);

			// A full-card additive white sprite, hidden on creation.
			option.flash = new Sprite(TextureRegion2D.White);
			option.flash.Width = width;
			option.flash.Height = height;
			option.flash.Material.blendState = BlendState.Additive;
			option.flash.Visible = false;
			option.AddChild(option.flash);

			return option;
		}
	}
}
