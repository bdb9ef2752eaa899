namespace WELLEVIO
{
    /// <summary>
    /// A full-screen cover shown in GameManager.TransitionsContainer, which calls Update every
    /// frame. In covers the screen and then dispatches transitionIn; Out uncovers it and then
    /// dispatches transitionOut. Delays are in seconds, tween times in milliseconds.
    /// </summary>
    public abstract class Transition : Container
    {
        public class TransitionSignalsObject : NodeSignalsObject
        {
            public override void Destroy()
            {
                transitionIn.DetachAll();
                transitionOut.DetachAll();
                base.Destroy();
            }

            public Signal transitionIn = new Signal();
            public Signal transitionOut = new Signal();
        }

        public new TransitionSignalsObject Signals
        {
            get { return (TransitionSignalsObject)base.Signals; }
        }

        public Tweener Tweener { get; protected set; }

        public Transition()
        {
            Tweener = new Tweener();
            base.Signals = new TransitionSignalsObject();
        }

        public abstract void In(float delay = 0);
        public abstract void Out(float delay = 0);

        public virtual void Update(float deltaTime)
        {
            Tweener.Update(deltaTime);
        }
    }
}
