/*
 * Runs the main menu as a small state machine. Update dispatches on m_NextState to a per-screen
 * method, which eases the shared root transform and the camera from where they were toward that
 * screen's anchor. When the move is done, the method calls SwitchState a second time so that
 * m_State catches up with m_NextState. AssignActions passes this class's methods to the menu child
 * components as callbacks, so button presses call the XMe entry methods, which switch state and
 * reset the shared m_Timer. Each screen reveals its article objects from collectible flags, and
 * level buttons start a transition whose callback loads a map. SpiderTransitionEnd animates a
 * widget's cut uniform and rotation, then invokes a stored callback.
 */
using System;
/// <summary>
/// For assigning functions to menus animations with position tuning
/// </summary>
public class MainMenuYL : Template
{
	/// <summary>
	/// m_NextState is the screen being shown or moved to, and m_State is the screen whose arrival
	/// has finished. SwitchState always sets m_PrevState to the same value as m_NextState.
	/// </summary>
	private enum state { idle = 0, pause, title, mainmenu, controlsmenu, optionsmenu, levelselect, credits };
	/// <summary>
	/// Starting with next = pause and current = idle makes Pause run first, wait, and then hand
	/// over to the title.
	/// </summary>
	private state m_NextState = state.pause;
	private state m_State = state.idle;
	private state m_PrevState = state.idle;

	private Menu_TitleAnimationYL m_MainTitle;
	private Menu_MMAnimationYL m_MMenu;
	private Menu_ControlsAnimationYL m_Controls;
	private Menu_OptionsAnimationYL m_Options;
	private Menu_LevelSelectAnimationYL m_LevelSelect;
	private Menu_CreditsAnimationYL m_Credits;

	/// <summary>
	/// Camera waypoints, one per screen: p0 title, p1 main menu, p2 level select, p3 controls, p4
	/// options, p5 credits.
	/// </summary>
	private GameObject m_p0, m_p1, m_p2, m_p3, m_p4, m_p5;
	/// <summary>
	/// Article objects revealed by UnlockArticle: a1 uses collectible 0, a3 uses 1, a8 uses 2, a2
	/// uses 3, a5 uses 4, a7 uses 5 and a6 uses 6.
	/// </summary>
	private GameObject m_a1, m_a2, m_a3, m_a5, m_a6, m_a7, m_a8;
	private GameObject m_Esc, m_VolumeString;
	private GameObject m_Mouse;
	private bool[] m_Collects;
	/// <summary>
	/// This array is static, so reveal progress survives when a new instance of this component
	/// starts. InitCollects allocates it only when it is still null.
	/// </summary>
	private static float[] m_aTimer;
	/// <summary>
	/// The camera sits 15 units along z from each waypoint.
	/// </summary>
	private Vector3 zAppend = new Vector3(0f, 0f, 15f);
	/// <summary>
	/// A single timer shared by whichever screen is animating. It is reset to 0 by
	/// EasyVariableReset in every XMe method.
	/// </summary>
	private float m_Timer = 0f;
	private float m_Multiplier = 1f;

	/// <summary>
	/// Each screen's offset from the root transform. Moving the root to the negated offset puts
	/// that screen at the origin.
	/// </summary>
	private Vector3 m_MTitlePosition = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 m_MMenuPosition  = new Vector3(0.0f, -3.0f, 0.0f);
	private Vector3 m_ControlsPosition  = new Vector3(-3.0f, -3.0f, 0.0f);
	private Vector3 m_OptionsPosition  = new Vector3(3.0f, -3.0f, 0.0f);
	private Vector3 m_LevelSelectPosition  = new Vector3(0.0f, -6.0f, 0.0f);
	private Vector3 m_CreditsPosition  = new Vector3(3.0f, -6.0f, 0.0f);
	private Vector3 m_CreditsPosition2 = new Vector3(3.0f, -12.0f, 0.0f);

	private Vector3 m_currentPosition = Vector3.ZERO;
	private Vector3 m_camCurrentPosition = Vector3.ZERO;
	private string m_LevelGym = "Instances/Scene/Bar_Level_2.pfb";
	private bool next = false;
	private bool loading = false;
	private bool control = true;
	/// <summary>
	/// FindScales sets these statics, and SpiderTransitionEnd.ScaleUI reads them. They stay 0 until
	/// FindScales runs.
	/// </summary>
	public static float scale = 0f;		// to potentially export to other script
	public static float scaleUser = 0f;
	public static float actualScale = 0f;
	/// <summary>
	/// Set by the 0 key. It makes every screen reveal its articles regardless of collectibles, and
	/// nothing here clears it.
	/// </summary>
	private bool m_Unlock = false;
	public MainMenuYL (uint e) : base(e) { }

