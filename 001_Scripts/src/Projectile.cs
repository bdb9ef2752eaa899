/// <summary>
/// Animates a stretching grab toward targetTrans in four phases: prep, att, wait and ret. Update
/// hands each phase flag to the next when timer passes that phase's limit. Init must run first,
/// because it spawns the pincer prefab and reads the target's Component_Enemy. Each frame this
/// object circles oriPos facing the target and is scaled along the parent-to-target length, while
/// the shader's mode and cut uniforms animate. A damaged hit skips wait, ret drags the target back
/// toward the parent, and once all flags are false the object deactivates.
/// </summary>
internal class Projectile : Template
{
    private string PincerPrefabName = "Instances/Pincer";
    private Transform pincerTrans;

    public Transform targetTrans;
    public Transform parentTrans;
    public bool damaged = false;
    /// <summary>
    /// Phase lengths in seconds, compared against timer, which Update advances by Time.deltaTime
    /// and resets at each phase change; wait lasts waitTime plus waitStall, 0.4 s with these
    /// defaults.
    /// </summary>
    public float prepTime = 0.02f;
    public float attackTime = 22.5f;
    public float waitTime = 0.3f;
    public float waitStall = 0.1f;
    public float returnTime = 1f;
    private float clawLerp = 1.5f;
    private float clawLerpTarget = 0.0f;

    public float timer = 0.0f;
    /// <summary>
    /// Set by SetSeed; in the attack phase it scales clawLerpTarget as mag times (5 + 10 *
    /// multiplier), so a seed of 0.5 gives mag * 10.
    /// </summary>
    private float multiplier = 0;
    
    public bool att = false;
    public bool wait = false;
    public bool ret = false;
    public bool prep = true;
    private Vector3 outOfBound;
    /// <summary>
    /// Anchor captured in Init; each frame this object is placed on an ellipse around it.
    /// </summary>
    private Vector3 oriPos = Vector3.ZERO;
    private bool other = true;
    private Component_Enemy enemyTarget;

    public System.Action flash;

    public Projectile(uint e) : base(e)
    {
    }

    public void SetSeed(float num)
    {
        multiplier = num;
    }

    public override void Start()
    {
        
    }

    /// <summary>
    /// Must run after targetTrans and parentTrans are set and before the first Update, which reads
    /// pincerTrans and enemyTarget.
    /// </summary>
    public void Init()
    {
        clawLerp = 0.0f;
        clawLerpTarget = 0.0f;
        outOfBound.x = 99999.0f;
        outOfBound.y = 99999.0f;
        outOfBound.z = 99999.0f;
        GameObject e = GOList.GetGo(targetTrans.goId);
        enemyTarget = e.GetComponent<Component_Enemy>();
        uint id = Instantiate(PincerPrefabName);
        pincerTrans = GOList.GetGo(id).transform;
        pincerTrans.position = transform.position + new Vector3(0, 0, 0.15f);
        oriPos = transform.position + new Vector3(0, 0, 0.15f);
        Audio.PlaySfx(parentTrans.goId, "PlayerAttackStart", 1, "", false);
    }

