/*
 * Builds the same seeded bridge ramp as the other bridge sections, then stands three cage
 * obstacles, each with a crystal emitter, on the side of the road away from the ramp. IsValid
 * applies the same rules as the plain bridge.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BridgeObstacleSection : Section
	{
		public float RampScale = 0.25f;
		
		public BridgeObstacleSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}
		
		public override void Create ()
		{
			int rampIndex = 0;
			int rampHeight = seed.Noise(startIndex * 3.9673f) < 0 ? 60 : 100;
			int rampX = seed.RandomInt(startIndex * 0.24563f, (int)(-track.RoadWidth * 0.8f), (int)(track.RoadWidth * 0.8f));
			
			// create ramp
			int rampLength = length - 6;
			track.AddRamp (rampX, startIndex + rampIndex, startIndex + rampLength + rampIndex, rampHeight, 4, RampScale);

			// create obstacles beside the ramp
			int side = rampX < 0 ? 1 : -1;
			
			int objCount = 3;
			for (int i = 0; i < objCount; i++)
			{
				Obstacle obstacle = new Obstacle ();
				obstacle.View = new Sprite (Game.Instance.Assets.GetTextureRegion ("moon_cage_01"));
				obstacle.View.SetAnchor (0.5f, 1);
				obstacle.View.SetScale(2);
				obstacle.AddChild (obstacle.View);
				obstacle.InitCrystalEmitter ();
				// Z uses integer division: for length 20, i*length/3 gives 0, 6 and 13, so the
				// cages stand at segments startIndex, startIndex + 7 and startIndex + 15.
				world.AddEntity (obstacle, new Vector3
				                 ((rampX + side * seed.RandomInt(startIndex * 0.6421f + i * 0.124f, 0, (int)(track.RoadWidth * 0.8f)) + side * 160),
				                  0,
				                  (startIndex + i) * track.SegmentLength + i * length/objCount * track.SegmentLength));				
			}
		}
		
		public override bool IsValid (int sectionIndex, string lastSectionType)
		{
			// check last section
			if (lastSectionType == "ramps" || lastSectionType == "bridge_orbs")
			{
				return false;
			}
			
			// stop if there are ramps behind this segment
			for (int i = startIndex; i < startIndex + length; i++)
			{
				RaceRoadSegment segment = track.Segments[i];
				Vector2 p1 = new Vector2 (segment.Point0.World.Z, segment.Point0.World.Y);
				Vector2 p2 = new Vector2 (segment.Point1.World.Z, segment.Point1.World.Y);
				// If a segment's (Z, Y) end points give an AngleBetween above 0.6 in magnitude,
				// that segment already slopes and the bridge is refused.
				if (Math.Abs (p1.AngleBetween (p2)) > 0.6f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
