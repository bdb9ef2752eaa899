/*
 * The visual for a villain: a Spine skeleton at half scale, an exclamation sprite high above it,
 * and a pulsing target icon, all animated by one Tweener. Update must run every frame, because
 * both the skeleton and the tweens advance only there. Begin enables attacking and shows the view.
 * Most behaviour methods are empty virtual hooks, and Spine animation events are routed to
 * OnAnimationEvent.
 */
namespace WELLEVIO
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Microsoft.Xna.Framework;
    using global::Spine;

    public class VillainView : Container, IVillainView
    {
        public Spine Spine { get; private set; }

        protected string type;
        protected Tweener tweener = new Tweener();
        protected int fireRate = 5;
        public List<string> attackList = new List<string>();

        public bool canAttack;
        protected DelayedAction fireDelay;
        protected Sprite exclamation;
        public Sprite targetView;
        protected Villain villain;

        public VillainView(string type, string targetType, Villain villain)
        {
            this.type = type;
            this.villain = villain;

            Spine = new Spine(Game.Instance.Assets.GetSpineData(type));
            Spine.SetScale(0.5f);

            // Applies a 0.2 crossfade between animations that have no specific mix set.
            Spine.StateData.DefaultMix = 0.2f;
            // Spine events go to a virtual handler, so subclasses can react to them.
            Spine.State.Event += OnAnimationEvent;

            AddChild(Spine);

            exclamation = new Sprite(Game.Instance.Assets.GetTextureRegion("character_exclamation_mark"));
            exclamation.SetAnchor(0.5f, 1);
            exclamation.Y = -1200;
            exclamation.Visible = false;
            AddChild(exclamation);
            
            // The icon texture name is built from targetType.
            targetView = new Sprite(Game.Instance.Assets.GetTextureRegion("hud_emp_" + targetType + "_on"));
            targetView.SetScale(2.6f);
            targetView.SetAnchor(0.5f);
            targetView.Y = -500;
            targetView.Visible = false;
            AddChild(targetView);

            // Pulses the icon's scale between 2.6 and 2 with no end. The tween keeps running while
            // the icon is hidden.
            tweener.TweenTo(targetView, a => a.Scale, new Vector2(2, 2), 600, 0)
               .Easing(EasingFunctions.QuadraticInOut)
               .AutoReverse()
               .RepeatForever();

        }


        public void Update(float deltaTime)
        {
            Spine.Update(deltaTime);
            tweener.Update(deltaTime);
        }

        #region Methods

        public void Begin()
        {
            canAttack = true;
            Visible = true;
        }

        public virtual void Exclaim(bool shake = true)
        {
            // Ignores calls while an exclamation is already showing, so sequences never overlap.
            if (exclamation.Visible)
                return;

            exclamation.SetScale(0);
            exclamation.Visible = true;
            // The sequence pops the scale from 0 to 1, pulses to 1.1 and back 5 times, then
            // shrinks to 0 and hides. Hiding makes Exclaim callable again.
            tweener.TweenTo(exclamation, a => a.Scale, new Vector2(1), 300, 0)
                .Easing(EasingFunctions.BackOut)
                .OnEnd(() =>
                {

                    tweener.TweenTo(exclamation, a => a.Scale, new Vector2(1.1f), 100, 0)
                            .Easing(EasingFunctions.CubicInOut)
                            .AutoReverse()
                            .Repeat(5, 0)
                            .OnEnd(() =>
                             {
                                 tweener.TweenTo(exclamation, a => a.Scale, new Vector2(0), 300, 0)
                                     .Easing(EasingFunctions.BackIn)
                                     .OnEnd(() => exclamation.Visible = false);
                             });

                });
        }

        public virtual void OnAttack() { }

        public virtual void Running() { }

        public virtual void Taunt() { }

        public virtual void Panic() { }

        public virtual void Flee() { }

        public virtual void Attack() { }

        public virtual void End() { }

        public virtual void Lose() { }

        public virtual void FightIntro() { }

        public virtual void ChaseIntro() { }

        public virtual void Jump() { }

        #endregion

        protected virtual void OnAnimationEvent(TrackEntry trackEntry, Event e)
        {
            if (e.stringValue == "attack")
            {

            }
        }

        public virtual void FightIntro(Action callback)
        {
        }

        public virtual void ChaseIntro(Action callback)
        {
        }

        public virtual void End(Action callback, bool win)
        {
        }
    }
}
