/// <summary>
/// A pickup that is thrown outward from a spawn point on a random arc and, once landed, homes in on
/// a player and heals it. Initialize supplies the spawn position, ground height and heal target
/// that both states read. Update runs ThrowStateUpdate until the throw finishes, then
/// LandedStateUpdate, which accelerates toward the target, shrinks within range and destroys itself
/// on absorption.
/// </summary>
public class PickupItem : Template
{
    private const int cHealthIncrease         = 2;
    private const float cMinThrowDistance     = 1.5f;
    private const float cMaxThrowDistance     = 3f;
    private const float cMinThrowHeight       = 1f;
    private const float cMaxThrowHeight       = 2.5f;
    private const float cMinThrowDuration     = 0.4f;
    private const float cMaxThrowDuration     = 0.8f;
    private const float cLandedLerpRamp       = 10f;
    /// <summary>
    /// Squared distances: 0.49 means within 0.7 units for absorption, and 1.0 means within 1 unit
    /// for shrinking to start.
    /// </summary>
    private const float cAbsorbSqrDistance    = 0.49f;
    private const float cShrinkSqrDistance     = 1.0f;

    public Vector3 mScale;
    
    private Vector3 mThrowStartPos;
    private Vector3 mThrowEndDelta;
    private float mThrowHeight;
    private float mThrowProgress;
    private float mThrowDuration;

    private bool mHasLanded;
    private Vector3 mLandedCurrentPos;
    private float mLandedCurrentLerp;
    private float mLandedCurrentLerpSpeed;

    private float mPosZ;

    private PlayerControllerComponent mHealTarget;

    public PickupItem(uint e):base(e){ }

    public void Initialize(Vector3 pos, PlayerControllerComponent healTarget)
    {
        mThrowStartPos = pos;
        mPosZ = pos.z;
        mHealTarget = healTarget;
    }

    public override void Start() 
    {
        System.Random rand = new System.Random();
        // Random direction in the x–y plane, normalised, then scaled to a throw length between 1.5
        // and 3 units.
        mThrowEndDelta = new Vector3((float)(rand.NextDouble() - 0.5), 
                                     (float)(rand.NextDouble() - 0.5));
        mThrowEndDelta.Normalize();
        mThrowEndDelta *= MathHelper.Lerp(cMinThrowDistance, 
                                          cMaxThrowDistance, 
                                          (float)rand.NextDouble());
        mThrowHeight = MathHelper.Lerp(cMinThrowHeight,
                                       cMaxThrowHeight,
                                       (float)rand.NextDouble());
        mThrowProgress = 0;

        mHasLanded = false;
        mLandedCurrentLerp = 0;
        mLandedCurrentLerpSpeed = 0f;

        mThrowDuration = MathHelper.Lerp(cMinThrowDuration, cMaxThrowDuration, (float)rand.NextDouble());
    }

    public override void Update() 
    {
        if (mHasLanded)
            LandedStateUpdate();
        else
            ThrowStateUpdate();

    }

    private void LandedStateUpdate()
    {
        // With no heal target there is nothing to home towards, so the pickup stays where it landed.
        if (mHealTarget == null)
            return;
        Vector3 healTargetPos = mHealTarget.transform.globalPosition;
        float sqrDist = Vector3.GetSquaredDistance(healTargetPos, transform.globalPosition);
        
        // If we are close enough, we are absorbed
        if (sqrDist < cAbsorbSqrDistance)
        {
            Audio.Play1Shot("Sounds/SFX/UI Sounds/UI_HoverOverButton.oga");
            if(mHealTarget != null) {
                mHealTarget.HealPlayer(cHealthIncrease);
            }
            Destroy(goId);
            return;
        }
        
        // Otherwise, accelerate towards the player
        float deltaTime = Time.deltaTime;
        // The speed ramps by 10 per second and the lerp factor accumulates it, so the pull
        // strengthens over time; after 0.5 s at 60 fps the factor is about 1.3.
        mLandedCurrentLerpSpeed += deltaTime * cLandedLerpRamp;
        mLandedCurrentLerp += deltaTime * mLandedCurrentLerpSpeed;
        mLandedCurrentPos = MathHelper.Lerp(mLandedCurrentPos, 
            healTargetPos, 
            deltaTime * mLandedCurrentLerp);
        // z is pinned to the spawn height, so homing happens only in x and y.
        mLandedCurrentPos.z = mPosZ;
        transform.globalPosition = mLandedCurrentPos;
        
        // If we are close enough, start shrinking
        if (sqrDist < cShrinkSqrDistance)
        {
            // Scale falls linearly from full at squared distance 1.0 to zero at 0.49; at 0.745 it
            // is half. The distance is the one measured before this frame's move.
            transform.scale =
                mScale * ((sqrDist - cAbsorbSqrDistance) / (cShrinkSqrDistance - cAbsorbSqrDistance));
        }
        else
            transform.scale = mScale;
    }

    private void ThrowStateUpdate()
    {
        mThrowProgress += Time.deltaTime;
        float t = mThrowProgress / mThrowDuration;
        
        if (t < 0.5f)
        {
            // Grows from zero to full scale over the first half of the throw, e.g. t = 0.25 gives
            // half scale.
            transform.scale = mScale * (t * 2);
        }
        else
            transform.scale = mScale;

        if (t >= 1)
        {
            // Snaps to the exact end point, which also becomes the starting point for homing.
            mLandedCurrentPos = mThrowStartPos + mThrowEndDelta;
            mLandedCurrentPos.z = mPosZ;
            transform.globalPosition = mLandedCurrentPos;
            mHasLanded = true;
        }
        else
        {
            Vector3 newPos = mThrowStartPos + (KinematicNormDistance(t) * mThrowEndDelta);
            newPos.z = mPosZ + (KinematicNormHeight(t) * mThrowHeight);
            transform.globalPosition = newPos;
        }
    }

    /// <summary>
    /// Parabola 4(t − t²) is 0 at both ends and peaks at 1 when t = 0.5, so mThrowHeight is the
    /// apex above mPosZ.
    /// </summary>
    private float KinematicNormHeight(float t)
    {
        return 4f * ((t) - (t * t));
    }

    /// <summary>
    /// Ease-out 2t − t² goes from 0 to 1 with zero slope at the end, so horizontal motion slows to
    /// a stop; t = 0.5 gives 0.75.
    /// </summary>
    private float KinematicNormDistance(float t)
    {
        return (2f * t) - (t * t);
    }

}
