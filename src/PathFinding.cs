/*
 * Runs an A* search over the Grid's nodes and reports the result to the RequestManager on the same
 * object. FindPath maps both endpoints to nodes. It then expands the open node with the lowest f
 * cost until the goal is closed or the open list empties. Costs and parent links are written onto
 * the shared Node objects, and the path is read back by following parents from the goal. Which
 * neighbours are passable depends on FlipManager.flipped at search time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathFinding : MonoBehaviour
{
    private Grid grid;
    private RequestManager requestManager;

    private void Start()
    {
        grid = GetComponent<Grid>();
        requestManager = GetComponent<RequestManager>();
    }

    public void StartPath(Vector3 pathStart, Vector3 pathEnd)
    {
        StartCoroutine(FindPath(pathStart, pathEnd));
    }

    private IEnumerator FindPath(Vector3 pathStart, Vector3 pathEnd)
    {
        // On failure, this empty array is what the callback receives.
        var waypoints = new Vector3[0];
        var success = false;

        var startNode = grid.NodeFromPosition(pathStart);
        var endNode = grid.NodeFromPosition(pathEnd);

        var open = new List<Node>();
        var closed = new HashSet<Node>();
        
        open.Add(startNode);

        while (open.Count > 0)
        {
            // Linear scan of the open list: the lowest FCost wins, and ties go to the lower hCost.
            var currentNode = open[0];
            for (var i = 1; i < open.Count; i++)
            {
                if (open[i].FCost < currentNode.FCost || open[i].FCost == currentNode.FCost && open[i].hCost < currentNode.hCost)
                {
                    currentNode = open[i];
                }
            }

            open.Remove(currentNode);
            closed.Add(currentNode);

            // If both endpoints map to the same node, the loop ends on its first pass.
            if (currentNode == endNode)
            {
                success = true;
                break;
            }

            foreach (var neighbour in grid.GetNeighbours(currentNode))
            {
                if (FlipManager.flipped)
                {
                    if (!neighbour.walkableFlipped || closed.Contains(neighbour))
                    {
                        continue;
                    }
                }
                else
                {
                    if (!neighbour.walkable || closed.Contains(neighbour))
                    {
                        continue;
                    }                    
                }

                // Costs are reassigned whenever the neighbour is not yet open, so values left on
                // nodes by an earlier search are overwritten.
                var newCostToNeighbour = currentNode.gCost + Distance(currentNode, neighbour);
                if (newCostToNeighbour < neighbour.gCost || !open.Contains(neighbour))
                {
                    neighbour.gCost = newCostToNeighbour;
                    neighbour.hCost = Distance(neighbour, endNode);
                    neighbour.parent = currentNode;

                    if (!open.Contains(neighbour))
                    {
                        open.Add(neighbour);
                    }
                }
            }
        }
        // The whole search runs before this yield. The yield only delays the callback by at least
        // one frame after StartPath.
        yield return null;

        if (success)
        {
            waypoints = Retrace(startNode, endNode);
        }
        requestManager.FinishedProcessing(waypoints, success);
    }

    /// <summary>
    /// Follows parent links from the goal back to the start, leaving out the start node. When start
    /// equals end, the list is empty.
    /// </summary>
    private Vector3[] Retrace(Node startNode, Node endNode)
    {
        var path = new List<Node>();
        var currentNode = endNode;

        while (currentNode != startNode)
        {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }

        var waypoints = Simplyfy(path);
        System.Array.Reverse(waypoints);
        return waypoints;
    }

    /// <summary>
    /// Skips path[0], the goal node, and flips the other positions in flipped mode. After Retrace
    /// reverses the array, the waypoints run from the cell next to the start to the cell before the
    /// goal.
    /// </summary>
    private Vector3[] Simplyfy(List<Node> path)
    {
        var waypoints = new List<Vector3>();

        for (var i = 1; i < path.Count; i++)
        {
            var pos = path[i].position;
            if (FlipManager.flipped)
            {
                pos = Utils.FlipPosition(pos);
            }
            waypoints.Add(pos);
        }

        return waypoints.ToArray();
    }

    /// <summary>
    /// Octile distance on grid indices, 10 per straight step and 14 per diagonal: dx = 3 and dy = 1
    /// give 14 * 1 + 10 * 2 = 34.
    /// </summary>
    private int Distance(Node nodeA, Node nodeB)
    {
        var distanceX = Mathf.Abs(nodeA.gridPosition.x - nodeB.gridPosition.x);
        var distanceY = Mathf.Abs(nodeA.gridPosition.y - nodeB.gridPosition.y);

        return 14 * Mathf.Min(distanceX, distanceY) + 10 * Mathf.Abs(distanceX - distanceY);
    }
}
