/*
 * Shows one language at a time inside a sliced text-field panel, with arrow buttons on either side
 * that step through the given languages and wrap around at both ends. The constructor finds the
 * starting entry by matching each config's value against Game.Instance.Common.language, creates
 * one label per language and hides every label except the current one. Next and Previous hide the
 * current label, move the index, show the new label, and write the language and voice-over flag to
 * both the runtime state and the save data. They then save and dispatch signals.select. SetHover
 * swaps the panel between its normal and "_over" textures.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    /// <summary>
    /// value is the code compared with and stored in Game.Instance.Common.language, label is the
    /// text shown, and playVO is copied into save.playVo when this entry is chosen; playVO defaults
    /// to false.
    /// </summary>
    public struct LanguageConfig
    {
        public string value, label;
        public bool playVO;

        public LanguageConfig(string value, string label, bool playVO = false)
        {
            this.value = value;
            this.label = label;
            this.playVO = playVO;
        }
    }

    class LanguageCarousel : Container
    {
        /// <summary>
        /// select is created in the constructor and dispatched after every Next or Previous, once
        /// the new language has been saved.
        /// </summary>
        public LanguageSelector.LanguageSignals signals;

        /// <summary>
        /// Stays at its default 0 when no config matches the current language, because the search
        /// loop assigns it only on a match.
        /// </summary>
        private int currentIndex;
        private SpriteText[] labels;
        private LanguageConfig[] languages;
        private SlicePanel panel;

        public LanguageCarousel(LanguageConfig[] languages)
        {
            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

            signals.select = new Signal();

            panel = new SlicePanel(
                assets.GetTextureRegion("text_field_slice_top"),
                assets.GetTextureRegion("text_field_slice_middle"),
                assets.GetTextureRegion("text_field_slice_bottom")
            );
            AddChild(panel);
            panel.Y = -50.0f;
            panel.SetHeight(100);

            for (int i = 0; i < languages.Length; i++)
            {
                if (languages[i].value == Game.Instance.Common.language)
                {
                    this.currentIndex = i;
                    break;
                }
            }

            Container text = new Container();
            AddChild(text);
            text.SetPosition(0, -18);

            labels = new SpriteText[languages.Length];

            for (int i = 0; i < languages.Length; i++)
            {
                LanguageConfig language = languages[i];

                var font = language.value == "cn" || language.value == "kr" ? 
                    Game.Instance.Assets.GetBitmapFont("noto_sans_kr_42pt") : 
                    Game.Instance.Assets.GetBitmapFont("arial_regular_white_42");

                SpriteText label = new SpriteText(language.label, font);
                text.AddChild(label);
                label.SetScale(0.8f);
                // Moves the label left by half its Width so that it is centred on x = 0 of the
                // text container; for example, a width of 200 gives X = -100.
                label.X = -label.Width * 0.5f;

                if(language.value == "cn" || language.value == "kr")
                    label.Y = -8.0f;

                // Only one label is visible at a time, and Next and Previous keep this true by
                // hiding the old label before showing the new one.
                if (i != currentIndex)
                    label.Visible = false;

                this.labels[i] = label;
            }

            // labels and languages share indices, so currentIndex selects the same entry in both
            // arrays.
            this.languages = languages;

            Button nextButton = new Button(TextureRegion2D.Empty, TextureRegion2D.Empty, TextureRegion2D.Empty, assets.GetTextureRegion("icon_primary_small_next"));
            AddChild(nextButton);
            nextButton.SetScale(1.5f);
            nextButton.Position = new Vector2(220, 0);
            nextButton.OverSoundName = "sfx_btn_rollover_light_00";
            nextButton.ClickSoundName = "sfx_btn_click_light_00";
            // Bound to the Down signal, so the language changes when the button is pressed rather
            // than when it is released.
            nextButton.Signals.Down.Add((sender, e) => 
            {
                Next();
            });

            Button prevButton = new Button(TextureRegion2D.Empty, TextureRegion2D.Empty, TextureRegion2D.Empty, assets.GetTextureRegion("icon_primary_small_previous"));
            AddChild(prevButton);
            prevButton.SetScale(1.5f);
            prevButton.Position = new Vector2(-220, 0);
            prevButton.OverSoundName = "sfx_btn_rollover_light_00";
            prevButton.ClickSoundName = "sfx_btn_click_light_00";
            prevButton.Signals.Down.Add((sender, e) =>
            {
                Previous();
            });
        }

        public void SetHover(bool isHover)
        {
            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

            if (isHover)
            {
                panel.SetTextures(
                    assets.GetTextureRegion("text_field_slice_top_over"),
                    assets.GetTextureRegion("text_field_slice_middle_over"),
                    assets.GetTextureRegion("text_field_slice_bottom_over")
                );
            }
            else
            {
                panel.SetTextures(
                    assets.GetTextureRegion("text_field_slice_top"),
                    assets.GetTextureRegion("text_field_slice_middle"),
                    assets.GetTextureRegion("text_field_slice_bottom")
                );
            }
        }

        public void Next()
        {
            labels[currentIndex].Visible = false;
            this.currentIndex++;

            // Wraps forward: with 3 languages, index 2 becomes 3, which is greater than 2, so it
            // resets to 0.
            if (this.currentIndex > labels.Length - 1)
            {
                this.currentIndex = 0;
            }

            labels[currentIndex].Visible = true;

            // The runtime language and the save data are both updated, and SaveGame runs on every
            // step, not only when the carousel is left.
            Game.Instance.Common.language = languages[currentIndex].value;
            Game.Instance.Common.save.language = languages[currentIndex].value;
            Game.Instance.Common.save.playVo = languages[currentIndex].playVO;
            Game.Instance.Common.save.SaveGame();

            // Dispatching after SaveGame means listeners already see the new language in Common
            // and in the save data.
            signals.select.Dispatch();
        }

        public void Previous()
        {
            labels[currentIndex].Visible = false;
            this.currentIndex--;

            // Wraps backward: index 0 becomes -1, which resets it to the last entry, Length - 1.
            if (this.currentIndex < 0)
            {
                this.currentIndex = labels.Length - 1;
            }

            labels[currentIndex].Visible = true;

            Game.Instance.Common.language = languages[currentIndex].value;
            Game.Instance.Common.save.language = languages[currentIndex].value;
            Game.Instance.Common.save.playVo = languages[currentIndex].playVO;
            Game.Instance.Common.save.SaveGame();

            signals.select.Dispatch();
        }
    }
}
