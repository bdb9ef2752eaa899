/*
 * Horizontal selector that lays its options in a row, spacing units apart, inside a holder
 * container and slides them all one step on Next or Previous. Swipes anywhere on the screen drive
 * the slides. With wrap on, the options form a ring centred on zero, so moving past either end
 * comes back round. Callers run Init after construction and Update each frame so the tweener
 * advances and the ring re-wraps. Subclasses replace CreateOption, Init and the select, deselect
 * and animation hooks.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using WELLEVIO.Core;

namespace WELLEVIO {

    public class Carousel : Container {

        public int Index {
            get {
                return currentIndex;
            }
        }

        /// <summary>
        /// Indexes the option list directly, so at least one option must exist, which Init
        /// provides.
        /// </summary>
        public Container SelectedOption {
            get {
                return options[currentIndex];
            }
        }

        protected int spacing;

        /// <summary>
        /// With wrap on, Next and Previous go round from last to first and option X values stay
        /// within half a ring width of zero. With it off, movement stops at either end.
        /// </summary>
        public bool wrap = true;
        public bool draggable = true;

        /// <summary>
        /// The duration is in milliseconds (260). Next and Previous divide it by 1000 when they
        /// pass it to Utils.Delay.
        /// </summary>
        public float tweenTime = 0.26f * 1000;

        protected Tweener tweener = new Tweener();

        protected Container holder;

        protected List<Container> options = new List<Container>();
        protected int currentIndex;

        private bool dragging;
        /// <summary>
        /// OnAnimateBegin sets this and OnAnimateEnd clears it after the tween time. While it is
        /// set, Next and Previous return at once, so a swipe during a slide is ignored.
        /// </summary>
        private bool animating;

        private Vector2 pressTouch;

        public Carousel(int spacing = 300, bool wrap = true) {

            var vw = Game.Instance.VirtualScreenDimensions.Width;
            var vh = Game.Instance.VirtualScreenDimensions.Height;

            this.spacing = spacing;
            this.wrap = wrap;

            Interactive = true;
            // The hit area is the whole virtual screen, so a press anywhere starts a swipe.
            HitArea = new Rectangle(0, 0, vw, vh);

            MouseDown = TouchStart = OnDown;
            MouseUp = TouchEnd = OnUp;

            holder = new Container();

            AddChild(holder);

        }

        /// <summary>
        /// Creates three placeholder options numbered 0 to 2, wraps them around the current index,
        /// then gives each the selected or deselected look.
        /// </summary>
        public virtual void Init() {

            for (int i = 0; i < (3); i++) {

                CreateOption(i);

            }

            if (wrap) {

                for (int i = 0; i < options.Count; i++) {

                    var option = options[i];

                    // Shifts each option by whole ring widths until it lies within half a ring of
                    // the current index. For example, with spacing 300, three options and
                    // currentIndex 0, X values 0, 300 and 600 are checked against a bound of 450
                    // and become 0, 300 and -300.
                    while (option.X + (spacing * currentIndex) > spacing * options.Count * 0.5f) {
                        option.X -= spacing * options.Count;
                    }

                    while (option.X - (spacing * currentIndex) < -spacing * options.Count * 0.5f) {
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
        /// Advances the tweens, then moves any option that has passed half a ring width back by a
        /// full ring width. This is how an option leaving one edge reappears at the other.
        /// </summary>
        public virtual void Update(float deltaTime) {

            tweener.Update(deltaTime);

            if (wrap) {

                for (int i = 0; i < options.Count; i++) {

                    var option = options[i];

                    while (option.X > spacing * options.Count * 0.5d) {
                        option.X -= spacing * options.Count;
                    }

                    while (option.X < -spacing * options.Count * 0.5d) {
                        option.X += spacing * options.Count;
                    }

                }

            }

        }

        public void Next() {

            // && binds tighter than ||, so this returns while animating, or when wrap is off and
            // the last option is already selected.
            if (animating || !wrap && currentIndex == options.Count - 1 )
                return;

            OnAnimateBegin();

            // The index moves forward while every option slides one spacing to the left, which
            // brings the next option to the centre.
            currentIndex++;

            if (wrap && currentIndex > options.Count - 1) {
                currentIndex = 0;
            }

            // Clears animating once the full slide has run, after 0.26 s with the default 260 ms.
            Utils.Delay(tweenTime / 1000f, () => {
                OnAnimateEnd();
            } );

            for (int i = 0; i < options.Count; i++) {

                var option = options[i];
                var to = option.X - spacing;

                // Each target comes from the option's current X, so every slide moves by exactly
                // one spacing.
                tweener.TweenTo(option, x => x.X, to, tweenTime ).Easing(EasingFunctions.QuadraticInOut);

            }

            // The selected look switches to the new currentIndex halfway through the slide.
            Utils.Delay((float)tweenTime * 0.5f / 1000, () => {

                for (int i = 0; i < options.Count; i++) {

                    var option = options[i];

                    if (i == currentIndex) {
                        AnimateSelect(option);
                    }
                    else {
                        AnimateDeselect(option);
                    }

                }

            });

        }

        /// <summary>
        /// Mirrors Next: the index goes back, wrapping from 0 to the last option, and the options
        /// slide one spacing to the right.
        /// </summary>
        public void Previous() {

            if (animating || !wrap && currentIndex == 0 )
                return;

            OnAnimateBegin();

            currentIndex--;

            if (wrap && currentIndex < 0) {
                currentIndex = options.Count - 1;
            }

            Utils.Delay(tweenTime / 1000f, () => {
                OnAnimateEnd();
            });

            for (int i = 0; i < options.Count; i++) {

                var option = options[i];
                var to = option.X + spacing;

                tweener.TweenTo(option, x => x.X, to, tweenTime).Easing(EasingFunctions.QuadraticInOut);

            }

            Utils.Delay((float)tweenTime * 0.5f / 1000, () => {

                for (int i = 0; i < options.Count; i++) {

                    var option = options[i];

                    if (i == currentIndex) {
                        AnimateSelect(option);
                    }
                    else {
                        AnimateDeselect(option);
                    }

                }

            });

        }

        /// <summary>
        /// Builds a placeholder card 0.45 × spacing wide and 0.5 × spacing tall, with a label. X is
        /// set from the count before the option is added, so the nth option created sits at n ×
        /// spacing.
        /// </summary>
        public virtual Container CreateOption( string type ) {

            Sprite spr = new Sprite(TextureRegion2D.White);
            spr.Width = spacing * 0.45f;
            spr.Height = spacing * 0.5f;
            spr.SetAnchor(0.5f);

            var option = new Container();
            option.X = spacing * options.Count;
            option.AddChild(spr);

            Text text = new Text(type, new TextStyle(Game.Instance.DefaultFont, Color.Black));
            text.SetAnchor(0.5f);
            option.AddChild(text);

            holder.AddChild(option);

            options.Add(option);

            return option;

        }

        /// <summary>
        /// Works like the string overload but makes a wider card (0.95 × spacing) labelled with the
        /// index number. Init uses this overload.
        /// </summary>
        public virtual Container CreateOption( int index ) {

            Sprite spr = new Sprite(TextureRegion2D.White);
            spr.Width = spacing * 0.95f;
            spr.Height = spacing * 0.5f;
            spr.SetAnchor(0.5f);

            var option = new Container();
            option.X = spacing * options.Count;
            option.AddChild(spr);

            Text text = new Text(index.ToString(), new TextStyle(Game.Instance.DefaultFont, Color.Black));
            text.SetAnchor(0.5f);
            option.AddChild(text);

            holder.AddChild(option);

            options.Add(option);

            return option;

        }

        /// <summary>
        /// The default selected look is full opacity; AnimateDeselect drops unselected options to
        /// half opacity.
        /// </summary>
        protected virtual void AnimateSelect(Container option) {
            option.Alpha = 1;
        }

        protected virtual void AnimateDeselect(Container option) {
            option.Alpha = 0.5f;
        }

        private void OnDown(InteractionData e) {

            if ( !draggable )
                return;

            dragging = true;
            // Stores the press position; OnUp measures the swipe from this point.
            pressTouch = e.Global;

        }

        private void OnUp(InteractionData e) {

            if ( !draggable )
                return;

            dragging = false;

            // Compares the release point with the press point. A swipe is seen if the release
            // differs from the press by more than 10 pixels, and right means Previous.
            var distance = e.Global.X - pressTouch.X;

            if (distance > 10) {
                Previous();
            } else if (distance < -10) {
                Next();
            }

        }

        /// <summary>
        /// Overrides must call the base version so the animating flag keeps guarding Next and
        /// Previous.
        /// </summary>
        protected virtual void OnAnimateBegin() {
            animating = true;
        }

        protected virtual void OnAnimateEnd() {
            animating = false;
        }

    }

}
