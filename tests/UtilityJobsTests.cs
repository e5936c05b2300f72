/*
 * Checks small utility classes, each on objects built for that test alone: the video bitrate
 * string, the clamping of the resize handle, the fitting of the grid to its viewport, the support
 * link, a key-value cache, and the rows of download sizes. Components with serialized fields are
 * added through Add with name and value pairs, and objects created inactive are switched on only
 * after that wiring.
 */
using System;
using System.IO;
using System.Linq;
using Torsatra;
using Torsatra.Global;
using Torsatra.Pixabay;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Example.SceneBuilder;

public class UtilityJobsTests : EngineTest
{
    [Fact]
    public void BitrateFollowsPixelsAndFrameRate()
    {
        // 1920 by 1080 pixels at 30 frames per second gives the string "5600k".
        Assert.Equal("5600k", BitrateUtil.GetVideoBitrate(1920, 1080, 30));
    }

    [Fact]
    public void ResizePanelGrowsFromTheDragStartWithinMinAndRootWindow()
    {
        // The 400 by 300 root is the largest size the panel may reach.
        var root = Create("Window");
        ((RectTransform)root.transform).sizeDelta = new Vector2(400, 300);
        var panel = (RectTransform)Create("Panel", root.transform).transform;
        panel.sizeDelta = new Vector2(200, 150);
        var resize = Add<ResizePanel>(Create("Handle", panel), "panelRectTransform", panel, "rootWindowRectTransform", root.transform);
        var drag = new PointerEventData(EventSystem.current) { position = new Vector2(10, 10) };

        resize.OnBeginDrag(drag);
        // Dragging from (10, 10) to (40, -10) moves 30 right and 20 down, so width grows to 230
        // and, since a downward drag grows the height, height to 170.
        drag.position = new Vector2(40, -10);
        resize.OnDrag(drag);
        Assert.Equal(new Vector2(230, 170), panel.sizeDelta);

        // A far drag out is capped at the root's 400 by 300; a far drag back stops at the 100 by
        // 100 minimum.
        drag.position = new Vector2(900, -900);
        resize.OnDrag(drag);
        Assert.Equal(new Vector2(400, 300), panel.sizeDelta);

        drag.position = new Vector2(-900, 900);
        resize.OnDrag(drag);
        Assert.Equal(new Vector2(100, 100), panel.sizeDelta);
    }

    /// <summary>
    /// Width 900 minus 20 of padding leaves 880: three 275 cells use 825, and the remaining 55
    /// split over two gaps gives 27.5. Height 600 fits two 225 rows with the fixed 35 gap, 485 in
    /// all, but not three, 745.
    /// </summary>
    [Theory]
    [InlineData(GridLayoutGroup.Constraint.FixedColumnCount, true, 3, 27.5f)]
    [InlineData(GridLayoutGroup.Constraint.FixedRowCount, false, 2, 35f)]
    public void GridFitsCellsToTheViewport(GridLayoutGroup.Constraint constraint, bool flexible, int count, float spacing)
    {
        var viewport = Create("Viewport", null, false);
        var grid = viewport.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(275, 225);
        grid.spacing = new Vector2(35, 35);
        grid.padding = new RectOffset(10, 10, 0, 0);
        grid.constraint = constraint;
        Add<GridContentManager>(viewport, "gridLayout", grid, "viewportTransform", viewport.transform, "flexibleSpacing", flexible);
        viewport.SetActive(true);
        Frames(1);

        ((RectTransform)viewport.transform).sizeDelta = new Vector2(900, 600);
        // The new viewport size only takes effect once frames run after the resize.
        Frames(2);

        Assert.Equal(count, grid.constraintCount);
        Assert.Equal(spacing, constraint == GridLayoutGroup.Constraint.FixedColumnCount ? grid.spacing.x : grid.spacing.y);
    }

    [Theory]
    [InlineData("https://support.example/help", "OpenURL https://support.example/help")]
    [InlineData("", "")]
    public void SupportOpensOnlyASetAddress(string url, string expected)
    {
        var support = Add<Support>(Create("Support"), "supportUrl", url);
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            support.OpenSupportLink();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(expected, output.ToString().Trim());
    }

    [Fact]
    public void CacheKeepsTheLatestValueUntilRemoved()
    {
        // A second Put replaces the value, a null value still counts as present, and Get on a
        // removed key returns null.
        var cache = new SimpleCache();
        cache.Put("key", 1);
        cache.Put("key", 2);
        cache.Put("empty", null);

        Assert.Equal(2, cache.Get("key"));
        Assert.True(cache.Contains("empty"));
        cache.Remove("key");
        Assert.False(cache.Contains("key"));
        Assert.Null(cache.Get("key"));
    }

    [Fact]
    public void CellContextReusesAddsAndDestroysRows()
    {
        var context = Create("Context", null, false);
        var content = Create("Content", context.transform);
        var template = Create("Option", context.transform, false);
        var label = Text("Name", template.transform, string.Empty);
        Add<CellContextOption>(template, "button", template.AddComponent<Button>(), "nameLabel", label);
        var cells = Add<CellContext>(context, "content", content.transform, "optionTemplate", template);
        context.SetActive(true);
        var clicked = -1;
        // Builds n download entries named "Size 0" up to "Size n-1".
        Func<int, IDownloadData[]> sizes = n => Enumerable.Range(0, n).Select(i => (IDownloadData)new DownloadData("Size " + i, "url", i, i)).ToArray();

        // A shorter list keeps the first row as the same object, removes the surplus row once a
        // frame has run, and makes clicks call the newest callback with the row index, so row 1
        // gives 11. A longer list adds rows, the fourth labelled "Size 3".
        cells.Set(sizes(3), i => clicked = i);
        var first = content.transform.GetChild(0).gameObject;
        cells.Set(sizes(2), i => clicked = i + 10);
        Frames(1);

        Assert.Equal(2, content.transform.childCount);
        Assert.Same(first, content.transform.GetChild(0).gameObject);
        content.transform.GetChild(1).GetComponent<Button>().OnPointerClick(null);
        Assert.Equal(11, clicked);

        cells.Set(sizes(4), i => clicked = i);
        Assert.Equal(4, content.transform.childCount);
        Assert.Equal("Size 3", content.transform.GetChild(3).GetComponentInChildren<Text>().text);
    }
}
