/*
 * Draws a wheeled vehicle villain from layered sprites and runs its attack timer, laser flash,
 * alert mark and pulsing target marker. Update is called every frame with the car. It eases body
 * parts and the four wheels toward positions derived from curve and slope, steps the wheel
 * animations, and advances the tweener that every effect here depends on. Running, Taunt, Panic,
 * Flee, Attack and the parameterless End share fireDelay; each cancels any pending timer, and only
 * Attack starts a new one that calls Attack again. The intro methods start the wheels, and two
 * seconds later they set canAttack, which decides whether Attack actually fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class RomeoLabView : Container
    {
        private const float ease = 0.06f;

        private Sprite front;
        private AnimatedSprite wheelFrontLeft;
        private AnimatedSprite wheelFrontRight;
        private Sprite mid;
        private Sprite axle;
        private AnimatedSprite wheelRearLeft;
        private AnimatedSprite wheelRearRight;
        private Sprite rear;

        /// <summary>
        /// Holds the one pending timer that re-enters Attack. The state methods clear it before
        /// doing anything else, so a second timer is never stacked on the first.
        /// </summary>
        private DelayedAction fireDelay;
        private Sprite laserFlash;
        private Sprite exclamation;

        public Sprite targetView;
        private Villain villain;
        /// <summary>
        /// False until an intro's two-second delay passes. While it is false, Attack still keeps
        /// its timer running but throws nothing.
        /// </summary>
        public bool canAttack;
        /// <summary>
        /// Seconds between attack attempts.
        /// </summary>
        private float fireRate = 10.0f;
        private Tweener tweener = new Tweener();
        /// <summary>
        /// Set by Begin and stopped by either End; it stays null until Begin runs, which both End
        /// methods check for.
        /// </summary>
        public Microsoft.Xna.Framework.Audio.SoundEffectInstance engineSFX;
    

        public RomeoLabView(string targetType, Villain villain)
        {
            this.villain = villain;
            front = new Sprite(Game.Instance.Assets.GetTextureRegion("romeo_lab_front"));
            front.SetAnchor(0.5f, 1);
            front.Y = -20;
            AddChild(front);

            wheelFrontLeft = CreateWheelLeft();
            wheelFrontLeft.X = -140;
            AddChild(wheelFrontLeft);

            wheelFrontRight = CreateWheelRight();
            wheelFrontRight.X = 140;
            AddChild(wheelFrontRight);

            mid = new Sprite(Game.Instance.Assets.GetTextureRegion("romeo_lab_mid"));
            mid.SetAnchor(0.5f, 1);
            mid.Y = -16;
            AddChild(mid);

            axle = new Sprite(Game.Instance.Assets.GetTextureRegion("romeo_lab_axle"));
            axle.SetAnchor(0.5f, 1);
            axle.Y = +10;
            AddChild(axle);

            wheelRearLeft = CreateWheelLeft();
            // The rear pair swaps sides relative to the front: rear left sits at +140 and rear
            // right at -140.
            wheelRearLeft.X = 140;
            AddChild(wheelRearLeft);

            wheelRearRight = CreateWheelRight();
            wheelRearRight.X = -140;
            AddChild(wheelRearRight);

            rear = new Sprite(Game.Instance.Assets.GetTextureRegion("romeo_lab_rear"));
            rear.SetAnchor(0.5f, 1);
            rear.Y = -160;
            AddChild(rear);

            laserFlash = new Sprite(Game.Instance.Assets.GetTextureRegion("romeo_lab_satelite_laser"));
            laserFlash.X = 60;
            laserFlash.Y = -460;
            laserFlash.SetScale(1, 2);
            laserFlash.SetAnchor(0.5f);
            laserFlash.Visible = false;

            SetScale(1.5f);
            Y = -10;
            canAttack = false;

            exclamation = new Sprite(Game.Instance.Assets.GetTextureRegion("character_exclamation_mark"));
            exclamation.SetAnchor(0.5f, 1f);
            exclamation.Y = -600;
            exclamation.Visible = false;
            AddChild(exclamation);

            targetView = new Sprite(Game.Instance.Assets.GetTextureRegion("hud_emp_" + targetType + "_on"));
            targetView.SetScale(2.6f);
            targetView.SetAnchor(0.5f);
            targetView.Y = -200;
            targetView.Visible = false;
            AddChild(targetView);
            // Pulses the hidden target marker between 2.6 and 2 forever, 600 ms each way, so it is
            // already animating whenever another class makes targetView visible.
            tweener.TweenTo(targetView, a => a.Scale, new Vector2(2, 2), 600).Easing(EasingFunctions.QuadraticInOut).AutoReverse().RepeatForever();
        }

        public void Update(Car car, float curve, float slope, float deltaTime)
        {
            float lookAhead = (car.World.Camera.X - car.WorldX) / 300 * 12;
            // Only the camera lead is checked for NaN; a NaN there returns before any part moves
            // or any tween advances.
            if (float.IsNaN(lookAhead)) return;
            curve = curve * 0.6f + car.velocity.X * 0.036f + lookAhead;

            curve = Math.Min(20, Math.Abs(curve)) * Math.Sign(curve);

            // Some parts rotate with curve:
            front.X += (curve - front.X) * ease*0.8f;
            // The front closes 4.8% of its gap per call, a little slower than the rear's 6%, and
            // the rear eases toward -curve.
            rear.X -= (rear.X - (-curve)) * ease;


            // The front wheels spread symmetrically: with curve 10 the right wheel aims for 150
            // and the left for -150, so a positive curve widens the track and a negative one
            // narrows it.
            wheelFrontRight.X += (140f + curve - wheelFrontRight.X) * ease;
            wheelFrontLeft.X += ((-140f) - curve - wheelFrontLeft.X) * ease;

            // The front wheels drop only on descents, to -slope × 0.06 clamped to 0..10: slope
            // -100 gives 6, and slope -500 is capped at 10.
            wheelFrontLeft.Y = wheelFrontRight.Y = Math.Min(Math.Max(0, -slope * ease), 10);

            // Written as targets, the right rear heads for -140 - 2×curve and the left rear for
            // 140 - 2×curve, so both shift together by twice the curve; with curve 10 they aim for
            // -160 and 120.
            wheelRearRight.X -= (140f + wheelRearRight.X - (-curve * 2f)) * ease;
            wheelRearLeft.X -= ((-140f) + wheelRearLeft.X - (-curve * 2f)) * ease;

            // The rear wheels sit between 10 and 20, at slope × 0.06 clamped: slope 250 gives 15,
            // and any slope below about 167 leaves them at 10.
            wheelRearLeft.Y = wheelRearRight.Y = Math.Min(Math.Max(10f, slope * ease ), 20);

            wheelFrontLeft.Update(deltaTime);
            wheelFrontRight.Update(deltaTime);
            wheelRearLeft.Update(deltaTime);
            wheelRearRight.Update(deltaTime);

          

            // Drives the target pulse, the laser flash and the exclamation tweens; without this
            // call those effects freeze.
            tweener.Update(deltaTime);
        }

        private AnimatedSprite CreateWheelLeft()
        {
            AssetManager a = Game.Instance.Assets;
            List<TextureRegion2D> myframes = new List<TextureRegion2D>();
            // Four frames, indices 0 to 3. Looping is set here, but playback only starts when an
            // intro calls GotoAndPlay.
            for (int index = 0; index <= 3; index++)
            {
                myframes.Add(a.GetTextureRegion("romeo_lab_wheel_l_" + index));
            }
            AnimatedSprite myAnim = new AnimatedSprite(myframes.ToArray());
            myAnim.Looping = true;
            myAnim.SetAnchor(0.5f, 1);
            return myAnim;
        }

        private AnimatedSprite CreateWheelRight()
        {
            AssetManager a = Game.Instance.Assets;
            List<TextureRegion2D> myframes = new List<TextureRegion2D>();
            for (int index = 0; index <= 3; index++)
            {
                myframes.Add(a.GetTextureRegion("romeo_lab_wheel_r_" + index));
            }
            AnimatedSprite myAnim = new AnimatedSprite(myframes.ToArray());
            myAnim.Looping = true;
            myAnim.SetAnchor(0.5f, 1);
            return myAnim;
        }

        public void Begin()
        {
            // Looping engine sound; the instance is kept so either End can stop it.
            engineSFX = Audio.PlaySound("sfx_romeo_lab_drive_loop_01", true);
        }

        public void Running()
        {
            // Cancelling the timer ends the attack loop until Attack is called again.
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
        }

        public void Taunt()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
        }

        public void Panic()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
        }

        public void Flee()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
        }

        public void Attack()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }

            // The timer below is set even when canAttack is false. Calling Attack before the intro
            // therefore keeps the loop alive, and the first real shot comes on the first tick
            // after canAttack turns true.
            if (canAttack)
            {
                laserFlash.Visible = true;

                // Stretches the laser to 24 times its width over 60 ms and back, then hides it in
                // OnEnd.
                tweener.TweenTo(laserFlash, a => a.Scale, new Vector2(24, 1), 60).Easing(EasingFunctions.CubicInOut).AutoReverse().Repeat(1).OnEnd(() => {
                    laserFlash.Visible = false;
                });

                villain.Throw("slime_boulders", new Vector3(40, 420, 0));
            }


            // Re-enters Attack every fireRate seconds, 10 by default; the previous timer was
            // already cleared above, so only one is ever pending.
            fireDelay = Utils.Delay((float)fireRate, () => {
                Attack();
            });
        }

        public void Lose()
        {

        }


        public void End(Action callback)
        {
            // The callback runs first, before the engine sound and wheels stop and before
            // canAttack is cleared.
            callback();
            if(engineSFX != null) engineSFX.Stop();
            wheelFrontLeft.Stop();
            wheelFrontRight.Stop();
            wheelRearLeft.Stop();
            wheelRearRight.Stop();
            canAttack = false;
        }

        /// <summary>
        /// canAttack is cleared and fireDelay is stopped here.
        /// </summary>
        public void End()
        {
            if (fireDelay != null)
            {
                fireDelay.Stop();
                fireDelay = null;
            }
            canAttack = false;
           if(engineSFX != null) engineSFX.Stop();
            wheelFrontLeft.Stop();
            wheelFrontRight.Stop();
            wheelRearLeft.Stop();
            wheelRearRight.Stop();


        }


        public void OnAttack()
        {}


        public void FightIntro(Action callback)
        {
            

            // Two seconds after the call, the callback runs, all four wheels restart from frame 0
            // and attacks are enabled. This timer is not stored, so Running or End cannot cancel
            // it.
            Utils.Delay(2f, () => {
                callback();
                wheelFrontLeft.GotoAndPlay(0);
                wheelFrontRight.GotoAndPlay(0);
                wheelRearLeft.GotoAndPlay(0);
                wheelRearRight.GotoAndPlay(0);

                canAttack = true;
            });
        }

        public void ChaseIntro()
        {
            // Unlike FightIntro, the drive-by sound and the wheels start at once; only canAttack
            // waits two seconds.
            Audio.PlayOneShot("sfx_romeo_lab_driveby_01");

            wheelFrontLeft.GotoAndPlay(0);
            wheelFrontRight.GotoAndPlay(0);
            wheelRearLeft.GotoAndPlay(0);
            wheelRearRight.GotoAndPlay(0);
            Utils.Delay(2f, () => {
               
                
                canAttack = true;
            });
        }

        public void Jump()
        {}

      

     

        public void Exclaim(bool shake = true)
        {
            // While an alert chain is running, a new one is blocked until the chain's last step
            // hides the mark again.
            if (exclamation.Visible) return;

            exclamation.SetScale(0f);
            exclamation.Visible = true;
            // Pops in over 300 ms with overshoot, pulses to 1.1 and back in 100 ms steps, then
            // shrinks to 0 over 300 ms and hides.
            tweener.TweenTo(exclamation, a => a.Scale, new Vector2(1f), 300).Easing(EasingFunctions.BackOut).OnEnd(() => {
                tweener.TweenTo(exclamation, a => a.Scale, new Vector2(1.1f), 100).Easing(EasingFunctions.CubicInOut).AutoReverse().Repeat(5).OnEnd(() => {
                    tweener.TweenTo(exclamation, a => a.Scale, new Vector2(0f), 300).Easing(EasingFunctions.BackIn).OnEnd(() => {
                        exclamation.Visible = false;
                    });
                });
            });
        }



    }
}
