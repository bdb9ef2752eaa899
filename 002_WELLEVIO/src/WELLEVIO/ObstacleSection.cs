/*
 * Places three cage obstacles per section at noise-based lateral positions. Each has a
 * bottom-anchored, double-scale sprite and a crystal emitter.
 */
namespace WELLEVIO
{
    public class ObstacleSection : Section
    {
        public ObstacleSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }
         
         
     
        public override void Create()
        {
            int amount = 3;
            for (int i = 0; i < amount; i ++)
            {
Obstacle            obstacle = new Obstacle();
                obstacle.View = new Sprite(Game.Instance.Assets.GetTextureRegion("moon_cage_01"));
                obstacle.View.SetAnchor(0.5f, 1f);
                obstacle.View.SetScale(2);
                obstacle.AddChild(obstacle.View);
                obstacle.InitCrystalEmitter();

                // Z is startIndex + i segments plus i thirds of the section, using integer
                // division, which spreads the three across it.
                world.AddEntity(obstacle, new Microsoft.Xna.Framework.Vector3(seed.Noise(startIndex + i) * world.Track.RoadWidth, 0, (startIndex + i) * track.SegmentLength + (i) * length / amount * track.SegmentLength));
            }
        }
    }
}
