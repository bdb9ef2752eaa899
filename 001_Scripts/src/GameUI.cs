/*
 * Drives the in-game HUD each frame. Start finds its widgets by name and rescales them once from
 * the menu's scale values. Update moves the cursor, runs a timed intro in which the mission panel
 * and letterbox bars slide in and back out, and updates the tool tip, the health bar and the white
 * light flash. The static active flag switches the whole HUD between ShowUI and HideUI;
 * PanelComponent clears it during its cutscene, and while it is false the timers stop. The older
 * grab, hold and tutorial prompts run only when ShowOldTools is true, which Start resets to false.
 * Most state is fades that step by Time.deltaTime toward a target.
 */
using System;

public class GameUI : Template
{
    /// <summary>
    /// Filled by name lookups in Start and read by the per-frame methods below.
    /// </summary>
    private GameObject mouseGO, grabGO, playerGO, healthGO, healthGO2, healthBgGO, burnGO, controlsGO, attackGO, missionGO, letterBoxTopGO, letterBoxBottomGO, propEatGO, propThrowGO, propGrabGO, propTransformGO, transformGO, BlankScreen, ToolTipGO, HealthBurnGO;
    /// <summary>
    /// The player's PlayerControllerComponent, taken from playerGO in Start; it supplies Health and
    /// the nightmare and chewing checks, and it receives the flash callbacks.
    /// </summary>
    private PlayerControllerComponent pc;
    private bool tutorialShow = true;
    /// <summary>
    /// Static, so other components can switch the HUD; PanelComponent clears it at the start of its
    /// cutscene and sets it again at the end. While it is false, Update only hides the HUD and
    /// moves the cursor.
    /// </summary>
    public static bool active = true;
    /// <summary>
    /// Gates the older prompts: grab, controls, attack and the prop prompts are only activated
    /// while it is true. Start resets it to false, which overrides any value set before Start.
    /// </summary>
    public bool ShowOldTools = false;

    /// <summary>
    /// timer drives the grab prompt's bob, letterboxTimer drives the intro timeline in Update, and
    /// hideTimer counts toward tutorialTimer. All three advance only while active is true.
    /// </summary>
    private float timer = 0.0f, hideTimer = 0.0f, letterboxTimer = 0.0f;
    /// <summary>
    /// Seconds counted by hideTimer, after which tutorialShow is cleared; the default is 15.
    /// </summary>
    public float tutorialTimer = 15.0f;

    /// <summary>
    /// Cosine of timer*7 scaled to ±47.5, so one bob cycle takes about 0.9 s (2π/7).
    /// </summary>
    private float cosTimer = 0.0f;
    /// <summary>
    /// Alpha of the grab prompt, rising at 4 per second and falling at 5 per second. The checks
    /// stop stepping only once 0 or 1 is passed, so it may end slightly beyond them.
    /// </summary>
    private float grabAlphaTimer = 0.0f;
    /// <summary>
    /// grabLerpValue is the grab prompt's widget scale and chases grabLerpValueTarget at
    /// 10*deltaTime per frame. The target is 190 + cosTimer (142.5 to 237.5) while the prompt is
    /// wanted, and 0 otherwise.
    /// </summary>
    private float grabLerpValue = 0.0f, grabLerpValueTarget = 0.0f;
    private bool grabAlphaEnabled = false;
    /// <summary>
    /// Screen position of the aimed prop on the previous frame, used to detect a jump to a
    /// different prop.
    /// </summary>
    private Vector3 grabLastPos = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Off-screen rest points for the intro panel: moveUp for the top bar, moveDown for the mission
    /// text and the bottom bar.
    /// </summary>
    Vector3 moveUp = new Vector3(0.5f, 2.0f, 3.0f), moveDown = new Vector3(0.5f, -2.0f, 3.0f);

    /// <summary>
    /// HealthLerp, from 0 to 1, blends the health bar's scale from 0.75 to 1.2; it grows in
    /// nightmare and shrinks otherwise.
    /// </summary>
    private float HealthLerp = 0.0f;
    /// <summary>
    /// Trailing health value for the damage bar: it falls at 4.8 per second toward pc.Health and
    /// snaps up when health rises.
    /// </summary>
    private float DmgHealthLerp = 0.0f;
    /// <summary>
    /// BurnLerp is the burn target from health (0.35 at 0 health, 1.0 at 100). BurnLerpAmt chases
    /// it and is the cutoff written to HealthBurnGO.
    /// </summary>
    private float BurnLerp = 0.0f;
    private float BurnLerpAmt = 0.0f;
    /// <summary>
    /// Colour of the current-health widget above 20 health; weakHealthC replaces it at 20 or below.
    /// Each channel is a 0–255 value divided by 255.
    /// </summary>
    private Vector4 normalHealthC = new Vector4(22.0f / 255.0f, 215.0f / 255.0f, 44.0f / 255.0f, 1.0f);
    private Vector4 weakHealthC = new Vector4(215.0f / 255.0f, 87.0f / 255.0f, 22.0f / 255.0f, 1.0f);

