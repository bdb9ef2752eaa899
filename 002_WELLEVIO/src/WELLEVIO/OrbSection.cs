/*
 * Lays one power pickup of the selected character per index along a sine wave around a seeded
 * lateral offset.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class OrbSection : Section
    {
        public float Frequency = 0.6f;
        public float Amplitude = 60;

        public OrbSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            // Ceil and floor keep the bounds inside plus or minus half RoadWidth.
            int offset = seed.RandomInt(startIndex, Mathf.FastCeilToInt(-track.RoadWidth * 0.5f), Mathf.FastFloorToInt(track.RoadWidth * 0.5f));
            // Leaves four indices at the start and two at the end empty; length 20 gives 14
            // pickups.
            for (int i = startIndex + 4; i < startIndex + length - 2; i ++)
            {
                PowerPickup coin = new PowerPickup(Game.Instance.Common.selectedCharacter);

                float x = offset + Mathf.Sin(i * Frequency) * Amplitude;

                world.AddEntity(coin, new Vector3(x, 0, i * track.SegmentLength));
            }
        }
    }
}
