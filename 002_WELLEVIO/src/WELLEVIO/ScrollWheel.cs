/*
 * Implements a horizontally draggable carousel of options that snaps to slots spacing apart and
 * can wrap around. Dragging moves every option container by the pointer's X movement and tracks
 * the total offset in xPos. The nearest slot is recomputed on each scroll as wrapIndex. On
 * release, or on Next and Previous, that slot becomes snapIndex. Each Update then eases xPos
 * toward snapIndex * spacing. Each option's scale and alpha fade with distance from the center.
 * Selection changes fire the select and deselect signals. The options array must be non-empty,
 * because indices are reduced with a remainder by its length.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;

namespace WELLEVIO
{
	public class ScrollWheel : Container
	{
		/// <summary>
		/// Used as a rate per unit of deltaTime: 6.8 × (1/60) closes about 11% of the gap per
		/// frame.
		/// </summary>
		protected const float ease = 6.8f;
		public ScrollSignals signals;

		protected int spacing;
		protected bool wrap;
		protected WheelOption[] options;
		protected int index;
		protected int wrapIndex;
		protected int snapIndex;
		/// <summary>
		/// Pointer position at the previous event, so each move scrolls only by the change since
		/// then.
		/// </summary>
		protected Vector2 last;
		protected bool dragging;
		protected Container holder;
		protected List<Tween> tweens = new List<Tween>();
		/// <summary>
		/// The scroll offset, equal to snapIndex * spacing when at rest. It grows when content is
		/// dragged left.
		/// </summary>
		public float xPos;

		public int Count
		{
			get
			{
				return this.options.Length;
			}
		}

		/// <summary>
		/// Reduces snapIndex into 0..Count-1, correcting C#'s negative remainder. For example,
		/// snapIndex -1 with 5 options gives 4.
		/// </summary>
		public int Selected
		{
			get
			{
				int count = this.options.Length;
				int num = this.snapIndex;
				num %= count;
				if (num < 0)
				{
					num += count;
				}
				return num;
			}
		}

		public int Value
		{
			get
			{
				int count = this.options.Length;
				int num = this.snapIndex;
				num %= count;
				if (num < 0)
				{
					num += count;
				}
				return this.options[num].ValueInt;
			}
		}

		public WheelOption Option
		{
			get
			{
				return this.options[this.Selected];
			}
		}

		public WheelOption[] Options
		{
			get
			{
				return this.options;
			}
		}

		public ScrollWheel(string[] options, int width = 380, int height = 90, int spacing = 80, bool wrap = true)
		{
			this.spacing = spacing;
			this.wrap = wrap;

			this.signals = new ScrollSignals();
			this.signals.scroll = new Signal();
			this.signals.select = new Signal();
			this.signals.deselect = new Signal();

			this.holder = new Container();
			this.holder.Interactive = true;
			this.holder.HitArea = new Rectangle((int)(-width * 0.5f), (int)(-height * 0.5f), width, height);
			this.holder.MouseDown = delegate(InteractionData e) {  this.OnMouseDown(e); };
			this.holder.MouseUp = delegate(InteractionData e) {  this.OnMouseUp(e); };
			this.holder.MouseUpOutside = delegate(InteractionData e) {  this.OnMouseUp(e); };
			this.holder.MouseMove = delegate(InteractionData e) {  this.OnMouseMove(e); };

			this.holder.TouchStart = delegate(InteractionData e) {  this.OnMouseDown(e); };
			this.holder.TouchEnd = delegate(InteractionData e) {  this.OnMouseUp(e); };
			this.holder.TouchEndOutside = delegate(InteractionData e) {  this.OnMouseUp(e); };
			this.holder.TouchMove = delegate(InteractionData e) {  this.OnMouseMove(e); };

			this.AddChild(this.holder);

			this.InitOptions(options);
			// Scroll(0) computes wrapIndex and the initial scale and alpha of each option.
			// OnMouseUp(null) then fixes the starting selection and fires select, and it does not
			// read its argument.
			this.Scroll(0);
			this.OnMouseUp(null);
		}

		public override void Destroy()
		{
			base.Destroy();

			for (int i = 0; i < this.tweens.Count; i++)
			{
				Tween tween = this.tweens[i];
				tween.Cancel();
			}
			this.tweens.Clear();
		}

		public virtual void Update(float deltaTime)
		{
			if (!this.wrap)
			{
				// Without wrapping, the target is held between the first and last slot.
				this.snapIndex = Mathf.Clamp(this.snapIndex, 0, this.options.Length - 1);
			}

			if (!this.dragging)
			{
				// Moves xPos toward the target slot. For example, with xPos 130, spacing 80,
				// snapIndex 2 and deltaTime 1/60, delta = (130-160)*6.8/60 = -3.4, so Scroll
				// raises xPos to 133.4.
				float delta = (this.xPos - this.spacing * this.snapIndex) * (ease * deltaTime);
				if (delta != 0)
				{
					Scroll(delta);
				}
			}
		}

		public virtual void Scroll(float x)
		{
			this.xPos -= x;
			// Rounds to the nearest slot. With spacing 80, xPos 130 gives floor(170/80) = 2.
			this.wrapIndex = Mathf.FloorToInt((this.xPos + this.spacing * 0.5f) / this.spacing);
			if (!this.wrap)
			{
				this.wrapIndex = Mathf.Clamp(this.wrapIndex, 0, this.options.Length - 1);
			}

			this.index = this.wrapIndex;
			int length = this.options.Length;
			// index is the wrapped form of wrapIndex, kept in 0..length-1.
			this.index %= length;
			if (this.index < 0)
			{
				this.index += length;
			}

			int i = 0;
			int count = this.options.Length;
			while (i < count)
			{
				WheelOption choice = this.options[i];
				if (choice.parent != null)
				{
					// Options move opposite to xPos. A scroll of x shifts every container right by
					// x.
					choice.parent.X += x;
					if (this.wrap)
					{
						// When wrapping, each container is kept within half the strip's total
						// width of the center. With 5 options at spacing 80, a container past 200
						// jumps back by 400.
						while (choice.parent.X > this.spacing * this.options.Length * 0.5f)
							choice.parent.X -= this.spacing * this.options.Length;
						while (choice.parent.X < -this.spacing * this.options.Length * 0.5f)
							choice.parent.X += this.spacing * this.options.Length;
					}
					AnimateScrollOption(choice);
				}
				i++;
			}
		}

		public virtual void AnimateScrollOption(WheelOption option)
		{
			// Scale is 1 at the center and shrinks linearly, reaching the floor of 0.6 at 136 or
			// more away.
			option.SetScale(Mathf.Clamp(1 - Math.Abs(option.parent.X) / 340, 0.6f, 1));
			// Alpha stays 1 within 40 of the center, then falls as the fourth power of the
			// remaining fraction of 328. At 204 away it is 0.5^4 ≈ 0.06.
			option.Alpha = Mathf.Clamp(Mathf.Pow(1 - (Math.Abs(option.parent.X) - 40) / 328, 4), 0, 1);
		}

		public virtual void AnimateSelectOption(WheelOption option)
		{
		}

		public virtual void AnimateUnselectOption(WheelOption option)
		{
		}

		/// <summary>
		/// Deselects the current option, moves the target one slot right, and selects the new one.
		/// Update then animates the scroll there. Without wrap, the last option stays selected.
		/// </summary>
		public virtual void Next()
		{
			int length = this.options.Length;

			int currentIndex = this.snapIndex;
			currentIndex %= length;
			if (currentIndex < 0)
			{
				currentIndex += length;
			}

			WheelOption currentOption = this.options[currentIndex];
			if (currentOption != null)
			{
				AnimateUnselectOption(currentOption);
				this.signals.deselect.Dispatch(null);
			}

			this.snapIndex += 1;
			if (!this.wrap)
			{
				this.snapIndex = Mathf.Clamp(this.snapIndex, 0, this.options.Length - 1);
			}
			currentIndex = this.snapIndex;
			currentIndex %= length;
			if (currentIndex < 0)
			{
				currentIndex += length;
			}

			currentOption = this.options[currentIndex];
			if (currentOption != null)
			{
				AnimateSelectOption(currentOption);
				this.signals.select.Dispatch(null);
			}
		}

		public virtual void Previous()
		{
			int length = this.options.Length;

			int currentIndex = this.snapIndex;
			currentIndex %= length;
			if (currentIndex < 0)
			{
				currentIndex += length;
			}

			WheelOption currentOption = this.options[currentIndex];
			if (currentOption != null)
			{
				AnimateUnselectOption(currentOption);
				this.signals.deselect.Dispatch(null);
			}

			this.snapIndex -= 1;
			if (!this.wrap)
			{
				this.snapIndex = Mathf.Clamp(this.snapIndex, 0, this.options.Length - 1);
			}
			currentIndex = this.snapIndex;
			currentIndex %= length;
			if (currentIndex < 0)
			{
				currentIndex += length;
			}

			currentOption = this.options[currentIndex];
			if (currentOption != null)
			{
				AnimateSelectOption(currentOption);
				this.signals.select.Dispatch(null);
			}
		}

		public virtual void InitOptions(string[] options)
		{
			this.options = new WheelOption[options.Length];
			int i = 0;
			int count = options.Length;
			while (i < count)
			{
				string value = options[i];

				Container container = new Container();
				// Each option sits inside its own container at slot i * spacing. Scroll moves
				// these parent containers, not the options themselves.
				container.SetPosition(i * this.spacing, 0);
				this.holder.AddChild(container);

				WheelOption item = CreateOption(value);
				container.AddChild(item);
				this.options[i] = item;

				i += 1;
			}
		}

		/// <summary>
		/// Returns a plain WheelOption, so subclasses override this to build visible content from
		/// the string.
		/// </summary>
		public virtual WheelOption CreateOption(string value)
		{
			return new WheelOption();
		}

		public struct ScrollSignals
		{
			public Signal scroll;
			public Signal select;
			public Signal deselect;
		}

		public virtual void OnMouseDown(InteractionData e)
		{
			// Starts a drag and deselects the current option. Update stops easing until the
			// pointer is released.
			this.last = e.Global;
			this.dragging = true;

			int length = this.options.Length;
			int currentIndex = this.snapIndex;
			currentIndex %= length;
			if (currentIndex < 0)
			{
				currentIndex += length;
			}

			WheelOption currentOption = this.options[currentIndex];
			if (currentOption != null)
			{
				AnimateUnselectOption(currentOption);
				this.signals.deselect.Dispatch(null);
			}
		}

		public virtual void OnMouseUp(InteractionData e)
		{
			this.dragging = false;
			// Adopts whichever slot is nearest at release as the new target.
			this.snapIndex = this.wrapIndex;
			int length = this.options.Length;
			int currentIndex = this.snapIndex;
			currentIndex %= length;
			if (currentIndex < 0)
			{
				currentIndex += length;
			}

			WheelOption currentOption = this.options[currentIndex];
			if (currentOption != null)
			{
				AnimateSelectOption(currentOption);
				this.signals.select.Dispatch(null);
			}
		}

		public virtual void OnMouseMove(InteractionData e)
		{
			if (this.dragging)
			{
				Vector2 current = e.Global;
				Vector2 delta = new Vector2(current.X - this.last.X, current.Y - this.last.Y);
				this.last.X = current.X;
				this.last.Y = current.Y;
				// Only horizontal pointer movement scrolls the wheel.
				Scroll(delta.X);
			}
		}
	}
}
