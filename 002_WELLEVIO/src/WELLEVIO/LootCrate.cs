/*
 * Builds the sprite tree for a loot crate with every texture empty. Other code fills the public
 * fields with textures. trunk and lid are direct children. Red, green and blue overlays are hidden
 * under trunk. The lock sits on the lid with hidden coloured overlays at 0.8 alpha. trunkNeon and
 * lidNeon are created but not added to the tree here, so they are drawn only if other code
 * attaches them.
 */
namespace WELLEVIO
{
    public class LootCrate : Container
    {
        public Sprite 
            trunk, trunkNeon,
            trunkRed, trunkGreen, trunkBlue,
            lid, lidNeon, 
            lootLock, 
            lootLockRed, lootLockGreen, lootLockBlue;

        public LootCrate() 
        { 
            WELLEVIO.Core.AssetManager assets = Game.Instance.Assets;

            trunk = new Sprite(TextureRegion2D.Empty);
            trunk.SetAnchor(0.5f);
            AddChild(trunk);

            trunkNeon = new Sprite(TextureRegion2D.Empty);
            trunkNeon.SetAnchor(0.5f);

            trunkRed = new Sprite(TextureRegion2D.Empty);
            trunkRed.SetAnchor(0.5f);
            trunkRed.Visible = false;
            trunk.AddChild(trunkRed);

            trunkGreen = new Sprite(TextureRegion2D.Empty);
            trunkGreen.SetAnchor(0.5f);
            trunkGreen.Visible = false;
            trunk.AddChild(trunkGreen);

            trunkBlue = new Sprite(TextureRegion2D.Empty);
            trunkBlue.SetAnchor(0.5f);
            trunkBlue.Visible = false;
            trunk.AddChild(trunkBlue);

            lid = new Sprite(TextureRegion2D.Empty);
            // The lid sits 114 units above the trunk's centre with a slight tilt of -0.048
            // radians.
            lid.Y = -114;
            lid.SetAnchor(0.5f);
            lid.Rotation = -0.048f;
            AddChild(lid);

            lidNeon = new Sprite(TextureRegion2D.Empty);
            lidNeon.SetAnchor(0.5f);

            lootLock = new Sprite(TextureRegion2D.Empty);
            // The lock is a child of the lid, so it moves and rotates with the lid, offset by (2,
            // 32) in the lid's space.
            lootLock.SetPosition(2, 32);
            lootLock.SetAnchor(0.5f);
            lid.AddChild(lootLock);

            lootLockRed = new Sprite(TextureRegion2D.Empty);
            lootLockRed.Alpha = 0.8f;
            lootLockRed.SetAnchor(0.5f);
            lootLockRed.Visible = false;
            lootLock.AddChild(lootLockRed);

            lootLockGreen = new Sprite(TextureRegion2D.Empty);
            lootLockGreen.Alpha = 0.8f;
            lootLockGreen.SetAnchor(0.5f);
            lootLockGreen.Visible = false;
            lootLock.AddChild(lootLockGreen);

            lootLockBlue = new Sprite(TextureRegion2D.Empty);
            lootLockBlue.Alpha = 0.8f;
            lootLockBlue.SetAnchor(0.5f);
            lootLockBlue.Visible = false;
            lootLock.AddChild(lootLockBlue);
        }
    }
}
