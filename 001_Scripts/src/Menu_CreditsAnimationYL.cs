/*
 * Rolls the credits title up the screen, then reveals the logo through four shader cutoff
 * uniforms. AssignMe has to run before Update: it finds the title, back button and logo objects
 * and wires the back button to the given action. It also records their positions, scales their
 * widgets and moves the group. ActionCredit(true) starts the roll and ActionCredit(false) puts
 * everything back; while idle, the title follows this object every frame.
 */
using System;

public class Menu_CreditsAnimationYL : Template
{
	private GameObject m_CT;
	private GameObject m_CBack;
	private GameObject m_CLogo;

	private Transform[] m_TransformArray;
	private Vector3[] m_OriginalPositions;
	public Action m_End;
	bool start = false;
	float m_ATimer = 0;

	public Menu_CreditsAnimationYL(uint e) : base(e)
	{
	}

	public override void Start()
	{
	}

	public override void Update()
	{
		if(start)
		{
			// The title climbs 2.95 units, from its start height of -1.1 to the stop at 1.85. At
			// 0.1 per second the climb takes 29.5 seconds.
			if(m_CT.transform.position.y < 1.85f)
			{
				m_CT.transform.position += new Vector3(0, Time.deltaTime * 0.1f, 0);
			}
			else
			{
				// Once the top is reached, the title is pinned there and the logo cutoffs rise
				// from 0 to 1 over about one second.
				m_CT.transform.position = new Vector3(0.5f, 1.85f, -0.1f);
				AllCutOff(m_ATimer);
				if (m_ATimer < 1)
				{
					m_ATimer += Time.deltaTime;
				}
				else
				{
					m_ATimer = 1;
				}
			}
		}
		else
		{
			m_CT.transform.position = transform.position + m_OriginalPositions[0];
		}
	}

	#region getter setter
	public void AssignMe(Action backButton, Vector3 StartPositon)
	{
		m_CT = GOList.FindGameObjectName("CreditsTitle");
		m_CBack = GOList.FindGameObjectName("Credits_BackButton");
		m_CLogo = GOList.FindGameObjectName("CreditsLogo");

		m_CBack.GetComponent<ButtonComponent>().ButtonAction = backButton;
		AssignTransformArray();
		ScaleUI();
		MoveTransforms(StartPositon);
	}
	/// <summary>
	/// Records each object's position as it is found. MoveTransforms treats these as offsets from
	/// the anchor, so a second AssignMe would record positions that have already been moved.
	/// </summary>
	void AssignTransformArray()
	{
		int count = 3;
		m_TransformArray = new Transform[count];

		m_TransformArray[0] = m_CT.transform;
		m_TransformArray[1] = m_CBack.transform;
		m_TransformArray[2] = m_CLogo.transform;

		m_OriginalPositions = new Vector3[count];
		m_OriginalPositions[0] = m_CT.transform.position;
		m_OriginalPositions[1] = m_CBack.transform.position;
		m_OriginalPositions[2] = m_CLogo.transform.position;
	}
	public void MoveTransforms(Vector3 Vector)
	{
		transform.position = Vector;
		for (int i = 0; i < m_TransformArray.Length; i++)
		{
			// While the credits roll, the title keeps its scrolling position and does not snap
			// back to its offset.
			if(start && m_TransformArray[i] == m_CT.transform)
			{
				continue;
			}
			m_TransformArray[i].position = Vector + m_OriginalPositions[i];
		}
	}

	public void ScaleUI()
	{
		// Scale and position are multiplied onto their current values, so each call compounds: two
		// calls at 0.5 leave a quarter.
		float scale = MainMenuYL.scale;
		if (m_CT != null)
		{

			UI.Widget_SetScale(m_CT.goId, 0, UI.Widget_GetScale(m_CT.goId, 0) * scale);
			UI.Widget_SetPosition(m_CT.goId, 0, new Vector2(UI.Widget_GetPosition(m_CT.goId, 0).x, UI.Widget_GetPosition(m_CT.goId, 0).y) * scale);
		}
		if (m_CBack != null)
		{
			int widgetCount = 1;
			for (int i = 0; i < widgetCount; i++)
			{
				UI.Widget_SetScale(m_CBack.goId, i, UI.Widget_GetScale(m_CBack.goId, i) * scale);
				UI.Widget_SetPosition(m_CBack.goId, i, new Vector2(UI.Widget_GetPosition(m_CBack.goId, i).x, UI.Widget_GetPosition(m_CBack.goId, i).y) * scale);
			}
		}
		if (m_CLogo != null)
		{
			int widgetCount = 1;
			for (int i = 0; i < widgetCount; i++)
			{
				UI.Widget_SetScale(m_CLogo.goId, i, UI.Widget_GetScale(m_CLogo.goId, i) * scale);
				UI.Widget_SetPosition(m_CLogo.goId, i, new Vector2(UI.Widget_GetPosition(m_CLogo.goId, i).x, UI.Widget_GetPosition(m_CLogo.goId, i).y) * scale);
			}
		}
	}

	public void ActionCredit(bool action)
	{
		if(action)
		{
			if(!start)
			{
				start = true;
				m_CT.transform.position = new Vector3(0.5f, -1.1f, -0.1f);
				Debug.Log("t");
			}
		}
		else
		{
			start = false;
			m_CT.transform.position = transform.position + m_OriginalPositions[0];
			m_ATimer = 0;
			AllCutOff(0);
		}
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
		UI.Widget_UpdateUniform(m_CLogo.goId, 0, "cutoff1", c);
	}
	void UpdateCutOff2(float c)
	{
		UI.Widget_UpdateUniform(m_CLogo.goId, 0, "cutoff2", c);
	}
	void UpdateCutOff3(float c)
	{
		UI.Widget_UpdateUniform(m_CLogo.goId, 0, "cutoff3", c);
	}
	void UpdateCutOff4(float c)
	{
		UI.Widget_UpdateUniform(m_CLogo.goId, 0, "cutoff4", c);
	}
	#endregion
}