	public override void Start ()
	{
		// Set up camera
		Time.SetTimeScale(1f);
		GameAudioManager.Start();
		Camera.viewportSize = 5.5f;
		Light.SetDirectionalColor(new Vector4(1.1764706f, 1.1764706f, 1.1764706f, 1.0f));
		Light.SetAmbientColor(new Vector4(0.05882353f, 0.05882353f, 0.05882353f, 1.0f));
		Light.SetFogColor(new Vector4(0.03137255f, 0.0627451f, 0.10980392f, 1.0f));
		Camera.SetPerspective(false);
		Camera.SetPanelWrite(0);
		PanelComponent.SetPanelTarget(0, new Vector4(0f, 1f, 0f, 1f));
		// Update overwrites this with (-90, 0) every frame, so this tilt only holds until the
		// first Update.
		Camera.rotation = new Vector2(-90, 30f);

		m_currentPosition = transform.position;
		// Each lookup chains GetComponent onto the found object, so each menu component must exist
		// in the scene when Start runs.
		m_MainTitle 	= GOList.GetGameObjectWithComponent<Menu_TitleAnimationYL>().GetComponent<Menu_TitleAnimationYL>();
		m_MMenu 		= GOList.GetGameObjectWithComponent<Menu_MMAnimationYL>().GetComponent<Menu_MMAnimationYL>();
		m_Controls 		= GOList.GetGameObjectWithComponent<Menu_ControlsAnimationYL>().GetComponent<Menu_ControlsAnimationYL>();
		m_Options 		= GOList.GetGameObjectWithComponent<Menu_OptionsAnimationYL>().GetComponent<Menu_OptionsAnimationYL>();
		m_LevelSelect 	= GOList.GetGameObjectWithComponent<Menu_LevelSelectAnimationYL>().GetComponent<Menu_LevelSelectAnimationYL>();
		m_Credits 		= GOList.GetGameObjectWithComponent<Menu_CreditsAnimationYL>().GetComponent<Menu_CreditsAnimationYL>();
		m_VolumeString 	= GOList.FindGameObjectName("Options_VolumeString");
		m_p0 = GOList.FindGameObjectName("MM_P0");
		m_p1 = GOList.FindGameObjectName("MM_P1");
		m_p2 = GOList.FindGameObjectName("MM_P2");
		m_p3 = GOList.FindGameObjectName("MM_P3");
		m_p4 = GOList.FindGameObjectName("MM_P4");
		m_p5 = GOList.FindGameObjectName("MM_P5");		
		m_a1 = GOList.FindGameObjectName("Article01");
		m_a2 = GOList.FindGameObjectName("Article02");
		m_a3 = GOList.FindGameObjectName("Article03");
		m_a5 = GOList.FindGameObjectName("Article05");
		m_a6 = GOList.FindGameObjectName("Article06");
		m_a7 = GOList.FindGameObjectName("Article07");
		m_a8 = GOList.FindGameObjectName("Article08");
		m_Esc = GOList.FindGameObjectName("EscToolTip");
		m_Mouse = GOList.FindGameObjectName("mouse");

		// FindScales has to run before AssignActions, because AssignActions calls ScaleUI, which
		// multiplies widgets by scale; with scale still 0 they would shrink to nothing.
		FindScales();
		AssignActions();
		Audio.CurrentVolume = 5f;
		UI.Widget_UpdateText(m_VolumeString.goId, 0, Audio.CurrentVolume.ToString());
		// The camera starts at the title waypoint. Because the stored camera start has no z
		// offset, the first transition starts from the waypoint's x and y.
		Camera.position = m_p0.transform.position + zAppend;
		m_camCurrentPosition = m_p0.transform.position;
		loading = false;
		// Runs after the article lookups above, because it writes uniforms on m_a1 through m_a8.
		InitCollects();
	}

	public override void Update()
	{
		switch(m_NextState)
		{
			case state.pause:
				Pause(); 
				break;
			case state.title:
				Title(); 
				break;
			case state.mainmenu:
				MainMenu(); 
				break;
			case state.controlsmenu:
				ControlsMenu(); 
				break;
			case state.optionsmenu:
				OptionsMenu(); 
				break;
			case state.levelselect:
				LevelSelect();
				break;
			case state.credits:
				Credits();
				break;
		}
		EscToolTip();

		// escape key press function
		if(Input.GetKeyDownTriggered(Input.KeyCode.Escape) && control)
		{
			EscMe();
		}

		// mouse delegation
		if(m_Mouse != null)
		{
			m_Mouse.transform.position = new Vector3(Input.GetMousePosNDC());
		}
		Camera.rotation = new Vector2(-90f, 0f);
		// Debug-style unlock that makes every article reveal from here on.
		if(Input.GetKeyDownTriggered(Input.KeyCode.Num0))
		{
			m_Unlock = true;
		}
	}
	
