using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class BridgeCrystalSection : Section
	{
		public float RampScale = 0.25f;
		
		public BridgeCrystalSection (int startIndex, int length, RaceWorld world, Track track, Seed seed) : base (startIndex, length, world, track, seed)
		{
		}
		
		/// <summary>
		/// Builds a bridge ramp and lines crystals along it, either beside it or
		/// hidden on top.
		/// </summary>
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
			if (hiddenSide > 0) {
				hiddenX = 0;
			} else if (hiddenSide < 0) {
				hiddenX = 160;
			} else {
				hiddenX = -160;
			}

			// create hidden crystals
			double hiddenLen = rampLength*0.5;
			for (int i = 0; i < hiddenLen; i++) {
				HiddenCrystalPickup crystal = new HiddenCrystalPickup ();

				world.AddEntity (crystal, new Vector3 (rampX + hiddenX, 0, Mathf.Round((startIndex + i) * track.SegmentLength)));
			}

			// create normal crystals (rest)
			double pickupLen = rampLength*0.5;
			for (int i = 0; i < pickupLen; i++) {
				// When the line is centred on the ramp, the second row is hidden too.
				CrystalPickup crystal = hiddenX == 0 ? new HiddenCrystalPickup () : new CrystalPickup ();

				world.AddEntity (crystal, new Vector3 (rampX + hiddenX, 0, Mathf.Round((startIndex + (rampLength + 1) / 2 + i) * track.SegmentLength)));
			}
		}

		/// <summary>
		/// Refused where a plain bridge is: after an orb bridge, or over a road that already slopes
		/// more than 0.6 radians.
		/// </summary>
		public override bool IsValid (int sectionIndex, string lastSectionType)
		{
			return new BridgeSection (startIndex, length, world, track, seed).IsValid (sectionIndex, lastSectionType);
		}
	}
}
