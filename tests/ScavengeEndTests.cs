/*
 * These tests play the scavenge level through to its end, using menu clicks, text commands sent
 * with Run and stretches of play from Play. They then check the ending text, the profile records
 * and the state carried into the survival level. Level picks a setup and loads the scavenge scene.
 * Carry moves the player onto each named object and clicks to grab it, then moves to the shelter
 * and clicks again to drop the load.
 */
using System;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The end of the scavenge run: the clock, the bomb, the way on to the bunker and the challenge win.</summary>
public class ScavengeEndTests : GameTest
{
    static Transform Player => GameObject.Find("Player").transform;
    static string Scene => SceneManager.GetActiveScene().name;
    static string Ending => Find<Wrapped>("EndingText").text;
    static PlayerProfile Profile => Settings.Data.PlayerProfile;

    void Level(EGameType type, string setup = null)
    {
        // Array.Find returns the first match, so a null name takes the first setup of the type. If
        // no setup has that name, Setup is left null.
        GameSessionData.Instance.Setup = Array.Find(GameSetup.LoadGameSetup(type), s => setup == null || s.name == setup);
        Load("level_scavenge");
    }

    // Each object grabbed where it lies, then all dropped in the shelter.
    void Carry(params string[] names)
    {
        foreach (string name in names)
        {
            Player.position = GameObject.Find(name).transform.position;
            Run("click InputArea");
            // Each click gets a second of play so the grab finishes before the player is moved
            // away.
            Play(1);
        }
        Player.position = GameObject.Find("Shelter").transform.position;
        Run("click InputArea");
        Play(1);
    }

    [Fact]
    public void TheBombFallsAfterTheMenusTimesWithPausedTimeLeftOut()
    {
        Load("main_menu");
        Play(2);
        foreach (string button in new[] { "PlayButton", "ClassicButton", "ScavengeButton", "HardButton", "StartButton" })
        {
            Run("click " + button);
            Play(0.6f);
        }
        // The level loads some frames after StartButton, so the loop steps one frame at a time
        // until it is active. Only then does the pause click reach the level.
        while (Scene != "level_scavenge")
        {
            Run("frames 1");
        }
        Run("click PauseButton");
        // The 30 seconds spent paused must not count: after 59 more seconds of play the run is
        // still going, and 1.5 seconds later the bomb has fallen. That puts the hard run's limit
        // between 59 and 60.5 unpaused seconds.
        Play(30);
        Run("click ResumeButton");
        Play(59);
        Assert.Equal("level_scavenge", Scene);
        Play(1.5f);
        Assert.Equal("THE BOMB FELL BEFORE YOU REACHED THE BUNKER.", Ending);
        // The tuple is survived, perished and nuke deaths: one loss is counted twice and no win.
        Assert.Equal((0, 1, 1), (Profile.GetRecord<int>("SurvivedScavenge"), Profile.GetRecord<int>("PerishedScavenge"), Profile.GetRecord<int>("NukePerished")));
    }

    [Fact]
    public void ThePlayerInTheShelterGetsToTheBunkerAndTheScoresCountTheItems()
    {
        Level(EGameType.SCAVENGE);
        Carry("Soup1", "Radio");
        // Both items are already in the shelter, so waiting out the clock ends in the bunker.
        Play(80);
        Assert.Equal("YOU REACHED THE BUNKER IN TIME.", Ending);

        Load("main_menu");
        Play(2);
        Run("click ScoresButton");
        Play(1);
        // Only the start of the text is checked: one win, no losses, and two items both overall
        // and as the best single run.
        Assert.StartsWith("Scavenges survived: 1\nScavenges perished: 0\nItems collected: 2\nMost items in one run: 2\n", Find<Wrapped>("Records").text);
    }

    [Fact]
    public void AFullGameGoesOnToTheBunkerWithWhatTheShelterHolds()
    {
        Level(EGameType.FULL);
        Carry("Soup1", "Radio");
        Carry("Water1", "Mom");
        Play(80);
        // The extra 8 seconds give the scene change to the survival level time to finish.
        Play(8);
        Assert.Equal("level_survival", Scene);
        SurvivalControl control = Find<SurvivalControl>("SurvivalControl");
        // The carried soup and water appear as one ration each, and only the radio is listed as an
        // item.
        Assert.Equal((1f, 1f), (control.TheRationManager.Food, control.TheRationManager.Water));
        Assert.Equal(new[] { "radio" }, control.Data.AvailableItems);
        // After two trips, with Mom carried on the second, the first two characters are alive and
        // the last two are dead.
        Assert.Equal(new[] { false, false, true, true }, control.TheCharacterManager.Characters.ConvertAll(c => c.Dead));
    }

    [Fact]
    public void AScavengeChallengeIsWonOnceTheShelterHoldsItsListAndItsRewardIsOffered()
    {
        Level(EGameType.CHALLENGE_SCAVENGE, "cha_radio_days");
        Carry("Radio");
        // The radio alone does not finish this challenge's list, so the run goes on.
        Assert.Equal("level_scavenge", Scene);
        Carry("Water1");
        Play(1);
        Assert.Equal("CHALLENGE COMPLETE!", Ending);
        Profile.GetChallengeCompletionData("cha_radio_days", out float seconds, out DateTime date);
        // The recorded time must fall between 2 and 5 seconds, matching the two carries of about a
        // second per click step.
        Assert.InRange(seconds, 2f, 5f);
        Assert.Equal(DateTime.Today, date.Date);

        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(EGameType.SURVIVAL)[0];
        Load("level_survival");
        // After the win, four clicks on dad in a fresh survival game must leave hat_helmet on him.
        Run("click dad", "click dad", "click dad", "click dad");
        Assert.Equal("hat_helmet", Find<SurvivalControl>("SurvivalControl").TheCharacterManager.GetCharacter("dad").CurrentHat);
    }

    [Fact]
    public void AScavengeChallengeFailsWhenTheTimeIsUpFirst()
    {
        Level(EGameType.CHALLENGE_SCAVENGE, "cha_radio_days");
        Carry("Radio");
        // Only part of the list is in the shelter when the clock runs out, so the challenge is
        // lost and no completion is stored.
        Play(70);
        Assert.Equal("CHALLENGE FAILED.", Ending);
        Assert.False(Profile.WasChallengeCompleted("cha_radio_days"));
    }
}
