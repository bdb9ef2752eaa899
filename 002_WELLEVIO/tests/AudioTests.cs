using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using WELLEVIO;
using Xunit;

public class AudioTests : GameTest
{
    public AudioTests()
    {
        // The game's sounds are 20 ms of silence, over before a test could look at them: these last a second. They
        // join the sounds the game's AssetManager holds, under names of their own.
        var sounds = (IDictionary<string, SoundEffect>)GameRunner.Field(Game.Instance.Assets, "sounds");
        foreach (var name in new[] { "test_a", "test_b", "test_loop", "test_vo_a", "test_vo_b" })
            if (!sounds.ContainsKey(name))
                sounds[name] = new SoundEffect(new byte[22050 * 2], 22050, AudioChannels.Mono);
    }

    public override void Dispose()
    {
        foreach (var sound in Audio.playing)
            sound.instance.Stop();
        Audio.Update(0);
        base.Dispose();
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
        Assert.Same(Game.Instance.Assets.GetMusic("music_levels_loop_00"), MediaPlayer.Queue.ActiveSong);
        Audio.StopMusic();
    }

    [Fact]
    public void PlayOneShotPlaysOneOfTheNames()
    {
        var names = Enumerable.Range(0, 30).Select(_ =>
        {
            int before = Audio.playing.Count;
            Audio.PlayOneShot("test_a", "test_b");
            Assert.Equal(before + 1, Audio.playing.Count);
            Assert.Equal(SoundState.Playing, Audio.playing.Last().instance.State);
            return Audio.playing.Last().name;
        }).Distinct().OrderBy(n => n);

        Assert.Equal(new[] { "test_a", "test_b" }, names);
    }

    [Fact]
    public void MutedSoundsSkipOneShotsAndSilenceKeptLoopsUntilUnmuted()
    {
        Audio.Mute(Audio.MuteType.Sound);
        int before = Audio.playing.Count;
        Audio.PlayOneShot("test_a");
        Assert.Equal(before, Audio.playing.Count);
        SoundEffectInstance loop = Audio.PlaySound("test_loop", true);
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
        Audio.PlayVO("test_vo_a", 1);
        Audio.Update(900);
        Assert.DoesNotContain(Audio.playing, p => p.name == "test_vo_a");
        Audio.Update(100);
        var first = Audio.playing.Single(p => p.name == "test_vo_a").instance;
        Assert.Equal(SoundState.Playing, first.State);

        Audio.PlayVO("test_vo_b", 0, false);
        Assert.DoesNotContain(Audio.playing, p => p.name == "test_vo_b");
        Audio.PlayVO("test_vo_b");
        Assert.Equal(SoundState.Stopped, first.State);
        Assert.Contains(Audio.playing, p => p.name == "test_vo_b" && p.instance.State == SoundState.Playing);
    }
}
