using UnityEngine;

/// <summary>
/// Splits the image by the highlight mask: the foreground (frozen) layer keeps the masked part,
/// the background (animated) layer the rest. The mask's edge is feathered by a box blur whose
/// radius in pixels is the slider value.
/// </summary>
public static class TextureUtils
{
    public static Color32[] GenerateBackgroundTexture(Texture2D source, Color32[] highlightMask, float sliderValue)
    {
        return Split(source, highlightMask, sliderValue, false);
    }

    public static Color32[] GenerateForegroundTexture(Texture2D source, Color32[] highlightMask, float sliderValue)
    {
        return Split(source, highlightMask, sliderValue, true);
    }

    private static Color32[] Split(Texture2D source, Color32[] highlightMask, float sliderValue, bool masked)
    {
        Color32[] pixels = source.GetPixels32();
        float[] weights = new float[pixels.Length];
        if (highlightMask != null && highlightMask.Length == pixels.Length)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                weights[i] = highlightMask[i].a / 255f;
            }

            int radius = (int)sliderValue;
            if (radius > 0)
            {
                weights = Blur(Blur(weights, source.width, source.height, radius, true), source.width, source.height, radius, false);
            }
        }

        for (int i = 0; i < pixels.Length; i++)
        {
            float weight = masked ? weights[i] : 1f - weights[i];
            pixels[i].a = (byte)Mathf.RoundToInt(pixels[i].a * weight);
        }

        return pixels;
    }

    /// <summary>
    /// One pass of a box blur along rows or columns; the window is cut at the image's edges.
    /// </summary>
    private static float[] Blur(float[] values, int width, int height, int radius, bool alongRows)
    {
        float[] result = new float[values.Length];
        int count = alongRows ? height : width;
        int length = alongRows ? width : height;
        int step = alongRows ? 1 : width;
        int lineStep = alongRows ? width : 1;
        float[] sums = new float[length + 1];
        for (int line = 0; line < count; line++)
        {
            for (int k = 0; k < length; k++)
            {
                sums[k + 1] = sums[k] + values[line * lineStep + k * step];
            }

            for (int k = 0; k < length; k++)
            {
                int from = Mathf.Max(0, k - radius);
                int to = Mathf.Min(length, k + radius + 1);
                result[line * lineStep + k * step] = (sums[to] - sums[from]) / (to - from);
            }
        }

        return result;
    }
}
