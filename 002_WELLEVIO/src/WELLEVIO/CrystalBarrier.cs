/*
 * Fills a grid of crystal pickups, ten across and four deep, starting at the road's left edge
 * around the middle of the section.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class CrystalBarrier : Section
	{
		public CrystalBarrier (int startIndex, int length, RaceWorld world, Track track, Seed seed): base (startIndex, length, world, track, seed)
		{
		}
		
		public override void Create ()
		{
			int delay = 80;
			int h = 4;
			int w = 10;
			// The centre of the section: for start 100 and length 20 it is segment 109.
			float middle = startIndex + Mathf.Round (length*0.5f) - 1;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					// Columns and rows are 80 apart, so the grid spans 720 across from -RoadWidth
					// and 240 along Z from the middle segment.
					Vector3 worldPosition = new Vector3 (-track.RoadWidth + x * delay,
                        0,
                        middle * track.SegmentLength + y * delay);

					CrystalPickup newObstacle = new CrystalPickup ();
					world.AddEntity (newObstacle, worldPosition);
				}
			}
			
		}
	}
}
