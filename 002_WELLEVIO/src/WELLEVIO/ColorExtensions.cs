using System;

namespace Microsoft.Xna.Framework
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The opaque colour written as hex "RRGGBB", with or without a leading '#'; the colour it
        /// is called on is not used.
        /// </summary>
        public static Color FromHex(this Color color, string hex)
        {
            int rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
            return new Color((rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
        }
    }
}