	/// <summary>
	/// Sets the Esc tooltip widget's max to (0, 0.25) on the title, (0, 0.5) during the opening
	/// pause, and (0, 0) on every other screen.
	/// </summary>
	private void EscToolTip()
	{
		if(m_NextState == state.title)
		{
			UI.Widget_SetMax(m_Esc.goId, 0, new Vector2(0,0.25f));
		}
		else if(m_NextState == state.pause)
		{
			UI.Widget_SetMax(m_Esc.goId, 0, new Vector2(0,0.5f));
		}
		else
		{
			UI.Widget_SetMax(m_Esc.goId, 0, new Vector2(0,0));
		}
	}

	/// <summary>
	/// Every XMe entry method follows the same pattern: switch state, capture the root and camera
	/// start positions for the lerps, then zero the timer.
	/// </summary>
	private void CreditsMe()
	{
		SwitchState(state.credits);
		m_currentPosition = transform.position;
		// The lerps read only x and y of this stored camera start, so the added z offset has no
		// effect on them.
		m_camCurrentPosition = Camera.position + zAppend;
		EasyVariableReset();
	}

	private void Credits()
	{
		if(m_PrevState == state.levelselect)
		{
		}else {
			// Below 0.99, the timer advances at CosAccel(timer) per second: 0.4/s at 0 and 1.0/s
			// at 0.5, which gives an ease in and out. After that it creeps at 0.003 per second.
			m_Timer += m_Timer < 0.99f ? Time.deltaTime * CosAccel(m_Timer) : 0.003f * Time.deltaTime;
			// Credits ends at a timer of 1, not 2. Going from 0.99 to 1 at 0.003/s takes about 3.3
			// s.
			if(m_Timer < 1f)
			{
				float newX = MathHelper.Lerp(m_currentPosition.x, -m_CreditsPosition.x, m_Timer);
				float newY = MathHelper.Lerp(m_currentPosition.y, -m_CreditsPosition.y, m_Timer);
				float camX = MathHelper.Lerp(m_camCurrentPosition.x, m_p5.transform.position.x, m_Timer);
				float camY = MathHelper.Lerp(m_camCurrentPosition.y, m_p5.transform.position.y, m_Timer);
				Camera.position = new Vector3(camX, camY, m_p5.transform.position.z) + zAppend;
				Vector3 desireposition = new Vector3(newX, newY, m_CreditsPosition.z);
				MoveAll(desireposition);
				m_Credits.ActionCredit(true);
			}
			else if(m_Timer >= 1f)
			{
				// This branch does not check m_State, so after arrival it runs every frame,
				// pinning the camera and calling SwitchState(credits) again each time.
				Camera.position = m_p5.transform.position + zAppend;
				SwitchState(state.credits);
			}
		}
	}

	private void LevelSelectMe()
	{
		SwitchState(state.levelselect);
		m_currentPosition = transform.position;
		m_camCurrentPosition = Camera.position + zAppend;
		EasyVariableReset();
	}

	private void LevelSelect()
	{
		if(m_State != state.levelselect)
		{
			m_Timer += m_Timer < 0.99f ? Time.deltaTime * CosAccel(m_Timer) : 0.003f * Time.deltaTime;
			// The move ends when the timer reaches 2, so the lerp factor is allowed past 1 before
			// arrival is recorded.
			if(m_Timer < 2f)
			{
				float newX = MathHelper.Lerp(m_currentPosition.x, -m_LevelSelectPosition.x, m_Timer);
				float newY = MathHelper.Lerp(m_currentPosition.y, -m_LevelSelectPosition.y, m_Timer);
				float camX = MathHelper.Lerp(m_camCurrentPosition.x, m_p2.transform.position.x, m_Timer);
				float camY = MathHelper.Lerp(m_camCurrentPosition.y, m_p2.transform.position.y, m_Timer);
				Camera.position = new Vector3(camX, camY, m_p2.transform.position.z) + zAppend;
				Vector3 desireposition  = new Vector3(newX, newY, m_LevelSelectPosition.z);
				MoveAll(desireposition);
			}
			else if(m_Timer >= 2f)
			{
				Camera.position = m_p2.transform.position;
				SwitchState(state.levelselect);
			}
		}else{}
		// Reveals run every frame while this screen is current, both during the move and after
		// arrival.
		UnlockArticle(1, m_a3);
		UnlockArticle(4, m_a5);
	}

