/*
 * Eases the scene's fog, directional and ambient colours toward targets set through static
 * setters, and pushes the eased values to Light each frame with alpha forced to 1. Start also
 * rebuilds a static list of the scene's light components. All state is static, so every instance
 * shares one set of targets and one speed.
 */
using System.Collections.Generic;

public class LightManager : Template
{
    public static List<LightComponentCS> mLightList = new List<LightComponentCS>();
    static float lerpSpeed = 1f;
    static Vector4 fogCurrent = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
    static Vector4 fogLerp = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
    static Vector4 directionalCurrent = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
    static Vector4 directionalLerp = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
    static Vector4 ambientCurrent = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
    static Vector4 ambientLerp = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);

    public LightManager(uint e):base(e){ }

    public override void Start() {
        mLightList.Clear();
        List<GameObject> test = GOList.GetAllGameObjectWithComponent<LightComponentCS>();
        foreach (GameObject GO in test)
            mLightList.Add(GO.GetComponent<LightComponentCS>());
    }

    public static void SetSpeed(float speed)
    {
        lerpSpeed = speed;
    }

    public static void SetFog(Vector4 col)
    {
        fogCurrent = col;
    }

    public static void SetAmbient(Vector4 col)
    {
        ambientCurrent = col;
    }

    public static void SetDirectional(Vector4 col)
    {
        directionalCurrent = col;
    }

    public override void Update() {
        // Each frame moves the fraction deltaTime·lerpSpeed of the remaining gap, e.g. 1/60 at
        // speed 1 and 60 fps, so colours approach the target gradually rather than jumping.
        fogLerp = MathHelper.Lerp(fogLerp, fogCurrent, Time.deltaTime * lerpSpeed);
        directionalLerp = MathHelper.Lerp(directionalLerp, directionalCurrent, Time.deltaTime * lerpSpeed);
        ambientLerp = MathHelper.Lerp(ambientLerp, ambientCurrent, Time.deltaTime * lerpSpeed);

        Light.SetDirectionalColor(new Vector4(directionalLerp.x, directionalLerp.y, directionalLerp.z, 1));
        Light.SetAmbientColor(new Vector4(ambientLerp.x, ambientLerp.y, ambientLerp.z, 1));
        Light.SetFogColor(new Vector4(fogLerp.x, fogLerp.y, fogLerp.z, 1));
    }
}
