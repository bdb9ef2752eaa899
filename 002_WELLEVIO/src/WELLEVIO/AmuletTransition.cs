/*
 * Plays a full-screen wipe for one racer type, with a tinted background fading in while that
 * racer's amulet zooms up from nothing, then the reverse. In and Out each run two tweens together,
 * and only the amulet tween announces completion through the transition signals.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class AmuletTransition : Transition
    {
        private string racerType;
        private float duration;

        private Sprite amulet;
        private Sprite bg;

        public AmuletTransition(string racerType = null, float duration = 0.8f)
        {
            this.racerType = racerType;
            this.duration = duration;

            if (racerType != null)
            {
                this.racerType = racerType;
            } else
            {
                // The switch below reads this parameter, so a null racer type picks the catboy
                // region and tint, while the field keeps the value passed in.
                racerType = "catboy";
            }

            TextureRegion2D region = TextureRegion2D.Empty;
            Color color = new Color();

            // An unmatched type keeps the empty region and a default, all-zero colour.
            switch (racerType)
            {
                case "catboy":
                    region = Game.Instance.Assets.GetTextureRegion("amulet_catboy_zoom");
                    color = new Color().FromHex("#284BFC");
                    break;
                case "owlette":
                    region = Game.Instance.Assets.GetTextureRegion("amulet_owlette_zoom");
                    color = new Color().FromHex("#B50100");
                    break;
                case "gekko":
                    region = Game.Instance.Assets.GetTextureRegion("amulet_gekko_zoom");
                    color = new Color().FromHex("#00AE00");
                    break;
            }

            bg = new Sprite(TextureRegion2D.White);
            bg.Width = Game.Instance.VirtualScreenDimensions.Width;
            bg.Height = Game.Instance.VirtualScreenDimensions.Height;
            bg.Tint = color;
            // Both sprites start hidden and are only shown when their tweens begin, so nothing
            // appears during the delay.
            bg.Visible = false;
            AddChild(bg);

            amulet = new Sprite(region);
            amulet.SetAnchor(0.5f);
            amulet.Visible = false;
            amulet.SetPosition((float) Game.Instance.VirtualScreenDimensions.Width * 0.5f, (float) Game.Instance.VirtualScreenDimensions.Height * 0.5f);
            AddChild(amulet);
        }

        public override void In(float delay = 0)
        {
            // Starting just above zero rather than at zero keeps the fade visible from its first
            // frame.
            bg.Alpha = 0.01f;
            // Delay and duration are in seconds and are turned into milliseconds; the default 0.8
            // gives a 400 ms fade.
            Tweener.TweenTo(bg, a => a.Alpha, 1, duration * 0.5f * 1000, delay * 1000).Easing(EasingFunctions.CubicInOut).OnBegin(() =>
            {
                bg.Visible = true;
            });

            amulet.SetScale(0);
            Tweener.TweenTo(amulet, a => a.Scale, new Vector2(2), duration * 0.5f * 1000, delay * 1000).Easing(EasingFunctions.CubicInOut).OnBegin(() =>
            {
                amulet.Visible = true;
            }).OnEnd(() =>
            {
                // Fires when the amulet reaches double size, which listeners take as the screen
                // being covered.
                Signals.transitionIn.Dispatch(new TransitionEventArgs(this));
            });
        }

        public override void Out(float delay = 0.1f)
        {
            Tweener.TweenTo(bg, a => a.Alpha, 0.01f, duration * 0.5f * 1000, delay * 1000).Easing(EasingFunctions.CubicInOut).OnEnd(() =>
            {
                // Hidden again only after the fade finishes.
                bg.Visible = false;
            });

            Tweener.TweenTo(amulet, a => a.Scale, new Vector2(0), duration * 0.5f * 1000, delay * 1000).Easing(EasingFunctions.CubicInOut).OnEnd(() =>
            {
                Signals.transitionOut.Dispatch(new TransitionEventArgs(this));
            });
        }
    }
}
