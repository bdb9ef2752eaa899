/// <summary>
/// Plays the TestGroup sound effect on this object each frame Space is newly pressed.
/// </summary>
internal class SoundTestComponent : Template
{
    public SoundTestComponent(uint e) : base(e)
    {
    }

    public override void Update()
    {
        if (Input.GetKeyDownTriggered(Input.KeyCode.SPACE))
        {
            Audio.PlaySfx(goId, "TestGroup", 1, "", false);
        }
    }
}
