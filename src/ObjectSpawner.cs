/*
 * Places a level's objects each time MapGenerator reports a new mesh while this component is
 * enabled. SpawnObjects destroys what it placed before, collects tile centres far enough from the
 * player whose 3×3 neighbourhood holds no 1, then puts each prefab on a different random one, or
 * only the boss in a room that is not normal. ObjectsSpawned then fires with the same map data.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour {
    [SerializeField] private GameObject[] prefabs;
    [SerializeField] private GameObject bossPrefab;
    [SerializeField] private float minPlayerDistance = 5;

    private readonly List<GameObject> placed = new List<GameObject>();

    public static System.Action<MapData> ObjectsSpawned;

    private void OnEnable() {
        MapGenerator.MeshGenerated += SpawnObjects;
    }

    private void OnDisable() {
        MapGenerator.MeshGenerated -= SpawnObjects;
    }

    private void SpawnObjects(MapData mapData, int levelNumber) {
        foreach(GameObject old in placed) {
            if(old != null) Destroy(old);
        }
        // Clearing also drops entries for objects already destroyed elsewhere.
        placed.Clear();

        // An active PlayerController must exist when the mesh event fires.
        Vector3 player = FindAnyObjectByType<PlayerController>().transform.position;
        int[,] map = mapData.heightMap;
        List<Vector3> free = new List<Vector3>();
        // Border cells are skipped so IsOpen's 3×3 scan stays inside the array.
        for(int x = 1; x < map.GetLength(0) - 1; x++) {
            for(int y = 1; y < map.GetLength(1) - 1; y++) {
                Vector3 position = MeshGenerator.TileCenter(mapData, x, y);
                if(IsOpen(map, x, y) && Vector3.Distance(position, player) >= minPlayerDistance) free.Add(position);
            }
        }

        foreach(GameObject prefab in LevelManager.IsNormalRoom ? prefabs : new[] { bossPrefab }) {
            int index = Random.Range(0, free.Count);
            GameObject clone = Instantiate(prefab, transform, true);
            clone.transform.position = free[index];
            // Removing the chosen spot keeps two objects off the same tile.
            free.RemoveAt(index);
            placed.Add(clone);
        }

        ObjectsSpawned?.Invoke(mapData);
    }

    private static bool IsOpen(int[,] map, int x, int y) {
        for(int i = x - 1; i <= x + 1; i++) {
            for(int j = y - 1; j <= y + 1; j++) {
                if(map[i, j] == 1) return false;
            }
        }
        return true;
    }
}
