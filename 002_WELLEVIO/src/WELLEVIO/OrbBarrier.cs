/*
 * Fills a 4-by-10 grid of fixed-type power pickups, 80 units apart, across the road near the
 * middle of the section.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class OrbBarrier : Section
    {
        public OrbBarrier(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
          
             int d = 80;
             int rows = 4;
            int columns = 10;
            // Middle of the section itself, minus one.
            float i = Mathf.Round(startIndex + length * 0.5f) - 1;

            for (int k = 0; k < rows; k++)
            {
                for (int j = 0; j < columns; j++)
                {
                    PowerPickup coin = new PowerPickup("catboy");


                    // Columns start at -RoadWidth and span 720 units, so with RoadWidth 360 they
                    // reach 360; rows step forward in Z by 80.
                    world.AddEntity(coin, new Vector3(-track.RoadWidth + j * d, 0, i * track.SegmentLength + k * d));
                }
            }
        }
    }
}
