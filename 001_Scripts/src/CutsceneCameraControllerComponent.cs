/*
 * Drives a cutscene's camera, lighting, tooltip and music. Start calls GameAudioManager.PauseAll,
 * blacks out the ambient, directional and fog light, and stores the colours to fade to. Each
 * Update moves the current colours toward those targets while m_LightupScene is set, or toward
 * black otherwise, at the rate the fade setters choose. A first Escape shows the Esc tooltip, and
 * a second press while it is still visible starts the transition to the next map.
 * PlayCutsceneEndBGM starts a 24 second countdown, after which the scene lights up slowly.
 */
using System;

public class CutsceneCameraControllerComponent : Template
{

	// numbers for lighting
	private Vector4 m_LightAmbientColor;
	private Vector4 m_LightDirectionalColor;
	private Vector4 m_LightFogColor;

	private Vector4 m_CurrAmbient;
	private Vector4 m_CurrDirectional;
	private Vector4 m_CurrFog;
	private float m_LightFadeSpeed;

	private bool m_TimerEnding;
	private float m_TimerEndValue;

	GameObject m_Esc = null;
	float m_Timer = 0f;
	float m_aTimer = 0f;

	//for dynamic lighting
	bool m_LightupScene = false;

	public bool playBGMOutro = false;
	int bgmIndex = 0;

	public CutsceneCameraControllerComponent(uint e) : base (e)
	{
	}

    public override void Start()
    {
		
		GameAudioManager.PauseAll();
		m_TimerEndValue = 24f;
		m_LightupScene = false;
		m_LightFadeSpeed = 1f;
		// starting values
		Light.SetAmbientColor(new Vector4(0, 0, 0, 0));
		Light.SetDirectionalColor(new Vector4(0, 0, 0, 0));
		Light.SetFogColor(new Vector4(0, 0, 0, 0));

		m_CurrFog = m_CurrDirectional = m_CurrAmbient = Vector4.ZERO;


		//Hstarting values
		m_LightAmbientColor = new Vector4(0.7382353f, 0.61764705f, 0.43235293f, 1f);
		m_LightDirectionalColor = new Vector4(0.75f, 0.32352942f, 0f, 1f);
		m_LightFogColor = new Vector4(0f, 0f, 0f, 1f);

		Camera.SetPerspective(true);

		m_Esc = GOList.FindGameObjectName("EscToolTip");


		Debug.Log("Cutscene Camera Initialize");
    }