	private void OptionsMe()
	{
		SwitchState(state.optionsmenu);
		m_currentPosition = transform.position;
		m_camCurrentPosition = Camera.position + zAppend;
		EasyVariableReset();
	}

	private void OptionsMenu()
	{
		if(m_State != state.optionsmenu)
		{		
			m_Timer += m_Timer < 0.99f ? Time.deltaTime * CosAccel(m_Timer) : 0.003f * Time.deltaTime;
			if(m_Timer < 2f)
			{
				float newX = MathHelper.Lerp(m_currentPosition.x, -m_OptionsPosition.x, m_Timer);
				float newY = MathHelper.Lerp(m_currentPosition.y, -m_OptionsPosition.y, m_Timer);
				float camX = MathHelper.Lerp(m_camCurrentPosition.x, m_p4.transform.position.x, m_Timer);
				float camY = MathHelper.Lerp(m_camCurrentPosition.y, m_p4.transform.position.y, m_Timer);
				Camera.position = new Vector3(camX, camY, m_p4.transform.position.z) + zAppend;
				Vector3 desireposition = new Vector3(newX, newY, m_OptionsPosition.z);
				MoveAll(desireposition);
			}
			else if(m_Timer >= 2f)
			{
				Camera.position = m_p4.transform.position + zAppend;
				SwitchState(state.optionsmenu);
			}
		}else{}
		// On the options screen, collectible 5 reveals a7.
		UnlockArticle(5, m_a7);
	}

	private void ControlsMe()
	{
		SwitchState(state.controlsmenu);
		m_currentPosition = transform.position;
		m_camCurrentPosition = Camera.position + zAppend;
		EasyVariableReset();
	}

	private void ControlsMenu()
	{
		if(m_State != state.controlsmenu)
		{
			m_Timer += m_Timer < 0.99f ? Time.deltaTime * CosAccel(m_Timer) : 0.003f * Time.deltaTime;
			if(m_Timer < 2f)
			{
				float newX = MathHelper.Lerp(m_currentPosition.x, -m_ControlsPosition.x, m_Timer);
				float newY = MathHelper.Lerp(m_currentPosition.y, -m_ControlsPosition.y, m_Timer);
				float camX = MathHelper.Lerp(m_camCurrentPosition.x, m_p3.transform.position.x, m_Timer);
				float camY = MathHelper.Lerp(m_camCurrentPosition.y, m_p3.transform.position.y, m_Timer);
				Camera.position = new Vector3(camX, camY, m_p3.transform.position.z) + zAppend;
				Vector3 desireposition = new Vector3(newX, newY, m_ControlsPosition.z);
				MoveAll(desireposition);
			}
			else if(m_Timer >= 2f)
			{		
				Camera.position = m_p3.transform.position + zAppend;
				SwitchState(state.controlsmenu);
			}
		}else{}
		// On the controls screen, collectibles 2 and 3 reveal a8 and a2.
		UnlockArticle(2, m_a8);
		UnlockArticle(3, m_a2);
	}

	private void MainMenuMe()
	{
		SwitchState(state.mainmenu);
		m_currentPosition = transform.position;
		m_camCurrentPosition = Camera.position + zAppend;
		// Credits is switched off as soon as the player heads to the main menu. MainMenu also
		// switches it off again once the timer passes 0.5.
		m_Credits.ActionCredit(false);
		EasyVariableReset();
	}

	private void MainMenu()
	{
		if(m_State != state.mainmenu) 
		{
			m_Timer += m_Timer < 0.99f ? Time.deltaTime * CosAccel(m_Timer) : 0.003f * Time.deltaTime;
			
			if(m_Timer >= 0.50f)
			{
				m_Credits.ActionCredit(false);
			}
			if(m_Timer < 2f)
			{
				float newX = MathHelper.Lerp(m_currentPosition.x, -m_MMenuPosition.x, m_Timer);
				float newY = MathHelper.Lerp(m_currentPosition.y, -m_MMenuPosition.y, m_Timer);
				float camX = MathHelper.Lerp(m_camCurrentPosition.x, m_p1.transform.position.x, m_Timer);
				float camY = MathHelper.Lerp(m_camCurrentPosition.y, m_p1.transform.position.y, m_Timer);
				Camera.position = new Vector3(camX, camY, m_p1.transform.position.z) + zAppend;
				Vector3 desireposition  = new Vector3(newX, newY, m_MMenuPosition.z);
				MoveAll(desireposition);
			}
			else if(m_Timer >= 2f)
			{
				SwitchState(state.mainmenu);
			}
		}else 
		{
			// After arrival, the main menu group is held at x, y = 0 and the camera stays at m_p1.
			m_MMenu.MoveTransforms(new Vector3(0, 0, m_MMenu.transform.position.z));
			Camera.position = m_p1.transform.position + zAppend;
		}
		UnlockArticle(6, m_a6);
		// Index 3 is also advanced on the controls screen, so both screens add to the same
		// m_aTimer entry.
		UnlockArticle(3, m_a2);
	}

