/*
 * Builds a six-page help carousel in which each page is a masked picture with a localized, wrapped
 * caption below it. Init creates the shared mask and the pages, and repositions pages around the
 * current index when wrapping. It then shows the current page's caption and hides the rest; the
 * select and deselect overrides only toggle caption visibility. Page 0 also carries a controller
 * or steering-wheel overlay. Its alpha is tweened out when an animation begins and back in when
 * one ends, whenever currentIndex is 0.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class HelpCarousel : Carousel
	{
		private Sprite mask;
		private Sprite tutorialSprite;

		/// <summary>
		/// Sets a 410 tween time and builds all pages immediately in the constructor.
		/// </summary>
		public HelpCarousel() : base(800, false)
		{
			tweenTime = 410;
			Init();
		}

		public override void Init()
		{
			// One mask sprite, 810 by 600 and centred, clips every page image.
			mask = new Sprite(TextureRegion2D.White);
			mask.Width = 810;
			mask.Height = 600;
			mask.SetAnchor(0.5f);
			AddChild(mask);

			for (var i = 0; i < 6; i++)
			{
				CreateOption(i);
			}
			if (wrap) // reposition options on first load so that weird looping animation is not seen
			{
				for (var i = 0; i < options.Count; i++)
				{
					var option = options[i];
					// Shifts each page by whole carousel lengths until it lies within half a
					// length of the current page. With 6 pages, spacing 800 and currentIndex 0,
					// the pages at 3200 and 4000 exceed 2400 and move to -1600 and -800, while the
					// page at 2400 stays.
					while (option.X + spacing * currentIndex > spacing * options.Count * 0.5f)
					{
						option.X -= spacing * options.Count;
					}
					while (option.X - spacing * currentIndex < -spacing * options.Count * 0.5f)
					{
						option.X += spacing * options.Count;
					}
				}
			}
			for (var i = 0; i < options.Count; i++)
			{
				var option = options[i];
				// Runs the select or deselect override so that only the current page's caption
				// starts visible.
				if (i == currentIndex)
				{
					AnimateSelect(option);
				}
				else
				{
					AnimateDeselect(option);
				}
			}
		}

		protected override void AnimateSelect(Container option)
		{
			// Options that are not HelpCarouselOption are left unchanged.
			if (option is HelpCarouselOption)
			{
				var o = option as HelpCarouselOption;
				o.label.Visible = true;
			}
		}
		protected override void AnimateDeselect(Container option)
		{
			if (option is HelpCarouselOption)
			{
				var o = option as HelpCarouselOption;
				o.label.Visible = false;
			}
		}
		protected override void OnAnimateBegin()
		{
			base.OnAnimateBegin();
			// The overlay exists only on page 0, so it is faded only while currentIndex is 0.
			if (currentIndex == 0)
			{
				tweener.TweenTo(tutorialSprite, t => t.Alpha, 0, 300).Easing(WELLEVIO.EasingFunctions.QuadraticInOut);
			}
		}
		protected override void OnAnimateEnd()
		{
			base.OnAnimateEnd();
			if (currentIndex == 0)
			{
				tweener.TweenTo(tutorialSprite, t => t.Alpha, 1, 300).Easing(WELLEVIO.EasingFunctions.QuadraticInOut);
			}
		}

		public override Container CreateOption(int index)
		{
			var option = new HelpCarouselOption();
			// Setting X to spacing times the count before the page is added puts page i at i *
			// spacing.
			option.X = spacing * options.Count;
			AddChild(option);
			options.Add(option);
			var assets = Game.Instance.Assets;
			Sprite image;
			string caption = "";
			// Fire TV gets the controller overlay; other devices get the steering-wheel overlay.
			var overlay = Utils.Device.FireTV ? Game.Instance.Assets.GetTextureRegion("ui_help_controller_overlay") : Game.Instance.Assets.GetTextureRegion("ui_help_steering_wheel_overlay");
			switch (index)
			{
				case 0:
					image = new Sprite(assets.GetTextureRegion("ui_help_07"));
					image.SetAnchor(0.5f);
					option.AddChild(image);
					// Captions are looked up in the help copy by key and then by the current
					// language; page 0 adds a _tv suffix to its key on TV devices.
					caption = (string)Game.Instance.Common.copy["help"]["caption1" + (Utils.Device.TV ? "_tv" : "")][Game.Instance.Common.language];
					image.Mask = mask;
					image.Y = -80;

					tutorialSprite = new Sprite(overlay);
					tutorialSprite.SetAnchor(0.5f, 1);
					// The overlay is bottom-anchored, offset by the image's half-width minus its
					// own half-width and placed 186 units down. It is a child of the page image,
					// so it moves with it.
					tutorialSprite.SetPosition(image.Width * 0.5f - tutorialSprite.Width * 0.5f, 92f + 94);
					image.AddChild(tutorialSprite);
					break;
				case 1:
					image = new Sprite(assets.GetTextureRegion("ui_help_08"));
					image.SetAnchor(0.5f);
					option.AddChild(image);
					caption = (string)Game.Instance.Common.copy["help"]["caption2"][Game.Instance.Common.language];
					image.Mask = mask;
					image.Y = -80;
					break;
				case 2:
					image = new Sprite(assets.GetTextureRegion("ui_help_09"));
					image.SetAnchor(0.5f);
					option.AddChild(image);
					caption = (string)Game.Instance.Common.copy["help"]["caption3"][Game.Instance.Common.language];
					image.Mask = mask;
					image.Y = -80;
					break;
				case 3:
					image = new Sprite(assets.GetTextureRegion("ui_help_10"));
					image.SetAnchor(0.5f);
					option.AddChild(image);
					caption = (string)Game.Instance.Common.copy["help"]["caption4"][Game.Instance.Common.language];
					image.Mask = mask;
					image.Y = -80;
					break;
				case 4:
					image = new Sprite(assets.GetTextureRegion("ui_help_11"));
					image.SetAnchor(0.5f);
					option.AddChild(image);
					caption = (string)Game.Instance.Common.copy["help"]["caption5"][Game.Instance.Common.language];
					image.Mask = mask;
					image.Y = -80;
					break;
				case 5:
					image = new Sprite(assets.GetTextureRegion("ui_help_12"));
					image.SetAnchor(0.5f);
					option.AddChild(image);
					caption = (string)Game.Instance.Common.copy["help"]["caption6"][Game.Instance.Common.language];
					image.Mask = mask;
					image.Y = -80;
					break;
				// Any other index gets no image and an empty caption, though a label is still
				// created.
				default:
					break;
			}
			// Wraps the caption at 540 units before the text is scaled to 0.75.
			caption = Utils.WrapText(caption, 540);
			var captionText = new SpriteText(caption, Game.Instance.Assets.GetBitmapFont("noto_sans_kr_42pt"));
			captionText.SetScale(0.75f);
			captionText.SetAnchor(0.5f, 0);
			captionText.Y = 110;
			// The caption is added to the carousel itself, not to the page; the page keeps it as
			// label only so that selection can toggle its visibility.
			AddChild(captionText);
			option.label = captionText;
			return option;
		}
	}

	/// <summary>
	/// Carousel page that holds a reference to its caption label.
	/// </summary>
	public class HelpCarouselOption : Container
	{
		public SpriteText label;
	}
}
