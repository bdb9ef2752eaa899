using System;

/// <summary>
/// Wires the main menu buttons to caller actions, scales them, and lays them out relative to a
/// start position.
/// </summary>
public class Menu_MMAnimationYL : Template
{

    /* The class was created to animate Menu SceneKeep's
     * Main Menu menu.
    */

    private GameObject m_MMT;
    private GameObject m_MMStart;
    private GameObject m_MMOptions;
    private GameObject m_MMControls;
    private GameObject m_MMCredits;
    private GameObject m_MMExit;

    private Transform[] m_TransformArray;
    private Vector3[] m_OriginalPositions;

    // Actions to execute on button press
    public Action m_End;

    public Menu_MMAnimationYL(uint e)
    : base(e)
    {
    }

    public override void Start()
    {
        
    }

    public override void Update() 
    {

    }

    /* Allows the MainMenuModal object to pass in actions to be executed upon choice.
     * Allows the "Menu_MMAnimationYL" object to be attacted to any new GameObjects in the future.
     * Scales all UI elements used in this modal.
    */
    public void AssignMe(Action startButton, Action optionsButton, Action controlsButton, Action creditsButton, Action exitButton, Vector3 StartPositon)
    {
        // Fetch UI elements
        m_MMT = GOList.FindGameObjectName("MMTitle");
        m_MMStart = GOList.FindGameObjectName("MM_StartButton");
        m_MMOptions = GOList.FindGameObjectName("MM_OptionsButton");
        m_MMControls= GOList.FindGameObjectName("MM_ControlsButton");
        m_MMCredits = GOList.FindGameObjectName("MM_CreditsButton");
        m_MMExit = GOList.FindGameObjectName("MM_ExitButton");

        // Pass in Actions
        m_MMStart.GetComponent<ButtonComponent>().ButtonAction = startButton;
        m_MMOptions.GetComponent<ButtonComponent>().ButtonAction = optionsButton;
        m_MMControls.GetComponent<ButtonComponent>().ButtonAction = controlsButton;
        m_MMCredits.GetComponent<ButtonComponent>().ButtonAction = creditsButton;
        m_MMExit.GetComponent<ButtonComponent>().ButtonAction = exitButton;

        // Offsets are recorded before scaling and moving. Moving first would bake the start
        // position into the stored offsets.
        AssignTransformArray();

        ScaleUI();
        
        MoveTransforms(StartPositon);
    }

    /// <summary>
    /// The array order must match the original positions array index for index.
    /// </summary>
    private void AssignTransformArray()
    {
        int size = 6;

        m_TransformArray = new Transform[size];
        m_TransformArray[0] = m_MMT.transform;
        m_TransformArray[1] = m_MMStart.transform;
        m_TransformArray[2] = m_MMOptions.transform;
        m_TransformArray[3] = m_MMControls.transform;
        m_TransformArray[4] = m_MMCredits.transform;
        m_TransformArray[5] = m_MMExit.transform;

        m_OriginalPositions = new Vector3[size];
        m_OriginalPositions[0] = m_MMT.transform.position;
        m_OriginalPositions[1] = m_MMStart.transform.position;
        m_OriginalPositions[2] = m_MMOptions.transform.position;
        m_OriginalPositions[3] = m_MMControls.transform.position;
        m_OriginalPositions[4] = m_MMCredits.transform.position;
        m_OriginalPositions[5] = m_MMExit.transform.position;
    }

    /// <summary>
    /// Sets this object and every element to Vector plus its stored offset. For example, (0.1, 0,
    /// 0) plus (0.5, 0.7, 1) gives (0.6, 0.7, 1).
    /// </summary>
    public void MoveTransforms(Vector3 Vector)
    {
        transform.position = Vector;

        for (int i = 0; i < m_TransformArray.Length; i++)
        {
            m_TransformArray[i].position = Vector + m_OriginalPositions[i];
        }
    }

    // Scales all UI elements in this modal
    public void ScaleUI()
    {
        float scale = MainMenuYL.scale;

        if (!(m_MMT is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_MMT;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_MMStart is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_MMStart;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_MMOptions is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_MMOptions;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_MMControls is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_MMControls;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_MMCredits is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_MMCredits;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }

        if (!(m_MMExit is null))
        {
            // Change amount if we add more atributes to UI element.  Currently only scaling position and scale.
            int changeAmount = 1;
            GameObject uiElement = m_MMExit;
            for (int i = 0; i < changeAmount; i++)
            {
                UI.Widget_SetScale(uiElement.goId, i, UI.Widget_GetScale(uiElement.goId, i) * scale);
                UI.Widget_SetPosition(uiElement.goId, i, new Vector2(UI.Widget_GetPosition(uiElement.goId, i).x, UI.Widget_GetPosition(uiElement.goId, i).y) * scale);
            }
        }
    }
}
