namespace WELLEVIO
{
    /// <summary>
    /// Signals of a villain; Villain creates them.
    /// </summary>
    public struct AiSignals
    {
        public Signal lifeLost;
        public Signal dead;
    }
}
