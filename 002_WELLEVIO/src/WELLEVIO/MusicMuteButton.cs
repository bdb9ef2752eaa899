/*
 * Button that toggles music mute and swaps its icon to show the state: icon while music plays and
 * iconAlt while it is muted.
 */
namespace WELLEVIO
{
    public class MusicMuteButton : Button
    {
        public MusicMuteButton(TextureRegion2D normal, TextureRegion2D over = null, TextureRegion2D down = null, TextureRegion2D icon = null, TextureRegion2D iconAlt = null)
            : base(normal, over, down, icon)
        {
            // A missing iconAlt becomes an empty texture, so the muted state shows no icon rather
            // than a null one.
            if (iconAlt == null)
                iconAlt = TextureRegion2D.Empty;

            this._states.iconAlt = iconAlt;
            this.CurrentIconTexture = IsEnabled() ? this._states.icon : this._states.iconAlt;
            this.CurrentIconDownTexture = IsEnabled() ? this._states.iconDown : this._states.iconDownAlt;
            this.icon.TextureRegion = this.CurrentIconTexture;
        }

        public override void OnMouseUp(InteractionData e)
        {
            // Reads the state before toggling, so !IsEnabled() picks the icon for the state after
            // the click. For example, while music plays it switches to iconAlt and then mutes.
            this.CurrentIconTexture = !IsEnabled() ? this._states.icon : this._states.iconAlt;
            this.CurrentIconDownTexture = !IsEnabled() ? this._states.iconDown : this._states.iconDownAlt;
            this.icon.TextureRegion = this.CurrentIconTexture;

            if (!Audio.IsMute(Audio.MuteType.Music))
            {
                Audio.Mute(Audio.MuteType.Music);
            }
            else
            {
                Audio.UnMute(Audio.MuteType.Music);
            }

            base.OnMouseUp(e);
        }

        public bool IsEnabled()
        {
            return !Audio.IsMute(Audio.MuteType.Music);
        }
    }
}
