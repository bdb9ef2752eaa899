/*
 * Scene event data that adds a score and a crystal count to the scene passed to the base
 * SceneEventArgs constructor.
 */
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class GameSceneEventArgs : SceneEventArgs
    {
        #region Getters/Setters

        public int Score { get; protected set; }
        public int Crystals { get; protected set; }

        #endregion

        public GameSceneEventArgs(BaseScene scene, int score, int crystals) : base(scene)
        {
            Score = score;
            Crystals = crystals;
        }
    }
}
