/*
 * Character-select carousel with one option per entry of the characters array. Each option is a
 * tilted coloured panel carrying two spinning vortex sprites, edge dividers and an idle Spine
 * character. It reuses Carousel's wrapping and sliding with a spacing of 680 and calls Init itself
 * from the constructor. Each Update also spins the vortices and advances the Spine animations.
 * SelectedCharacter reads the choice back by name, and the slide start and end are passed on to
 * the animateBegin and animateEnd callbacks.
 */
using System;
using System.Linq.Expressions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using WELLEVIO.Core;

namespace WELLEVIO {
    public class CharacterCarousel : Carousel {

        /// <summary>
        /// The cast holds only while every option comes from the CreateOption override below. An id
        /// outside 0 to 2 yields an empty name.
        /// </summary>
        public string SelectedCharacter {
            get {
                return ((CharacterCarouselOption)options[currentIndex]).characterName;
            }
        }

        /// <summary>
        /// These run after the base hooks have set or cleared the animating flag; either may be
        /// left null.
        /// </summary>
        public Action animateBegin;
        public Action animateEnd;

        /// <summary>
        /// Ids 0, 1 and 2 map to catboy, owlette and gekko in CreateOption, and options are created
        /// in array order.
        /// </summary>
        private int[] characters;

        public CharacterCarousel(int[] characters) : base( 680, true ) {

            // Slides take 410 ms, so OnAnimateEnd fires 0.41 s after a swipe.
            tweenTime = 0.41f * 1000;

            // A null array falls back to all three characters in order.
            if (characters == null) {
                characters = new int[] { 0, 1, 2 };
            }


            this.characters = characters;

            // The base constructor does not call Init, so it is called here, after characters has
            // been stored.
            Init();
        }

        /// <summary>
        /// Runs the same wrap-and-look pass as the base Init but builds one option per characters
        /// entry. For example, with three ids and spacing 680, the options start at 0, 680 and 1360
        /// against a bound of 1020, so the last one moves to -680.
        /// </summary>
        public override void Init() {

            for (int i = 0; i < characters.Length; i++) {

                CreateOption(characters[i]);

            }

            if (wrap) {

                for (int i = 0; i < options.Count; i++) {

                    var option = options[i];

                    while (option.X + (spacing * currentIndex) > spacing * options.Count * 0.5) {
                        option.X -= spacing * options.Count;
                    }

                    while (option.X - (spacing * currentIndex) < -spacing * options.Count * 0.5) {
                        option.X += spacing * options.Count;
                    }

                }

            }

            for (int i = 0; i < options.Count; i++) {

                var option = options[i];

                if (i == currentIndex) {
                    AnimateSelect(option);
                }
                else {
                    AnimateDeselect(option);
                }

            }

        }

        /// <summary>
        /// The base runs first so tweens and wrapping happen before the per-option animation. Each
        /// vortex turns by its own rate times deltaTime, so the two layers drift relative to each
        /// other, and the Spine skeleton advances by the same deltaTime.
        /// </summary>
        public override void Update(float deltaTime) {

            base.Update(deltaTime);

            for ( int i = 0; i < options.Count; i++ ) {

                var option = (CharacterCarouselOption)options[i];

                option.vortex1.Rotation += deltaTime * 0.115f;
                option.vortex2.Rotation += deltaTime * 0.185f;

                option.spine.Update( deltaTime );

            }

        }

