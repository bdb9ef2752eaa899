using System;
using Microsoft.Xna.Framework.Content;
using Newtonsoft.Json.Linq;

namespace WELLEVIO
{
    /// <summary>
    /// State shared across scenes: the save, the loaded config and strings, the current level and
    /// its track, and the player's choices.
    /// </summary>
    public class Common
    {
        public SaveData save;
        public JToken config;
        public JToken copy;
        public string language = "en";
        public string selectedCharacter;
        /// <summary>
        /// Cleared by Game when a save already exists.
        /// </summary>
        public bool firstPlay = true;

        public LevelData level;
        public JObject track;
        public string themeId;
        public TextureAtlas gameAtlas;
        public ContentManager levelContent;

        /// <summary>
        /// Set by the race HUD to pause the running game; null when no race is on.
        /// </summary>
        public Action pause;
    }
}
