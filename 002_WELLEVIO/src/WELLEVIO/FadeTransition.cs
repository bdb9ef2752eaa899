/*
 * Fades a full-screen coloured sprite up, then back down. transitionIn is dispatched once the
 * screen is covered and transitionOut once it is clear again, so listeners can swap scenes while
 * it is covered. Delays are given in seconds and turned into milliseconds to match duration.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    /// <summary>
    /// Fades a full-screen colour in and out; each phase takes half of duration (milliseconds).
    /// </summary>
    public class FadeTransition : Transition
    {
        private readonly Sprite bg;
        private readonly float duration;

        public FadeTransition(Color color, float duration)
        {
            this.duration = duration;

            // A white region tinted with color and sized to the virtual screen, so it covers the
            // whole stage in any colour.
            bg = new Sprite(TextureRegion2D.White);
            bg.Width = Game.Instance.VirtualScreenDimensions.Width;
            bg.Height = Game.Instance.VirtualScreenDimensions.Height;
            bg.Tint = color;
            bg.Alpha = 0;
            // Stays hidden until the in-tween begins, and Out hides it again when the fade ends.
            bg.Visible = false;
            AddChild(bg);
        }

        public override void In(float delay = 0)
        {
            Tweener.TweenTo(bg, a => a.Alpha, 1, duration * 0.5f, delay * 1000).Easing(EasingFunctions.QuadraticInOut).OnBegin(() =>
            {
                bg.Visible = true;
            }).OnEnd(() =>
            {
                Signals.transitionIn.Dispatch(new TransitionEventArgs(this));
            });
        }

        public override void Out(float delay = 0)
        {
            Tweener.TweenTo(bg, a => a.Alpha, 0, duration * 0.5f, delay * 1000).Easing(EasingFunctions.QuadraticInOut).OnEnd(() =>
            {
                bg.Visible = false;
                Signals.transitionOut.Dispatch(new TransitionEventArgs(this));
            });
        }
    }
}
