/*
 * Toggles sound effects and voice-over mute together from a button, and shows the normal icon
 * while sound is on and the alternate icon while it is muted. The state is read from the sound
 * mute flag each time, not stored in the button.
 */
namespace WELLEVIO
{
	public class SfxMuteButton : Button
	{
		public SfxMuteButton(TextureRegion2D normal, TextureRegion2D over = null, TextureRegion2D down = null, TextureRegion2D icon = null, TextureRegion2D iconAlt = null) : base(normal, over, down, icon)
		{
            if(iconAlt == null)
            {
                // A missing alternate icon becomes an empty texture, so muting shows no icon
                // rather than failing.
                iconAlt = TextureRegion2D.Empty;
            }
            _states.iconAlt = iconAlt;
            CurrentIconTexture = IsEnabled() ? _states.icon : _states.iconAlt;
            CurrentIconDownTexture = IsEnabled() ? _states.iconDown : _states.iconDownAlt;
            this.icon.TextureRegion = CurrentIconTexture;
		}

        public override void OnMouseUp(InteractionData e)
        {
            // Computed before toggling, so the negation picks the icon for the state the click is
            // about to produce.
            CurrentIconTexture = !IsEnabled() ? _states.icon : _states.iconAlt;
            CurrentIconDownTexture = !IsEnabled() ? _states.iconDown : _states.iconDownAlt;
            icon.TextureRegion = CurrentIconTexture;

            // set the mute flag
            if(!Audio.IsMute(Audio.MuteType.Sound))
            {
                Audio.Mute(Audio.MuteType.Sound);
                Audio.Mute(Audio.MuteType.VO);
            }
            else
            {
                Audio.UnMute(Audio.MuteType.Sound);
                Audio.UnMute(Audio.MuteType.VO);
            }
            base.OnMouseUp(e);
        }

        public bool IsEnabled()
		{
			return !Audio.IsMute(Audio.MuteType.Sound);
		}
	}
}
