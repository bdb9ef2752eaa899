/*
 * Runs the title screen as a small state machine driven from Update. Sleep zeroes the logo cutoffs
 * and alphas, and wake plays an intro that reveals the logo through four shader cutoff uniforms,
 * then pulses the click prompt. Click squeezes the prompt and then calls the action given to
 * AssignMe. SleepMe, WakeMe and ClickMe only switch state and reset timers; the per-frame work
 * happens in Sleep, Wake and Click, each of which compares m_PrevState with the current state to
 * tell a first frame from later ones. AssignMe must run before the first Update, since every state
 * touches the objects it finds.
 */
using System;

public class Menu_TitleAnimationYL : Template
{
	private GameObject m_MT;
	private GameObject m_MTC;
	private GameObject m_Blank;
	#region Variable
	private Transform[] m_TransformArray;
	private Vector3[] m_OriginalPositions;
	public Action m_End;

	private enum state
	{
		idle = 0,
		sleep,
		wake,
		click
	};

	private float m_Timer1 = 0.0f;
	private float m_Timer2 = 0.0f;
	private float m_Timer3 = 0.0f;
	private float m_Timer4 = 0.0f;
	private float m_Timer5 = 0.0f;
	private float m_Timer6 = 0.0f;

	private float m_Multiplier1 = 1.0f;
	private float m_Multiplier2 = 1.0f;
	private float m_Multiplier3 = 1.0f;
	private float m_Multiplier4 = 1.0f;

	/// <summary>
	/// Starting in sleep with idle as the previous state makes the first Update run Sleep's reset
	/// branch.
	/// </summary>
	private state m_State = state.sleep;
	private state m_PrevState = state.idle;
	#endregion

	public Menu_TitleAnimationYL(uint e) : base(e)
	{
	}

	public override void Start()
	{
	}

	public override void Update()
	{
		switch(m_State)
		{
		case state.idle:
			break;
		case state.sleep:
			Sleep();
			break;
		case state.wake:
			Wake();
			break;
		case state.click:
			Click();
			break;
		}
	}
	/// <summary>
	/// m_End must be set, which AssignMe does; invoking it while null throws.
	/// </summary>
	void Clicked()
	{
		StateSwitch(state.idle);
		m_End();
	}
	public void ClickMe()
	{
		StateSwitch(state.click);
		EasyVariableReset();
		m_Multiplier1 = 7.0f;
	}
	void Click()
	{
		if (m_PrevState != state.click)
		{
			m_Timer1 = 0.0f;
			StateSwitch(state.click);
		}
		else
		{
			float scale = 0.0f;
			if (m_Timer1 < 1.0f)
			{
				// Scale dips from 1 at timer 0 to 0.9 at timer 1 and returns to 1 at timer 2. The
				// timer runs at 7 per second, then at 11 in the second half, so the whole squeeze
				// takes about 0.23 seconds.
				scale = (float)((0.05f * Math.Cos(m_Timer1 * 3.142f)) + 0.95f);
			}
			else if (m_Timer1 < 2.0f)
			{
				scale = (float)((0.05f * Math.Cos(m_Timer1 * 3.142f)) + 0.95f);
				m_Multiplier1 = 11f;
			}
			else if(m_Timer1 >= 2.0f)
			{
				scale = 1.0f;
				Clicked();
			}

			m_Timer1 += Time.deltaTime * m_Multiplier1;
			m_MTC.transform.scale = new Vector3(scale, scale, 1.0f);


		}
	}

