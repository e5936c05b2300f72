/*
 * Turns width, height and frame rate into a bitrate string ending in k, rounded to whole hundreds.
 */
using UnityEngine;

public class BitrateUtil : MonoBehaviour {
    private const string DEFAULT_VIDEO_BITRATE = "3200k";
    private const float BITS_PER_PIXEL_FRAME   = 0.09f;

    public static string GetVideoBitrate(int width, int height, float fps) {
        var result = DEFAULT_VIDEO_BITRATE;

        // For 1280x720 at 30 fps this gives 24.88, which rounds to 25 and then becomes "2500k".
        var bitrate = ((width * height) * fps) * BITS_PER_PIXEL_FRAME * Mathf.Pow(10, -5);
        bitrate    = Mathf.Round(bitrate) * Mathf.Pow(10, 2);

        result = bitrate + "k";
        return result;
    }
}
