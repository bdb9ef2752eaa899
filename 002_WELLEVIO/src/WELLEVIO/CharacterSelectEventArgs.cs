/*
 * Scene event arguments that also carry the selected character string given by the raising scene.
 */
using WELLEVIO.Core;


namespace WELLEVIO
{
    public class CharacterSelectEventArgs : SceneEventArgs
    {
        public string selectedCharacter;
        public CharacterSelectEventArgs(BaseScene scene, string selectedCharacter) : base(scene)
        {
            this.selectedCharacter = selectedCharacter;
        }
    }
}