    public override void Update()
    {
        Render.SetHighlightColor(goId, new Vector4(0.4f, 1.0f, 0.0f, 1.0f));
        Render.SetHighlightColor(pincerTrans.goId, new Vector4(0.4f, 1.0f, 0.0f, 1.0f));
        Render.SetHighlightIntensity(goId, 0.6f);
        Render.SetHighlightIntensity(pincerTrans.goId, 0.6f);
        // With every phase flag false the attack is over; the object deactivates once and clears
        // enemyTarget, so later frames only return.
        if (!prep && !att && !wait && !ret)
        {
            if (enemyTarget != null)
            {
                enemyTarget = null;
                transform.isActive = false;
            }
            return;
        }

        timer += Time.deltaTime;

        // Length and angle follow the parent-to-target line, except in wait, where they are
        // measured to the pincer left at the extended tip.
        Vector3 totalVec = targetTrans.position - parentTrans.position;
        if (wait)
        {
            totalVec = pincerTrans.position - parentTrans.position;
        }

        Vector3 vec = totalVec;
        vec.Normalize();
        float mag;
        mag = new Vector2(totalVec).GetMagnitude();
        float oriMag;
        oriMag = new Vector2(totalVec).GetMagnitude();
        float deg = MathHelper.AngleDeg(totalVec, new Vector3(1, 0, 0));
        // Degrees to radians, for example 90 deg gives about 1.5708.
        float rad = deg * MathHelper.DegToRad;
        // Offsets 1.2 in x and 0.9 in y around oriPos along the aim angle; at deg 0 the offset is
        // (1.2, 0, 0).
        transform.position = oriPos + new Vector3(1.2f * (float)System.Math.Cos(rad), 1.2f * (float)System.Math.Sin(rad) * 0.75f, 0);
        transform.rotation = pincerTrans.rotation = new Vector3(0, 0, deg);
        if (prep)
        {
            transform.rotation = new Vector3(0, 0, deg);
            // Scale x and y are divided by the parent's scale; with mag 10 and parent scale x 2,
            // scale x is 10 * 0.2 / 2 = 1.
            transform.scale = new Vector3((mag * 0.2f) / parentTrans.scale.x, 0.25f / parentTrans.scale.y, 0.1f);
            float amt = MathHelper.Lerp(0, 4.0f, timer / prepTime);
            Material.UpdateUniform(goId, 0, "mode", 1);
            Material.UpdateUniform(goId, 0, "cut", amt);
            if (timer > prepTime)
            {
                timer = 0;
                prep = false;
                att = true;
            }
        }
        else if (att)
        {
            // The extension grows linearly with time: a full length of 10 at timer 11.25 of 22.5
            // gives mag 5.
            mag = MathHelper.Lerp(0, mag, timer / attackTime);
            if (other)
            {
                // Cut falls from 3 to 0 as the extension reaches 30% of the full length; oriMag 10
                // and mag 1.5 give 1.5.
                float amt = MathHelper.Lerp(3.0f, 0, (mag / (oriMag * 0.3f)));
                Material.UpdateUniform(goId, 0, "mode", 1);
                Material.UpdateUniform(goId, 0, "cut", amt);
            }
            clawLerpTarget = mag * (5 + (10 * multiplier));
            transform.rotation = new Vector3(0, 0, deg);
            transform.scale = new Vector3(mag / parentTrans.scale.x, 0.25f / parentTrans.scale.y, 0.1f);
            pincerTrans.position = parentTrans.position + (mag + 1.1f) * vec + new Vector3(0, 0, transform.position.z);
            pincerTrans.rotation = new Vector3(0, 0, deg);
            if (timer > attackTime)
            {
                Vector3 color = new Vector3();
                color.x = 1.0f;
                color.y = 0.15f;
                color.z = 0.0f;
                // A damaged hit sets glare to 0.775 and skips the screenshake and paint; otherwise
                // glare is 0.175.
                PlayerControllerComponent.glareAmount = damaged ? 0.775f : 0.175f;
                if (!damaged) CameraControllerComponent.AddScreenshake(2);
                if (!damaged) Render.PaintArea(targetTrans.position, color * 3, 9.5f);
                InstantiateAsChild(targetTrans.goId, "Instances/Boom Particle");
                timer = 0;
                att = false;
                wait = true;

                // A damaged hit skips wait and goes straight to ret, and damaged is cleared for
                // the next attack.
                if (damaged)
                {
                    uint inst = Instantiate("Instances/LightFX");
                    Transform mytrans = GOList.GetGo(inst).transform;
                    mytrans.position = pincerTrans.globalPosition + new Vector3(0f, 0f, 1f);

                    wait = false;
                    ret = true;
                    damaged = false;
                    Audio.PlaySfx(targetTrans.goId, "PlayerAttackHit", 1, "", false);
                }

                if (enemyTarget != null)
                {
                    Audio.PlaySfx(targetTrans.goId, "EHScream", 1, "", false);
                }
            }
        }
        else if (wait)
        {
            if (other)
            {
                // CosCurve starts at 0 and peaks near 1.86 when x is 1/6, that is after 0.02 s
                // with the default waitTime of 0.3.
                float amt = CosCurve(timer / (waitTime * 0.4f), 2.2f);
                Material.UpdateUniform(goId, 0, "mode", 0);
                Material.UpdateUniform(goId, 0, "cut", amt);
            }
            clawLerpTarget = 0.1f;
            transform.scale = new Vector3((mag - 1.2f) / parentTrans.scale.x, 0.25f / parentTrans.scale.y, 0.1f);
            if (timer > waitTime + waitStall)
            {
                clawLerpTarget = 0.1f;
                timer = 0;
                wait = false;
                ret = true;
                Audio.PlaySfx(targetTrans.goId, "PlayerAttackRetract", 1, "", false);
            }
        }
        else if (ret)
        {
            if (other)
            {
                float amt = MathHelper.Lerp(-1.5f, 0, timer / returnTime);
                Material.UpdateUniform(goId, 0, "mode", 1);
                Material.UpdateUniform(goId, 0, "cut", amt);
            }
            // Retraction runs only while the length is above about 2; dividing totalVec by its 2D
            // length and multiplying by the shrunk mag gives the new offset.
            if (System.Math.Abs(mag) > 2.0001f)
            {
                totalVec = totalVec / mag;
                // The length is re-measured every frame, so each frame removes the fraction
                // timer/returnTime: a length of 10 at t 0.1 becomes 9.
                mag = MathHelper.Lerp(mag, 0.0f, timer / returnTime);
                transform.rotation = new Vector3(0, 0, deg);
                transform.scale = new Vector3(mag / parentTrans.scale.x, 0.25f / parentTrans.scale.y, 0.1f);
                targetTrans.position = parentTrans.position + totalVec * mag;
                pincerTrans.position = parentTrans.position + mag * vec + new Vector3(0, 0, 0.15f);
            }
            if (timer > returnTime || mag < 0.2f)
            {
                timer = 0;
                ret = false;
            }
            // Below 2.1 both parts are hidden by zero scale, which covers the band where the
            // retraction above stops near 2.
            if (mag < 2.1f)
            {
                transform.scale = new Vector3(0, 0, 0);
                pincerTrans.scale = new Vector3(0, 0, 0);
            }
        }

        if (!other)
        {
            // Frame-rate based easing: each frame closes deltaTime * 15 of the gap, a quarter at
            // 60 fps.
            clawLerp = MathHelper.Lerp(clawLerp, clawLerpTarget, Time.deltaTime * 15);
            Material.UpdateCutOff(goId, 0, clawLerp);
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.15f);
        }
    }

    /// <summary>
    /// Damped sine: amplitude * e^-x * sin(3*pi*x), since a cosine shifted by pi/2 equals a sine;
    /// it is 0 at x = 0 and crosses 0 every third of a unit.
    /// </summary>
    float CosCurve(float x, float amplitude)
    {
        double ex = x;
        double a = amplitude;
        return (float)(a * System.Math.Exp(-ex) * System.Math.Cos((System.Math.PI * 2 * 1.5) * x - System.Math.PI * 0.5));
    }
}
