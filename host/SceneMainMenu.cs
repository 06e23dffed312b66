using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.GUI;
using Assets.GUI.MainMenu;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using View = MenuControl.EMenuCurrentView;

public static partial class Scenes
{
    static void BuildMainMenu()
    {
        new MainMenuScene().Build();
    }

    /// <summary>
    /// The main menu: MenuControl with its panels. A panel is hidden at scale zero; its SimpleAnimation's
    /// show/hide tweens scale it up or down (half a second, input blocked meanwhile).
    /// </summary>
    class MainMenuScene
    {
        EventSystem events;
        MenuControl menu;
        Transform canvas;

        public void Build()
        {
            LocalizationManager loc = Settings.Data.LocalizationManager;
            // The scene's localized labels are read in the chosen language, also after a language change.
            loc.Bind(Settings.Data.CurrentLanguageCode);
            events = Kit.Add<EventSystem>("EventSystem");
            menu = Kit.Add<MenuControl>("MenuControl");
            canvas = Kit.Obj("Canvas").transform;

            List<Image> decors = new List<Image>();
            for (int i = 1; i <= 3; i++)
            {
                decors.Add(Kit.Add<Image>("Decor" + i, canvas));
            }
            SimpleAnimation[] backAnimations = new SimpleAnimation[2];
            for (int i = 0; i < backAnimations.Length; i++)
            {
                backAnimations[i] = Animate(Kit.Obj("BackAnimation" + (i + 1), canvas), "localPosition", new Vector3(0f, -300f), Vector3.zero, false);
            }

            ButtonPanel buttons = Panel<ButtonPanel>("ButtonPanel", true);
            Nav("PlayButton", buttons, "PLAY", View.MENU_GAME_MODE);
            Kit.Set(buttons, "_continueButton", Btn("ContinueButton", buttons, "CONTINUE", menu.MajorButtonClick, menu.ContinueGame));
            Button optionsButton = Nav("OptionsButton", buttons, "OPTIONS", View.MENU_SETTINGS);
            Nav("ScoresButton", buttons, "SCORES", View.MENU_ACHIEVEMENTS);
            Btn("CreditsButton", buttons, "CREDITS", menu.MinorButtonClick, menu.ShowCredits, () => menu.SetCurrnetMenuPanel((int)View.MENU_CREDITS));
            Nav("RateButton", buttons, "RATE US", View.MENU_RATE);
            Btn("ExitButton", buttons, "EXIT", menu.MajorButtonClick, menu.ExitGame);

            ModePanel mode = Panel<ModePanel>("ModePanel");
            Nav("ClassicButton", mode, "CLASSIC", View.MENU_CLASSIC_MODE);
            Nav("ChallengesButton", mode, "CHALLENGES", View.Menu_CHALLENGE_MODE);
            Back("ModeBack", mode);

            DifficultyPanel difficulty = Panel<DifficultyPanel>("DifficultyPanel");
            difficulty._gameModeTitleLabel = Label("ModeTitle", difficulty);
            Kit.Set(difficulty, "_gameModeImg", Kit.Add<Image>("ModeImage", difficulty));
            difficulty._gameModeDescriptionLabel = Label("ModeDescription", difficulty);
            DifficultyButtons levels = Kit.Add<DifficultyButtons>("DifficultyButtons", difficulty);
            foreach (string level in new[] { "easy", "normal", "hard" })
            {
                Button button = Btn(Title(level) + "Button", levels, level.ToUpper());
                Kit.Set(levels, level + "Button", button);
                Kit.Set(levels, level + "ButtonText", button.GetComponent<Wrapped>());
            }
            Kit.Set(difficulty, "_difficultyButtons", levels);
            string[] chances = { "ExpSicknessChance", "ExpInvDmgChance", "ExpRaidersFollowChance", "TroubleChance" };
            Kit.Set(difficulty, "_difficultyDataPanelFull", DataPanel("FullData", difficulty, new[] { "PrepTime", "RunTime", "ShelterStock", "SuitcaseStock" }.Concat(chances)));
            Kit.Set(difficulty, "_difficultyDataPanelScavenge", DataPanel("ScavengeData", difficulty, new[] { "PrepTime", "RunTime" }));
            Kit.Set(difficulty, "_difficultyDataPanelSurvival", DataPanel("SurvivalData", difficulty, new[] { "FamilyMembers", "ItemsCollected", "FoodCollected", "WaterCollected" }.Concat(chances)));
            Kit.Set(difficulty, "_difficultyDataPanelScavengeChallenge", ChallengeData("ScavengeChallengeData", difficulty));
            Kit.Set(difficulty, "_difficultyDataPanelSurvivalChallenge", ChallengeData("SurvivalChallengeData", difficulty));
            Kit.Set(difficulty, "_startButton", Btn("StartButton", difficulty, "START"));
            Kit.Set(difficulty, "_backButton", Btn("DifficultyBack", difficulty, "BACK", menu.MinorButtonClick, menu.ResetGame));

            GamePanel games = Panel<GamePanel>("GamePanel");
            foreach (EGameType type in new[] { EGameType.TUTORIAL, EGameType.FULL, EGameType.SCAVENGE, EGameType.SURVIVAL, EGameType.SCENARIO })
            {
                GameSetup setup = GameSetup.LoadGameSetup(type)[0];
                string name = type.ToString()[0] + type.ToString().Substring(1).ToLower();
                GamePanelButton game = GameButton<GamePanelButton>(name + "Button", games, difficulty, View.MENU_CLASSIC_MODE);
                game.gameModeTitleLabel.text = loc.GetValue(setup.SetupName);
                Kit.Set(game, "gameSetup", setup);
                game.gameObject.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("icon_" + type.ToString().ToLower());
            }
            Back("GameBack", games);

            ChallengePanel challenges = Panel<ChallengePanel>("ChallengePanel");
            Transform slots = Kit.Obj("Slots", challenges).transform;
            List<ChallengeGamePanelButton> slotButtons = new List<ChallengeGamePanelButton>();
            for (int i = 1; i <= 12; i++)
            {
                ChallengeGamePanelButton slot = GameButton<ChallengeGamePanelButton>("Challenge" + i, slots, difficulty, View.Menu_CHALLENGE_MODE);
                slot._recordDateLabel = Label(slot.name + "Date", slot);
                slot._recordTimeLabel = Label(slot.name + "Time", slot);
                slotButtons.Add(slot);
            }
            Kit.Set(challenges, "_buttons", slotButtons);
            Kit.Set(challenges, "_buttonsParent", slots);
            Button leaderboard = Btn("LeaderboardButton", challenges, "LEADERBOARD", menu.ShowLeaderboardIfIOSorAndroid);
            leaderboard.interactable = false;
            Kit.Set(challenges, "_scoreButton", leaderboard);
            Kit.Set(challenges, "_prevButtom", Btn("PrevPage", challenges, "<", menu.MinorButtonClick, challenges.PrevChallenges));
            Kit.Set(challenges, "_nextButton", Btn("NextPage", challenges, ">", menu.MinorButtonClick, challenges.NextChallenges));
            Btn("SortNewest", challenges, "NEWEST", menu.MinorButtonClick, challenges.PopulateChallengesNewest);
            Btn("SortCompleted", challenges, "COMPLETED", menu.MinorButtonClick, challenges.PopulateChallengesFinished);
            Btn("SortUncompleted", challenges, "UNCOMPLETED", menu.MinorButtonClick, challenges.PopulateChallengesUnfinished);
            Btn("SortAlphabetical", challenges, "A-Z", menu.MinorButtonClick, challenges.PopulateChallengesAlphabetical);
            Btn("SortScavenge", challenges, "SCAVENGE", menu.MinorButtonClick, challenges.PopulateChallengesScavenge);
            Btn("SortSurvival", challenges, "SURVIVAL", menu.MinorButtonClick, challenges.PopulateChallengesSurvival);
            Back("ChallengeBack", challenges);

            OptionsPanel options = Panel<OptionsPanel>("OptionsPanel");
            options._versionLabel = Label("Version", options);
            Kit.Set(options, "_musicVolume", Slide("MusicSlider", options, 0f, 1f, v => { menu.VolumeMusic = v; menu.SetPreviewMusic(); }));
            Kit.Set(options, "_sfxVlume", Slide("SfxSlider", options, 0f, 1f, v => { menu.VolumeSfx = v; menu.SetPreviewSfx(); }));
            Kit.Set(options, "_RotationSensitive", Slide("RotationSlider", options, 0.1f, 2f, v => menu.ControlModeRotationSensitvity = v));
            Check("PinnedStickToggle", options, "PINNED STICK", menu.PinnedStick, v => menu.PinnedStick = v);
            Check("RightPanelRotateToggle", options, "RIGHT PANEL ROTATES", menu.RightPanelRotate, v => menu.RightPanelRotate = v);
            Check("SkipIntroToggle", options, "SKIP INTRO", menu.SkipIntro, v => menu.SkipIntro = v);
            Check("DisableFlashesToggle", options, "DISABLE FLASHES", menu.DisableFlashes, v => menu.DisableFlashes = v);
            Check("DataLoggingToggle", options, "GAMEPLAY DATA LOGGING", menu.GameplayDataLogging, v => menu.GameplayDataLogging = v);
            Wrapped language = Label("Language", options, menu.CurrentLanguage);
            // The label shows the setting's language whenever the panel shows.
            optionsButton.onClick.AddListener(() => language.text = menu.CurrentLanguage);
            Btn("PrevLanguage", options, "<", menu.MinorButtonClick, menu.PrevLanguage, () => language.text = menu.CurrentLanguage);
            Btn("NextLanguage", options, ">", menu.MinorButtonClick, menu.NextLanguage, () => language.text = menu.CurrentLanguage);
            Btn("ApplyButton", options, "APPLY", menu.MinorButtonClick, menu.ApplySettings, menu.SetPreviousPanel);
            Btn("RejectButton", options, "CANCEL", menu.MinorButtonClick, menu.RejectSettings, menu.SetPreviousPanel);
            Btn("ResetButton", options, "DEFAULTS", menu.MinorButtonClick, menu.ResetSettings);

            ScorePanel scores = Panel<ScorePanel>("ScorePanel");
            scores._recordText = Label("Records", scores);
            Kit.Set(scores, "familyMemories", Kit.Add<Image>("FamilyMemory", scores));
            Kit.Set(scores, "familyMemoriesSpritesNames", new[] { "memory_1", "memory_2", "memory_3" });
            Kit.Set(scores, "familyMemoriesSpritesAtlas", new SpriteAtlas());
            ScrollRect scroll = Kit.Add<ScrollRect>("AchievementScroll", scores);
            scroll.content = Kit.Obj("AchievementList", scroll).AddComponent<RectTransform>();
            scroll.verticalNormalizedPosition = 1f;
            Kit.Set(scores, "_scrollRect", scroll);
            Kit.Set(scores, "achievemtnsParent", scroll.content);
            Achievement item = Engine.Prefab(Kit.Obj("Achievement")).AddComponent<Achievement>();
            item.RectTransform.sizeDelta = new Vector2(600f, 100f);
            item._nameLabel = Label("AchievementName", item);
            item._descriptionLabel = Label("AchievementDescription", item);
            Kit.Set(item, "_image", Kit.Add<Image>("AchievementImage", item));
            Kit.Set(scores, "_achievementPrefab", item);
            Kit.Set(scores, "buttonUp", Btn("ScrollUp", scores, "UP"));
            Kit.Set(scores, "buttonDown", Btn("ScrollDown", scores, "DOWN"));
            Btn("AchievementsButton", scores, "ACHIEVEMENTS", menu.ShowAchievementsIfIOSorAndroid);
            Back("ScoresBack", scores);

            CreditsPanel credits = Panel<CreditsPanel>("CreditsPanel");
            credits._creditsTextShadow = Label("CreditsShadow", credits);
            credits._creditsText = Label("Credits", credits);
            Back("CreditsBack", credits);

            RatePanel rate = Panel<RatePanel>("RatePanel");
            Label("RateText", rate, "ENJOYING THE GAME? RATE IT!");
            Btn("RateNowButton", rate, "RATE", menu.MinorButtonClick, rate.Rate);
            Back("RateBack", rate);

            ExtraInfoPanel extra = Panel<ExtraInfoPanel>("ExtraInfoPanel");
            extra._descriptionLabel = Label("ExtraInfo", extra);
            Kit.Set(extra, "_toggleConsent1", Check("Consent1", extra, "I AGREE", false, null));
            Kit.Set(extra, "_toggleConsent2", Check("Consent2", extra, "I AGREE", false, null));
            Btn("ConfirmButton", extra, "CONFIRM", menu.ConfirmExtraInfo);
            Btn("ExtraInfoBack", extra, "BACK", menu.MinorButtonClick, menu.DoHideExtraInfo);

            CircleFader fader = Kit.Add<CircleFader>("CircleFader", canvas);
            Kit.Set(fader, "_image", fader.GetComponent<Image>());
            Kit.Set(fader, "_eventSystem", events);
            Kit.Set(fader, "circleFaderMaterialShader", Shader.Find("CircleFader"));

            Kit.Set(menu, "SetupsToLoad", new[] { EGameType.TUTORIAL, EGameType.FULL, EGameType.SCAVENGE, EGameType.SURVIVAL }
                .Select(t => new MenuControl.GameSetupByType { EGameType = t, GameSetups = GameSetup.LoadGameSetup(t) }).ToArray());
            Kit.Set(menu, "_decors", decors);
            Kit.Set(menu, "_backAnimations", backAnimations);
            Kit.Set(menu, "_gamePanel", games);
            Kit.Set(menu, "_difficultyPanel", difficulty);
            Kit.Set(menu, "_buttonPanel", buttons);
            Kit.Set(menu, "_scorePanel", scores);
            Kit.Set(menu, "_optionsPanel", options);
            Kit.Set(menu, "_creditsPanel", credits);
            Kit.Set(menu, "_challengePanel", challenges);
            Kit.Set(menu, "_extraInfoPanel", extra);
            Kit.Set(menu, "_modePanel", mode);
            Kit.Set(menu, "_ratePanel", rate);
            Kit.Set(menu, "_difficultyTexts", Resources.Load<TextCollection>("Texts/difficulty"));
            Kit.Set(menu, "_creditsTexts", new[] { "credits_title", "credits_team", "credits_thanks" });
            Kit.Set(menu, "eventSystem", events);
        }

