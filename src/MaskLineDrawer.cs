using UnityEngine;

/// <summary>
/// Keeps the mask line layers it draws on.
/// </summary>
public class MaskLineDrawer : MonoBehaviour
{
    public Texture2D BackgroundLinesTexture { get; private set; }
    public Texture2D ForegroundLinesTexture { get; private set; }

    public void Init(Texture2D background, Texture2D foreground)
    {
        BackgroundLinesTexture = background;
        ForegroundLinesTexture = foreground;
    }
}
