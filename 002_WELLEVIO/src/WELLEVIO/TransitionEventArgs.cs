/*
 * Event arguments carrying the Transition an event concerns; only subclasses can replace it.
 */
using System;

namespace WELLEVIO
{
    public class TransitionEventArgs : EventArgs
    {
        public Transition Transition { get; protected set; }

        public TransitionEventArgs(Transition transition)
        {
            Transition = transition;
        }
    }
}
