/*
 * Paints one pixel per cell: cells equal to 1 are black, others blend from gray at perlinMap 0 to
 * white at 1, e.g. 0.5 gives 0.75. Pixels are stored row by row at x + y × width, the order
 * SetPixels reads.
 */
using UnityEngine;

public static class TextureGenerator {
    public static Texture2D GenerateTextrue(MapData data) {
        int width = data.heightMap.GetLength(0), height = data.heightMap.GetLength(1);
        Color[] colors = new Color[width * height];

        for(int x = 0; x < width; x++) {
            for(int y = 0; y < height; y++) {
                colors[x + y * width] = data.heightMap[x, y] == 1
                    ? Color.black
                    : Color.Lerp(Color.gray, Color.white, data.perlinMap[x, y]);
            }
        }

        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels(colors);
        texture.Apply();
        return texture;
    }
}
