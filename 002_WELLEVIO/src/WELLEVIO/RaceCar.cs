/*
 * Moves a car through track space once per frame. It applies gravity while falling and forward
 * acceleration while driving, then adds velocity to WorldPosition. After that it caps forward
 * speed by Boost, damps steering and speed while grounded, and bounces the car off a floor height.
 * The floor comes from CollideWithRamp, which reads CurrentSegment, so World and CurrentSegment
 * must be set before Update runs. The floor is computed at the end of each Update and only used in
 * the next one, so ramp heights take effect one frame late.
 */
namespace WELLEVIO
{
    using Microsoft.Xna.Framework;

    public class RaceCar : RaceEntity
    {
        public Vector3 velocity;

        public bool Driving { set { driving = value; } }

        public bool IsGrounded { get { return grounded; } set { grounded = value; } }

        public float MaxAcceleration { get; set; } = 200;

        public float MaxSpeed { get; set; } = 1200;

        public float Boost { get; set; } = 1f;

        public float Friction { get; set; } = 0.998f;

        public float Steering { get; set; } = 240f;

        public float SteeringDamping { get; set; } = 0.6f;

        public float steeringBoost = 1;

        public float gravity = 2200;

        public float Restitution = 0.25f;

        bool driving = true;

        public bool falling = true;
        protected float floor;
        bool grounded = true;

        public RaceCar()
        {
            Collides = true;
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            if (falling)
                velocity.Y -= gravity * deltaTime;

            if (driving)
                velocity.Z += MaxAcceleration * Boost * deltaTime;

            WorldPosition.X += velocity.X * deltaTime;
            WorldPosition.Y += velocity.Y * deltaTime;
            WorldPosition.Z += velocity.Z * deltaTime;

            // The cap is applied after the position step, so the frame that crosses it still moves
            // at the uncapped speed. With MaxSpeed 1200 and Boost 1.5 the cap is 1800.
            if (velocity.Z > MaxSpeed * Boost)
                velocity.Z = MaxSpeed * Boost;

            // grounded still holds the result of the previous frame's floor test here.
            if (grounded)
            {
                velocity.X *= SteeringDamping;
                velocity.Z *= Friction;
            }

            if (WorldPosition.Y <= floor)
            {
                WorldPosition.Y = floor;
                // Flips vertical velocity and scales it by Restitution. Falling at -400 with 0.25
                // gives an upward bounce of 100.
                velocity.Y *= -Restitution;
                grounded = true;
            }
            else
            {
                grounded = false;
            }

            // The new floor is stored for the next frame's floor test, not applied now.
            floor = CollideWithRamp(this, CurrentSegment);
        }

        public virtual float CollideWithRamp(RaceEntity entity, RaceSegment segment)
        {
            var roadWidth = World.Track.RoadWidth * 1.1f;
            // The car only counts as on the ramp when its X is within RoadWidth × 1.1 × rampScale
            // × 1.1 of the ramp's first point. The ramp and offsets are read from CurrentSegment.
            if (CurrentSegment.Ramp != null && System.Math.Abs(entity.WorldPosition.X - CurrentSegment.Ramp.Point0.World.X) < roadWidth * CurrentSegment.Ramp.rampScale * 1.1f)
            {
                var offset0 = CurrentSegment.Ramp.Point0.World.Y - CurrentSegment.Point0.World.Y;
                var offset1 = CurrentSegment.Ramp.Point1.World.Y - CurrentSegment.Point1.World.Y;
                // This is how far the car is through its segment, from 0 to 1. For example, Z 500
                // with SegmentLength 192 gives 116/192, about 0.604.
                var frac = entity.WorldPosition.Z % entity.World.Track.SegmentLength / entity.World.Track.SegmentLength;

                if (offset0 == offset1)
                    return offset0 * 0.5f;

                // Returns half of the ramp height above the road, interpolated along the segment.
                // With offsets 0 and 100 at frac 0.5 the floor is 25.
                return Mathf.Lerp(offset0, offset1, frac) * 0.5f;
            }

            return 0;
        }
    }
}
