/*
 * Builds a grid of walls (1) and floor (0) for a cave-like map. The grid is randomly filled inside
 * a solid border and smoothed by a cellular-automaton rule. Connected regions are then found by
 * flood fill, and regions below the size thresholds are removed. Surviving rooms are linked by
 * straight five-tile-wide corridors, starting from the largest room and always joining the closest
 * unconnected room, and a last cleanup pass removes small regions that the corridors create.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HeightMapGenerator {
    private enum TileType { RoomTile = 0, WallTile = 1 }
    private struct Tile   { public readonly int x, y;   public Tile(int x,          int y)    { this.x = x; this.y = y; } }

    /// <summary>
    /// A floor region kept after cleanup; its control tile is the middle entry in flood-fill order,
    /// not necessarily the geometric centre, and it anchors both distance checks and corridors.
    /// </summary>
    private class Room : IComparable<Room> {
        private List<Tile> tiles;
        public  Tile controlTile;
        public  int  size = 0;
        public bool  isMainRoom, isConnected;

        /// <summary>
        /// Used only to create placeholders in ConnectRooms before a real pair is chosen.
        /// </summary>
        public Room() { }
        public Room(List<Tile> tiles) {
            this.tiles       = tiles;
            this.controlTile = tiles[tiles.Count / 2];
            this.size        = tiles.Count;
        }

        /// <summary>
        /// The comparison is reversed so sorting puts the largest room first: sizes 50, 120 sort to
        /// 120, 50.
        /// </summary>
        public int CompareTo(Room other) => other.size.CompareTo(this.size);
    }

    private struct Connection {
        private Tile tileA;
        private Tile tileB;

        public Connection(Tile tileA, Tile tileB) {
            this.tileA = tileA;
            this.tileB = tileB;
        }
    }

    /// <summary>
    /// The returned array is (width + 2*borderSize) by (height + 2*borderSize); fill, smoothing and
    /// processing must run in this order because each step works on the previous step's grid.
    /// </summary>
    public static int[,] GenerateMap(int seed, int width, int height, int borderSize, int fillPercentage, int smoothCycles, int wallTileTreshold, int roomTileTreshold) {
        int[,] map = RandomFill(seed, width, height, borderSize, fillPercentage);

        for(int i = 0; i < smoothCycles; i++) {
            SmoothMap(ref map);
        }

        ProcessMap(ref map, wallTileTreshold, roomTileTreshold, borderSize);

        return map;
    }

    private static int[,] RandomFill(int seed, int width, int height, int borderSize, int fillPercentage) {
        int[,] fill = new int[width + (borderSize * 2), height + (borderSize * 2)];
        System.Random rng;
        int maxWidth  = width  + (borderSize * 2);
        int maxHeight = height + (borderSize * 2);

        // A seed of 0 gives an unseeded generator and a different map each call; any other seed
        // reproduces the same fill.
        if(seed == 0) {
            rng = new System.Random();
        }
        else {
            rng = new System.Random(seed);
        }

        for(int x = 0; x < maxWidth; x++) {
            for(int y = 0; y < maxHeight; y++) {
                // Forces a band of borderSize + 1 cells on each side to wall: width 100, border 5
                // gives maxWidth 110, with walls at x 0 to 5 and 104 to 109.
                if(x <= borderSize || x >= maxWidth - borderSize - 1 || y <= borderSize || y >= maxHeight - borderSize - 1) {
                    fill[x, y] = 1;
                }
                else {
                    // Next(0, 100) returns 0 to 99, so fillPercentage 0 gives no walls, 100 gives
                    // all walls and 50 gives about half.
                    fill[x, y] = rng.Next(0, 100) < fillPercentage ? 1 : 0;
                }
            }
        }

        return fill;
    }

    /// <summary>
    /// Cells are updated in place, so cells later in the scan already see updated neighbours; a
    /// count of exactly 4 leaves the cell as it was.
    /// </summary>
    private static void SmoothMap(ref int[,] map) {
        for(int x = 0; x < map.GetLength(0); x++) {
            for(int y = 0; y < map.GetLength(1); y++) {
                int neighbourCount = GetNeighbourCount(x, y, map);
                if(neighbourCount > 4) {
                    map[x, y] = 1;
                }
                else if(neighbourCount < 4) {
                    map[x, y] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Counts walls among the eight surrounding cells, giving 0 to 8, and counts positions outside
    /// the grid as walls. A corner cell therefore gets at least 5 and is always turned to wall by
    /// SmoothMap.
    /// </summary>
    private static int GetNeighbourCount(int positionX, int positionY, int[,] map) {
        int maxWidth  = map.GetLength(0);
        int maxHeight = map.GetLength(1);

        int aliveCount = 0;

        for(int x = positionX - 1; x <= positionX + 1; x++) {
            for(int y = positionY - 1; y <= positionY + 1; y++) {
                if(x >= 0 && x < maxWidth && y >= 0 && y < maxHeight) {
                    if(x != positionX || y != positionY) {
                        aliveCount += map[x, y];
                    }
                }
                else {
                    aliveCount++;
                }
            }
        }

        return aliveCount;
    }

    /* Additional steps:
	 * 			cleaning up of unused tiles
	 * 			creation of corridors
	 */

    private static void ProcessMap(ref int[,] map, int wallTileTreshold, int roomTileTreshold, int borderSize) {
        // Both region lists are taken before any change, so a wall cluster turned to floor does
        // not join a room region in this first pass.
        List<List<Tile>> wallRegions = GetRegions(map, TileType.WallTile, borderSize);
        List<List<Tile>> roomRegions = GetRegions(map, TileType.RoomTile, borderSize);

        // cleaning up unused wall tiles
        foreach(List<Tile> wallRegion in wallRegions) {
            // With a threshold of 40, a wall cluster of 12 tiles becomes floor.
            if(wallRegion.Count < wallTileTreshold) {
                foreach(Tile tile in wallRegion) {
                    map[tile.x, tile.y] = (int)TileType.RoomTile;
                }
            }
        }

        // cleaning up unused room tiles
        List<Room> remainingRooms = new List<Room>();
        foreach(List<Tile> roomRegion in roomRegions) {
            // Rooms that are too small are filled with wall, and only the remaining rooms take
            // part in corridor building.
            if(roomRegion.Count < roomTileTreshold) {
                foreach(Tile tile in roomRegion) {
                    map[tile.x, tile.y] = (int)TileType.WallTile;
                }
            }
            else {
                remainingRooms.Add(new Room(roomRegion));
            }
        }

        // With no rooms left there is nothing to connect, and the second cleanup pass is skipped
        // as well.
        if(remainingRooms.Count <= 0)
            return;

        // After sorting, the largest room seeds the connected set that ConnectRooms grows.
        remainingRooms.Sort();
        remainingRooms[0].isMainRoom = true;
        remainingRooms[0].isConnected = true;
        ConnectRooms(ref map, remainingRooms, remainingRooms[0], map.GetLength(0), map.GetLength(1));

        // fix isolated walls or tiles
        wallRegions = GetRegions(map, TileType.WallTile, borderSize);
        roomRegions = GetRegions(map, TileType.RoomTile, borderSize);

        foreach(List<Tile> wallRegion in wallRegions) {
            if(wallRegion.Count < wallTileTreshold) {
                foreach(Tile tile in wallRegion) {
                    map[tile.x, tile.y] = (int)TileType.RoomTile;
                }
            }
        }

        foreach(List<Tile> roomRegion in roomRegions) {
            if(roomRegion.Count < roomTileTreshold) {
                foreach(Tile tile in roomRegion) {
                    map[tile.x, tile.y] = (int)TileType.WallTile;
                }
            }
        }
    }

    /// <summary>
    /// Only cells strictly inside the border are scanned, so the outer wall band is never a region
    /// and is never turned to floor. Marking a whole region as visited makes each region be
    /// reported once.
    /// </summary>
    private static List<List<Tile>> GetRegions(int[,] map, TileType tileType, int borderSize) {
        int maxWidth  = map.GetLength(0);
        int maxHeight = map.GetLength(1);

        List<List<Tile>> regions = new List<List<Tile>>();
        bool[,] visited = new bool[maxWidth, maxHeight];

        for(int x = 0; x < maxWidth; x++) {
            for(int y = 0; y < maxHeight; y++) {
                if(isInRange(x, y, maxWidth, maxHeight, borderSize) && map[x, y] == (int)tileType && !visited[x, y]) {
                    List<Tile> region = GetRegion(new Vector2Int(x, y), map, tileType, maxWidth, maxHeight, borderSize);
                    regions.Add(region);

                    foreach(Tile tile in region) {
                        visited[tile.x, tile.y] = true;
                    }
                }
            }
        }

        return regions;
    }

    /// <summary>
    /// Breadth-first flood fill over the four direct neighbours; diagonal contact does not join
    /// tiles, and each call uses its own visited array.
    /// </summary>
    private static List<Tile> GetRegion(Vector2Int startPosition, int[,] map, TileType tileType, int width, int height, int borderSize) {
        List<Tile>   region  = new List<Tile>();
        bool[,]      visited = new bool[width, height];
        Queue<Tile> toVisit = new Queue<Tile>();

        toVisit.Enqueue(new Tile(startPosition.x, startPosition.y));
        visited[startPosition.x, startPosition.y] = true;

        while(toVisit.Count > 0) {
            Tile currentTile = toVisit.Dequeue();
            region.Add(currentTile);

            List<Tile> neighbours = new List<Tile>();
            neighbours.Add(new Tile(currentTile.x, currentTile.y + 1));
            neighbours.Add(new Tile(currentTile.x + 1, currentTile.y));
            neighbours.Add(new Tile(currentTile.x, currentTile.y - 1));
            neighbours.Add(new Tile(currentTile.x - 1, currentTile.y));

            foreach(var t in neighbours) {
                if(isInRange(t.x, t.y, width, height, borderSize) && !visited[t.x, t.y] && map[t.x, t.y] == (int)tileType) {
                    toVisit.Enqueue(new Tile(t.x, t.y));
                    visited[t.x, t.y] = true;
                }
            }
        }

        return region;
    }

    /// <summary>
    /// Each call picks the closest pair of a connected room and an unconnected room, carves a
    /// corridor between their control tiles, marks the second room connected and recurses. With n
    /// rooms this makes n - 1 corridors through n - 1 recursive calls, and each call checks every
    /// pair of rooms.
    /// </summary>
    private static void ConnectRooms(ref int[,] map, List<Room> rooms, Room mainRoom, int width, int height) {
        float  smallestDistance = float.MaxValue;
        Room   roomA = new Room(), roomB = new Room();
        bool   connectionFound = false;

        foreach(var a in rooms) {
            if(a.isConnected) {
                foreach(var b in rooms) {
                    if(a != b && b.isConnected == false) {
                        float distance = TileDistance(a.controlTile, b.controlTile);
                        // A strict less-than keeps the first pair found on ties, so larger rooms,
                        // which come earlier in the list, win.
                        if(distance < smallestDistance) {
                            smallestDistance = distance;
                            roomA = a;
                            roomB = b;
                            connectionFound = true;
                        }
                    }
                }
            }
        }

        if(connectionFound) {
            ConnectTiles(ref map, roomA.controlTile, roomB.controlTile, width, height);
            roomB.isConnected = true;
            ConnectRooms(ref map, rooms, mainRoom, width, height);
        }
    }

    /// <summary>
    /// Walks from A to B in as many unit steps as the longer axis, then stamps a 5x5 floor square
    /// on each point. From (10,10) to (16,13) the step is (1, 0.5), and truncation gives the points
    /// (10,10), (11,10), (12,11), (13,11), (14,12), (15,12), (16,13).
    /// </summary>
    private static void ConnectTiles(ref int[,] map, Tile tileA, Tile tileB, int width, int height) {
        List<Tile> line = new List<Tile>();

        int dx = tileB.x - tileA.x;
        int dy = tileB.y - tileA.y;
        int largest = Math.Abs(dx) > Math.Abs(dy) ? Math.Abs(dx) : Math.Abs(dy);

        float xIncrement = (float)dx / largest;
        float yIncrement = (float)dy / largest;

        float x = tileA.x, y = tileA.y;

        for(int i = 0; i <= largest; i++) {
            line.Add(new Tile((int)x, (int)y));
            x += xIncrement;
            y += yIncrement;
        }

        foreach(var t in line) {
            for(int i = t.x - 2; i <= t.x + 2; i++) {
                for(int j = t.y - 2; j <= t.y + 2; j++) {
                    map[i, j] = (int)TileType.RoomTile;
                }
            }
        }
    }

    /// <summary>
    /// Returns the squared distance, which is enough for comparing distances: (0,0) to (3,4) gives
    /// 25.
    /// </summary>
    private static float TileDistance(Tile tileA, Tile tileB) {
        return Mathf.Pow(Mathf.Abs(tileA.x - tileB.x), 2) + Mathf.Pow(Mathf.Abs(tileA.y - tileB.y), 2);
    }

    /// <summary>
    /// Centres tile coordinates on the map origin using integer division, with the tile's y on the
    /// world Z axis.
    /// </summary>
    private static Vector3 GetRealPosition(Tile tile, int width, int height) {
        return new Vector3(tile.x - width / 2, 0, tile.y - height / 2);
    }

    /// <summary>
    /// Accepts indices from borderSize + 1 to size - borderSize - 1; with size 110 and border 5
    /// that is 6 to 104.
    /// </summary>
    private static bool isInRange(int x, int y, int width, int height, int borderSize) {
        return x > borderSize && x < width - borderSize && y > borderSize && y < height - borderSize;
    }
}