	private void TitleMe()
	{
		SwitchState(state.title);
		m_currentPosition = transform.position;
		m_camCurrentPosition = Camera.position + zAppend;
		m_MainTitle.WakeMe();
		EasyVariableReset();
	}

	private void Title()
	{
		if(m_State != state.title)
		{
			m_Timer += m_Timer < 0.99f ? Time.deltaTime * CosAccel(m_Timer) : 0.003f * Time.deltaTime;
			if(m_Timer < 2f)
			{
				float newX = MathHelper.Lerp(m_currentPosition.x, -m_MTitlePosition.x, m_Timer);
				float newY = MathHelper.Lerp(m_currentPosition.y, -m_MTitlePosition.y, m_Timer);
				float camX = MathHelper.Lerp(m_camCurrentPosition.x, m_p0.transform.position.x, m_Timer);
				float camY = MathHelper.Lerp(m_camCurrentPosition.y, m_p0.transform.position.y, m_Timer);
				Camera.position = new Vector3(camX, camY, m_p0.transform.position.z) + zAppend;
				Vector3 desireposition  = new Vector3(newX, newY, m_MTitlePosition.z);
				MoveAll(desireposition);
			}
			else if(m_Timer >= 2f)
			{		
				SwitchState(state.title);
			}
		}else 
		{
			// With a zero title offset, this keeps the root at the origin.
			MoveAll(m_MTitlePosition);
			Camera.position = m_p0.transform.position + zAppend;
		}
		UnlockArticle(0, m_a1);
	}

	private void PauseMe()
	{
		EasyVariableReset();
		SwitchState(state.pause);
	}

	/// <summary>
	/// The opening hold lasts 0.75 s when m_Multiplier is 1. After that SwitchState(pause) marks
	/// the pause as arrived, and the next frame goes to TitleMe.
	/// </summary>
	private void Pause()
	{
		if(m_State != state.pause)
		{
			float delay = 0.75f;
			m_Timer += Time.deltaTime * m_Multiplier;
			if(m_Timer >= delay)
			{
				SwitchState(state.pause);
			}
		}else 
		{
			TitleMe();
		}
	}

	/// <summary>
	/// Callback given to the title animation. Setting m_State to title first means MainMenuMe's
	/// SwitchState records title as m_State, so MainMenu sees m_State != mainmenu and runs its
	/// move.
	/// </summary>
	public void StateDone()
	{
		m_State = m_NextState;
		MainMenuMe();
	}

	/// <summary>
	/// Each transition calls this twice. Example, main menu to options: the entry call gives
	/// m_State = mainmenu and m_NextState = optionsmenu, and the arrival call gives m_State =
	/// optionsmenu, which stops the move branch. Music is requested on every call.
	/// </summary>
	private void SwitchState(state newState)
	{
		m_PrevState = newState;
		m_State = m_NextState;
		m_NextState = newState;
		if(newState == state.credits)
			GameAudioManager.PlayCreditsMusic();
		else	
			GameAudioManager.PlayMainMenuMusic();
	}

	private void EasyVariableReset()
	{
		m_Multiplier = 1f;
		m_Timer = 0f;
	}

	/// <summary>
	/// Must run only once. ScaleUI multiplies the widgets' current scale and position, so a second
	/// call would apply the factor twice.
	/// </summary>
	private void AssignActions()
	{
		m_MainTitle.AssignMe(StateDone, m_MTitlePosition);
		m_MMenu.AssignMe(LevelSelectMe, OptionsMe, ControlsMe, CreditsMe, QuitGame, m_MMenuPosition);
		m_Controls.AssignMe(MainMenuMe, m_ControlsPosition);
		m_Options.AssignMe(MainMenuMe, UpVolume, DownVolume, m_OptionsPosition);
		m_LevelSelect.AssignMe(MainMenuMe, TransIntro, TransLv1, TransLv2, TransLv3, TransOutro, TransGym, m_LevelSelectPosition);
		m_Credits.AssignMe(MainMenuMe, m_CreditsPosition);
		m_MainTitle.ScaleUI();
		ScaleUI();
	}

