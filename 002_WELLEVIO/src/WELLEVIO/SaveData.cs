/*
 * Holds a player's progress and settings (XP, loot, per-level lock, rank and score state, three
 * named characters' progress indices, tutorial flags, language and voice playback) and stores it
 * as one binary file in the user's Personal folder. A new instance starts with only the first
 * level open. SaveGame writes the whole object over the previous file. LoadGame reads it back
 * through a binder that restricts which types may be created, or returns fresh defaults when the
 * file is empty. Exists checks for the file at the same path LoadGame opens.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace WELLEVIO
{
    [Serializable]
    public class SaveData
    {
        // Level Progression
        [Serializable]
        public class LevelProgression
        {
            public int id;
            public int rank;
            public int score;
            public bool locked;
            public bool animate;

            /// <summary>
            /// Every level starts locked and unranked (rank -1) with score 0 and animate set. Being
            /// internal, this constructor can only be called from within this assembly.
            /// </summary>
            internal LevelProgression()
            {
                id = -1;
                rank = -1;
                score = 0;
                locked = true;
                animate = true;
            }
        }

        public int xp;
        public bool loot;
        public int loots;
        public int level;
        public LevelProgression[] levelProgress;
        public string hash;
        public bool raceTutorialComplete;
        public bool fightTutorialComplete;

        // Character Progression
        [Serializable]
        public class CharacterProgression
        {
            public string name;
            public int[] progressIndices;
        }

        public CharacterProgression[] characterProgress;

        public string language = "en";
        public bool playVo = true;

        public SaveData()
        {
            // The count is fixed at 36 and each entry's id equals its index, so
            // levelProgress[5].id is 5.
            levelProgress = new LevelProgression[36];
            for (int i = 0; i < levelProgress.Length; i++)
            {
                levelProgress[i] = new LevelProgression();
                levelProgress[i].id = i;
            }
            // Level 0 alone is unlocked, given rank 0 and has no animation.
            levelProgress[0].locked = false;
            levelProgress[0].rank = 0;
            levelProgress[0].animate = false;

            characterProgress = new CharacterProgression[3];
            characterProgress[0] = new CharacterProgression();
            characterProgress[0].name = "catboy";
            // Each character gets a fixed set of four starting indices.
            characterProgress[0].progressIndices = new int[4] { 1, 3, 1, 1 };
            characterProgress[1] = new CharacterProgression();
            characterProgress[1].name = "owlette";
            characterProgress[1].progressIndices = new int[4] { 1, 2, 3, 2 };
            characterProgress[2] = new CharacterProgression();
            characterProgress[2].name = "gekko";
            characterProgress[2].progressIndices = new int[4] { 1, 1, 2, 3 };
        }

        public void SaveGame()
        {
            var formatter = new BinaryFormatter();
            // FileMode.Create truncates any existing file, so each save replaces the whole
            // previous one. The folder is created where missing (a desktop without one would give
            // an empty path, so the save would go to "/").
            var stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) + "/save_data.bin", FileMode.Create, FileAccess.Write);
            // Serializes this object together with its nested level and character arrays.
            formatter.Serialize(stream, this);
            stream.Close();
        }

        public static SaveData LoadGame()
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            // FileMode.Open throws if the file is absent, so callers check Exists first.
            var stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) + "/save_data.bin", FileMode.Open, FileAccess.Read);
            SaveData data;
            // A zero-length file, such as one that was created but never written, gives a default
            // SaveData instead of a deserialization error.
            if (stream.Length > 0)
            {
                data = (SaveData)formatter.Deserialize(stream);
            }
            else
            {
                data = new SaveData();
            }
            stream.Close();
            return data;
        }

        public static bool Exists()
        {
            // Uses the same path as SaveGame and LoadGame.
            return File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) + "/save_data.bin");
        }

        // Only the save data types may be created while reading a save file.
        private sealed class SaveDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The ordinal prefix test admits SaveData itself and names nested inside it, such
                // as WELLEVIO.SaveData+LevelProgression.
                if (typeName != null && typeName.StartsWith(typeof(SaveData).FullName, StringComparison.Ordinal))
                {
                    Type type = typeof(SaveData).Assembly.GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
                // Any other name, or a prefixed name the assembly cannot resolve, stops
                // deserialization.
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
        }
    }
}
