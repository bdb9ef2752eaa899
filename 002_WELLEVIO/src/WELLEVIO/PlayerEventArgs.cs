/*
 * Event data that carries the OwlVision flag; the setters are protected, so only the constructor
 * or a subclass can assign values.
 */
using System;
using WELLEVIO.Core;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class PlayerEventArgs : EventArgs
    {
        public bool OwlVision { get; protected set; }
        public RaceEntity Entity { get; protected set; }
        public Pickup Pickup { get; protected set; }

        public PlayerEventArgs(bool owlVision)
        {
            this.OwlVision = owlVision;
        }
    }
}
