/*
 * A race entity that reacts only to Car instances, using a box test around its own position. On a
 * hit it runs OnCollision and then Car.OnPad. OnPad's short cooldown makes the same car skip this
 * pad on the next frames while they still overlap. A Player hit raises the shared startBoost
 * signal and shuts the pad for two seconds. Any other car gets a direct boost instead.
 */
using Microsoft.Xna.Framework;
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class BoostPad : RaceEntity
    {
        private const float speed = 0.22f;

        public BoostSegment boostSegment;

        public GameSignals Signals { get; set; }

        /// <summary>
        /// Half-extents of the hit box. The car must be within this distance on X and on LocalZ,
        /// and within 20 on Y.
        /// </summary>
        public int collisionWidth = 120;
        public int collisionDepth = 120;

        private Tweener tweener = new Tweener();

        public BoostPad(BoostSegment boostSegment)
        {
            Active = true;
            Collides = true;
            this.boostSegment = boostSegment;
        }

        public BoostPad()
        {
            Active = true;
            Collides = true;
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);
        }

        public override bool CollideWith(RaceEntity entity)
        {
            if (!Active || !Collides)
                return false;

            Car car = entity as Car;
            if (car != null)
            {
                if (car.BoostCoolingDown)
                    return false;

                int width = collisionWidth;
                int depth = collisionDepth;

                // All bounds are strict. With the defaults, a pad at X = 0 catches cars with X
                // from -119.99 to 119.99, but not at exactly ±120.
                bool intersects =
                    (
                        (car.WorldPosition.X > WorldPosition.X - width && car.WorldPosition.X < WorldPosition.X + width)
                        && (car.WorldPosition.Y > WorldPosition.Y - 20 && car.WorldPosition.Y < WorldPosition.Y + 20)
                        && (car.LocalZ > LocalZ - depth && car.LocalZ < LocalZ + depth)
                    );

                if (intersects)
                {
                    OnCollision(car, this);
                    // Runs after OnCollision, so the boost is already started when the cooldown
                    // flag is set.
                    car.OnPad();
                }

                return intersects;
            }

            return false;
        }
        public override void OnCollision(RaceEntity entityA, RaceEntity entityB)
        {
            // Player is tested before the general Car cast, so a Player never reaches the
            // StartBoost branch. Signals has to be assigned first, because it is dispatched
            // without a null check.
            if (entityA is Player)
            {
                Signals.startBoost.Dispatch(null);
                Active = false;
                // After two seconds the pad turns itself back on, so one pad can boost the player
                // again later in the run.
                Utils.Delay(2.0f, () => Active = true);

                if(OnCollisionAction != null)
                    OnCollisionAction();

                return;
            }

            Car car = entityA as Car;
            if (car != null)
            {
                car.StartBoost(4, 1.14f);
            }
        }
    }
}
