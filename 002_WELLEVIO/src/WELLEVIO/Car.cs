/*
 * A race car with a power meter capped at 7 and a timed boost held through a single DelayedAction
 * handle. It also has forward searches for the nearest obstacle, pickup or ramp. Update runs the
 * base physics, clamps X to ±370, then advances the car's own tweens unless PauseTweens is set.
 * Ramp contact returns a height offset and decides whether the car may climb. An obstacle hit
 * either knocks the car back or smashes through, depending on whether a boost is running.
 */
using WELLEVIO.Core;
using System;
using System.Linq;

namespace WELLEVIO
{
    public class Car : RaceCar
    {
        public struct SignalsObject
        {
            public Signal hit;
            public Signal smash;
            public Signal collect;
            public Signal boostStart;
            public Signal boostEnd;
            public Signal dead;
            public Signal lifeLost;
            public Signal owlVision;
        }

        /// <summary>
        /// Power runs from 0 to this value. AddPower never stores more, and IsPowerFull turns true
        /// at it.
        /// </summary>
        private static readonly int maxPower = 7;

        public bool Slowing = false;

        private int power;

        /// <summary>
        /// True from the moment a boost timer is started until StopBoost clears the handle.
        /// </summary>
        public bool IsBoosting {
            get
            {
                bool result = false;
                if (boostDelay != null) result = true;
                return result;
            }
        }

        public bool IsPowerFull
        {
            get
            {
                bool result = false;
                if(power >= maxPower) result = true;
                return result;
            }
        }
        public bool AutoSteer { get; set; }
        public bool BoostCoolingDown { get; set; }
        protected DelayedAction boostDelay { get; set; }
        public float AutoSteering { get; set; } = 1600F;

        public bool invunerable = false;

        public bool PauseTweens { get; set; }

        public int Power { get { return power; } }
        public int MaxPower { get { return maxPower; } }

        /// <summary>
        /// The dead and owlVision signals are not created here, so they stay null unless set
        /// elsewhere.
        /// </summary>
        public Car.SignalsObject Signals = new Car.SignalsObject()
        {
            hit = new Signal(),
            smash = new Signal(),
            collect = new Signal(),
            boostStart = new Signal(),
            boostEnd = new Signal(),
            lifeLost = new Signal()
        };

        private Tweener tweens = new Tweener();
        public RacerView vehicleView;

        public Car() : base()
        {
            HitRadius = 40;
        }

        public override void Update(float curve, float slope, float deltaTime)
        {
            base.Update(curve, slope, deltaTime);

            {
                // The clamp runs after the base physics step, so no velocity can carry the car
                // past ±370 within a frame.
                WorldPosition.X = Mathf.Clamp(WorldPosition.X, -370, 370);
            }

            if (!PauseTweens)
            tweens.Update(deltaTime);
        }

        /// <summary>
        /// Nothing is added once the meter is full. Below full, the sum is capped: power 6 plus 3
        /// gives 7, not 9.
        /// </summary>
        public void AddPower(int value = 1)
        {
            if (!IsPowerFull)
            {
                power += value;
                if (power > maxPower) power = maxPower;
            }
        }

        public void ResetPower()
        {
            power = 0;
        }

        public void StartBoost(System.Action callback, float duration = 4f, float strength = 1.14f, bool powerReset = true)
        {
            // Boost is kept at 1 or above. A strength of 0.8 becomes 1, the same value StopBoost
            // restores.
            Boost = Math.Max(1f, strength);
            OnBoostStart();
            // The callback runs after StopBoost once the timer expires. Calling StartBoost again
            // stops the earlier timer before replacing the handle.
            if (boostDelay != null) boostDelay.Stop();
            boostDelay = Utils.Delay(duration, () => { StopBoost(powerReset); callback(); });
        }

