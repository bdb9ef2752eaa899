/*
 * Places one ramp of up to four indices at the start of a section. It accepts the section only
 * from the fourth onward, not after a bridge, and only where no segment's endpoints differ in
 * angle by more than 0.5.
 */
namespace WELLEVIO
{
    public class RampSection : Section
    {
        public float RampScale { get; set; } = 0.25f;

        public RampSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            int rampOffet = 0;
            // The lateral ramp offset, within 80% of RoadWidth.
            int rampX = seed.RandomInt(startIndex * 0.456353f, (int)(-track.RoadWidth * 0.8f), (int)(track.RoadWidth * 0.8f));
            // Caps the ramp at four indices: length 3 gives 3 and length 10 gives 4.
            int currentRampLength = length - rampOffet < 4 ? length - rampOffet : 4;
            track.AddRamp(rampX, startIndex + rampOffet, startIndex + rampOffet + currentRampLength, 120, 99999, RampScale);
        }

        public override bool IsValid(int sectionIndex, string lastSectionType)
        {
            if (sectionIndex < 3 || lastSectionType == "bridge" || lastSectionType == "bridge_orbs")
                return false;
            // Requires track.Segments to already cover every index of this section.
            for (int j = startIndex; j < startIndex + length; j ++)
            {
                RaceRoadSegment segment = track.Segments[j];
                // Each endpoint is taken as a (Z, Y) vector, so the check looks only at the
                // forward and vertical plane.
                Microsoft.Xna.Framework.Vector2 a = new Microsoft.Xna.Framework.Vector2(segment.Point0.World.Z, segment.Point0.World.Y);
                Microsoft.Xna.Framework.Vector2 b = new Microsoft.Xna.Framework.Vector2(segment.Point1.World.Z, segment.Point1.World.Y);

                double angle = Mathf.AngleBetweenVectors(a, b);
                if (angle > 0.5)
                    return false;
            }
            return true;
        }
    }
}
