/*
 * Wraps the robot Spine skeleton at quarter scale with 0.2 crossfades, starting on a looping
 * closed pose. Open and Happy play a one-off animation with open_idle queued behind it. The
 * Complete handler then keeps chaining random idles, and the Event handler turns animation events
 * into sound effects unless PlaySounds is off.
 */
using System;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;
using Spine;

namespace WELLEVIO
{
    public class RobotAI : Container
    {
        public Spine View { get; protected set; }
        public bool PlaySounds { get; set; } = true;

        public RobotAI()
        {
            View = new Spine(Game.Instance.Assets.GetSpineData("pj_robot")) { Position = new Vector2(), Scale = new Vector2(0.25f, 0.25f) };
            View.StateData.DefaultMix = 0.2f;
            View.State.SetAnimation(0, "closed", true);
            AddChild(View);

            View.State.Complete += new AnimationState.TrackEntryDelegate(OnAnimationComplete);
            View.State.Event += new AnimationState.TrackEntryEventDelegate(OnAnimationEvent);
        }

        public void Open()
        {
            View.State.SetAnimation(0, "closed_to_open", true);
            View.State.AddAnimation(0, "open_idle", false, 0);
        }

        public void Happy()
        {
            View.State.SetAnimation(0, "open_surprise", true);
            View.State.AddAnimation(0, "open_idle", false, 0);
        }

        public void Update(float deltaTime)
        {
            View.Update(deltaTime);
        }

        protected void OnAnimationComplete(TrackEntry entry)
        {
            // Idles are set non-looping so that Complete fires after each one, letting the next be
            // picked at random. Other animations ending do not trigger a change.
            string[] idles = new string[]{"open_idle", "open_idle2"};
            if (Array.IndexOf(idles, entry.Animation.Name) != -1) {
                View.State.SetAnimation(0, Utils.SelectRandom(idles), false);
            }
        }

        protected void OnAnimationEvent(TrackEntry entry, global::Spine.Event e)
        {            
            if(PlaySounds == false){
                return;
            }

            // The event's string value, not its name, selects the sound.
            string eventName = e.stringValue;

            switch(eventName){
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