        T Panel<T>(string name, bool showOnStart = false) where T : MenuPanel
        {
            GameObject go = Kit.Obj(name, canvas);
            go.transform.localScale = Vector3.zero;
            SimpleAnimation animation = Animate(go, "localScale", Vector3.zero, Vector3.one, true);
            Kit.Set(animation, "showOnStart", showOnStart);
            return Kit.Set(go.AddComponent<T>(), "_simpleAnimation", animation);
        }

        SimpleAnimation Animate(GameObject go, string property, Vector3 hidden, Vector3 shown, bool blocksInput)
        {
            SimpleAnimation animation = Kit.Set(Kit.Set(go.AddComponent<SimpleAnimation>(), "show", Tween(go, property, hidden, shown)), "hide", Tween(go, property, shown, hidden));
            Kit.Set(animation, "disableEventSystemOnPlay", blocksInput);
            return Kit.Set(animation, "eventSystem", events);
        }

        static dfTweenVector3 Tween(GameObject go, string property, Vector3 from, Vector3 to)
        {
            dfTweenVector3 tween = go.AddComponent<dfTweenVector3>();
            tween.Target = go.transform;
            tween.PropertyName = property;
            tween.StartValue = from;
            tween.EndValue = to;
            tween.Length = 0.5f;
            return tween;
        }

