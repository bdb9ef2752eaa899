/*
 * Horizontal text alignments: left-aligned or centred.
 */
namespace WELLEVIO
{
    public enum TextAlignment
    {
        Left,
        Center
    }
}
