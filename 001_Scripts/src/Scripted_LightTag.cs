/// <summary>
/// At Start, finds this object's LightComponentCS, throwing if it is absent, and switches it to
/// mStartLightState; SetLightState turns it on or off afterward.
/// </summary>
public class Scripted_LightTag : Template
{
    private LightComponentCS mLight;
    private Component_Destructible mDestrScript;

    public string mScriptedTag;
    public bool mStartLightState = false;

    public Scripted_LightTag(uint e) : base(e)
    {
    }

    public override void Start()
    {
        mLight = GetComponent<LightComponentCS>();
        if (mLight == null) { throw new System.AccessViolationException("Scripted LightTag: missing lightComponentCS script"); }
        mDestrScript = mLight.GetDestrComp();

        SetLightState(mStartLightState);
    }

    public override void Update()
    {

    }

    public void SetLightState(bool _isOn)
    {
        // Passes the flag straight through to SetLightOn.
        if (_isOn)
        {
            mLight.SetLightOn(true);
        }
        else
        {
            mLight.SetLightOn(false);
        }
    }
}
