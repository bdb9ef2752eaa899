using System;

public class ButtonComponent : UIComponent
{
    /// <summary>
    /// Static, so every button shares one glare timer and one click timer.
    /// </summary>
    static public float glareTimer = 0f;
    static public float clickTimer = 0f;
    // The button whose hover started the glare; only it counts the shared timer down.
    static ButtonComponent glareButton;
    public Action ButtonAction;
    public bool mouseOver = false;

    float sLerp1 = 1f;
    float sLerp2 = 1f;
    float sLerp3 = 1f;
    float sLerp4 = 1f;
    float startSize = 1f;
    float lifeTime = 0f;

    bool firstHover = false;
    bool firstAction = false;
    public float lerpSpeed = 100f;

    public ButtonComponent(uint e) : base(e)
    {
    }

    public override void Start()
    {
        lifeTime = 0f;
        startSize = transform.scale.x;
        base.Start();
    }

    public override void Update()
    {
        // Unscaled time keeps buttons responsive while the game's time scale is slowed or zero.
        lifeTime += Time.deltaTimeUnscaled;

        // If not mouse Over, reset first hover
        if (!mouseOver)
            firstHover = false;

        mouseOver = UI.isMouseOver(goId);
        // The shared click timer counts only while some button is hovered and is never reset on
        // leaving.
        if (mouseOver)
            clickTimer += Time.deltaTimeUnscaled;

        // If its a first azctiom, play glare
        if (mouseOver && !firstHover)
        {
            firstAction = true;
            firstHover = true;
        }

        // First action = glare light
        if (firstAction)
        {
            glareTimer = 0.2f;
            glareButton = this;
            Audio.Play1Shot("Sounds/SFX/UI Sounds/UI_HoverOverButton.oga");
            firstAction = false;
        }

        // Sets the glare every frame, including from buttons that are not hovered.
        if (glareButton == this)
            glareTimer = Math.Max(0f, glareTimer - Time.deltaTimeUnscaled);
        PostProcess.SetLensGlare(glareTimer);

        // Make button lerpedly bigger if mouse Over
        float sSmul = (!mouseOver) ? 1f : 1.25f;
        // Four chained lerps at halving speeds give the size change an eased, trailing feel.
        sLerp1 = MathHelper.LerpFloat(sLerp1, startSize * sSmul, Time.deltaTimeUnscaled * lerpSpeed);
        sLerp2 = MathHelper.LerpFloat(sLerp2, sLerp1, Time.deltaTimeUnscaled * lerpSpeed / 2);
        sLerp3 = MathHelper.LerpFloat(sLerp3, sLerp2, Time.deltaTimeUnscaled * lerpSpeed / 4);
        sLerp4 = MathHelper.LerpFloat(sLerp4, sLerp3, Time.deltaTimeUnscaled * lerpSpeed / 8);

        Vector3 s;
        s.x = sLerp4;
        s.y = sLerp4;
        s.z = 1.0f;
        transform.scale = s;

        // Button triggers
        if (transform.isActive && clickTimer > 0.25f&& lifeTime > 0.25f && mouseOver && Input.GetKeyDownTriggered(Input.KeyCode.LeftMouseButton))
        {
            clickTimer = 0f;
            Audio.Play1Shot("Sounds/SFX/UI Sounds/UI_Select.oga");
            // A null action still plays the select sound.
            ButtonAction?.Invoke();
        }
    }

    /// <summary>
    /// Purpose :   Spawns button onto the screen, 
    ///				And lets yoiu alter it's function, 
    ///				of fonts and backgrounds and lables
    /// </summary>
    /// <param name="prefabName">Prefab name.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="action">Action to intake</param>
    /// <param name="widgetText">Widget text.</param>
    /// <param name="xValue">X value/</param>
    /// <param name="yValue">Y value</param>
    static public uint SpawnButton(string prefabName, uint parent, Action action = null, string widgetText = null, float xValue = 0, float yValue = 0)
    {
        //Intantiate
        uint childId = InstantiateAsChild(parent, prefabName);

        //Widget
        UI.Widget_UpdateText(childId, 0, widgetText);

        //Component
        ButtonComponent buttonComponent = GetComponent<ButtonComponent>(childId);
        buttonComponent.ButtonAction = action;
        buttonComponent.transform.position = new Vector3(xValue, yValue);
        return childId;
    }
    /// <summary>
    /// Purpose :   Spawns button onto the screen,
    /// 			And lets yoiu alter it's function, 
    /// 			of fonts and backgrounds and lables
    /// 
    /// Can intake multiple buttons for the same text</summary>
    /// <param name="prefabName">Prefab name.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="action">Action to intake</param>
    /// <param name="widgetText">Widget text.</param>
    /// <param name="xValue">X value/</param>
    /// <param name="yValue">Y value</param>
    static public uint SpawnButton(string prefabName, uint parent, Action action = null, string[] widgetText = null, float xValue = 0, float yValue = 0)
    {
        //Intantiate
        uint childId = InstantiateAsChild(parent, prefabName);

        //Widget
        for (int i = 0; widgetText != null && i < widgetText.Length; i++)
        {
            UI.Widget_UpdateText(childId, i, widgetText[i]);
        }

        //Component
        ButtonComponent buttonComponent = GetComponent<ButtonComponent>(childId);
        buttonComponent.ButtonAction = action;
        buttonComponent.transform.position = new Vector3(xValue, yValue);
        return childId;
    }
}
