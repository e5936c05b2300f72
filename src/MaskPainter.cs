using UnityEngine;

/// <summary>
/// Keeps the highlight mask layer it paints on.
/// </summary>
public class MaskPainter : MonoBehaviour
{
    public Texture2D MaskTexture { get; private set; }

    public void Init()
    {
        MaskTexture = LayersController.Instance.HighlightMaskTexture;
    }
}
