/*
 * Drives the main menu through clicks, keys and drags on named controls, and checks which panels
 * are shown, the texts, settings and profile data they present, and the scenes they start. Tests
 * write settings.json or profile.json into the data folder first and load the menu with Menu. They
 * move through it with Go, so each panel tween ends before the next command, and call Restart when
 * a value has to outlast a new engine. A panel's visibility is read from its scale, and other
 * controls from whether GameObject.Find still sees them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.GUI.MainMenu;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu, from the host's main_menu scene.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// A profile with two completed challenges: explorer with 42.5, shown as seconds, and family
    /// with 12, shown as days; their timestamps give the dates shown in the slots.
    /// </summary>
    const string Completed = "{\"Challenges\":[{\"Name\":\"cha_explorer\",\"Data\":42.5,\"Timestamp\":\"2024-03-05T10:00:00\"},"
        + "{\"Name\":\"cha_family\",\"Data\":12,\"Timestamp\":\"2024-03-06T10:00:00\"}]}";

    void Menu()
    {
        // Loads the menu and plays two seconds of game time before any command.
        Load("main_menu");
        Play(2);
    }

    // Each command, then time for the panel tweens (half a second) to end.
    void Go(params string[] commands)
    {
        foreach (string command in commands)
        {
            Run(command);
            Play(0.6f);
        }
    }

    void Write(string file, string json)
    {
        // Writes into this test's data folder, which the harness set as the game's persistent data
        // path.
        File.WriteAllText(Path.Combine(DataFolder, file), json);
    }

    // A new engine on the same data folder, as the Harness starts one.
    void Restart()
    {
        Engine.Reset();
        // Clears the static Settings data, so nothing read by the old engine carries over.
        typeof(Settings).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Scenes.RegisterAll();
        Menu();
    }

    static string Text(string name) => Find<Wrapped>(name).text;
    /// <summary>
    /// A panel counts as shown while its x scale is above zero.
    /// </summary>
    static bool Shown(string panel) => GameObject.Find(panel).transform.localScale.x > 0f;
    /// <summary>
    /// GameObject.Find skips inactive objects, so false means inactive or missing.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// The three slider values in order: sfx, music and rotation.
    /// </summary>
    static float[] Sliders => new[] { "SfxSlider", "MusicSlider", "RotationSlider" }.Select(s => Find<Slider>(s).value).ToArray();
    /// <summary>
    /// Titles of the twelve challenge slots in order, with empty strings for unused slots.
    /// </summary>
    static string[] Slots => Enumerable.Range(1, 12).Select(i => Text("Challenge" + i)).ToArray();

    [Fact]
    public void PanelsTweenWithInputBlockedAndEscapeGoesBackThenExits()
    {
        Menu();
        // Apply is clicked while the options panel is still tweening in, so the click is refused
        // and logged.
        Run("click OptionsButton", "click ApplyButton");
        Assert.Contains("ApplyButton: input blocked", Output.ToString());
        Play(0.6f);
        // Half a second later the tween has ended: options are shown and the button panel is
        // hidden.
        Assert.True(Shown("OptionsPanel"));
        Assert.False(Shown("ButtonPanel"));
        Go("key Escape");
        Assert.True(Shown("ButtonPanel"));
        Assert.False(Shown("OptionsPanel"));

        Go("click CreditsButton");
        // The credits use rich-text colour tags, and the shadow is the same text with every colour
        // replaced by black.
        Assert.Equal("<color=red>SHELTER</color>\n\n<color=yellow>Design and code</color>\n<color=white>The shelter team</color>\n\n"
            + "<color=white>Thank you for playing!</color>", Text("Credits"));
        Assert.Equal(Text("Credits").Replace("red", "black").Replace("yellow", "black").Replace("white", "black"), Text("CreditsShadow"));
        Go("key Escape");
        Assert.True(Shown("ButtonPanel"));

        // Escape on the main button panel hides it, and three more seconds later quit is
        // requested.
        Go("key Escape");
        Assert.False(Shown("ButtonPanel"));
        Play(3);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void DecorByChanceAndNowAndThenBackgroundAnimationAndRadioStatic()
    {
        Menu();
        MenuControl menu = Find<MenuControl>("MenuControl");
        List<Image> decors = (List<Image>)Field(menu, "_decors");
        MethodInfo showDecor = typeof(MenuControl).GetMethod("ShowDecor", BindingFlags.NonPublic | BindingFlags.Instance);
        // Calling the private ShowDecor with a chance of 100 shows every decor, and with -1 it
        // shows none.
        Kit.Set(menu, "_chanceToShowDecor", 100);
        showDecor.Invoke(menu, null);
        Assert.All(decors, d => Assert.True(d.gameObject.activeSelf));
        Kit.Set(menu, "_chanceToShowDecor", -1);
        showDecor.Invoke(menu, null);
        Assert.All(decors, d => Assert.False(d.gameObject.activeSelf));

        Transform[] backs = { GameObject.Find("BackAnimation1").transform, GameObject.Find("BackAnimation2").transform };
        bool moved = false;
        // 35 seconds of frames, one at a time: before 12 s neither background layer may move and
        // no radio static may play, and by the end a layer has moved and static has played.
        for (float t = 0; t < 35f; t += Commands.FrameSeconds)
        {
            Commands.Frame();
            Assert.False(Time.time < 12f && (moved || Output.ToString().Contains("RadioStatic")));
            moved |= backs.Any(b => b.localPosition.y != 0f);
        }
        Assert.True(moved);
        Assert.Contains("[sound] play RadioStatic", Output.ToString());
    }

    [Fact]
    public void EscapeGoesToEachPanelsBackView()
    {
        Menu();
        // Escape from a mode's details goes back to the game panel and from there to the mode
        // panel; from a challenge it goes back to the challenge list.
        Go("click PlayButton", "click ClassicButton", "click TutorialButton", "key Escape");
        Assert.True(Shown("GamePanel"));
        Go("key Escape");
        Assert.True(Shown("ModePanel"));
        Go("click ChallengesButton", "click Challenge1", "key Escape");
        Assert.True(Shown("ChallengePanel"));
        // Two more escapes from the challenge list reach the button panel.
        Go("key Escape", "key Escape");
        Assert.True(Shown("ButtonPanel"));
    }

    [Fact]
    public void OptionsShowSavedValuesPreviewAndKeepAppliedOnesAfterRestart()
    {
        // The saved values are written before the menu loads, so the sliders start at 0.3, 0.4 and
        // 1.5.
        Write("settings.json", "{\"VolumeSfx\":0.3,\"VolumeMusic\":0.4,\"ControlModeRotationSensitivity\":1.5}");
        Menu();
        Assert.Equal(new[] { 0.3f, 0.4f, 1.5f }, Sliders);
        Go("click OptionsButton");
        Assert.Equal("1.0", Text("Version"));

        // The stub Slider adds the drag's x divided by its width, times its range, so this drag
        // takes sfx from 0.3 to 0.6; the sound manager still has 0.3 after 0.05 s and has followed
        // by 0.15 s.
        Run("drag SfxSlider 30 0");
        Play(0.05f);
        Assert.Equal(0.3f, SoundManager.Instance.SfxVolume);
        Play(0.1f);
        Assert.Equal(0.6f, SoundManager.Instance.SfxVolume);
        // A drag of -100 takes rotation down to its lowest value, 0.1, as the saved result after
        // the restart shows.
        Run("drag RotationSlider -100 0");
        Go("click ApplyButton");
        Assert.True(Shown("ButtonPanel"));

        // After a restart, the applied values come back from the data folder.
        Restart();
        Assert.Equal(new[] { 0.6f, 0.4f, 0.1f }, Sliders);
        Assert.Equal(0.6f, SoundManager.Instance.SfxVolume);
    }

    [Fact]
    public void RejectRestoresAppliedSettingsAndResetAppliesDefaults()
    {
        Write("settings.json", "{\"VolumeSfx\":0.2,\"VolumeMusic\":0.3,\"PinnedStick\":true}");
        Menu();
        // Every option is changed, and the music drag from 0.3 stops at 1, which the sound manager
        // plays at once.
        Go("click OptionsButton", "click PinnedStickToggle", "drag MusicSlider 100 0", "click NextLanguage");
        Assert.Equal(1f, SoundManager.Instance.MusicVolume);
        // Reject puts back the values applied before: music 0.3, pinned stick on, and English.
        Go("click RejectButton");
        Assert.Equal(0.3f, SoundManager.Instance.MusicVolume);
        Assert.Equal(0.3f, Settings.Data.VolumeMusic);
        Assert.True(Settings.Data.PinnedStick);

        Go("click OptionsButton");
        Assert.Equal("ENGLISH", Text("Language"));
        // Reset applies the defaults 1, 0.7 and 1 and turns the pinned stick off, and these stay
        // after a restart.
        Go("click ResetButton");
        Play(3);
        Assert.Equal(new[] { 1f, 0.7f, 1f }, Sliders);
        Restart();
        Assert.Equal(new[] { 1f, 0.7f, 1f }, Sliders);
        Assert.False(Settings.Data.PinnedStick);
    }

    [Fact]
    public void NextLanguageAppliedReloadsTheMenuInItAndPrevWrapsBack()
    {
        Menu();
        // The language label changes at once, but menu texts stay in English until Apply reloads
        // the menu, which the three seconds of play allow.
        Go("click OptionsButton", "click NextLanguage");
        Assert.Equal("РУССКИЙ", Text("Language"));
        Assert.Equal("Tutorial", Text("TutorialButton"));
        Go("click ApplyButton");
        Play(3);
        Assert.Equal("Обучение", Text("TutorialButton"));
        Assert.Contains("УБЕЖИЩЕ", Text("Credits"));
        // Previous from Russian returns to English.
        Go("click OptionsButton", "click PrevLanguage");
        Assert.Equal("ENGLISH", Text("Language"));
    }

    [Fact]
    public void ScoresShowRecordsAchievementsScrollAndAMemory()
    {
        // The records give 3 wins and 1 loss for a 75% ratio, 5 expeditions with 2 lost for 3/5
        // successful, and 30 days over 4 survivals, 7.5, shown as 7.
        Write("profile.json", "{\"Records\":[{\"Key\":\"SurvivedSurvival\",\"Value\":3},{\"Key\":\"PerishedSurvival\",\"Value\":1},"
            + "{\"Key\":\"ExpeditionsUndertaken\",\"Value\":5},{\"Key\":\"ExpeditionsPerished\",\"Value\":2},{\"Key\":\"TotalSurvival\",\"Value\":30},"
            + "{\"Key\":\"SurvivalCount\",\"Value\":4}],\"Achievements\":[\"ACH_MUTANT\"]}");
        Menu();
        Go("click ScoresButton");
        string records = Text("Records");
        // Scavenge records that are missing from the profile count as 0.
        Assert.StartsWith("Scavenges survived: 0\n", records);
        Assert.Contains("\nSurvivals won: 3\nSurvivals lost: 1\nWin ratio (%): 75\nSuccessful expeditions: 3/5\nLost on expeditions: 2\n", records);
        Assert.EndsWith("\nAverage survival: 7 days\n", records);

        ScrollRect scroll = Find<ScrollRect>("AchievementScroll");
        Transform list = scroll.content;
        // Four achievement rows; only the second, ACH_MUTANT, is unlocked in the profile, so it
        // alone shows its own image and the others show the blocked one.
        Assert.Equal(new[] { "achiev_blocked", "achiev_mutant", "achiev_blocked", "achiev_blocked" },
            Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).Find("AchievementImage").GetComponent<Image>().sprite.name));
        Assert.Equal("Mutant", list.GetChild(1).Find("AchievementName").GetComponent<Wrapped>().text);
        // One step down gives 2/3, and a step down followed by a step up returns there.
        Go("click ScrollDown");
        Assert.Equal(2f / 3f, scroll.verticalNormalizedPosition, 4);
        Go("click ScrollDown", "click ScrollUp");
        Assert.Equal(2f / 3f, scroll.verticalNormalizedPosition, 4);
        // The family memory picture is one of three, chosen at random.
        Assert.Matches("^memory_[123]$", Find<Image>("FamilyMemory").sprite.name);
    }

    [Fact]
    public void RecordsOfAnEmptyProfileHaveNoRatioData()
    {
        Menu();
        Go("click ScoresButton");
        // With no survivals recorded, the ratio reads no data, expeditions read 0/0 and the
        // average is 0 days.
        Assert.Contains("\nWin ratio (%): no data\nSuccessful expeditions: 0/0\n", Text("Records"));
        Assert.EndsWith("\nAverage survival: 0 days\n", Text("Records"));
    }

    [Fact]
    public void ModeButtonSetsTheSetupAndDifficultyRecoloursAndRefills()
    {
        Menu();
        // Choosing survival sets the setup, shows survival's data block and the difficulty
        // buttons, and marks Normal in red as the starting difficulty.
        Go("click PlayButton", "click ClassicButton", "click SurvivalButton");
        Assert.Equal("survival", GameSessionData.Instance.Setup.name);
        Assert.Equal("Survival", Text("ModeTitle"));
        Assert.Equal("Start in the bunker with random family and supplies.", Text("ModeDescription"));
        Assert.Equal("icon_survival", Find<Image>("ModeImage").sprite.name);
        Assert.True(Active("SurvivalData") && Active("DifficultyButtons"));
        Assert.False(Active("FullData") || Active("ScavengeData") || Active("ScavengeChallengeData"));
        Assert.Equal(Color.red, Find<Wrapped>("NormalButton").color);
        Assert.Equal("2 - 4", Text("FamilyMembers"));

        // Easy sets the session difficulty, moves the red mark from Normal to Easy and refills the
        // data texts for that difficulty.
        Go("click EasyButton");
        Assert.Equal(EGameDifficulty.EASY, GameSessionData.Instance.Difficulty);
        Assert.Equal(Color.red, Find<Wrapped>("EasyButton").color);
        Assert.Equal(Color.black, Find<Wrapped>("NormalButton").color);
        Assert.Equal("4", Text("FamilyMembers"));
        Assert.Equal("4 - 6", Text("FoodCollected"));
        Assert.Equal("Low", Text("TroubleChance"));
    }

    [Fact]
    public void TutorialAndChallengesHideDifficultyButtonsAndAChallengeShowsItsItemsAndReward()
    {
        Menu();
        Go("click PlayButton", "click ClassicButton", "click TutorialButton");
        Assert.False(Active("DifficultyButtons") || Active("FullData") || Active("ScavengeData") || Active("SurvivalData"));
        // The tutorial shows no difficulty or data blocks, while a scavenge challenge shows its
        // items, its reward and the reward's icon.
        Go("key Escape", "key Escape", "click ChallengesButton", "click SortScavenge", "click Challenge1");
        Assert.Equal("Explorer", Text("ModeTitle"));
        Assert.False(Active("DifficultyButtons"));
        Assert.Equal(new[] { "icon_map", "icon_flashlight" }, Enumerable.Range(1, 6).Select(i => "ScavengeChallengeDataItem" + i)
            .Where(Active).Select(n => Find<Image>(n).sprite.name));
        Assert.Equal("Reward: BOW", Text("ScavengeChallengeDataReward"));
        Assert.Equal("icon_mom", Find<Image>("ScavengeChallengeDataRewardIcon1").sprite.name);

        // An unknown reward id leaves nothing after the reward prefix.
        GameSessionData.Instance.Setup.RewardId = "no_such_unlock";
        Go("key Escape", "click Challenge1");
        Assert.Equal("Reward: ", Text("ScavengeChallengeDataReward"));
    }

    [Fact]
    public void ChallengesFillTwelveSlotsNewestFirstWithRecordsAndPage()
    {
        Write("profile.json", Completed);
        Menu();
        Go("click PlayButton", "click ChallengesButton");
        // Newest first fills all twelve slots. The two completed challenges, in slots 9 and 10,
        // show their date and their record, as seconds with two decimals or as days, and
        // uncompleted slot 11 has no time.
        Assert.Equal(new[] { "Dry Spell", "Full Pack", "Lonely Dad", "Long Haul", "Lost and Found", "Radio Days", "Soup Run",
            "Empty Pantry", "Explorer", "Family Matters", "First Aid", "Sick Bay" }, Slots);
        Assert.Equal("05/03/2024", Text("Challenge9Date"));
        Assert.Equal("42.50 seconds", Text("Challenge9Time"));
        Assert.Equal("12 days", Text("Challenge10Time"));
        Assert.Equal("", Text("Challenge11Time"));
        Assert.False(Active("PrevPage"));

        // The second page holds the last two of the 14 challenges; its unused slots are empty and
        // not clickable, and there is no next page.
        Go("click NextPage");
        Assert.Equal(new[] { "Thirst", "Woodcutter", "", "", "", "", "", "", "", "", "", "" }, Slots);
        Assert.False(Find<Button>("Challenge12").interactable);
        Assert.False(Active("NextPage"));
        Go("click PrevPage");
        Assert.Equal("Dry Spell", Slots[0]);
        Assert.True(Active("NextPage"));
        Assert.False(Active("PrevPage"));

        // Only challenges newer than this version follow the page: nothing more to list.
        var challenges = (List<GameSetup>)Field(Find<ChallengePanel>("ChallengePanel"), "_challenges");
        // With those two set to version 2, no second page is offered, and the first twelve in
        // alphabetical order end with Soup Run.
        challenges.FindAll(c => c.name == "cha_thirst" || c.name == "cha_woodcutter").ForEach(c => c.Version = 2);
        Go("click SortAlphabetical");
        Assert.Equal("Soup Run", Slots[11]);
        Assert.False(Active("NextPage"));
    }

    [Fact]
    public void ChallengeSortsOrderAndFilterTheSlots()
    {
        Write("profile.json", Completed);
        Menu();
        // Completed puts the two completed challenges first, Explorer then Family Matters, ahead
        // of the rest.
        Go("click PlayButton", "click ChallengesButton", "click SortCompleted");
        Assert.Equal(new[] { "Explorer", "Family Matters", "Dry Spell" }, Slots.Take(3));
        // Uncompleted starts with Dry Spell and leaves out the completed Explorer.
        Go("click SortUncompleted");
        Assert.Equal("Dry Spell", Slots[0]);
        Assert.DoesNotContain("Explorer", Slots);
        Go("click SortAlphabetical");
        Assert.Equal(new[] { "Dry Spell", "Empty Pantry", "Explorer", "Family Matters", "First Aid" }, Slots.Take(5));
        // Scavenge keeps eight challenges and leaves the other slots empty and disabled; survival
        // keeps six.
        Go("click SortScavenge");
        Assert.Equal(new[] { "Explorer", "First Aid", "Full Pack", "Lost and Found", "Radio Days", "Soup Run", "Thirst", "Woodcutter",
            "", "", "", "" }, Slots);
        Assert.False(Find<Button>("Challenge9").interactable);
        Go("click SortSurvival");
        Assert.Equal(new[] { "Dry Spell", "Empty Pantry", "Family Matters", "Lonely Dad", "Long Haul", "Sick Bay", "" }, Slots.Take(7));

        // Paging keeps the filter: back from the newest's second page, scavenge challenges only.
        Go("click SortNewest", "click NextPage", "click SortScavenge");
        Assert.Equal(new[] { "Thirst", "Woodcutter", "" }, Slots.Take(3));
        Go("click PrevPage");
        Assert.Equal(new[] { "Explorer", "First Aid", "Full Pack", "Lost and Found", "Radio Days", "Soup Run", "Thirst", "Woodcutter",
            "", "", "", "" }, Slots);
    }

    [Fact]
    public void StartLoadsTheLevelWithTheDifficultysData()
    {
        Menu();
        // Start waits about two and a half seconds before the loading scene, sets the hard
        // full-game prepare and scavenge times to 10 and 50, and reaches the level five seconds
        // later.
        Go("click PlayButton", "click ClassicButton", "click FullButton", "click HardButton", "click StartButton");
        Assert.Equal("main_menu", Scene);
        Play(2.5f);
        Assert.Equal("loading", Scene);
        Assert.Equal(10, GameSessionData.Instance.PrepareTime);
        Assert.Equal(50, GameSessionData.Instance.ScavengeTime);
        Play(5);
        Assert.Equal("level_scavenge", Scene);
    }

    [Fact]
    public void ExtraInfoNeedsBothConsentsBeforeStarting()
    {
        Menu();
        Go("click PlayButton", "click ClassicButton", "click ScenarioButton", "click StartButton");
        Assert.True(Shown("ExtraInfoPanel"));
        Assert.StartsWith("<b>Before you start</b><br><b>This scenario records your choices.</b><br><br>Tick both", Text("ExtraInfo"));
        // With only the first consent ticked, confirming starts nothing; with both ticked, the
        // panel closes and survival loads.
        Go("click Consent1", "click ConfirmButton");
        Play(3.5f);
        Assert.Equal("main_menu", Scene);
        Go("click Consent2", "click ConfirmButton");
        Assert.False(Shown("ExtraInfoPanel"));
        Play(8);
        Assert.Equal("level_survival", Scene);
    }

    [Fact]
    public void SurvivalStartsWithStocksAndContinueLoadsItsSave()
    {
        Menu();
        // A fresh data folder has no save, so Continue starts disabled.
        Assert.False(Find<Button>("ContinueButton").interactable);
        Go("click PlayButton", "click ClassicButton", "click SurvivalButton", "click StartButton");
        Play(8);
        GameSessionData session = GameSessionData.Instance;
        Assert.Equal("level_survival", Scene);
        Assert.Equal("Events/Custom", session.CustomEventsPath);
        // Family and food are drawn at random, so only their ranges are checked.
        Assert.InRange(session.FamilyMembersCollected, 1, 3);
        Assert.InRange(session.FoodCollected, 2, 4);

        // Back at the menu, the survival save now enables Continue; continuing marks the session
        // ToLoad during loading and clears the mark once the level is up.
        Menu();
        Assert.True(Find<Button>("ContinueButton").interactable);
        Go("click ContinueButton");
        Play(2.5f);
        Assert.Equal("loading", Scene);
        Assert.True(session.ToLoad);
        Play(5);
        Assert.Equal("level_survival", Scene);
        Assert.False(session.ToLoad);
    }

    [Fact]
    public void ExitQuitsAfterTheFadeAndRecordsPlaytime()
    {
        Menu();
        Run("click ExitButton");
        // The fade takes about three seconds: there is no quit at 2.9 s, and quit has been
        // requested by 3.1 s.
        Play(2.9f);
        Assert.False(Engine.QuitRequested);
        Play(0.2f);
        Assert.True(Engine.QuitRequested);
        // The menu's 2 s plus 3.1 s of exit make at least 5 s of recorded playtime, read back
        // through a new profile, and no more than the game time.
        Assert.InRange(new PlayerProfile().GetRecord<float>("Playtime"), 5f, Time.time);
    }

    [Fact]
    public void ResetGoesBackToTheListWithTheSetupCleared()
    {
        Menu();
        // DifficultyBack returns to the list the mode came from and clears the setup and the
        // difficulty.
        Go("click PlayButton", "click ClassicButton", "click FullButton", "click DifficultyBack");
        Assert.True(Shown("GamePanel"));
        Assert.Null(GameSessionData.Instance.Setup);
        Assert.Equal(EGameDifficulty.NONE, GameSessionData.Instance.Difficulty);
        Go("key Escape", "click ChallengesButton", "click Challenge1", "click DifficultyBack");
        Assert.True(Shown("ChallengePanel"));
        Assert.Null(GameSessionData.Instance.Setup);
    }

    [Fact]
    public void RateOpensTheStore()
    {
        Menu();
        Go("click RateButton", "click RateNowButton");
        // Opening the store shows up in the output as an OpenURL line with the store link.
        Assert.Contains("OpenURL: market://details?id=", Output.ToString());
    }
}
