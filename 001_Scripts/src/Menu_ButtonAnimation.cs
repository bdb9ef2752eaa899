/// <summary>
/// Each frame sets a target of 8.5 while the mouse is over this object and -3.0 otherwise, then
/// chains three eased values: the first follows the target at LerpSpeed, the second follows the
/// first at half that speed, and the third follows the second at a quarter.
/// </summary>
public class Menu_ButtonAnimation : Template
{
    private float animationLerpTarget = 0.0f;
    private float targetLerp1 = 14.5f;
    private float targetLerp2 = 14.5f;
    private float targetLerp3 = 14.5f;
    public float LerpSpeed = 25.0f;

    public Menu_ButtonAnimation(uint e)
    : base(e)
    {
    }

    public override void Start()
    {
        
    }

    public override void Update()
    {
        animationLerpTarget = UI.isMouseOver(goId) ? 8.5f : -3.0f;

        targetLerp1 = MathHelper.LerpFloat(targetLerp1, animationLerpTarget, Time.deltaTime * LerpSpeed);
        targetLerp2 = MathHelper.LerpFloat(targetLerp2, targetLerp1, Time.deltaTime * LerpSpeed/2.0f);
        targetLerp3 = MathHelper.LerpFloat(targetLerp3, targetLerp2, Time.deltaTime * LerpSpeed/4.0f);
    }
}