    /// <summary>
    /// White at 0.8 alpha, set on BlankScreen when a flash starts; the alpha actually shown comes
    /// from FlashUpdate.
    /// </summary>
    private Vector4 flashColour = new Vector4(1.0f, 1.0f, 1.0f, 0.8f);
    /// <summary>
    /// Counts down from flashCD (0.8 s) at flashMultiplier per second. flashIntensity is the peak
    /// alpha, 0.6 or 0.4 depending on which flash started it.
    /// </summary>
    private float flashTimer = 0.0f;
    private float flashCD = 0.8f;
    private float flashIntensity = 0.6f;
    private float flashMultiplier = 1.0f;

    /// <summary>
    /// Set on the first active frame so the spider transition starts only once.
    /// </summary>
    private bool intro = false;

    // Tool tip lerps
    private float tta1 = 0.0f;
    /// <summary>
    /// Fade amounts from 0 to 1 for tool tip widgets 0 and 1. ttGrab records whether the last
    /// nightmare frame was holding, so a switch between holding and not holding restarts both fades
    /// from 0.
    /// </summary>
    private float tta2 = 0.0f;
    private bool ttGrab = false;

    public GameUI(uint entity) : base(entity) { }

    public override void Start()
    {
        // Resets the timers and flags each time the component starts, before the widgets are
        // looked up again.
        cosTimer = 0.0f;
        timer = 0.0f;
        letterboxTimer = 0.0f;
        grabAlphaEnabled = false;
        grabAlphaTimer = 0.0f;
        tutorialShow = true;
        ShowOldTools = false;

        // If any lookup or call in this block throws, the exception is printed and the rest of the
        // block is skipped, so later steps such as AssignFlash may not run. Start still continues
        // after the catch.
        try
        {
            transformGO = GOList.FindGameObjectName("TransformHud");
            missionGO = GOList.FindGameObjectName("mission");
            letterBoxBottomGO = GOList.FindGameObjectName("panelBottom");
            letterBoxTopGO = GOList.FindGameObjectName("panelTop");
            grabGO = GOList.FindGameObjectName("grab");
            burnGO = GOList.FindGameObjectName("burn");
            mouseGO = GOList.FindGameObjectName("mouse");
            playerGO = GOList.FindGameObjectName("Player");
            healthGO = GOList.FindGameObjectName("healthFull");
            healthGO2 = GOList.FindGameObjectName("HealthBarPlaceHolder");
            healthBgGO = GOList.FindGameObjectName("health");
            controlsGO = GOList.FindGameObjectName("controls");
            attackGO = GOList.FindGameObjectName("attack");
            propEatGO = GOList.FindGameObjectName("propEat");
            propGrabGO = GOList.FindGameObjectName("propGrab");
            propThrowGO = GOList.FindGameObjectName("propThrow");
            propTransformGO = GOList.FindGameObjectName("propTransform");
            BlankScreen = GOList.FindGameObjectName("BlankScreen");
            ToolTipGO = GOList.FindGameObjectName("GameUI_ToolTip");
            HealthBurnGO = GOList.FindGameObjectName("Transform_HealthBurn");

            // Needs playerGO; pc is read every frame by ToolTip and HealthBarUpdate.
            pc = playerGO.GetComponent<PlayerControllerComponent>();
            // Snaps the intro panel off-screen so that ShowPanel slides it in from there.
            ForceHidePanel();
            ForceHideTutorialUI();

            // BlankScreen stays transparent until a flash.
            UI.SetAlpha(BlankScreen.goId, 0, 0.0f);

            // Passes both flash methods to the player controller as delegates; each one resets the
            // flash fields that FlashUpdate then fades out.
            pc.AssignFlash(this.InLightFlash, this.InLightFlash2);
        }
        catch ( Exception e )
        {
           Console.WriteLine( e );
        }

        // ShowOldTools was reset to false above, so this hides the old tutorial prompts again even
        // if the try block stopped before its own call.
        if ( !ShowOldTools )
        {
            ForceHideTutorialUI();
        }
        // Runs once: each call multiplies the current widget sizes again, so a second call would
        // compound the scaling.
        ScaleUI();
        // Starts the damage trail full, so it drains from 100 to the current health; at 60 health
        // this takes 40/4.8 ≈ 8.3 s.
        DmgHealthLerp = 100.0f;
    }

