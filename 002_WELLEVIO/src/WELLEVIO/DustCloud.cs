/*
 * Plays a one-shot smoke animation as a race entity. The constructor builds the sprite, scales it,
 * lifts it 40 units and starts it at frame 0. Update moves the entity and advances the animation
 * each frame. When the animation-complete signal fires, the sprite is hidden and the entity is
 * marked for removal on the next frame.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Core;
using System.Collections.Generic;
using System.Linq;

namespace WELLEVIO
{
    public class DustCloud : RaceEntity
    {
        public AnimatedSprite dustVFX { get; protected set; }

        public DustCloud (float scale = 1f)
        {
            dustVFX = CreateDustVFX();
            dustVFX.SetScale(scale);
            dustVFX.Y = 40;
            AddChild(dustVFX);

            // Without this handler the cloud would stay in the world after its last frame.
            dustVFX.Signals.animationComplete.Add((sender, e) => OnComplete(), 0);

            dustVFX.GotoAndPlay(0);
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve,slope, deltaTime);

            dustVFX.Update(deltaTime);
        }

        private AnimatedSprite CreateDustVFX()
        {
            AssetManager assets = Game.Instance.Assets;
            List<TextureRegion2D> frames = new List<TextureRegion2D>();

            // Frames 0 to 20 inclusive give 21 regions, and at speed 40 they make up the whole
            // animation.
            for (int i = 0; i <= 20; i++) {
                frames.Add(assets.GetTextureRegion("fx_smoke_011_" + Utils.PadNum(i, 2)));
            }

            AnimatedSprite spark = new AnimatedSprite(frames.ToArray());
            spark.SetAnchor(0.5f, 1f);
            spark.AnimationSpeed = 40;

            return spark;
        }

        private void OnComplete()
        {
            dustVFX.Visible = false;
            DestroyNextFrame = true;
        }
    }
}
