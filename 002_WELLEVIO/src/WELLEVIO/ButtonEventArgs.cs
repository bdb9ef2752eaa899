using System;

namespace WELLEVIO
{
    /// <summary>
    /// Button signal data: the button and the pointer event that triggered it.
    /// </summary>
    public class ButtonEventArgs : EventArgs
    {
        public Button Button;
        public InteractionData Event;

        public ButtonEventArgs(Button button, InteractionData e)
        {
            Button = button;
            Event = e;
        }
    }
}
