/*
 * Animates the camera's three screen panels for a split-screen cutscene. Start resets the static
 * lists to a full-screen panel 0 and two empty panels. Update eases each panel toward its target
 * through two chained smoothing stages and passes the result to Camera.SetPanelSize. UpdateCounter
 * steps through a four-stage sequence that hides GameUI, shows captions and retargets the panels,
 * while SetPanelTarget lets other code set a target.
 */
using System.Collections.Generic;

class PanelComponent : Template
{
    /// <summary>
    /// Parallel lists indexed by panel: allPanelSizeTarget holds the targets, allPanelSize is the
    /// first smoothing stage and allPanelSizeLerp, the second, is sent to the camera. Start must
    /// fill them before Update indexes entries 0 to 2.
    /// </summary>
    static List<Vector4> allPanelSize = new List<Vector4>(), allPanelSizeLerp = new List<Vector4>(), allPanelSizeTarget = new List<Vector4>();
    /// <summary>
    /// Copied to Camera.SetPanelEnabled every frame.
    /// </summary>
    public static bool panelActive = false;

    private GameObject cutsceneTextGO;
    /// <summary>
    /// Cutscene stage from 1 to 4; stage 4 resets it to 0.
    /// </summary>
    private int panelCounter = 0;

    public PanelComponent(uint entity) : base(entity) { }

    public override void Start()
    {
        cutsceneTextGO = GOList.FindGameObjectName("cutscene");
        // The lists are static and outlive the scene: each scene's panels start afresh.
        allPanelSize.Clear(); allPanelSizeLerp.Clear(); allPanelSizeTarget.Clear();

        // Panel 0 starts at the full (0, 1, 0, 1) extent in all three lists, so nothing animates
        // on the first frame.
        allPanelSize.Add(new Vector4(0.0f, 1.0f, 0.0f, 1.0f)); // Game render
        allPanelSizeTarget.Add(new Vector4(0.0f, 1.0f, 0.0f, 1.0f)); // Game render
        allPanelSizeLerp.Add(new Vector4(0.0f, 1.0f, 0.0f, 1.0f)); // Game render

        for (int i = 1; i < 3; ++i)
        {
            allPanelSizeLerp.Add(new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
            allPanelSize.Add(new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
            allPanelSizeTarget.Add(new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
        }
        if (cutsceneTextGO != null)
        {
            cutsceneTextGO.transform.position = new Vector3(2.0f, 2.0f, 1.0f);
        }
        // Camera writes go to panel 0, and the panels stay disabled until panelActive is set.
        Camera.SetPanelWrite(0);
        Camera.SetPanelEnabled(false);
    }

    public override void Update()
    {
        Camera.SetPanelEnabled(panelActive);

        for (int i = 0; i < 3; ++i)
        {
            // Two chained 15*deltaTime eases: the first stage chases the target and the second
            // chases the first, which gives a softer start than a single ease.
            allPanelSize[i] = MathHelper.Lerp(allPanelSize[i], allPanelSizeTarget[i], Time.deltaTime * 15.0f);
            allPanelSizeLerp[i] = MathHelper.Lerp(allPanelSizeLerp[i], allPanelSize[i], Time.deltaTime * 15.0f);
            Camera.SetPanelSize(i, allPanelSizeLerp[i].x, allPanelSizeLerp[i].y, allPanelSizeLerp[i].z, allPanelSizeLerp[i].w);
        }
    }

    private void UpdateCounter()
    {
        if (cutsceneTextGO == null)
            return;

        // Advances the cutscene one stage per call.
        panelCounter++;
        switch (panelCounter)
        {
            // Stage 1 hides the HUD, captions the left side, shrinks panel 0 to 0.05–0.5 in its
            // last two components and collapses panel 1 to 0.95–0.95.
            case 1:
                GameUI.active = false;
                UI.Widget_UpdateText(cutsceneTextGO.goId, 0, "AWAKEN THE GHOST");
                cutsceneTextGO.transform.position = new Vector3(0.25f, 0.5f, 1.0f);
                Camera.SetPanelWrite(0);
                SetPanelTarget(0, new Vector4(0.05f, 0.95f, 0.05f, 0.5f));
                SetPanelTarget(1, new Vector4(0.05f, 0.95f, 0.95f, 0.95f));
                break;
            // Stage 2 captions the right side, directs camera writes to panel 1 and opens it to
            // 0.55–0.95.
            case 2:
                UI.Widget_UpdateText(cutsceneTextGO.goId, 0, "AND REIGN IT SHALL");
                cutsceneTextGO.transform.position = new Vector3(0.75f, 0.5f, 1.0f);
                Camera.SetPanelWrite(1);
                SetPanelTarget(1, new Vector4(0.05f, 0.95f, 0.55f, 0.95f));
                break;
            // Stage 3 moves the caption away, collapses panel 0 and grows panel 1 to full screen.
            case 3:
                cutsceneTextGO.transform.position = new Vector3(2.0f, 2.0f, 1.0f);
                Camera.SetPanelWrite(1);
                SetPanelTarget(0, new Vector4(0.0f, 1.0f, 0.0f, 0.0f));
                SetPanelTarget(1, new Vector4(0.0f, 1.0f, 0.0f, 1.0f));
                break;
            case 4:
                GameUI.active = true;
                panelCounter = 0;
                break;
            // Reached only for a count outside 1–4; restores the HUD and the full-screen panel 0.
            default:
                GameUI.active = true;
                Camera.SetPanelWrite(0);
                SetPanelTarget(0, new Vector4(0.0f, 1.0f, 0.0f, 1.0f));
                break;
        }
    }

    /// <summary>
    /// Static, as MainMenuYL calls it from its Start, which may run before this component's Start
    /// or in a scene without one; while no panel is set up the call does nothing.
    /// </summary>
    public static void SetPanelTarget(int id, Vector4 target)
    {
        // Before Start has filled the lists, Count is 0 and the call is ignored.
        if (id < allPanelSizeTarget.Count)
            allPanelSizeTarget[id] = target;
    }
}
