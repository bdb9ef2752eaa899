using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using WELLEVIO;
using Xunit;

public class AudioTests
{
    public AudioTests()
    {
        GameRunner.Start();
        // Loaded the way the game's manifest loader does it.
        foreach (var uri in new[] { "audio/sfx/sfx_boulder_land_00", "audio/sfx/sfx_boulder_land_01", "audio/sfx/sfx_rover_loop_00", "audio/vo/vo_catboy_selected_00", "audio/vo/vo_gekko_selected_00" })
        {
            try { Game.Instance.Assets.GetSound(uri.Substring(uri.LastIndexOf('/') + 1)); }
            catch (KeyNotFoundException) { Game.Instance.Assets.Load(uri, out SoundEffect _); }
        }
    }

    [Fact]
    public void MutingMusicStopsTheSongAndUnmutingPlaysTheLastOneAsked()
    {
        Audio.PlayMusic("music_title_theme_00");
        Assert.Equal(MediaState.Playing, MediaPlayer.State);

        Audio.Mute(Audio.MuteType.Music);
        Assert.True(Audio.IsMute(Audio.MuteType.Music));
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        Audio.PlayMusic("music_levels_loop_00");
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);

        Audio.UnMute(Audio.MuteType.Music);
        Assert.False(Audio.IsMute(Audio.MuteType.Music));
        Assert.Equal(MediaState.Playing, MediaPlayer.State);
        Audio.StopMusic();
    }

    [Fact]
    public void PlayOneShotPlaysOneOfTheNames()
    {
        var names = Enumerable.Range(0, 30).Select(_ =>
        {
            int before = Audio.playing.Count;
            Audio.PlayOneShot("sfx_boulder_land_00", "sfx_boulder_land_01");
            Assert.Equal(before + 1, Audio.playing.Count);
            Assert.Equal(SoundState.Playing, Audio.playing.Last().instance.State);
            return Audio.playing.Last().name;
        }).Distinct().OrderBy(n => n);

        Assert.Equal(new[] { "sfx_boulder_land_00", "sfx_boulder_land_01" }, names);
    }

    [Fact]
    public void MutedSoundsSkipOneShotsAndSilenceKeptLoopsUntilUnmuted()
    {
        Audio.Mute(Audio.MuteType.Sound);
        int before = Audio.playing.Count;
        Audio.PlayOneShot("sfx_boulder_land_00");
        Assert.Equal(before, Audio.playing.Count);
        SoundEffectInstance loop = Audio.PlaySound("sfx_rover_loop_00", true);
        Assert.Equal(SoundState.Playing, loop.State);
        Assert.Equal(0, loop.Volume);

        Audio.UnMute(Audio.MuteType.Sound);
        Assert.Equal(1, loop.Volume);
        loop.Stop();
        Audio.Update(0);
        Assert.DoesNotContain(Audio.playing, p => p.instance == loop);
    }

    [Fact]
    public void VoiceOverWaitsItsDelayAndOnlyAnInterruptingLineCutsIn()
    {
        Audio.PlayVO("vo_catboy_selected_00", 1);
        Audio.Update(900);
        Assert.DoesNotContain(Audio.playing, p => p.name == "vo_catboy_selected_00");
        Audio.Update(100);
        var first = Audio.playing.Single(p => p.name == "vo_catboy_selected_00").instance;
        Assert.Equal(SoundState.Playing, first.State);

        Audio.PlayVO("vo_gekko_selected_00", 0, false);
        Assert.DoesNotContain(Audio.playing, p => p.name == "vo_gekko_selected_00");
        Audio.PlayVO("vo_gekko_selected_00");
        Assert.Equal(SoundState.Stopped, first.State);
        Assert.Contains(Audio.playing, p => p.name == "vo_gekko_selected_00" && p.instance.State == SoundState.Playing);
        Audio.Update(0);
    }
}
