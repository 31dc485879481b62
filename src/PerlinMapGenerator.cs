/*
 * Produces a width × height grid of layered Perlin noise scaled into 0..1. Each octave samples at
 * its own random offset, with frequency growing by lacunarity and amplitude shrinking by
 * persistence; a second pass stretches the lowest value to 0 and the highest to 1.
 */
using UnityEngine;

public static class PerlinMapGenerator {
    public static float[,] GenerateMap(int seed, int width, int height, float scale, int octaves, float persistence, float lacunarity) {
        float[,] map = new float[width, height];
        // A seed of 0 gives an unseeded generator, so offsets differ each run; any other seed
        // repeats them.
        System.Random rng = seed == 0 ? new System.Random() : new System.Random(seed);

        Vector2[] offsets = new Vector2[octaves];
        for(int i = 0; i < octaves; i++) {
            offsets[i] = new Vector2((float)rng.NextDouble() * 10000, (float)rng.NextDouble() * 10000);
        }

        float min = float.MaxValue, max = float.MinValue;
        for(int x = 0; x < width; x++) {
            for(int y = 0; y < height; y++) {
                float amplitude = 1, frequency = 1, noise = 0;
                for(int i = 0; i < octaves; i++) {
                    // Each sample moves from 0..1 to -1..1 before weighting; with persistence 0.5
                    // and lacunarity 2 the octaves weigh 1, 0.5, 0.25 at frequencies 1, 2, 4.
                    noise += (Mathf.PerlinNoise(x / scale * frequency + offsets[i].x, y / scale * frequency + offsets[i].y) * 2 - 1) * amplitude;
                    amplitude *= persistence;
                    frequency *= lacunarity;
                }
                map[x, y] = noise;
                min = Mathf.Min(min, noise);
                max = Mathf.Max(max, noise);
            }
        }

        for(int x = 0; x < width; x++) {
            for(int y = 0; y < height; y++) {
                // If every value is equal, InverseLerp gives 0 everywhere.
                map[x, y] = Mathf.InverseLerp(min, max, map[x, y]);
            }
        }

        return map;
    }
}
