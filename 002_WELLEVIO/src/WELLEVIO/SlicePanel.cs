/*
 * Draws a vertically stretchable panel from top, middle and bottom slices stacked in a holder.
 * SetHeight stretches the middle so the whole reaches the requested height and repositions the
 * bottom. It then shifts the holder by the Y anchor. Setting the anchor re-runs SetHeight with the
 * last stored height, which starts at 0.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
	public class SlicePanel : Container
	{
		private Container holder = new Container();
		private Sprite top;
		private Sprite mid;
		private Sprite bottom;

		private int height;
		
		private Vector2 _anchor;
		public Vector2 Anchor
		{ 
			get
			{
				return this._anchor;
			}
			set
			{
				this._anchor = value;
				SetHeight(this.height);
			}
		}

		public SlicePanel(TextureRegion2D topTexture, TextureRegion2D midTexture, TextureRegion2D bottomTexture)
		{
			this.top = new Sprite(topTexture);
			this.top.SetAnchor(0.5f, 0);
			this.holder.AddChild(this.top);

			this.mid = new Sprite(midTexture);
			this.mid.SetAnchor(0.5f, 0);
			this.holder.AddChild(this.mid);

			this.bottom = new Sprite(bottomTexture);
			this.bottom.SetAnchor(0.5f, 0);
			this.holder.AddChild(this.bottom);

			// Initial layout uses each texture's natural height. Only SetHeight stretches the
			// middle slice.
			this.mid.Y = topTexture.Size.Y;
			this.bottom.Y = this.mid.Y + midTexture.Size.Y;

			AddChild(this.holder);
		}

		public SlicePanel(TextureRegion2D[] textureArray)
		{
			this.top = new Sprite(textureArray[0]);
			this.top.SetAnchor(0.5f, 0);
			this.holder.AddChild(this.top);

			this.mid = new Sprite(textureArray[1]);
			this.mid.SetAnchor(0.5f, 0);
			this.holder.AddChild(this.mid);

			this.bottom = new Sprite(textureArray[2]);
			this.bottom.SetAnchor(0.5f, 0);
			this.holder.AddChild(this.bottom);

			this.mid.Y = textureArray[0].Size.Y;
			this.bottom.Y = this.mid.Y + textureArray[1].Size.Y;

			AddChild(this.holder);
		}

		public void SetTextures(TextureRegion2D topTexture, TextureRegion2D midTexture, TextureRegion2D bottomTexture)
		{
			this.top.TextureRegion = topTexture;
			this.mid.TextureRegion = midTexture;
			this.bottom.TextureRegion = bottomTexture;
		}

		public float GetWidth()
		{
			// Width is taken from the middle slice's texture alone.
			return this.mid.TextureRegion.Size.X;
		}

		public float GetHeight()
		{
			return (height + this.mid.Height + this.bottom.Height) * 0.5f;
		}

		public void SetHeight(int height)
		{
			this.height = height;
			// Total height less the fixed ends, never below 0.
			this.mid.Height = MathHelper.Max(0, height - this.top.TextureRegion.Size.Y - this.bottom.TextureRegion.Size.Y);

			// For example, a height of 200 with 40-high ends gives a middle height of 120, so the
			// bottom is placed at 160.
			this.bottom.Y = this.top.TextureRegion.Size.Y + this.mid.Height;

			// Only the Y anchor has any effect, and it shifts the holder up by that fraction of
			// half the summed height, height, mid and bottom. The X anchor is stored but unused
			// here.
			this.holder.Y = - this._anchor.Y * (height + this.mid.Height + this.bottom.Height) * 0.5f;
		}

		public void SetAnchor(float x, float y)
		{
			this._anchor.X = x;
			this._anchor.Y = y;
			SetHeight(this.height);
		}

		public void SetAnchor(float x)
		{
			this._anchor.X = x;
			// One value sets both anchor axes.
			this._anchor.Y = x;
			SetHeight(this.height);
		}
	}
}
