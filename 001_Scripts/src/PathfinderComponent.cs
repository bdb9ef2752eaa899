/*
 * On Start, rebuilds _path from Pathfinding.GetPath between StartPos and EndPos, logging the
 * endpoints, the node count and each node numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

class PathfinderComponent : Template
{
    public Vector2 StartPos = new Vector2(1f, 1f);
    public Vector2 EndPos = new Vector2(4f, 4f);
    private readonly List<Vector2> _path = new List<Vector2>();

    public PathfinderComponent(uint e) 
        : base (e)
    {

    }

    public override void Start()
    {
        InitPathing();
    }

    void InitPathing()
    {
        _path.Clear();
        Debug.Log("Starting Position :" + StartPos);
        Debug.Log("Ending Position :" + EndPos);
        _path.AddRange(Pathfinding.GetPath(StartPos, EndPos));

        Debug.Log("Path size " + _path.Count);
        int ctr = 0;

        foreach (var value in _path)
        {
            Debug.Log("Node " + ++ctr + ": " + value);
        }

    }

    bool DistanceCheck()
    {
        // True when the position's offset from EndPos, taken as a Vector2, is shorter than 1 unit.
        Vector2 currEndPos = new Vector2(transform.position - EndPos);

        return currEndPos.GetMagnitude() < 1;
    }
}
