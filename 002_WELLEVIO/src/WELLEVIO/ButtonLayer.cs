/*
 * Groups buttons with a selected index, and Current returns the button at that index.
 */
namespace WELLEVIO
{
    public class ButtonLayer
    {
        public int index;
        public Button[] buttons;

        public Button Current { get { return buttons[index]; } }

        public ButtonLayer() { }
        public ButtonLayer(params Button[] _buttons) { buttons = _buttons; }
    }
}
