/*
 * Stores a fixed virtual resolution and its width-to-height ratio, which is computed once in the
 * constructor.
 */
namespace WELLEVIO.Core
{
    public struct VirtualScreenDimensions
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public float TargetAspectRatio { get; private set; }

        public VirtualScreenDimensions(int width, int height)
        {
            Width = width;
            Height = height;

            // The float cast avoids integer division, so 1280x720 gives about 1.778; a zero height
            // yields infinity or NaN instead of throwing.
            TargetAspectRatio = width / (float)height;
        }
    }
}
