/*
 * Forwards every audio request to engine internal calls and keeps only a master volume on the
 * managed side. The volume is stored as a whole number from 0 to 10 and scaled to 0..1 when it is
 * sent to the engine. Audio events are handled through integer ids: CreateAudioEvent returns the
 * id that the play, pause, parameter and release methods then take.
 */
using System.Runtime.CompilerServices;

public class Audio
{
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioPlay1Shot(string mn);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioPlay3DSfx(uint e, string sfxGroup, float scaleVol, string specialAudioGroup, bool stopCurrent);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern int Internal_AudioCreateEvent(string eventName, bool toPlay);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern int Internal_AudioReleaseEvent(int audioEventId);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioPlayEvent(int audioEventId);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioPauseEvent(int audioEventId);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioSetEventParam(int audioEventId, string paramName, float val);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioSetEventParamLerp(int audioEventId, string paramName, float startVal, float endVal, float time);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioStopAllChannel();
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioSetVolume(float vol);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioPlayBGM(string musicName);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern void Internal_AudioStopBGM();

    /// <summary>
    /// Master volume on a 0..10 integer scale; the CurrentVolume setter keeps it within that range.
    /// </summary>
    static int _currVol = 10;

    public static float CurrentVolume
    {
        get
        {
            return _currVol;
        }
        set
        {
            // The cast truncates toward zero before clamping, so 7.9 becomes 7, -3 becomes 0, and
            // 12.5 becomes 12 and then 10.
            _currVol = (int)value;
            if (_currVol < 0)
            {
                _currVol = 0;
            }
            else if (_currVol > 10)
            {
                _currVol = 10;
            }
            // The clamped value goes to the engine on every set, so assigning 7 sends 0.7.
            SetVolume(_currVol);
        }
    }

    public static float PausedVolume
    {
        // CurrentVolume reads back 0..10, but this returns the stored volume scaled to 0..1, so 7
        // gives 0.7.
        get { return _currVol / 10.0f; }
    }

    public static void Play1Shot(string sfxName)
    {
        Internal_AudioPlay1Shot(sfxName);
    }

    public static void PlayBGM(string musicName)
    {
        Internal_AudioPlayBGM(musicName);
    }

    public static void StopBGM()
    {
        Internal_AudioStopBGM();
    }

    /// <summary>
    /// The returned id is the handle that every other event method expects.
    /// </summary>
    public static int CreateAudioEvent(string eventName, bool toPlay = false)
    {
        return Internal_AudioCreateEvent(eventName, toPlay);
    }

    public static void ReleaseAudioEvent(int audioEventId)
    {
        Internal_AudioReleaseEvent(audioEventId);
    }

    public static void PlayAudioEvent(int audioEventId)
    {
        Internal_AudioPlayEvent(audioEventId);
    }

    public static void PauseAudioEvent(int audioEventId)
    {
        Internal_AudioPauseEvent(audioEventId);
    }

    public static void SetEventParam(int audioEventId, string paramName, float val)
    {
        Internal_AudioSetEventParam(audioEventId, paramName, val);
    }

    public static void SetEventParamLerp(int audioEventId, string paramName, float startVal, float endVal, float time)
    {
        Internal_AudioSetEventParamLerp(audioEventId, paramName, startVal, endVal, time);
    }

    public static void StopAll()
    {
        Internal_AudioStopAllChannel();
    }

    public static void PlaySfx(uint e, string sfxGroup, float scaleVol = 1.0f, string specialAudioGroup = "", bool stopCurrent = false)
    {
        Internal_AudioPlay3DSfx(e, sfxGroup, scaleVol, specialAudioGroup, stopCurrent);
    }

    public static void SetVolume(float vol)
    {
        // Expects the 0..10 scale and divides by 10, so 5 sends 0.5. Calling it directly does not
        // update _currVol, so CurrentVolume and PausedVolume keep their old values.
        Internal_AudioSetVolume(vol/10.0f);
    }
}
