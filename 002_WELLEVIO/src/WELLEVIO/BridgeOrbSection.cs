/*
 * Builds the seeded bridge ramp and lines the selected character's power pickups along the first
 * half of it. The seed decides whether they sit on the ramp's line or 160 to one side.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BridgeOrbSection : Section
	{
		public float RampScale = 0.25f;
		
		public BridgeOrbSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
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

			// hidden direction
			int hiddenSide = seed.RandomSign (startIndex * 8.10243f);
			int hiddenX;
			// A positive sign keeps the pickups on the ramp's line, a negative one shifts them 160
			// right, and any other result shifts them 160 left.
			if (hiddenSide > 0) {
				hiddenX = 0;
			} else if (hiddenSide < 0) {
				hiddenX = 160;
			} else {
				hiddenX = -160;
			}
			double pickupLen = rampLength * 0.5;
			// The loop runs while i is below half of rampLength, so a rampLength of 14 gives 7
			// pickups and 15 gives 8.
			for (int i = 0; i < pickupLen; i++) {
				PowerPickup pickup = new PowerPickup (Game.Instance.Common.selectedCharacter);
				
				world.AddEntity (pickup, new Vector3 (rampX + hiddenX, 0, Mathf.Round((startIndex + i) * track.SegmentLength)));
			}
		}

		public override bool IsValid (int sectionIndex, string lastSectionType)
		{
			// check last section
			if (lastSectionType == "ramps" || lastSectionType == "bridge")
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
