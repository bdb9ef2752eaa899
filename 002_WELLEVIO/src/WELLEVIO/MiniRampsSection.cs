/*
 * Lays a short ramp every six indices through a section, each at a seeded lateral offset within
 * 80% of RoadWidth.
 */
namespace WELLEVIO
{
	internal class MiniRampsSection : Section
	{
		public float RampScale { get; set; } = 0.25f;


		public MiniRampsSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
		{
		}

		public override void Create()
		{
			int currentIndex = 0;
			// currentIndex equals i - startIndex; length 20 gives ramps at offsets 0, 6 and 12.
			for (int i = startIndex; i < startIndex + length - 6; i += 6)
			{
				int rampOffset = seed.RandomInt(startIndex * 0.456353f + i * 0.34569f, (int)(-track.RoadWidth * 0.8f), (int)(track.RoadWidth * 0.8f));
				track.AddRamp(rampOffset, startIndex + currentIndex, startIndex + currentIndex + 2, 200, 9999, RampScale);
				currentIndex += 6;
			}
		}
	}
}
