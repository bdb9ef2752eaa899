/*
 * A smashable obstacle built on RaceCar that never accelerates and that plays a smash animation
 * and a particle burst when hit. Each frame, Update advances its two animations and any emitters.
 * The first time it lands with a shake attached, it fires a one-off impact: screen shake, smoke, a
 * texture swap and a sound. Smash hides the main view, starts the smash animation and turns on one
 * emitter. When that animation finishes, it hides itself and, two seconds later, flags the
 * obstacle for removal. Emitters must be created with InitCrystalEmitter or InitStoneEmitter
 * before they can fire.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using WELLEVIO.Core;
using WELLEVIO.Particles;

namespace WELLEVIO
{
    public class Obstacle : RaceCar
    {
        public string Type = "none";
        /// <summary>
        /// Guards Smash, so a second hit does nothing.
        /// </summary>
        public bool Smashed = false;
        /// <summary>
        /// Latches after the first landing, so the impact effects run only once.
        /// </summary>
        public bool Impact = false;
        /// <summary>
        /// While this is null, no landing impact is detected.
        /// </summary>
        public Shake shake;
        public float rotSpeed;
        protected AnimatedSprite smashVFX;
        protected AnimatedSprite smokeVFX;
        public Emitter crystalEmitter;
        public Emitter stoneEmitter;

        public bool playedSFX = false;

        public Obstacle()
        {
            MaxAcceleration = 0;
            Restitution = 0;
            Friction = 0.2f;

            smashVFX = CreateSmashVFX();
            // When the smash animation completes, removal starts: the effect hides, then after a
            // 2-second delay the obstacle is flagged DestroyNextFrame.
            smashVFX.Signals.animationComplete.Add((sender, e) =>
            {
                smashVFX.Visible = false;

                Utils.Delay(2f, () =>
                {
                    DestroyNextFrame = true;
                });
            });
            this.AddChild(smashVFX);

            smokeVFX = CreateSmokeVFX();
            smokeVFX.Visible = false;
            smokeVFX.Signals.animationComplete.Add((sender, e) =>
            {
                smokeVFX.Visible = false;
            });
            this.AddChild(smokeVFX);
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);

            smashVFX.Update(deltaTime);
            smokeVFX.Update(deltaTime);

            //Detect Impact and shake screen
            if (shake != null && IsGrounded && !Impact)
            {
                Impact = true;

                // Adds to the existing Trauma value instead of replacing it.
                shake.Trauma += 0.3f;

                smokeVFX.Visible = true;
                smokeVFX.GotoAndPlay(0);
                // The view keeps the impact texture from here on, because nothing here switches it
                // back.
                View.TextureRegion = Game.Instance.Assets.GetTextureRegion("stone_impact_00");
                Audio.PlayOneShot("sfx_boulder_land_00", "sfx_boulder_land_01", "sfx_boulder_land_02", "sfx_boulder_land_03", "sfx_boulder_land_04");
            }

            if (stoneEmitter != null)
            {
                stoneEmitter.Update(deltaTime);
            }

            if (crystalEmitter != null)
            {
                crystalEmitter.Update(deltaTime);
            }
        }

        public void Smash(RaceEntity entity)
        {
            if (Smashed)
            {
                return;
            }

            Smashed = true;

            View.Visible = false;

            smashVFX.GotoAndPlay(0);

            SmashEmit();
        }

        public void SmashEmit()
        {
            if (crystalEmitter != null)
            {
                crystalEmitter.Emit = true;
            }
            else if (stoneEmitter != null)
            {
                stoneEmitter.Emit = true;
            }
        }

        private AnimatedSprite CreateSmashVFX()
        {
            AssetManager assets = Game.Instance.Assets;
            List<TextureRegion2D> frames = new List<TextureRegion2D>();

            // Five frames, indices 0 through 4.
            for (int i = 0; i <= 4; i++)
            {
                frames.Add(assets.GetTextureRegion("fx_impact_017_" + Utils.PadNum(i, 2)));
            }

            AnimatedSprite anim = new AnimatedSprite(frames.ToArray());
            anim.SetScale(2f);
            anim.SetAnchor(0.5f);

            return anim;
        }

        private AnimatedSprite CreateSmokeVFX()
        {
            AssetManager assets = Game.Instance.Assets;
            List<TextureRegion2D> frames = new List<TextureRegion2D>();

            // 21 frames, indices 0 through 20, anchored at the horizontal centre and bottom edge.
            for (int i = 0; i <= 20; i++)
            {
                frames.Add(assets.GetTextureRegion("fx_smoke_011_" + Utils.PadNum(i, 2)));
            }

            AnimatedSprite anim = new AnimatedSprite(frames.ToArray());
            anim.SetScale(6f);
            anim.SetAnchor(0.5f, 1f);

            return anim;
        }

        public void InitCrystalEmitter()
        {
            AssetManager assets = Game.Instance.Assets;
            EmitterConfig config = new EmitterConfig(assets.GetJson("particle_crystal_cage_explode_01"));

            TextureRegion2D[] textures = new TextureRegion2D[]
            {
                assets.GetTextureRegion("moon_cage_particles_00"),
                assets.GetTextureRegion("moon_cage_particles_01"),
                assets.GetTextureRegion("moon_cage_particles_02"),
                assets.GetTextureRegion("moon_cage_particles_03"),
                assets.GetTextureRegion("moon_cage_particles_04")
            };

            crystalEmitter = new Emitter(this, textures, config);
            // Created idle, so particles start only when SmashEmit sets Emit.
            crystalEmitter.Emit = false;
        }

        public void InitStoneEmitter()
        {
            AssetManager assets = Game.Instance.Assets;
            EmitterConfig config = new EmitterConfig(assets.GetJson("particle_boulder_explode_01"));

            TextureRegion2D[] textures = new TextureRegion2D[]
            {
                assets.GetTextureRegion("stone_particle_00"),
                assets.GetTextureRegion("stone_particle_01"),
                assets.GetTextureRegion("stone_particle_02")
            };

            stoneEmitter = new Emitter(this, textures, config);
            stoneEmitter.Emit = false;
        }
    }
}
