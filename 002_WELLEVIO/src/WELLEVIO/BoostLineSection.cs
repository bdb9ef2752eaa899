/*
 * Lays a single full-width boost strip on the section's first segment. It attaches a BoostSegment
 * to that road segment and adds a BoostPad entity that uses it.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	class BoostLineSection : Section
	{
		public BoostLineSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}
		
		public override void Create ()
		{
			int i = startIndex;
			RaceRoadSegment segment = track.Segments[i];
			
			Vector3 pos = new Vector3 (0,
			                           0,
			                           i * track.SegmentLength);
			
			// boost
			BoostSegment boostSegment = new BoostSegment (new TextureRegion2D[] {
				Game.Instance.Assets.GetTextureRegion ("track_boostpad_00"),
				Game.Instance.Assets.GetTextureRegion ("track_boostpad_01"),
				Game.Instance.Assets.GetTextureRegion ("track_boostpad_02")
			}, 1.0f);
			// The heights are copied from the road segment's own end points, so the strip follows
			// the road's slope from this segment's Z to the next.
			boostSegment.Point0.World.X = pos.X;
			boostSegment.Point0.World.Y = segment.Point0.World.Y;
			boostSegment.Point0.World.Z = pos.Z;
			
			boostSegment.Point1.World.X = pos.X;
			boostSegment.Point1.World.Y = segment.Point1.World.Y;
			boostSegment.Point1.World.Z = pos.Z + track.SegmentLength;
			segment.boostSegment = boostSegment;
			
			// create boostpad in entity
			BoostPad boostPad = new BoostPad (boostSegment);
			// The cast applies before the doubling, so a RoadWidth of 300.7 gives 600.
			boostPad.collisionWidth = (int)track.RoadWidth*2;
			world.AddEntity (boostPad, pos);
		}
	}
}
