/*
 * Shows each popup dialog kind on an empty canvas and checks it through the canvas's newest child.
 * Builder turns a kind string into a configured constructor whose button callbacks write the field
 * ran, so after a click a test reads ran to learn which action ran. Popups finds the canvas by tag
 * on every access, so the tag set in the constructor must exist before any lookup. Unity's ==
 * reports a destroyed object as null, and destruction waits for the frame's end, so a window is
 * checked for closing only after Frames(1).
 */
using System;
using System.IO;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.SceneBuilder;

/// <summary>
/// Reads and clicks what is on the MainCanvas-tagged object; popups are its last children.
/// </summary>
internal static class Popups
{
    /// <summary>
    /// The lookup runs again on each access instead of being cached, so it finds the canvas that
    /// the current test's constructor created after the engine reset.
    /// </summary>
    public static Transform Canvas => GameObject.FindGameObjectWithTag("MainCanvas").transform;

    /// <summary>
    /// On an empty canvas the index becomes -1, which Unity's GetChild rejects, so this is read
    /// only after a dialog has been shown.
    /// </summary>
    public static Transform Last => Canvas.GetChild(Canvas.childCount - 1);

    /// <summary>
    /// The path is relative and slash-separated, such as "OkButton/Label"; if Find returns null for
    /// a missing path, the GetComponent call throws.
    /// </summary>
    public static string Read(Transform window, string path) => window.Find(path).GetComponent<Text>().text;

    /// <summary>
    /// The button's pointer-click handler is called directly with no event data, so no event system
    /// or raycast takes part.
    /// </summary>
    public static void Click(Transform window, string path) => window.Find(path).GetComponent<Button>().OnPointerClick(null);
}

public class DialogTests : EngineTest
{
    /// <summary>
    /// Holds the label written by the last callback that ran; it stays null when no callback runs,
    /// which the CloseButton row expects.
    /// </summary>
    private string ran;

    public DialogTests()
    {
        // The tests expect every shown dialog to appear as the last child of this tagged object.
        Create("MainCanvas").tag = "MainCanvas";
    }

    /// <summary>
    /// Any kind that matches no arm, such as "pixabay", gets the key dialog: its field starts with
    /// "key", the confirmed key is written to ran, and cancel writes "Cancel". Indexes 0 and 1 of
    /// the two-button dialog appear as FirstButton and SecondButton.
    /// </summary>
    private IDialogWindowConstructor Builder(string kind)
    {
        return kind switch
        {
            "one" => PopupMessageDialog.ConstructOneButtonDialogWindow().SetButtonData("Go", () => ran = "Go"),
            "redirect" => PopupMessageDialog.ConstructRedirectMessageAlert().SetButtonData("Go", () => ran = "Go"),
            "two" => PopupMessageDialog.ConstructTwoButtonDialogWindow().SetButtonData(0, "Go", () => ran = "Go").SetButtonData(1, "Stop", () => ran = "Stop"),
            _ => PopupMessageDialog.ConstructPixabayEnterKeyDialog("key", k => ran = k, () => ran = "Cancel")
        };
    }

    [Theory]
    [InlineData("one", "MessagePopup", "OkButton", "Go")]
    [InlineData("redirect", "RedirectPopup", "OkButton", "Go")]
    [InlineData("redirect", "RedirectPopup", "CloseButton", null)]
    [InlineData("two", "DialogPopup", "FirstButton", "Go")]
    [InlineData("two", "DialogPopup", "SecondButton", "Stop")]
    public void BuilderShowsItsPrefabAndAClickRunsThatButtonThenCloses(string kind, string prefab, string button, string action)
    {
        // The cast to Component below works only because Show returns a component that sits on the
        // spawned window.
        var view = Builder(kind).SetTitle("Title A").SetMessage("Message B").Show();

        var window = Popups.Last;
        Assert.Same(((Component)view).transform, window);
        // Instantiated prefabs carry the "(Clone)" suffix, so "MessagePopup" appears as
        // "MessagePopup(Clone)".
        Assert.Equal(prefab + "(Clone)", window.name);
        Assert.Equal(("Title A", "Message B"), (Popups.Read(window, "Title"), Popups.Read(window, "Message")));
        // Only the two-button dialog names its first button FirstButton; the other kinds use
        // OkButton.
        Assert.Equal("Go", Popups.Read(window, kind == "two" ? "FirstButton/Label" : "OkButton/Label"));
        if (kind == "two")
        {
            Assert.Equal("Stop", Popups.Read(window, "SecondButton/Label"));
        }

        Popups.Click(window, button);
        Frames(1);
        Assert.Equal(action, ran);
        Assert.True(window == null);
    }

    [Theory]
    [InlineData("one", "MessagePopup", "Message Popup prefab is missing")]
    [InlineData("redirect", "RedirectPopup", "Redirect Popup prefab is missing")]
    [InlineData("two", "DialogPopup", "Dialog Popup prefab is missing")]
    [InlineData("pixabay", "PixabayEnterKeyDialog", "Dialog Popup prefab is missing")]
    public void MissingPrefabIsLoggedAndShowReturnsNull(string kind, string prefab, string error)
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Prefabs", "UI", prefab + ".json");
        var log = new StringWriter();
        var stderr = Console.Error;
        File.Move(file, file + ".hidden");
        Console.SetError(log);
        try
        {
            Assert.Null(Builder(kind).Show());
        }
        finally
        {
            Console.SetError(stderr);
            File.Move(file + ".hidden", file);
        }
        Assert.Contains(error, log.ToString());
        Assert.Equal(0, Popups.Canvas.childCount);
    }

    [Fact]
    public void KeyDialogShowsTheKeyPassesTheEditedOneAndCancelRunsOnCancel()
    {
        Builder("pixabay").Show();
        var window = Popups.Last;
        var field = window.Find("ApiKey").GetComponent<InputField>();
        Assert.Equal("key", field.text);
        field.text = "edited key";
        Popups.Click(window, "FirstButton");
        Assert.Equal("edited key", ran);
        ran = null;
        Popups.Click(window, "FirstButton");
        Frames(1);
        Assert.Null(ran);
        Assert.True(window == null);

        Builder("pixabay").Show();
        window = Popups.Last;
        Popups.Click(window, "SecondButton");
        Frames(1);
        Assert.Equal("Cancel", ran);
        Assert.True(window == null);
    }
}
