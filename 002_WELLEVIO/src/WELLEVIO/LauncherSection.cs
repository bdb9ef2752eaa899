/*
 * Adds three launchers per section, each pushed to one seeded side of the road at twice RoadWidth
 * plus a seeded extra amount.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class LauncherSection : Section
    {
        public LauncherSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            int amount = 3;
            for (int i = 0; i < amount; i ++)
            {
                ObstacleLauncher obstacle = new ObstacleLauncher();

                int sign = seed.RandomSign(startIndex + i);
                float x = sign * track.RoadWidth * 2;

                // Z uses integer math: startIndex 100, length 30 and SegmentLength 200 give 20000,
                // 22200 and 24400.
                world.AddEntity(obstacle, new Vector3(x + seed.RandomInt(startIndex * 8.312f + i * 5.324f, 0, (int)(sign * track.RoadWidth)), 0, (startIndex + i) * track.SegmentLength + (i) * length / amount * track.SegmentLength));
            }
        }
    }
}
