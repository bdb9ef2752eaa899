/*
 * Builds one short jump ramp at a seeded segment and a seeded lateral position inside the section,
 * then puts a boost pad at its foot.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BoostRampSection : Section
	{
		public float RampScale
		{
			get;
			set;
		} = 0.25f;
		
		public BoostRampSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}

		public override void Create ()
		{
			int rampLength = 4;
			// The upper bound leaves room for the four ramp segments before the section ends.
			int rampIndex = seed.RandomInt(startIndex * 0.364343f, startIndex, startIndex + length - rampLength);
			int rampX = seed.RandomInt(startIndex * 0.456353f, (int)(-track.RoadWidth * 0.8f), (int)(track.RoadWidth * 0.8f));
			
			// create ramp
			track.AddRamp (rampX, rampIndex, rampIndex + rampLength, 120, 9999, RampScale);

			// create boost pad
			BoostPad boostpad = new BoostPad ();
			Vector3 pos = new Vector3 (rampX, 0, rampIndex * track.SegmentLength);
			track.World.AddEntity (boostpad, pos);
		}
	}
}
