/*
 * Raises a single seeded bridge ramp. Its height is 60 or 100 depending on the sign of the seed
 * noise, its X lies within 80% of the road width from centre, and it spans all but the last six
 * segments.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BridgeSection : Section
	{
		public float RampScale = 0.25f;
		
		public BridgeSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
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
				if (Math.Abs (p1.AngleBetween (p2)) > 0.6f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
