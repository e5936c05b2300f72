/*
 * Exercises the working-region scene through its singleton controllers. Each test builds a
 * WorkingRegionScene, optionally from ProjectData, then either calls controller methods or feeds
 * simulated pointer input. It then checks saved project data, layer textures, mesh vertices and UI
 * state. The helpers build lines in uv space, turn uv points into screen pixels for drawing, and
 * read the animated mesh vertices that follow the first four. Saved lines are read back through
 * ProjectManager, so the assertions see the data the project would store.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorkingRegionTests : EngineTest
{
    /// <summary>
    /// Both properties are expression-bodied, so they are re-read on every access and always point
    /// at the scene the current test built.
    /// </summary>
    private static AnimationLinesController Lines => AnimationLinesController.Instance;
    private static LineData Saved => ProjectManager.Instance.Data.lineData;

    private static Vector2 Uv(float u, float v) => new Vector2(u, v);

    /// <summary>
    /// Start and end come from the first and last path points, so a one-point path gives a line
    /// whose start equals its end. An empty path throws on path[0].
    /// </summary>
    private static Line NewLine(int id, params Vector2[] path) =>
        new Line { ID = id, StartPosition = path[0], EndPosition = path[^1], customPath = path.ToList() };

    // Line 7 from (-2.5, 0) to (2.5, 0); line 9 along (-2.5, -2.5), (0, -2.5), (0, 2.5), of uv length 0.75.
    private static ProjectData TwoLines() => new ProjectData
    {
        lineData = { lines = { NewLine(7, Uv(0.25f, 0.5f), Uv(0.75f, 0.5f)), NewLine(9, Uv(0.25f, 0.25f), Uv(0.5f, 0.25f), Uv(0.5f, 0.75f)) } }
    };

    /// <summary>
    /// Children are listed in transform order; the assertions on ids and position counts depend on
    /// that order matching the saved lines.
    /// </summary>
    private static LineController[] LineControllers() =>
        Lines.LineRendererParent.Cast<Transform>().Select(t => t.GetComponent<LineController>()).ToArray();

    // Left pointer down at the first uv, drags through the others, pointer up.
    private static void Draw(params Vector2[] uvs)
    {
        var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        for (var i = 0; i < uvs.Length; i++)
        {
            // Screen position is 384 + 512u by 104 + 512v, so uv (0.25, 0.5) becomes pixel (512,
            // 360). The controller reads Input.mousePosition, since pointer.position is never set.
            Input.mousePosition = new Vector3(384 + uvs[i].x * 512, 104 + uvs[i].y * 512, 0);
            if (i == 0)
            {
                Lines.OnPointerDown(pointer);
            }
            else
            {
                Lines.OnDrag(pointer);
            }
        }
        Lines.OnPointerUp(pointer);
    }

    /// <summary>
    /// The first four mesh vertices are skipped and the rest are flattened into x, y pairs rounded
    /// to three places. Two line vertices therefore compare as four floats.
    /// </summary>
    private static void AssertLineVertices(params float[] xy) => Assert.Equal(xy,
        MeshController.Instance.AnimatedMesh.mesh.vertices.Skip(4).SelectMany(v => new[] { v.x, v.y }).Select(f => MathF.Round(f, 3)));

    [Fact]
    public void ProjectImageIsScaledAndEveryLayerTakesItsSize()
    {
        // Every layer texture, the layers camera target and the crop mask are all expected to take
        // the same 512 by 341 size.
        new WorkingRegionScene(new ProjectData { texturePath = Path.Combine(AppContext.BaseDirectory, "data", "project.png") });
        var layers = LayersController.Instance;
        Assert.All(new Texture[] { layers.OriginalTexture, layers.BgTexture, layers.FgTexture, layers.BackgroundLinesTexture, layers.ForegroundLinesTexture,
            layers.HighlightMaskTexture, layers.LayersCamera.targetTexture, CropMasking.Instance.MaskTexture }, t => Assert.Equal((512, 341), (t.width, t.height)));

        // Setting either colour is expected to show through the paired property: MaskColor on
        // HighlightMask, and BackgroundLines on BackgroundLineMaskColor.
        layers.MaskColor = Color.gray;
        layers.BackgroundLines.color = Color.red;
        Assert.Equal((Color.gray, Color.red), (layers.HighlightMask.color, layers.BackgroundLineMaskColor));
    }

    [Fact]
    public void DefaultImageIsSplitByTheSavedMaskFeatheredByTheSliders()
    {
        // The pixels are row-major, so i % 512 is the column: columns 0 to 255 are opaque red and
        // columns 256 to 511 are transparent.
        var mask = Enumerable.Range(0, 512 * 512).Select(i => new Color32(255, 0, 0, (byte)(i % 512 < 256 ? 255 : 0))).ToArray();
        var scene = new WorkingRegionScene(new ProjectData
        {
            highlightMaskPixels = mask, backgroundLinesPixels = mask, featherPreviewData = new FeatherPreviewData { foregroundSliderValue = 8 }
        });
        var layers = LayersController.Instance;
        Assert.Same(scene.DefaultTexture, layers.OriginalTexture);
        Assert.Equal(mask, layers.BackgroundLinesTexture.GetPixels32());

        // Reads row 100, column x. The foreground alpha falls from 255 at x 200 to 135 at the edge
        // (x 255) and to 0 at x 300, feathered by slider value 8. The background flips sharply
        // from 0 at x 255 to 255 at x 256.
        byte Alpha(Texture2D texture, int x) => texture.GetPixels32()[100 * 512 + x].a;
        Assert.Equal(new byte[] { 255, 135, 0 }, new[] { 200, 255, 300 }.Select(x => Alpha(layers.FgTexture, x)));
        Assert.Equal(new byte[] { 0, 0, 255 }, new[] { 200, 255, 256 }.Select(x => Alpha(layers.BgTexture, x)));
    }

    [Fact]
    public void ClickDragAndReleaseAddLinesThatUndoRemovesAndRedoRestoresInOrder()
    {
        new WorkingRegionScene();
        AnimationPointsPanel.Instance.ShowHidePanel();
        Draw(Uv(0.25f, 0.5f), Uv(0.75f, 0.5f));
        var first = Assert.Single(Saved.lines);
        // Unity's Vector3 == compares within a small tolerance, unlike Assert.Equal, so float
        // rounding in the stored end point cannot fail the check.
        Assert.True(new Vector3(0.75f, 0.5f, 0) == first.EndPosition);
        Draw(Uv(0.25f, 0.25f), Uv(0.75f, 0.25f));
        // After each action and one frame, the number of line controllers must match the number of
        // saved lines. The returned ids show the undo and redo order.
        int[] Ids(Action action)
        {
            action();
            Frames(1);
            Assert.Equal(Saved.lines.Count, LineControllers().Length);
            return Saved.lines.Select(l => l.ID).ToArray();
        }

        // With two lines drawn, the first undo removes the second line and the second undo removes
        // the first. The redos bring them back in the same order.
        Assert.Equal(new[] { first.ID }, Ids(UndoController.Instance.Undo));
        Assert.Empty(Ids(UndoController.Instance.Undo));
        Assert.Equal(new[] { first.ID }, Ids(UndoController.Instance.Redo));
        Assert.Equal(2, Ids(UndoController.Instance.Redo).Length);
    }

    [Fact]
    public void CustomPathDragExtendsOneLineFromItsClampedStart()
    {
        var scene = new WorkingRegionScene();
        AnimationPointsPanel.Instance.ShowHidePanel();
        scene.CustomPaths.isOn = true;
        // The press starts outside the image; its start is expected to be clamped to 0.005 inside
        // each edge. Distinct drops repeated points the drag may add to the path.
        Draw(Uv(-0.2f, 1.3f), Uv(0.5f, 0.5f), Uv(0.5f, 0.75f));
        var clamped = Uv(0.005f, 1f - 0.005f);
        var line = Assert.Single(Saved.lines);
        Assert.Equal((Vector3)clamped, line.StartPosition);
        Assert.Equal(new[] { clamped, Uv(0.5f, 0.5f), Uv(0.5f, 0.75f) }, line.customPath.Distinct());
    }

    [Fact]
    public void SavedLinesAreRebuiltWithTheirIdsAndChangedOnlyById()
    {
        new WorkingRegionScene(TwoLines());
        Assert.Equal(new[] { 7, 9 }, LineControllers().Select(c => c.Line.ID));
        // Playback is started before the updates, so the mesh check below sees vertices built
        // while the animation is running.
        AnimationController.Instance.PlayAnimationHandler();

        // UpdateLine and RemoveLine match by ID alone: id 9 exists and updates, id 5 does not, and
        // id 7 is removed even though its path differs.
        Assert.Equal((true, false), (Lines.UpdateLine(NewLine(9, Uv(0.5f, 0.5f))), Lines.UpdateLine(NewLine(5, Uv(0.5f, 0.5f)))));
        Assert.True(Lines.RemoveLine(NewLine(7, Uv(0, 0))));
        var kept = Assert.Single(Saved.lines);
        Assert.Equal((9, new Vector3(0.5f, 0.5f, 0)), (kept.ID, kept.StartPosition));
        Assert.Equal(new Vector3(-2.5f, -2.5f, 0), MeshController.Instance.Vertex3D.Skip(4).Single());
    }

    [Fact]
    public void LineMessagesReachEveryLine()
    {
        new WorkingRegionScene(TwoLines());
        // One marker is expected per saved line, each starting red.
        var markers = Lines.AnimatedPoints.Select(p => p.GetComponent<Image>()).ToArray();
        Assert.Equal(2, markers.Length);
        Assert.All(markers, m => Assert.Equal(Color.red, m.color));

        (bool, bool) Shown() => (LineControllers().All(c => c.LineRenderer.enabled), MeshController.Instance.RedLines.gameObject.activeSelf);
        // The first flag pair hides the line renderers and shows the red mesh lines; the second
        // pair does the reverse.
        Lines.ShowHideLinesAndMesh(true, true);
        Assert.Equal((false, true), Shown());
        Lines.ShowHideLinesAndMesh(true, false);
        Assert.Equal((true, false), Shown());

        Lines.UpdateInteractiveState(false);
        Assert.All(markers, m => Assert.False(m.raycastTarget));
        Lines.EnableLineController();
        Assert.All(markers, m => Assert.Equal((true, 1f), (m.raycastTarget, m.color.a)));
        Lines.DisableLineController();
        Assert.All(markers, m => Assert.Equal((false, 0.5f), (m.raycastTarget, m.color.a)));
    }

    [Fact]
    public void PlaybackMovesLineVerticesAndStopsOnASecondCallOrAnotherSelection()
    {
        var scene = new WorkingRegionScene(TwoLines());
        var material = LayersController.Instance.BGMaterial;
        material.color = new Color(1, 0, 0, 0.3f);
        AnimationController.Instance.PlayAnimationHandler();
        Assert.Equal(new Vector3(5, 5, 0), MeshController.Instance.Vertex3D[3]);
        AssertLineVertices(-2.5f, 0, -2.5f, -2.5f);
        Assert.Equal((24, false, false, true), (Application.targetFrameRate, scene.MaskLayer.isOn, scene.LinesLayer.isOn, scene.ImageLayer.isOn));

        Frames(2, 0.25f);
        AssertLineVertices(-1.25f, 0, -1.875f, -1.25f);
        // A second call stops playback: the frame rate, the layer toggles and the material's alpha
        // return, and the animated mesh is hidden.
        AnimationController.Instance.PlayAnimationHandler();
        Assert.Equal((12, true, true, false), (Application.targetFrameRate, scene.MaskLayer.isOn, scene.LinesLayer.isOn, scene.ImageLayer.isOn));
        Assert.Equal(new Color(1, 0, 0, 1), material.color);
        Assert.False(MeshController.Instance.AnimatedMesh.gameObject.activeSelf);

        AnimationController.Instance.PlayAnimationHandler();
        // Selecting Play itself keeps the animation running; selecting any other object stops it
        // one frame later.
        EventSystem.current.SetSelectedGameObject(scene.Play.gameObject);
        Frames(1);
        Assert.True(AnimationController.Instance.IsAnimationPlaying);
        EventSystem.current.SetSelectedGameObject(scene.CustomPaths.gameObject);
        Frames(1);
        Assert.False(AnimationController.Instance.IsAnimationPlaying);
    }

    [Theory]
    [InlineData(true, 0, false, false, 0.5f, -1.25f, -0.625f, -2.5f)]
    [InlineData(true, 1, false, false, 0.5f, 0f, 0f, -1.25f)]
    [InlineData(true, 1, false, false, 1.25f, 1.25f, 0f, 0.625f)]
    [InlineData(true, 0, true, false, 0.5f, 1.25f, 0f, 0.625f)]
    [InlineData(true, 1, true, false, 1.5f, 0f, 0f, -1.25f)]
    [InlineData(false, 0, false, false, 0.5f, -1.25f, -1.875f, -1.25f)]
    [InlineData(false, 1, false, false, 1.5f, 0f, -1.25f, 0f)]
    [InlineData(false, 0, true, false, 0.5f, 1.25f, -0.625f, 1.25f)]
    [InlineData(true, 0, false, true, 0.5f, 1.25f, 0f, 0.625f)]
    public void FramePlacesEachVertexByModeDirectionAndPathDistance(bool customPaths, int mode, bool reverse, bool secondImage, float time,
        float ax, float bx, float by)
    {
        var scene = new WorkingRegionScene(TwoLines());
        scene.CustomPaths.isOn = customPaths;
        var properties = ProjectManager.Instance.Data.animationPropertiesData;
        (properties.mode, properties.isReverseAnimation) = (mode, reverse);
        AnimationController.Instance.PlayAnimationHandler();
        if (secondImage)
        {
            AnimationController.Instance.SetSecondImage(time);
        }
        else
        {
            AnimationController.Instance.GetFrameByTime(time);
        }
        AssertLineVertices(ax, 0, bx, by);
    }

    [Fact]
    public void EasingCurvesAreOneAtTheEndsAndZeroHalfway()
    {
        new WorkingRegionScene();
        // At t 0.5, easings 0 and 2 are expected to give 0.5 and easing 1 to give 0.293.
        var atQuarter = new[] { 0.5f, 0.293f, 0.5f };
        for (var easing = 0; easing < 3; easing++)
        {
            ProjectManager.Instance.Data.animationPropertiesData.easing = easing;
            Assert.Equal(new[] { 1f, atQuarter[easing], 0f }, new[] { 0f, 0.5f, 1f }.Select(t => MathF.Round(AnimationController.Instance.Easing(t), 3)));
        }
    }

    [Fact]
    public void PanelTogglesSetTheirLabelsAndReachTheLinesAndTheProject()
    {
        var scene = new WorkingRegionScene(TwoLines());
        var panel = AnimationPointsPanel.Instance;
        panel.ShowHidePanel();
        Assert.True(panel.AnimationPointsActive);
        scene.CustomPaths.isOn = true;
        Assert.Equal((true, "On"), (scene.StraightenPath.activeSelf, scene.CustomPathsLabel.text));
        Assert.Equal(new[] { 2, 3 }, LineControllers().Select(c => c.LineRenderer.positionCount));
        scene.CustomPaths.isOn = false;
        Assert.Equal((false, "Off"), (scene.StraightenPath.activeSelf, scene.CustomPathsLabel.text));
        Assert.Equal(new[] { 2, 2 }, LineControllers().Select(c => c.LineRenderer.positionCount));

        scene.OffsetCorners.isOn = true;
        Assert.Equal(("On", Color.white), (scene.OffsetCornersLabel.text, scene.OffsetCornersLabel.color));
        scene.ClickAndDrag.isOn = false;
        Assert.Equal(("Off", Color.gray), (scene.ClickAndDragLabel.text, scene.ClickAndDragLabel.color));
        Assert.False(ProjectManager.Instance.Data.animationPointsData.clickAndDrag);
        // With click and drag off, the new third line's end is expected to be the press point, not
        // the release point.
        Draw(Uv(0.25f, 0.75f), Uv(0.75f, 0.75f));
        Assert.Equal(new Vector3(0.25f, 0.75f, 0), Saved.lines[2].EndPosition);
        panel.ShowHidePanel();
        Assert.False(panel.AnimationPointsActive);
    }

    [Fact]
    public void GeneratePointsUndoAndRedoRestoreTheSlider()
    {
        var scene = new WorkingRegionScene();
        var panel = AnimationPointsPanel.Instance;
        scene.GeneratePoints.value = 0.2f;
        // The start handler captures 0.2 before the slider moves, and the end handler captures
        // 0.7, so undo and redo switch between the two.
        panel.OnStartGeneratePointsHandler();
        scene.GeneratePoints.value = 0.7f;
        panel.OnEndGeneratePointsHandler();
        UndoController.Instance.Undo();
        Assert.Equal(0.2f, scene.GeneratePoints.value);
        UndoController.Instance.Redo();
        Assert.Equal(0.7f, scene.GeneratePoints.value);
    }
}
