using UnityEngine;

public class RenderManager : MonoBehaviour
{
    public static RenderManager Instance;
    public RenderTexture FirstFrameTexture { get; set; }
    public RenderTexture BlendTexture { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Destroy(FirstFrameTexture);
        Destroy(BlendTexture);
        Instance = null;
    }
}
