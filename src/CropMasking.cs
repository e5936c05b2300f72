using System.Linq;
using UnityEngine;

public class CropMasking : MonoBehaviour
{
    public static CropMasking Instance;
    public Texture2D MaskTexture { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Starts a transparent crop mask of the image's size.
    /// </summary>
    public void SetMaskTexture(int width, int height)
    {
        MaskTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        MaskTexture.SetPixels32(Enumerable.Repeat(Constants.EMPTY_COLOR32, width * height).ToArray());
        MaskTexture.Apply();
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
