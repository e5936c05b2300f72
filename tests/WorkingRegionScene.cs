/*
 * Creates the working region's objects in code and gives tests direct handles to the controls they
 * press or read on the layers panel and the animation points panel. Components are wired by field
 * name through Add and Set, and every toggle, label, slider and object kept in a public field is
 * the same object handed to the components. ProjectManager gets the given ProjectData, or a new
 * one when none is passed. The default texture is one opaque colour throughout, so any pixel read
 * from it is known in advance.
 */
using System.Linq;
using Torsatra.Settings;
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.SceneBuilder;

/// <summary>
/// The working region as its scene holds it: built inactive, wired, activated, run one frame. The line area is 512 x 512
/// at the screen's centre (screen = uv * 512 + (384, 104)); the default image fills the main camera's view, so uv (u, v)
/// is at world ((u - 0.5) * 10, (v - 0.5) * 10).
/// </summary>
internal sealed class WorkingRegionScene
{
    /// <summary>
    /// Filled with one colour in the constructor and handed to LayersController as its
    /// defineTexture.
    /// </summary>
    public readonly Texture2D DefaultTexture = new Texture2D(512, 512);
    public readonly Toggle Play, MaskLayer, LinesLayer, ImageLayer, CustomPaths, OffsetCorners, ClickAndDrag;
    public readonly Text CustomPathsLabel, OffsetCornersLabel, ClickAndDragLabel;
    public readonly Slider GeneratePoints;
    public readonly GameObject StraightenPath;

