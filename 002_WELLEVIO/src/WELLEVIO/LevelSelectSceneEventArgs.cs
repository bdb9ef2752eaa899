/*
 * Scene event arguments that also carry an unsigned level index alongside the scene passed to the
 * base arguments.
 */
using WELLEVIO.Core;

namespace WELLEVIO
{
    public class LevelSelectSceneEventArgs : SceneEventArgs
    {
        public uint LevelIndex { get; protected set; }

        public LevelSelectSceneEventArgs(BaseScene scene, uint levelIndex) : base(scene)
        {
            LevelIndex = levelIndex;
        }
    }
}