	private void BlankFunction()
	{}

	/// <summary>
	/// Places the root, then each screen at root plus its offset. Example: a root of (3, 3, 0) puts
	/// controls at (3, 3, 0) + (-3, -3, 0) = (0, 0, 0).
	/// </summary>
	private void MoveAll(Vector3 position) 
	{
		transform.position = position;
		m_MainTitle.MoveTransforms(position + m_MTitlePosition);
		m_MMenu.MoveTransforms(position + m_MMenuPosition);
		m_Controls.MoveTransforms(position + m_ControlsPosition);
		m_Options.MoveTransforms(position + m_OptionsPosition);
		m_LevelSelect.MoveTransforms(position + m_LevelSelectPosition);
		m_Credits.MoveTransforms(position + m_CreditsPosition);
	}

	// Volume Controls
	private void UpVolume()
	{
		// Only the displayed text is refreshed here; no range is enforced in this method.
		Audio.CurrentVolume++;
		UI.Widget_UpdateText(m_VolumeString.goId, 0, Audio.CurrentVolume.ToString());
	}

	private void DownVolume()
	{
		Audio.CurrentVolume--;
		UI.Widget_UpdateText(m_VolumeString.goId, 0, Audio.CurrentVolume.ToString());
	}

	// Level Select Controls
	private void TransLv1()
	{
		// next is never reset here, so only the first level button pressed starts a transition
		// during this instance's lifetime.
		if(next)return;
		next = true;
		// transition
		SpiderTransition.StartTransitionTo(goId, GoLevel1);
	}
	private void GoLevel1()
	{
		// loading makes the map load only once, even if this callback is invoked again.
		if(loading)
			return;
		// Map order assumed by these loaders: 0 intro, 1 gym, 2 level 1, 3 level 2, 4 level 3, 5
		// outro.
		Map.Load(Map.GetAllMapString()[2]);
		loading = true;
	}

	private void TransLv2()
	{
		if(next)return;
		next = true;
		// transition
		SpiderTransition.StartTransitionTo(goId, GoLevel2);
	}

	private void GoLevel2()
	{
		if(loading)
			return;
		Map.Load(Map.GetAllMapString()[3]);
		loading = true;
	}

	private void TransLv3()
	{
		if(next)return;
		next = true;
		// transition
		SpiderTransition.StartTransitionTo(goId, GoLevel3);
	}

	private void GoLevel3()
	{
		if(loading)
			return;
		Map.Load(Map.GetAllMapString()[4]);
		loading = true;
	}


	private void TransIntro()
	{
		if(next)return;
		next = true;
		// transition
		SpiderTransition.StartTransitionTo(goId, GoLevelIntro);
	}

	private void GoLevelIntro()
	{
		if(loading)
			return;
		Map.Load(Map.GetAllMapString()[0]);
		loading = true;
	}

	private void TransOutro()
	{
		if(next)return;
		next = true;
		// transition
		SpiderTransition.StartTransitionTo(goId, GoLevelOutro);
	}

	private void GoLevelOutro()
	{
		if(loading)
			return;
		Map.Load(Map.GetAllMapString()[5]);
		loading = true;
	}

	private void TransGym()
	{
		if(next)return;
		next = true;
		// transition
		SpiderTransition.StartTransitionTo(goId, GoLevelGym);
	}

	private void GoLevelGym()
	{
		if(loading)
			return;
		Map.Load(Map.GetAllMapString()[1]);
		loading = true;
	}

	// Escape
	public void EscMe()
	{
		// Esc goes one level up: submenus go to the main menu, the main menu goes to the title,
		// and the title asks to quit. During the pause, nothing happens.
		switch(m_NextState)
		{
			case state.mainmenu:
				TitleMe(); 
				break;
			case state.controlsmenu:
			case state.optionsmenu:
			case state.levelselect:
			case state.credits:
				MainMenuMe(); 
				break;
			case state.title:
				QuitGame();
				break;
		}
	}

