using Newtonsoft.Json.Linq;

namespace WELLEVIO
{
    /// <summary>
    /// One entry of levels.json "data", filled in by Game.SetLevel.
    /// </summary>
    public class LevelData
    {
        public int ID;
        public string Track;
        public string Mode;
        public bool Locked;
        public string Villain;
        public string[] DefaultSections;
        public string[] Sections;
        public bool Menu;
        /// <summary>
        /// distance, height, step; distance -1 means no walls.
        /// </summary>
        public int[] Wall;
        public int MaxScore;
        public int ScoreScale;
        public float SpeedOffset;
        public JToken Data;
    }
}
