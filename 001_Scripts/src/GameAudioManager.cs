/// <summary>
/// Keeps three audio event handles as static state, with -1 meaning none. Start creates them, and
/// each Play method pauses the other events, plays its own and stops background music. Start has to
/// run first, because until then every handle is -1. Menu and credits share one event and differ
/// only in its Credits parameter.
/// </summary>
public class GameAudioManager
{
	private static int MenuMusicAudioEventId = -1;
	private static int MovingShadowsAudioEventId = -1;
	private static int ScatterAmbientAudioEventId = -1;

	public static void Start()
	{
		// Releasing an earlier handle lets Start run again without keeping the old event alive.
		if (MenuMusicAudioEventId != -1)
		{
			Audio.ReleaseAudioEvent(MenuMusicAudioEventId);
			MenuMusicAudioEventId = -1;
		}

		MenuMusicAudioEventId = Audio.CreateAudioEvent("/MenuMusic", false);

		if (ScatterAmbientAudioEventId != -1)
		{
			Audio.ReleaseAudioEvent(ScatterAmbientAudioEventId);
			ScatterAmbientAudioEventId = -1;
		}

		ScatterAmbientAudioEventId = Audio.CreateAudioEvent("/ScatterAmbient", false);

		if (MovingShadowsAudioEventId != -1)
		{
			Audio.ReleaseAudioEvent(MovingShadowsAudioEventId);
			MovingShadowsAudioEventId = -1;
		}

		MovingShadowsAudioEventId = Audio.CreateAudioEvent("/MovingShadows", false);
	}

	public static void PlayMainMenuMusic()
	{
		Audio.PauseAudioEvent(ScatterAmbientAudioEventId);
		Audio.PauseAudioEvent(MovingShadowsAudioEventId);

		Audio.PlayAudioEvent(MenuMusicAudioEventId);
		Audio.SetEventParam(MenuMusicAudioEventId, "Credits", 0.0f);
		Audio.StopBGM();
	}

	public static void PlayCreditsMusic()
	{
		Audio.PauseAudioEvent(ScatterAmbientAudioEventId);
		Audio.PauseAudioEvent(MovingShadowsAudioEventId);

		Audio.PlayAudioEvent(MenuMusicAudioEventId);
		Audio.SetEventParam(MenuMusicAudioEventId, "Credits", 1.0f);
		Audio.StopBGM();
	}

	public static void PlayPlayerMusic(float percentageHealth, bool isShade, float killStreak = 0.0f, float progression = 0.0f)
	{
		Audio.PauseAudioEvent(ScatterAmbientAudioEventId);
		Audio.PauseAudioEvent(MenuMusicAudioEventId);

		Audio.PlayAudioEvent(MovingShadowsAudioEventId);
		Audio.StopBGM();
		// This call passes its own defaults of 0. UpdatePlayerMusic's defaults of 50 and 60 apply
		// only when it is called directly without those arguments.
		UpdatePlayerMusic(percentageHealth, isShade, killStreak, progression);
	}

	public static void UpdatePlayerMusic(float percentageHealth, bool isShade, float killStreak = 50.0f, float progression = 60.0f)
	{
		Audio.SetEventParam(MovingShadowsAudioEventId, "Health", percentageHealth); 
		Audio.SetEventParam(MovingShadowsAudioEventId, "KillStreak", killStreak);
		// Form is 0 in shade form and 1 otherwise.
		Audio.SetEventParam(MovingShadowsAudioEventId, "Form", isShade ? 0.0f : 1.0f);
		Audio.SetEventParam(MovingShadowsAudioEventId, "Progression", progression);
	}

	public static void PauseAll()
	{
		Audio.PauseAudioEvent(ScatterAmbientAudioEventId);
		Audio.PauseAudioEvent(MenuMusicAudioEventId);
		Audio.PauseAudioEvent(MovingShadowsAudioEventId);
	}
}
