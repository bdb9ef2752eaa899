/*
 * Reward badge built from three stacked background layers and a power-up icon chosen by character
 * and type. Two tweens that repeat forever keep it moving. The outer layer spins smoothly. The
 * middle layer turns the other way in 15-degree steps.
 */
using WELLEVIO.Particles;
using Microsoft.Xna.Framework;
using System.Linq.Expressions;

namespace WELLEVIO
{
    public class LootReward : Sprite
    {
        public Tween innerTween;
        public Tween outerTween;
        public Sprite icon;
        public Emitter emitter;
        /// <summary>
        /// The caller's tweener owns both animations. Only the outer tween is kept, in outerTween;
        /// the stepped inner tween is not stored.
        /// </summary>
        public LootReward(string character, int type, Tweener tweener) : base(Game.Instance.Assets.GetTextureRegion("powerup_bg_1")) {
            SetAnchor(0.5f);

            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

            Sprite inner = new Sprite(assets.GetTextureRegion("powerup_bg_2"));
            inner.SetAnchor(0.5f);
            AddChild(inner);

            Sprite outer = new Sprite(assets.GetTextureRegion("powerup_bg_3"));
            outer.SetAnchor(0.5f);
            AddChild(outer);

            // Stays Empty when the character is not "catboy", "owlette" or "gekko", or when type
            // is outside 0..3.
            TextureRegion2D iconTexture = TextureRegion2D.Empty;

            // For each character, type 0 maps to amulet, 1 to speed, 2 to steering and 3 to boost;
            // the character name is the texture suffix.
            switch(character)
            {
                case "catboy":
                {
                    switch (type)
                    {
                        case 0:
                            iconTexture = assets.GetTextureRegion("icon_powerup_amulet_catboy");
                        break;
                        case 1:
                            iconTexture = assets.GetTextureRegion("icon_powerup_speed_catboy");
                        break;
                        case 2:
                            iconTexture = assets.GetTextureRegion("icon_powerup_steering_catboy");
                        break;
                        case 3:
                            iconTexture = assets.GetTextureRegion("icon_powerup_boost_catboy");
                        break;
                    }
                }
                break;
                case "owlette":
                {
                    switch (type)
                    {
                        case 0:
                            iconTexture = assets.GetTextureRegion("icon_powerup_amulet_owlette");
                        break;
                        case 1:
                            iconTexture = assets.GetTextureRegion("icon_powerup_speed_owlette");
                        break;
                        case 2:
                            iconTexture = assets.GetTextureRegion("icon_powerup_steering_owlette");
                        break;
                        case 3:
                            iconTexture = assets.GetTextureRegion("icon_powerup_boost_owlette");
                        break;
                    }
                }
                break;
                case "gekko":
                {
                    switch (type)
                    {
                        case 0:
                            iconTexture = assets.GetTextureRegion("icon_powerup_amulet_gekko");
                        break;
                        case 1:
                            iconTexture = assets.GetTextureRegion("icon_powerup_speed_gekko");
                        break;
                        case 2:
                            iconTexture = assets.GetTextureRegion("icon_powerup_steering_gekko");
                        break;
                        case 3:
                            iconTexture = assets.GetTextureRegion("icon_powerup_boost_gekko");
                        break;
                    }
                }
                break;
            }

            this.icon = new Sprite(iconTexture);
            icon.SetAnchor(0.5f);
            icon.Visible = true;
            AddChild(icon);

            // Turns the outer layer from its current rotation to a full 2π over 2000 time units,
            // then repeats with no delay.
            this.outerTween = tweener.TweenTo<Sprite, float>(outer, (a) => a.Rotation, MathHelper.TwoPi, 2000, 0).RepeatForever(0);

            // rot goes from 0 to 1 every 800 units. On each update it becomes an angle of -rot *
            // 2π, snapped to the nearest 15 degrees. For example, rot 0.1 gives -36°, and -36 / 15
            // = -2.4, which rounds to -2, so the layer shows -30°.
            TweenableValue rot = new TweenableValue(0);
            tweener.TweenTo(rot, (a) => a.value, 1, 800, 0).RepeatForever(0).OnUpdate(() => {
                float roundAngle = MathHelper.ToRadians(15);
                inner.Rotation = -rot.value * MathHelper.TwoPi;
                inner.Rotation = Mathf.Round(inner.Rotation / roundAngle) * roundAngle;
            });
        }
    }
}
