/*
 * Flies the robot in from the right edge to screen centre for a win or lose reaction, then away to
 * the left, with a star particle burst on a win. Enter chains into Exit, whose delayed tween
 * leaves time for the reaction before Callback fires. Update must be called each frame to advance
 * the skeleton, the tweens and the emitter.
 */
using System;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;
using WELLEVIO.Particles;
using Spine;
using Event = Spine.Event;

namespace WELLEVIO
{
    public class RobotFinish : Container
    {        
        Spine view;
        Emitter emitter;
        public Action Callback;

        Tweener tweener = new Tweener();
        /// <summary>
        /// The full flight time. Each leg, in and out, uses half of it: 800.
        /// </summary>
        float flyTime = 800 * 2;

        public RobotFinish()
        {
            AssetManager assets = Game.Instance.Assets;

            EmitterConfig cfg = new EmitterConfig(assets.GetJson("particle_emitter_pjrobot_race_win"));
            cfg.addAtBack = true;

            emitter = new Emitter(this, new TextureRegion2D[] {
                assets.GetTextureRegion("result_star_particle_00"),
                assets.GetTextureRegion("result_star_particle_01"),
                assets.GetTextureRegion("result_star_particle_02"),
                assets.GetTextureRegion("result_star_particle_03")
            }, cfg);

            view = new Spine(assets.GetSpineData("pj_robot"));
            view.SetScale(0.25f);

            view.StateData.DefaultMix = 0.2f;

            view.State.Complete += new AnimationState.TrackEntryDelegate(OnAnimationComplete);
            view.State.Event += new AnimationState.TrackEntryEventDelegate(OnAnimationEvent);

            view.State.SetAnimation(0, "closed", true);

            AddChild(view);
            // Starts at the right edge, a quarter of the way down the screen, and stays hidden
            // until Enter.
            view.SetPosition(Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height * 0.25f);
            view.Visible = false;
            // Particles originate 140 above screen centre, where the robot lands.
            emitter.UpdateOwnerPos(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height * 0.5f - 140);
        }

        public void Enter(bool isWin = true)
        {
            view.Visible = true;

            // Flies from the robot's current position to screen centre over 800 with
            // QuadraticInOut.
            tweener.TweenTo(view, a => a.Position, 
                new Vector2(Game.Instance.VirtualScreenDimensions.Width * 0.5f, Game.Instance.VirtualScreenDimensions.Height * 0.5f), flyTime * 0.5f, 0)
            .Easing(EasingFunctions.QuadraticInOut).OnEnd(() => {
                // reaction!!!
                if (isWin) {
                    emitter.Emit = true;
                    // Appends the number from Mathf.RandomInt(1, 2) to choose a variant animation
                    // name.
                    view.State.SetAnimation(0, "end_win" + Mathf.RandomInt(1, 2), false);
                } else {
                    view.State.SetAnimation(0, "end_lose" + Mathf.RandomInt(1, 2), false);
                }

                // Exit starts at once; its 1800 delay is what lets the reaction play before the
                // fly-out.
                Exit();
            });
        }

        public void Exit()
        {
            // After 1800 the robot switches to the looping fly animation and moves to the left
            // edge over 800. Callback runs once the robot is hidden.
            tweener.TweenTo(view, a => a.Position, 
                new Vector2(0, Game.Instance.VirtualScreenDimensions.Height * 0.25f), flyTime * 0.5f, 1800)
            .Easing(EasingFunctions.QuadraticInOut).OnBegin(() => {
                view.State.SetAnimation(0, "open_fly_left", true);
            }).OnEnd(() => {
                view.Visible = false;
                if (Callback != null)
                    Callback();
            });
        }

        public void Update(float deltaTime)
        {
            // The skeleton only animates while shown. Tweens and particles always advance, so the
            // emitter keeps updating after the robot leaves.
            if (view.Visible)
                view.Update(deltaTime);

            tweener.Update(deltaTime);
            emitter.Update(deltaTime);
        }

        void OnAnimationComplete(TrackEntry trackEntry)
        {
        }

        void OnAnimationEvent(TrackEntry trackEntry, Event e)
        {
            // Maps reaction events to clips. Array arguments pass several candidate clip names to
            // Audio.PlayOneShot.
            string eventName = e.stringValue;

            switch(eventName){
                case "sfx_pjrobot_reaction_happy":
                    Audio.PlayOneShot("sfx_pjrobot_reaction_happy_00");
                    break;

                case "sfx_pjrobot_reaction_great":
                    Audio.PlayOneShot("sfx_pjrobot_reaction_great_00");
                    break;

                case "sfx_pjrobot_reaction_sigh":
                    Audio.PlayOneShot(new string[]{"sfx_pjrobot_reaction_sigh_00", "sfx_pjrobot_reaction_sigh_01"});
                    break;

                case "sfx_pjrobot_reaction_tutut":
                    Audio.PlayOneShot("sfx_pjrobot_reaction_tutut_00");
                    break;

                case "sfx_pjrobot_blink":
                    Audio.PlayOneShot(new string[]{"sfx_pjrobot_blink_00", "sfx_pjrobot_blink_01"});
                    break;

                case "sfx_pjrobot_moves":
                    Audio.PlayOneShot(new string[]{"sfx_pjrobot_moves_00", "sfx_pjrobot_moves_01", "sfx_pjrobot_moves_02", "sfx_pjrobot_moves_03"});
                    break;
            }
        }
    }
}
