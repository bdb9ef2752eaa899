/*
 * Drives a Spine-animated robot villain that runs away from the player and throws rocks on
 * animation events. Two self-rescheduling timers are involved: Running picks a random run loop
 * every 6 s through runDelay, and Attack repeats every fireRate seconds through fireDelay.
 * Running, Taunt, Panic, Flee, Attack and both End methods cancel both timers first, so entering
 * one of these states stops the old loops. Throws happen in OnAnimationEvent, not in Attack.
 */
using Spine;
using WELLEVIO;
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    class RomeoRobotView : VillainView
    {
        /// <summary>
        /// Pending timer that re-enters Running. It is kept apart from fireDelay so the run loop
        /// and the attack loop can each be cancelled.
        /// </summary>
        private DelayedAction runDelay;
    
    
        public RomeoRobotView(string type, string targetType, Villain villain) : base(type, targetType, villain)
        {
           // Starts on the back skin with a looping idle.
           Spine.Skeleton.SetSkin("back");
           Spine.State.SetAnimation(0, "idle_start", true);
            canAttack = false;
            exclamation.Y = -700;
        }

        public override void Running()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if (runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }
            // A random run variant loops, and after 6 s Running calls itself to pick again. The
            // robot keeps changing gait until another state cancels runDelay.
            string[] runs = {"run_away", "run_away_body_turn", "run_away_head_turn"};
            Spine.State.SetAnimation(0, Utils.SelectRandom(runs), true);
            runDelay = Utils.Delay(6f, () => {
                Running();
            });
        }

        public override void Taunt()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if(runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }
        }

        public override void Panic()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if (runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }
        }

        public override void Flee()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if (runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }
        }


        public override void Attack()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if (runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }

          
            // A random attack plays once, then a random run loops. runDelay is not restarted here,
            // so that run stays until Running is called again.
            string[] attacks = { "attack_1", "attack_2", "attack_3"};
            string[] runs = { "run_away", "run_away_body_turn", "run_away_head_turn" };
            Spine.State.SetAnimation(0, Utils.SelectRandom(attacks), false);
            Spine.State.AddAnimation(0, Utils.SelectRandom(runs), true, 0f);


            fireDelay = Utils.Delay((float)fireRate, () => {
                Attack();
            });
        }

        public override void End(Action callback, bool win)
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if (runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }
            canAttack = false;
            Spine.State.SetAnimation(0, "defeat", false);
            // The callback runs at once, just as the defeat animation starts.
            callback();
        }

        public override void End()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            if (runDelay != null)
            {
                runDelay.Stop();
                runDelay = null;
            }
            canAttack = false;
            Spine.State.SetAnimation(0, "defeat", false);
        }


        public override void FightIntro(Action callback)
        {
            // The callback runs with the run loop, two seconds in.
            Utils.Delay(2f, () => {
                Spine.State.SetAnimation(0, "run_away", true);
                callback();
            });
        }

        public override void ChaseIntro()
        {
            Spine.State.SetAnimation(0, "run_away", true);
        }

        public override void Jump()
        {
            // Interrupts whatever is playing, then returns to run_away rather than to the previous
            // run variant.
            Spine.State.SetAnimation(0, "jump", false);
            Spine.State.AddAnimation(0, "run_away", true, 0f);
        }


       

        protected override void OnAnimationEvent(TrackEntry trackEntry, Event e)
        {
            if(e.stringValue == "sfx_throw")
            {
                Audio.PlayOneShot("sfx_throw_00");
            }

            if(e.stringValue == "sfx_robotstep")
            {
                // Appends the result of Mathf.RandomInt(0,5) so the footstep sound varies.
                Audio.PlayOneShot("sfx_romeorobot_runsteps_0"+Mathf.RandomInt(0,5));
            }

            if(e.stringValue == "sfx_impact")
            {
                Audio.PlayOneShot("sfx_romeo_pod_impact_attack_00");
            }

            // At most one throw per event: attack uses Throw with no vector, while attack_left and
            // attack_right pass offsets of -100 and 100 in X with 120 in Y.
            if (e.stringValue == "attack")
            {
                villain.Throw("rock");
                OnAttack();
            }
            else if (e.stringValue == "attack_left")
            {
              
                villain.Throw("rock", new Vector3(-100, 120, 0));
                OnAttack();
            }
            else if (e.stringValue == "attack_right")
            {
             


                villain.Throw("rock", new Vector3(100, 120, 0));
                OnAttack();
            }
        }
    }
}
