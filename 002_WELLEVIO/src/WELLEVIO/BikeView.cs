/*
 * Animates a bike-style racer view each frame from car state. The view eases its wheels and body
 * parts sideways by a clamped curve value and tilts the whole view by lateral speed or skid. It
 * also picks a lean sprite for the rider and drives the wheel, cape and spark animations. The base
 * RacerView constructor builds every sprite before this constructor adds the boost sparks.
 */
using System;

using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class BikeView : RacerView
	{
		const float ease = 0.06f;

		public BikeView(string racerType) : base(racerType)
		{
			// CreateSparksVFX returns the sparks hidden and not playing, so they stay invisible
			// until StartBoostVFX.
			this.sparksVFX = CreateSparksVFX();
			AddChild(this.sparksVFX);
			this.sparksVFX.Y = -50;
            // Only catboy and owlette get a tint here; any other racer type, such as gekko, keeps
            // the sparks' default tint.
            if (racerType == TYPE_CATBOY)
            {
                this.sparksVFX.Tint = ColorExtensions.FromHex(new Color(), "b3fbfb");
            }
            else if (racerType == TYPE_OWLETTE)
            {
                this.sparksVFX.Tint = ColorExtensions.FromHex(new Color(), "ec4a74");
            }
        }

		public override void Update(Car car, float curve, float slope, float deltaTime)
		{
            // The horizontal gap between camera and car is scaled by 12/300 (0.04). A gap of 300
            // gives an offset of 12.
            float worldOffset = (car.World.Camera.Position.X - car.WorldPosition.X) / 300 * 12;
            if(float.IsNaN(worldOffset))
            {
                // A NaN offset skips the whole frame, so no sprite, rotation or animation is
                // advanced.
                return;
            }
			// For example, a track curve of 10, velocity.X of 100 and an offset of 2 give 6 + 3.6
			// + 2 = 11.6.
			curve = curve * 0.6f + car.velocity.X * 0.036f + worldOffset;
			// Caps the shift at 20 on either side.
			curve = Mathf.Clamp(curve, -20, 20);
			// The front wheel moves 6% of the way toward +curve each call, while the rear parts
			// move toward -curve. The two ends spread apart so the bike appears to turn. With
			// curve 20 and frontWheel.X at 0, the wheel moves to 1.2 this frame.
			this.frontWheel.X += (curve - this.frontWheel.X) * ease;
			this.rearWheel.X -= (this.rearWheel.X - -curve) * ease;
			this.rear.X -= (this.rear.X - -curve) * ease * 0.8f;
			this.mudGuard.X -= (this.mudGuard.X - -curve) * ease * 0.8f;
			// At zero slope the front wheel sits at -32. Because of Math.Min it never goes below
			// the anchor line at 0.
			this.frontWheel.Y = (float)Math.Min(0, -slope * 0.0014 - 32);
            this.rearWheel.Y = -8;
			this.rear.Y = slope * 0.002f;
            this.mudGuard.Y = slope * 0.002f - 95;
            
            // While skidding, the tilt comes from skid alone (skid 0.5 gives -0.2). Otherwise it
            // comes from lateral speed: velocity.X 200 gives 0.16.
            float skewX = (this.skid == 0) ? (car.velocity.X * 0.0008f) : (0.4f * -this.skid);
			// Rotation eases 10% per call toward skewX. The sprite choice below uses the target
			// skewX, not the eased rotation.
			this.Rotation += (skewX - this.Rotation) * 0.1f;
            // The dead zone of ±0.1 keeps the forward pose for small tilts. A tilt of 0.16 selects
            // the lean-right frame.
            if(skewX < -0.1)
            {
				this.character.TextureRegion = Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_lean_left_00");
            }
            else if(skewX > 0.1)
            {
				this.character.TextureRegion = Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_lean_right_00");
            }
            else
            {
				this.character.TextureRegion = Game.Instance.Assets.GetTextureRegion("rover_" + racerType + "_lean_fwd_00");
			}

			this.rearWheel.Update(deltaTime);
			// Forward speeds above 620 are capped, so the wheel animation speed tops out at 31.
			this.rearWheel.AnimationSpeed = Math.Abs(Math.Min(620, car.velocity.Z)) * 0.05f;

			this.sparksVFX.Update(deltaTime);

			// RacerView creates a tail for catboy and gekko and a cape for every other type, so
			// only one of these branches applies.
			if (this.tail != null)
			{
				// The tail swings opposite to the body at twice its rotation, while the cape below
				// counter-rotates at half.
				this.tail.Rotation = -this.Rotation * 2f;
			}
			else if (this.cape != null)
			{
				this.cape.Update(deltaTime);
				this.cape.AnimationSpeed = Math.Abs(Math.Min(420, car.velocity.Z)) * 0.025f;
				this.cape.Rotation = -this.Rotation * 0.5f;
			}
        }

		public override void StartBoostVFX()
		{
			this.sparksVFX.Visible = true;
			this.sparksVFX.GotoAndPlay(0);
		}

		public override void StopBoostVFX()
		{
			this.sparksVFX.Visible = false;
			this.sparksVFX.Stop();
		}
	}
}
