/// <summary>
/// At Start, hands the object's x,y position with mMin, mMax and mDetail to
/// Pathfinding.MakeGridGraph, dropping z.
/// </summary>
public class PathfinderGridGraph : Template
{
    public Vector2 mMin;
    public Vector2 mMax;
    public float mDetail;

    public PathfinderGridGraph(uint e) : base(e)
    {
    }

    public override void Start()
    {
        Vector2 lPos = new Vector2(transform.position.x, transform.position.y);
        Pathfinding.MakeGridGraph(lPos, mMin, mMax, mDetail);
    }
}
