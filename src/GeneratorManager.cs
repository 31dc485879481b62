/*
 * On scene start the coroutine advances the level counter, waits one fixed-update step, then has
 * the scene's MapGenerator build the map.
 */
using System.Collections;
using UnityEngine;

public class GeneratorManager : MonoBehaviour {
    private void Start() {
        StartCoroutine(GenerateNextLevel());
        // The coroutine has already run up to its first yield here, so this overrides its
        // increment and the first level is always 1.
        LevelManager.levelNumber = 1;
    }

    public static IEnumerator GenerateNextLevel() {
        LevelManager.NextLevel();
        yield return new WaitForFixedUpdate();

        MapGenerator generator = FindAnyObjectByType<MapGenerator>();
        generator.GenerateMap();
    }
}
