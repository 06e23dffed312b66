/*
 * Checks what the start scene writes into its ErrorText label and when it moves on to main_menu,
 * both on the desktop and on an Android platform set by the Android helper, and then checks the
 * loading screen's fade. Android switches Application.platform, may fill an obb folder with empty
 * files of the given names, loads Scenes.Start and returns the label text. The tests then feed
 * commands to Run and read the active scene name, which Scene fetches afresh on each access.
 */
using System.Collections.Generic;
using System.IO;
using Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    static string Scene => SceneManager.GetActiveScene().name;
    static string ErrorText => Find<Text>("ErrorText").text;

    /// <summary>
    /// Android(null) passes a null array and skips the folder, leaving ExpansionFolder as it was.
    /// Android() passes an empty array, so an empty obb folder is made and both files read NOT
    /// AVAILABLE.
    /// </summary>
    string Android(params string[] obbFiles)
    {
        Application.platform = RuntimePlatform.Android;
        if (obbFiles != null)
        {
            GooglePlayDownloader.ExpansionFolder = Directory.CreateDirectory(Path.Combine(DataFolder, "obb")).FullName;
            // The files stay empty because only their names matter to these tests.
            foreach (string file in obbFiles) File.WriteAllText(Path.Combine(GooglePlayDownloader.ExpansionFolder, file), "");
        }
        Load(Scenes.Start, 1);
        return ErrorText;
    }

    [Fact]
    public void DesktopShowsTheNoticeThenLoadsTheMainMenu()
    {
        Load(Scenes.Start, 1);
        Assert.Equal("Use GooglePlayDownloader only on Android device!\n", ErrorText);
        Run("frames 1");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void AndroidWithoutExternalStorageSaysSoAndLoads()
    {
        Assert.Equal("External storage is not available!\n", Android(null));
        Run("frames 1");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void AndroidWithAMainObbShowsItsPathAndLoadsAtOnce()
    {
        Assert.Equal("Main = .../main.7.com.game.obb\nPatch = ... NOT AVAILABLE\n", Android("main.7.com.game.obb"));
        Run("frames 1");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void AndroidWithoutObbFetchesAndLoadsOnlyWhenFocusReturnsAfterLoss()
    {
        Assert.Equal("Main = ... NOT AVAILABLE\nPatch = ... NOT AVAILABLE\n", Android());
        Assert.Contains("[obb] download of the expansion files asked for", Output.ToString());
        // Regaining focus without a prior loss does nothing. Only focus off followed by focus on
        // lets the level load.
        Run("frames 30", "focus on", "frames 2");
        Assert.Equal(Scenes.Start, Scene);
        Run("focus off", "frames 2");
        Assert.Equal(Scenes.Start, Scene);
        Run("focus on", "frames 1");
        Assert.Equal("main_menu", Scene);
    }

    // A damaged settings file makes the load throw: the message replaces the text, is reported, and nothing loads.
    [Fact]
    public void AnExceptionReplacesTheTextAndIsReported()
    {
        File.WriteAllText(Path.Combine(DataFolder, "settings.json"), "{damaged");
        Load(Scenes.Start, 1);
        string message = ErrorText;
        Assert.Contains("is an invalid start", message);
        Assert.DoesNotContain("Use GooglePlayDownloader", message);
        Assert.Contains("[error report] " + message, Output.ToString());
        Run("frames 5");
        Assert.Equal(Scenes.Start, Scene);
    }

    [Fact]
    public void LoadingScreenFadesInEndsOnceWhenTheLevelIsLoadedAndFadesOut()
    {
        Loader.NextLevelName = "main_menu";
        Loader.GoToLoading();
        Run("frames 1");
        var screens = (SLoadingScreen[])Field(Find<LoadingSetup>("LoadingSetup"), "_loadingScreens");
        SLoadingScreen shown = Assert.Single(screens, s => s.GuiPanel.activeSelf);
        Assert.All(shown.Images, image => Assert.True(image.enabled));
        Assert.Equal(shown.BackColor, Find<Image>("Background").color);

        Image circle = Find<Image>("CircleFader");
        var radii = new List<float>();
        int ends = 0;
        // OnEnd appends -1 as a marker, so its index in radii splits the radius samples taken
        // before the end from those taken after it. The loop stops at 300 samples.
        Find<LoadingSetup>("LoadingSetup").OnEnd += () => { ends++; radii.Add(-1f); };
        while (Scene == Loader.LoadingSceneName && radii.Count < 300)
        {
            radii.Add(circle.material.GetFloat("_Radius"));
            Run("frames 1");
        }
        int end = radii.IndexOf(-1f);
        // The second sample lies between 0.01 and 0.5 while fading in. The sample just before the
        // marker is fully open at 1, and the last is 0 after fading out.
        Assert.InRange(radii[1], 0.01f, 0.5f);
        Assert.Equal(1f, radii[end - 1]);
        Assert.Equal(0f, radii[^1]);
        Assert.Equal("main_menu", Scene);

        // A further loading run leaves ends at 1, so the handler on the first LoadingSetup did not
        // fire again.
        Loader.GoToLoading();
        Play(2f);
        Assert.Equal("main_menu", Scene);
        Assert.Equal(1, ends);

        Loader.GoToLoading();
        Run("frames 1");
        while (Assets.Scripts.GUI.CircleFader.IsActive) Run("frames 1");
        LoadingSetup gone = Find<LoadingSetup>("LoadingSetup");
        gone.OnEnd += () => ends++;
        // Destroying the LoadingSetup after the fader is done drops its OnEnd handler, yet
        // main_menu still loads and ends stays at 1.
        Object.Destroy(gone);
        Play(2f);
        Assert.Equal(("main_menu", 1), (Scene, ends));
    }
}