	public void WakeMe()
	{
		StateSwitch(state.wake);
		EasyVariableReset();
		m_Multiplier1 = 1.5f;
		m_Multiplier2 = 2.0f;
		m_Multiplier3 = 1.2f;
		m_Multiplier4 = 0.9f;

	}
	void Wake()
	{
		// The intro runs only while m_PrevState differs from wake. EndIntro switches to wake
		// again, which sets it, so later frames only watch for a click. Calling WakeMe while
		// already awake therefore skips the intro.
		if (m_PrevState != state.wake)
		{
			float mtbt = 0.8f;
			float resetSpd = 0.6f;
			float reduceRate = 0.97f;
			if (m_Timer1 >= mtbt)
			{
				UpdateCutOff1(1.0f);
			}
			else
			{
				m_Timer1 += Time.deltaTime * m_Multiplier1;
			}
			if (m_Timer1 < mtbt)
			{
				float num;
				num = MathHelper.Lerp(0.1f, 1.0f, m_Timer1 / mtbt);
				UpdateCutOff1(num);
				// Each frame the speed shrinks by 3% until it falls below 0.6, and then it holds
				// at 0.6. Starting from 1.5, that takes about 31 frames.
				if (m_Multiplier1 >= resetSpd)
				{
					m_Multiplier1 *= reduceRate;
				}
				else
				{
					m_Multiplier1 = resetSpd;
				}
			}



			float x2tbt = 1.4f;
			// The second and third uniforms start once the first has covered 20% and 18% of its
			// span. The fourth starts at once, since its ratio is never negative.
			if (m_Timer1 / mtbt >= 0.2f)
			{
				float resetSpd1 = 0.5f;
				float reduceRate1 = 0.98f;
				if (m_Timer2 >= x2tbt)
				{
					UpdateCutOff2(1.0f);
				}
				else
				{
					m_Timer2 += Time.deltaTime * m_Multiplier2;
				}
				if (m_Timer2 < x2tbt)
				{
					float num2;
					num2 = MathHelper.Lerp(0.05f, 1.0f, m_Timer2 / x2tbt);
					UpdateCutOff2(num2);
					if (m_Multiplier2 >= resetSpd1)
					{
						m_Multiplier2 *= reduceRate1;
					}
					else
					{
						m_Multiplier2 = resetSpd1;
					}
				}
			}

			float x4tbt = 1.0f;
			if (m_Timer1 / mtbt >= 0.18f)
			{
				float resetSpd3 = 0.4f;
				float reduceRate3 = 0.94f;
				if (m_Timer3 >= x4tbt)
				{
					UpdateCutOff3(1.0f);
				}
				else
				{
					m_Timer3 += Time.deltaTime * m_Multiplier3;
				}
				if (m_Timer3 < x4tbt)
				{
					float num4;
					num4 = MathHelper.Lerp(0.05f, 1.0f, m_Timer3 / x4tbt);
					UpdateCutOff3(num4);
					if (m_Multiplier3 >= resetSpd3)
					{
						m_Multiplier3 *= reduceRate3;
					}
					else
					{
						m_Multiplier3 = resetSpd3;
					}
				}
			}

			float teleportLogo = 1.6f;
			if(m_Timer1 / mtbt >= 0.0f)
			{
				float resetSpd2 = 0.3f;
				float reduceRate2 = 0.99f;
				if (m_Timer4 >= teleportLogo)
				{
					UpdateCutOff4(1.0f);
				}
				else
				{
					m_Timer4 += Time.deltaTime * m_Multiplier4;
				}
				if (m_Timer4 < teleportLogo)
				{
					float num3;
					num3 = MathHelper.Lerp(0.1f, 1.0f, m_Timer4 / teleportLogo);
					UpdateCutOff4(num3);
					if (m_Multiplier4 >= resetSpd2)
					{
						m_Multiplier4 *= reduceRate2;
					}
					else
					{
						m_Multiplier4 = resetSpd2;
					}
				}
			}

			if (m_Timer1 / mtbt >= 1.0f && m_Timer2 / x2tbt >= 1.0f && m_Timer3 / x4tbt >= 1.0f && m_Timer4 / teleportLogo >= 1.0f)
			{
				EndIntro();
			}

			// A click skips the intro and also flashes the blank widget. Its alpha then falls from
			// 1 at 1.2 per second, reaching zero in under a second.
			if(Input.GetKeyDownTriggered(Input.KeyCode.MB_1))
			{
				EndIntro();
				m_Timer6 = 1.0f;
			}
		}
		else
		{
			if (Input.GetKeyDownTriggered(Input.KeyCode.MB_1))
			{
				ClickMe();
			}
		}

		m_Timer5 += Time.deltaTime;
		if(m_Timer5 >=2.0f)
		{
			// After two seconds, the prompt's alpha swings between 0.4 and 1.0 with a period of
			// about 2π seconds.
			float alpha = (float)((0.3f * Math.Cos(m_Timer5 + 3.142f)) + 0.7f);
			UI.SetAlpha(m_MTC.goId, 0, alpha);
		}

		if(m_Timer6 > 0.0f)
		{
			m_Timer6 -= Time.deltaTime * 1.2f;
			UI.SetAlpha(m_Blank.goId, 0, m_Timer6);
		}
		else
		{
			UI.SetAlpha(m_Blank.goId, 0, 0.0f);
		}
	}
	/// <summary>
	/// Forces every cutoff to 1, plays the thunder effect, and raises m_Timer5 to 2 so the prompt
	/// pulse starts at once.
	/// </summary>
	void EndIntro()
	{
		StateSwitch(state.wake);
		AllCutOff(1.0f);
		Audio.PlaySfx(goId, "Thunder", 1.0f, "", false);
		if (m_Timer5 < 2.0f)
		{
			m_Timer5 = 2.0f;
		}
	}
	public void SleepMe()
	{
		StateSwitch(state.sleep);
	}

