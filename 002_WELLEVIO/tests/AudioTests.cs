/*
 * Checks that Audio's music and sound mutes act on MonoGame's MediaPlayer and on playing sound
 * instances. GameTest resets before and after each test, unmuting all, so no mute set here carries
 * over.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using WELLEVIO;
using Xunit;

public class AudioTests : GameTest
{
    [Fact]
    public void MutingMusicStopsTheSongAndUnmutingPlaysTheLastOneAsked()
    {
        Audio.PlayMusic("music_title_theme_00");
        Assert.Equal(MediaState.Playing, MediaPlayer.State);

        Audio.Mute(Audio.MuteType.Music);
        Assert.True(Audio.IsMute(Audio.MuteType.Music));
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        // A song asked for while music is muted doesn't start, yet it is the one the unmute then
        // plays.
        Audio.PlayMusic("music_levels_loop_00");
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);

        Audio.UnMute(Audio.MuteType.Music);
        Assert.False(Audio.IsMute(Audio.MuteType.Music));
        Assert.Equal(MediaState.Playing, MediaPlayer.State);
        Assert.Same(Game.Instance.Assets.GetMusic("music_levels_loop_00"), MediaPlayer.Queue.ActiveSong);
        Audio.StopMusic();
    }

    [Fact]
    public void MutedSoundsKeepLoopsSilentUntilUnmuted()
    {
        Audio.Mute(Audio.MuteType.Sound);
        SoundEffectInstance loop = Audio.PlaySound("sfx_lootbox_icons_float_loop_00", true);
        Assert.Equal(SoundState.Playing, loop.State);
        // A muted loop still plays, at volume 0, so unmuting raises the same instance's volume
        // rather than starting it again.
        Assert.Equal(0, loop.Volume);

        Audio.UnMute(Audio.MuteType.Sound);
        Assert.Equal(1, loop.Volume);
        loop.Stop();
    }
}
