/*
 * A Button that toggles global mute on release and shows icon or iconAlt according to the current
 * mute state read from Audio.
 */
using System.Linq;

namespace WELLEVIO
{
    public class MuteButton : Button
    {
        public MuteButton(TextureRegion2D normal, TextureRegion2D over = null, TextureRegion2D down = null, TextureRegion2D icon = null, TextureRegion2D iconAlt = null) : base(normal, over, down, icon)
        {
            // A null iconAlt becomes Empty, so the muted state shows no icon instead of keeping a
            // null region.
            if (iconAlt == null)
            {
                iconAlt = TextureRegion2D.Empty;
            }

            _states.iconAlt = iconAlt;

            CurrentIconTexture = IsEnabled() ? _states.icon : _states.iconAlt;
            CurrentIconDownTexture = IsEnabled() ? _states.iconDown : _states.iconDownAlt;

            this.icon.TextureRegion = CurrentIconTexture;
        }

        public override void OnMouseUp(InteractionData e)
        {
            // IsEnabled still reflects the state before the toggle below, so the negation picks
            // the icon for the state after it: when sound is on now, iconAlt is shown as mute
            // takes effect.
            CurrentIconTexture = !IsEnabled() ? _states.icon : _states.iconAlt;
            CurrentIconDownTexture = !IsEnabled() ? _states.iconDown : _states.iconDownAlt;

            icon.TextureRegion = CurrentIconTexture;

            if (!Audio.IsMute(Audio.MuteType.All))
            {
                Audio.Mute(Audio.MuteType.All);
            }
            else
            {
                Audio.UnMute(Audio.MuteType.All);
            }

            // The base call runs last and, when an iconOver exists, replaces the icon just set.
            base.OnMouseUp(e);
        }

        public bool IsEnabled()
        {
            return !Audio.IsMute(Audio.MuteType.All);
        }
    }
}