    public override void Update()
    {
        // The cursor follows the mouse even while the HUD is hidden, and HideUI keeps it active.
        if ( mouseGO != null ) 
        {
            mouseGO.transform.position = new Vector3( Input.GetMousePosNDC() );
        }
        if ( !active )
        {
            // Timers are not advanced on this branch, so the intro timeline pauses while the HUD
            // is hidden.
            HideUI();
        }
        else
        {
            // Called every active frame and re-enables healthGO. ShowPanel, later in the same
            // frame, turns it off again during the first 4.5 s, so this order keeps the health bar
            // hidden while the panel is up.
            ShowUI();
            timer += Time.deltaTime;
            letterboxTimer += Time.deltaTime;

            if ( !intro )
            {
                intro = true;
                // EmptyFunction is passed as a no-op completion callback.
                SpiderTransitionEnd.StartTransitionTo(this.goId, EmptyFunction);
            }

            // Panel
            if (letterBoxBottomGO != null && letterBoxTopGO != null && missionGO != null)
            {
                // Intro timeline on letterboxTimer, with exclusive bounds: the tutorial is hidden
                // at 0.25–0.5 s, the panel slides in until 4.5 s and out from 4.5 to 6.7 s, and
                // the tutorial is hidden again at 9.5–9.7 s. After 6.7 s nothing moves the panel,
                // so it stays where the last HidePanel step left it.
                if (letterboxTimer > 0.25f && letterboxTimer < 0.5f)
                {
                    HideTutorialUI();
                }
                if (letterboxTimer > 0.0f && letterboxTimer < 4.5f)
                {
                    ShowPanel();
                }
                if (letterboxTimer > 4.5f && letterboxTimer < 6.7f)
                {
                    HidePanel();
                    if(ShowOldTools)
                    {
                        // The old tutorial prompts come back during the slide-out only when
                        // ShowOldTools is set.
                        ShowTutorialUI();
                    }
                }
                if (letterboxTimer > 9.5f && letterboxTimer < 9.7f)
                {
                    HideTutorialUI();
                }
            }

            // The tool tip and the health bar update on every active frame, unlike the old prompts
            // below.
            ToolTip();
            HealthBarUpdate();

            // The old grab prompt block needs all these objects and ShowOldTools. Otherwise none
            // of it runs, and hideTimer does not advance either.
            if (playerGO != null && grabGO != null && healthGO != null && healthBgGO != null && controlsGO != null && attackGO != null && ShowOldTools)
            {
                cosTimer = (float)Math.Cos(timer * 7.0f) * 47.5f;

                // Moves a 10*deltaTime share toward last frame's target; the target for the next
                // frame is set just after.
                grabLerpValue = MathHelper.LerpFloat(grabLerpValue, grabLerpValueTarget, Time.deltaTime * 10.0f);
                if (grabAlphaEnabled)
                    grabLerpValueTarget = 190.0f + cosTimer;
                else
                    grabLerpValueTarget = 0.0f;

                // HoldUI places the prop prompts; the code below handles the grab prompt widget
                // itself.
                HoldUI();

                //Grab
                if ( PlayerControllerComponent.AimedObject && !PlayerControllerComponent.GrabbingObject )
                {
                    // Aiming but not grabbing: the prompt follows the aimed prop.
                    grabAlphaEnabled = true;
                    Vector3 screenPos = UI.ScreenPosFromEntity(PlayerControllerComponent.PropAimed.goId);
                    // A jump of more than 0.325 screen units since the last frame means the aim
                    // moved to another object. The prompt is then snapped there instead of sliding
                    // across the screen.
                    if((screenPos - grabLastPos).GetMagnitude() > 0.325f)
                        grabGO.transform.position = new Vector3(screenPos.x, screenPos.y, 1.0f);
                    // Then the prompt is eased toward a point 0.105 above the prop at 5*deltaTime.
                    Vector3 posLerped = MathHelper.Lerp(grabGO.transform.position, new Vector3(screenPos.x, screenPos.y + 0.105f, 1.0f), Time.deltaTime * 5.0f);

                    // Clamped to 0.175–0.825 on both axes to keep the prompt inside the screen;
                    // for example, an eased y of 0.95 is held to 0.825.
                    posLerped.x = MathHelper.Clamp(posLerped.x, 0.175f, 0.825f);
                    posLerped.y = MathHelper.Clamp(posLerped.y, 0.175f, 0.825f);

                    grabGO.transform.position = posLerped;

                    // Widget 1's Min x is 0.5 for props with Component_Throwable and 0 otherwise.
                    if (Template.HasComponent<Component_Throwable>(PlayerControllerComponent.PropAimed.goId))
                    {
                        UI.Widget_SetMin(grabGO.goId, 1, new Vector2(0.5f, 0.0f));
                    }
                    else
                    {
                        UI.Widget_SetMin(grabGO.goId, 1, new Vector2(0.0f, 0.0f));
                    }

                    // Widget 4's Min x is 1/3 while aiming and 5/6 while holding; widget 3's text
                    // is cleared in both cases.
                    UI.Widget_SetMin(grabGO.goId, 4, new Vector2(1.0f / 3.0f, 0.0f));
                    UI.Widget_UpdateText(grabGO.goId, 3, "");

                    grabLastPos = screenPos;
                }
                //Held
                else if ( PlayerControllerComponent.GrabbingObject )
                {
                    // Grabbing: the prompt eases to 0.175 below the player instead of following
                    // the prop.
                    grabAlphaEnabled = true;
                    Vector3 screenPos = UI.ScreenPosFromEntity(playerGO.goId);
                    grabGO.transform.position = MathHelper.Lerp(grabGO.transform.position, new Vector3(screenPos.x, screenPos.y - 0.175f, 1.0f), Time.deltaTime * 5.0f);

                    UI.Widget_SetMin(grabGO.goId, 4, new Vector2(5.0f / 6.0f, 0.0f));
                    UI.Widget_UpdateText(grabGO.goId, 3, "");
                }
                else
                {
                    // Nothing aimed or grabbed: the prompt shrinks and fades but keeps its
                    // position.
                    grabAlphaEnabled = false;
                }

                // Widgets 1 and 3 bob by cosTimer/5 (±9.5) around 70 and 60. Widget 0 is kept 10
                // larger than widget 4.
                UI.Widget_SetPosition(grabGO.goId, 1, new Vector2(0.0f, 70.0f + cosTimer / 5.0f));
                UI.Widget_SetPosition(grabGO.goId, 3, new Vector2(0.0f, 60.0f + cosTimer / 5.0f));
                UI.Widget_SetScale(grabGO.goId, 4, new Vector2(grabLerpValue, grabLerpValue));
                UI.Widget_SetScale(grabGO.goId, 0, new Vector2(grabLerpValue + 10.0f, grabLerpValue + 10.0f));

                if (grabAlphaEnabled)
                {
                    if (grabAlphaTimer < 1.0f)
                        grabAlphaTimer += Time.deltaTime * 4.0f;
                }
                else
                {
                    if (grabAlphaTimer > 0.0f)
                        grabAlphaTimer -= Time.deltaTime * 5.0f;
                }

                UI.SetAlpha(grabGO.goId, 0, grabAlphaTimer);

                // The Y key moves the attack prompt half a screen unit up and right of the player
                // and logs the player's screen x.
                if (Input.GetKeyDown(Input.KeyCode.Y ) )
                {
                    Vector3 playerScreen = UI.ScreenPosFromEntity(playerGO.goId);
                    attackGO.transform.position = new Vector3(playerScreen.x + 0.5f, playerScreen.y + 0.5f, 1.0f);
                    Debug.Log(playerScreen.x);
                }

                hideTimer += Time.deltaTime;
                // tutorialShow is cleared once hideTimer passes tutorialTimer, which by default
                // means 15 s of frames spent in this block.
                if ( tutorialShow && hideTimer > tutorialTimer)
                {
                    tutorialShow = false;
                }
            }

            // Runs every active frame so that a flash started by the player controller fades out;
            // while the HUD is inactive the flash timer is frozen.
            FlashUpdate();
        }
    }

