using UnityEngine;

public static class TextureScaler
{
    /// <summary>
    /// Resamples the texture's pixels in place to the new size, bilinearly.
    /// </summary>
    public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        Color32[] pixels = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                pixels[y * width + x] = tex.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
            }
        }

        tex.filterMode = mode;
        tex.Resize(width, height);
        tex.SetPixels32(pixels);
        tex.Apply();
    }
}
