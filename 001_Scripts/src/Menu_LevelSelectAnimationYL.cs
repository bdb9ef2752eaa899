/// <summary>
/// Wires up and positions the level-select menu. AssignMe finds eight named objects, hands the
/// caller's actions to the seven buttons, records each object's starting position, scales their
/// widgets by MainMenuYL.scale, then offsets the group to the start position. MoveTransforms can be
/// called repeatedly to slide the whole group, because each object is placed at the given vector
/// plus its recorded original rather than moved step by step. Start and Update are empty, so all
/// work happens when the owner calls AssignMe.
/// </summary>
public class Menu_LevelSelectAnimationYL : Template
{
    private GameObject m_LST;
    private GameObject m_LSBack;
    private GameObject m_LSIntro;
    private GameObject m_LSOne;
    private GameObject m_LSTwo;
    private GameObject m_LSThree;
    private GameObject m_LSOutro;
    private GameObject m_LSTutorial;

    /// <summary>
    /// Parallel arrays indexed in the order title, back, intro, one, two, three, outro, tutorial;
    /// slot i of each belongs to the same object.
    /// </summary>
    private Transform[] m_TransformArray;
    private Vector3[] m_OriginalPositions;

    public System.Action m_End;

    public Menu_LevelSelectAnimationYL(uint e):base(e){}

    public override void Start() {}

    public override void Update() {}

    /// <summary>
    /// Must run before MoveTransforms, which reads the arrays filled here. Positions are captured
    /// before the first move, so the stored originals are where the objects sat in the scene.
    /// </summary>
    public void AssignMe(System.Action backButton, System.Action Intro, System.Action One, System.Action Two, System.Action Three, System.Action Outro, System.Action Tutorial, Vector3 StartPositon)
    {
        this.m_LST = GOList.FindGameObjectName("LevelSelectTitle");
        m_LSBack = GOList.FindGameObjectName("LevelSelect_BackButton");
        m_LSIntro = GOList.FindGameObjectName("LevelSelect_Intro");
        m_LSOne = GOList.FindGameObjectName("LevelSelect_PeerlessWhispers");
        m_LSTwo = GOList.FindGameObjectName("LevelSelect_FadedScreams");
        m_LSThree = GOList.FindGameObjectName("LevelSelect_LockdownAnguish");
        m_LSOutro = GOList.FindGameObjectName("LevelSelect_Outro");
        m_LSTutorial = GOList.FindGameObjectName("LevelSelect_Foreshadows");

        // Assigning ButtonAction replaces any earlier action, so a later AssignMe rebinds every
        // button to the new actions.
        m_LSBack.GetComponent<ButtonComponent>().ButtonAction = backButton;
        m_LSIntro.GetComponent<ButtonComponent>().ButtonAction = Intro;
        m_LSOne.GetComponent<ButtonComponent>().ButtonAction = One;
        m_LSTwo.GetComponent<ButtonComponent>().ButtonAction = Two;
        m_LSThree.GetComponent<ButtonComponent>().ButtonAction = Three;
        m_LSOutro.GetComponent<ButtonComponent>().ButtonAction = Outro;
        m_LSTutorial.GetComponent<ButtonComponent>().ButtonAction = Tutorial;

        AssignTransformArray();
        ScaleUI();
        MoveTransforms(StartPositon);
    }

    private void AssignTransformArray()
    {
        // Must equal the number of slots filled below, because MoveTransforms loops over the array
        // length; adding a menu object means growing this and filling a slot in both arrays.
        int UINUMBERTOTAL = 8;
        m_TransformArray = new Transform[UINUMBERTOTAL];

        m_TransformArray[0] = m_LST.transform;
        m_TransformArray[1] = m_LSBack.transform;
        m_TransformArray[2] = m_LSIntro.transform;
        m_TransformArray[3] = m_LSOne.transform;
        m_TransformArray[4] = m_LSTwo.transform;
        m_TransformArray[5] = m_LSThree.transform;
        m_TransformArray[6] = m_LSOutro.transform;
        m_TransformArray[7] = m_LSTutorial.transform;

        m_OriginalPositions = new Vector3[UINUMBERTOTAL];
        m_OriginalPositions[0] = m_LST.transform.position;
        m_OriginalPositions[1] = m_LSBack.transform.position;
        m_OriginalPositions[2] = m_LSIntro.transform.position;
        m_OriginalPositions[3] = m_LSOne.transform.position;
        m_OriginalPositions[4] = m_LSTwo.transform.position;
        m_OriginalPositions[5] = m_LSThree.transform.position;
        m_OriginalPositions[6] = m_LSOutro.transform.position;
        m_OriginalPositions[7] = m_LSTutorial.transform.position;
    }

    /// <summary>
    /// Placement is absolute relative to the recorded originals. An original at (2, 1, 0) with
    /// Vector (−10, 0, 0) goes to (−8, 1, 0) however often this is called. The owner's own
    /// transform is also set to Vector.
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
    /// Multiplies widget 0's scale and 2D position on each object by MainMenuYL.scale, skipping
    /// null objects. It reads the current values, so each call compounds: two calls at scale 1.5
    /// give 2.25.
    /// </summary>
    public void ScaleUI()
    {
        float scale = MainMenuYL.scale;
        if (m_LST != null)
        {
            // Position is scaled about the widget origin, e.g. (100, 40) at scale 0.5 becomes (50,
            // 20).
            UI.Widget_SetScale(m_LST.goId, 0, UI.Widget_GetScale(m_LST.goId, 0) * scale);
            UI.Widget_SetPosition(m_LST.goId, 0, new Vector2(UI.Widget_GetPosition(m_LST.goId, 0).x, UI.Widget_GetPosition(m_LST.goId, 0).y) * scale);
        }

        if (m_LSBack != null)
        {
            // size is how many widget indices on the object are scaled; with 1, only widget 0 is
            // touched.
            int size = 1;
            GameObject GO = m_LSBack;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_LSIntro != null)
        {
            int size = 1;
            GameObject GO = m_LSIntro;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_LSOne != null)
        {
            int size = 1;
            GameObject GO = m_LSOne;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_LSTwo != null)
        {
            int size = 1;
            GameObject GO = m_LSTwo;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_LSThree != null)
        {
            int size = 1;
            GameObject GO = m_LSThree;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }
        if (m_LSOutro != null)
        {
            int size = 1;
            GameObject GO = m_LSOutro;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }

        if (m_LSTutorial != null)
        {
            int size = 1;
            GameObject GO = m_LSTutorial;
            for (int counter = 0; counter < size; ++counter)
            {
                UI.Widget_SetScale(GO.goId, counter, UI.Widget_GetScale(GO.goId, counter) * scale);
                UI.Widget_SetPosition(GO.goId, counter, new Vector2(UI.Widget_GetPosition(GO.goId, counter).x, UI.Widget_GetPosition(GO.goId, counter).y) * scale);
            }
        }
    }
}
