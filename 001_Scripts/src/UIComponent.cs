
/// <summary>
/// A component that helps with UI movement.
/// </summary>
public class UIComponent : Template
{
    /// <summary>
    /// Shared by every UIComponent because it is static. Each Update clears it and rebuilds it from
    /// the keys, so it only holds the current frame's offset.
    /// </summary>
    public static Vector2 velocity = new Vector2(0.0f, 0.0f);
    public Vector3 initPos, startPos;
    private Vector3 finalPos;
    private GameObject parent;

    public float LerpSpeed = 16.0f;
    public float speed = 5.0f;

    /// <summary>
    /// Three four-stage smoothing chains, for x, y and x scale. Start overwrites these seeds before
    /// the first Update reads them.
    /// </summary>
    private float targetxLerp1 = 14.5f,
                  targetxLerp2 = 14.5f,
                  targetxLerp3 = 14.5f,
                  targetxLerp4 = 14.5f,
                  targetyLerp1 = 14.5f,
                  targetyLerp2 = 14.5f,
                  targetyLerp3 = 14.5f,
                  targetyLerp4 = 14.5f,
                  scaleLerp1 = 14.5f,
                  scaleLerp2 = 14.5f,
                  scaleLerp3 = 14.5f,
                  scaleLerp4 = 14.5f;

    /// <summary>
    /// Multiplier applied to the starting x scale while any movement key registers. ScaleDefault
    /// applies otherwise.
    /// </summary>
    private float ScaleZoomed = 1.5f;
    public float ScaleDefault = 1.0f;
    private float initScale = 1.0f;

    public float moveAmount = 0.03f;

    private bool active = true;

    public UIComponent(uint e) : base(e) { }

    public override void Start()
    {

        // initPos is the rest point the x and y chains pull toward each frame, so it must be
        // captured before the chains are seeded from it.
        startPos = transform.position;
        initScale = transform.scale.x;
        initPos = transform.position;
        finalPos = initPos;
        // Seeding every stage with the current values makes the element start at rest instead of
        // sliding in from the field defaults.
        targetxLerp1 = targetxLerp2 = targetxLerp3 = targetxLerp4 = initPos.x;
        targetyLerp1 = targetyLerp2 = targetyLerp3 = targetyLerp4 = initPos.y;
        scaleLerp1 = scaleLerp2 = scaleLerp3 = scaleLerp4 = transform.scale.x;
        parent = GOList.GetGo(transform.GetParent());
    }

    public override void Update()
    {
        //Test for keypress and set velocity accordingly.
        velocity.Zero();
        // Records whether any of the four keys registered this frame, which selects the zoomed
        // scale.
        bool test = false;
        if (Input.GetKeyDown(Input.KeyCode.W))
        {
            // Each key adds moveAmount along its own direction, so with two keys held the offset
            // is the sum of both, for example 0.03 along each of two axes.
            velocity += Vector2.UP * moveAmount;
            test = true;
        }
        if (Input.GetKeyDown(Input.KeyCode.S))
        {
            velocity += Vector2.DOWN * moveAmount;
            test = true;
        }
        if (Input.GetKeyDown(Input.KeyCode.D))
        {
            velocity += Vector2.RIGHT * moveAmount;
            test = true;
        }
        if (Input.GetKeyDown(Input.KeyCode.A))
        {
            velocity += Vector2.LEFT * moveAmount;
            test = true;
        }

        //Do some math with the floats up in here.
        targetxLerp1 = MathHelper.LerpFloat(targetxLerp1, initPos.x + velocity.x, Time.deltaTimeUnscaled * LerpSpeed);
        // Each stage chases the one before it at half the previous rate: with LerpSpeed 16 the
        // factors are 16, 8, 4 and 2 times the unscaled frame time. Stage 4 therefore trails and
        // settles last, giving an eased follow that ignores time scaling.
        targetxLerp2 = MathHelper.LerpFloat(targetxLerp2, targetxLerp1, Time.deltaTimeUnscaled * LerpSpeed / 2.0f);
        targetxLerp3 = MathHelper.LerpFloat(targetxLerp3, targetxLerp2, Time.deltaTimeUnscaled * LerpSpeed / 4.0f);
        targetxLerp4 = MathHelper.LerpFloat(targetxLerp4, targetxLerp3, Time.deltaTimeUnscaled * LerpSpeed / 8.0f);
        
        targetyLerp1 = MathHelper.LerpFloat(targetyLerp1, initPos.y + velocity.y, Time.deltaTimeUnscaled * LerpSpeed);
        targetyLerp2 = MathHelper.LerpFloat(targetyLerp2, targetyLerp1, Time.deltaTimeUnscaled * LerpSpeed / 2.0f);
        targetyLerp3 = MathHelper.LerpFloat(targetyLerp3, targetyLerp2, Time.deltaTimeUnscaled * LerpSpeed / 4.0f);
        targetyLerp4 = MathHelper.LerpFloat(targetyLerp4, targetyLerp3, Time.deltaTimeUnscaled * LerpSpeed / 8.0f);
        
        // Only the x scale is driven. With the defaults the target is initScale times 1.5 while a
        // key registers and initScale otherwise, so a starting scale of 1.0 becomes 1.5.
        float targetScale = !test ? ScaleDefault : ScaleZoomed;
        scaleLerp1 = MathHelper.LerpFloat(scaleLerp1, initScale * targetScale, Time.deltaTimeUnscaled * LerpSpeed);
        scaleLerp2 = MathHelper.LerpFloat(scaleLerp2, scaleLerp1, Time.deltaTimeUnscaled * LerpSpeed / 2.0f);
        scaleLerp3 = MathHelper.LerpFloat(scaleLerp3, scaleLerp2, Time.deltaTimeUnscaled * LerpSpeed / 4.0f);
        scaleLerp4 = MathHelper.LerpFloat(scaleLerp4, scaleLerp3, Time.deltaTimeUnscaled * LerpSpeed / 8.0f);

        // Only the last stage of each chain reaches the transform, and z is pinned to 1.0 whatever
        // the starting z was.
        finalPos.x = targetxLerp4;
        finalPos.y = targetyLerp4;
        finalPos.z = 1.0f;

        Vector3 targetScaleVec;
        targetScaleVec.x = scaleLerp4;
        // y and z scale are copied through unchanged, so only the width pulses.
        targetScaleVec.y = transform.scale.y;
        targetScaleVec.z = transform.scale.z;

        transform.position = finalPos;
        transform.scale = targetScaleVec;
    }
}
