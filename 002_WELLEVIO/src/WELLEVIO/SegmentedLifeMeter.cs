/*
 * Shows three life icons on a background chosen by type: the "lunagirl" textures for that type,
 * and the "romeo" ones for any other. Each icon stacks one sprite per segment texture, and
 * SetLives shows exactly the first value segments in order, filling each icon before the next.
 */
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class SegmentedLifeMeter : Container
	{
		public const int maxLives = 3;

		private string type;

		private Container[] icons = new Container[maxLives];

		TextureRegion2D[] segments;

		public SegmentedLifeMeter(string type)
		{
			this.type = type;
			Sprite background;
			if (type == "lunagirl")
			{
				background = new Sprite(Game.Instance.Assets.GetTextureRegion("lunagirl_lives_bg_0"));

				background.SetAnchor(0.5f);
				AddChild(background);

				segments = new TextureRegion2D[] {
					Game.Instance.Assets.GetTextureRegion("lunagirl_life_icon_2"),
					Game.Instance.Assets.GetTextureRegion("lunagirl_life_icon_1"),
					Game.Instance.Assets.GetTextureRegion("lunagirl_life_icon_0")
				};
			}
			else
			{
				background = new Sprite(Game.Instance.Assets.GetTextureRegion("romeo_lives_bg_0"));

				background.SetAnchor(0.5f);
				AddChild(background);

				segments = new TextureRegion2D[] {
					Game.Instance.Assets.GetTextureRegion("romeo_life_icon_2"),
					Game.Instance.Assets.GetTextureRegion("romeo_life_icon_1"),
					Game.Instance.Assets.GetTextureRegion("romeo_life_icon_0")
				};
			}

			int spacing = 60;
			for (int i = 0; i < maxLives; i++)
			{
				Container icon = new Container();
				// Centers the icons: with spacing 60, the offsets are -60, 0 and 60.
				icon.X = i * spacing - (spacing * (maxLives - 1)) * 0.5f;
				background.AddChild(icon);
				this.icons[i] = icon;

				for (int j = 0; j < segments.Length; j++)
				{
					Sprite sprite = new Sprite(segments[j]);
					sprite.SetAnchor(0.5f);
					icon.AddChild(sprite);
				}
			}

			// Starts with every segment visible, 3 icons × 3 segments.
			SetLives(9);
		}

		public void SetLives(int value)
		{
			int numSegments = maxLives * segments.Length;
			for (int i = 0; i < numSegments; i++)
			{
				// Segment i belongs to icon i / 3 (integer division), at child i % 3. All are
				// hidden first, so lowering the value removes segments.
				this.icons[Mathf.FastFloorToInt(i / maxLives)].Children[i % maxLives].Visible = false;
			}
			// For example, value 4 shows all three segments of the first icon and the first
			// segment of the second. Value 0 leaves everything hidden.
			for (int i = 0; i < value; i++)
			{
				this.icons[Mathf.FastFloorToInt(i / maxLives)].Children[i % maxLives].Visible = true;
			}
		}
	}
}
