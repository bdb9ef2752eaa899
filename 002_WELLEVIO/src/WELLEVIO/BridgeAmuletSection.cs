/*
 * Raises a seeded bridge ramp over most of the section and places a pickup above its far end, with
 * the pickup's art chosen by the selected character. IsValid rejects a spot right after ramp-type
 * sections or where the road already climbs steeply.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BridgeAmuletSection : Section
	{
		public float RampScale = 0.25f;
		
		public BridgeAmuletSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}
		
		public override void Create ()
		{
			int rampIndex = 0;
			int rampHeight = seed.Noise(startIndex * 3.9673f) < 0 ? 60 : 100;
			int rampX = seed.RandomInt(startIndex * 0.24563f, (int)(-track.RoadWidth * 0.8f), (int)(track.RoadWidth * 0.8f));

			// create ramp
			int rampLength = length - 6;
			// The ramp covers the first length - 6 segments and leaves six flat ones. For example,
			// length 20 gives a ramp from startIndex to startIndex + 14.
			track.AddRamp (rampX, startIndex + rampIndex, startIndex + rampLength + rampIndex, rampHeight, 4, RampScale);

			// create amulet on hump
			AmuletPickup amulet = new AmuletPickup (Game.Instance.Assets.GetTextureRegion ("hud_power_boost_" +
					Game.Instance.Common.selectedCharacter + "_on"));

			// The height is twice the ramp height less 60, so 60 gives 60 and 100 gives 140. The
			// pickup sits over the last ramp segment.
			world.AddEntity (amulet, new Vector3 (rampX, rampHeight * 2 - 60, (startIndex + rampLength - 1) * track.SegmentLength));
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
