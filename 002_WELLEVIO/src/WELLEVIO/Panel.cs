/*
 * Shows one centered sprite from a named texture, by default the pause-settings panel.
 */
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class Panel : Container
	{
		public Sprite image;

		public Panel(string textureName = "ui_panel_pause_setting")
		{
			this.image = new Sprite(Game.Instance.Assets.GetTextureRegion(textureName));
			this.image.SetAnchor(0.5f);
			AddChild(this.image);
		}
	}
}
