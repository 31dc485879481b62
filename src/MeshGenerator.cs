/*
 * Builds the level mesh from a height map: every cell that is not 0 gets a flat quad at height 0,
 * and each side facing an in-bounds neighbour that is not 1 gets a vertical quad hanging
 * wallHeight below it. Vertices are centred on the map and spread by scale, UVs repeat the texture
 * tileAmount times across it, and MeshData collects the lists for CreateMesh. TileCenter gives a
 * cell's centre in the same centred grid.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MeshGenerator {
    /// <summary>
    /// Unit steps to the four side neighbours, paired by index: east, north, west, south in x and
    /// z.
    /// </summary>
    private static readonly int[] dx = { 1, 0, -1, 0 }, dz = { 0, 1, 0, -1 };

    public static MeshData GenerateMesh(MapData data, float scale, float tileAmount, float wallHeight) {
        int[,] map = data.heightMap;
        int width = map.GetLength(0), height = map.GetLength(1);
        MeshData meshData = new MeshData();

        // Each quad appends four vertices and two triangles sharing the first and third; positions
        // shift by half the map, rounded down, e.g. width 5 moves x 0 to -2 before scaling.
        void AddQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d) {
            int index = meshData.vertices.Count;
            foreach(Vector3 v in new[] { a, b, c, d }) {
                meshData.vertices.Add(new Vector3((v.x - width / 2) * scale, v.y, (v.z - height / 2) * scale));
                meshData.uv.Add(new Vector2(v.x / width * tileAmount, v.z / height * tileAmount));
            }
            meshData.triangles.AddRange(new[] { index, index + 1, index + 2, index, index + 2, index + 3 });
        }

        for(int x = 0; x < width; x++) {
            for(int y = 0; y < height; y++) {
                if(map[x, y] == 0)
                    continue;

                AddQuad(new Vector3(x, 0, y), new Vector3(x, 0, y + 1), new Vector3(x + 1, 0, y + 1), new Vector3(x + 1, 0, y));

                for(int i = 0; i < 4; i++) {
                    int nx = x + dx[i], nz = y + dz[i];
                    // Sides on the map edge or against another 1 cell get no face.
                    if(nx < 0 || nz < 0 || nx >= width || nz >= height || map[nx, nz] == 1)
                        continue;

                    // For i 0 (dx 1, dz 0) left is (x+1, y) and right is (x+1, y+1), the cell's
                    // east edge; the same formulas turn that edge with each direction.
                    Vector3 left  = new Vector3(x + 0.5f * (1 + dx[i] + dz[i]), 0, y + 0.5f * (1 + dz[i] - dx[i]));
                    Vector3 right = new Vector3(x + 0.5f * (1 + dx[i] - dz[i]), 0, y + 0.5f * (1 + dz[i] + dx[i]));
                    AddQuad(left, right, right + wallHeight * Vector3.down, left + wallHeight * Vector3.down);
                }
            }
        }

        return meshData;
    }

    public static Vector3 TileCenter(MapData data, int x, int y) {
        // Same half-map shift as the mesh but unscaled, e.g. width 10 puts x 0 at -4.5; the height
        // is fixed at -5.
        return new Vector3(x - data.heightMap.GetLength(0) / 2 + 0.5f, -5, y - data.heightMap.GetLength(1) / 2 + 0.5f);
    }
}

public class MeshData {
    public readonly List<Vector3> vertices = new List<Vector3>();
    public readonly List<int> triangles = new List<int>();
    public readonly List<Vector2> uv = new List<Vector2>();

    public Mesh CreateMesh() {
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uv.ToArray();
        // Normals are derived from the triangles, since none are given.
        mesh.RecalculateNormals();
        return mesh;
    }
}
