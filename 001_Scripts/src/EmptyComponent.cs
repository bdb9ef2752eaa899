/// <summary>
/// A component that adds nothing beyond passing its entity id to its base.
/// </summary>
public class EmptyComponent : Template
{
    public EmptyComponent(uint e) : base(e)
    {

    }
}
