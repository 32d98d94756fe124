/*
 * Crops a texture to its centred square and resamples that square to a given size by nearest-pixel
 * lookup.
 */
using UnityEngine;

public static class Texture2DExtensions {
    public static Texture2D AsRect(this Texture2D texture) {
        int size = Mathf.Min(texture.width, texture.height);
        // Example: a 300 by 200 texture gives a size of 200 and a startX of 50, trimming 50
        // columns from each side.
        int startX = (texture.width - size) / 2;
        int startY = (texture.height - size) / 2;
        var pixels = new Color[size * size];
        for (int i = 0; i < size * size; i ++) {
            // Pixels are filled row by row from the bottom-left, the order SetPixels reads them.
            int x = startX + i % size;
            int y = startY + i / size;
            pixels[i] = texture.GetPixel(x, y);
        }

        var newTexture = new Texture2D(size, size);
        newTexture.SetPixels(pixels);
        newTexture.Apply();

        return newTexture;
    }

    public static Texture2D ResizeAsRect(this Texture2D texture, int size) {
        var asRect = texture.AsRect();
        var newTexture = new Texture2D(size, size);
        // Example: a 200 square resized to 50 gives a ratio of 4, so output pixel 10 reads source
        // pixel 40.
        var ratio = asRect.width / (float)size;
        var pixels = new Color[size * size];
        for (int i = 0; i < pixels.Length; i ++) {
            int x = i % size;
            int y = i / size;
            int upscaledX = Mathf.FloorToInt(x * ratio);
            int upscaledY = Mathf.FloorToInt(y * ratio);
            pixels[i] = asRect.GetPixel(upscaledX, upscaledY);
        }
        // The intermediate square is destroyed here because its pixels have already been copied.
        Object.Destroy(asRect);

        newTexture.SetPixels(pixels);
        newTexture.Apply();

        return newTexture;
    }
}
