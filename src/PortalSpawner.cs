/*
 * Places an entry and a leave portal on a map's 0 cells. Start copies the prefabs and its own
 * transform into static fields that the static SpawnPortals uses, so Start must have run first.
 * Each call destroys the previous pair, puts the entry on a random 0 cell and the leave portal on
 * the 0 cell farthest from it, then raises OnEntryPortalCreated with the entry position.
 */
using System.Collections.Generic;
using UnityEngine;

public class PortalSpawner : MonoBehaviour {
    [SerializeField] private GameObject _entryPortal, _leavePortal;
    private static GameObject entryPortal, leavePortal, entry, leave;
    private static Transform parent;

    public static System.Action<Portal> OnEntryPortalCreated;

    public class Portal {
        public readonly Vector3 position;
        public Portal(Vector3 position) { this.position = position; }
    }

    private void Start() {
        entryPortal = _entryPortal;
        leavePortal = _leavePortal;
        parent = transform;
    }

    public static void SpawnPortals(MapData data) {
        if(entry != null) Destroy(entry);
        if(leave != null) Destroy(leave);

        List<Vector3> rooms = new List<Vector3>();
        for(int x = 0; x < data.heightMap.GetLength(0); x++) {
            for(int y = 0; y < data.heightMap.GetLength(1); y++) {
                if(data.heightMap[x, y] == 0) rooms.Add(MeshGenerator.TileCenter(data, x, y));
            }
        }

        Vector3 entryPosition = rooms[Random.Range(0, rooms.Count)], leavePosition = entryPosition;
        foreach(Vector3 position in rooms) {
            // Strict > keeps the first of equally far cells; with one open cell both portals share
            // it.
            if(Vector3.Distance(position, entryPosition) > Vector3.Distance(leavePosition, entryPosition)) leavePosition = position;
        }

        entry = Place(entryPortal, entryPosition);
        leave = Place(leavePortal, leavePosition);
        OnEntryPortalCreated?.Invoke(new Portal(entryPosition));
    }

    private static GameObject Place(GameObject prefab, Vector3 position) {
        GameObject portal = Instantiate(prefab, parent, true);
        portal.transform.position = position;
        return portal;
    }
}
