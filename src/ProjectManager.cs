using System.IO;
using UnityEngine;

/// <summary>
/// Holds the open project. Opening a project is up to the host, which fills Data.
/// </summary>
public class ProjectManager : MonoBehaviour
{
    public static ProjectManager Instance;
    public ProjectData Data { get; set; } = new ProjectData();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Null when the project has no image path, the file is missing or it can't be decoded.
    /// </summary>
    public Texture2D GetProjectTexture()
    {
        if (string.IsNullOrEmpty(Data.texturePath) || !File.Exists(Data.texturePath))
        {
            return null;
        }

        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(Data.texturePath)) ? texture : null;
    }

    public void LoadMaskLines(ref Texture2D background, ref Texture2D foreground)
    {
        LoadPixels(background, Data.backgroundLinesPixels);
        LoadPixels(foreground, Data.foregroundLinesPixels);
    }

    public void LoadHighlightMask(ref Texture2D highlightMask)
    {
        LoadPixels(highlightMask, Data.highlightMaskPixels);
    }

    private static void LoadPixels(Texture2D texture, Color32[] pixels)
    {
        if (texture == null || pixels == null || pixels.Length != texture.width * texture.height)
        {
            return;
        }

        texture.SetPixels32(pixels);
        texture.Apply();
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
