/*
 * Builds the layered sprite stack of a racer's vehicle and rider from textures named
 * "rover_<type>_...", and scales the stack to 0.8. Each part is added as a child in a fixed order:
 * front wheel, chassis, rider, tail or cape, rear, rear wheel, then mudguard. Update,
 * StartBoostVFX and StopBoostVFX do nothing here, so subclasses such as BikeView animate these
 * protected parts. The factory methods return looping animated sprites for the rear wheel, cape
 * and boost sparks.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using WELLEVIO;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class RacerView : Container
	{
		public const string TYPE_CATBOY = "catboy";
		public const string TYPE_OWLETTE = "owlette";
		public const string TYPE_GEKKO = "gekko";

		public string racerType;
		/// <summary>
		/// Read by subclasses to tilt the view. Nothing in this class sets it.
		/// </summary>
		protected float skid;
		protected Sprite frontWheel;
		protected Sprite chassis;
		protected Sprite character;
		protected Sprite rear;
		protected AnimatedSprite rearWheel;
		protected Sprite mudGuard;
		protected Sprite tail;
		protected AnimatedSprite cape;
		protected AnimatedSprite sparksVFX;

		public RacerView(string racerType)
		{
			// Must be set before the parts are built, because CreateRearWheel reads this field to
			// name its frames.
			this.racerType = racerType;
			AssetManager assets = Game.Instance.Assets;

			this.frontWheel = new Sprite(assets.GetTextureRegion("rover_" + racerType + "_wheel_front_01"));
			// Parts anchored at bottom-center (0.5, 1), so their Y values are offsets up from the
			// ground line.
			this.frontWheel.Anchor = new Vector2(0.5f, 1);
			AddChild(this.frontWheel);

			this.chassis = new Sprite(assets.GetTextureRegion("rover_" + racerType + "_middle_01"));
			this.chassis.SetPosition(0, -54);
			this.chassis.Anchor = new Vector2(0.5f, 1);
			AddChild(this.chassis);

			this.character = new Sprite(assets.GetTextureRegion("rover_" + racerType + "_lean_fwd_00"));
			this.character.SetPosition(0, -54);
			this.character.Anchor = new Vector2(0.5f, 1);
			AddChild(this.character);

			// Catboy and gekko get a tail sprite. Every other type, owlette included, gets the
			// animated cape instead.
			if (racerType == TYPE_CATBOY || racerType == TYPE_GEKKO)
			{
				this.tail = new Sprite(Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_tail"));
				this.tail.SetPosition(0, -79);
				this.tail.SetAnchor(0.5f, 0.8f);
				AddChild(this.tail);
			}
			else
			{
				this.cape = CreateCape();
				this.cape.SetPosition(0, -180);
				this.cape.SetAnchor(0.5f, 0);
				this.cape.Play();
				AddChild(this.cape);
			}

			this.rear = new Sprite(assets.GetTextureRegion("rover_" + racerType + "_rear_01"));
			this.rear.Anchor = new Vector2(0.5f, 1);
			AddChild(this.rear);

			this.rearWheel = CreateRearWheel();
			this.rearWheel.Anchor = new Vector2(0.5f, 1);
			AddChild(this.rearWheel);

			this.mudGuard = new Sprite(assets.GetTextureRegion("rover_" + racerType + "_rear_mudguard_00"));
			this.mudGuard.Anchor = new Vector2(0.5f, 1);
			AddChild(this.mudGuard);

			SetScale(0.8f);
		}

		public virtual void Update(Car car, float curve, float slope, float deltaTime)
		{
		}

		/// <summary>
		/// Four frames, wheel_00 to wheel_03, looping and already playing. BikeView sets its speed
		/// each frame.
		/// </summary>
		public AnimatedSprite CreateRearWheel()
		{
			AssetManager assets = Game.Instance.Assets;
			// create animation clip
			AnimatedSprite animatedSprite = new AnimatedSprite(new TextureRegion2D[] {
				assets.GetTextureRegion("rover_" + racerType + "_wheel_00"),
				assets.GetTextureRegion("rover_" + racerType + "_wheel_01"),
				assets.GetTextureRegion("rover_" + racerType + "_wheel_02"),
				assets.GetTextureRegion("rover_" + racerType + "_wheel_03")})
			{
				Looping = true
			};
			animatedSprite.Play();
			return animatedSprite;
		}

		/// <summary>
		/// Thirteen frames, numbered 0 to 12 inclusive. The frame names are fixed, not built from
		/// racerType.
		/// </summary>
		public AnimatedSprite CreateCape()
		{
			AssetManager assets = Game.Instance.Assets;
			// create animation clip
			List<TextureRegion2D> frames = new List<TextureRegion2D>();

			for (int i = 0; i <= 12; i++)
			{
				frames.Add(assets.GetTextureRegion("cape_ride/owlette_cape-ride6_" + i.ToString()));
			}

			AnimatedSprite animatedSprite = new AnimatedSprite(frames.ToArray())
			{
				Looping = true
			};
			animatedSprite.Play();
			return animatedSprite;
		}

		/// <summary>
		/// Four frames with two-digit padded numbers, centered, at double scale. They start hidden
		/// and are not played until a subclass starts the boost effect.
		/// </summary>
		protected AnimatedSprite CreateSparksVFX()
		{
			AssetManager assets = Game.Instance.Assets;
			// create animation clip
			List<TextureRegion2D> frames = new List<TextureRegion2D>();

			for (int i = 0; i <= 3; i++)
			{
				frames.Add(assets.GetTextureRegion("fx_sparks_020_" + Utils.PadNum(i, 2)));
			}

			AnimatedSprite animatedSprite = new AnimatedSprite(frames.ToArray())
			{
				Looping = true
			};
			animatedSprite.SetAnchor(0.5f);
			animatedSprite.Visible = false;
			animatedSprite.SetScale(2);
			return animatedSprite;
		}

		public virtual void StartBoostVFX()
		{
		}

		public virtual void StopBoostVFX()
		{
		}
	}
}