    /// <summary>
    /// Snaps the panel to a shown layout: mission text and bottom bar at y 0, top bar at y 1.
    /// ShowPanel, by contrast, eases the mission text to y 0.5.
    /// </summary>
    private void ForceShowPanel()
    {
        missionGO.transform.position = new Vector3(0.5f, 0.0f, 0.0f);
        letterBoxBottomGO.transform.position = new Vector3(0.5f, 0.0f, 0.0f);
        letterBoxTopGO.transform.position = new Vector3(0.5f, 1.0f, 0.0f);
    }

    /// <summary>
    /// Called every frame during the slide-in. Each call moves the panel parts a 3*deltaTime share
    /// of the way to their shown spots and hides the health bar.
    /// </summary>
    private void ShowPanel()
    {
        healthGO.transform.isActive = false;
        missionGO.transform.position = MathHelper.Lerp(missionGO.transform.position, new Vector3(0.5f, 0.5f, 0.0f), Time.deltaTime * 3.0f);
        // Mission alpha follows its height: the ratio is 0 at y 0.25 and 1 at y 0.49; for example,
        // y 0.37 gives 0.5.
        float alph = MathHelper.Lerp(0.0f, 1.0f, (missionGO.transform.position.y - 0.25f) / 0.24f);
        UI.SetAlpha(missionGO.goId, 0, alph);
        UI.SetAlpha(missionGO.goId, 1, alph);
            
        letterBoxBottomGO.transform.position = MathHelper.Lerp(letterBoxBottomGO.transform.position, new Vector3(0.5f, 0.0f, 0.0f), Time.deltaTime * 3.0f);
        letterBoxTopGO.transform.position = MathHelper.Lerp(letterBoxTopGO.transform.position, new Vector3(0.5f, 1.0f, 0.0f), Time.deltaTime * 3.0f);
    }

