/*
 * Checks the conclusion scene: the ending text, jingle and stats chosen from the game type and the
 * outcome in the session's ConclusionData, the layout in Japanese, and leaving for the main menu
 * by key or touch. Each test picks a setup through Session and fills in the conclusion data it
 * returns. It then loads the scene and plays game time before reading texts, playing audio sources
 * and the captured output.
 */
using System.IO;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ConclusionTests : GameTest
{
    /// <summary>
    /// Chooses the setup, then returns the session's conclusion data for the test to fill in before
    /// loading the scene.
    /// </summary>
    static ConclusionData Session(EGameType type)
    {
        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(type)[0];
        return GameSessionData.Instance.Conclusion;
    }

    static string Text(string name) => Find<Text>(name).text;

    /// <summary>
    /// True when any audio source on the sound manager is playing a clip of that name.
    /// </summary>
    static bool Playing(string jingle) => SoundManager.Instance.gameObject.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == jingle);

    [Fact]
    public void SurvivalWinShowsItsEndingJingleAndStatsThenAKeyReturnsToTheMenu()
    {
        ConclusionData c = Session(EGameType.SURVIVAL);
        (c.ControlCharsAlive, c.GoalAchieved, c.Resolution) = (true, true, EGameResolution.ARMY_RESCUE);
        (c.DaysSurvived, c.WaterConsumed, c.FoodConsumed, c.TimesDefendedBunker) = (12, 7, 5, 1);
        (c.YesCount, c.NoCount, c.SuccessfulExpeditions, c.ExpeditionCount, c.ItemsBroughtBack) = (3, 4, 2, 3, 9);
        Load("conclusion");
        Assert.Equal("YOU SURVIVED UNTIL RESCUE.", Text("EndingText"));
        // Labels and values are separate texts, one line each; expeditions show as successful over
        // total, 2/3.
        Assert.Equal("Days survived: \nWater consumed: \nSoup consumed: \nTimes defended the shelter: \n", Text("LeftLabels"));
        Assert.Equal("12\n7\n5\n1\n", Text("LeftValues"));
        Assert.Equal("Yes decisions: \nNo decisions: \nSuccessful expeditions: \nItems brought back: \n", Text("RightLabels"));
        Assert.Equal("3\n4\n2/3\n9\n", Text("RightValues"));

        // A touch starts the jingle within 1.6 s but does not leave the scene; a key then stops
        // the jingle.
        Run("touch");
        Play(1.6f);
        Assert.True(Playing("JingleArmy"));
        Assert.Equal("conclusion", SceneManager.GetActiveScene().name);
        Run("key A");
        Play(1f);
        Assert.False(Playing("JingleArmy"));
        // Waits up to 60 frames for the session to be cleared, seen as DaysSurvived going to 0;
        // the clear also resets GoalAchieved and comes one frame before the switch to main_menu.
        for (int i = 0; i < 60 && c.DaysSurvived != 0; i++) Run("frames 1");
        Assert.False(c.GoalAchieved);
        Assert.Equal("conclusion", SceneManager.GetActiveScene().name);
        Run("frames 1");
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EndingTextAndJingleFollowGameTypeAndOutcome()
    {
        // Each case gives the game type, whether the controlled characters are alive, goal
        // reached, goal failed, absence fail, the resolution, and the expected text and jingle,
        // where null means nothing is played.
        var cases = new (EGameType type, bool alive, bool goal, bool failed, bool absence, EGameResolution res, string text, string jingle)[]
        {
            (EGameType.SCAVENGE, true, true, false, false, EGameResolution.ARMY_RESCUE, "YOU REACHED THE BUNKER IN TIME.", "JingleDeath"),
            (EGameType.SURVIVAL, true, false, false, true, EGameResolution.NONE, "THE BUNKER STOOD EMPTY FOR TOO LONG.", "JingleAbsence"),
            (EGameType.CHALLENGE_SCAVENGE, true, true, false, false, EGameResolution.NONE, "CHALLENGE COMPLETE!", "JingleArmy"),
            (EGameType.CHALLENGE_SURVIVAL, true, true, false, false, EGameResolution.NONE, "CHALLENGE FAILED.", "JingleArmy"), // neither parent survived
            (EGameType.FULL, true, true, false, false, EGameResolution.RECONSTRUCTION, "THE FAMILY MADE IT THROUGH.", "JinglePeople"),
            (EGameType.TUTORIAL, true, false, true, false, EGameResolution.RAIDERS, "NOBODY WAS LEFT TO TELL THE STORY.", "JingleRaiders"),
            (EGameType.SURVIVAL, true, true, false, false, EGameResolution.RAIDERS, "YOU SURVIVED UNTIL RESCUE.", null),
            (EGameType.SURVIVAL, true, false, false, false, EGameResolution.NONE, "YOU SURVIVED UNTIL RESCUE.", "JingleDeath"),
            (EGameType.SURVIVAL, false, true, false, false, EGameResolution.ARMY_RESCUE, "THE BUNKER BECAME A GRAVE.", "JingleDeath"),
        };
        foreach (var e in cases)
        {
            // Each case restarts the engine and empties the output, so only this case's jingle
            // line is left to compare.
            Engine.Reset();
            Scenes.RegisterAll();
            Output.GetStringBuilder().Clear();
            ConclusionData c = Session(e.type);
            GameSessionData.Instance.GotToBunker = true;
            (c.ControlCharsAlive, c.GoalAchieved, c.GoalFailed, c.AbsenceFail, c.Resolution) = (e.alive, e.goal, e.failed, e.absence, e.res);
            Load("conclusion");
            // 0.8 s of play is enough for the jingle to start.
            Play(0.8f);
            Assert.Equal(e.text, Text("EndingText"));
            // With no jingle, the trimmed output must be empty.
            Assert.Equal(e.jingle == null ? "" : "[sound] play " + e.jingle, Output.ToString().Trim());
        }
    }

    [Fact]
    public void JapaneseMovesTheColumnsScavengeHasNoStatsAndATouchLeaves()
    {
        // The language goes into settings.json before anything loads, so the scene is laid out for
        // Japanese.
        File.WriteAllText(Path.Combine(DataFolder, "settings.json"), "{\"Language\":\"JA\"}");
        Session(EGameType.SCAVENGE);
        Load("conclusion");
        // A scavenge conclusion leaves the stat texts empty.
        Assert.Equal("", Text("LeftLabels") + Text("RightValues"));
        Assert.Equal(new Vector2(150f, 270f), Find<Text>("LeftLabels").rectTransform.anchoredPosition);
        Assert.Equal(new Vector2(670f, 350f), Find<Text>("RightValues").rectTransform.sizeDelta);
        Assert.Equal(new Vector2(-370f, 270f), Find<Text>("RightValues").rectTransform.anchoredPosition);
        // After 1.6 s of play, one touch and another 1.6 s take the player to main_menu.
        Play(1.6f);
        Run("touch");
        Play(1.6f);
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
    }
}
