/*
 * Checks the start scene: on its first frame it fills the font list, stores the application
 * version and sets the frame rate, and it loads the gallery scene after four 0.5 s frames have
 * passed; a second build keeps the first Loader.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    private string loadedScene;

    public StartTests()
    {
        // sceneLoaded is static, so Dispose unsubscribes before the engine reset and no later test
        // writes into this instance.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public override void Dispose()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        base.Dispose();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loadedScene = scene.name;
    }

    [Fact]
    public void StartPreparesThenLoadsTheGalleryTwoSecondsLater()
    {
        Scenes.BuildStart();
        var loader = Loader.instance;
        Frames(1, 0.5f);

        Assert.True(loader != null);
        Assert.NotEmpty(FontList.Instance.FontNames);
        Assert.Equal(Application.version, PlayerPrefs.GetString("Version"));
        Assert.Equal(12, Application.targetFrameRate);

        // Four frames of 0.5 s bring no load; the fifth brings the gallery scene, and the loader
        // survives that load.
        Frames(3, 0.5f);
        Assert.Null(loadedScene);
        Frames(1, 0.5f);
        Assert.Equal(Constants.PROJECT_GALERY, loadedScene);
        Assert.True(loader != null);
    }

    [Fact]
    public void LoaderIsInstantiatedOnlyOnce()
    {
        Scenes.BuildStart();
        var loader = Loader.instance;
        Scenes.BuildStart();
        Frames(1);

        Assert.Same(loader, Loader.instance);
    }
}
