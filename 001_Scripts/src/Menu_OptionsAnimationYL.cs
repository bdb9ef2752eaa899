/// <summary>
/// Wires up and positions the options menu. AssignMe finds six named objects, binds the back,
/// volume-up and volume-down actions to three of them, records each object's starting position,
/// scales widget 0 of each by MainMenuYL.scale, then places the group at the start position. The
/// volume title and volume string get layout only, no action. MoveTransforms places each object at
/// the given vector plus its recorded original, so it can run every frame of a slide without drift.
/// </summary>
public class Menu_OptionsAnimationYL : Template
{
    private GameObject m_OT;
    private GameObject m_OBack;
    private GameObject m_MasterVolumeTitle;
    private GameObject m_VolumeUpButton;
    private GameObject m_VolumeDownButton;
    private GameObject m_VolumeString;

    /// <summary>
    /// Parallel arrays in the order title, back, volume title, plus, minus, volume string.
    /// </summary>
    private Transform[] m_TransformArray;
    private Vector3[] m_OriginalPositions;

    public System.Action m_End;

    public Menu_OptionsAnimationYL(uint e):base(e){}

    public override void Start() {}

    public override void Update() {}

    /// <summary>
    /// Must run before MoveTransforms, which reads the arrays filled here. Originals are captured
    /// before the first move, so they are the objects' scene positions.
    /// </summary>
    public void AssignMe(System.Action backButton, System.Action volUp, System.Action volDown, Vector3 StartPositon)
    {
        m_OT = GOList.FindGameObjectName("OptionsTitle");
        m_OBack = GOList.FindGameObjectName("Options_BackButton");
        m_MasterVolumeTitle = GOList.FindGameObjectName("MasterVolumeTitle");
        m_VolumeUpButton = GOList.FindGameObjectName("Options_PlusVolumeButton");
        m_VolumeDownButton = GOList.FindGameObjectName("Options_MinusVolumeButton");
        m_VolumeString = GOList.FindGameObjectName("Options_VolumeString");

        // Setting ButtonAction replaces whatever action the button had before.
        m_OBack.GetComponent<ButtonComponent>().ButtonAction = backButton;
        m_VolumeUpButton.GetComponent<ButtonComponent>().ButtonAction = volUp;
        m_VolumeDownButton.GetComponent<ButtonComponent>().ButtonAction = volDown;

        AssignTransformArray();
        ScaleUI();
        MoveTransforms(StartPositon);
    }

    private void AssignTransformArray()
    {
        // Must equal the number of slots filled below, because MoveTransforms loops over the array
        // length.
        int UINUMBERTOTAL = 6;
        m_TransformArray = new Transform[UINUMBERTOTAL];

        m_TransformArray[0] = m_OT.transform;
        m_TransformArray[1] = m_OBack.transform;
        m_TransformArray[2] = m_MasterVolumeTitle.transform;
        m_TransformArray[3] = m_VolumeUpButton.transform;
        m_TransformArray[4] = m_VolumeDownButton.transform;
        m_TransformArray[5] = m_VolumeString.transform;

        m_OriginalPositions = new Vector3[UINUMBERTOTAL];
        m_OriginalPositions[0] = m_OT.transform.position;
        m_OriginalPositions[1] = m_OBack.transform.position;
        m_OriginalPositions[2] = m_MasterVolumeTitle.transform.position;
        m_OriginalPositions[3] = m_VolumeUpButton.transform.position;
        m_OriginalPositions[4] = m_VolumeDownButton.transform.position;
        m_OriginalPositions[5] = m_VolumeString.transform.position;
    }

    /// <summary>
    /// Example: an original at (0, 3, 0) with Vector (0, −20, 0) places the object at (0, −17, 0).
    /// The owner's transform also moves to Vector.
    /// </summary>
    public void MoveTransforms(Vector3 Vector)
    {
        transform.position = Vector;

        for (int counter = 0; counter < m_TransformArray.Length; ++counter)
        {
            m_TransformArray[counter].position = Vector + m_OriginalPositions[counter];
        }
    }

    /// <summary>
    /// Each call multiplies widget 0's current scale and position again, so scale 2 applied twice
    /// gives 4. Null objects are skipped.
    /// </summary>
    public void ScaleUI()
    {
        float scale = MainMenuYL.scale;
        if (m_OT != null)
        {
            // size 1 limits scaling to widget index 0.
            int size = 1;
            GameObject GO = m_OT;
            for (int counter = 0; counter < size; ++counter)
            {
                // Position is scaled about the widget origin, e.g. (80, −30) at 1.25 becomes (100,
                // −37.5).
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_OBack != null)
        {
            int size = 1;
            GameObject GO = m_OBack;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_MasterVolumeTitle != null)
        {
            int size = 1;
            GameObject GO = m_MasterVolumeTitle;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_VolumeUpButton != null)
        {
            int size = 1;
            GameObject GO = m_VolumeUpButton;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_VolumeDownButton != null)
        {
            int size = 1;
            GameObject GO = m_VolumeDownButton;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_VolumeString != null)
        {
            int size = 1;
            GameObject GO = m_VolumeString;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

    }
}
