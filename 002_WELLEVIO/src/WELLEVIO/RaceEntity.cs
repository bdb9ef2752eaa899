/*
 * Base type for anything placed on the looping track. It keeps a world position, tracks which road
 * segment it occupies, counts laps, and tests overlap against other entities. UpdateSegment moves
 * the entity between segments' Entities and Collidables lists. Lap and finish signals are only
 * fired when the segment actually changes. Lap, LocalZ, CameraZ and UpdateSegment all read
 * World.Track, so World must be assigned first. Depth is inherited from Container and feeds both
 * CameraZ and ShouldRespawn.
 */
namespace WELLEVIO
{
    using Microsoft.Xna.Framework;

    public class RaceEntity : Container
    {
        public Sprite View;

        public Vector3 WorldPosition;

        public float WorldX
        {
            get { return WorldPosition.X; }
            set { WorldPosition.X = value; }
        }

        public float WorldY
        {
            get { return WorldPosition.Y; }
            set { WorldPosition.Y = value; }
        }

        public float WorldZ
        {
            get { return WorldPosition.Z; }
            set { WorldPosition.Z = value; }
        }

        public bool Active { get; set; }

        public bool hitRampStart = false;
        public bool Collides = false;

        public bool DestroyNextFrame = false;

        public int Lap
        {
            // Counts whole passes of the track. With WorldLength 38400, Z 40000 gives lap 1, and
            // any negative Z gives a negative lap.
            get { return (int)Mathf.Floor(WorldPosition.Z / World.Track.WorldLength); }
        }

        public float LocalZ
        {
            get
            {
                // Wraps Z into the range 0 up to WorldLength. Each loop iteration moves Z by one
                // track length.
                float z = WorldPosition.Z;

                while (z >= World.Track.WorldLength)
                    z = z - World.Track.WorldLength;

                while (z < 0)
                    z = z + World.Track.WorldLength;

                return z;
            }
        }

        public float CameraZ
        {
            // Converts Depth into world units by the segment length. CollideWith uses this as its
            // depth axis instead of world Z.
            get { return Depth * World.Track.SegmentLength; }
        }

        public bool Dynamic = false;

        public bool ShouldRespawn { get { return Depth > LastSortDepth; } }

        public EntitySignals EntitySignals = new EntitySignals()
        {
            lap = new Signal(),
            finish = new Signal()
        };

        public RaceWorld World;

        public RaceSegment LastSegment;

        public RaceRoadSegment CurrentSegment;

        public RaceRoadSegment NextSegment;

        /// <summary>
        /// Starts at int.MaxValue, the same as Depth, so ShouldRespawn is false until Depth rises
        /// above whatever LastSortDepth is later set to.
        /// </summary>
        public float LastSortDepth = 2147483647;

        public int HitRadius = 60;

        public bool Fadable = true;

        public double FinishLine = double.PositiveInfinity;

        public System.Action OnCollisionAction;

        bool initiliazed = false;

        int previousLap = 0;

        public RaceEntity()
        {
            Depth = 2147483647;
        }

        /// <summary>
        /// Records the current lap as the baseline, so an entity placed beyond lap 0 does not fire
        /// a lap signal on its first segment change. Only the first call has any effect.
        /// </summary>
        public void Initiliaze()
        {
            if(!initiliazed)
            {
                initiliazed = true;
                previousLap = Lap;
            }
        }

        public virtual void Update(float curve, float slope, float deltaTime)
        {
            
        }

        public virtual bool UpdateSegment()
        {
            RaceRoadSegment segment = World.Track.GetSegment(WorldPosition.Z);

            if (segment != CurrentSegment)
            {
                if (CurrentSegment != null){
                    CurrentSegment.Entities.Remove(this);
                    if (Collides)
                        CurrentSegment.Collidables.Remove(this);
                }

                // Because this check only runs on a segment change, a lap is signalled when the
                // entity enters a new segment after wrapping past WorldLength.
                if (Lap > previousLap)
                {
                    previousLap = Lap;
                    EntitySignals.lap.Dispatch(null);
                }

                if (WorldPosition.Z > FinishLine)
                {
                    // Resets to infinity so the finish signal fires only once per assigned
                    // FinishLine.
                    FinishLine = double.PositiveInfinity;
                    EntitySignals.finish.Dispatch(null);
                }
                    
                segment.Entities.Add(this);
                if (Collides)
                    segment.Collidables.Add(this);
                LastSegment = CurrentSegment;
                CurrentSegment = segment;
                // The segment one SegmentLength ahead; GetSegment wraps this past the track end.
                NextSegment = World.Track.GetSegment(WorldPosition.Z + World.Track.SegmentLength);
                return true;
            }

            return false;
        }

        public virtual bool CollideWith(RaceEntity entity)
        {
            if (!entity.Collides || !Collides)
                return false;

            Vector3 delta = new Vector3(entity.WorldPosition.X - WorldPosition.X, entity.WorldPosition.Y - WorldPosition.Y, entity.CameraZ - CameraZ);
            float r        = HitRadius + entity.HitRadius;

            // Compares squared distance with the squared sum of radii, so no square root is
            // needed. Two default radii of 60 give r = 120 and a threshold of 14400.
            var result = delta.LengthSquared() < (r * r);

            if(result)
            {
                // The other entity is passed first and this one second.
                OnCollision(entity, this);
            }

            return result;
        }

        public virtual void OnCollision(RaceEntity entityA, RaceEntity entityB)
        {
        }
    }
}
