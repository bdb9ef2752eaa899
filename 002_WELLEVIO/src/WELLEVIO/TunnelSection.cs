/*
 * Turns a section into a tunnel by passing its start index and start plus length to
 * track.AddTunnel.
 */
namespace WELLEVIO
{
    public class TunnelSection : Section
    {
        public TunnelSection(int startIndex, int length, RaceWorld world, Track track, Seed seed) : base(startIndex, length, world, track, seed)
        {

        }

        public override void Create()
        {
            track.AddTunnel(startIndex, startIndex + length);
        }
    }
}
