/*
 * Holds a public static panelActive flag and three static lists of Vector4 panel values, shared by
 * every instance, with static setters that take a panel id and a target.
 */
using System.Collections.Generic;

class PanelCutsceneComponent : Template
{
    public PanelCutsceneComponent(uint e):base(e){}

    public static bool panelActive = false;
    static List<Vector4> allPanelSize = new List<Vector4>();
    static List<Vector4> allPanelSizeLerp = new List<Vector4>();
    static List<Vector4> allPanelSizeTarget = new List<Vector4>();

    public override void Start() { }

    public override void Update() {
        for (int i = 0; i < 3; ++i)
        {

        }
    }

    public static void SetPanelTarget(int id, Vector4 target)
    {
    }
    public static void ForcePanelTarget(int id, Vector4 target)
    {
    }
}
