/*
 * Owns the layer stack of the image being edited: the original picture, a background layer and a
 * foreground layer on mesh renderers, plus two line-mask overlays and a highlight mask on raw
 * images. Assigning OriginalTexture rebuilds every layer texture and render target at the image
 * size, and Start then loads saved project data over those blanks. The background and foreground
 * layers are recomputed from the original image and the highlight mask pixel array. Code that
 * edits the mask must therefore update HighlightMaskPixels or call the Generate methods. Other
 * scripts reach it through the static Instance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LayersController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Set by the first instance to wake and cleared in OnDestroy; later instances never replace
    /// it.
    /// </summary>
    private static LayersController instance;
    /// <summary>
    /// Holds the current original image; the OriginalTexture getter returns it and both Generate
    /// methods read from it.
    /// </summary>
    [SerializeField]
    private Texture2D defineTexture;
   
    [Header("Layers")]
    [SerializeField]
    private MeshRenderer bgTransform;

    [SerializeField]
    private MeshRenderer fgTransform;

    [SerializeField]
    private MeshRenderer originTextureTransform;

    [SerializeField]
    private RawImage backgroundLines;

    [SerializeField]
    private RawImage foregroundLines;

    [SerializeField]
    private RawImage highlightMask;

    [Header("Controllers")]
    [SerializeField]
    private MaskLineDrawer maskLineDrawer;
    [SerializeField]
    private MaskPainter maskPainter;

    [Header("Cameras")]
    [SerializeField]
    private Camera mainCamera;
    [SerializeField]
    private Camera renderCamera;

    [Header("Preview image")]    
    [SerializeField]
    private RawImage previewImage;
    [SerializeField]
    private AspectRatioFitter featherPreviewAspetRatio;

    private Texture2D bgTexture;
    private Texture2D fgTexture;
    private Texture2D backgroundLinesTexture;
    private Texture2D foregroundLinesTexture;
    private Texture2D highlightMaskTexture;
    /// <summary>
    /// CPU copy of the highlight mask, one entry per pixel, which the Generate methods read instead
    /// of the texture.
    /// </summary>
    private Color32[] highlightMaskPixels;
    #endregion

    #region Properties

    public static LayersController Instance => instance;

    public Texture2D BgTexture
    {
        get
        {
            return bgTexture;
        }

        set
        {
            bgTexture = value;
        }
    }

    public Texture2D FgTexture
    {
        get
        {
            return fgTexture;
        }

        set
        {
            fgTexture = value;
        }
    }

    public Texture2D BackgroundLinesTexture
    {
        get
        {
            return backgroundLinesTexture;
        }

        set
        {
            backgroundLinesTexture = value;
        }
    }

    public Texture2D ForegroundLinesTexture
    {
        get
        {
            return foregroundLinesTexture;
        }

        set
        {
            foregroundLinesTexture = value;
        }
    }

    public Texture2D HighlightMaskTexture
    {
        get
        {
            return highlightMaskTexture;
        }

        set
        {
            highlightMaskTexture = value;
            // Both layers are rebuilt from the cached highlightMaskPixels array rather than read
            // back from the texture just assigned.
            GenerateBackgroundTexture();
            GenerateForegroundTexture();
        }
    }

    /// <summary>
    /// The three colour properties tint the overlay raw images without touching their textures.
    /// </summary>
    public Color MaskColor
    {
        get
        {
            return highlightMask.color;
        }
        set
        {
            highlightMask.color = value;
        }
    }

    public Color ForegroundLineMaskColor
    {
        get
        {
            return foregroundLines.color;
        }
        set
        {
            foregroundLines.color = value;
        }
    }

    public Color BackgroundLineMaskColor
    {
        get
        {
            return backgroundLines.color;
        }
        set
        {
            backgroundLines.color = value;
        }
    }

    public Color32[] HighlightMaskPixels
    {
        get
        {
            // Lazily filled with empty pixels sized to bgTexture, so it needs bgTexture to exist
            // first.
            if (highlightMaskPixels == null)
            {
                highlightMaskPixels = Enumerable.Repeat(Constants.EMPTY_COLOR32, bgTexture.width * bgTexture.height).ToArray();
            }

            return highlightMaskPixels;
        }
        set
        {
            // Setting the array also writes it into the mask texture and uploads it with Apply;
            // the background and foreground layers are not regenerated here.
            highlightMaskPixels = value;
            highlightMaskTexture.SetPixels32(highlightMaskPixels);
            highlightMaskTexture.Apply();
        }
    }

    public MaskPainter MaskPainter => maskPainter;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Editor-time check that logs an error for each required reference left empty in the
    /// inspector.
    /// </summary>
    private void OnValidate()
    {
        if (bgTransform == null)
        {
            Debug.LogError("Unassigned object of background (animated) layer!");
        }

        if (fgTransform == null)
        {
            Debug.LogError("Unassigned object of foreground layer!");
        }

        if (originTextureTransform == null)
        {
            Debug.LogError("Unassigned object for original texture layer!");
        }

        if (foregroundLines == null)
        {
            Debug.LogError("Unassigned object of layer for foreground mask lines!");
        }

        if (backgroundLines == null)
        {
            Debug.LogError("Unassigned object of layer for background mask lines!");
        }

        if (highlightMask == null)
        {
            Debug.LogError("Unassigned object of layer for highlight mask!");
        }

        if (defineTexture == null)
        {
            Debug.LogError("Unassigned texture with default image!");
        }

        if (maskLineDrawer == null)
        {
            Debug.LogError("Unassigned link to MaskLineDrawer component!");
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        // A project image wins over the inspector default; assigning OriginalTexture creates blank
        // layers at that image's size before anything is loaded into them.
        Texture2D defaultProjectTexture = ProjectManager.Instance.GetProjectTexture();
        if (defaultProjectTexture != null)
        {
            OriginalTexture = defaultProjectTexture;
        }
        else
        {
            OriginalTexture = defineTexture;
        }

        // Saved line masks may replace the blank line textures through ref, so the drawer is
        // initialised only after loading.
        ProjectManager.Instance.LoadMaskLines(ref backgroundLinesTexture, ref foregroundLinesTexture);
        InitMaskLineDrawer();
        // The highlight mask is loaded next and its pixels cached, because both Generate calls
        // below read that cache.
        ProjectManager.Instance.LoadHighlightMask(ref highlightMaskTexture);
        highlightMaskPixels = highlightMaskTexture.GetPixels32();
        maskPainter.Init();
        GenerateBackgroundTexture();
        GenerateForegroundTexture();
    }

    #endregion

    /// <summary>
    /// These accessors return Renderer.material, which gives each renderer its own material
    /// instance on first access.
    /// </summary>
    public Material BGMaterial => bgTransform.material;

    public Material FGMaterial => fgTransform.material;

    public Material OriginMaterial => originTextureTransform.material;

    public GameObject OriginGameObject => originTextureTransform.gameObject;

    public MeshRenderer BgTransform => bgTransform;

    public RawImage HighlightMask => highlightMask;

    public RawImage BackgroundLines => backgroundLines;

    public RawImage ForegroundLines => foregroundLines;

    /// <summary>
    /// The getter returns the stored image; the setter rebuilds every layer and render target for a
    /// new image.
    /// </summary>
    public Texture2D OriginalTexture
    {
        get
        {
            return defineTexture;
        }
        set
        {
            int textureWidth = value.width;
            int textureHeight = value.height;
            float textureAspect = textureWidth * 1f / textureHeight;

            // Images smaller than 512 on both sides are upscaled so the longer side becomes 512,
            // keeping the aspect computed before scaling. For example, 256x128 (aspect 2) becomes
            // 512x256 and 128x256 (aspect 0.5) becomes 256x512. Square images take the second
            // branch and become 512x512, and larger images keep their size.
            if( textureWidth < 512 && textureHeight < 512 )
            {
                // горизонтальная
                if( textureWidth > textureHeight )
                {
                    TextureScaler.scale( value,
                                         512/*width*/, Mathf.RoundToInt(512/textureAspect),
                                         FilterMode.Trilinear );
                }
                else
                {
                    TextureScaler.scale( value,
                                         Mathf.RoundToInt(512 * textureAspect), 512/*height*/,
                                         FilterMode.Trilinear );
                }

                // Width and height are read back from value, so the scaler must resize it in
                // place.
                textureWidth = value.width;
                textureHeight = value.height;
            }
            
            defineTexture = value;
            originTextureTransform.material.mainTexture = defineTexture;
            // Quads are scaled to height 10 and width 10 times the aspect, so an aspect of 2 gives
            // 20x10, matching the image shape.
            originTextureTransform.transform.localScale = new Vector3(10*textureAspect, 10, 10);

            // The background starts as a copy of the possibly rescaled image; SetPixels32 copies
            // the array and Apply uploads it to the GPU.
            bgTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
            bgTexture.SetPixels32(value.GetPixels32());
            bgTexture.wrapMode = TextureWrapMode.Clamp;
            bgTexture.Apply();
            bgTransform.material.mainTexture = bgTexture;
            bgTransform.transform.localScale = new Vector3(10 * textureAspect, 10, 10);
            
            // One buffer of empty pixels seeds the foreground and both line layers; each
            // SetPixels32 call copies it into its own texture.
            Color32[] emptyLayer = Enumerable.Repeat(Constants.EMPTY_COLOR32, textureWidth * textureHeight).ToArray();
            fgTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
            fgTexture.wrapMode = TextureWrapMode.Clamp;
            fgTexture.SetPixels32(emptyLayer);
            fgTexture.Apply();
            fgTransform.material.mainTexture = fgTexture;
            fgTransform.transform.localScale = new Vector3(10 * textureAspect, 10, 10);

            backgroundLinesTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
            backgroundLinesTexture.wrapMode = TextureWrapMode.Clamp;
            backgroundLinesTexture.SetPixels32(emptyLayer);
            backgroundLinesTexture.Apply();
            backgroundLines.material.mainTexture = backgroundLinesTexture;

            foregroundLinesTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
            foregroundLinesTexture.wrapMode = TextureWrapMode.Clamp;
            foregroundLinesTexture.SetPixels32(emptyLayer);
            foregroundLinesTexture.Apply();
            foregroundLines.material.mainTexture = foregroundLinesTexture;

            // The mask keeps its own array copy because HighlightMaskPixels hands this array out
            // to callers.
            highlightMaskPixels = emptyLayer.Clone() as Color32[];
            highlightMaskTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
            highlightMaskTexture.wrapMode = TextureWrapMode.Clamp;
            highlightMaskTexture.SetPixels32(highlightMaskPixels);
            highlightMaskTexture.Apply();
            highlightMask.material.mainTexture = highlightMaskTexture;
            
            // Old render targets are destroyed before replacement so their GPU memory is released;
            // both cameras then render at image size.
            Destroy(mainCamera.targetTexture);
            Destroy(renderCamera.targetTexture);
            mainCamera.targetTexture = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            renderCamera.targetTexture = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            // The preview shows what the render camera draws, and both preview fitters take the
            // image aspect.
            previewImage.texture = renderCamera.targetTexture;
            previewImage.GetComponent<AspectRatioFitter>().aspectRatio = textureAspect;
            featherPreviewAspetRatio.aspectRatio = textureAspect;

            CropMasking cropMasking = CropMasking.Instance;
            // Falls back to a scene search when the CropMasking singleton is not set yet.
            if( cropMasking == null ) { cropMasking = FindObjectOfType<CropMasking>(); }
            cropMasking.SetMaskTexture( textureWidth, textureHeight );

            // RenderManager's first-frame and blend textures are likewise swapped for new ones at
            // the image size.
            Destroy(RenderManager.Instance.FirstFrameTexture);
            Destroy(RenderManager.Instance.BlendTexture);
            RenderManager.Instance.FirstFrameTexture = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            RenderManager.Instance.BlendTexture = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        }
    }

    public Camera LayersCamera
    {
        get
        {
            return mainCamera;
        }
    }
    
    #region Public Methods

    public void GenerateBackgroundTexture()
    {
        // TextureUtils is given the original image, the mask pixels and the saved background
        // slider value; its result replaces the layer's pixels and Apply uploads it.
        BgTexture.SetPixels32(TextureUtils.GenerateBackgroundTexture(defineTexture, highlightMaskPixels, ProjectManager.Instance.Data.featherPreviewData.backgroundSliderValue));
        BgTexture.Apply();
    }

    public void GenerateForegroundTexture()
    {
        // Same as the background, but with the foreground slider value.
        FgTexture.SetPixels32(TextureUtils.GenerateForegroundTexture(defineTexture, highlightMaskPixels, ProjectManager.Instance.Data.featherPreviewData.foregroundSliderValue));
        FgTexture.Apply();
    }

    public void InitMaskLineDrawer()
    {
        // The drawer receives whatever line textures are current, so call this again after
        // replacing them.
        maskLineDrawer.Init(backgroundLinesTexture, foregroundLinesTexture);
    }

    #endregion

    void OnDestroy()
    {
        // Releases the textures and render targets this class created and unhooks them from the
        // materials, then frees the singleton slot for the next scene.
        Destroy(bgTexture);
        Destroy(fgTexture);
        Destroy(backgroundLinesTexture);
        Destroy(foregroundLinesTexture);
        Destroy(highlightMaskTexture);
        Destroy(mainCamera.targetTexture);
        Destroy(renderCamera.targetTexture);

        originTextureTransform.material.mainTexture = null;
        bgTransform.material.mainTexture = null;
        fgTransform.material.mainTexture = null;
        backgroundLines.material.mainTexture = null;
        foregroundLines.material.mainTexture = null;
        highlightMask.material.mainTexture = null;

        instance = null;
    }
}
