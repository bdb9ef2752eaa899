using System.Globalization;
using Microsoft.Xna.Framework;

namespace WELLEVIO.Particles
{
	public static class ParticleUtils
	{
		/// <summary>
		/// Converts "#RRGGBB" (or "RRGGBB") to an opaque Color.
		/// </summary>
		public static Color HexToRGB( string hex )
		{
			int rgb = int.Parse( hex.TrimStart( '#' ), NumberStyles.HexNumber );
			return new Color( (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF );
		}
	}
}
