/*
 * Holds public fields for a Spine object and two tweens, all left unset by the empty constructor.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class WheelCharacter : Container
	{
		public Spine spine;

		public Tween scaleTween;
		public Tween fillTween;

		public WheelCharacter()
		{

		}
	}
}
