namespace WELLEVIO
{
    /// <summary>
    /// Signals a game scene shares with its HUD, controller, power bar and boost pads. A struct,
    /// so each holder keeps its own copy: a signal added later reaches a holder only once the bag
    /// is handed to it again.
    /// </summary>
    public struct GameSignals
    {
        public Signal playerSteered;
        public Signal powerActivated;
        public Signal startBoost;
        public Signal lap;
        public Signal finish;
        public Signal steerTutorialComplete;
        public Signal orbTutorialComplete;
        public Signal boostTutorialComplete;
    }
}