    /// <summary>
    /// Slide-out counterpart of ShowPanel: it moves toward moveDown and moveUp at deltaTime/3, nine
    /// times slower than ShowPanel, and shows the health bar again. The mission text fades as it
    /// drops below y 0.49.
    /// </summary>
    private void HidePanel()
    {
        healthGO.transform.isActive = true;
        missionGO.transform.position = MathHelper.Lerp(missionGO.transform.position, moveDown, Time.deltaTime / 3.0f);
        float alph = MathHelper.Lerp(0.0f, 1.0f, (missionGO.transform.position.y - 0.25f) / 0.24f);
        UI.SetAlpha(missionGO.goId, 0, alph);
        UI.SetAlpha(missionGO.goId, 1, alph);
        letterBoxBottomGO.transform.position = MathHelper.Lerp(letterBoxBottomGO.transform.position, moveDown, Time.deltaTime / 3.0f);
        letterBoxTopGO.transform.position = MathHelper.Lerp(letterBoxTopGO.transform.position, moveUp, Time.deltaTime / 3.0f);
    }

    /// <summary>
    /// Hides every HUD object except the cursor; Update calls it on every frame while active is
    /// false.
    /// </summary>
    public void HideUI()
    {
        transformGO.transform.isActive = false;
        mouseGO.transform.isActive = true;
        grabGO.transform.isActive = false;
        healthGO.transform.isActive = false;
        healthGO2.transform.isActive = false;
        healthBgGO.transform.isActive = false;
        burnGO.transform.isActive = false;
        controlsGO.transform.isActive = false;
        attackGO.transform.isActive = false;
        missionGO.transform.isActive = false;
        letterBoxTopGO.transform.isActive = false;
        letterBoxBottomGO.transform.isActive = false;
        propTransformGO.transform.isActive = false;
        ToolTipGO.transform.isActive = false;
        HealthBurnGO.transform.isActive = false;

    }
    /// <summary>
    /// Re-enables the HUD each active frame. The four old prompts are enabled only when
    /// ShowOldTools is true, and this method never turns them off itself.
    /// </summary>
    public void ShowUI()
    {
        mouseGO.transform.isActive = true;
        transformGO.transform.isActive = true;
        healthGO.transform.isActive = true;
        healthGO2.transform.isActive = true;
        healthBgGO.transform.isActive = true;
        burnGO.transform.isActive = true;
        missionGO.transform.isActive = true;
        letterBoxTopGO.transform.isActive = true;
        letterBoxBottomGO.transform.isActive = true;
        ToolTipGO.transform.isActive = true;
        HealthBurnGO.transform.isActive = true;
        if (ShowOldTools)
        {
            grabGO.transform.isActive = true;
            controlsGO.transform.isActive = true;
            attackGO.transform.isActive = true;
            propTransformGO.transform.isActive = true;
        }
    }

    /// <summary>
    /// Instant version of the slide-out's resting points, used in Start so that the intro slides in
    /// from off-screen.
    /// </summary>
    private void ForceHidePanel()
    {
        missionGO.transform.position = moveDown;
        letterBoxBottomGO.transform.position = moveDown;
        letterBoxTopGO.transform.position = moveUp;
    }

    private void ForceHideTutorialUI()
    {
        // Deactivates the old tutorial and prop prompts and parks controls and attack at y 2,
        // above the 0–1 range the panel uses.
        Vector3 pos = new Vector3(0.5f, 2.0f, 0.0f);
        controlsGO.transform.isActive = false;
        attackGO.transform.isActive = false;
        grabGO.transform.isActive = false;
        transformGO.transform.isActive = false;
        propTransformGO.transform.isActive = false;
        propGrabGO.transform.isActive = false;
        propEatGO.transform.isActive = false;
        propThrowGO.transform.isActive = false;
        if (controlsGO != null)
            controlsGO.transform.position = pos;
        if (attackGO != null)
            attackGO.transform.position = pos;
    }

    private void HideTutorialUI()
    {
        // Unlike ForceHideTutorialUI, this only changes each UIComponent's initPos to y 2 and
        // leaves the objects active.
        Vector3 pos = new Vector3(0.5f, 2.0f, 0.0f);
        if (controlsGO != null)
            controlsGO.GetComponent<UIComponent>().initPos = pos;
        if (attackGO != null)
            attackGO.GetComponent<UIComponent>().initPos = pos;
    }

