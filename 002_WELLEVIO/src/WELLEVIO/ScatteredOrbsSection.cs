/*
 * Scatters seven power pickups of the selected character at seeded lateral positions, evenly
 * spaced in Z through the section after its first two indices.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class ScatteredOrbsSection : Section
    {
        public ScatteredOrbsSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            int n = 7;
            int initialZ = (startIndex + 2) * track.SegmentLength;
            float zLength = (length - 2) * track.SegmentLength;

            for (int i = 0; i < n; i ++)
            {
                PowerPickup coin = new PowerPickup(Game.Instance.Common.selectedCharacter);
                // Z steps by zLength/7 and never reaches the end: startIndex 10, length 16 and
                // SegmentLength 200 give 2400 to 4800 in steps of 400.
                world.AddEntity(coin, new Vector3(
                    Mathf.Round(seed.RandomInt(startIndex + i, (int)(-track.RoadWidth), (int)track.RoadWidth)),
                    0,
                    Mathf.Round(initialZ + i / (float)n * zLength)
               ));
            }
        }
    }
}