        static Wrapped Label(string name, Component parent, string text = "")
        {
            Wrapped label = Kit.Add<Wrapped>(name, parent);
            label.text = text;
            return label;
        }

        // A button with its text on it, recoloured by TextColor while pressed.
        static Button Btn(string name, Component parent, string text, params UnityAction[] calls)
        {
            Button button = Kit.Button(name, parent);
            foreach (UnityAction call in calls)
            {
                button.onClick.AddListener(call);
            }
            Wrapped label = button.gameObject.AddComponent<Wrapped>();
            label.text = text;
            Kit.Set(button.gameObject.AddComponent<TextColor>(), "_button", button)._text = label;
            return button;
        }

        Button Nav(string name, Component parent, string text, View view)
        {
            return Btn(name, parent, text, menu.MinorButtonClick, () => menu.SetCurrnetMenuPanel((int)view));
        }

        Button Back(string name, Component parent)
        {
            return Btn(name, parent, "BACK", menu.MinorButtonClick, menu.SetPreviousPanel);
        }

        // A game choice: SelectGameType is wired by the button itself; the inspector adds the difficulty view.
        T GameButton<T>(string name, Component parent, DifficultyPanel difficulty, View backView) where T : GamePanelButton
        {
            Button button = Btn(name, parent, "", () => difficulty.SetBackView((int)backView), () => menu.SetCurrnetMenuPanel((int)View.MENU_DIFFICULTY));
            T game = button.gameObject.AddComponent<T>();
            game.gameModeTitleLabel = button.GetComponent<Wrapped>();
            Kit.Set(game, "menuControl", menu);
            Kit.Set(game, "button", button);
            return Kit.Set(game, "gameModeImage", Kit.Add<Image>(name + "Icon", game));
        }

