/// <summary>
/// Lets other scripts drive its entity's animator: each public method forwards to an inherited call
/// that sets a condition, restarts the animation, reads the state or fetches an anchor; Start
/// caches the parent object.
/// </summary>
public class AnimatorAccessComponent : Template
{
    GameObject parent;
    bool active = true;

    public AnimatorAccessComponent(uint e) : base(e) { }

    public override void Start()
    {
        parent = GOList.GetGo(transform.GetParent());
    }

    public override void Update()
    {
    }

    public void SetValue(string condition, bool value)
    {
        SetAnimatorValue(condition, value);
    }

    public void RestartAnimation()
    {
        RestartAnimatorAnimation();
    }

    public string GetState()
    {
        return GetAnimatorState();
    }

    public TextureAnchor GetAnchor(uint anchorIndex)
    {
        return GetAnimatorAnchor(anchorIndex);
    }
}
