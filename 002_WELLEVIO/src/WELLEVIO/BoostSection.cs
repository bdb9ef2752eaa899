/*
 * Places boost pads on every segment whose global index is a multiple of 8, each at a seeded X
 * within 90% of the road width either side of centre. For each pad it builds a BoostSegment
 * spanning that segment, stores it on the road segment, and adds a BoostPad entity wrapping it to
 * the world.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BoostSection : Section
	{
		public BoostSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}
		
		public override void Create ()
		{
			int delay = 8;
			for (int i = startIndex; i < startIndex + length; i++)
			{
				if (i % delay == 0)
				{
					RaceRoadSegment segment = track.Segments[i];

					Vector3 pos = new Vector3 (seed.RandomInt (i * 0.423143f, (int)(-track.RoadWidth * 0.9f), (int)(track.RoadWidth * 0.9f)),
					                           0,
					                           i * track.SegmentLength);
					
					// boost
					BoostSegment boostSegment = new BoostSegment (new TextureRegion2D[] {
						Game.Instance.Assets.GetTextureRegion ("track_boostpad_00"),
						Game.Instance.Assets.GetTextureRegion ("track_boostpad_01"),
						Game.Instance.Assets.GetTextureRegion ("track_boostpad_02")
					}, 0.25f);
					boostSegment.Point0.World.X = pos.X;
					// Y values come from the road segment's end points, so the pad sits on the
					// road's slope.
					boostSegment.Point0.World.Y = segment.Point0.World.Y;
					boostSegment.Point0.World.Z = pos.Z;
					
					boostSegment.Point1.World.X = pos.X;
					boostSegment.Point1.World.Y = segment.Point1.World.Y;
					boostSegment.Point1.World.Z = pos.Z + track.SegmentLength;
					segment.boostSegment = boostSegment;
					
					// create boostpad in entity
					BoostPad boostPad = new BoostPad (boostSegment);
					world.AddEntity (boostPad, pos);
				}
			}
		}
	}
}
