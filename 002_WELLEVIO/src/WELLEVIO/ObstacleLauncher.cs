/*
 * A track entity that throws a boulder toward X near zero once the player is within range. Update
 * runs the distance check while armed, advances the rotation tween, and re-arms through Reset once
 * ShouldRespawn holds after a launch. Launch builds an Obstacle that shares the player's shake, so
 * the boulder's landing shakes the screen.
 */
using System;
using WELLEVIO.Core;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class ObstacleLauncher : RaceEntity
    {
        public bool Repeating = true;
        public bool AutoFire = true;
        /// <summary>
        /// Compared as a squared distance; Reset re-rolls it between 4000 and 4800.
        /// </summary>
        float launchRange = 4800;
        Tweener tweener = new Tweener();
        bool launched = false;
        Obstacle obstacle = null;
        public Player Player;

        public ObstacleLauncher()
        {

        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);

            if (AutoFire && Player != null && !launched)
            {
                CheckPlayerDistance();
            }

            tweener.Update(deltaTime);

            if (ShouldRespawn && launched)
            {
                Reset();
            }
        }

        /// <summary>
        /// Creates and launches a rock 
        /// </summary>
        public void Launch()
        {
            launched = true;
            Obstacle o = new Obstacle();
            o.View = new Sprite(Game.Instance.Assets.GetTextureRegion("stone_00"));
            o.View.SetAnchor(.5f);
            o.View.SetScale(2f);
            o.View.Y = -o.View.Height * .4f;
            o.AddChild(o.View);

            o.shake = Player.shake;

            o.gravity = 3000;
            o.InitStoneEmitter();

            World.AddEntity(o, WorldPosition);

            // The target X is a random point within 90 units of 0.
            Vector2 targetPos = new Vector2(Mathf.RandomInt(-90, 90), 0);
            float theta = MathHelper.ToRadians(65);
            float distance = Math.Abs(WorldX - targetPos.X);
            float gravity = o.gravity;

            // Projectile range formula v0 = sqrt(d·g / sin 2θ). For example, d 1000, g 3000 and θ
            // 65° give sin 130° ≈ 0.766 and v0 ≈ 1979, so vel ≈ (836, 1794).
            float v0 = Mathf.Sqrt(distance * gravity / Mathf.Sin(2f * theta));
            Vector2 vel = new Vector2(v0 * Mathf.Cos(theta), v0 * Mathf.Sin(theta));

            o.velocity.X = vel.X * -Math.Sign(WorldX);
            // The vertical speed is doubled, and the horizontal sign depends only on WorldX, not
            // on the target.
            o.velocity.Y = vel.Y * 2;

            obstacle = o;

            int dir = Math.Sign(WorldX - targetPos.X);

            // With the numbers above, 836 / 1000 × 1.6 ≈ 1.34, which is passed to the tween as
            // 1340.
            float time = (vel.X / distance) * 1.6f;

            tweener.TweenTo(o.View, view => view.Rotation, Mathf.PI * 2 * dir, time * 1000);

            //Play sfx
            Audio.PlayOneShot(Utils.SelectRandom("sfx_boulder_launch_00", "sfx_boulder_launch_01"));
            Audio.PlayOneShot(Utils.SelectRandom("sfx_boulder_falling_00", "sfx_boulder_falling_02"));
        }

        public void Reset()
        {
            if (obstacle != null)
            {
                obstacle.Visible = false;
                obstacle.DestroyNextFrame = true;
                obstacle = null;
            }

            // A non-repeating launcher removes itself instead of re-arming.
            if (!Repeating)
            {
                DestroyNextFrame = true;
                return;
            }

            launched = false;
            launchRange = Mathf.RandomInt(4000, 4800);
        }

        public void CheckPlayerDistance()
        {
            // When this CameraZ is not greater than the player's, mult is 0 or −1, so the right
            // side is 0 or negative and the test can never pass.
            int mult = Math.Sign(CameraZ - Player.CameraZ);

            if ((LocalZ - Player.LocalZ) * (LocalZ - Player.LocalZ) + (WorldPosition.X - Player.WorldPosition.X) * (WorldPosition.X - Player.WorldPosition.X) < launchRange * launchRange * mult)
            {
                Launch();
            }
        }
    }
}
