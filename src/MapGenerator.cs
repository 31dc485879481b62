/*
 * Holds the inspector settings for map generation and combines the wall grid from
 * HeightMapGenerator with a PerlinMapGenerator map of the same padded size into a MapData.
 * GenerateMap builds a boss layout on every fifth level, then builds the mesh, spawns portals and
 * raises MeshGenerated with the data and level number. DrawInEditor previews a normal layout as a
 * texture or as a mesh.
 */
using System;
using UnityEngine;

public class MapGenerator : MonoBehaviour {
    private enum Mode { TextureMode, MeshMode }

    [SerializeField] private Mode mode;

    /// <summary>
    /// A seed of 0 gives a new layout on each generation; any other value repeats the same layout.
    /// </summary>
    [SerializeField] private int seed;
    [SerializeField] private int width = 100;
    [SerializeField] private int height = 100;
    [SerializeField] private int borderSize = 5;

    [SerializeField] private int fillPercentage = 50;
    [SerializeField] private int smoothCycles = 3;
    [SerializeField] private float scale = 1f;
    [SerializeField] private float tileAmount = 10f;
    [SerializeField] private float wallHeight = 5f;

    /// <summary>
    /// Wall or floor regions with fewer tiles than these thresholds are removed, both before and
    /// after corridors are carved.
    /// </summary>
    [SerializeField] private int wallTileTreshold = 40;
    [SerializeField] private int roomTileTreshold = 40;

    [SerializeField] private int perlinScale = 1;
    [SerializeField] private int octaves = 1;
    [SerializeField] [Range(0, 1)] private float persistence = 0.5f;
    [SerializeField] private float lacunarity= 2;

    /// <summary>
    /// The event is static, so subscribers hear about maps from any MapGenerator.
    /// </summary>
    public static Action<MapData, int> MeshGenerated;

    public bool autoUpdate;

    public void DrawInEditor() {
        MapDisplay display = GetComponent<MapDisplay>();
        MapData data = GenerateMapData(LevelType.Normal);

        switch(mode) {
            case Mode.TextureMode: {
                display.DrawTexture(TextureGenerator.GenerateTextrue(data));
            } break;
            case Mode.MeshMode: {
                display.DrawMesh(MeshGenerator.GenerateMesh(data, scale, tileAmount, wallHeight));
            } break;
        }
    }

    public void GenerateMap() {
        // The level number is read before generation so that the event reports the level this map
        // was built for.
        int levelNumber = LevelManager.levelNumber;
        Debug.Log("Generating map ... (level: " + levelNumber + ")");

        MapDisplay display = GetComponent<MapDisplay>();
        MapData data = GenerateMapData(LevelManager.IsNormalRoom ? 
            LevelType.Normal : 
            LevelType.Boss);

        display.DrawMesh(MeshGenerator.GenerateMesh(data, scale, tileAmount, wallHeight));
        PortalSpawner.SpawnPortals(data);
        MeshGenerated?.Invoke(data, levelNumber);
    }

    private MapData GenerateMapData(LevelType type) {
        // Boss levels start with only 10% walls whatever fillPercentage is set to, so few walls
        // survive smoothing.
        int fillPerc = type == LevelType.Boss ? 10 : fillPercentage;
        int[,] heightMap = HeightMapGenerator.GenerateMap(seed, width, height, borderSize, fillPerc, smoothCycles, wallTileTreshold, roomTileTreshold);
        // The Perlin map uses the padded size so that its indices match the wall grid's indices.
        float[,] perlinMap = PerlinMapGenerator.GenerateMap(seed, width + borderSize * 2, height + borderSize * 2, perlinScale, octaves, persistence, lacunarity);

        return new MapData(heightMap, perlinMap, width, height, borderSize);
    }
}

/// <summary>
/// width and height are the inner sizes, while both arrays include borderSize extra cells on each
/// side.
/// </summary>
public struct MapData {
    public readonly int[,] heightMap;
    public readonly float[,] perlinMap;

    public readonly int width;
    public readonly int height;
    public readonly int borderSize;

    public MapData(int[,] heightMap, float[,] perlinMap, int width, int height, int borderSize) {
        this.heightMap = heightMap;
        this.perlinMap = perlinMap;
        this.width = width;
        this.height = height;
        this.borderSize = borderSize;
    }
}
