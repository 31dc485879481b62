/*
 * Grid cell holding its position, walkability for both views, and the costs and parent link that
 * each path search writes.
 */
using UnityEngine;

public class Node
{
    public readonly Vector3 position;
    public readonly Vector2Int gridPosition;
    public bool walkable;
    public bool walkableFlipped;
    
    public Node parent;
    
    public int gCost;
    public int hCost;
    /// <summary>
    /// Total estimated cost, used to pick the next node to expand.
    /// </summary>
    public int FCost => gCost + hCost;

    public Node(Vector3 position, bool walkable, bool walkableFlipped, Vector2Int gridPosition)
    {
        this.position = position;
        this.walkable = walkable;
        this.walkableFlipped = walkableFlipped;
        this.gridPosition = gridPosition;
    }
}
