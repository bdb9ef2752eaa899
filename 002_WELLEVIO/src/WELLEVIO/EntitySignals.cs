namespace WELLEVIO
{
    /// <summary>
    /// Signals a race entity raises as it completes laps and the race.
    /// </summary>
    public struct EntitySignals
    {
        public Signal lap;
        public Signal finish;
    }
}
