/*
 * Builds a HUD avatar from a character icon chosen by racer name and centred on the container,
 * plus a side panel offset up and to the right. The panel holds a crystal icon and a count label.
 * Both are children of the panel, so their positions are in panel coordinates and they move with
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using WELLEVIO.Core;

namespace WELLEVIO {
    public class Avatar : Container {
        
        public readonly Sprite Image;
        public readonly Sprite Side;

        public Sprite SideIcon;
        public Text CrystalLabel;

        public Avatar(string racerType) : base() {

            AssetManager Assets = Game.Instance.Assets;

            switch (racerType) {
                case "catboy":
                    Image = new Sprite(Assets.GetTextureRegion("catboy_char_icon_00"));
                    break;
                case "owlette":
                    Image = new Sprite(Assets.GetTextureRegion("owlette_char_icon_00"));
                    break;
                case "gekko":
                    Image = new Sprite(Assets.GetTextureRegion("gekko_char_icon_00"));
                    break;
            
            }

            Image.SetAnchor(0.5f);
            AddChild(Image);


            Side = new Sprite(Assets.GetTextureRegion("hud_mini_top_left"));
            Side.SetPosition(58, -70);
            
            AddChild(Side);

            SideIcon = new Sprite(Assets.GetTextureRegion("hud_crystal_icon"));
            SideIcon.SetPosition(54, 44);
            SideIcon.SetAnchor(0.5f);
            Side.AddChild(SideIcon);

            // The label starts out showing "99" at 0.6 of the font size, centred just right of the
            // crystal icon inside the panel.
            CrystalLabel = new Text("99", new TextStyle(Game.Instance.Assets.GetSpriteFont("MidaRo-Regular"), Color.White));
            CrystalLabel.SetAnchor(0.5f);
            CrystalLabel.SetPosition(108, 46);
            CrystalLabel.SetScale(0.6f);
            Side.AddChild(CrystalLabel);
        }
    }
}
