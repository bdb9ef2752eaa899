/*
 * Drives a Spine-animated pod villain that switches between facing the player and facing away. The
 * facingFront flag picks which run, attack and turn animations play, and Attack sometimes flips it
 * while queuing the matching turn. Calling Attack deals no damage itself. Damage comes when the
 * Spine animation raises named events, which OnAnimationEvent turns into villain throws and
 * sounds. Attack reschedules itself through fireDelay, which Running, Taunt, Panic, Flee and both
 * End methods cancel.
 */
using System;
using Microsoft.Xna.Framework;
using Spine;
using WELLEVIO;

namespace WELLEVIO
{
    public class RomeoPodView : VillainView
    {
        /// <summary>
        /// Starts false, so the pod runs backward until FightIntro sets it.
        /// </summary>
        private bool facingFront;
        /// <summary>
        /// Kept in a field so the handler can unsubscribe itself from Spine's Complete event.
        /// </summary>
        private AnimationState.TrackEntryDelegate listener;
     
        public RomeoPodView(string type, string targetType, Villain villain) : base(type, targetType, villain)
        {
           
            canAttack = false;
            SetScale(0.6f);
            // Hidden until FightIntro shows it.
            Visible = false;
            // Order matters: entries 0 and 1 are used while facing front, and entries 2 and 3
            // while facing away.
            attackList.Add("attack1");
            attackList.Add("attack3");
            attackList.Add("attack4");
            attackList.Add("attack5");
        }

        public override void Running()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            Spine.State.SetAnimation(0, facingFront ? "run" : "run_backward", true);
        }

        public override void Attack()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            string[] anims;
            // The attack is picked from the pair for the current facing, before any side change
            // below.
            if (facingFront)
            {
                anims = new string[] { attackList[0], attackList[1] };
            }
            else
            {
                anims = new string[] { attackList[2], attackList[3] };
            }

            // About one attack in ten flips the facing. The attack still plays first, then the
            // turn named for the new facing, then that facing's run loop; for example, front to
            // away queues jump_turn_forward and then run_backward.
            bool changeSide = Mathf.Random() < 0.1f;

            if (changeSide) facingFront = !facingFront;

            Spine.State.SetAnimation(0, Utils.SelectRandom(anims), false);
            if (!changeSide)
            {
                Spine.State.AddAnimation(0, facingFront ? "run" : "run_backward", true, 0f);
            }
            else
            {
                Spine.State.AddAnimation(0, facingFront ? "jump_turn_backward" : "jump_turn_forward", false, 0f);
                Spine.State.AddAnimation(0, facingFront ? "run" : "run_backward", true, 0f);
            }


            // Re-enters Attack every fireRate seconds until a state method cancels it.
            fireDelay = Utils.Delay((float)fireRate, () => {
                Attack();
            });
        }



        public override void Taunt()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
        }

        public override void Panic()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            // Plays panic once, then falls back to the run loop for the current facing.
            Spine.State.SetAnimation(0, "panic", false);
            Spine.State.AddAnimation(0, facingFront ? "run" : "run_backward", true, 0f);
        }

        public override void Flee()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
        }

        public override void End(Action callback, bool win)
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            canAttack = false;
            Spine.State.SetAnimation(0, "defeated", false);
            // After a 600 ms delay the view rises 8400 and the villain moves 4000 further in depth
            // over 4 s. The callback is called once both tweens have finished.
            tweener.TweenTo(this, a => a.Y, -8400, 4000, 600).Easing(EasingFunctions.CubicInOut);
            // Both tweens wait 600 ms and last 4 s. The callback hangs off the depth tween, so it
            // runs when the villain has moved 4000 further in depth.
            tweener.TweenTo(villain, a => a.WorldZ, villain.WorldZ + 4000, 4000, 600).Easing(EasingFunctions.CubicInOut).OnEnd(() => callback());
        }

        public override void End()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            canAttack = false;
            Spine.State.SetAnimation(0, "defeated", false);
            tweener.TweenTo(this, a => a.Y, -8400, 4000, 600).Easing(EasingFunctions.CubicInOut);
            tweener.TweenTo(villain, a => a.WorldZ, villain.WorldZ + 4000, 4000, 600).Easing(EasingFunctions.CubicInOut);
        }


        public override void FightIntro(Action callback)
        {
            Visible = true;
            Spine.State.SetAnimation(0, "enter", false);
            // After 2 s the pod faces front and queues the forward turn behind whatever is
            // playing.
            Utils.Delay(2f, () => {
                facingFront = true;
                Spine.State.AddAnimation(0, "jump_turn_forward", false, 0f);
                // Removes itself on the first Complete after subscribing, so the callback runs
                // once.
                listener = (trackEntry) => {
                    Spine.State.Complete -= listener;
                    callback();
                };
                Spine.State.Complete += listener;
            });
        }

        public override void ChaseIntro()
        {
            Spine.State.SetAnimation(0, "run", true);
        }

      

        protected override void OnAnimationEvent(TrackEntry trackEntry, Event e)
        {
            // The sound cues are independent checks. The two attack cues exclude each other, and
            // each throws through the villain and then calls OnAttack.
            if(e.stringValue == "sfx_spin")
            {
                Audio.PlayOneShot("sfx_romeo_pod_spin_turn_00");
            }

            if (e.stringValue == "sfx_spinlong")
            {
                Audio.PlayOneShot("sfx_romeo_pod_spin_attack_00");
            }

            if (e.stringValue == "attack_laser")
            {
                // The laser event passes this vector with its slime boulders, while the boulder
                // event calls Throw with no vector.
                villain.Throw("slime_boulders", new Vector3 (8, 500, 0));
                Audio.PlayOneShot("sfx_romeo_laser_attack_00");
                OnAttack();
            }
            else if (e.stringValue == "attack_boulder")
            {
                villain.Throw("summon_rocks");
                Audio.PlayOneShot("sfx_romeo_pod_impact_attack_00");
                OnAttack();
            }
        }
    }
}