    private void HoldUI()
    {
        // Aiming without holding: the grab prompt eases to 0.1 left of and 0.075 below the aimed
        // prop at 6*deltaTime. It is moved even while ShowOldTools keeps it hidden.
        if ( PlayerControllerComponent.AimedObject && !PlayerControllerComponent.HoldingObject )
        {
            Vector3 screenPos = UI.ScreenPosFromEntity(PlayerControllerComponent.PropAimed.goId);
            if ( ShowOldTools)
                propGrabGO.transform.isActive = true;
            propGrabGO.transform.position = MathHelper.Lerp(propGrabGO.transform.position, screenPos + new Vector3(-0.1f, -0.075f, 0.0f), Time.deltaTime * 6.0f);
        }
        else
        {
            // The transform prompt follows the player only in Shade, the form it transforms from.
            if (PlayerControllerComponent.GetCurrState() == ePlayerState.Shade)
            {
                // Eases at 2*deltaTime, slower than the other prompts, to 0.1 left of and below
                // the player.
                Vector3 playerScreen = UI.ScreenPosFromEntity(playerGO.goId);
                propTransformGO.transform.position = MathHelper.Lerp(propTransformGO.transform.position, playerScreen + new Vector3(-0.1f, -0.1f, 0.0f), Time.deltaTime * 2.0f);
                if (ShowOldTools)
                {
                    propTransformGO.transform.isActive = true;
                }
            }
            else
            {
                propTransformGO.transform.isActive = false;
            }

            // Holding: an enemy gets both the eat and the throw prompts, anything else only the
            // throw prompt. The eat prompt sits 0.1 left and the throw prompt 0.1 right of the
            // held prop.
            if (PlayerControllerComponent.HoldingObject)
            {
                Vector3 screenObjPos = UI.ScreenPosFromEntity(PlayerControllerComponent.PropHeld.goId);

                if (PlayerControllerComponent.PropHeld.HasComponent < Component_Enemy >())
                {
                    propEatGO.transform.isActive = true;
                    propThrowGO.transform.isActive = true;
                    propGrabGO.transform.isActive = false;
                } else
                {
                    propGrabGO.transform.isActive = false;
                    propThrowGO.transform.isActive = true;
                }
                propEatGO.transform.position = MathHelper.Lerp(propEatGO.transform.position, screenObjPos + new Vector3(-0.1f, -0.075f, 0.0f), Time.deltaTime * 6.0f);
                propThrowGO.transform.position = MathHelper.Lerp(propThrowGO.transform.position, screenObjPos + new Vector3(0.1f, -0.075f, 0.0f), Time.deltaTime * 6.0f);
            }
            else
            {
                // Neither aiming nor holding: all three prop prompts are hidden.
                propEatGO.transform.isActive = false;
                propThrowGO.transform.isActive = false;
                propGrabGO.transform.isActive = false;
            }
        }
    }

    private void ShowTutorialUI()
    {
        // Reactivates controls and attack and sets each UIComponent's initPos back to its
        // startPos, undoing HideTutorialUI.
        controlsGO.transform.isActive = true;
        attackGO.transform.isActive = true;
        if (controlsGO != null)
            controlsGO.GetComponent<UIComponent>().initPos = controlsGO.GetComponent<UIComponent>().startPos;
        if (attackGO != null)
            attackGO.GetComponent<UIComponent>().initPos = attackGO.GetComponent<UIComponent>().startPos;
    }

    public void InLightFlash()
    {
        // Starts a strong flash: BlankScreen turns white, the timer restarts at 0.8 s so
        // FlashUpdate fades the alpha from 0.6 down to 0, and the EnterLight sound plays at the
        // player.
        UI.Widget_SetColor(BlankScreen.goId, 0, flashColour);
        flashTimer = flashCD;
        flashIntensity = 0.6f;
        flashMultiplier = 1.0f;
        Audio.PlaySfx(playerGO.goId, "EnterLight", 1.0f, "", false);
    }

    public void InLightFlash2()
    {
        // Same as InLightFlash, but with a weaker peak alpha of 0.4.
        UI.Widget_SetColor(BlankScreen.goId, 0, flashColour);
        flashTimer = flashCD;
        flashIntensity = 0.4f;
        flashMultiplier = 1.0f;
        Audio.PlaySfx(playerGO.goId, "EnterLight", 1.0f, "", false);
    }

    private void FlashUpdate()
    {
        if (flashTimer > 0.0f)
        {
            flashTimer -= Time.deltaTime * flashMultiplier;
        }
        // Alpha is flashIntensity scaled by the remaining share of flashCD; for example, 0.4 s
        // left of 0.8 s at intensity 0.6 gives 0.3.
        float lerpVal = MathHelper.Lerp(0.0f, flashIntensity, flashTimer / flashCD);
        UI.SetAlpha(BlankScreen.goId, 0, lerpVal);
    }

    /// <summary>
    /// Passed to the spider transition as its callback and does nothing.
    /// </summary>
    private void EmptyFunction()
    {

    }