    public WorkingRegionScene(ProjectData data = null)
    {
        DefaultTexture.SetPixels32(Enumerable.Repeat(new Color32(200, 120, 40, 255), 512 * 512).ToArray());
        var root = Create("WorkingRegion", null, false).transform;
        // Creates a named object under the parent and adds one component in a single step; objects
        // start active unless told otherwise.
        T Make<T>(string name, Transform parent, bool active = true) where T : Component => Create(name, parent, active).AddComponent<T>();
        Make<EventSystem>("EventSystem", root).gameObject.AddComponent<StandaloneInputModule>();
        var mainCamera = Make<Camera>("Main Camera", root);
        (mainCamera.tag, mainCamera.orthographic, mainCamera.orthographicSize) = ("MainCamera", true, 5f);
        var canvas = Make<Canvas>("Canvas", root);
        canvas.worldCamera = Make<Camera>("UI Camera", root);
        // The UI camera's half-height of 360 gives a view 720 units tall.
        canvas.worldCamera.orthographicSize = 360f;
        var ui = canvas.transform;

        var masks = Create("Masks", root);
        Add<ProjectManager>(masks).Data = data ?? new ProjectData();
        masks.AddComponent<CropMasking>();
        masks.AddComponent<RenderManager>();
        Add<LayersController>(Create("Layers", root), "defineTexture", DefaultTexture,
            "bgTransform", Make<MeshRenderer>("Background", root), "fgTransform", Make<MeshRenderer>("Foreground", root),
            "originTextureTransform", Make<MeshRenderer>("Image", root),
            "backgroundLines", Make<RawImage>("BackgroundLines", ui), "foregroundLines", Make<RawImage>("ForegroundLines", ui),
            "highlightMask", Make<RawImage>("HighlightMask", ui),
            "maskLineDrawer", masks.AddComponent<MaskLineDrawer>(), "maskPainter", masks.AddComponent<MaskPainter>(),
            "mainCamera", mainCamera, "renderCamera", Make<Camera>("Render Camera", root),
            "previewImage", Make<AspectRatioFitter>("Preview", ui).gameObject.AddComponent<RawImage>(), "featherPreviewAspetRatio", Make<AspectRatioFitter>("FeatherPreview", ui));

        var settings = Create("Settings", root);
        settings.AddComponent<AnimationProperties>();
        settings.AddComponent<UndoController>();
        settings.AddComponent<Settings>();
        Add<SelectionToolPanel>(settings, "selectionToolToggle", Toggle("SelectionTool", ui, false, null));
        var layers = Create("LayersPanel", ui).transform;
        Add<LayersPanel>(layers.gameObject, "maskLayerToggle", MaskLayer = Toggle("Mask", layers, true, null),
            "linesLayerToggle", LinesLayer = Toggle("Lines", layers, true, null), "imageLayerToggle", ImageLayer = Toggle("Image", layers, false, null),
            "pointsLayerToggle", Toggle("Points", layers, true, null), "meshLayerToggle", Toggle("Mesh", layers, false, null));

        var meshes = Create("Meshes", root);
        var redLines = Make<MeshFilter>("RedLines", meshes.transform);
        // Four corners at plus or minus 5 make a square the size of the 10-unit image.
        redLines.mesh = new Mesh { vertices = new[] { new Vector3(-5, -5, 0), new Vector3(5, -5, 0), new Vector3(-5, 5, 0), new Vector3(5, 5, 0) } };
        Add<MeshController>(meshes, "redLines", redLines, "animatedMesh", Make<MeshFilter>("AnimatedMesh", meshes.transform, false));

        var animation = Create("Animation", ui);
        Play = Toggle("Play", animation.transform, false, null);
        // The Play toggle also carries the PlayToggle tag.
        Play.tag = "PlayToggle";
        Add<AnimationController>(animation, "playAnimationToggle", Play);
        var lineArea = Create("LineRenderers", ui).GetComponent<RectTransform>();
        lineArea.sizeDelta = new Vector2(512, 512);
        // The line template comes from the Prefabs/WorkingRegion/Line resource, and each line is
        // created under the 512 by 512 area above.
        Add<AnimationLinesController>(Create("Lines", ui),
            "lineRendererTemplate", Resources.Load<GameObject>("Prefabs/WorkingRegion/Line").GetComponent<LineController>(),
            "lineRendererParent", lineArea, "endPointsParent", Create("EndPoints", ui).transform,
            "mainWorkingImage", Create("WorkingImage", ui).GetComponent<RectTransform>(), "canvas", canvas);

        var panel = Make<AnimationPointsPanel>("AnimationPoints", ui);
        var at = panel.transform;
        // Each toggle calls its panel handler whatever the new value is; the starting states (add
        // on, delete off, custom paths off, offset corners off, click and drag on) match the
        // labels "Off", "Off" and "On" set below.
        Set(panel, "addPointsToggle", Toggle("Add", at, true, isOn => panel.OnAddPointsHandler()));
        Set(panel, "deletePointsToggle", Toggle("Delete", at, false, isOn => panel.OnDeletePointsHandler()));
        Set(panel, "customPathsToggle", CustomPaths = Toggle("CustomPaths", at, false, isOn => panel.OnCustomPathHandler()));
        Set(panel, "offsetCornersToggle", OffsetCorners = Toggle("OffsetCorners", at, false, isOn => panel.OnOffsetCornersHandler()));
        Set(panel, "clickAndDragToggle", ClickAndDrag = Toggle("ClickAndDrag", at, true, isOn => panel.OnClickAndDragHandler()));
        Set(panel, "generatePointsSlider", GeneratePoints = Make<Slider>("GeneratePoints", at));
        Set(panel, "customPathsLabel", CustomPathsLabel = Text("CustomPathsLabel", at, "Off"));
        Set(panel, "offsetCornersLabel", OffsetCornersLabel = Text("OffsetCornersLabel", at, "Off"));
        Set(panel, "clickAndDragLabel", ClickAndDragLabel = Text("ClickAndDragLabel", at, "On"));
        // The straighten-path object starts inactive.
        Set(panel, "straightenPath", StraightenPath = Create("StraightenPath", at, false));

        root.gameObject.SetActive(true);
        // A zero-length frame runs start-up code without moving time forward.
        EngineLoop.Step(0f);
    }
}
