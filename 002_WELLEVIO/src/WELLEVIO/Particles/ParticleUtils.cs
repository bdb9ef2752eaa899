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
			return default( Color ).FromHex( hex );
		}
	}
}
