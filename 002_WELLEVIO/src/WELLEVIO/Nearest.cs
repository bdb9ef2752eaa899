namespace WELLEVIO
{
    /// <summary>
    /// The first entity of each kind along the track, used to time the race tutorial.
    /// </summary>
    public class Nearest
    {
        public RaceEntity orb;
        public RaceEntity crystal;
        public RaceEntity pad;
        public RaceEntity obstacle;
    }
}
