/*
 * Collectable items on the track, all sharing the Pickup base, which is a RaceCar that never
 * accelerates. Pickup tracks two flags, Active and Hidden, and Collectable is true only when the
 * pickup is active and not hidden. Collect hides the view and deactivates it, and Update brings it
 * back when Respawn and ShouldRespawn both hold. The subclasses differ in texture, hit radius and
 * effects: crystals add a looping shine, the hidden crystal starts transparent until Show is
 * called, and the power orb picks its colour from a racer type string.
 */
using WELLEVIO.Core;
using Microsoft.Xna.Framework;
using WELLEVIO.Particles;

namespace WELLEVIO
{
    public class AmuletPickup : Pickup
    {
        public AmuletPickup(TextureRegion2D texture) : base(texture)
        {
            HitRadius = 60;
        }
    }

    public class CrumbPickup : Pickup
    {
        public CrumbPickup() : base(Game.Instance.Assets.GetTextureRegion("pickup_moon_crystal_crumb_00"))
        {
            Active = true;
            Hidden = false;
        }
    }

    public class CrystalPickup : Pickup
    {
        protected AnimatedSprite vfxAnimation; //The shine effect

        public CrystalPickup() : base(Game.Instance.Assets.GetTextureRegion("pickup_moon_crystal_01"))
        {
            vfxAnimation = CreateVFX();
            vfxAnimation.Y = -112;
            vfxAnimation.Play();
            AddChild(vfxAnimation);

            Active = true;
            Hidden = false;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but with a texture chosen by the caller;
        /// HiddenCrystalPickup uses this one.
        /// </summary>
        public CrystalPickup(TextureRegion2D texture) : base(texture)
        {            
            vfxAnimation = CreateVFX();
            vfxAnimation.Y = -112;
            vfxAnimation.Play();
            AddChild(vfxAnimation);

            Active = true;
            Hidden = false;
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);
            vfxAnimation.Update(deltaTime);
        }
        public override void Collect(RaceEntity entity)
        {
            base.Collect(entity);

            // Hides the shine along with the view that base.Collect hides.
            vfxAnimation.Visible = false;
        }

        private AnimatedSprite CreateVFX()
        {
            AnimatedSprite anim = new AnimatedSprite(
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_00"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_01"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_02"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_03"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_04"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_05"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_06"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_07"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_08"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_09"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_10"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_11"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_12"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_13"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_14"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_15"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_16"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_17"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_18"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_19"),
                    Game.Instance.Assets.GetTextureRegion("fx_magic_001_20")
                );

            anim.SetScale(2f);
            anim.SetAnchor(0.5f);
            // Looping, so the shine repeats while it stays visible.
            anim.Looping = true;
            return anim;
        }
    }

    public class HiddenCrystalPickup : CrystalPickup
    {
        public HiddenCrystalPickup() : base(Game.Instance.Assets.GetTextureRegion("pickup_owlette_crystal_00"))
        {
            // Runs after the CrystalPickup constructor has set Active to true and Hidden to false,
            // so this call overrides both and the pickup starts uncollectable.
            Hide();
        }

        public void Show()
        {
            // Uses Alpha rather than Visible, so hiding or showing does not trigger the respawn
            // check in Pickup.Update, which tests View.Visible.
            View.Alpha = 1f;
            Hidden = false;
            Active = true;

            vfxAnimation.Visible = true;
        }

        public void Hide()
        {
            View.Alpha = 0f;            
            Hidden = true;
            Active = false;

            vfxAnimation.Visible = false;
        }
    }

    public class Pickup : RaceCar
    {
        public bool Hidden { get; set; }
        public bool Respawn { get; set; }
        public bool Collectable
        {
            get
            {
                // Both flags count: a pickup that is inactive, or one that is active but hidden,
                // is not collectable.
                return Active && !Hidden;
            }
        }

        public Pickup(TextureRegion2D texture)
        {
            MaxAcceleration = 0;
            Friction = 0.2f;
            // The base hit radius is 20; subclasses and callers override it (amulet 60, power orb
            // 30, hoop crystal 80).
            HitRadius = 20;
            Hidden = false;
            Respawn = true;
            Active = true;

            View = new Sprite(texture);
            View.Y = -40;
            View.SetAnchor(0.5f, 1);
            AddChild(View);
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);

            // The !View.Visible check limits this to pickups hidden by Collect, and once the view
            // is restored the branch stops firing.
            if (Respawn && ShouldRespawn && !View.Visible)
            {
                View.Visible = true;
                Active = true;
            }
        }

        public virtual void Collect(RaceEntity entity)
        {
            // Virtual, so crystals can also hide their extra effects; overrides call base to keep
            // the view and the Active flag in step.
            View.Visible = false;
            Active = false;
        }
    }

    public class PowerPickup : Pickup
    {
        public PowerPickup(string racerType) : base(GetTexture(racerType))
        {
            HitRadius = 30;
        }

        private static TextureRegion2D GetTexture(string racerType)
        {
            // "owlette" gives red, "gekko" gives green, and any other value, including null, falls
            // through to the default blue orb.
            switch(racerType)
            {
                case "owlette":
                    return Game.Instance.Assets.GetTextureRegion("pickup_powerorb_red_00");
                case "gekko":
                    return Game.Instance.Assets.GetTextureRegion("pickup_powerorb_green_00");
                default:
                    return Game.Instance.Assets.GetTextureRegion("pickup_powerorb_blue_00");
            }
        }
    }
}
