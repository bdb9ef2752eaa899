/*
 * Drag-to-scroll container that moves a child Content container with inertia and rubber-band
 * limits. Mouse and touch events share the same three handlers, which update the shared fields
 * delta, lastPos and isDragging. OnPointerMove measures each drag step and passes it to Scroll,
 * which damps movement past the limits. OnPointerUp turns the last step into a coasting velocity.
 * Update, given the elapsed time, then applies that velocity with friction and eases the content
 * back inside contentBounds.
 */
using System;

using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class ScrollView : Container
    {
        public Container Content { get { return content; } }

        protected Container content;
        /// <summary>
        /// Fraction of velocity kept on each Update call while coasting.
        /// </summary>
        protected float friction = 0.94f;

        /// <summary>
        /// While dragging this is the distance of the last pointer move; after release it is scaled
        /// into a velocity used by Update.
        /// </summary>
        protected Vector2 delta;
        protected Vector2 lastPos;
        protected bool isDragging;

        /// <summary>
        /// X and Y are the minimum content positions and Width and Height the maximum positions,
        /// not sizes; the default leaves content practically unlimited.
        /// </summary>
        public Rectangle contentBounds = new Rectangle(int.MinValue, int.MinValue, int.MaxValue, int.MaxValue);

        public ScrollView()
        {
            Interactive = true;

            content = new Container();
            AddChild(content);

            MouseDown = OnPointerDown;
            MouseUp = OnPointerUp;
            // Ending the drag on a release outside keeps isDragging from staying true, which would
            // stop Update from coasting or snapping back.
            MouseUpOutside = OnPointerUp;
            MouseMove = OnPointerMove;

            TouchStart = OnPointerDown;
            TouchEnd = OnPointerUp;
            TouchEndOutside = OnPointerUp;
            TouchMove = OnPointerMove;
        }

        public override void Destroy()
        {
            MouseDown = null;
            MouseUp = null;
            MouseUpOutside = null;
            MouseMove = null;
            TouchStart = null;
            TouchEnd = null;
            TouchEndOutside = null;
            TouchMove = null;

            base.Destroy();
        }

        public void Update(float deltaTime)
        {
            if (!isDragging)
            {
                // Example: with delta (500, 0) and deltaTime 0.016, the content moves 8 units
                // right.
                content.X += delta.X * deltaTime;
                content.Y += delta.Y * deltaTime;

                delta *= friction;
                // A speed of 500 falls below 20 after 53 calls at 0.94 friction, and then stops
                // dead.
                if (delta.Length() < 20)
                {
                    delta = Vector2.Zero;
                }

                float snapStrength = 10;
                // Each call closes snapStrength * deltaTime of the gap, which is 16% at deltaTime
                // 0.016; the extra friction slows movement on that axis.
                if (content.X < contentBounds.X)
                { // Too far right
                    content.X += (contentBounds.X - content.X) * snapStrength * deltaTime;
                    delta.X *= friction;
                }
                else if (content.X > contentBounds.Width)
                { // Too far left
                    content.X += (contentBounds.Width - content.X) * snapStrength * deltaTime;
                    delta.X *= friction;
                }

                if (content.Y < contentBounds.Y)
                { // Too far down
                    content.Y += (contentBounds.Y - content.Y) * snapStrength * deltaTime;
                    delta.Y *= friction;
                }
                else if (content.Y > contentBounds.Height)
                { // Too far up
                    content.Y += (contentBounds.Height - content.Y) * snapStrength * deltaTime;
                    delta.Y *= friction;
                }
            }
        }

        /// <summary>
        /// Scales the step by (1 - overshoot / 140)^2 only while the content is past a limit and
        /// the stored delta still points further out. For example, 70 units past gives 0.25, and
        /// 140 or more gives 0. The vertical check runs last, so if both axes overshoot its factor
        /// replaces the horizontal one for both.
        /// </summary>
        public void Scroll(Vector2 delta)
        {
            float scale = 1;
            float snapStart = 140;

            if (content.X < contentBounds.X && this.delta.X < 0)
            { // Too far right
                scale = Mathf.Pow(Math.Max(0f, 1 - Math.Abs(contentBounds.X - content.X) / snapStart), 2);
            }
            else if (content.X > contentBounds.Width && this.delta.X > 0)
            { // Too far left
                scale = Mathf.Pow(Math.Max(0f, 1 - Math.Abs(contentBounds.Width - content.X) / snapStart), 2);
            }

            if (content.Y < contentBounds.Y && this.delta.Y < 0)
            { // Too far down
                scale = Mathf.Pow(Math.Max(0f, 1 - Math.Abs(contentBounds.Y - content.Y) / snapStart), 2);
            }
            else if (content.Y > contentBounds.Height && this.delta.Y > 0)
            { // Too far up
                scale = Mathf.Pow(Math.Max(0f, 1 - Math.Abs(contentBounds.Height - content.Y) / snapStart), 2);
            }

            content.X += delta.X * scale;
            content.Y += delta.Y * scale;
        }

        public void OnPointerDown(InteractionData e)
        {
            // Clearing delta on press stops any coasting at once.
            delta = Vector2.Zero;
            lastPos = e.Global;
            isDragging = true;
        }

        public void OnPointerUp(InteractionData e)
        {
            isDragging = false;

            // A last move of 5 units becomes 500 and is kept for coasting, while 3 units becomes
            // exactly 300 and is dropped, so slow releases do not coast.
            delta *= 100;
            if (delta.Length() <= 300)
            {
                delta = Vector2.Zero;
            }
        }

        public void OnPointerMove(InteractionData e)
        {
            if (isDragging)
            {
                Vector2 v = e.Global;

                delta = new Vector2(v.X - lastPos.X, v.Y - lastPos.Y);
                // An axis whose minimum equals its maximum is locked against dragging.
                if (contentBounds.Width - contentBounds.X == 0)
                {
                    delta.X = 0;
                }
                if (contentBounds.Height - contentBounds.Y == 0)
                {
                    delta.Y = 0;
                }
                // Storing the position means the next move measures only new movement.
                lastPos = v;

                Scroll(delta);
            }
        }
    }
}