        /// <summary>
        /// Like the callback overload, but also starts the boost VFX on the view when one is
        /// attached. A new call restarts the timer, so boosts do not stack: the latest duration
        /// wins.
        /// </summary>
        public virtual void StartBoost(float duration = 4f, float strength = 1.14f, bool powerReset = true)
        {
            Boost = Math.Max(1f, strength);
            OnBoostStart();

            if(vehicleView!=null)
            {
                vehicleView.StartBoostVFX();
            }

            if (boostDelay != null) boostDelay.Stop();
            boostDelay = Utils.Delay(duration, () => StopBoost(powerReset));
        }

        /// <summary>
        /// Putting Boost back to exactly 1 matters, because OnCollision treats Boost == 1 as "not
        /// boosting" when deciding between knockback and smash.
        /// </summary>
        public virtual void StopBoost(bool powerReset = true)
        {
            Boost = 1;
            if (boostDelay != null) boostDelay.Stop();
            boostDelay = null;

            if(vehicleView!=null)
            {
                vehicleView.StopBoostVFX();
            }
        }

        /// <summary>
        /// Scans every active entity and keeps only obstacles at or ahead of this car's camera Z
        /// and no more than range ahead. It returns the closest one, or null. For example, with
        /// obstacles 300 and 900 ahead and range 1000, the one 300 ahead is returned.
        /// </summary>
        public RaceEntity FindNearestObstacle(float range)
        {
            float distance = float.MaxValue;
            RaceEntity entity = null;

            for (int i = 0; i < World.ActiveEntities.Count; i++)
            {
                RaceEntity licensePlate = World.ActiveEntities[i];
                if (licensePlate.CameraZ < this.CameraZ) continue;
                if (licensePlate.CameraZ - this.CameraZ > range) continue;
                Obstacle obstacle = licensePlate as Obstacle;
                if (obstacle == null) continue;
                if (licensePlate.CameraZ - this.CameraZ < distance)
                {
                    distance = licensePlate.CameraZ - this.CameraZ;
                    entity = licensePlate;
                }
            }

            return entity;
        }

        /// <summary>
        /// Same scan, but the entity must be at least 40 ahead and be a Pickup or a BoostPad. With
        /// nothing in the window, the result is null.
        /// </summary>
        public RaceEntity FindNearestPickup(float range)
        {
            float distance = float.MaxValue;
            RaceEntity entity = null;

            for (int i = 0; i < World.ActiveEntities.Count; i++)
            {
                RaceEntity licensePlate = World.ActiveEntities[i];
                if (licensePlate.CameraZ < this.CameraZ + 40) continue;
                if (licensePlate.CameraZ - this.CameraZ > range) continue;

                if (licensePlate.CameraZ - this.CameraZ < distance)
                {
                    if (licensePlate is Pickup || licensePlate is BoostPad)
                    {
                        distance = licensePlate.CameraZ - this.CameraZ;
                        entity = licensePlate;
                    }
                }
            }

            return entity;
        }

        public RampSegment FindNearestRamp(float range)
        {
            // Turns range into a segment count. For example, range 1000 with SegmentLength 200
            // gives end = index + 5, so segments index+1 to index+4 are checked.
            int end = this.CurrentSegment.Index + (int)Mathf.Round(range / World.Track.SegmentLength);

            for (int i = this.CurrentSegment.Index + 1; i < end; i++)
            {
                // Stops at the last track segment instead of reading past the segment array.
                if (i > World.Track.TotalSegments - 1)
                    break;

                var seg = World.Track.Segments[i];

                if (seg != null)
                {
                    if (seg.Ramp != null)
                    {
                        // Only ramp pieces with Index 0 to 2 count, and the first such segment
                        // found is returned.
                        if (seg.Ramp.Index <= 2)
                            return seg.Ramp;
                    }
                }
            }

            return null;
        }

