/*
 * Dropdown-style language list drawn in a sliced panel. Collapsed, the panel is minHeight tall and
 * its scroll content is offset so the current language's row sits at the top. A tap on
 * interactArea opens the panel to maxHeight, makes the scroll view interactive and shows a scroll
 * bar. Releasing the pointer in the scroll view picks a row and closes the list on that row.
 * Update must run every frame so the scroll view can move and the bar can follow the scroll
 * position. signals.select is created and cleared in this file but never dispatched here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO
{
    public class LanguageSelector : Container
    {
        public LanguageSignals signals;

        private LanguageConfig[] languages;
        /// <summary>
        /// minHeight is the collapsed panel height and also the height of interactArea's hit box,
        /// maxHeight is the open height and the scroll hit height, and optionSpacing is the
        /// distance between rows in content units.
        /// </summary>
        private int minHeight = 100, maxHeight= 264, optionSpacing = 54;
        private bool open;
        float lastY;

        private SlicePanel panel;
        private Sprite bar;
        private ScrollView scrollView;
        private Container interactArea;
        private Sprite tabIcon;

        public LanguageSelector(LanguageConfig[] languages, int width = 340)
        {
            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

            signals.select = new Signal();

            this.languages = languages;

            panel = new SlicePanel(
                assets.GetTextureRegion("text_field_slice_top"),
                assets.GetTextureRegion("text_field_slice_middle"),
                assets.GetTextureRegion("text_field_slice_bottom")
            );
            AddChild(panel);
            panel.SetHeight(minHeight);

            scrollView = new ScrollView();
            scrollView.Y = 32;
            scrollView.contentBounds = new Rectangle();
            // The hit area is in virtual-screen coordinates: horizontally centred and starting 80
            // above the vertical middle. For example, on a 1280-wide screen with width 340, X is
            // 470.
            scrollView.HitArea = new Rectangle
            {
                X = (int)(WELLEVIO.Game.Instance.VirtualScreenDimensions.Width * 0.5f - width * 0.5f),
                Y = WELLEVIO.Game.Instance.VirtualScreenDimensions.Height / 2 - 80,
                Width = width,
                Height = maxHeight
            };
            // Stays non-interactive until Open, so the collapsed list cannot be scrolled.
            scrollView.Interactive = false;
            scrollView.MouseDown = OnScrollViewPointerDown;
            scrollView.MouseUp = OnScrollViewPointerUp;
            scrollView.TouchStart = OnScrollViewPointerDown;
            scrollView.TouchEnd = OnScrollViewPointerUp;
            panel.AddChild(scrollView);

            bar = new Sprite(TextureRegion2D.White);
            bar.SetPosition(220, 0);
            bar.Width = 8;
            bar.Height = 44;
            bar.Visible = false;
            scrollView.AddChild(bar);

            int index = 0;

            for (int i = 0; i < languages.Length; i++)
            {
                if (languages[i].value == Game.Instance.Common.language)
                {
                    index = i;
                    break;
                }
            }

            // Scrolls the current language's row to the top; for example, index 3 gives Content.Y
            // = -162. When no config matches, index stays 0.
            scrollView.Content.Y = -index * optionSpacing;

            for (int i = 0; i < languages.Length; i++)
            {
                LanguageConfig language = languages[i];

                var font = Game.Instance.UseNoto() ? Game.Instance.Assets.GetSpriteFont("Noto-Small") : Game.Instance.Assets.GetSpriteFont("Arial");
                Text text = new Text(language.label, new TextStyle(font, Color.White));
                // Row i sits at i * 54 and is anchored at its top centre, so every row lines up
                // with the content's x origin.
                text.SetPosition(0, i * optionSpacing);
                text.SetAnchor(0.5f, 0f);
                scrollView.Content.AddChild(text);
            }

            // contentBounds starts as an empty Rectangle with Height 0, so the limit is -(n - 1) *
            // 54. For example, 5 languages give -216, which is the offset that puts the last row
            // at the top.
            scrollView.contentBounds.Y = -languages.Length * optionSpacing + scrollView.contentBounds.Height + optionSpacing;

            interactArea = new Container();
            interactArea.Interactive = true;
            // Uses the same X and Y as the scroll hit area but is only minHeight tall, so it
            // covers the collapsed panel; Open hides it and Close shows it again.
            interactArea.HitArea = new Rectangle
            {
                X = (int)(WELLEVIO.Game.Instance.VirtualScreenDimensions.Width * 0.5f - width * 0.5f),
                Y = WELLEVIO.Game.Instance.VirtualScreenDimensions.Height / 2 - 80,
                Width = width,
                Height = minHeight
            };
            interactArea.MouseUp = OnInteractAreaUp;
            interactArea.TouchEnd = OnInteractAreaUp;
            AddChild(interactArea);

            tabIcon = new Sprite(Game.Instance.Assets.GetTextureRegion("icon_primary_small_next"));
            // Placed 35% of the width to the right and halfway down the collapsed panel, then
            // turned a quarter turn.
            tabIcon.SetPosition(width * 0.35f, minHeight * 0.5f);
            tabIcon.SetAnchor(0.5f);
            tabIcon.Rotation = MathHelper.PiOver2;
            tabIcon.SetScale(0.5f);
            AddChild(tabIcon);
        }

        /// <summary>
        /// Removes the select listeners and destroys the scroll view before the base container is
        /// torn down.
        /// </summary>
        public override void Destroy()
        {
            this.signals.select.DetachAll();

            scrollView.Destroy();

            base.Destroy();
        }

        public void Update(float deltaTime)
        {
            scrollView.Update(deltaTime);

            // Both Content.Y and contentBounds.Y are zero or negative, so t is the fraction of the
            // way to the last row, clamped to 0..1. For example, Content.Y -108 against a bound of
            // -216 gives t = 0.5.
            float t = Math.Min(1.0f, Math.Max(0.0f, scrollView.Content.Y / scrollView.contentBounds.Y));
            // The bar travels over 264 - 88 - 18 = 158 units, so t = 0.5 puts it at Y 79.
            bar.Y = t * (maxHeight - bar.Height * 2.0f - optionSpacing / 3.0f);
        }

        public void Open()
        {
            open = true;
            interactArea.Visible = false;
            panel.SetHeight(maxHeight);
            scrollView.Interactive = true;
            tabIcon.Visible = false;
            bar.Visible = true;
        }

        /// <summary>
        /// When called without an argument, as OnInteractAreaUp does, the list resets to the first
        /// row.
        /// </summary>
        public void Close(int index = 0)
        {
            open = false;
            interactArea.Visible = true;
            panel.SetHeight(minHeight);
            scrollView.Content.Y = -(index * optionSpacing);
            scrollView.Interactive = false;
            tabIcon.Visible = true;
            bar.Visible = false;
        }

        public void OnScrollViewPointerDown(InteractionData e)
        {
            Vector2 local = e.Local;
            this.lastY = local.Y;
        }

        public void OnScrollViewPointerUp(InteractionData e)
        {
            Vector2 local = e.Local;

            // Maps the release point, less the content's scroll offset, to a row, e.g. unscrolled
            // local Y 120 / 54 floors to row 2, clamped to the valid range. Only the view closes;
            // the language itself is not saved here.
            int index = (int)Math.Max(0, Math.Min(languages.Length - 1, Math.Floor((local.Y - scrollView.Content.Y) / optionSpacing)));
            Close(index);
        }

        public void OnInteractAreaUp(InteractionData e)
        {
            // Toggles the list: closes it when it is open and opens it otherwise.
            if (open)
                Close();
            else
                Open();
        }

        public struct LanguageSignals
        {
            public Signal select;
        }
    }
}