	/// <summary>
	/// Screen height is twice the center's y. Example: a height of 600 gives actualScale = 600 /
	/// 1080 ≈ 0.556 and scale = 0.9, because it is at least 480 but under 720.
	/// </summary>
	private void FindScales()
	{
		float sizeScreen = Input.GetScreenCenter().y * 2f;
		scale = 0f;
		actualScale = sizeScreen / 1080f;
		if(sizeScreen >= 720f)
		{
			scale = 1f;
		}
		else if(sizeScreen >= 480f)
		{
			scale = 0.90f;
		}
		else
		{
			scale = 0.80f;
		}
	}

	/// <summary>
	/// Equals 0.7 - 0.3·cos(2πx). At x = 0 and x = 1 it gives 0.4, and at x = 0.5 it gives 1.0.
	/// </summary>
	private float CosAccel(float x)
	{
		return 0.30f * (float)Math.Cos((x)*2d*Math.PI + Math.PI) + 0.7f;
	}

	/// <summary>
	/// Every collectible ID must fall in 0 to 6, or indexing m_Collects throws. Each Start resets
	/// the article materials to cutoff 0.16 and burn 0, but the static m_aTimer keeps its progress.
	/// </summary>
	private void InitCollects()
	{
		int numCollect = 7;
		m_Collects = new bool[numCollect];
		if(m_aTimer == null)
		{
			m_aTimer = new float[numCollect];
		}
		foreach(int ID in CollectibleManager.mAllCollectibles)
		{
			m_Collects[ID] = true;
		}
		float cut = 0.16f;
		Material.UpdateUniform(m_a1.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a1.goId, 0, "burnAmt", 0f);
		Material.UpdateUniform(m_a2.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a2.goId, 0, "burnAmt", 0f);
		Material.UpdateUniform(m_a3.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a3.goId, 0, "burnAmt", 0f);
		Material.UpdateUniform(m_a5.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a5.goId, 0, "burnAmt", 0f);
		Material.UpdateUniform(m_a6.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a6.goId, 0, "burnAmt", 0f);
		Material.UpdateUniform(m_a7.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a7.goId, 0, "burnAmt", 0f);
		Material.UpdateUniform(m_a8.goId, 0, "cutoff", cut);
		Material.UpdateUniform(m_a8.goId, 0, "burnAmt", 0f);
	}
	

	/// <summary>
	/// Progress rises by 0.2 per second, so cutoff reaches 1.31 after 5 s. The burn factor runs 4
	/// times faster. Example: after 0.625 s, progress is 0.125, cutoff = 0.16 + 0.125 · 1.15 ≈
	/// 0.304, and burn = lerp(0, 0.09, 0.5) = 0.045.
	/// </summary>
	private void UnlockArticle(int collectNum, GameObject article)
	{
		if(m_Collects[collectNum] || m_Unlock)
		{
			m_aTimer[collectNum] += Time.deltaTime * 0.2f;
			float cut = MathHelper.Lerp(0.16f, 1.31f, m_aTimer[collectNum]);
			float burn = MathHelper.Lerp(0.0f, 0.09f, m_aTimer[collectNum]*4f);
			Material.UpdateUniform(article.goId, 0, "cutoff", cut);
			Material.UpdateUniform(article.goId, 0, "burnAmt", burn);
		}
	}

	/// <summary>
	/// Scales only widget 0 of the Esc tooltip and the mouse cursor, by multiplying their current
	/// scale and position. Calling it again compounds the factor.
	/// </summary>
	public void ScaleUI()
	{
		float userScale = scale;

		if(m_Esc != null)
		{
			int widget_c = 1;
			GameObject ui = m_Esc;
			for(int i = 0; i < widget_c; ++i)
			{
				UI.Widget_SetScale(ui.goId
						, i, UI.Widget_GetScale(ui.goId, i) * userScale);
				UI.Widget_SetPosition(ui.goId
						, i, new Vector2(UI.Widget_GetPosition(ui.goId, i).x
									, UI.Widget_GetPosition(ui.goId, i).y) * userScale);
			}
		}
		// mouse
		if(m_Mouse != null)
		{
			int widget_c = 1;
			GameObject ui = m_Mouse;
			for(int i = 0; i < widget_c; ++i)
			{
				UI.Widget_SetScale(ui.goId
						, i, UI.Widget_GetScale(ui.goId, i) * userScale);
				UI.Widget_SetPosition(ui.goId
						, i, new Vector2(UI.Widget_GetPosition(ui.goId, i).x
									, UI.Widget_GetPosition(ui.goId, i).y) * userScale);
			}
		}
	}

