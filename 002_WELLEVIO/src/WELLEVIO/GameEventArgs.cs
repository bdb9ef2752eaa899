/*
 * Event data that carries either a direction value or a race entity with a pickup. Each
 * constructor sets only its own properties and leaves the others at their defaults.
 */
using System;

namespace WELLEVIO
{
    public class GameEventArgs : EventArgs
    {
        #region Getters/Setters

        public float Dir { get; protected set; }

        public RaceEntity Entity { get; protected set; }
        public Pickup Pickup { get; protected set; }

        #endregion

        public GameEventArgs(float dir)
        {
            Dir = dir;
        }

        public GameEventArgs(RaceEntity entity, Pickup pickup)
        {
            Entity = entity;
            Pickup = pickup;
        }
    }
}
