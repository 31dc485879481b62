/*
 * Checks game rules by running the real generators and managers: cave cleanup and room joining,
 * mesh tops and side faces, upgrade pricing, and a path through a gap in a wall. The map test uses
 * Regions, a flood fill, to count connected tile regions. The upgrade and path tests start the
 * program and advance frames with Game.Play or Engine.Tick, so they rely on shared engine state.
 */
using System.Reflection;
using UnityEngine;

public class RuleTests
{
    // Sizes of the 4-connected regions of one tile type inside the border.
    static List<int> Regions(int[,] map, int type, int border)
    {
        int width = map.GetLength(0), height = map.GetLength(1);
        var seen = new bool[width, height];
        var sizes = new List<int>();
        // The comparisons are strict, so tiles at index border and width - border are left out
        // too; with width 40 and border 5, only x from 6 to 34 counts.
        bool Open(int x, int y) => x > border && y > border && x < width - border && y < height - border && map[x, y] == type && !seen[x, y];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                if (!Open(x, y)) continue;
                var open = new Stack<(int, int)>();
                open.Push((x, y));
                // A tile is marked when it is pushed, not when it is popped, so it is never pushed
                // twice and size counts each tile once.
                seen[x, y] = true;
                int size = 0;
                while (open.TryPop(out var tile))
                {
                    size++;
                    var (tx, ty) = tile;
                    foreach (var (nx, ny) in new[] { (tx + 1, ty), (tx - 1, ty), (tx, ty + 1), (tx, ty - 1) })
                        if (Open(nx, ny)) { seen[nx, ny] = true; open.Push((nx, ny)); }
                }
                sizes.Add(size);
            }
        return sizes;
    }

    [Theory, InlineData(42), InlineData(12), InlineData(183)] // Cleanup leaves no region under its threshold; the rooms are joined into one.
    public void MapCleanupAndRoomsConnected(int seed)
    {
        int[,] map = HeightMapGenerator.GenerateMap(seed, 40, 40, 5, 50, 3, 40, 40);
        Assert.All(Regions(map, 1, 5), n => Assert.True(n >= 40, $"wall region of {n}"));
        // Assert.Single fails unless exactly one room region exists, and it returns that region's
        // size.
        int room = Assert.Single(Regions(map, 0, 5));
        Assert.True(room >= 40);
    }

    [Fact] // Wall tiles get a top at y = 0; a room tile gets side faces down to -wallHeight and no top.
    public void MeshTopsAndSides()
    {
        var map = new int[3, 3] { { 1, 1, 1 }, { 1, 0, 1 }, { 1, 1, 1 } };
        Mesh mesh = MeshGenerator.GenerateMesh(new MapData(map, new float[3, 3], 3, 3, 0), 1, 1, 4).CreateMesh();
        // Splits the index list into threes and turns each index into its vertex position.
        var tris = mesh.triangles.Chunk(3).Select(t => t.Select(i => mesh.vertices[i]).ToArray()).ToList();
        var tops = tris.Where(t => t.All(v => v.y == 0)).ToList();
        // Arrays compare by reference, so Except removes exactly the triangles chosen as tops.
        var sides = tris.Except(tops).ToList();
        // Eight wall tiles with two triangles each give 16 tops, and four faces of two triangles
        // each around the centre tile give 8 sides.
        Assert.Equal(24, tris.Count);
        Assert.Equal(16, tops.Count);
        Assert.DoesNotContain(tops, t => t.Average(v => v.x) is > 0 and < 1 && t.Average(v => v.z) is > 0 and < 1);
        Assert.Equal(8, sides.Count);
        Assert.All(sides, t => Assert.True(t.Min(v => v.y) == -4 && t.Max(v => v.y) == 0 && t.All(v => v.x is >= 0 and <= 1 && v.z is >= 0 and <= 1)));
        // Each side is keyed by its fixed axis and coordinate, so four distinct keys mean one face
        // on each side of the room tile.
        Assert.Equal(4, sides.Select(t => t.All(v => v.x == t[0].x) ? (0, t[0].x) : (1, t[0].z)).Distinct().Count());
    }

    [Fact] // An upgrade costs base x steps bought so far, and is refused when points fall short.
    public void UpgradeCostGrowsAndIsRefused()
    {
        Program.Start();
        Game.Play("click MenuManager ChangeToLobby", "tick 2");
        PlayerData data = DataManager.Instance.PlayerData;
        data.points = 30;
        var text = Scenes.Panels.Single(p => p.name == "Upgrade").transform.Find("DamagePurchase").GetComponent<TMPro.TextMeshProUGUI>();
        // Trace: 30 - 10 leaves 20 and the next price is 20; 20 - 20 leaves 0 and the next price
        // is 30; the third click with 0 points changes nothing.
        foreach (var (points, damage, cost) in new[] { (20, 1.1f, "20"), (0, 1.2f, "30"), (0, 1.2f, "30") })
        {
            Game.Play("click UpgradeMenu AddStat 0", "tick 1");
            Assert.Equal(points, data.points);
            Assert.Equal(damage, data.damage, 4);
            Assert.Equal($"PURCHASE ({cost})", text.text);
        }
    }

    [Fact] // A path around a wall keeps to room tiles and goes through the wall's gap.
    public void PathGoesThroughGap()
    {
        Program.Start();
        Engine.Reset();
        FlipManager.flipped = false;
        var map = new int[10, 10];
        for (int y = 0; y < 10; y++) map[5, y] = y == 7 ? 0 : 1;
        var data = new MapData(map, new float[10, 10], 10, 10, 0);
        new GameObject("Mesh") { layer = Scenes.WallLayer }.AddComponent<MeshCollider>().sharedMesh = MeshGenerator.GenerateMesh(data, 1, 1, 5).CreateMesh();
        var go = new GameObject("Pathfinding");
        // The object stays inactive while the private Grid fields are set, so its components start
        // with the test values once it is activated.
        go.SetActive(false);
        Grid grid = go.AddComponent<Grid>();
        go.AddComponent<PathFinding>();
        go.AddComponent<RequestManager>();
        foreach (var (name, value) in new (string, object)[] { ("gridWidth", 10f), ("gridHeight", 10f), ("nodeSize", 1f), ("notWalkableMask", (LayerMask)(1 << Scenes.WallLayer)) })
            typeof(Grid).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(grid, value);
        go.SetActive(true);
        Engine.Tick();
        ObjectSpawner.ObjectsSpawned?.Invoke(data);
        Engine.Tick(); Engine.Tick();
        Vector3[] path = null; bool ok = false;
        RequestManager.RequestPath(MeshGenerator.TileCenter(data, 2, 2), MeshGenerator.TileCenter(data, 8, 2), (p, s) => (path, ok) = (p, s));
        for (int i = 0; i < 5; i++) Engine.Tick();
        Assert.True(ok);
        // Adding 5 turns world positions back into tile indices; for example, x = 2.5 floors to
        // tile 7.
        var tiles = path.Select(p => (x: Mathf.FloorToInt(p.x + 5), z: Mathf.FloorToInt(p.z + 5))).ToList();
        Assert.All(tiles, t => Assert.Equal(0, map[t.x, t.z]));
        // (5, 7) is the only room tile in column 5, so a path from x 2 to x 8 has to cross there.
        Assert.Contains((5, 7), tiles);
    }
}