    private void ScaleUI()
    {
        // Multiplies each listed widget's scale and position once by MainMenuYL's values:
        // BlankScreen and the letterbox bars use actualScale, the rest use scale. For example,
        // with scale 1.5 a widget of scale 100 at (20, 40) becomes 150 at (30, 60).
        float scale = MainMenuYL.scale;
        float actualScale = MainMenuYL.actualScale;
        UI.Widget_SetScale(BlankScreen.goId, 0, UI.Widget_GetScale(BlankScreen.goId, 0) * actualScale);
        if ( grabGO != null )
        {
            // Only the first count widgets of each object are scaled: 5 for grab, 2 for mission,
            // and so on.
            int count = 5;
            GameObject go = grabGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if (missionGO != null)
        {
            int count = 2;
            GameObject go = missionGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
           if ( letterBoxBottomGO != null )
        {
            UI.Widget_SetScale(letterBoxBottomGO.goId, 0, UI.Widget_GetScale(letterBoxBottomGO.goId, 0) * actualScale);
            UI.Widget_SetPosition(letterBoxBottomGO.goId, 0, new Vector2(UI.Widget_GetPosition(letterBoxBottomGO.goId, 0).x, UI.Widget_GetPosition(letterBoxBottomGO.goId, 0).y) * actualScale);

        }
        if (letterBoxTopGO != null)
        {
            UI.Widget_SetScale(letterBoxTopGO.goId, 0, UI.Widget_GetScale(letterBoxTopGO.goId, 0) * actualScale);
            UI.Widget_SetPosition(letterBoxTopGO.goId, 0, new Vector2(UI.Widget_GetPosition(letterBoxTopGO.goId, 0).x, UI.Widget_GetPosition(letterBoxTopGO.goId, 0).y) * actualScale);
        }
        if ( mouseGO != null )
        {
            UI.Widget_SetScale(mouseGO.goId, 0, UI.Widget_GetScale(mouseGO.goId, 0) * scale);
            UI.Widget_SetPosition(mouseGO.goId, 0, new Vector2(UI.Widget_GetPosition(mouseGO.goId, 0).x, UI.Widget_GetPosition(mouseGO.goId, 0).y) * scale);
        }
        if ( healthGO2 != null )
        {
            int count = 5;
            GameObject go = healthGO2;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if ( controlsGO != null )
        {
            int count = 3;
            GameObject go = controlsGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if (attackGO != null)
        {
            int count = 5;
            GameObject go = attackGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if ( propEatGO != null )
        {
            int count = 5;
            GameObject go = propEatGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i ) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if ( propGrabGO != null )
        {
            int count = 5;
            GameObject go = propGrabGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if ( propThrowGO != null )
        {
            int count = 5;
            GameObject go = propThrowGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if ( propTransformGO != null )
        {
            int count = 5;
            GameObject go = propTransformGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if (ToolTipGO != null)
        {
            int count = 2;
            GameObject go = ToolTipGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }
        if (HealthBurnGO != null)
        {
            int count = 1;
            GameObject go = HealthBurnGO;
            for (int i = 0; i < count; ++i)
            {
                UI.Widget_SetScale(go.goId, i, UI.Widget_GetScale(go.goId, i) * scale);
                UI.Widget_SetPosition(go.goId, i, new Vector2(UI.Widget_GetPosition(go.goId, i).x, UI.Widget_GetPosition(go.goId, i).y) * scale);
            }
        }

        
    }

    private void ToolTip()
    {
        if (ToolTipGO != null)
         {
            // Fade step of 4 per second, so a tip goes from 0 to 1 in about 0.25 s. Alpha is
            // Lerp(0.2, 1, tta), so a faded tip stays at 0.2 rather than vanishing.
            float f = Time.deltaTime * 4.0f;
            if (pc.IsNightmare())
            {
                if (PlayerControllerComponent.HoldingObject)
                {
                    // Holding: widget 0's Min y is 0.125, and widget 1's is 0.375 for an enemy and
                    // 0.65 otherwise.
                    UI.Widget_SetMin(ToolTipGO.goId, 0, new Vector2(0.0f, 0.125f));
                    if (PlayerControllerComponent.PropHeld.HasComponent<Component_Enemy>())
                    {
                        UI.Widget_SetMin(ToolTipGO.goId, 1, new Vector2(0.0f, 0.375f));
                    }
                    else
                    {
                        UI.Widget_SetMin(ToolTipGO.goId, 1, new Vector2(0.0f, 0.65f));
                    }
                    UI.Widget_SetColor(ToolTipGO.goId, 0, new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
                    UI.Widget_SetColor(ToolTipGO.goId, 1, new Vector4(1.0f, 1.0f, 1.0f, 1.0f));

                    if (tta1 < 1.0f)
                    {
                        tta1 += f;
                    }
                    if (tta2 < 1.0f)
                    {
                        tta2 += f;
                    }

                    // On the first holding frame both fades restart from 0, after this frame's
                    // increments, so the new tips fade in from 0.2.
                    if (!ttGrab)
                    {
                        ttGrab = true;
                        tta1 = 0.0f;
                        tta2 = 0.0f;
                    }
                }
                else
                {
                   UI.Widget_SetMin(ToolTipGO.goId, 0, new Vector2(0.0f, 0.0f));
                    // Chewing: tip 0 fades out, while tip 1 fades in with the same Min y as in the
                    // held-enemy case.
                    if ( pc.IsChewing() )
                    {
                     UI.Widget_SetMin(ToolTipGO.goId, 1, new Vector2(0.0f, 0.375f));
                        if (tta1 > 0.0f)
                        {
                            tta1 -= f;
                        }
                        if (tta2 < 1.0f)
                        {
                            tta2 += f;
                        }

                    } else
                    {
                        // Otherwise tip 1 fades in, and tip 0 fades in or out depending on whether
                        // something is aimed.
                        UI.Widget_SetMin(ToolTipGO.goId, 1, new Vector2(0.0f, 0.25f));
                        if (tta2 < 1.0f)
                        {
                            tta2 += f;
                        }
                        if (PlayerControllerComponent.AimedObject)
                        {
                            if (tta1 < 1.0f)
                            {
                                tta1 += f;
                            }
                        }
                        else
                        {
                            if (tta1 > 0.0f)
                            {
                                tta1 -= f;
                            }
                        }
                    }

                    // Leaving the holding state also restarts both fades from 0.
                    if (ttGrab)
                    {
                        ttGrab = false;
                        tta1 = 0.0f;
                        tta2 = 0.0f;
                    }
                }
            } else
            {
                // Outside nightmare both tips fade down toward their 0.2 floor.
                if (tta1 > 0.0f)
                {
                    tta1 -= f;
                }
                if (tta2 > 0.0f)
                {
                    tta2 -= f;
                }
            }
            UI.Widget_SetColor(ToolTipGO.goId, 0, new Vector4(1.0f, 1.0f, 1.0f, MathHelper.Lerp(0.2f, 1.0f, tta1)));
            UI.Widget_SetColor(ToolTipGO.goId, 1, new Vector4(1.0f, 1.0f, 1.0f, MathHelper.Lerp(0.2f, 1.0f, tta2)));
        }
    }

    private void HealthBarUpdate()
    {
        // Drives the two-layer health bar, its nightmare scale and the burn overlay from
        // pc.Health, read on a 0–100 scale.
        if (playerGO != null)
        {
            if (DmgHealthLerp > pc.Health )
            {
                DmgHealthLerp -= Time.deltaTime * 4.8f;
            }
            else DmgHealthLerp = pc.Health;
            // The cutoff runs inverted: 100 health gives 0.05, 0 gives 0.95, and 50 gives 0.5.
            // Widget 3 shows current health and widget 2 the trailing damage.
            float lerp = MathHelper.Lerp(0.95f, 0.05f, pc.Health / 100.0f);
            float lerp2 = MathHelper.Lerp(0.95f, 0.05f, DmgHealthLerp / 100.0f);
            UI.Widget_UpdateCutoff(healthGO2.goId, 3, lerp);
            UI.Widget_UpdateCutoff(healthGO2.goId, 2, lerp2);
        }

        // Uses last frame's HealthLerp: 0.75 outside nightmare, up to 1.2 inside.
        float healthScale = MathHelper.Lerp(0.75f, 1.2f, HealthLerp);
        // Recomputed every frame: 0.35 at 0 health, 1.0 at 100 and 0.675 at 50.
        BurnLerp = MathHelper.Lerp(0.35f, 1.0f, pc.Health / 100.0f);

        if (pc.IsNightmare())
        {
            if (HealthLerp < 1.0f)
            {
                HealthLerp += Time.deltaTime * 5.0f;
            }

            // Moves by one deltaTime per frame toward BurnLerp, so it can step past the target and
            // back by that amount.
            if (BurnLerpAmt < BurnLerp)
            {
                BurnLerpAmt += Time.deltaTime;
            } else if (BurnLerpAmt > BurnLerp)
            {
                BurnLerpAmt -= Time.deltaTime;
            }
        }
        else
        {
            if (HealthLerp > 0.0f)
            {
                HealthLerp -= Time.deltaTime * 8.0f;
            }
            // Outside nightmare the burn drains at 2 per second and is clamped at 0.
            if (BurnLerpAmt > 0.0f)
            {
                BurnLerpAmt -= Time.deltaTime * 2.0f;
            } else if (BurnLerpAmt < 0.0f )
            {
                BurnLerpAmt = 0.0f;
            }
        }

        healthGO2.transform.scale = new Vector3(healthScale, healthScale, 1.0f);

        UI.Widget_UpdateCutoff(HealthBurnGO.goId, 0, BurnLerpAmt);

        // The thresholds are inclusive: at 20 or less the bar turns weakHealthC with burn speed
        // 1.5, above 20 up to 50 it keeps the normal colour at speed 1.3, and above 50 it uses
        // speed 1.0.
        if (pc.Health <= 20.0f )
        {
            UI.Widget_SetColor(healthGO2.goId, 3, weakHealthC);
            UI.Widget_UpdateUniform(HealthBurnGO.goId, 0, "speed", 1.5f);

        }
        else if (pc.Health <= 50.0f)
        {
            UI.Widget_SetColor(healthGO2.goId, 3, normalHealthC);
            UI.Widget_UpdateUniform(HealthBurnGO.goId, 0, "speed", 1.3f);
        } else
        {
            UI.Widget_SetColor(healthGO2.goId, 3, normalHealthC);
            UI.Widget_UpdateUniform(HealthBurnGO.goId, 0, "speed", 1.0f);
        }
    }

}
