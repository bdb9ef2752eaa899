/// <summary>
/// Marks a patrol node by path and position within that path.
/// </summary>
public class Component_PatrolNode : Template
{
    public int mPathIndex = 0;  // Which Path it belongs to 
    public int mNodeIndex = 0;  // Node index

    public Component_PatrolNode(uint e):base(e){}
}
