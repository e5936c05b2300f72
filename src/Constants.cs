using UnityEngine;

public static class Constants
{
    public const string PROJECT_GALERY = "ProjectGalery";
    public const float VECTOR_Z_ZERO = 0f;
    /// <summary>
    /// The animated mesh's own vertices (the image quad's corners); the one-per-line vertices follow them.
    /// </summary>
    public const int DEFAULT_VERTICES_COUNT = 4;
    public const float HALF_OF_ANIMATION_PATH = 0.5f;
    public const string START_ANIMATION_POINT = "StartAnimationPoint";
    public const string UI_NOT_INITIALIZED = "UI is not initialized";
    public static readonly Color32 EMPTY_COLOR32 = new Color32(0, 0, 0, 0);
}
