/*
 * Runs the main menu scene: it switches between menu panels, mirrors stored settings into the
 * options controls, fills the records and credits text, and loads game setups into the challenge
 * list. Picking a mode stores the setup and difficulty in GameSessionData.Instance. StartGame,
 * ContinueGame or ExitGame later read that state, set _endAction and run the EndMenu coroutine,
 * which raises events, fades out and then loads a level or quits. The ambient animation and
 * static-sound coroutines loop only while _endAction is NONE, so any end action stops them. A
 * settings update only raises a flag; Update turns it into a delayed fade and a reload of the
 * active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;


using System.Text;

using Slider = UnityEngine.UI.Slider;
using Image = UnityEngine.UI.Image;
using Loading;
using Assets.GUI;
using Assets.GUI.MainMenu;

public class MenuControl : MonoBehaviour 
{
    #region DELEGATES
//Menu overall

    public delegate void End();
    /// <summary>
    /// Raised first by EndMenu, whatever the end action is.
    /// </summary>
    public event End EndMenuHandler;
    /// <summary>
    /// Raised by EndMenu only when the end action is neither CONTINUE_GAME nor EXIT_GAME.
    /// </summary>
    public event End StartGameHandler;
    //Buttons
    public event End HideButtons;
    /// <summary>
    /// HideButtons is raised by DoHideButtons on the continue path and directly by ShowCredits;
    /// ShowButtons is raised by DoShowButtons and HideCredits.
    /// </summary>
    public event End ShowButtons;
    public event End HideExtraInfo;
    /// <summary>
    /// ShowExtraInfo is raised by DoShowExtraInfo after the description label is filled;
    /// HideExtraInfo is raised by DoHideExtraInfo.
    /// </summary>
    public event End ShowExtraInfo;
    //
    public delegate void Reset();
    public event Reset ResetClassicGame;
    /// <summary>
    /// ResetGame raises exactly one of these, chosen by whether the current setup is a challenge
    /// type.
    /// </summary>
    public event Reset ResetChallengeGame;

    #endregion // delegates

    #region ENUMS

    /// <summary>
    /// SetCurrnetMenuPanel(int) casts plain ints from UI callbacks to this enum, so the declared
    /// order is the contract. For example, 2 is MENU_SETTINGS and 7 is Menu_CHALLENGE_MODE;
    /// reordering or inserting values changes what every such caller opens. A panel whose BackView
    /// is NONE is the root, and Back from it exits the game.
    /// </summary>
    public enum EMenuCurrentView
    {
        NONE,
        MENU,
        MENU_SETTINGS,
        MENU_ACHIEVEMENTS,
        MENU_CREDITS,
        MENU_DIFFICULTY,
        MENU_GAME_MODE,
        Menu_CHALLENGE_MODE,
        MENU_CLASSIC_MODE,
        MENU_RATE
    }

    /// <summary>
    /// NONE means the menu is still running. Any other value ends the animation and music loops and
    /// selects the final step of EndMenu.
    /// </summary>
    private enum EMenuEndAction
    {
        NONE,
        CONTINUE_GAME,
        START_GAME,
        EXIT_GAME,
    }
    
    #endregion // enums

    /// <summary>
    /// Inspector pairing of a game type with its setups; LoadGameListing adds each entry to _setups
    /// with Dictionary.Add. A type that repeats another entry, or repeats CHALLENGE_SCAVENGE,
    /// CHALLENGE_SURVIVAL or SCENARIO (already added from GameSetup.LoadGameSetup), makes Add
    /// throw.
    /// </summary>
    [System.Serializable]
    public class GameSetupByType
    {
        public EGameType EGameType;
        public GameSetup[] GameSetups;
    }

    #region CONST MEMBERS
    private const string MODE_BUTTON_STR = "ModeButton";
    private const string CHALLENGE_RECORD_STR = "{0} - {1} {2}";
    /// <summary>
    /// Passed with first slot index 0 when the challenge list is first populated in
    /// LoadGameListing.
    /// </summary>
    private const int CHALLENGE_SLOT_COUNT = 12;
    private const int CHALLENGE_DEAFULT_FIRST_SLOT_INDEX = 0;
    #endregion // const members

    #region PRIVATE MEMBERS
    #region ENUM
    /// <summary>
    /// Set by ExitGame, StartGame or ContinueGame. CheckBackButtton reads it so a second Back press
    /// during exit does not start another EndMenu, and ContinueGame reads it to ignore repeated
    /// presses.
    /// </summary>
    private EMenuEndAction _endAction;
    #endregion // enum

    #region SERIALIZABLE FIELDS
    [SerializeField]
    private GameSetupByType[] SetupsToLoad = null;
    [SerializeField]
    private string _gameLevel = string.Empty;
    [SerializeField] 
    private List<Image> _decors;
    [SerializeField] 
    private int _chanceToShowDecor = 15;
    [SerializeField]
    private SimpleAnimation[] _backAnimations;
    [SerializeField]
    private GameObject _errorMenu;

    //custom menu
    [SerializeField]
    private GamePanel _gamePanel;

    //main menu    
    [SerializeField]
    private DifficultyPanel _difficultyPanel;
    [SerializeField]
    private ButtonPanel _buttonPanel;
    [SerializeField]
    private ScorePanel _scorePanel;
    [SerializeField]
    private OptionsPanel _optionsPanel;
    [SerializeField]
    private CreditsPanel _creditsPanel;
    [SerializeField]
    private ChallengePanel _challengePanel;
    [SerializeField]
    private ExtraInfoPanel _extraInfoPanel;
    [SerializeField]
    private ModePanel _modePanel;
    [SerializeField]
    private RatePanel _ratePanel;

    /// <summary>
    /// Source of the per-difficulty stat strings; when it is null, GetDifficultyText yields empty
    /// strings and the stat fields are set blank.
    /// </summary>
    [SerializeField]
    private TextCollection _difficultyTexts;
    #endregion // serializable fields
    private int _challengeFirstSlotIndex = 0;

    /// <summary>
    /// Setups keyed by game type: three types are loaded through GameSetup.LoadGameSetup, and the
    /// rest come from SetupsToLoad.
    /// </summary>
    private Dictionary<EGameType, GameSetup[]> _setups = new Dictionary<EGameType, GameSetup[]>();
    [SerializeField]
    private string[] _creditsTexts;
    [SerializeField]
    EventSystem eventSystem;
    /// <summary>
    /// Slider values are pushed once, on the first Update, and never again during this scene.
    /// </summary>
    private bool _updateSliders = true;
    /// <summary>
    /// False until the first Update, so MajorButtonClick and MinorButtonClick stay silent for
    /// anything triggered during Awake and Start.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Set from the OnSettingsUpdated callback and consumed in Update, so the reload coroutine is
    /// started from this behaviour's own update loop.
    /// </summary>
    private bool _forceReload;
    /// <summary>
    /// Makes StartGame a two-step call for setups with extra info. The first call shows the info
    /// and sets this flag. ConfirmExtraInfo calls StartGame while the flag is still true, so the
    /// game starts, and DoHideExtraInfo then clears it.
    /// </summary>
    private bool _extraInfoShown;
    #endregion // private members

    #region PROPERTIES
    #region HANLDE BASIS
    /// <summary>
    /// Panel now on screen; its BackView decides where Back goes. Start sets it to the button panel
    /// before the first fade-in.
    /// </summary>
    private MenuPanel CurrentPanel
    {
        get;
        set;
    }

    #endregion
    #region OPTIONS
    /// <summary>
    /// This property and the ones below read and write Settings.Data directly and keep no copy
    /// here.
    /// </summary>
    public float ControlModeRotationSensitvity
    {
        get
        {
            return Settings.Data.ControlModeRotationSensitivity;
        }
        set
        {
            Settings.Data.ControlModeRotationSensitivity = value;
        }
    }
    public string CurrentResolution
    {
        get
        {
            return Settings.Data.CurrentResolution;
        }
    }

    public string CurrentLanguage
    {
        get
        {
            // Uses the current language id as a localization key and upper-cases the text it maps
            // to.
            return Settings.Data.LocalizationManager.GetValue(Settings.Data.CurrentLanguage).ToUpper();
        }
    }

    public float VolumeMusic
    {
        get
        {
            return Settings.Data.VolumeMusic;
        }
        set
        {
            Settings.Data.VolumeMusic = value;
        }
    }

    public float VolumeSfx
    {
        get
        {
            return Settings.Data.VolumeSfx;
        }
        set
        {
            Settings.Data.VolumeSfx = value;
        }
    }

    public bool PinnedStick
    {
        get
        {
            return Settings.Data.PinnedStick;
        }

        set
        {
            Settings.Data.PinnedStick = value;
        }
    }

    public bool RightPanelRotate
    {
        get
        {
            return Settings.Data.RightPanelRotate;
        }

        set
        {
            Settings.Data.RightPanelRotate = value;
        }
    }

    public bool SkipIntro
    {
        get
        {
            return Settings.Data.SkipIntro;
        }

        set
        {
            Settings.Data.SkipIntro = value;
        }
    }

    public bool DisableFlashes
    {
        get
        {
            return Settings.Data.DisableFlashes;
        }

        set
        {
            Settings.Data.DisableFlashes = value;
        }
    }

    public bool GameplayDataLogging
    {
        get
        {
            return Settings.Data.DataLogging;
        }

        set
        {
            Settings.Data.DataLogging = value;
        }
    }

    public bool ContinueEnabled
    {
        get
        {
            // Reads the flag each time from the session singleton rather than caching it.
            return GameSessionData.Instance.CanBeLoaded;
        }
    }

    public void AddOnCanBeLoaded(System.Action<bool> onCanBeLoaded)
    {
        // The handler is attached to the GameSessionData singleton, which keeps a reference to it
        // until RemoveOnCanBeLoaded detaches the same delegate.
        GameSessionData.Instance.on_can_be_loaded += onCanBeLoaded;
    }
    public void RemoveOnCanBeLoaded(System.Action<bool> onCanBeLoaded)
    {
        GameSessionData.Instance.on_can_be_loaded -= onCanBeLoaded;
    }
    #endregion
    #region SOUNDS
    public void MajorButtonClick()
    {
        // Skipped before the first Update; see _initialized.
        if (_initialized)
        {
            GlobalTools.PlaySound("MenuSelectMajor");
        }
    }
    /// <summary>
    /// Opens the platform achievements UI only for an authenticated user. Any exception is reported
    /// through ErrorReporter and logged, not rethrown, so the caller keeps running.
    /// </summary>
    public void ShowAchievementsIfIOSorAndroid()
    {
        try
        {
            if (SocialFacade.IsAuthenticated())
            {
                Social.ShowAchievementsUI();    
            }
        }
        catch (System.Exception e)
        {
            Assets.Scripts.Utils.ErrorReporter.I.SendRaport(e.Message, e.StackTrace);
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Same pattern as the achievements call, but opens the leaderboard UI.
    /// </summary>
    public void ShowLeaderboardIfIOSorAndroid()
    {
        try
        {
            if (SocialFacade.IsAuthenticated())
            {
                Social.ShowLeaderboardUI();
            }
        }
        catch (System.Exception e)
        {
            Assets.Scripts.Utils.ErrorReporter.I.SendRaport(e.Message, e.StackTrace);
            Debug.Log(e.Message);
        }
    }
    
    public void MinorButtonClick()
    {
        if (_initialized)
        {
            GlobalTools.PlaySound("MenuSelectMinor");
        }
    }
    #endregion // sounds

    #region PANELS

    public CreditsPanel CreditsPanel
    {
        get { return _creditsPanel; }
        set { this._creditsPanel = value; }
    }

    public ChallengePanel ChallengePanel
    {
        get { return _challengePanel; }
        set { this._challengePanel = value; }
    }

    #endregion // panels
    #endregion // properties

    #region INITIALIZATION
    private void Awake()
    {
    	// Music stays muted from Awake until ControlMusic, started in Start, unmutes it.
    	SoundManager.Instance.MuteMusic(true);
        _optionsPanel.VersionLabel.text = Settings.Version;
        // Runs in Awake, before Start loads achievements into the same panel.
        _scorePanel.ChooseMemory();
        
    }
    /// <summary>
    /// Order matters here. Localization is bound before InitializeCredits and CustomInitialize read
    /// localized or language-specific values, and the session is reset before setups are listed.
    /// CurrentPanel is set before ShowMenu fades in. LoadRecords does not depend on this order
    /// because it waits until localization reports it is available.
    /// </summary>
    void Start()
    {
        // From here on, any settings update schedules a reload of the whole scene through
        // ReloadMenu.
        Settings.Data.OnSettingsUpdated += this.ReloadMenu;
        Settings.Data.LocalizationManager.Bind(Settings.Data.CurrentLanguageCode);
        GameSessionData.Instance.Reset();
        ShowDecor();
        LoadGameListing();
        LoadAchievements();
        InitializeCredits();
        StartCoroutine(ControlAnimations());
        StartCoroutine(ControlMusic());
        StartCoroutine(LoadRecords());
        CustomInitialize();

		if (!eventSystem)
		{
			eventSystem = FindObjectOfType<EventSystem>();
        }
        CurrentPanel = _buttonPanel;
        _difficultyPanel.Set(this);
        _buttonPanel.Set(this);
        ShowMenu(true);
        GameSessionData.Instance.Conclusion.ClearConclusionData();
    }

    /// <summary>
    /// Passes the current language code to the button and difficulty panels.
    /// </summary>
    private void CustomInitialize()
    {
        _buttonPanel.LanguageCustomize(Settings.Data.CurrentLanguageCode);
        _difficultyPanel.LanguageCustomize(Settings.Data.CurrentLanguageCode);
    }

    #endregion // initialization

    #region UPDATE
    void Update()
    {
        // Set before the slider block, so from this frame on button sounds can play.
        _initialized = true;

        if (_updateSliders)
        {
            _updateSliders = false;
            _optionsPanel.SfxVolume.value = Settings.Data.VolumeSfx;
            _optionsPanel.MusicVolume.value = Settings.Data.VolumeMusic;
            _optionsPanel.RotationSensitive.value = Settings.Data.ControlModeRotationSensitivity;
        }

        if (_forceReload)
        {
            _forceReload = false;
            // Starts at most one reload per frame: the flag is cleared first, and
            // ReloadMenuDelayed also unsubscribes ReloadMenu.
            StartCoroutine(ReloadMenuDelayed());
        }

		// Unity reports the Android back button as Escape as well, so both go through this check.
		CheckBackButtton(Input.GetKeyDown(KeyCode.Escape));
    }
    
	/// <summary>
	/// Chooses the action from the current panel's BackView. NONE exits the game unless an exit is
	/// already running. Settings discards unapplied changes before leaving. Credits resets its
	/// scrolling animation so it restarts next time. Every other view just shows the panel given by
	/// BackView.
	/// </summary>
	private void CheckBackButtton(bool isKeyDown)
    {
        if (!isKeyDown)
        {
            return;
        }

        //don't allow to go back when transition screen occurs
        if (!eventSystem.enabled)
        {
            return;
        }

        switch (CurrentPanel.BackView)
        {
            case EMenuCurrentView.NONE:
                if (this._endAction != EMenuEndAction.EXIT_GAME)
                {
                    _buttonPanel.Hide();
                    this.ExitGame();
                }
                break;
            case EMenuCurrentView.MENU_SETTINGS:
                Settings.Data.RejectSettings();
                SetPreviousPanel();
                break;
            case EMenuCurrentView.MENU_CREDITS:
                CreditsPanel.SimpleAnimation._Reset();
                SetPreviousPanel();
                break;
            default:
            SetPreviousPanel();
                break;
        }
    }
    #endregion // UPDATE

    #region HANDLE PANELS
    /// <summary>
    /// Goes to whatever view the current panel names as its BackView.
    /// </summary>
    public void SetPreviousPanel()
    {
        SetCurrnetMenuPanel(CurrentPanel.BackView);
    }
    /// <summary>
    /// Entry point for UI callbacks that pass an int. For example, 1 becomes MENU and shows the
    /// button panel.
    /// </summary>
    public void SetCurrnetMenuPanel(int newPanel)
    {
        SetCurrnetMenuPanel((EMenuCurrentView) newPanel);
    }

    /// <summary>
    /// Does nothing when the target is already the current panel. Otherwise it hides the old panel,
    /// shows the new one and records the new one as current.
    /// </summary>
    private void SetCurrnetMenuPanel(EMenuCurrentView newPanel)
    {
        var newView = GetPanel(newPanel);
        if (newView != this.CurrentPanel)
        {
            ChangeView(newView, this.CurrentPanel);
            CurrentPanel = newView;
        }
    }

    /// <summary>
    /// One panel per view; NONE, and any value outside the enum, yields null.
    /// </summary>
    private MenuPanel GetPanel(EMenuCurrentView view)
    {
        switch (view)
        {
            case EMenuCurrentView.MENU:
                return _buttonPanel;
            case EMenuCurrentView.MENU_ACHIEVEMENTS:
                return _scorePanel;
            case EMenuCurrentView.Menu_CHALLENGE_MODE:
                return _challengePanel;
            case EMenuCurrentView.MENU_CREDITS:
                return _creditsPanel;
            case EMenuCurrentView.MENU_GAME_MODE:
                return _modePanel;
            case EMenuCurrentView.MENU_DIFFICULTY:
                return _difficultyPanel;
            case EMenuCurrentView.MENU_SETTINGS:
                return _optionsPanel;
            case EMenuCurrentView.MENU_CLASSIC_MODE:
                return _gamePanel;
            case EMenuCurrentView.MENU_RATE:
                return _ratePanel;
            default:
                break;
        }

        return null;
    }

    private void ChangeView(MenuPanel newView, MenuPanel oldView)
    {
        // The old panel is hidden before the new one is shown.
        oldView.Hide();
        newView.Show();
    }

    #endregion
    #region HANDLE RECORDS
    /// <summary>
    /// Polls every 0.5 s until localization is available, then rebuilds the records text from
    /// scratch. Each localized title is used as a format string that the profile values fill.
    /// AddRecord drops a line whose title or value is empty, so a missing localization key removes
    /// that stat.
    /// </summary>
    public IEnumerator LoadRecords()
    {
        if (_scorePanel != null)
        {
            while (!Settings.Data.LocalizationManager.IsAvailable)
            {
                yield return new WaitForSeconds(0.5f);
            }

            _scorePanel.RecordText.text = string.Empty;
            //all
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_survived_scavenge"), Settings.Data.PlayerProfile.GetRecord<int>("SurvivedScavenge").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_perished_scavenge"), Settings.Data.PlayerProfile.GetRecord<int>("PerishedScavenge").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_total_items_collected"), Settings.Data.PlayerProfile.GetRecord<int>("TotalItemsCollected").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_most_items_collected"), Settings.Data.PlayerProfile.GetRecord<int>("MostItemsCollected").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_total_survival"), Settings.Data.PlayerProfile.GetRecord<int>("TotalSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_longest_survival"), Settings.Data.PlayerProfile.GetRecord<int>("LongestSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_survived_survival"), Settings.Data.PlayerProfile.GetRecord<int>("SurvivedSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_perished_survival"), Settings.Data.PlayerProfile.GetRecord<int>("PerishedSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_win_loss_ratio"), GetRatio(Settings.Data.PlayerProfile.GetRecord<int>("SurvivedSurvival"), Settings.Data.PlayerProfile.GetRecord<int>("PerishedSurvival")));
            // Successful expeditions are undertaken minus perished. For 10 undertaken and 3
            // perished, the title format gets "7" and "10".
            int successfulExpeditions = Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsUndertaken") - Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsPerished");
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_expeditions_undertaken"), successfulExpeditions.ToString(), Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsUndertaken").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_expedition_perished"), Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsPerished").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_hunger_perished"), Settings.Data.PlayerProfile.GetRecord<int>("HungerPerished").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_thirst_perished"), Settings.Data.PlayerProfile.GetRecord<int>("ThirstPerished").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_sickness_perished"), Settings.Data.PlayerProfile.GetRecord<int>("SicknessPerished").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_injury_perished"), Settings.Data.PlayerProfile.GetRecord<int>("InjuryPerished").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_nuke_perished"), Settings.Data.PlayerProfile.GetRecord<int>("NukePerished").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_water_count"), Settings.Data.PlayerProfile.GetRecord<int>("WaterCount").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_soup_count"), Settings.Data.PlayerProfile.GetRecord<int>("SoupCount").ToString());
            int survivalTotal = Settings.Data.PlayerProfile.GetRecord<int>("TotalSurvival");
            int survivalCount = Settings.Data.PlayerProfile.GetRecord<int>("SurvivalCount");
            // Integer division truncates: a total of 250 over 4 survivals shows 62. A zero count
            // or a non-positive total shows 0.
            int avgSurvivalTime = survivalCount > 0 && survivalTotal > 0 ? survivalTotal / survivalCount : 0;
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_avg_survival"), avgSurvivalTime.ToString());
        }
    }

    /// <summary>
    /// Share of survived out of all finished survival games, as a percent with no decimals. For 3
    /// survived and 1 perished, the sum is 4 and the ratio 0.75, so it shows 75. With no games at
    /// all it returns the localized "no data" text.
    /// </summary>
    private string GetRatio(int survived, int perished)
    {
        float sum = survived + perished;
        if (Mathf.Approximately(sum, 0))
        {
            return Settings.Data.LocalizationManager.GetValue("menu_score_ratio_no_data");
        }
        float ratio = survived / sum;

        return (ratio * 100).ToString("0.");
    }

    /// <summary>
    /// The title is a format string with {0} and {1}. Nothing is added if the panel is missing or
    /// if any of the three strings is null or empty.
    /// </summary>
    private void AddRecord(string title, string value, string total)
    {
        if (_scorePanel != null )
        {
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(value) || string.IsNullOrEmpty(total))
            {
                return;
            }

            _scorePanel.RecordText.text += string.Format(title, value, total);
            _scorePanel.RecordText.text += '\n';
        }
    }

    /// <summary>
    /// Two-value form: the title gets only {0}, and the same empty checks apply.
    /// </summary>
    private void AddRecord(string title, string value)
    {
        if (_scorePanel != null)
        {
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(value))
            {
                return;
            }

            _scorePanel.RecordText.text += string.Format(title, value);
            _scorePanel.RecordText.text += '\n';
        }
    }

    #endregion // records
    #region HANDLE REST
    #region HANDLE ACHIEVEMENTS
/// <summary>
/// Asks the score panel to load each achievement by its index in the profile collection. With a
/// null collection nothing is loaded, but the position is still set.
/// </summary>
private void LoadAchievements()
    {
        TextCollection achievements = Settings.Data.PlayerProfile.Achievements;

        if (achievements != null)
        {
            for (int index = 0; index < achievements.Length; index++)
            {
                this._scorePanel.LoadAchievemnts(index);
            }
        }
        _scorePanel.SetAchievemntPosition(new Vector3(-300f, 380f));
    }
    #endregion // achievements
    #region HANDLE OPTIONS
    public void SetPreviewSfx()
    {
        // Applies the new SFX volume from Settings.Data after a 0.1 s wait rather than in the same
        // call.
        StartCoroutine(DoPreviewSfxChange());
    }

    public void SetPreviewMusic()
    {
        // Applies the new music volume from Settings.Data after a 0.1 s wait rather than in the
        // same call.
        StartCoroutine(DoPreviewMusicChange());
    }
    private IEnumerator DoPreviewSfxChange()
    {
        yield return new WaitForSeconds(0.1f);
        Settings.Data.SetSfxVolume();
    }

    private IEnumerator DoPreviewMusicChange()
    {
        yield return new WaitForSeconds(0.1f);
        Settings.Data.SetMusicVolume();
    }
    
    /// <summary>
    /// Subscribed to OnSettingsUpdated in Start. It only raises the flag; Update starts
    /// ReloadMenuDelayed.
    /// </summary>
    public void ReloadMenu()
    {
        _forceReload = true;
    }

    /// <summary>
    /// Unsubscribes first, so settings updates during the 0.5 s wait and the fade cannot schedule
    /// another reload. It then fades the menu out and passes the fade helper a callback that stops
    /// all sound and reloads the active scene by name.
    /// </summary>
    private IEnumerator ReloadMenuDelayed()
    {
        Settings.Data.OnSettingsUpdated -= this.ReloadMenu;
        yield return new WaitForSeconds(0.5f);
        ShowMenu(false, 0, () =>
        {
            SoundManager.Instance.Stop();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        });
    }
    #endregion // options
    #region HANDLE ANIMATIONS

    /// <summary>
    /// Float Random.Range, so at Time.time 100 with the defaults the result is somewhere from 112
    /// to 130 seconds.
    /// </summary>
    private float GetNextInterruptionTime(float min = 12, float max = 30)
    {
        return Time.time + Random.Range(min, max);
    }

    /// <summary>
    /// Checks every 0.5 s whether the random deadline has passed; if so, it sets a new deadline and
    /// animates one random background element. Int Random.Range(0, 2) gives 0 or 1. For 1 the
    /// element is set to zero rotation and hidden; for 0 it is turned 180 degrees on x and z and
    /// shown. The loop ends once _endAction is no longer NONE.
    /// </summary>
    private IEnumerator ControlAnimations()
    {
        float nextInterruption = GetNextInterruptionTime();

        while (_endAction == EMenuEndAction.NONE)
        {
            yield return new WaitForSeconds(0.5f);

            if(Time.time > nextInterruption)
            {
                nextInterruption = GetNextInterruptionTime();

                int anim_id = Random.Range(0, 2);
                bool invert = anim_id == 1;
                var toAnim = _backAnimations[Random.Range(0, _backAnimations.Length)];
				toAnim.transform.eulerAngles = invert ? Vector3.zero : new Vector3(180, 0, 180);
				switch (anim_id)
				{
					case 0:
                        toAnim.Show();
                        break;
                    case 1:
                        toAnim.Hide();
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Unmutes the music muted in Awake, then plays the "RadioStatic" sound at the same random 12
    /// to 30 second intervals until an end action is set.
    /// </summary>
    private IEnumerator ControlMusic()
    {
            
        SoundManager.Instance.MuteMusic(false);
        float nextInterruption = GetNextInterruptionTime();

        while (_endAction == EMenuEndAction.NONE)
        {
            yield return new WaitForSeconds(0.5f);

            if (Time.time > nextInterruption)
            {
                nextInterruption = GetNextInterruptionTime();
                GlobalTools.PlaySound("RadioStatic");
            }
        }
    }
    #endregion // animations

    /// <summary>
    /// Joins the localized credit fragments and turns "&lt;br&gt;" into newlines. The same text is
    /// formatted twice: the main label fills {0}, {1} and {2} with white, red and yellow, and the
    /// shadow label gets black for all three. That keeps both layers the same layout. Nothing
    /// changes when the key list is null or empty.
    /// </summary>
    void InitializeCredits()
    {
        if (_creditsTexts != null && _creditsTexts.Length > 0)
        {
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < _creditsTexts.Length; i++)
            {
                strBuilder.Append(Settings.Data.LocalizationManager.GetValue(_creditsTexts[i]));
            }

            string value = strBuilder.ToString();
            value = value.Replace("<br>", "\n");
            CreditsPanel.CreaditsText.text = string.Format(value, "white", "red", "yellow");
            CreditsPanel.CreaditsTextShadow.text = string.Format(value, "black", "black", "black");
        }
    }
    #region HANDLE SHOW DECOR
    /// <summary>
    /// Rolls each decor name at most once. After a decor with some name is active and enabled,
    /// later decors with that name are not rolled and keep their current active state. For example,
    /// with two images named alike and the first rolled on, the second is left as the scene has it.
    /// </summary>
    void ShowDecor()
    {
        if (_decors != null && _decors.Count > 0)
        {
            List<string> activeDecors = new List<string>();
            for (int i = 0; i < _decors.Count; i++)
            {
                if (activeDecors.FindIndex((x) => x == _decors[i].name) < 0)
                {
                    _decors[i].gameObject.SetActive(Random.Range(0, 100) <= _chanceToShowDecor);
                }

                // isActiveAndEnabled also depends on parent objects, so a decor set active under
                // an inactive parent does not count as shown.
                if (_decors[i].isActiveAndEnabled)
                {
                    activeDecors.Add(_decors[i].name);
                }
            }
        }
    }
    #endregion

    private void ShowGameSetup(GameSetup setup, dfButton control, dfPanel difficultyInfo)
    {
        // Stores the setup in the button's Tag only when both the button and the setup are
        // present.
        if (control != null && setup != null)
        {
            control.Tag = setup;
        }
    }
    #region HANDLE DIFFICULTY
    private string GetDifficultyText(string difficulty, string stat)
    {
        
        if (_difficultyTexts != null)
        {
            // Looks up the entry by difficulty string and stat name, such as "dmg" or "trouble",
            // given as parameters.
            return _difficultyTexts.GetParametrisedEntry(null, null, new [] {difficulty, stat});
        }

        return string.Empty;
    }

    /// <summary>
    /// Fills the full-game stats panel from GameSessionData's current difficulty, so Difficulty
    /// must be set first, as SetGameDifficulty does. Times go through the localized seconds
    /// template; the other fields come from the difficulty text collection.
    /// </summary>
    void SetFullGameDifficultyPanel(string currentDifficultyString)
	{
	    if(_difficultyPanel)
	    {
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("PrepTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().PrepareTime));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("RunTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().ScavengeTime.ToString()));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("ShelterStock", GetDifficultyText(currentDifficultyString, "shelterstock"));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("SuitcaseStock", GetDifficultyText(currentDifficultyString, "suitcasestock"));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("ExpSicknessChance", GetDifficultyText(currentDifficultyString, "expsick"));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("ExpInvDmgChance", GetDifficultyText(currentDifficultyString, "dmg"));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("ExpRaidersFollowChance", GetDifficultyText(currentDifficultyString, "raiders"));
	        _difficultyPanel.DifficultyDataPanelFull.SetValue("TroubleChance", GetDifficultyText(currentDifficultyString, "trouble"));
	    }
	}

    /// <summary>
    /// Scavenge mode only shows the preparation and run times.
    /// </summary>
    void SetScavengeGameDifficultyPanel(string currentDifficultyString)
    {
        if (_difficultyPanel)
        {
            _difficultyPanel.DifficultyDataPanelScavenge.SetValue("PrepTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().PrepareTime.ToString()));
            _difficultyPanel.DifficultyDataPanelScavenge.SetValue("RunTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().ScavengeTime.ToString()));
        }
    }

    /// <summary>
    /// A min/max range shows as "min - max", and equal bounds show the single Value. Family members
    /// are shown one higher than stored: a range of 1 to 2 shows "2 - 3". Food and water are shown
    /// as stored.
    /// </summary>
    void SetSurvivalGameDifficultyPanel(string currentDifficultyString)
    {
        if (_difficultyPanel)
        {
            string familyMembers = string.Empty;
            if (GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value1 == GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value2)
            {
                familyMembers = (GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value + 1).ToString();
            }
            else
            {
                familyMembers = string.Format("{0} - {1}", GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value1 + 1, GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value2 + 1);
            }

            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("FamilyMembers", familyMembers);
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ItemsCollected",  GetDifficultyText(currentDifficultyString, "shelterstock"));
            string food = string.Empty;
            if (GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value1 == GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value2)
            {
                food = GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value.ToString();
            }
            else
            {
                food = string.Format("{0} - {1}", GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value1, GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value2);
            }
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("FoodCollected",  food);
            string water = string.Empty;
            if (GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value1 == GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value2)
            {
                water = GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value.ToString();
            }
            else
            {
                water = string.Format("{0} - {1}", GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value1, GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value2);
            }
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("WaterCollected",  water);
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ExpSicknessChance",  GetDifficultyText(currentDifficultyString, "expsick"));
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ExpInvDmgChance",  GetDifficultyText(currentDifficultyString, "dmg"));
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ExpRaidersFollowChance",  GetDifficultyText(currentDifficultyString, "raiders"));
            _difficultyPanel.DifficultyDataPanelSurvival.SetValue("TroubleChance", GetDifficultyText(currentDifficultyString, "trouble"));
        }
    }

   
    /// <summary>
    /// Lists icon names of the setup's collectible items and the reward targets, each prefixed with
    /// "icon_". When targets exist, the "cha_reward_for" template is used; otherwise it is
    /// "cha_reward" with an empty target list. In both cases the first unlock's localized,
    /// upper-cased name fills {0} if there is an unlock.
    /// </summary>
    void SetScavengeChallengeGameDifficultyPanel()
    {
        List<string> items = new List<string>();
        //need to show items n game
        foreach (GameObject collectItem in GameSessionData.Instance.Setup.CollectItems)
        {
            Item item = collectItem.GetComponentInChildren<Item>();
            if (item)
            {
                items.Add(item.IconName);
            }
        }

        GameUnlock[] unlocks = null;
        bool has_reward = false;
        Settings.Data.PlayerProfile.GetUnlocks(GameSessionData.Instance.Setup.RewardId, out unlocks);
        List<string> targets = new List<string>();
        if (unlocks != null && unlocks.Length > 0)
        {
            for (int i = 0; i < unlocks.Length; i++)
            {
                targets.AddRange(unlocks[i].GetTargets());
            }
            has_reward = (targets != null && targets.Count > 0);
        }

		string cha_reward = has_reward ? "cha_reward_for" : "cha_reward";
		if (has_reward)
		{
			for (int i = 0; i < targets.Count; i++)
			{
				targets[i] = "icon_" + targets[i];
			}
		}
		else
		{
			targets.Clear();
		}

		_difficultyPanel.DifficultyDataPanelScavengeChallenge.SetChallenge(items, string.Format(Settings.Data.LocalizationManager.GetValue(cha_reward),
			unlocks != null && unlocks.Length > 0 ? Settings.Data.LocalizationManager.GetValue(unlocks[0].Name).ToUpper() : string.Empty), targets);
	}

	/// <summary>
	/// Stores the difficulty before the panels read it through GetCurrentDifficulty. The button
	/// panel returns the difficulty string used for text lookups. TUTORIAL, CHALLENGE_SURVIVAL and
	/// SCENARIO leave the stats panel as it was. A setup must already be in the session, as
	/// SelectGameType ensures.
	/// </summary>
	public void SetGameDifficulty(EGameDifficulty difficulty)
	{
		GameSessionData.Instance.Difficulty = difficulty;

        string currentDifficultyString = _difficultyPanel.SetDifficultyButtonsColor(difficulty);

		switch (GameSessionData.Instance.Setup.GameType)
		{
			case EGameType.FULL:
				SetFullGameDifficultyPanel(currentDifficultyString);
				break;
			case EGameType.SCAVENGE:
				SetScavengeGameDifficultyPanel(currentDifficultyString);
				break;
			case EGameType.SURVIVAL:
				SetSurvivalGameDifficultyPanel(currentDifficultyString);
				break;
            case EGameType.CHALLENGE_SCAVENGE:
                SetScavengeChallengeGameDifficultyPanel();
                break;
		}
	}
    #endregion // difficulty
    #region HANDLE CHALLENGE
    #region HANLDE GAMESETUPS
    /// <summary>
    /// Loads three types from GameSetup.LoadGameSetup and then the inspector entries, so a type in
    /// both makes Dictionary.Add throw. Setups of both challenge types are gathered in the
    /// dictionary's enumeration order and handed to the challenge panel, which lists them sorted
    /// newest first from slot 0 with 12 slots.
    /// </summary>
    private void LoadGameListing()
    {
        AddGameSetups(EGameType.CHALLENGE_SCAVENGE);
        AddGameSetups(EGameType.CHALLENGE_SURVIVAL);
        AddGameSetups(EGameType.SCENARIO);

        List<GameSetup> setups = new List<GameSetup>();
        for (int i = 0; i < SetupsToLoad.Length; i++)
        {
            _setups.Add(SetupsToLoad[i].EGameType, SetupsToLoad[i].GameSetups);
        }

        foreach (var key in _setups.Keys)
        {
            switch (key)
            {
                case EGameType.CHALLENGE_SURVIVAL:
                case  EGameType.CHALLENGE_SCAVENGE:
                    setups.AddRange(_setups[key]);
                    break;
            }
        }

        _challengePanel.Set(setups);
        this._challengePanel.PopulateChallenges(setups, EChallengeSort.NEWEST, CHALLENGE_DEAFULT_FIRST_SLOT_INDEX, CHALLENGE_SLOT_COUNT);
    }

    private void AddGameSetups(EGameType gameType)
    {
        // Dictionary.Add throws if this type was already added.
        _setups.Add(gameType, GameSetup.LoadGameSetup(gameType));
    }
    #endregion//gamesetups
    #endregion // challenge
    #region HANDLE MENU EXIT
    /// <summary>
    /// Show the menu.
    /// </summary>
    public void ShowMenu(bool show, float delay = 0f, System.Action onEnd = null)
    {
        // show picks a fade-in or fade-out over 1 s after the given delay; onEnd is handed to the
        // fade helper, which ReloadMenuDelayed relies on to reload the scene.
        StartCoroutine(GUIHelper.DoCircleFade(show, 1f, delay, false, true, null, show, onEnd));
    }

    /// <summary>
    /// Raises EndMenuHandler, then hides the buttons when continuing, or raises StartGameHandler
    /// for any end action other than exit or continue. It waits 1 s, fades the menu out and waits
    /// another 2 s before quitting, starting or continuing, so the whole exit takes about 3 s. With
    /// NONE it performs no final step.
    /// </summary>
    public IEnumerator EndMenu()
    {
        if(EndMenuHandler != null)
        {
            EndMenuHandler();
        }

        if (_endAction == EMenuEndAction.CONTINUE_GAME)
        {
            DoHideButtons();
        }
        else if (this._endAction != EMenuEndAction.EXIT_GAME)
        {
            if (StartGameHandler != null)
            {
                StartGameHandler();
            }
        }
        yield return new WaitForSeconds(1f);

        ShowMenu(false);

        yield return new WaitForSeconds(2f);

        switch (this._endAction)
        {
            case EMenuEndAction.EXIT_GAME:
                DoExitGame();
                break;

            case EMenuEndAction.START_GAME:
                DoStartGame();
                break;

            case EMenuEndAction.CONTINUE_GAME:
                DoContinueGame();
                break;
        }
    }

    #endregion

    #region EXTRA INFO
    /// <summary>
    /// Does nothing unless both consent toggles are on. StartGame runs while _extraInfoShown is
    /// still true, so it starts the game instead of showing the info again; then the panel is
    /// hidden and settings are applied.
    /// </summary>
    public void ConfirmExtraInfo()
    {
        if (_extraInfoPanel.ToggleConsent1.isOn && _extraInfoPanel.ToggleConsent2.isOn)
        {
            StartGame();
            DoHideExtraInfo();
            Settings.Data.ApplySettingsManually(false);
        }
    }

    /// <summary>
    /// The first two entries are bolded. Every entry ends with "&lt;br&gt;", and entries after the
    /// first get a second one. Three entries A, B and C give
    /// "&lt;b&gt;A&lt;/b&gt;&lt;br&gt;&lt;b&gt;B&lt;/b&gt;&lt;br&gt;&lt;br&gt;C&lt;br&gt;&lt;br&gt;".
    /// </summary>
    public void DoShowExtraInfo()
    {
        List<string> texts = GameSessionData.Instance.Setup.SetupExtraInfo;
        StringBuilder strBuilder = new StringBuilder();
        for (int i = 0; i < texts.Count; i++)
        {
            
            string text = Settings.Data.LocalizationManager.GetValue(texts[i]);
            if (i == 0 || i == 1)
            {
                strBuilder.Append("<b>");
            }
            strBuilder.Append(text);
            if (i == 0 || i == 1)
            {
                strBuilder.Append("</b>");
            }
            strBuilder.Append("<br>");
            if (i > 0)
            {
                strBuilder.Append("<br>");
            }
        }

        this._extraInfoPanel.DescriptionLabel.text = strBuilder.ToString();

        if (ShowExtraInfo != null)
        {
            ShowExtraInfo();
        }
        _extraInfoShown = true;
    }
    #endregion // extra info
    #region BUTTONS MENU

    /// <summary>
    /// Raises HideButtons only when it has subscribers.
    /// </summary>
    private void DoHideButtons()
    {
        if (HideButtons != null)
        {
            HideButtons();
        }
    }

    private void DoShowButtons()
    {
        // Raises ShowButtons only when it has subscribers.
        if (ShowButtons != null)
            ShowButtons();
    }
    #endregion // buttons menu

    #region HIDE EXTRA INFO
    /// <summary>
    /// Clears the flag so the next StartGame shows the extra info again before starting.
    /// </summary>
    public void DoHideExtraInfo()
    {
        if (HideExtraInfo != null)
        {
            HideExtraInfo();
        }
        _extraInfoShown = false;
    }
    #endregion
    #region HANDLE EXIT
    /// <summary>
    /// Has no guard of its own against repeated calls; CheckBackButtton checks _endAction before
    /// calling it.
    /// </summary>
    public void ExitGame()
    {
        _endAction = EMenuEndAction.EXIT_GAME;
        StartCoroutine(EndMenu());

    }

    /// <summary>
    /// Records Time.time, the seconds since startup, as "Playtime" after asking the application to
    /// quit.
    /// </summary>
    private void DoExitGame()
    {
        Application.Quit();
        Settings.Data.PlayerProfile.AddRecord("Playtime", Time.time);
    }
    /// <summary>
    /// Needs a current setup, which it reads to choose the reset event. Afterwards difficulty and
    /// setup are cleared, so SelectGameType must run again before StartGame.
    /// </summary>
    public void ResetGame()
    {
        if (GameSessionData.Instance.Setup.GameType == EGameType.CHALLENGE_SCAVENGE || GameSessionData.Instance.Setup.GameType == EGameType.CHALLENGE_SURVIVAL)
        {
            ResetChallengeGame();
        }
        else
        {
            ResetClassicGame();
        }
        GameSessionData.Instance.Difficulty = EGameDifficulty.NONE;
        GameSessionData.Instance.Setup = null;
    }
    #endregion // handle exit

    #region HANDLE GAME START

    /// <summary>
    /// Ignores a null button or a button without a setup. Otherwise it stores the setup, shows the
    /// difficulty panel for its type with the title and description (with "&lt;br&gt;" turned into
    /// newlines), and selects NORMAL, which also fills the stats panel.
    /// </summary>
    public void SelectGameType(GamePanelButton button)
    {
        if (button)
        {
            GameSetup setup = button.GameSetup;
            if (setup != null)
            {
                GameSessionData.Instance.Setup = setup;

                this.MinorButtonClick();
                _difficultyPanel.SetActive(setup.GameType);
                this._difficultyPanel.Set(button.GameModeTitle, Settings.Data.LocalizationManager.GetValue(setup.SetupDescription).Replace("<br>", "\n"), button.GameModeSprite);
                this.SetGameDifficulty(EGameDifficulty.NORMAL);
            }
        }
    }

    /// <summary>
    /// When the setup has extra info that is not on screen yet, it only shows it. Otherwise it runs
    /// the per-type setup, picks the level and ends the menu with START_GAME. The major click sound
    /// plays in both branches.
    /// </summary>
    public void StartGame()
    {
        if (GameSessionData.Instance.Setup.IsThereExtraInfo() && !_extraInfoShown)
        {
            DoShowExtraInfo();
        }
        else
        {
            switch (GameSessionData.Instance.Setup.GameType)
            {
                case EGameType.TUTORIAL:
                    // The tutorial sets its events path before its setup, and survival sets its
                    // path after its setup.
                    GameSessionData.Instance.CustomEventsPath = "Events/Tutorial";
                    InitializeTutorialGame();
                    break;
                case EGameType.FULL:
                    InitializeFullGame();
                    break;
                case EGameType.SCAVENGE:
                    InitializeScavengeGame();
                    break;
                case EGameType.SURVIVAL:
                    InitializeSurvivalGame();
                    GameSessionData.Instance.CustomEventsPath = "Events/Custom";
                    break;
                case EGameType.CHALLENGE_SCAVENGE:
                    InitializeChallengeScavengeGame();
                    break;
                case EGameType.CHALLENGE_SURVIVAL:
                    InitializeChallengeSurvivalGame();
                    break;
                case EGameType.SCENARIO:
                    InitializeScenarioGame();
                    break;
            }

            if (GameSessionData.Instance.Setup.IsScavengeGame())
            {
                // A random scavenge level replaces any forced level stem set above; a null name
                // keeps the previous _gameLevel.
                string levelName = GameSessionData.Instance.Setup.GetRandomScavengeLevelName();
                if (levelName != null)
                {
                    _gameLevel = levelName;
                }
            }

            _endAction = EMenuEndAction.START_GAME;
            StartCoroutine(EndMenu());
        }
        this.MajorButtonClick();
    }

    /// <summary>
    /// Uses the setup's ForcedLevelStem as the level only when the setup's type matches the one
    /// asked for.
    /// </summary>
    void InitializeGame(EGameType gameType)
	{
		var instance = GameSessionData.Instance;
		
		if(instance.Setup.GameType == gameType)
		{
			_gameLevel = instance.Setup.ForcedLevelStem;
		}
	}
	
	/// <summary>
	/// Copies the preparation and scavenge times of the chosen difficulty into the session; any
	/// other difficulty leaves them unchanged. It does not set _gameLevel, so the inspector value
	/// or a random scavenge level is used.
	/// </summary>
	void InitializeFullGame()
	{
		var instance = GameSessionData.Instance;
		
		if(instance.Setup.GameType == EGameType.FULL)
		{
			switch (instance.Difficulty)
			{
				case EGameDifficulty.EASY:
					instance.SetScavengeData(instance.Setup.Difficulties.Easy.PrepareTime, instance.Setup.Difficulties.Easy.ScavengeTime);
					break;
				case EGameDifficulty.NORMAL:
					instance.SetScavengeData(instance.Setup.Difficulties.Normal.PrepareTime, instance.Setup.Difficulties.Normal.ScavengeTime);
					break;
				case EGameDifficulty.HARD:
					instance.SetScavengeData(instance.Setup.Difficulties.Hard.PrepareTime, instance.Setup.Difficulties.Hard.ScavengeTime);
					break;
				default:
					break;
			}
		}
	}
	
	void InitializeTutorialGame()
	{
		InitializeGame(EGameType.TUTORIAL);
	}

    void InitializeChallengeScavengeGame()
    {
        InitializeGame(EGameType.CHALLENGE_SCAVENGE);
    }

    void InitializeChallengeSurvivalGame()
    {
        // Sets fixed survival data (false, true, and zeros) before taking the forced level.
        GameSessionData.Instance.SetSurvivalData(false, true, 0, 0, 0, 0);
        InitializeGame(EGameType.CHALLENGE_SURVIVAL);
    }

    void InitializeScenarioGame()
    {
        InitializeGame(EGameType.SCENARIO);
    }

	/// <summary>
	/// Same time copying as the full game, limited to SCAVENGE setups; the level again comes from
	/// the inspector or a random scavenge level.
	/// </summary>
	void InitializeScavengeGame()
	{
		var instance = GameSessionData.Instance;
		
		if(instance.Setup.GameType == EGameType.SCAVENGE)
		{
			switch (instance.Difficulty)
			{
				case EGameDifficulty.EASY:
					instance.SetScavengeData(instance.Setup.Difficulties.Easy.PrepareTime, instance.Setup.Difficulties.Easy.ScavengeTime);
					break;
				case EGameDifficulty.NORMAL:
					instance.SetScavengeData(instance.Setup.Difficulties.Normal.PrepareTime, instance.Setup.Difficulties.Normal.ScavengeTime);
					break;
				case EGameDifficulty.HARD:
					instance.SetScavengeData(instance.Setup.Difficulties.Hard.PrepareTime, instance.Setup.Difficulties.Hard.ScavengeTime);
					break;
				default:
					break;
			}
		}
	}
	
	/// <summary>
	/// Clamps each configured value into its Value1..Value2 range: a Value of 5 with range 1 to 3
	/// gives 3. Both unlimited flags are always true here.
	/// </summary>
	void InitializeSurvivalGame()
	{
        var instance = GameSessionData.Instance;
		if (instance.Setup.GameType == EGameType.SURVIVAL)
		{	
			bool unlimited_supplydrops = true;
			bool unlimited_randomitems = true;
			int itemsCollected = Mathf.Clamp( instance.GetCurrentDifficulty().ItemsCollected.Value, instance.GetCurrentDifficulty().ItemsCollected.Value1, instance.GetCurrentDifficulty().ItemsCollected.Value2) ;
			int familyMembersCollected = Mathf.Clamp(instance.GetCurrentDifficulty().FamilyMembersCollected.Value, instance.GetCurrentDifficulty().FamilyMembersCollected.Value1, instance.GetCurrentDifficulty().FamilyMembersCollected.Value2);
			int waterCollected = Mathf.Clamp(instance.GetCurrentDifficulty().WaterCollected.Value, instance.GetCurrentDifficulty().WaterCollected.Value1, instance.GetCurrentDifficulty().WaterCollected.Value2);
			int foodCollected = Mathf.Clamp(instance.GetCurrentDifficulty().FoodCollected.Value, instance.GetCurrentDifficulty().FoodCollected.Value1, instance.GetCurrentDifficulty().FoodCollected.Value2);
			GameSessionData.Instance.SetSurvivalData(unlimited_supplydrops, unlimited_randomitems, itemsCollected, familyMembersCollected, waterCollected, foodCollected);
			InitializeGame(EGameType.SURVIVAL);
		}
	}
	
	void DoStartGame()
	{
		// Uses whatever _gameLevel holds after StartGame's setup steps.
		Loader.NextLevelName = _gameLevel;
		Loader.GoToLoading();
	}

    /// <summary>
    /// Repeated calls are ignored once continuing. The level is fixed to "level_survival" whatever
    /// setup was chosen.
    /// </summary>
    public void ContinueGame()
    {
		if(_endAction != EMenuEndAction.CONTINUE_GAME)
		{
			_endAction = EMenuEndAction.CONTINUE_GAME;
			_gameLevel = "level_survival";
			StartCoroutine(EndMenu());
		}
    }

    void DoContinueGame()
    {
        // Flags the session with ToLoad before going to the loading scene with the fixed level.
        GameSessionData.Instance.ToLoad = true;
        Loader.NextLevelName = _gameLevel;
        Loader.GoToLoading();
    }
    #endregion // Start game
    #region HANDLE CREDITS
    public void ShowCredits()
    {
        // Raises the event directly, with no subscriber check.
        HideButtons();
    }

    private void HideCredits()
    {
        // Raises the event directly, with no subscriber check.
        ShowButtons();
    }
    #endregion // credits
    #region HANDLE SETTINGS
    public void ApplySettings()
    {
        // This and the methods below forward to Settings.Data. If it raises OnSettingsUpdated,
        // ReloadMenu schedules a reload of the menu scene.
        Settings.Data.ApplySettingsEnum();
    }

    public void RejectSettings()
    {
        Settings.Data.RejectSettings();
    }

    public void ResetSettings()
    {
        Settings.Data.ResetSettings();
    }

    public void NextLanguage()
    {
        Settings.Data.NextLanguage();
    }

    public void PrevLanguage()
    {
        Settings.Data.PrevLanguage();
    }
    #endregion // settings
    #endregion // rest
}
