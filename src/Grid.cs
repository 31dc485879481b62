/*
 * Builds and maintains a 2D array of Node cells covering a gridWidth by gridHeight rectangle
 * centred on x = 0, z = 0, for the path search. On the first ObjectSpawner.ObjectsSpawned event it
 * creates the array. Later events keep the same nodes and only re-test their walkability. Both
 * steps wait for a physics step first. Each node gets two flags, one per layer mask, so the normal
 * and flipped views share one grid. NodeFromPosition maps world points to cells, and GetNeighbours
 * returns the surrounding cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour
{
    public bool drawGizmos;
    public bool flippedGizmos;
    [SerializeField] private LayerMask notWalkableMask;
    [SerializeField] private LayerMask notWalkableFlippedMask;

    [SerializeField] private float gridWidth;
    [SerializeField] private float gridHeight;
    [SerializeField] private float nodeSize;
    
    /// <summary>
    /// Indexed [column, row]. It stays null until the first spawn event has been handled.
    /// NodeFromPosition indexes it directly, so the array must exist before that is called.
    /// </summary>
    private Node[,] grid;

    private void OnEnable()
    {
        ObjectSpawner.ObjectsSpawned += GenerateGrid;
    }

    private void OnDisable()
    {
        ObjectSpawner.ObjectsSpawned -= GenerateGrid;
    }

    /// <summary>
    /// A null grid marks the first spawn event, so the whole array is created. Later events reuse
    /// the existing Node objects and only refresh their flags. mapData is not read.
    /// </summary>
    private void GenerateGrid(MapData mapData)
    {
        if (grid == null)
        {
            StartCoroutine(CreateGrid());
            return;
        }

        StartCoroutine(RecalculateWalkableNodes());
    }

    private IEnumerator CreateGrid()
    {
        yield return new WaitForFixedUpdate();

        // Cell counts are rounded: gridWidth 20 and nodeSize 0.75 give RoundToInt(26.67) = 27
        // columns.
        var gridSize = new Vector2Int(Mathf.RoundToInt(gridWidth / nodeSize), Mathf.RoundToInt(gridHeight / nodeSize));

        grid = new Node[gridSize.x, gridSize.y];

        for (var x = 0; x < gridSize.x; x++)
        {
            for (var y = 0; y < gridSize.y; y++)
            {
                // Cell centres, offset so the grid is centred on the origin. With gridWidth 20 and
                // nodeSize 1, column 0 sits at -9.5 and column 19 at 9.5.
                var xPos = nodeSize * x + nodeSize / 2 - gridWidth / 2;
                var yPos = nodeSize * y + nodeSize / 2 - gridHeight / 2;

                var position = new Vector3(xPos, -5, yPos);

                // Each check spans from 10 units above to 10 units below the node. The node counts
                // as walkable only when nothing on the mask is found there.
                var walkable = !Utils.CheckForCollision(position + 10 * Vector3.up, position + 10 * Vector3.down, notWalkableMask);
                var walkableFlipped = !Utils.CheckForCollision(position + 10 * Vector3.up, position + 10 * Vector3.down, notWalkableFlippedMask);
                grid[x, y] = new Node(position, walkable, walkableFlipped, new Vector2Int(x, y));
            }
        }
    }

    private IEnumerator RecalculateWalkableNodes()
    {
        yield return new WaitForFixedUpdate();

        for (var x = 0; x < grid.GetLength(0); x++)
        {
            for (var y = 0; y < grid.GetLength(1); y++)
            {
                // Flags are updated in place, so Node references held elsewhere stay valid. This
                // check spans only from 10 units above down to the node itself.
                grid[x, y].walkable = !Utils.CheckForCollision(grid[x, y].position + Vector3.up * 10, grid[x, y].position, notWalkableMask);
                grid[x, y].walkableFlipped = !Utils.CheckForCollision(grid[x, y].position + Vector3.up * 10, grid[x, y].position, notWalkableFlippedMask);
            }
        }
    }
    
    public Node NodeFromPosition(Vector3 position)
    {
        if (FlipManager.flipped)
        {
            position = Utils.NormalizePosition(position, -5);
        }

        var percentX = (position.x + gridWidth / 2) / gridWidth;
        var percentY = (position.z + gridHeight / 2) / gridHeight;
        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        // With gridWidth 20 and nodeSize 1, x = 5 gives percentX 0.75, and 19 * 0.75 = 14.25
        // rounds to column 14. Points outside the rectangle clamp to a border cell.
        var x = Mathf.RoundToInt((Mathf.RoundToInt(gridWidth / nodeSize) - 1) * percentX);
        var y = Mathf.RoundToInt((Mathf.RoundToInt(gridHeight / nodeSize) - 1) * percentY);
        
        return grid[x, y];
    }
    
    /// <summary>
    /// Returns up to eight surrounding cells, diagonals included. Border cells get fewer, because
    /// out-of-range indices are skipped. Walkability is not checked here.
    /// </summary>
    public List<Node> GetNeighbours(Node centerNode)
    {
        var neighbours = new List<Node>();

        for (var x = -1; x <= 1; x++)
        {
            for (var y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0)
                {
                    continue;
                }

                var nextX = centerNode.gridPosition.x + x;
                var nextY = centerNode.gridPosition.y + y;
                
                if (Utils.IsValidIndex2D(grid, new Vector2Int(nextX, nextY)))
                {
                    neighbours.Add(grid[nextX, nextY]);
                }
            }
        }

        return neighbours;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, new Vector3(gridWidth, 1, gridHeight));

        if (grid != null && drawGizmos)
        {
            foreach (var node in grid)
            {
                Gizmos.color = node.walkable ? Color.green : Color.red;
                if (flippedGizmos)
                {
                    Gizmos.color = node.walkableFlipped ? Color.green : Color.red;
                }

                Gizmos.DrawCube(node.position, nodeSize / 2 * Vector3.one);
            }
        }
    }
}