	/// <summary>
	/// Besides showing or hiding every menu group and the tooltip, this also toggles control, which
	/// gates the Esc key in Update.
	/// </summary>
	private void ActiveAll(bool active)
	{
		m_MainTitle.transform.isActive = active;
		m_MMenu.transform.isActive = active;
		m_Controls.transform.isActive = active;
		m_Options.transform.isActive = active;
		m_LevelSelect.transform.isActive = active;
		m_Credits.transform.isActive = active;
		m_Esc.transform.isActive = active;
		control = active;
	}

	private void QuitNo()
	{
		ActiveAll(true);
	}

	private void QuitYes()
	{
		Map.Quit();
	}

	/// <summary>
	/// Spawns the confirmation prefab, hides the menu and disables Esc, then wires Yes to quit the
	/// map and No to restore the menu.
	/// </summary>
	private void QuitGame()
	{
		uint id = Instantiate("Instances/Confirmation");
		Menu_AYSAnimationYL z = GOList.GetGo(id).GetComponent<Menu_AYSAnimationYL>();
		ActiveAll(false);
		z.AssignMe(QuitYes, QuitNo);
	}
}

/// <summary>
/// Counts a one-second settle window; m_duration separately drives the cut and rotation animation.
/// </summary>
public class SpiderTransitionEnd : Template
{
	private float m_duration = 0f;
	private float timer = 0f;
	// to increase transition speed
	private float m_Spd1 = 0.01f;
	private Action m_postTransitionCall = null;
	// for scaling
	private bool scaled = false;
	private bool initialized = false;

	public SpiderTransitionEnd(uint e) : base(e) { }

	/// <summary>
	/// On the first step the widget is scaled and centered. After one second of timer, the cut and
	/// position are set once, and the m_duration block later in the same call writes cut again.
	/// </summary>
	public override void FixedUpdate()
	{
		if(timer < 1f)
		{
			timer += Time.deltaTime;
			if(!scaled)
			{
				ScaleUI();
				scaled = true;
				transform.position = new Vector3(0.5f, 0.5f, 0f);
			}
		}else
		{
			if(!initialized)
			{
				UI.Widget_UpdateUniform(goId, 0, "cut", 0.5f);				
				transform.position = new Vector3(0.5f, 0.5f, 0f);
				initialized = true;
			}
		}
		
		// m_duration grows by 0.01 per fixed step, so the sweep lasts 150 steps. Example: at 0.5,
		// cut = (0.5 - 0.75) · 1.02 = -0.255 and rotation = -62 + 0.45 · 34 = -46.7.
		if(m_duration < 1.5f)
		{
			float cutoff = MathHelper.Lerp(0.5f, -1f, m_duration);
			float rotation = MathHelper.Lerp(-62f, -28f, m_duration-0.05f);
			transform.rotation = new Vector3(0, 0, rotation);
			
			UI.Widget_UpdateUniform(goId, 0, "cut", cutoff*1.02f);
			m_duration += m_Spd1;
		}else
		{	
			UI.Widget_UpdateUniform(goId, 0, "cut", -1f);
			transform.rotation = new Vector3(0, 0, -8f);
			// Once the sweep is finished, the callback is invoked on every fixed step after that.
			if(m_postTransitionCall == null) {}
			else
				m_postTransitionCall();
		}
	}
	
	// reset back
	private void RemoveTransition()
	{
		UI.Widget_UpdateUniform(goId, 0, "cut", 2f);
		m_duration = 0f;	
		transform.rotation = new Vector3(0, 0, -62f);	
	}


	/// <summary>
	/// Spawns the transition as a child of the given object and stores the action that runs when
	/// the sweep ends.
	/// </summary>
	public static void StartTransitionTo(uint parentOfTransition, Action action)
	{
		uint transitionObject = InstantiateAsChild(parentOfTransition, "SpiderTransitionEnd");
		GetComponent<SpiderTransitionEnd>(transitionObject).m_postTransitionCall = action;
	}

	/// <summary>
	/// Reads MainMenuYL.scale, which stays 0 until a menu has run FindScales. In that case the
	/// widget is scaled to zero.
	/// </summary>
	private void ScaleUI()
	{
		float userScale = MainMenuYL.scale;
		float actualScale = MainMenuYL.actualScale;
		int widget_c = 1;
		GameObject ui = gameObject;
		for(int i = 0; i < widget_c; ++i)
		{
			UI.Widget_SetScale(ui.goId
					, i, UI.Widget_GetScale(ui.goId, i) * userScale);
			UI.Widget_SetPosition(ui.goId
					, i, new Vector2(UI.Widget_GetPosition(ui.goId, i).x
								, UI.Widget_GetPosition(ui.goId, i).y) * userScale);
		}
	}
}
