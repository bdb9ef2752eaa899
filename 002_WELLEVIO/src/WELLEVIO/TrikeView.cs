/*
 * Animates a trike racer view each frame from its car. It eases the wheels, rear and mud guard
 * toward a steering value built from the curve, the car's lateral velocity and the camera offset,
 * and shifts parts vertically with slope. It also chooses a lean-left, lean-right or forward
 * character frame, spins the rear wheel with forward speed, and swings the tail. Two spark
 * animations, one on each side, are shown and restarted by StartBoostVFX and hidden and stopped by
 * StopBoostVFX.
 */
using System;

namespace WELLEVIO
{
    public class TrikeView : RacerView
    {
        const float ease = 0.06f;

        float tailRotation;
        AnimatedSprite leftSparksVFX;
        AnimatedSprite rightSparksVFX;

        public TrikeView(string racerType) : base(racerType)
        {
            frontWheel.Y = -30;
            rearWheel.Y = -20;
            tail.Y = -110;
            Y = -10;

            leftSparksVFX = CreateSparksVFX();
            AddChild(leftSparksVFX);
            leftSparksVFX.X = -60;
            leftSparksVFX.Y = -36;
            // Both spark animations get the same tint.
            leftSparksVFX.Tint = Microsoft.Xna.Framework.ColorExtensions.FromHex(default(Microsoft.Xna.Framework.Color), "8ef765");

            rightSparksVFX = CreateSparksVFX();
            AddChild(rightSparksVFX);
            rightSparksVFX.X = 44;
            rightSparksVFX.Y = -36;
            rightSparksVFX.Tint = Microsoft.Xna.Framework.ColorExtensions.FromHex(default(Microsoft.Xna.Framework.Color), "8ef765");
        }

        public override void Update(Car car, float curve, float slope, float deltaTime)
        {
            // Scales the camera's sideways offset from the car so that 300 units maps to 12. A
            // camera 150 units to the right gives 6.
            float camDelta = (car.World.Camera.Position.X - car.WorldPosition.X) / 300 * 12;

            // Skips the whole frame on NaN, leaving every part where it was.
            if (float.IsNaN(camDelta)) return;

            curve += car.velocity.X * 0.036f + camDelta;

            //clamp steering angle
            curve = Mathf.Clamp(curve, -20, 20);

            // Each frame closes 6% of the remaining gap. A front wheel at 0 with target 10 moves
            // to 0.6.
            frontWheel.X += (curve - frontWheel.X) * ease;
            // The rear wheel, rear and mud guard ease toward -curve, the opposite side from the
            // front wheel.
            rearWheel.X -= (rearWheel.X - -curve) * ease;
            rear.X -= (rear.X - -curve) * ease * 0.8f;
            mudGuard.X -= (mudGuard.X - -curve) * ease * 0.8f;

            int xLimit = 8;
            // The parts are clamped to ±8 after easing, so the ±20 steering clamp only limits how
            // fast they approach.
            frontWheel.X = Mathf.Clamp(frontWheel.X, -xLimit, xLimit);
            rearWheel.X = Mathf.Clamp(rearWheel.X, -xLimit, xLimit);
            mudGuard.X = Mathf.Clamp(mudGuard.X, -xLimit, xLimit);
            rear.X = Mathf.Clamp(rear.X, -xLimit, xLimit);

            // The front wheel stays at -30 unless slope exceeds 1250, which lifts it higher.
            frontWheel.Y = Math.Min(-30, -20 - slope * 0.008f);
            rearWheel.Y = slope * 0.006f;
            rear.Y = slope * 0.002f;
            mudGuard.Y = slope * 0.002f;

            // A nonzero skid forces a lean of ±0.4. Otherwise lean follows lateral velocity,
            // reaching the 0.1 threshold at velocity.X 125.
            float animCurve = skid == 0 ? car.velocity.X * 0.0008f : 0.4f * -skid;

            if (animCurve < -0.1)
            {
                character.TextureRegion = Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_lean_left_00");
            }
            else if (animCurve > 0.1)
            {
                character.TextureRegion = Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_lean_right_00");
            }
            else
            {
                character.TextureRegion = Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_lean_fwd_00");
            }

            rearWheel.Update(deltaTime);
            // Forward speed is capped at 620 before scaling, so the fastest animation speed is 31.
            rearWheel.AnimationSpeed = Math.Abs(Math.Min(620, car.velocity.Z)) * 0.05f;
            leftSparksVFX.Update(deltaTime);
            rightSparksVFX.Update(deltaTime);

            if (tail != null)
            {
                // The tail eases 10% per frame toward twice the lean, and the rotation is negated.
                tailRotation += ((animCurve * 2) - tailRotation) * 0.1f;
                tail.Rotation = -tailRotation;
            }
        }

        public override void StartBoostVFX()
        {
            leftSparksVFX.Visible = true;
            leftSparksVFX.GotoAndPlay(0);
            rightSparksVFX.Visible = true;
            rightSparksVFX.GotoAndPlay(0);
        }

        public override void StopBoostVFX()
        {
            leftSparksVFX.Visible = false;
            leftSparksVFX.Stop();
            rightSparksVFX.Visible = false;
            rightSparksVFX.Stop();
        }
    }
}
