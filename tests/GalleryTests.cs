/*
 * Checks the window that creates a gallery project from an image file and a name. The constructor
 * wires the window's serialized fields through Add while the root is inactive, then activates it
 * and records any GalleryFile the window raises in created. Choose puts a typed line on standard
 * input while the file-chooser handler runs, and tests pick files through it. A refusal leaves
 * created null, shows its message in the error text, and keeps the window open.
 */
using System;
using System.IO;
using Torsatra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.SceneBuilder;

public class GalleryTests : EngineTest
{
    /// <summary>
    /// Image fixtures are read from a data folder next to the test binaries.
    /// </summary>
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");
    private readonly CreateGalleryProjectWindow window;
    private readonly InputField nameField;
    private readonly Text pathText;
    private readonly Text errorText;
    private GalleryFile created;

    public GalleryTests()
    {
        // Created inactive, so the components' activation callbacks run only after Add has filled
        // every field.
        var root = Create("CreateProject", null, false);
        nameField = Create("Name", root.transform).AddComponent<InputField>();
        pathText = Text("Path", root.transform, string.Empty);
        errorText = Text("Error", root.transform, string.Empty);
        window = Add<CreateGalleryProjectWindow>(root, "createNewProjectWindow", Create("Panel", root.transform),
            "newProjectNameInputField", nameField, "newProjectTexturePathText", pathText, "errorMessage", errorText);
        root.SetActive(true);
        window.OnCreateEvent.AddListener(file => created = file);
    }

    private void Choose(string typedPath)
    {
        var console = Console.In;
        // The newline ends the line the chooser reads, and the original reader is put back in
        // finally so later tests keep their input.
        Console.SetIn(new StringReader(typedPath + "\n"));
        try
        {
            window.OnChoodeFileButtonClick();
        }
        finally
        {
            Console.SetIn(console);
        }
    }

    [Fact]
    public void ChosenFileIsKeptAndItsLongNameShortened()
    {
        var path = Path.Combine(Path.GetTempPath(), "a_very_long_image_name_here.png");
        Choose(path);
        // The 31-character file name keeps its first nine characters, "a_very_lo", and its last
        // nine, "_here.png", joined by "...".
        Assert.Equal("a_very_lo..._here.png", pathText.text);
        // The folder of the chosen file is stored without its trailing slash.
        Assert.Equal(Path.GetTempPath().TrimEnd('/'), PlayerPrefs.GetString("LastOpenedImagePath"));

        // An empty line counts as a cancelled choice, and the earlier file and its label stay.
        Choose(string.Empty);
        Assert.Equal("a_very_lo..._here.png", pathText.text);
    }

    [Theory]
    [InlineData("wide.png", 170, 85)]
    [InlineData("tall.png", 85, 170)]
    public void CreatingRaisesTheProjectAndCloses(string image, int width, int height)
    {
        // Set beforehand so the test can see that creating a project clears it.
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
        Choose("file://" + Path.Combine(Data, image));
        nameField.text = "  Sunset  ";

        window.OnCreateNewProjectButtonClick();

        Assert.Equal("Sunset", created.projectName);
        Assert.Equal(Path.Combine(Data, image), created.texturePath);
        // The loaded texture keeps the image's own size, for example 170 by 85 for wide.png.
        Assert.Equal((width, height), (created.projectTexture.width, created.projectTexture.height));
        Assert.False(window.gameObject.activeSelf);
        Assert.False(WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS);
        created = null;
        // Once a project has been created, the listener added in the constructor no longer runs,
        // so raising the event again leaves created null.
        window.OnCreateEvent.Invoke(new GalleryFile());
        Assert.Null(created);
    }

    /// <summary>
    /// A missing file gets the same message as no choice at all, a blank name only trims to empty,
    /// and small.png is under the 128 by 128 minimum.
    /// </summary>
    [Theory]
    [InlineData(null, "Sunset", "Image is not selected")]
    [InlineData("missing.png", "Sunset", "Image is not selected")]
    [InlineData("wide.png", "   ", "The animation name can't be empty")]
    [InlineData("not-an-image.png", "Sunset", "Image can't be loaded")]
    [InlineData("small.png", "Sunset", "Your image should be at least 128x128 px")]
    public void EachRefusalShowsItsMessageAndRaisesNothing(string image, string name, string message)
    {
        if (image != null)
        {
            Choose(Path.Combine(Data, image));
        }
        nameField.text = name;

        window.OnCreateNewProjectButtonClick();

        Assert.Null(created);
        Assert.Equal(message, errorText.text);
        Assert.True(errorText.gameObject.activeSelf);
        Assert.True(window.gameObject.activeSelf);
    }
}
