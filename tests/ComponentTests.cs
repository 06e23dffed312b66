/*
 * Checks single components, either on their own or inside the scavenge, main menu and loading
 * scenes: a destruction effect, the loading overlay, layout shifts for screen shape and
 * orientation, tutorial hands, button text colours, logged failures of analytics and Java calls,
 * the loading icon and level restart. Each test sets up state, advances frames or game time and
 * then reads positions, visibility or the captured output.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.GUI;
using Assets.Scripts.GUI.Scavenge;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    /// <summary>
    /// Runs only one frame after loading, one fewer than Load's default, so the startup test can
    /// see the overlay before it goes.
    /// </summary>
    void Scavenge()
    {
        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(EGameType.SCAVENGE)[0];
        Load("level_scavenge", 1);
    }

    [Fact]
    public void EffectorSpawnsItsEffectAtThePointPlusOffset()
    {
        Scavenge();
        DestructionEffector crate = Find<DestructionEffector>("Crate");
        crate.SpawnPointOffset = new Vector3(0f, 0.5f, 0f);
        crate.Hit(30);
        Run("frames 1");
        // The debris appears one frame after the hit, at the spawn point with the 0.5 upward
        // offset added, and the crate that was hit is gone.
        Assert.Equal(new Vector3(4f, 0.5f, 2f), GameObject.Find("CrateDebris(Clone)").transform.position);
        Assert.Null(GameObject.Find("Crate"));
    }

    [Fact]
    public void SceneStartTurnsTheFanOnceSizesTheAlertAndShowsTheOverlayThreeFrames()
    {
        Scavenge();
        // The overlay is still there after Load's single frame and one more, and gone after the
        // third; GameObject.Find gives null once it is removed or deactivated.
        Assert.True(GameObject.Find("CompactLoading").activeSelf);
        Assert.True(Find<dfPanel>("CompactLoading").IsVisible);
        Run("frames 1");
        Assert.True(GameObject.Find("CompactLoading").activeSelf);
        Run("frames 1");
        Assert.Null(GameObject.Find("CompactLoading"));
        // After one second the fan spins at 20 about the y axis, and the alert has been sized to
        // 900 high.
        Play(1f);
        Assert.Equal(20f, Find<Rigidbody>("Fan").angularVelocity.y, 5);
        Assert.Equal(900f, Find<dfSprite>("Alert").Height);
    }

    [Fact]
    public void CompactLoadingSitsLowerOn43Screens()
    {
        (Screen.width, Screen.height) = (1024, 768);
        // The screen size is put back in finally, so later tests see 1280x720 even when an
        // assertion fails.
        try
        {
            Kit.Add<ResolutionHandler>("Resolution");
            dfPanel panel = Kit.Add<dfPanel>("Overlay");
            panel.transform.position = new Vector3(0f, 1f, 0f);
            panel.gameObject.AddComponent<CompactLoading>();
            // On the 1024x768 screen, one frame moves the overlay from (0, 1, 0) to (0, 0.7,
            // -0.15).
            Run("frames 1");
            Assert.Equal(new Vector3(0f, 0.7f, -0.15f), panel.transform.position);
        }
        finally
        {
            (Screen.width, Screen.height) = (1280, 720);
        }
    }

    [Fact]
    public void TutorialPanelShiftsByOrientationAndHandsShowAndHide()
    {
        Scavenge();
        RectTransform panel = GameObject.Find("TutorialGUI").GetComponent<RectTransform>();
        Vector2 start = panel.anchoredPosition;
        // LandscapeLeft shifts the panel 50 to the right, Portrait keeps that shift, and only
        // LandscapeRight puts it back.
        Run("orient LandscapeLeft");
        Assert.Equal(start + new Vector2(50f, 0f), panel.anchoredPosition);
        Run("orient Portrait");
        Assert.Equal(start + new Vector2(50f, 0f), panel.anchoredPosition);
        Run("orient LandscapeRight");
        Assert.Equal(start, panel.anchoredPosition);

        TutorialHands hands = Find<TutorialHands>("TutorialHands");
        // Shown hands reach full scale within half a second; the OK button scales them to zero and
        // clears IsShow.
        hands.Show();
        Play(0.5f);
        Assert.Equal(Vector3.one, hands.transform.localScale);
        Run("click OkButton");
        Play(0.5f);
        Assert.Equal(Vector3.zero, hands.transform.localScale);
        Assert.False(hands.IsShow);
    }

    [Fact]
    public void ButtonTextTakesThePressedColourUntilReleaseOrExit()
    {
        Load("main_menu", 90);
        Button button = Find<Button>("PlayButton");
        Text text = Find<Wrapped>("PlayButton");
        // While the button is disabled a press leaves the text in the normal colour; once enabled,
        // a press gives the pressed colour, and either a pointer exit or a release restores the
        // normal one.
        button.interactable = false;
        Run("down PlayButton");
        Assert.Equal(button.colors.normalColor, text.color);
        Run("up");
        button.interactable = true;
        Run("down PlayButton");
        Assert.Equal(button.colors.pressedColor, text.color);
        EventSystem.Send<IPointerExitHandler>(button.gameObject, h => h.OnPointerExit(null));
        Assert.Equal(button.colors.normalColor, text.color);
        Run("down PlayButton");
        Assert.Equal(button.colors.pressedColor, text.color);
        Run("up");
        Assert.Equal(button.colors.normalColor, text.color);
        // None of these presses is reported as blocked input.
        Assert.DoesNotContain("blocked", Output.ToString());
    }

    class Unprintable
    {
        /// <summary>
        /// Throws as soon as it is turned into text, so any code that formats the event values
        /// fails on it.
        /// </summary>
        public override string ToString() => throw new FormatException("value cannot be sent");
    }

    [Fact]
    public void AnalyticsFailuresAndAMissingAndroidActivityAreOnlyLogged()
    {
        // The exception's message has to reach the output, so the failure is logged instead of
        // ending the test.
        AnalyticsFacade.CustomEvent("level_end", new Dictionary<string, object> { ["days"] = new Unprintable() });
        Assert.Contains("value cannot be sent", Output.ToString());
        using (CallJavaE2W java = new CallJavaE2W())
        {
            // With no Java VM present, exiting only logs that E2WApp is null.
            java.OnExit();
        }
        Assert.Contains("Error: E2WApp is null", Output.ToString());
    }

    [Fact]
    public void LoadingIconHidesAndShows()
    {
        Load("loading");
        LoadingIcon icon = Find<LoadingIcon>("LoadingIcon");
        // Hiding deactivates the object, so GameObject.Find no longer sees it; showing activates
        // it again.
        icon.SetVisible(false);
        Assert.Null(GameObject.Find("LoadingIcon"));
        icon.SetVisible(true);
        Assert.True(icon.gameObject.activeInHierarchy);
    }

    [Fact]
    public void RestartReloadsTheChallengeLevelOrARandomScavengeLevelOnly()
    {
        // Challenge and plain scavenge restarts reload the level, destroying the old GameFlow so
        // that it compares equal to null, while survival keeps it; the scene is level_scavenge in
        // every case.
        foreach ((EGameType type, bool reloads) in new[] { (EGameType.CHALLENGE_SCAVENGE, true), (EGameType.SCAVENGE, true), (EGameType.SURVIVAL, false) })
        {
            Scavenge();
            // The setup is swapped after the level has loaded, so only RestartLevel sees the game
            // type under test.
            GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(type)[0];
            GameFlow flow = Find<GameFlow>("GameFlow");
            ResetGame.RestartLevel();
            // Two frames give the reload time to replace the scene.
            Run("frames 2");
            Assert.Equal(reloads, flow == null);
            Assert.Equal("level_scavenge", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
