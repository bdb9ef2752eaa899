/*
 * Builds a power panel sprite holding 4 rows of 7 bar sprites, all hidden, exposed as
 * bars[row][level] for other code to show. Rows start at (-51, -129) and step down by 72, and bars
 * step right by 23. The public tween fields are not set here.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class StatsPanel : Sprite
	{
		public Tween scaleTween;
		public Tween riseTween;
		public Sprite[][] bars;

		public StatsPanel() : base(Game.Instance.Assets.GetTextureRegion("ui_panel_power"))
		{

			this.SetAnchor(0.5f);



			// create bars
			AssetManager assets = Game.Instance.Assets;
			TextureRegion2D[] barTextures = new TextureRegion2D[]
			{
				assets.GetTextureRegion("ui_panel_power_1"),
				assets.GetTextureRegion("ui_panel_power_2"),
				assets.GetTextureRegion("ui_panel_power_3"),
				assets.GetTextureRegion("ui_panel_power_4"),
				assets.GetTextureRegion("ui_panel_power_5"),
				assets.GetTextureRegion("ui_panel_power_6"),
				assets.GetTextureRegion("ui_panel_power_7")
			};
			List<List<Sprite>> barsX = new List<List<Sprite>>();
			Vector2 barsPos = new Vector2(-51, -129);
			Vector2 barsSpacing = new Vector2(23, 72);
			for (int index = 0; index < 4; index++)
			{
				Container container = new Container();
				container.SetPosition(barsPos.X, barsPos.Y + index * barsSpacing.Y);
				AddChild(container);

				List<Sprite> barsY = new List<Sprite>();
				barsX.Add(barsY);

				for (int i = 0; i < barTextures.Length; i++)
				{
					Sprite image = new Sprite(barTextures[i]);
					// For example, bars[2][6] sits at local x 138 in a row placed at y -129 + 144
					// = 15.
					image.SetPosition(i * barsSpacing.X, 0);
					image.Visible = false;
					container.AddChild(image);
					barsY.Add(image);
				}
			}

			this.bars = barsX.Select(it => it.ToArray()).ToArray();
		}
	}
}