	void Sleep()
	{
		// The reset happens only on entering sleep; calling SleepMe while already asleep leaves
		// timers and uniforms as they are.
		if (m_PrevState != state.sleep)
		{
			AllCutOff(0.0f);
			AllAlpha(0.0f); 
			StateSwitch(state.sleep);
			EasyVariableReset();
		}
		else
		{

		}
	}
	void AllAlpha(float a)
	{
		UI.SetAlpha(m_MTC.goId, 0, a);
		UI.SetAlpha(m_Blank.goId, 0, a);
	}
	void AllCutOff(float c)
	{
		UpdateCutOff1(c);
		UpdateCutOff2(c);
		UpdateCutOff3(c);
		UpdateCutOff4(c);
	}
	void UpdateCutOff1(float c)
	{
		UI.Widget_UpdateUniform(m_MT.goId, 0, "cutoff1", c);
	}
	void UpdateCutOff2(float c)
	{
		UI.Widget_UpdateUniform(m_MT.goId, 0, "cutoff2", c);
	}
	void UpdateCutOff3(float c)
	{
		UI.Widget_UpdateUniform(m_MT.goId, 0, "cutoff3", c);
	}
	void UpdateCutOff4(float c)
	{
		UI.Widget_UpdateUniform(m_MT.goId, 0, "cutoff4", c);
	}

	//support member
	void StateSwitch(state newState)
	{
		// Keeping the old state lets Sleep, Wake and Click detect their first frame.
		m_PrevState = m_State;
		m_State = newState;
	}
	void EasyVariableReset()
	{
		m_Timer1 = 0;
		m_Timer2 = 0;
		m_Timer3 = 0;
		m_Timer4 = 0;
		// Clearing m_Timer5 also restarts the two-second delay before the prompt pulses.
		m_Timer5 = 0;
		m_Timer6 = 0;
		m_Multiplier1 = 1.0f;
		m_Multiplier2 = 1.0f;
		m_Multiplier3 = 1.0f;
		m_Multiplier4 = 1.0f;
	}


	#region getter setter
	public void AssignMe(Action Click, Vector3 position)
	{
		m_MT = GOList.FindGameObjectName("MT");
		m_MTC = GOList.FindGameObjectName("MTClick");
		m_Blank = GOList.FindGameObjectName("MTBlank");
		m_End = Click;
		AssignTransformArray();
		MoveTransforms(position);
	}
	void AssignTransformArray()
	{
		int count = 3;
		m_TransformArray = new Transform[count];

		m_TransformArray[0] = m_MTC.transform;
		m_TransformArray[1] = m_MT.transform;
		m_TransformArray[2] = m_Blank.transform;

		m_OriginalPositions = new Vector3[count];
		m_OriginalPositions[0] = m_MTC.transform.position;
		m_OriginalPositions[1] = m_MT.transform.position;
		m_OriginalPositions[2] = m_Blank.transform.position;
	}
	/// <summary>
	/// Places each object at the anchor plus the position recorded for it by AssignTransformArray.
	/// </summary>
	public void MoveTransforms(Vector3 Vector)
	{
		transform.position = Vector;
		for (int i = 0; i < m_TransformArray.Length; i++)
		{
			m_TransformArray[i].position = Vector + m_OriginalPositions[i];
		}
	}

	public void ScaleUI()
	{
		// AssignMe does not call this. Scale and position are multiplied onto their current
		// values, so repeated calls compound.
		float scale = MainMenuYL.scale;
		if (m_MTC != null)
		{
			int widgetCount = 1;
			for (int i = 0; i < widgetCount; i++)
			{
				UI.Widget_SetScale(m_MTC.goId, i, UI.Widget_GetScale(m_MTC.goId, i) * scale);
				UI.Widget_SetPosition(m_MTC.goId, i, new Vector2(UI.Widget_GetPosition(m_MTC.goId, i).x, UI.Widget_GetPosition(m_MTC.goId, i).y) * scale);
			}

		}

		if (m_MT != null)
		{
			int widgetCount = 1;
			for (int i = 0; i < widgetCount; i++)
			{
				UI.Widget_SetScale(m_MT.goId, i, UI.Widget_GetScale(m_MT.goId, i) * scale);
				UI.Widget_SetPosition(m_MT.goId, i, new Vector2(UI.Widget_GetPosition(m_MT.goId, i).x, UI.Widget_GetPosition(m_MT.goId, i).y) * scale);
			}
		}
		if (m_Blank != null)
		{
			int widgetCount = 1;
			for (int i = 0; i < widgetCount; i++)
			{
				UI.Widget_SetScale(m_Blank.goId, i, UI.Widget_GetScale(m_Blank.goId, i) * scale);
				UI.Widget_SetPosition(m_Blank.goId, i, new Vector2(UI.Widget_GetPosition(m_Blank.goId, i).x, UI.Widget_GetPosition(m_Blank.goId, i).y) * scale);
			}
		}
	}

	#endregion
}
