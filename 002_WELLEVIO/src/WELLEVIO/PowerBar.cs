/*
 * Draws a circular HUD meter for a racer's special power, built from layers: a background, a row
 * of charge segments, a tinted row of "ready" segments, a ring, a power icon and a looping energy
 * effect. The Charge setter toggles segments. At the top and bottom limits it also swaps between
 * the charge layer and the ready layer with alpha tweens. Uncharge drains the meter one step at a
 * time through a DelayedAction held in ChargeDelay, and while that action exists, ordinary Charge
 * writes are ignored. The owner must call Update each frame to advance the tweener and the effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using WELLEVIO.Core;
using Spine;

namespace WELLEVIO
{
    public class PowerBar : Container
    {
        /// <summary>
        /// Number of lit segments, from 0 to MaxCharge. Every index below it must have its charge
        /// and power sprites visible, because the setter flips visibility rather than setting it.
        /// </summary>
        int _charge  = 0;
        public int Charge {
            get {
                return _charge;
            }

            set {
                // Values outside 0..MaxCharge are dropped rather than applied. Writes are also
                // dropped while a drain step is pending, which is why Uncharge and Reset clear
                // ChargeDelay before they write.
                if (value > MaxCharge || value < 0 || ChargeDelay != null) return;
                
                // dir is -1 when lowering and 0 when raising. It shifts the loop's start so the
                // loop covers exactly the segments between the old and new values.
                int dir = Math.Sign(value - _charge) == -1 ? -1 : 0;

                // Flips the indices from min(old, new) up to but not including max(old, new).
                // Raising 2 to 5 gives i = 3, and j runs 2, 3, 4. Lowering 5 to 3 gives i = 2, and
                // j starts at 5 - 2 = 3 and runs 3, 4.
                for (int i = Math.Abs(value - _charge), j = _charge + dir * i; j < _charge + dir * i + i; j++) {
                    Sprite bar = chargeBarsArray[j];
                    Sprite powerBar = powerBarsArray[j];

                    if (bar.Visible) {
                        bar.Visible = false;
                        powerBar.Visible = false;
                    }
                    else {
                        bar.Visible = true;
                        powerBar.Visible = true;
                    }
                }

                _charge = Mathf.Clamp(value, 0, MaxCharge);
                
                // Reaching the top does four things: it fades the charge layer out and the tinted
                // ready layer in, swaps the icon to its filled texture, pops the icon to 2.24x and
                // back to 1x, and starts the energy effect.
                if (_charge == MaxCharge) {
                    Charged = true;

                    // Any running layer fade is cancelled first so that two tweens never drive the
                    // same Alpha. Visible is set in OnBegin/OnEnd, so a layer is shown as its
                    // fade-in starts and hidden once its fade-out ends.
                    if (chargeBarTween != null) {
                        chargeBarTween.Cancel();
                        chargeBarTween = null;
                    }

                    chargeBarTween = tweener.TweenTo(chargeBars, a => a.Alpha, 0, 240, 0)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnEnd(() => {
                            chargeBars.Visible = false;
                        });

                    if (powerBarTween != null) {
                        powerBarTween.Cancel();
                        powerBarTween = null;
                    }

                    powerBarTween = tweener.TweenTo(powerBars, a => a.Alpha, 1, 240, 0)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnBegin(() => {
                            powerBars.Visible = true;
                        });

                    icon.TextureRegion = iconFillTexture;

                    tweener.TweenTo(icon, a => a.Scale, new Vector2(2.24f, 2.24f), 200, 0)
                        .OnEnd(() => {
                            tweener.TweenTo(icon, a => a.Scale, new Vector2(1, 1), 140, 0)
                                .Easing(EasingFunctions.QuadraticInOut);
                        });

                    StartAmuletVFX();
                } else if (Charged == true && Charge <= 0) {
                    Charged = false;

                    if (chargeBarTween != null) {
                        chargeBarTween.Cancel();
                        chargeBarTween = null;
                    }

                    chargeBarTween = tweener.TweenTo(chargeBars, a => a.Alpha, 1, 240, 0)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnBegin(() => {
                            chargeBars.Visible = true;
                        });

                    if (powerBarTween != null) {
                        powerBarTween.Cancel();
                        powerBarTween = null;
                    }

                    powerBarTween = tweener.TweenTo(powerBars, a => a.Alpha, 0, 240, 0)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnEnd(() => {
                            powerBars.Visible = false;
                        });

                    Reset();
                    StopAmuletVFX();
                }
            }
        }
        /// <summary>
        /// Set on reaching MaxCharge and cleared only when the charge falls back to 0. Pulse does
        /// nothing while it is true.
        /// </summary>
        public bool Charged { get; set; } = false;
        /// <summary>
        /// The pending next step of an Uncharge drain. While it is non-null, Charge writes are
        /// blocked and Charging reports true.
        /// </summary>
        public DelayedAction ChargeDelay { get; set; } = null;
        public bool Charging {
            get {
                return ChargeDelay != null;
            }
        }
        public GameSignals Signals { get; set; }
        /// <summary>
        /// Segment count. The constructor sizes both sprite arrays and builds texture names from
        /// it, and an object initializer would only set it after the constructor body, so the
        /// constructor sees the default of 7.
        /// </summary>
        public int MaxCharge { get; set; } = 7;
        /// <summary>
        /// When true, Update stops advancing tweens, so fades and icon pops freeze, but the energy
        /// effect keeps animating.
        /// </summary>
        public bool PauseTweens { get; set; } = false;
        public bool Pulsing { get; set; } = false;

        /// <summary>
        /// Owns every tween this bar starts; none of them moves unless Update drives it.
        /// </summary>
        Tweener tweener = new Tweener();
        Tween chargeBarTween;
        Tween powerBarTween;

        readonly string racerType;
        readonly string powerType;
        readonly TextureRegion2D iconEmptyTexture;
        readonly TextureRegion2D iconFillTexture;

        Sprite[] chargeBarsArray;
        Sprite[] powerBarsArray;
        Sprite background;
        Container chargeBars;
        Container powerBars;
        Sprite icon;
        AnimatedSprite amuletVFX;

        public PowerBar(string racerType, string powerType)
        {   
            this.racerType = racerType;
            this.powerType = powerType;

            AssetManager assets = Game.Instance.Assets;

            // BACKGROUND

            background = new Sprite(assets.GetTextureRegion("hud_amulet_bg_black"));
            background.SetAnchor(0.5f);
            AddChild(background);

            // CHARGE HUD
            
            chargeBars = new Container();
            AddChild(chargeBars);

            Sprite bg = new Sprite(assets.GetTextureRegion("hud_power_boost_bg"));
            bg.SetAnchor(0.5f);
            chargeBars.AddChild(bg);

            chargeBarsArray = new Sprite[MaxCharge];

            // Texture names are numbered from 1, so bar i goes into slot i - 1. Each bar starts
            // hidden to match a charge of 0.
            for (int i = 1; i <= MaxCharge; i++) {
                Sprite bar = new Sprite(assets.GetTextureRegion("hud_power_boost_" + i));
                bar.SetAnchor(0.5f);
                bar.Visible = false;
                chargeBars.AddChild(bar);
                chargeBarsArray[i - 1] = bar;
            }

            // POWER HUD

            Color tint = Color.White;

            // Racer types other than the three listed keep a white tint.
            switch(racerType) {
                case "catboy":
                    tint = new Color().FromHex("284BFC");
                    break;
                case "owlette":
                    tint = new Color().FromHex("B50100");
                    break;
                case "gekko":
                    tint = new Color().FromHex("00AE00");
                    break;
            }

            powerBars = new Container();
            powerBars.Visible = false;
            AddChild(powerBars);

            Sprite powerBg = new Sprite(assets.GetTextureRegion("hud_amulet_bg_ready"));
            powerBg.SetAnchor(0.5f);
            powerBg.Alpha = 0.3f;
            powerBg.Tint = tint;
            powerBars.AddChild(powerBg);

            powerBarsArray = new Sprite[MaxCharge];

            for (int i = 1; i <= MaxCharge; i++) {
                Sprite bar = new Sprite(assets.GetTextureRegion("hud_amulet_ready_" + i));
                bar.SetAnchor(0.5f);
                bar.Visible = false;
                bar.Tint = tint;
                powerBars.AddChild(bar);
                powerBarsArray[i - 1] = bar;
            }

            // ICONS

            Sprite ring = new Sprite(assets.GetTextureRegion("hud_amulet_ring"));
            ring.SetAnchor(0.5f);
            AddChild(ring);

            // Picks the empty and filled icon textures by racer and power type. Any other pair
            // leaves both readonly fields at null.
            switch(racerType) {
                case "catboy":
                    switch(powerType) {
                        case "amulet":
                            iconEmptyTexture = assets.GetTextureRegion("hud_power_boost_catboy_off");
                            iconFillTexture = assets.GetTextureRegion("hud_power_boost_catboy_on");
                            break;
                        case "missile":
                            iconEmptyTexture = assets.GetTextureRegion("hud_emp_catboy_off");
                            iconFillTexture = assets.GetTextureRegion("hud_emp_catboy_on");
                            break;
                    }
                    break;
                case "owlette":
                    switch(powerType) {
                        case "amulet":
                            iconEmptyTexture = assets.GetTextureRegion("hud_power_boost_owlette_off");
                            iconFillTexture = assets.GetTextureRegion("hud_power_boost_owlette_on");
                            break;
                        case "missile":
                            iconEmptyTexture = assets.GetTextureRegion("hud_emp_owlette_off");
                            iconFillTexture = assets.GetTextureRegion("hud_emp_owlette_on");
                            break;
                    }
                    break;
                case "gekko":
                    switch(powerType) {
                        case "amulet":
                            iconEmptyTexture = assets.GetTextureRegion("hud_power_boost_gekko_off");
                            iconFillTexture = assets.GetTextureRegion("hud_power_boost_gekko_on");
                            break;
                        case "missile":
                            iconEmptyTexture = assets.GetTextureRegion("hud_emp_gekko_off");
                            iconFillTexture = assets.GetTextureRegion("hud_emp_gekko_on");
                            break;
                    }
                    break;
            }

            icon = new Sprite(iconEmptyTexture);
            icon.SetAnchor(0.5f);
            AddChild(icon);

            // EXTRA

            amuletVFX = CreateAmuletVFX();
            amuletVFX.Visible = false;
            AddChild(amuletVFX);
        }

        public void Update (float deltaTime)
        {
            amuletVFX.Update(deltaTime);

            if (PauseTweens == false)
                tweener.Update(deltaTime);
        }

        /// <summary>
        /// Plays a 1.24x icon pop (200 out, 140 back to 1x) and calls callback only when it
        /// finishes, so the callback depends on Update ticking the tweener. With pad false the
        /// energy effect stops at once; with pad true it keeps running. Signals must already be
        /// assigned, as it is read without a check.
        /// </summary>
        public void ActivatePower(bool pad,Action callback)
        {
           

            if (!pad)
                StopAmuletVFX();

            tweener.TweenTo(icon, a => a.Scale, new Vector2(1.24f), 200, 0)
                .OnEnd(() => {
                    tweener.TweenTo(icon, a => a.Scale, new Vector2(1), 140, 0)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnEnd(() => {
                            callback();
                        }
                    );
                });

            // The tutorial signal fires once and then all its listeners are detached, so later
            // activations dispatch to no one.
            if(Signals.boostTutorialComplete != null){
                Signals.boostTutorialComplete.Dispatch(null);
                Signals.boostTutorialComplete.DetachAll();
            }
        }

        /// <summary>
        /// Stops any pending drain step, sets Charge to 0 so the toggle loop in the setter turns
        /// the lit range off, then hides every bar directly; the icon is reset afterwards.
        /// </summary>
        public void Reset ()
        {
            // The pending drain step must be stopped and cleared first, or the setter would ignore
            // the Charge = 0 write below.
            if (ChargeDelay != null) {
                ChargeDelay.Stop();
                ChargeDelay = null;
            }

            Charge = 0;

            // The setter only flips the range between the old and new charge, so this loop makes
            // sure every segment ends hidden whatever their state was.
            for (int i = 0; i < MaxCharge; i++) {
                chargeBarsArray[i].Visible = false;
                powerBarsArray[i].Visible = false;
            }

            icon.TextureRegion = iconEmptyTexture;
        }

        /// <summary>
        /// A small attention pop on the icon: 1.24x over 180, then back over 120. It is ignored
        /// while one is already running or the bar is full. Pulsing is cleared only in the last
        /// OnEnd, so it stays true for as long as PauseTweens holds the tweens.
        /// </summary>
        public void Pulse ()
        {
            if (Pulsing || Charged) return;

            Pulsing = true;

            tweener.TweenTo(icon, a => a.Scale, new Vector2(1.24f, 1.24f), 180, 0)
                .OnEnd(() => {
                    tweener.TweenTo(icon, a => a.Scale, new Vector2(1, 1), 120, 0)
                        .Easing(EasingFunctions.QuadraticInOut)
                        .OnEnd(() => Pulsing = false)
                    ;
                });
        }

        /// <summary>
        /// Restarts the looping effect from its first frame.
        /// </summary>
        public void StartAmuletVFX()
        {
            amuletVFX.Visible = true;
            amuletVFX.GotoAndPlay(0);
        }

        public void StopAmuletVFX()
        {
            amuletVFX.Visible = false;
            amuletVFX.Stop();
        }

        /// <summary>
        /// Removes one segment now and, while any remain, schedules itself again after duration /
        /// MaxCharge. With a full bar of 7 and duration 1400, each step is 200: 7 goes to 6 at
        /// once, then one step per 200, reaching 0 and calling callback at 1200. At 0 the decrement
        /// writes -1, which the setter drops, so callback runs immediately.
        /// </summary>
        public void Uncharge(float duration, Action callback)
        {
            // ChargeDelay must be null before the decrement, or the setter would reject it.
            if (ChargeDelay != null) {
                ChargeDelay.Stop();
                ChargeDelay = null;
            }

            Charge--;

            if (Charge > 0) {
                // While this delay is pending, Charging is true and outside Charge writes are
                // ignored.
                ChargeDelay = Utils.Delay(duration / MaxCharge, () => {
                    Uncharge(duration, callback);
                });
            } else {
                callback();
            }
        }

        /// <summary>
        /// Builds a new ten-frame looping effect on each call, centred and scaled 2.6x, with
        /// AnimationSpeed 40.
        /// </summary>
        public AnimatedSprite CreateAmuletVFX()
        {
            AssetManager assets = Game.Instance.Assets;

            AnimatedSprite sprite = new AnimatedSprite(
                new TextureRegion2D[] {
                    assets.GetTextureRegion("fx_btn_energy_00"),
                    assets.GetTextureRegion("fx_btn_energy_01"),
                    assets.GetTextureRegion("fx_btn_energy_02"),
                    assets.GetTextureRegion("fx_btn_energy_03"),
                    assets.GetTextureRegion("fx_btn_energy_04"),
                    assets.GetTextureRegion("fx_btn_energy_05"),
                    assets.GetTextureRegion("fx_btn_energy_06"),
                    assets.GetTextureRegion("fx_btn_energy_07"),
                    assets.GetTextureRegion("fx_btn_energy_08"),
                    assets.GetTextureRegion("fx_btn_energy_09")
                }
            );

            sprite.SetAnchor(0.5f);
            sprite.SetScale(2.6f);
            sprite.AnimationSpeed = 40;
            sprite.Looping = true;

            return sprite;
        }
    }
}