    public override void Update()
    {

		if (m_LightupScene)
		{
			// Each channel's rate is m_LightFadeSpeed times its own target, so all channels take
			// about 1/m_LightFadeSpeed seconds to go from black to target: 10 seconds after
			// SetLightTrueEnd.
			Light.SetAmbientColor(new Vector4(MoveTowardsValue(ref m_CurrAmbient.x, m_LightAmbientColor.x, m_LightFadeSpeed * m_LightAmbientColor.x, true),
												MoveTowardsValue(ref m_CurrAmbient.y, m_LightAmbientColor.y, m_LightFadeSpeed * m_LightAmbientColor.y, true),
												MoveTowardsValue(ref m_CurrAmbient.z, m_LightAmbientColor.z, m_LightFadeSpeed * m_LightAmbientColor.z, true),
												MoveTowardsValue(ref m_CurrDirectional.w, m_LightAmbientColor.w, m_LightFadeSpeed * m_LightAmbientColor.w, true)));
			Light.SetDirectionalColor(new Vector4(MoveTowardsValue(ref m_CurrDirectional.x, m_LightDirectionalColor.x, m_LightFadeSpeed * m_LightDirectionalColor.x,true),
													MoveTowardsValue(ref m_CurrDirectional.y, m_LightDirectionalColor.y, m_LightFadeSpeed * m_LightDirectionalColor.y, true),
													MoveTowardsValue(ref m_CurrDirectional.z, m_LightDirectionalColor.z, m_LightFadeSpeed * m_LightDirectionalColor.z, true),
													MoveTowardsValue(ref m_CurrDirectional.w, m_LightDirectionalColor.w, m_LightFadeSpeed * m_LightDirectionalColor.w, true)));
		}
		else
		{
			// Fading down uses the same per-channel rates, so a channel starting at its target
			// reaches 0 in about 1/m_LightFadeSpeed seconds, e.g. 4 seconds after
			// SetLightFalseSlow.
			Light.SetAmbientColor(new Vector4(MoveTowardsValue(ref m_CurrAmbient.x, 0, m_LightFadeSpeed * m_LightAmbientColor.x, false),
												MoveTowardsValue(ref m_CurrAmbient.y, 0, m_LightFadeSpeed * m_LightAmbientColor.y, false),
												MoveTowardsValue(ref m_CurrAmbient.z, 0, m_LightFadeSpeed * m_LightAmbientColor.z, false),
												MoveTowardsValue(ref m_CurrDirectional.w, 0, m_LightFadeSpeed * m_LightAmbientColor.w, false)));
			Light.SetDirectionalColor(new Vector4(MoveTowardsValue(ref m_CurrDirectional.x, 0, m_LightFadeSpeed * m_LightDirectionalColor.x, false),
													MoveTowardsValue(ref m_CurrDirectional.y, 0, m_LightFadeSpeed * m_LightDirectionalColor.y, false),
													MoveTowardsValue(ref m_CurrDirectional.z, 0, m_LightFadeSpeed * m_LightDirectionalColor.z, false),
													MoveTowardsValue(ref m_CurrDirectional.w, 0, m_LightFadeSpeed * m_LightDirectionalColor.w, false)));

		}

		// After Escape the tooltip alpha stays at 1 for one second, then falls at half speed from
		// 1 to 0 over two more seconds.
		if (m_Timer > 0)
		{
			m_Timer -= Time.deltaTime;
		}
		else
		{
			if (m_aTimer > 0)
			{
				m_aTimer -= Time.deltaTime *0.5f;
			}
		}

		UI.SetAlpha(m_Esc.goId, 0, m_aTimer);

		PostProcess.SetLensGlare(.91f);
		// Lens glare and camera rotation are set again every frame, so this camera keeps the fixed
		// (-90, 0) rotation.
		Camera.rotation = new Vector2(-90.0f, 0f);



		if (Input.GetKeyDownTriggered(Input.KeyCode.Escape))
		{
			// A second Escape counts only while the tooltip alpha is still above 0; otherwise the
			// press restarts the tooltip timers.
			if (m_aTimer > 0)
			{
				SpiderTransition.StartTransitionTo(goId, NextMap);
			}
			else
			{
				m_Timer = 1.0f;
				m_aTimer = 1.0f;
			}
		}   
		
		if (m_TimerEnding)
        {
			m_TimerEndValue -= Time.deltaTime;
			if (m_TimerEndValue < 0)
            {
				SetLightTrueEnd();
				m_TimerEnding = false;

			}


		}
	}

	void NextMap()
    {
		// Handed as the callback to SpiderTransition by both the Escape path and TransitionNext.
		Map.LoadNextMap();
		Audio.StopBGM();
	}

	void TransitionNext()
	{
		SpiderTransition.StartTransitionTo(goId, NextMap);
	}

	//************* FADE ***************
	public void SetLightTrueEnd()
	{
		m_LightupScene = true;
		m_LightFadeSpeed = 0.1f;
	}

	public void SetLightTrueSlow()
	{
		m_LightupScene = true;
		m_LightFadeSpeed = 0.3f;
	}

	public void SetLightFalseSlow()
	{
		m_LightupScene = false;
		m_LightFadeSpeed = 0.25f;
	}

	public void SetLightTrueFast()
	{
		m_LightupScene = true;
		m_LightFadeSpeed = 0.6f;
	}

	public void SetLightFalseFast()
	{
		m_LightupScene = false;
		m_LightFadeSpeed = 0.5f;
	}

	//utility method
	float MoveTowardsValue(ref float value, float targetValue, float speed, bool goingUp)
	{
		// Values within 0.01 of the target count as arrived and are returned unchanged. Otherwise
		// the value moves by deltaTime*speed in the given direction and is clamped so it cannot
		// pass the target. A value on the wrong side for goingUp does not move.
		if (Math.Abs(targetValue - value) < 0.01f)
			return value;

		//going up!
		else if (goingUp)
		{
			if (targetValue > value )
				value = value + Time.deltaTime * speed;
			if (value > targetValue)
				value = targetValue;
			return value;
		}
		else // going down
		{
			if (targetValue < value)
				value = value - Time.deltaTime * speed;
			if (value < targetValue)
				value = targetValue;

			return value;
		}
	}

	// audio funcs
	public void PlayCutsceneIntroBGM()
	{
		Audio.PlayBGM("Sounds/BGM/Cutscenes/IntroCutscene.wav");
	}
	public void PlayCutsceneEndBGM()
	{
		Audio.PlayBGM("Sounds/BGM/Cutscenes/Cutscene_End.wav");
		m_TimerEnding = true;

	}
}
