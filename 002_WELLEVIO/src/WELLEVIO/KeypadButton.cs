/*
 * Button used as a keypad key: it adds a centred label in the midaro_reg_82 font, raised 22 units,
 * and turns off the base button and icon animations.
 */
namespace WELLEVIO {
	public class KeypadButton : Button {
		public int id;
		public SpriteText label;
		public KeypadButton(TextureRegion2D normal, TextureRegion2D over = null, TextureRegion2D down = null, TextureRegion2D icon = null) : base(normal, over, down, icon) {
			label = new SpriteText("", Game.Instance.Assets.GetBitmapFont("midaro_reg_82"));
			label.SetAnchor(0.5f);
			label.SetPosition(-2, -22);
			AddChild(label);
			Animate = false;
			AnimateIcon = false;
		}
	}
}
