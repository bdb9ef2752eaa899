/*
 * Spaces hoops every eight indices through a section, raised to height 1000 at a noise-based
 * lateral position. Further seeded rolls turn some of them into boosts and hang a crystal 100
 * units below some.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class HoopSection : Section
    {
        public HoopSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            int offset = 8;
            // Skips the first and last index; e.g. length 20 yields hoops at offsets 1, 9 and 17.
            for (int i = startIndex + 1; i < startIndex + length - 1; i += offset)
            {
                // hoop
                Hoop hoop = new Hoop();
                world.AddEntity(hoop, new Vector3(seed.Noise(i * 0.543223f) * track.RoadWidth, 1000, i * track.SegmentLength), true);

                if (seed.RandomInt(i * 0.8264365f, 0, 2) == 0)
                {
                    hoop.ConvertToBoost();
                }

                if (seed.RandomInt(i * 1.62763f, 0, 2) == 0)
                {
                    CrystalPickup o = hoop.CreateCrystal();
                    Vector3 p = hoop.WorldPosition;
                    p.Y -= 100;
                    world.AddEntity(o, p);
                }
            }
        }
    }
}
