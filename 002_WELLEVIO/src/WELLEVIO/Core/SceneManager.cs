/*
 * Stack-based scene control. Callers queue one transition through ShowScene, AddScene, SwapScene,
 * RemoveScene or RemoveAllScenes; a later call before the next Update replaces the earlier one. At
 * the start of each Update, NextScene applies it: it hides the top scene, pops or detaches scenes,
 * pushes and initialises the new scene or falls back to the one below, attaches it to View, shows
 * it and, unless the transition only uncovered it, makes it appear, then clears the interaction
 * manager. BaseScene is the base for scenes, with its own Tweener, extra signals and button-focus
 * properties that wrap around buttonLayers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Linq;
using WELLEVIO.Core;

namespace WELLEVIO.Core
{
    public class SceneEventArgs : EventArgs
    {
        public BaseScene Scene { get; protected set; }
        public SceneEventArgs(BaseScene scene)
        {
            Scene = scene;
        }
    }

    /// <summary>
    /// Tweener is separate from the game-wide one and is advanced by BaseScene.Update, so it runs
    /// only when SceneManager updates this scene: while it is on top, or when alwaysUpdate is set.
    /// </summary>
    public abstract class BaseScene : Container
    {
        public Tweener Tweener { get; protected set; }

        public delegate void AnimateDelegate(BaseScene scene);

        /// <summary>
        /// When true, SceneManager updates this scene even while another scene sits above it.
        /// </summary>
        public bool alwaysUpdate = false;

        /// <summary>
        /// When false, NextScene shows the scene but does not call Appear.
        /// </summary>
        public bool autoAppear = true; 

        public class SceneSignalsObject : NodeSignalsObject
        {
            /// <summary>
            /// Detaches every listener from the five scene signals before the base signal cleanup.
            /// </summary>
            public override void Destroy()
            {
                next.DetachAll();
                previous.DetachAll();
                home.DetachAll();
                restart.DetachAll();
                pause.DetachAll();
                base.Destroy();
            }

            public Signal next = new Signal();
            public Signal previous = new Signal();
            public Signal home = new Signal();
            public Signal restart = new Signal();
            public Signal pause = new Signal();
        };
        /// <summary>
        /// Shares storage with the base property, so the cast holds only while Signals is a
        /// SceneSignalsObject, as the constructor sets it.
        /// </summary>
        public new SceneSignalsObject Signals { get { return (SceneSignalsObject)base.Signals; } protected set { base.Signals = value; } }

        private int _buttonLayerIndex = 0;
        protected int ButtonLayerIndex
        {
            get { return _buttonLayerIndex; }
            // Moves focus between layers: the old layer's current button gets MouseOut, the new
            // one MouseOver. Values past either end snap to the opposite end rather than wrapping
            // by modulo: with 3 layers, 5 becomes 0 and -2 becomes 2. buttonLayers must be
            // non-empty, because the old layer is read first.
            set {
                buttonLayers[ButtonLayerIndex].Current.OnMouseOut(new InteractionData());
                _buttonLayerIndex = value;
                if(_buttonLayerIndex > buttonLayers.Count-1) {
                    _buttonLayerIndex = 0;
                } else if (_buttonLayerIndex < 0) {
                    _buttonLayerIndex = buttonLayers.Count-1;
                }
                buttonLayers[ButtonLayerIndex].Current.OnMouseOver(new InteractionData());
            }
        }

        /// <summary>
        /// Moves focus within the current layer's buttons array, with the same out and over calls
        /// and the same end-snapping.
        /// </summary>
        protected int ButtonIndex
        {
            get { return buttonLayers[ButtonLayerIndex].index; }
            set {
                buttonLayers[ButtonLayerIndex].Current.OnMouseOut(new InteractionData());
                buttonLayers[ButtonLayerIndex].index = value;
                if(buttonLayers[ButtonLayerIndex].index > buttonLayers[_buttonLayerIndex].buttons.Length-1){
                    buttonLayers[ButtonLayerIndex].index = 0;
                } else if (buttonLayers[ButtonLayerIndex].index < 0){
                    buttonLayers[ButtonLayerIndex].index = buttonLayers[_buttonLayerIndex].buttons.Length-1;
                }
                buttonLayers[ButtonLayerIndex].Current.OnMouseOver(new InteractionData());
            }
        }

        protected Button currentButton => buttonLayers[ButtonLayerIndex].Current;
        protected GamePadState lastFrameGamePadState, currentGamePadState;
        protected KeyboardState currentKeyboardState, lastKeyboardState;

        protected bool blockKeyInput = false;

        protected List<ButtonLayer> buttonLayers = new List<ButtonLayer>();

        public BaseScene() : base()
        {
            Tweener = new Tweener();
            Signals = new SceneSignalsObject();
        }

        public virtual void Init() { }
        public virtual void End() { }
        public virtual void Destroy()
        {
            Signals.Destroy();
        }
        public virtual void Resize() { }

        public virtual void Update(float deltaTime)
        {
            Tweener.Update(deltaTime);
        }
        public virtual void Draw(float deltaTime) { }
        public virtual void Appear()
        { 
            AnimateIn();
        }
        public virtual void Show(){ }
        public virtual void Hide() { }

        public virtual void AnimateIn(AnimateDelegate callback = null)
        {
            callback?.Invoke(this);
        }
        public virtual void AnimateOut(AnimateDelegate callback = null)
        {
            callback?.Invoke(this);
        }

        /// <summary>
        /// Clicks the focused button as the mouse would, with a new InteractionData whose
        /// CurrentTarget is that button.
        /// </summary>
        protected virtual void GamePadConfirm()
        {
            InteractionData data = new InteractionData();
            data.CurrentTarget = currentButton;
            currentButton.OnMouseClick(data);
        }
    }

    public class SceneManager
    {
        protected enum SceneTransitionType
        {
            Show,
            Add,
            Remove,
            RemoveAll,
        }

        /// <summary>
        /// removeCount matters only for Remove, and shouldReplace only for Add.
        /// </summary>
        protected struct SceneTransitionObject
        {
            public SceneTransitionType transitionType;
            public BaseScene nextScene;
            public bool shouldReplace;
            public uint removeCount;
        }
        public Container View { get; protected set; } = new Container();

        /// <summary>
        /// Single pending slot; null means no transition this frame.
        /// </summary>
        protected SceneTransitionObject? nextTransitionObject;
        /// <summary>
        /// Ordered bottom to top; the last element is TopScene.
        /// </summary>
        protected List<BaseScene> sceneStack;

        public BaseScene TopScene
        {
            get
            {
                if (sceneStack.Count <= 0) return null;
                return sceneStack[sceneStack.Count - 1];
            }
        }

        public SceneManager()
        {
            sceneStack = new List<BaseScene>();
        }

        public void ShowScene(BaseScene scene)
        {
            nextTransitionObject = new SceneTransitionObject
            {
                transitionType = SceneTransitionType.Show,
                nextScene = scene
            };
        }
        /// <summary>
        /// With shouldReplace, the scenes below are detached from View but stay on the stack, so
        /// removing the new scene later brings them back.
        /// </summary>
        public void AddScene(BaseScene scene, bool shouldReplace = false)
        {
            nextTransitionObject = new SceneTransitionObject
            {
                transitionType = SceneTransitionType.Add,
                nextScene = scene,
                shouldReplace = shouldReplace
            };
        }
        /// <summary>
        /// Pops at least one scene, then pushes scene; a count of 0 acts as 1.
        /// </summary>
        public void SwapScene(BaseScene scene, uint count = 1)
        {
            nextTransitionObject = new SceneTransitionObject
            {
                transitionType = SceneTransitionType.Remove,
                nextScene = scene,
                removeCount = Math.Max(1, count)
            };
        }
        public void RemoveScene(uint count = 1)
        {
            nextTransitionObject = new SceneTransitionObject
            {
                transitionType = SceneTransitionType.Remove,
                removeCount = Math.Max(1, count)
            };
        }
        /// <summary>
        /// uint.MaxValue is clamped to the stack size when applied.
        /// </summary>
        public void RemoveAllScenes()
        {
            nextTransitionObject = new SceneTransitionObject
            {
                transitionType = SceneTransitionType.Remove,
                removeCount = uint.MaxValue
            };
        }
        /// <summary>
        /// Acts immediately, unlike the queued calls, and leaves any pending transition in place.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < sceneStack.Count; i++)
            {
                BaseScene scene = sceneStack[i];
                // Only attached scenes get Hide; every scene is destroyed.
                if(scene.parent != null) {
                    scene.Hide();
                    scene.parent.RemoveChild(scene);
                }
                scene.Destroy();
            }
            sceneStack.Clear();
        }
        public void Update(float deltaTime)
        {
            // Applying the pending transition first lets a scene queued last frame get its first
            // Update this frame.
            NextScene();

            if (sceneStack.Count > 0)
            {
                // The top scene updates once every frame, whether or not alwaysUpdate is set.
                TopScene.Update(deltaTime);
                // The Scene needs to be updated even though it's not on top.
                for (int i = 0; i < sceneStack.Count - 1; i++)
                {
                    if (sceneStack[i].alwaysUpdate)
                    {
                        sceneStack[i].Update(deltaTime);
                    }
                }
            }
        }
        /// <summary>
        /// Every stacked scene draws, bottom first, whether or not it is attached to View.
        /// </summary>
        public void Draw(float deltaTime)
        {
            for (int i = 0; i < sceneStack.Count; i++)
            {
                sceneStack[i].Draw(deltaTime);
            }
        }
        /// <summary>
        /// Walks View rather than the stack, so scenes detached by a replacing Add are not resized.
        /// </summary>
        public void Resize()
        {
            for (int i = 0; i < View.Children.Count; i++)
            {
                BaseScene scene = View.Children[i] as BaseScene;
                if (scene != null) scene.Resize();
            }
        }

        protected virtual void NextScene()
        {
            if (!nextTransitionObject.HasValue)
            {
                return;
            }

            SceneTransitionObject transitionObject = nextTransitionObject.Value;
            // Cleared before acting, so a transition queued by Init, Show or Appear below waits
            // for the next Update.
            nextTransitionObject = null;

            BaseScene nextScene = transitionObject.nextScene;

            if (TopScene != null)
            {
                // Only the current top scene is hidden; scenes popped beneath it are destroyed
                // without Hide.
                TopScene.Hide();

                switch (transitionObject.transitionType)
                {
                    // Pops and destroys the whole stack before the new scene is pushed.
                    case SceneTransitionType.Show:
                        while (TopScene != null)
                        {
                            RemoveTopScene();
                        }
                        break;

                    case SceneTransitionType.Add:
                        if (transitionObject.shouldReplace)
                        {
                            // Detaches every scene, the old top included, but pops and destroys
                            // none.
                            for (int i = sceneStack.Count - 1; i >= 0; i--)
                            {
                                BaseScene scene = sceneStack[i];
                                if(scene.parent != null)
                                {
                                    scene.parent.RemoveChild(scene);
                                    scene = null;
                                }
                            }
                        }
                        break;

                    case SceneTransitionType.Remove:
                        // Clamps the count, so RemoveAllScenes with uint.MaxValue pops exactly as
                        // many scenes as the stack holds.
                        uint removeCount = (uint)Math.Min(sceneStack.Count, transitionObject.removeCount);
                        for (int i = 0; i < removeCount; i++)
                        {
                            RemoveTopScene();
                        }
                        break;
                }
            }

            if (nextScene != null)
            {
                sceneStack.Add(nextScene);
                nextScene.Init();
            }
            else
            {
                // With no new scene, the scene uncovered by the removal becomes the target, or
                // null if the stack is now empty.
                nextScene = TopScene;
            }

            // For a target the order is Init (new scenes only), Resize, attach to View if
            // detached, Show, then Appear.
            if (nextScene != null)
            {
                nextScene.Resize();
                // This re-attaches scenes that a replacing Add detached, once they are uncovered.
                if (nextScene.parent == null)
                {
                    View.AddChild(nextScene);
                }

                nextScene.Show();

                // A Remove with no new scene only uncovers an existing one, which is shown but not
                // animated in again; Show, Add and SwapScene still call Appear.
                if (transitionObject.transitionType != SceneTransitionType.Remove || transitionObject.nextScene != null)
                {
                    if(nextScene.autoAppear) nextScene.Appear();
                }
            }

            // Drops registered nodes and their press and hover flags, so pointer state from the
            // old scene does not carry into the new one.
            if(Game.Instance.Renderer.InteractionManager != null) Game.Instance.Renderer.InteractionManager.Clear();
        }

        /// <summary>
        /// Needs a non-empty stack, because TopScene is used without a null check; detaches and
        /// destroys the top scene, then pops it.
        /// </summary>
        protected virtual void RemoveTopScene()
        {
            if (TopScene.parent != null)
            {
                TopScene.parent.RemoveChild(TopScene);
            }
            TopScene.Destroy();
            if(sceneStack.Count > 0) sceneStack[sceneStack.Count - 1] = null;
            sceneStack.RemoveAt(sceneStack.Count - 1);
        }
    }
}
