using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace WELLEVIO
{
    /// <summary>
    /// Music, sound effects and voice-over, played from the songs and sounds the AssetManager
    /// loaded. Muting music stops the song (unmuting starts the last requested one again); muted
    /// sounds and voice-over keep running silently, and muted one-shots are not started.
    /// </summary>
    public static class Audio
    {
        [Flags]
        public enum MuteType
        {
            Music = 1,
            Sound = 2,
            VO = 4,
            All = Music | Sound | VO
        }

        internal class Playing
        {
            public SoundEffectInstance instance;
            public MuteType type;
            /// <summary>
            /// Handed to a caller, who may still stop, pause or resume it, so it is never disposed here.
            /// </summary>
            public bool kept;
        }

        private class PendingVO
        {
            public string[] names;
            public float ms;
            public bool interrupt;
        }

        private static MuteType muted;
        private static string musicName;
        private static bool musicLoop;
        private static SoundEffectInstance vo;

        /// <summary>
        /// Every sound started here until Update sees it stopped.
        /// </summary>
        internal static readonly List<Playing> playing = new List<Playing>();
        private static readonly List<PendingVO> pending = new List<PendingVO>();

        public static bool IsMute(MuteType type)
        {
            return (muted & type) == type;
        }

        public static void Mute(MuteType type)
        {
            muted |= type;
            if ((type & MuteType.Music) != 0)
            {
                MediaPlayer.Stop();
            }
            ApplyVolumes();
        }

        public static void UnMute(MuteType type)
        {
            bool musicWasMuted = IsMute(MuteType.Music);
            muted &= ~type;
            if (musicWasMuted && !IsMute(MuteType.Music) && musicName != null)
            {
                StartMusic();
            }
            ApplyVolumes();
        }

        /// <summary>
        /// The same song already playing carries on rather than restarting.
        /// </summary>
        public static void PlayMusic(string name, bool loop = true)
        {
            if (name == musicName && MediaPlayer.State == MediaState.Playing)
            {
                return;
            }
            musicName = name;
            musicLoop = loop;
            if (!IsMute(MuteType.Music))
            {
                StartMusic();
            }
        }

        public static void StopMusic()
        {
            musicName = null;
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Starts a sound the caller keeps (engine loops and the like); when sounds are muted it
        /// runs silently, so the caller can still pause, resume and stop it.
        /// </summary>
        public static SoundEffectInstance PlaySound(string name, bool loop)
        {
            return Play(name, MuteType.Sound, loop, true);
        }

        /// <summary>
        /// Plays one of the names, picked at random.
        /// </summary>
        public static void PlayOneShot(params string[] names)
        {
            if (!IsMute(MuteType.Sound))
            {
                Play(Utils.SelectRandom(names), MuteType.Sound, false, false);
            }
        }

        public static void PlayVO(string name, float delay = 0, bool interrupt = true)
        {
            PlayVO(new[] { name }, delay, interrupt);
        }

        /// <summary>
        /// Plays one of the names after delay seconds. One line plays at a time: it cuts off the
        /// line still playing, or with interrupt false is dropped while one plays.
        /// </summary>
        public static void PlayVO(string[] names, float delay = 0, bool interrupt = true)
        {
            if (delay > 0)
            {
                pending.Add(new PendingVO { names = names, ms = delay * 1000, interrupt = interrupt });
                return;
            }
            if (vo != null && vo.State != SoundState.Stopped)
            {
                if (!interrupt)
                {
                    return;
                }
                vo.Stop();
            }
            vo = IsMute(MuteType.VO) ? null : Play(Utils.SelectRandom(names), MuteType.VO, false, false);
        }

        /// <summary>
        /// Starts the voice-over lines that are due and lets go of the sounds that have stopped.
        /// </summary>
        public static void Update(int ms)
        {
            for (int i = 0; i < pending.Count; i++)
            {
                PendingVO line = pending[i];
                line.ms -= ms;
                if (line.ms <= 0)
                {
                    pending.RemoveAt(i--);
                    PlayVO(line.names, 0, line.interrupt);
                }
            }

            for (int i = playing.Count - 1; i >= 0; i--)
            {
                if (playing[i].instance.State == SoundState.Stopped)
                {
                    if (!playing[i].kept)
                    {
                        playing[i].instance.Dispose();
                        if (playing[i].instance == vo)
                        {
                            vo = null;
                        }
                    }
                    playing.RemoveAt(i);
                }
            }
        }

        private static void StartMusic()
        {
            MediaPlayer.IsRepeating = musicLoop;
            MediaPlayer.Play(Game.Instance.Assets.GetMusic(musicName));
        }

        private static SoundEffectInstance Play(string name, MuteType type, bool loop, bool kept)
        {
            SoundEffectInstance instance = Game.Instance.Assets.GetSound(name).CreateInstance();
            instance.IsLooped = loop;
            instance.Volume = IsMute(type) ? 0 : 1;
            instance.Play();
            playing.Add(new Playing { instance = instance, type = type, kept = kept });
            return instance;
        }

        private static void ApplyVolumes()
        {
            for (int i = 0; i < playing.Count; i++)
            {
                playing[i].instance.Volume = IsMute(playing[i].type) ? 0 : 1;
            }
        }
    }
}
