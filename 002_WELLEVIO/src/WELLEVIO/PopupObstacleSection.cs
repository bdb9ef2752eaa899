/*
 * Builds three PopupObstacle entities per section, each with a bottom-anchored double-scale cage
 * sprite and a crystal emitter, and adds them at noise-based lateral positions.
 */
namespace WELLEVIO
{
    /// <summary>
    /// Like ObstacleSection, but with pop-up cages whose view starts lowered by its height.
    /// </summary>
    public class PopupObstacleSection : Section
    {
        public PopupObstacleSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }
         
         
     
        public override void Create()
        {
            int amount = 3;
            for (int i = 0; i < amount; i ++)
            {
                PopupObstacle popup = new PopupObstacle();
                popup.View = new Sprite(Game.Instance.Assets.GetTextureRegion("moon_cage_01"));
                popup.View.SetAnchor(0.5f, 1f);
                popup.View.SetScale(2);
                popup.View.Y = popup.View.Height;
                popup.AddChild(popup.View);
                popup.InitCrystalEmitter();

                // The lateral position is Noise(startIndex + i) times RoadWidth. Z advances i
                // segments plus i thirds of the section, so length 30 puts the three at offsets 0,
                // 11 and 22 segments.
                world.AddEntity(popup, new Microsoft.Xna.Framework.Vector3(seed.Noise(startIndex + i) * world.Track.RoadWidth, 0, (startIndex + i) * track.SegmentLength + (i) * length / amount * track.SegmentLength));
            }
        }
    }
}
