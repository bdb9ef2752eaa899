/*
 * Builds a rocket from separate hull, wing, leg and exhaust sprites, then moves them each frame so
 * the rocket seems to lean into curves and respond to slopes. The constructor lays out every part
 * once. Update should be called every frame with the car, whose velocity and camera offset drive
 * the motion. Update also advances the shared tweener and the exhaust animation, so the landing
 * gear tweens only progress while Update keeps running. The boost methods show or hide the looping
 * exhaust.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class RocketView : Container
    {

        private Sprite front;
        private Sprite leftWing;
        private Sprite rightWing;
        private Sprite leftLegLower;
        private Sprite leftLegUpper;
        private Sprite rightLegLower;
        private Sprite rightLegUpper;
        private Sprite mid;
        private Sprite rear;
        private AnimatedSprite engineVFX;
        /// <summary>
        /// Shared by both landing gear sequences, and it only advances inside Update.
        /// </summary>
        private Tweener tweener = new Tweener();

        /// <summary>
        /// Fraction of the remaining gap a part closes per Update call: at 0 with a target of 20,
        /// the front moves 1.2 on the first call. The step is per call and is not scaled by
        /// deltaTime.
        /// </summary>
        private const float ease = 0.06f;

        public RocketView()
        {
            // Parts:
            front = new Sprite(Game.Instance.Assets.GetTextureRegion("rocket_front_0"));
            front.SetAnchor(0.5f);
            AddChild(front);

            leftWing = new Sprite(Game.Instance.Assets.GetTextureRegion("wing_left_0"));
            // Anchored at its right edge so the wing hinges against the hull; the right wing
            // mirrors this with a left-edge anchor. The ±0.05π radians tilt each wing by 9
            // degrees.
            leftWing.SetAnchor(1f, 0.5f);
            leftWing.X = -120;
            leftWing.Y = 80;
            leftWing.Rotation = -0.05f * (float)Math.PI;
            AddChild(leftWing);

            rightWing = new Sprite(Game.Instance.Assets.GetTextureRegion("wing_right_0"));
            rightWing.SetAnchor(0f, 0.5f);
            rightWing.X = 120;
            rightWing.Y = 80;
            rightWing.Rotation = 0.05f * (float)Math.PI;
            AddChild(rightWing);

            leftLegLower = new Sprite(Game.Instance.Assets.GetTextureRegion("leg_left_lower"));
            // Legs are anchored at their top edge, so scaling Y from 0 to 1 extends them away from
            // that edge rather than from their middle.
            leftLegLower.SetAnchor(0.5f, 0f);
            leftLegLower.X = -80;
            leftLegLower.Y = 200;
            AddChild(leftLegLower);

            leftLegUpper = new Sprite(Game.Instance.Assets.GetTextureRegion("leg_left_upper"));
            leftLegUpper.SetAnchor(0.5f, 0f);
            leftLegUpper.X = -80;
            leftLegUpper.Y = 140;
            AddChild(leftLegUpper);

            rightLegLower = new Sprite(Game.Instance.Assets.GetTextureRegion("leg_right_lower"));
            rightLegLower.SetAnchor(0.5f, 0f);
            rightLegLower.X = 80;
            rightLegLower.Y = 200;
            AddChild(rightLegLower);

            rightLegUpper = new Sprite(Game.Instance.Assets.GetTextureRegion("leg_right_upper"));
            rightLegUpper.SetAnchor(0.5f, 0f);
            rightLegUpper.X = 80;
            rightLegUpper.Y = 140;
            AddChild(rightLegUpper);

            mid = new Sprite(Game.Instance.Assets.GetTextureRegion("rocket_middle_0"));
            mid.SetAnchor(0.499f, 0.5f);
            mid.X = -20;
            mid.Y = -80;
            AddChild(mid);

            rear = new Sprite(Game.Instance.Assets.GetTextureRegion("rocket_rear_jet"));
            rear.SetAnchor(0.5f);
            AddChild(rear);

            engineVFX = CreateEngineVFX();
            engineVFX.Y = 70;
            // Hidden until StartBoostVFX; the frames are built but not yet played.
            engineVFX.Visible = false;
            AddChild(engineVFX);
        }

        public void Update(Car car, float curve, float slope, float deltaTime)
        {
            // Offset of the camera from the car, scaled so 300 units of lead add 12 to the curve.
            float lookAhead = (car.World.Camera.X - car.WorldX) / 300 * 12;
            // Example: curve 10, velocity.X 100 and no lead give 6 + 3.6 = 9.6.
            curve = curve*0.6f + car.velocity.X * 0.036f + lookAhead;

            // Math.Sign throws on NaN, so a NaN curve ends the frame here before any part moves;
            // the tweens and the exhaust also skip this frame.
            if (float.IsNaN(curve)) return;

            // clamp the curve to be no more than 20
            curve = Math.Min(20, Math.Abs(curve)) * Math.Sign(curve);

            // Some parts rotate with curve:
            front.X += (curve - front.X) * ease;
            // Eases the rear toward -curve, the mirror of the front; with curve 20 the two ends
            // drift 40 apart and the hull looks turned.
            rear.X -= ( rear.X - (-curve) ) * ease;

            // Some parts rotate with slope climbs or slopes down
            front.Y = Math.Min(0, -slope  *0.006f);
            // Only a climb (positive slope) lifts the front, at 0.006 per unit. Only a descent
            // lowers the rear below 60, at 0.06 per unit, so slope -500 puts the rear at 30.
            rear.Y = Math.Min(60, slope * ease + 60);

            // Min caps each height at 1, so only descents squash parts, the wings most: slope -100
            // gives front 0.99, mid 0.92 and wings 0.8.
            front.SetScale(front.Scale.X, Math.Min(1, 1 - slope * -0.0001f));
            mid.SetScale(mid.Scale.X, Math.Min(1, 1 - slope * -0.0008f));
            leftWing.SetScale(leftWing.Scale.X, Math.Min(1, 1 - slope * -0.002f));
            rightWing.SetScale(rightWing.Scale.X, Math.Min(1, 1 - slope * -0.002f));

            float bodyRotate = car.velocity.X * 0.0022f;
            // Tilts the whole rocket toward velocity.X × 0.0022 radians, closing 4% of the gap per
            // call; velocity.X 100 aims for 0.22.
            Rotation += (bodyRotate - Rotation) * 0.04f;

            tweener.Update(deltaTime);
            engineVFX.Update(deltaTime);
        }

        public void OpenLandingGear()
        {
            engineVFX.Stop();
            engineVFX.Visible = false;

            // Folds every leg to zero height first, so the tweens always grow from nothing even if
            // an earlier tween stopped part way.
            leftLegUpper.SetScale(1, 0);
            leftLegLower.SetScale(1, 0);
            rightLegUpper.SetScale(1, 0);
            rightLegLower.SetScale(1, 0);


            // Each upper leg unfolds over 800 ms, and only its OnEnd starts the matching lower
            // leg, so the gear opens top first in about 1.6 s.
            tweener.TweenTo(leftLegUpper, a => a.Scale, new Vector2(1, 1), 800).Easing(EasingFunctions.QuadraticOut).OnEnd(() => {
                tweener.TweenTo(leftLegLower, a => a.Scale, new Vector2(1, 1), 800).Easing(EasingFunctions.QuadraticOut);
            });
            tweener.TweenTo(rightLegUpper, a => a.Scale, new Vector2(1, 1), 800).Easing(EasingFunctions.QuadraticOut).OnEnd(() => {
                tweener.TweenTo(rightLegLower, a => a.Scale, new Vector2(1, 1), 800).Easing(EasingFunctions.QuadraticOut);
            });
        }

        public void CloseLandingGear(Action callback = null)
        {
            // Resets the legs to full size before folding; the order is the reverse of opening,
            // lower leg first.
            leftLegUpper.SetScale(1);
            leftLegLower.SetScale(1);
            rightLegUpper.SetScale(1);
            rightLegLower.SetScale(1);


            tweener.TweenTo(leftLegLower, a => a.Scale, new Vector2(1, 0), 800).Easing(EasingFunctions.QuadraticOut).OnEnd(() => {
                tweener.TweenTo(leftLegUpper, a => a.Scale, new Vector2(1, 0), 800).Easing(EasingFunctions.QuadraticOut);
            });
            // Only the right side's chain invokes the callback. Both sides use equal durations, so
            // it fires after the full 1.6 s fold. A null callback is allowed.
            tweener.TweenTo(rightLegLower, a => a.Scale, new Vector2(1, 0), 800).Easing(EasingFunctions.QuadraticOut).OnEnd(() => {
                tweener.TweenTo(rightLegUpper, a => a.Scale, new Vector2(1, 0), 800).Easing(EasingFunctions.QuadraticOut).OnEnd(() => {
                    callback?.Invoke();
                });
            });
        }

        public void StartBoostVFX()
        {
            engineVFX.Visible = true;
            // Restarts the loop from frame 0 on each call.
            engineVFX.GotoAndPlay(0);
        }

        public void StopBoostVFX()
        {
            engineVFX.Visible = false;
            engineVFX.Stop();
        }

        private AnimatedSprite CreateEngineVFX()
        {
            AssetManager a = Game.Instance.Assets;
            List<TextureRegion2D> myframes = new List<TextureRegion2D>();
            // Eight frames, indices 0 to 7, with names built through Utils.PadNum; the animation
            // repeats until Stop is called.
            for (int index = 0; index <= 7; index++)
            {
                myframes.Add(a.GetTextureRegion(("vfx_rocket_jet_" + Utils.PadNum(index, 2))));
            }
            AnimatedSprite myAnim = new AnimatedSprite(myframes.ToArray());
            myAnim.SetScale(2f);
            myAnim.SetAnchor(0.5f);
            myAnim.Looping = true;
            return myAnim;
        }
    }
}
