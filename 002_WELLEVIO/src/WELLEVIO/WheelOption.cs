/*
 * Provides the item ScrollWheel places in each slot, with public sprite fields and int, float and
 * string values; ScrollWheel.Value reads ValueInt.
 */
namespace WELLEVIO
{
	public class WheelOption : Container
	{
        public WheelCharacter character;
        public Sprite background;
		public Sprite vortex1;
		public Sprite vortex2;
		public Sprite glow;
		public Sprite divider;
		public Sprite flash;
        public int ValueInt { get; set; }
        public float ValueFloat { get; set; }
        public string ValueString { get; set; }

        public WheelOption()
		{

		}
	}
}
