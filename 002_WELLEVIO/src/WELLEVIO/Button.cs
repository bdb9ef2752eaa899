/*
 * Implements a clickable sprite button: a background sprite and an icon sprite sit inside an
 * Animation container that the button scales with tweens. Pointer and touch events from the base
 * node are routed to handlers that swap textures taken from the ButtonStates set, start or cancel
 * scale tweens, play optional sounds and, only while Enabled, dispatch the matching signal. The
 * Current*Texture properties hold the textures the handlers show; the Enabled setter picks them
 * between active and inactive variants, and SetStates or subclasses can replace them. Handlers
 * call StopAnimations before starting a new scale tween so an earlier tween does not keep driving
 * the same scale.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class Button : Container
    {
        /// <summary>
        /// Holds every texture a button can show: normal, over and down backgrounds and icons, with
        /// Alt, Inactive and InactiveAlt sets. A null field means that variant is absent, and the
        /// handlers then fall back or leave the current texture in place.
        /// </summary>
        public struct ButtonStates
        {
            public TextureRegion2D normal;
            public TextureRegion2D over;
            public TextureRegion2D down;
            public TextureRegion2D icon;
            public TextureRegion2D iconOver;
            public TextureRegion2D iconDown;

            public TextureRegion2D normalAlt;
            public TextureRegion2D overAlt;
            public TextureRegion2D downAlt;
            public TextureRegion2D iconAlt;
            public TextureRegion2D iconDownAlt;

            public TextureRegion2D normalInactive;
            public TextureRegion2D overInactive;
            public TextureRegion2D downInactive;
            public TextureRegion2D iconInactive;
            public TextureRegion2D iconOverInactive;
            public TextureRegion2D iconDownInactive;

            public TextureRegion2D normalInactiveAlt;
            public TextureRegion2D overInactiveAlt;
            public TextureRegion2D downInactiveAlt;
            public TextureRegion2D iconInactiveAlt;

            /// <summary>
            /// Only the four basic textures come from arguments; every other field is set to null
            /// explicitly because a C# struct constructor has to assign every field before it
            /// returns.
            /// </summary>
            public ButtonStates(TextureRegion2D normal, TextureRegion2D over = null, TextureRegion2D down = null, TextureRegion2D icon = null)
            {
                this.normal = normal;
                this.over = over;
                this.down = down;
                this.icon = icon;

                iconOver = null;
                iconDown = null;

                normalAlt = null;
                overAlt = null;
                downAlt = null;
                iconAlt = null;
                iconDownAlt = null;

                normalInactive = null;
                overInactive = null;
                downInactive = null;
                iconInactive = null;
                iconOverInactive = null;
                iconDownInactive = null;

                normalInactiveAlt = null;
                overInactiveAlt = null;
                downInactiveAlt = null;
                iconInactiveAlt = null;
            }

            /// <summary>
            /// Makes a field-by-field copy; the texture objects themselves are shared between copy
            /// and original, and only the struct holding the references is new.
            /// </summary>
            public ButtonStates Clone()
            {
                return new ButtonStates(normal)
                {
                    over = over,
                    down = down,
                    icon = icon,
                    iconOver = iconOver,
                    iconDown = iconDown,

                    normalAlt = normalAlt,
                    overAlt = overAlt,
                    downAlt = downAlt,
                    iconAlt = iconAlt,
                    iconDownAlt = iconDownAlt,

                    normalInactive = normalInactive,
                    overInactive = overInactive,
                    downInactive = downInactive,
                    iconInactive = iconInactive,
                    iconOverInactive = iconOverInactive,
                    iconDownInactive = iconDownInactive,

                    normalInactiveAlt = normalInactiveAlt,
                    overInactiveAlt = overInactiveAlt,
                    downInactiveAlt = downInactiveAlt,
                    iconInactiveAlt = iconInactiveAlt
                };
            }
        }

        /// <summary>
        /// Signals raised by a button; Destroy detaches every listener from all five before the
        /// base node signals are torn down.
        /// </summary>
        public class ButtonSignalsObject : NodeSignalsObject
        {
            public Signal Down { get; protected set; } = new Signal();
            public Signal Up { get; protected set; } = new Signal();
            public Signal Over { get; protected set; } = new Signal();
            public Signal Out { get; protected set; } = new Signal();
            public Signal Click { get; protected set; } = new Signal();

            public override void Destroy()
            {
                Down.DetachAll();
                Up.DetachAll();
                Over.DetachAll();
                Out.DetachAll();
                Click.DetachAll();
                base.Destroy();
            }
        }

        /// <summary>
        /// Hides the base Signals with a typed view; the getter casts, so base.Signals must hold a
        /// ButtonSignalsObject, which the constructor assigns.
        /// </summary>
        public new ButtonSignalsObject Signals { get { return (ButtonSignalsObject)base.Signals; } protected set { base.Signals = value; } }

        /// <summary>
        /// Sound names are played through Audio.PlayOneShot by the handlers, and null disables that
        /// sound; UpSoundName plays both on release and on pointer-out.
        /// </summary>
        public string UpSoundName { get; set; }
        public string OverSoundName { get; set; }
        public string DownSoundName { get; set; }
        public string ClickSoundName { get; set; }
        public string VoSoundName { get; set; }

        /// <summary>
        /// Animate gates the background scale tweens on down, over and release; AnimateIcon gates
        /// only the icon over tween.
        /// </summary>
        public bool Animate { get; set; } = true;
        public bool AnimateIcon { get; set; } = true;

        /// <summary>
        /// Target scales for the Animation container, so background and icon are scaled together.
        /// </summary>
        public Vector2 AnimateOverScale { get; set; } = new Vector2(1.1f, 1.1f);
        public Vector2 AnimateDownScale { get; set; } = new Vector2(0.9f, 0.9f);

        public ButtonStates States
        {
            get { return _states; }
        }

        public Container Animation { get; protected set; }

        public TextureRegion2D CurrentNormalTexture { get; protected set; }
        public TextureRegion2D CurrentOverTexture { get; protected set; }
        public TextureRegion2D CurrentDownTexture { get; protected set; }
        public TextureRegion2D CurrentIconTexture { get; protected set; }
        public TextureRegion2D CurrentIconOverTexture { get; protected set; }
        public TextureRegion2D CurrentIconDownTexture { get; protected set; }

        /// <summary>
        /// Switches every current texture between its active and inactive variant and shows the
        /// normal and icon ones at once. Example: setting false with normalInactive assigned shows
        /// normalInactive; if normalInactive is null the normal texture is kept. Over and down
        /// textures are only stored here and shown later by the handlers.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;

                CurrentNormalTexture = value || _states.normalInactive == null ? _states.normal : _states.normalInactive;
                CurrentOverTexture = value || _states.overInactive == null ? _states.over : _states.overInactive;
                CurrentDownTexture = value || _states.downInactive == null ? _states.down : _states.downInactive;
                CurrentIconTexture = value || _states.iconInactive == null ? _states.icon : _states.iconInactive;
                CurrentIconOverTexture = value || _states.iconOverInactive == null ? _states.iconOver : _states.iconOverInactive;
                CurrentIconDownTexture = value || _states.iconDownInactive == null ? _states.iconDown : _states.iconDownInactive;

                // A null current texture leaves the sprite's existing region unchanged.
                if (CurrentNormalTexture != null)
                {
                    background.TextureRegion = CurrentNormalTexture;
                }

                if (CurrentIconTexture != null)
                {
                    icon.TextureRegion = CurrentIconTexture;
                }
            }
        }

        /// <summary>
        /// Protected so subclasses such as MuteButton can change single fields after construction.
        /// </summary>
        protected ButtonStates _states;
        protected readonly Sprite background;
        protected readonly Sprite icon;
        protected bool _enabled = true;

        protected Tween downTween;
        protected Tween overTween;
        protected Tween outTween;
        protected Tween iconOverTween;
        protected Tween iconOutTween;

        protected Microsoft.Xna.Framework.Input.Touch.TouchCollection touchState = Microsoft.Xna.Framework.Input.Touch.TouchPanel.GetState();

        public Button(ButtonStates states)
        {
            _states = states;

            Signals = new ButtonSignalsObject();

            // Background and icon are added under Animation so one scale tween on that container
            // resizes both.
            Animation = new Container();
            AddChild(Animation);

            background = new Sprite(states.normal);
            background.Anchor = new Vector2(0.5f, 0.5f);
            Animation.AddChild(background);

            // A missing icon uses TextureRegion2D.Empty so the icon sprite always has a region;
            // CurrentIconTexture below copies it, so it is Empty rather than null in that case.
            icon = new Sprite(states.icon == null ? TextureRegion2D.Empty : states.icon);
            icon.Anchor = new Vector2(0.5f, 0.5f);
            // Only the button itself is made interactive below; the icon is excluded from pointer
            // handling.
            icon.Interactive = false;
            Animation.AddChild(icon);

            CurrentNormalTexture = states.normal;
            CurrentOverTexture = states.over;
            CurrentDownTexture = states.down;
            CurrentIconTexture = icon.TextureRegion;
            CurrentIconOverTexture = states.iconOver;
            CurrentIconDownTexture = states.iconDown;

            Interactive = true;

            MouseDown += OnMouseDown;
            MouseUp += OnMouseUp;
            MouseUpOutside += OnMouseUpOutside;
            Click += OnMouseClick;
            MouseOver += OnMouseOver;
            MouseOut += OnMouseOut;

            // Touch events reuse the mouse handlers; a touch ending outside runs the full
            // OnMouseUp path, while a mouse release outside only dispatches Up.
            TouchStart += OnMouseDown;
            TouchEnd += OnMouseUp;
            TouchEndOutside += OnMouseUp;
            Tap += OnMouseClick;
        }

        public Button(TextureRegion2D normal, TextureRegion2D over = null, TextureRegion2D down = null, TextureRegion2D icon = null)
            : this(new ButtonStates(normal, over, down, icon))
        {
        }

        /// <summary>
        /// Detaches the same handlers the constructor attached before the base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            MouseDown -= OnMouseDown;
            MouseOver -= OnMouseOver;
            MouseOut -= OnMouseOut;
            MouseUp -= OnMouseUp;
            MouseUpOutside -= OnMouseUpOutside;
            Click -= OnMouseClick;

            TouchStart -= OnMouseDown;
            TouchEnd -= OnMouseUp;
            TouchEndOutside -= OnMouseUp;
            Tap -= OnMouseClick;

            base.Destroy();
        }

        /// <summary>
        /// Shows the down textures only when both the state entry and the current texture exist,
        /// restarts the press tween, plays the down sound and dispatches Down. Textures, tweens and
        /// sounds respond even while disabled; only the signal is gated by Enabled.
        /// </summary>
        public void OnMouseDown(InteractionData e)
        {
            if (_states.down != null && CurrentDownTexture != null)
            {
                background.TextureRegion = CurrentDownTexture;
            }

            if (_states.iconDown != null && CurrentIconDownTexture != null)
            {
                icon.TextureRegion = CurrentIconDownTexture;
            }

            if (Animate)
            {
                StopAnimations();

                downTween = AnimateDown();
            }

            if (DownSoundName != null)
            {
                Audio.PlayOneShot(DownSoundName);
            }

            if (Enabled)
            {
                ((ButtonSignalsObject)Signals).Down.Dispatch(new ButtonEventArgs(this, e));
            }
        }

        public virtual void OnMouseUp(InteractionData e)
        {
            // With an over texture present the pointer is treated as still over the button and the
            // over texture is shown, otherwise normal; the icon prefers iconOver, then icon, else
            // stays as it is.
            background.TextureRegion = _states.over != null ? CurrentOverTexture : CurrentNormalTexture;

            if (_states.iconOver != null)
            {
                icon.TextureRegion = CurrentIconOverTexture;
            }
            else if (_states.icon != null)
            {
                icon.TextureRegion = CurrentIconTexture;
            }

            // downTween is non-null only if a press tween was started and not stopped since
            // (OnMouseOut stops it). Mobile then returns to scale 1, while other devices spring to
            // the over scale, matching a pointer that is still over the button.
            if (Animate && downTween != null)
            {
                StopAnimations();

                if (Utils.Device.Mobile)
                {
                    outTween = AnimateOut();
                }
                else
                {
                    overTween = AnimateOver();
                }
            }

            if (UpSoundName != null)
            {
                Audio.PlayOneShot(UpSoundName);
            }

            if (Enabled)
            {
                ((ButtonSignalsObject)Signals).Up.Dispatch(new ButtonEventArgs(this, e));
            }
        }

        /// <summary>
        /// A mouse release off the button dispatches Up with no texture, tween or sound change.
        /// </summary>
        public void OnMouseUpOutside(InteractionData e)
        {
            if (Enabled)
            {
                ((ButtonSignalsObject)Signals).Up.Dispatch(new ButtonEventArgs(this, e));
            }
        }

        /// <summary>
        /// On mobile the hover tweens are skipped, but texture swaps, sounds and the Over signal
        /// still happen; VoSoundName plays alongside OverSoundName.
        /// </summary>
        public void OnMouseOver(InteractionData e)
        {
            if (_states.over != null)
            {
                background.TextureRegion = CurrentOverTexture;
            }
            if (_states.iconOver != null)
            {
                icon.TextureRegion = CurrentIconOverTexture;
            }

            if (Animate && !Utils.Device.Mobile)
            {
                StopAnimations();

                overTween = AnimateOver();
            }

            if (AnimateIcon && !Utils.Device.Mobile)
            {
                iconOverTween = AnimateIconOver();
            }

            if (OverSoundName != null)
            {
                Audio.PlayOneShot(OverSoundName);
            }

            if (VoSoundName != null)
            {
                Audio.PlayOneShot(VoSoundName);
            }

            if (Enabled)
            {
                ((ButtonSignalsObject)Signals).Over.Dispatch(new ButtonEventArgs(this, e));
            }
        }

        /// <summary>
        /// Restores the normal textures and always starts the out tweens for both container and
        /// icon, whatever Animate or AnimateIcon say.
        /// </summary>
        public void OnMouseOut(InteractionData e)
        {
            background.TextureRegion = CurrentNormalTexture;

            if (_states.icon != null && CurrentIconTexture != null)
            {
                icon.TextureRegion = CurrentIconTexture;
            }

            StopAnimations();

            outTween = AnimateOut();
            iconOutTween = AnimateIconOut();

            if (UpSoundName != null)
            {
                Audio.PlayOneShot(UpSoundName);
            }

            if (Enabled)
            {
                ((ButtonSignalsObject)Signals).Out.Dispatch(new ButtonEventArgs(this, e));
            }
        }

        /// <summary>
        /// Click only plays the click sound and dispatches Click; textures and tweens are left to
        /// the up handler.
        /// </summary>
        public virtual void OnMouseClick(InteractionData e)
        {
            if (ClickSoundName != null)
            {
                Audio.PlayOneShot(ClickSoundName);
            }

            if (Enabled)
            {
                ((ButtonSignalsObject)Signals).Click.Dispatch(new ButtonEventArgs(this, e));
            }
        }

        /// <summary>
        /// The three container tweens use duration arguments 600, 300 and 140 in the Tweener's
        /// units; all target Animation, so AnimateOut returns it to (1,1) from either the over or
        /// the down scale.
        /// </summary>
        public Tween AnimateOver()
        {
            return Game.Instance.Tweener.TweenTo(Animation, a => a.Scale, AnimateOverScale, 600).Easing(EasingFunctions.ElasticOut);
        }

        public Tween AnimateOut()
        {
            return Game.Instance.Tweener.TweenTo(Animation, a => a.Scale, new Vector2(1, 1), 300).Easing(EasingFunctions.BackInOut);
        }

        public Tween AnimateDown()
        {
            return Game.Instance.Tweener.TweenTo(Animation, a => a.Scale, AnimateDownScale, 140).Easing(EasingFunctions.BackOut);
        }

        /// <summary>
        /// Custom easing: exactly 0 at 0 and 1 at 1, and in between 2^(-10v)·sin((v−0.04)·8π)+1, an
        /// oscillation around 1 with decaying amplitude. Example: v=0.1 gives about 1.5 and v=0.5
        /// about 0.974, so the icon overshoots 1.2 and settles.
        /// </summary>
        public Tween AnimateIconOver()
        {
            return Game.Instance.Tweener.TweenTo(icon, a => a.Scale, new Vector2(1.2f, 1.2f), 800)
                .Easing((value) => { return value == 0 ? 0 : (value == 1 ? 1 : (Mathf.Pow(2, -10 * value) * Mathf.Sin((value - 0.04f) * (8 * Mathf.PI)) + 1)); }) as Tween;
        }

        public Tween AnimateIconOut()
        {
            return Game.Instance.Tweener.TweenTo(icon, a => a.Scale, new Vector2(1f, 1f), 340).Easing(EasingFunctions.QuadraticInOut);
        }

        /// <summary>
        /// Cancels each live tween and nulls its field; nulling downTween matters because OnMouseUp
        /// uses it to tell whether a press animation is pending.
        /// </summary>
        public void StopAnimations()
        {
            if (downTween != null)
            {
                downTween.Cancel();
                downTween = null;
            }
            if (outTween != null)
            {
                outTween.Cancel();
                outTween = null;
            }
            if (overTween != null)
            {
                overTween.Cancel();
                overTween = null;
            }
            if (iconOutTween != null)
            {
                iconOutTween.Cancel();
                iconOutTween = null;
            }
            if (iconOverTween != null)
            {
                iconOverTween.Cancel();
                iconOverTween = null;
            }
        }

        /// <summary>
        /// Replaces the whole state set and shows the new normal and icon if present. Only non-null
        /// entries overwrite the current textures, so a null keeps the previous one; inactive
        /// variants are not consulted here.
        /// </summary>
        public void SetStates(ButtonStates states)
        {
            _states = states;

            if (states.normal != null) background.TextureRegion = states.normal;
            if (states.icon != null) icon.TextureRegion = states.icon;

            if (states.normal != null)
            {
                CurrentNormalTexture = states.normal;
            }

            if (states.over != null)
            {
                CurrentOverTexture = states.over;
            }

            if (states.down != null)
            {
                CurrentDownTexture = states.down;
            }

            if (states.icon != null)
            {
                CurrentIconTexture = states.icon;
            }
            if (states.iconOver != null)
            {
                CurrentIconOverTexture = states.iconOver;
            }

            if (states.iconDown != null)
            {
                CurrentIconDownTexture = states.iconDown;
            }
        }
    }
}