        public virtual void TakeDamage(float duration = 1.0f)
        {
        }
        /// <summary>
        /// Returns the height to add for a car on the current segment's ramp. The ramp's half-width
        /// is RoadWidth × 1.1 × rampScale × 1.1 around the ramp's X. Off that span, hitRampStart is
        /// reset and the result is 0.
        /// </summary>
        public override float CollideWithRamp(RaceEntity entity, RaceSegment segment)
        {
            float rampSizeOffset = World.Track.RoadWidth * 1.1f;

            if (CurrentSegment.Ramp != null && Math.Abs(entity.WorldPosition.X - CurrentSegment.Ramp.Point0.World.X) < (rampSizeOffset * CurrentSegment.Ramp.rampScale *1.1f))
            {
                if (CurrentSegment.Ramp.Index == 0)
                {
                    // Touching the first ramp piece arms hitRampStart, which lets the car ride the
                    // later pieces.
                    entity.hitRampStart = true;
                }
                else if (!entity.hitRampStart)
                {
                    // A car meeting a later piece without having entered at the start is pushed
                    // sideways to the ramp's nearer edge and gets no lift.
                    int dir = (entity.WorldX < CurrentSegment.Ramp.Point0.World.X) ? -1 : 1;
                    entity.WorldX = (segment.Ramp.Point0.World.X + (rampSizeOffset*CurrentSegment.Ramp.rampScale*1.1f) * dir);

                    return 0;
                }

                float rampHeight0 = CurrentSegment.Ramp.Point0.World.Y - CurrentSegment.Point0.World.Y;
                float rampHeight1 = CurrentSegment.Ramp.Point1.World.Y - CurrentSegment.Point1.World.Y;

                // The fraction of the way through the current segment. For example, Z 1050 with
                // length 200 gives 50 / 200 = 0.25.
                float ratio = (entity.WorldPosition.Z % entity.World.Track.SegmentLength) / entity.World.Track.SegmentLength;

                if (rampHeight0 == rampHeight1)
                {
                    return rampHeight0 * 0.5f;
                }
                else
                {
                    // The ramp height above the road is interpolated and halved. For example,
                    // heights 100 and 200 at ratio 0.25 give 125, so 62.5 is returned.
                    return (Mathf.Lerp(rampHeight0, rampHeight1, ratio) * 0.5f);
                }
            }
            else
            {
                entity.hitRampStart = false;
            }

            return 0;
        }

        /// <summary>
        /// Handles only unsmashed obstacles while invunerable is false. Each obstacle acts once,
        /// since it is smashed and stops colliding afterwards.
        /// </summary>
        public override void OnCollision(RaceEntity entityA, RaceEntity entityB)
        {
            Obstacle obstacle = entityA as Obstacle;
            if (obstacle != null)
            {
                if (obstacle != null && !obstacle.Smashed && !invunerable)
                {
                    if (Boost == 1)
                    {
                        // Without a boost, the car gets X velocity of 100 in the sign of the
                        // obstacle's X minus the car's, and 400 upward. It keeps 30% of its
                        // forward speed.
                        int dir = Math.Sign(entityA.WorldPosition.X - this.WorldPosition.X);
                        velocity.X = dir * 100;
                        velocity.Y = 400.0f;
                        velocity.Z = velocity.Z * 0.3f;
                        TakeDamage();
                        Signals.hit.Dispatch(null);
                    }
                    else
                    {
                        Signals.smash.Dispatch(null);
                    }

                    obstacle.Smash(this);
                    obstacle.Collides = false;
                }
            }
        }

        public virtual void OnRampExit()
        {
            Audio.PlayOneShot("sfx_ramp_00");
        }

        /// <summary>
        /// The 0.2 s flag is what BoostPad.CollideWith checks, so a car overlapping a pad over
        /// several frames triggers it once.
        /// </summary>
        public virtual void OnPad()
        {
            BoostCoolingDown = true;
            Utils.Delay(0.2f, () => BoostCoolingDown = false);
        }

        public virtual void OnBoostStart()
        {

        }

        public virtual void OnBoostEnd(RaceEntity car)
        {

        }
    }
}