        // 100 pixels wide: a drag by DX moves the value by DX percent of its range.
        static Slider Slide(string name, Component parent, float min, float max, UnityAction<float> onChange)
        {
            Slider slider = Kit.Add<Slider>(name, parent);
            slider.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 20f);
            slider.minValue = min;
            slider.maxValue = max;
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        static Toggle Check(string name, Component parent, string text, bool on, UnityAction<bool> onChange)
        {
            Toggle toggle = Kit.Add<Toggle>(name, parent);
            toggle.isOn = on;
            if (onChange != null)
            {
                toggle.onValueChanged.AddListener(onChange);
            }
            toggle.gameObject.AddComponent<Wrapped>().text = text;
            return toggle;
        }

        // One DifficultyData per key, named by it, showing its value; its label spells the key out.
        static DifficultyDataPanel DataPanel(string name, Component parent, IEnumerable<string> keys)
        {
            DifficultyDataPanel panel = Kit.Add<DifficultyDataPanel>(name, parent);
            List<DifficultyData> data = new List<DifficultyData>();
            foreach (string key in keys)
            {
                DifficultyData entry = Kit.Add<DifficultyData>(key, panel);
                entry.value = entry.gameObject.AddComponent<Wrapped>();
                entry.label = Label(key + "Label", entry, Regex.Replace(key, "\\B[A-Z]", " $0").ToUpper());
                data.Add(entry);
            }
            return Kit.Set(panel, "_difficultyData", data);
        }

        static ChallengeDifficultyDataPanel ChallengeData(string name, Component parent)
        {
            ChallengeDifficultyDataPanel panel = Kit.Add<ChallengeDifficultyDataPanel>(name, parent);
            panel._rewardLabel = Label(name + "Reward", panel);
            Kit.Set(panel, "_itemImages", Enumerable.Range(1, 6).Select(i => Kit.Add<Image>(name + "Item" + i, panel)).ToList());
            return Kit.Set(panel, "_rewardImages", Enumerable.Range(1, 3).Select(i => Kit.Add<Image>(name + "RewardIcon" + i, panel)).ToList());
        }
    }
}
