/*
 * Draws a lives bar of three icons on a background, with every texture name built from the
 * racerType prefix. SetLives switches one icon to its "off" texture, and ResetLives restores all
 * three icons to the "on" texture in a staggered sequence.
 */
using System.Linq.Expressions;

namespace WELLEVIO
{
    public class LifeMeter : Container
    {
        private readonly string racerType;

        private Sprite[] lifeIcons = new Sprite[3];

        public LifeMeter(string racerType)
        {
            this.racerType = racerType;

            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

            Sprite meter = new Sprite(assets.GetTextureRegion(racerType + "_lives_bg_0"));
            meter.SetAnchor(0.5f);
            AddChild(meter);

            int size = 60;

            for(int i = 0; i < lifeIcons.Length; i++)
            {
                Sprite icon = new Sprite(assets.GetTextureRegion(racerType + "_life_icon_0"));
                icon.SetAnchor(0.5f);
                // Spaces the icons 60 apart and centres them on the meter: with 3 icons, i = 0, 1,
                // 2 gives X = -60, 0 and 60.
                icon.X = -size * (lifeIcons.Length - 1) / 2 + size * i;
                meter.AddChild(icon);
                lifeIcons[i] = icon;
            }
        }

        public void SetLives(int health)
        {
            // Values outside 0..2 are ignored. Each call turns off only the icon at index health;
            // for example, SetLives(2) turns off the third icon.
            if (health >= 0 && health < lifeIcons.Length)
            {
                Sprite icon = lifeIcons[health];
                TextureRegion2D frame = Game.Instance.Assets.GetTextureRegion(racerType + "_life_icon_off_0");
                icon.TextureRegion = frame;
            }
        }

        public void ResetLives()
        {
            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;
            TextureRegion2D frame = assets.GetTextureRegion(racerType + "_life_icon_0");

            for (int i = 0; i < lifeIcons.Length; i++)
            {
                Sprite icon = lifeIcons[i];

                // Restores icon i after i * 0.15, so the icons come back at 0, 0.15 and 0.3. The
                // icon variable is declared inside the loop, so each callback captures its own
                // icon.
                Utils.Delay(i * 0.15f, () =>
                {
                    icon.TextureRegion = frame;
                });
            }
        }
    }
}
