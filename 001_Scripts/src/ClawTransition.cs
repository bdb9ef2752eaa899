/// <summary>
/// Plays a one-shot claw reveal once key 0 is pressed. Each Update moves m_duration through five
/// phases, each one unit wide: Claw01's cutoff wipes in, the BlackOut widget fades from white with
/// one screenshake, then Claw02 wipes in. A second white fade and shake follow, and BlackOut then
/// fades to black. Nothing resets m_duration or the flags, so the sequence plays once.
/// </summary>
public class ClawTransition : Template
{
	GameObject c01, c02;
	GameObject bo;
	float m_duration = 0;

	float spd1 = 0.001f;
	float accel1 = 0.01f;

	float spd2 = 0.001f;
	bool p1 = false;
	bool p2 = false;

	bool test = false;

	public ClawTransition(uint e)
		: base(e)
	{

	}

	public override void Start()
	{
		c01 = GOList.FindGameObjectName("Claw01");
		c02 = GOList.FindGameObjectName("Claw02");
		bo = GOList.FindGameObjectName("BlackOut");
	}

	public override void Update()
	{
		if (Input.GetKeyDownTriggered(Input.KeyCode.KEY0))
		{
			test = true;
		}


		if(test)
		{
			if (m_duration < 1.0f)
			{
				float num1 = MathHelper.Lerp(0, 1, m_duration);

				UI.Widget_UpdateCutoff(c01.goId, 0, num1);
				m_duration += spd1;
				// The wipe step grows each frame: 0.001, then 0.011, then 0.021 and so on. So
				// m_duration passes 1 after 15 frames, at about 1.065.
				spd1 += accel1;
			}
			else if (m_duration < 2)
			{
				if (!p1 && m_duration > 1.15f)
				{
					p1 = true;
					CameraControllerComponent.AddScreenshake(8.7f);
				}
				float num1 = MathHelper.Lerp(1, 0, m_duration - 1);

				UI.Widget_SetColor(bo.goId, 0, new Vector4(1, 1, 1, num1));
				m_duration += 0.03f;
			}
			else if (m_duration < 3)
			{
				float num1 = MathHelper.Lerp(0, 1, m_duration - 2);
				UI.Widget_UpdateCutoff(c02.goId, 0, num1);
				m_duration += spd2;
				spd2 += accel1;
			}
			else if (m_duration < 4)
			{
				if(!p2 && m_duration > 3.05f)
				{
					p2 = true;
					CameraControllerComponent.AddScreenshake(8.7f);
				}

				float num1 = MathHelper.Lerp(1, 0, m_duration - 3);

				UI.Widget_SetColor(bo.goId, 0, new Vector4(1, 1, 1, num1));
				m_duration += 0.03f;
			}
			else if (m_duration < 5)
			{
				float num1 = MathHelper.Lerp(0, 1, m_duration - 4);

				UI.Widget_SetColor(bo.goId, 0, new Vector4(0, 0, 0, num1));
				m_duration += 0.02f;
			}
		}
	}
}
