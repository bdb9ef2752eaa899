/// <summary>
/// Plays a screen wipe in which three panels rotate in while a sprite animation crosses the screen,
/// then runs a callback. StartTransitionTo instantiates SpiderTransitionScreen under a given parent
/// and stores the action. It is guarded by the static transitioned flag, which this instance's
/// Start and first FixedUpdate set back to false. FixedUpdate first looks up four named objects,
/// then advances m_duration by 0.01 per fixed step, taking 150 steps to reach 1.5, before snapping
/// to the final pose. Update cycles the sprite frame separately.
/// </summary>
public class SpiderTransition : Template
{
    private GameObject m_GO1;
    private GameObject m_GO2;
    private GameObject m_GO3;
    private GameObject m_GO4;
    private float m_duration = 0;
    private float m_Spd1 = 0.01f;
    private System.Action m_postTransitionCall = null;
    /// <summary>
    /// Shared by every instance, so one StartTransitionTo call blocks others until an instance
    /// resets it.
    /// </summary>
    private static bool transitioned = false;
    private bool initialized = false;
    private Vector3 SpiderAniStartPos = new Vector3(-0.1f, -0.1f, 0.0f);
    private Vector3 SpiderAniEndPos = new Vector3(0.8f, 1.3f, 0.0f);

    private float timer = 0;
    private float xFrame = 0;
    private float yFrame = 0;

    public SpiderTransition(uint e) : base(e)
    { }

    public override void FixedUpdate()
    {
        if (!initialized)
        {
            transitioned = false;
            m_GO1 = GOList.FindGameObjectName("SpiderTransition1");
            m_GO2 = GOList.FindGameObjectName("SpiderTransition2");
            m_GO3 = GOList.FindGameObjectName("SpiderTransition3");
            m_GO4 = GOList.FindGameObjectName("SpiderTransitionAni");
            UI.Widget_UpdateUniform(m_GO1.goId, 0, "cut", 2);
            UI.Widget_UpdateUniform(m_GO2.goId, 0, "cut", 2);
            UI.Widget_UpdateUniform(m_GO3.goId, 0, "cut", 2);
            m_GO4.transform.position = SpiderAniStartPos;
            initialized = true;
        }

        if (m_duration < 1.5f)
        {
            // The spider moves on t = m_duration * 1.5 + 0.1 and reaches its end at m_duration
            // 0.6; m_duration 0.2 gives t 0.4 and x 0.26.
            float posX = MathHelper.Lerp(SpiderAniStartPos.x, SpiderAniEndPos.x, m_duration * 1.5f + 0.1f);
            float posY = MathHelper.Lerp(SpiderAniStartPos.y, SpiderAniEndPos.y, m_duration * 1.5f + 0.1f);
            m_GO4.transform.position = new Vector3(posX, posY, SpiderAniEndPos.z);
            float O1CutOff = MathHelper.Lerp(2f, 0f, m_duration);
            float O2CutOff = MathHelper.Lerp(2f, -0.5f, m_duration);
            float O3CutOff = MathHelper.Lerp(2f, -0.8f, m_duration);
            // Subtracting from m_duration delays each panel's turn; at m_duration 0.55, R1 is
            // halfway at -45.
            float R1 = MathHelper.Lerp(-62f, -28f, m_duration - 0.05f);
            float R2 = MathHelper.Lerp(-45f, -40f, m_duration - 0.25f);
            float R3 = MathHelper.Lerp(-78f, -57f, m_duration - 0.25f);
            m_GO1.transform.rotation = new Vector3(0f, 0f, R1);
            m_GO2.transform.rotation = new Vector3(0f, 0f, R2);
            m_GO3.transform.rotation = new Vector3(0f, 0f, R3);
            // Each panel gets its own scale and offset: at m_duration 1 the cuts are 0, -0.34 and
            // about -0.33.
            UI.Widget_UpdateUniform(m_GO1.goId, 0, "cut", O1CutOff * 1.02f);
            UI.Widget_UpdateUniform(m_GO2.goId, 0, "cut", O2CutOff * 1.08f + 0.2f);
            UI.Widget_UpdateUniform(m_GO3.goId, 0, "cut", O3CutOff * 1.23f + 0.65f);
            m_duration += m_Spd1;
        }
        else
        {
            // From 1.5 on, every fixed step re-applies this final pose and calls the stored action
            // again.
            UI.Widget_UpdateUniform(m_GO1.goId, 0, "cut", 0);
            UI.Widget_UpdateUniform(m_GO2.goId, 0, "cut", 0);
            UI.Widget_UpdateUniform(m_GO3.goId, 0, "cut", 0);
            m_GO1.transform.rotation = new Vector3(0f, 0f, -8f);
            m_GO2.transform.rotation = new Vector3(0f, 0f, -40f);
            m_GO3.transform.rotation = new Vector3(0f, 0f, -57f);
            m_GO4.transform.position = SpiderAniEndPos;
            if (m_postTransitionCall != null)
                m_postTransitionCall();
        }
    }

    public override void Start()
    {
        transitioned = false;
    }

    public override void Update()
    {
        if (timer > 0.06f)
        {
            timer = 0;
            // Steps the widget min through (0.5,0), (0,0.5), (0.5,0.5) and (0,0), one per 0.06 s;
            // halves add exactly in floating point, so the == 1 checks hold.
            xFrame += 0.5f;
            if (xFrame == 1)
            {
                xFrame = 0;
                yFrame += 0.5f;

                if (yFrame == 1)
                {
                    yFrame = 0;
                }
            }

            UI.Widget_SetMin(m_GO4.goId, 0, new Vector2(xFrame, yFrame));
        }

        timer += Time.deltaTime;
    }

    /// <summary>
    /// Returns the panels to cut 2 and their start angles and zeroes m_duration, so the next
    /// FixedUpdate replays the animation.
    /// </summary>
    private void RemoveTransition()
    {
        UI.Widget_UpdateUniform(m_GO1.goId, 0, "cut", 2);
        UI.Widget_UpdateUniform(m_GO2.goId, 0, "cut", 2);
        UI.Widget_UpdateUniform(m_GO3.goId, 0, "cut", 2);
        m_duration = 0;
        m_GO1.transform.rotation = new Vector3(0f, 0f, -62f);
        m_GO2.transform.rotation = new Vector3(0f, 0f, -45f);
        m_GO3.transform.rotation = new Vector3(0f, 0f, -78f);
    }

    public static void StartTransitionTo(uint parentOfTransition, System.Action action)
    {
        if (!transitioned)
        {
            uint spiderTransition = Template.InstantiateAsChild(parentOfTransition, "SpiderTransitionScreen");
            // The action is stored on the new instance and runs when its animation ends.
            Template.GetComponent<SpiderTransition>(spiderTransition).m_postTransitionCall = action;
            transitioned = true;
        }
    }
}
