namespace WELLEVIO
{
    /// <summary>
    /// Section names a track is built from: every default section once, then draws from
    /// DrawSections.
    /// </summary>
    public class Pool
    {
        public string[] DefaultSections;
        public string[] DrawSections;
    }
}
