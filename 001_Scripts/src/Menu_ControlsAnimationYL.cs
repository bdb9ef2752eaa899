/*
 * Holds a controls panel's title, back button and help text and moves them as one group. AssignMe
 * must run first: it finds the three objects, gives the back button its action, records their
 * current positions as offsets, scales their widgets by MainMenuYL.scale, then places the group at
 * the start position. MoveTransforms can then be called repeatedly to slide the group.
 */
using System;

public class Menu_ControlsAnimationYL : Template
{
    private GameObject m_CT;
    private GameObject m_CBack;
    private GameObject m_HTP;

    private Transform[] m_TransformArray;
    private Vector3[] m_OriginalPositions;

    // Actions to execute on button press
    public Action m_End;

    public Menu_ControlsAnimationYL(uint e)
    : base(e)
    {
    }

    public override void Start()
    {


    }

    public override void Update()
    {

    }

    public void AssignMe(Action backButton, Vector3 StartPositon)
    {
        // Fetch UI elements
        m_CT = GOList.FindGameObjectName("ControlTitle");
        m_CBack = GOList.FindGameObjectName("Control_BackButton");
        m_HTP = GOList.FindGameObjectName("Control_HTP");

        // Pass in Actions
        m_CBack.GetComponent<ButtonComponent>().ButtonAction = backButton;


        // Offsets are captured here, before MoveTransforms, which places each object at the start
        // position plus its offset.
        AssignTransformArray();

        ScaleUI();
        MoveTransforms(StartPositon);
    }

    private void AssignTransformArray()
    {
        // Index i in both arrays refers to the same object; MoveTransforms relies on that pairing.
        int size = 3;

        m_TransformArray = new Transform[size];
        m_TransformArray[0] = m_CT.transform;
        m_TransformArray[1] = m_CBack.transform;
        m_TransformArray[2] = m_HTP.transform;

        m_OriginalPositions = new Vector3[size];
        m_OriginalPositions[0] = m_CT.transform.position;
        m_OriginalPositions[1] = m_CBack.transform.position;
        m_OriginalPositions[2] = m_HTP.transform.position;
    }

    /// <summary>
    /// Positions are set absolutely instead of being added to, so repeated calls don't drift:
    /// offset (0.1, 0.2, 0) with Vector (1, 0, 0) gives (1.1, 0.2, 0). AssignMe must run first,
    /// because the array is null until then.
    /// </summary>
    public void MoveTransforms(Vector3 Vector)
    {
        transform.position = Vector;

        for (int i = 0; i < m_TransformArray.Length; i++)
        {
            m_TransformArray[i].position = Vector + m_OriginalPositions[i];
        }
    } 

    /// <summary>
    /// Multiplies widget 0's scale and position by MainMenuYL.scale. Each call compounds on the
    /// last, so two calls apply the factor squared.
    /// </summary>
    public void ScaleUI()
    {
        float scale = MainMenuYL.scale;

        if (!(m_CT is null))
        {
            UI.Widget_SetScale(m_CT.goId, 0, UI.Widget_GetScale(m_CT.goId, 0) * scale);
            UI.Widget_SetPosition(m_CT.goId, 0, new Vector2(UI.Widget_GetPosition(m_CT.goId, 0).x, UI.Widget_GetPosition(m_CT.goId, 0).y) * scale);
        }

        if (!(m_CBack is null))
        {
            int changeAmount = 1;
            GameObject uiElement = m_CBack;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_HTP is null))
        {
            int changeAmount = 1;
            GameObject uiElement = m_HTP;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }
    }
}