        public override Container CreateOption(int index) {

            // The option is added directly to this carousel, not to holder as in the base version.
            // X is set from the count before the option is added, so the nth option sits at n ×
            // 680.
            var option = new CharacterCarouselOption();
            option.X = spacing * options.Count;

            AddChild(option);
            options.Add(option);

            var Assets = Game.Instance.Assets;

            var background = new Sprite(TextureRegion2D.White);
            background.Width = spacing;
            // The panel is one spacing wide and 35% taller than the virtual screen.
            background.Height = Game.Instance.VirtualScreenDimensions.Height * 1.35f;
            background.SetAnchor(0.5f);
            background.Rotation = 0.1727876f;
            option.background = background;

            var vortexBackground = new Sprite(Assets.GetTextureRegion("vortext_bg"));
            vortexBackground.SetAnchor(0.5f);
            // vortexBackground copies the panel's rotation and size so it lies exactly over the
            // panel.
            vortexBackground.Rotation = background.Rotation;
            vortexBackground.Width = background.Width;
            vortexBackground.Height = background.Height;

            option.vortex1 = new Sprite(Assets.GetTextureRegion("vortext_fg"));
            option.vortex1.SetScale(0.6f);
            option.vortex1.SetAnchor(0.5f);
            // Additive blending lightens whatever lies beneath each vortex sprite.
            option.vortex1.Material.blendState = BlendState.Additive;

            option.vortex2 = new Sprite(Assets.GetTextureRegion("vortext_fg"));
            option.vortex2.SetScale(0.7f);
            option.vortex2.SetAnchor(0.5f);
            option.vortex2.Material.blendState = BlendState.Additive;
            option.vortex2.Rotation = -0.9424779f;

            // The character sits 30 units left of the option centre and a quarter screen height
            // below it, at 0.45 scale. Animation changes crossfade over 0.2 by default, idle loops
            // on track 0, and the 0.2 update poses the skeleton before it is first drawn.
            option.spine = new Spine(Assets.GetSpineData("char_select_0.4x"));
            option.spine.X = -30;
            option.spine.Y = Game.Instance.VirtualScreenDimensions.Height * 0.25f;
            option.spine.SetAnchor(0.5f);
            option.spine.SetScale(0.45f);
            option.spine.StateData.defaultMix = 0.2f;
            option.spine.State.SetAnimation(0, "idle", true);
            option.spine.Update(0.2f);

            // Sets the skin, tints and characterName for each id. Any other id keeps the default
            // tints and an empty name.
            switch (index) {
                case 0:
                    option.spine.Skeleton.SetSkin("catboy");
                    background.Tint = default(Color).FromHex("#284BFC");
                    vortexBackground.Tint = default(Color).FromHex("#4BFEFF");
                    option.vortex1.Tint = default(Color).FromHex("#4BFEFF");
                    option.vortex2.Tint = default(Color).FromHex("#4BFEFF");
                    option.characterName = "catboy";
                    break;
                case 1:
                    option.spine.Skeleton.SetSkin("owlette");
                    background.Tint = default(Color).FromHex("#B50100");
                    vortexBackground.Tint = default(Color).FromHex("#FB8685");
                    option.vortex1.Tint = default(Color).FromHex("#FB8685");
                    option.vortex2.Tint = default(Color).FromHex("#FB8685");
                    option.characterName = "owlette";
                    break;
                case 2:
                    option.spine.Skeleton.SetSkin("gekko");
                    background.Tint = default(Color).FromHex("#00AE00");
                    vortexBackground.Tint = default(Color).FromHex("#3BFF9F");
                    option.vortex1.Tint = default(Color).FromHex("#3BFF9F");
                    option.vortex2.Tint = default(Color).FromHex("#3BFF9F");
                    option.characterName = "gekko";
                    break;
            }

            option.AddChild(background);
            option.AddChild(vortexBackground);
            option.AddChild(option.vortex1);
            option.AddChild(option.vortex2);

            // Dividers sit at ±half a spacing (±340), on the option's edges. Neighbouring options
            // 680 apart share a divider position, for example 340 for options at 0 and 680.
            var leftDivider = new Sprite(Assets.GetTextureRegion("divider"));
            leftDivider.SetAnchor(0.5f);
            leftDivider.X = -spacing * 0.5f;
            option.AddChild(leftDivider);

            var rightDivider = new Sprite(Assets.GetTextureRegion("divider"));
            rightDivider.SetAnchor(0.5f);
            rightDivider.X = spacing * 0.5f;
            option.AddChild(rightDivider);

            option.AddChild(option.spine);

            return option;

        }

        /// <summary>
        /// These empty overrides leave option alpha untouched, so unselected options are not dimmed
        /// as in the base class.
        /// </summary>
        protected override void AnimateSelect(Container option) {

        }

        protected override void AnimateDeselect(Container option) {

        }

        /// <summary>
        /// The base runs first, so animating is already true when the callback fires.
        /// </summary>
        protected override void OnAnimateBegin() {
            base.OnAnimateBegin();
            animateBegin?.Invoke();
        }

        /// <summary>
        /// The base runs first, so animating is already false and Next or Previous will respond
        /// inside the callback.
        /// </summary>
        protected override void OnAnimateEnd() {
            base.OnAnimateEnd();
            animateEnd?.Invoke();
        }

    }


    /// <summary>
    /// Holds the per-option parts the carousel reads back: the sprites it spins in Update, the
    /// Spine it advances and the name SelectedCharacter returns.
    /// </summary>
    public class CharacterCarouselOption : Container {

        public Sprite background;

        public Sprite vortex1;
        public Sprite vortex2;

        public Spine spine;

        public string characterName = "";

    }

}
