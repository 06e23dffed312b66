/*
 * Runs the shelter game. Start builds the item, character and ration managers and the survival
 * data, then either restores survival.sav or sets up day 1 from the session. Each NextDay resolves
 * the current event using the decision, chosen item or explorer read from the scene. It then
 * applies the rations, advances every character, writes the journal's status text, draws the next
 * event and saves, and either shows the new day or ends the game and loads the conclusion scene.
 * The Invoke methods raise named events for the tweens bound to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Assets.Scripts.Controllers;
using Loading;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The survival level: the family, its supplies and the day cycle. The journal's button calls
/// NextDay; the decision buttons call DecideYes/DecideNo.
/// </summary>
public class SurvivalControl : MonoBehaviour, IDestroyable
{
    public delegate void CustomAction();
    public delegate void DayEvent();

    public event DayEvent OnDayEndBegin;
    public event DayEvent OnDayStart;
    public event Action onDestroy;

    // Raised for the tweens bound to them by name (dfTweenEventBinding.StartEvent).
    public event DayEvent ShowJournal;
    public event DayEvent HideJournal;
    public event DayEvent ShowJournalTemp;
    public event DayEvent HideJournalTemp;
    public event DayEvent TimerFadeIn;
    public event DayEvent TimerFadeOut;
    public event DayEvent SceneFadeIn;
    public event DayEvent SceneFadeOut;

    private const string CONCLUSION_SCENE = "conclusion";
    /// <summary>
    /// FLY_CHANCE is a percentage: Random.Range(0, 100) &lt; 30 holds for 30 of the 100 values.
    /// DOODLE_CHANCE is passed to the GUI's doodle calls.
    /// </summary>
    private const int DOODLE_CHANCE = 50;
    private const int FLY_CHANCE = 30;

    [SerializeField]
    private SurvivalGUI _survivalGUI;

    private EventManager _eventManager;
    private CharacterManager _characterManager;
    private ItemManager _itemManager;
    private RationManager _rationManager;
    private SurvivalData _data;

    /// <summary>
    /// One-shot overrides for the sounds at the end and start of the day; PlayDaySound clears each
    /// one after a single use.
    /// </summary>
    private string _startDaySound;
    private string _endDaySound;
    /// <summary>
    /// 1 for yes, -1 for no, 0 for undecided; reset to 0 each time a day is shown.
    /// </summary>
    private int _decision;
    /// <summary>
    /// Set by EndGame; afterwards NextDay returns at once and Exit no longer saves.
    /// </summary>
    private bool _gameOver;
    private SurvivalInteractor _focusedInteractor;

    public SurvivalGUI TheSurvivalGUI { get { return _survivalGUI; } }
    public EventManager TheEventManager { get { return _eventManager; } }
    public CharacterManager TheCharacterManager { get { return _characterManager; } }
    public ItemManager TheItemManager { get { return _itemManager; } }
    public RationManager TheRationManager { get { return _rationManager; } }
    public SurvivalData Data { get { return _data; } }
    public bool ExitToMenu { get; set; }

    public static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "survival.sav"); }
    }

    /// <summary>Family members in the shelter: alive, not away, not gone.</summary>
    public int Headcount
    {
        get { return _characterManager.Characters.FindAll(InShelter).Count; }
    }

    public bool AnyoneAlive
    {
        get { return _characterManager.Characters.Exists(c => !c.Dead); }
    }

    private static bool InShelter(Character c)
    {
        return !c.Dead && !c.AwayOnExpedition && !c.Gone;
    }

    private void Start()
    {
        GameSessionData session = GameSessionData.Instance;
        session.CurrentGameStage = ECurrentGameStage.SURVIVAL;
        // The managers and the data are built before the game is loaded or started, since both
        // paths fill them.
        _itemManager = new ItemManager();
        _characterManager = new CharacterManager();
        _rationManager = new RationManager();
        _data = new SurvivalData(this);
        _survivalGUI.Initialize();

        if (session.ToLoad)
        {
            // Cleared before loading, so the next survival scene starts a new game unless the flag
            // is set again.
            session.ToLoad = false;
            Load();
        }
        else
        {
            StartGame(session);
        }
        // Runs for as long as this component lives.
        StartCoroutine(Blink());
    }

    private void OnDestroy()
    {
        if (onDestroy != null)
        {
            onDestroy();
        }
    }

    // Day 1: dad and as many of the others as the session collected, its supplies and its items: those
    // carried to the shelter by name, the rest at random.
    private void StartGame(GameSessionData session)
    {
        _eventManager = new EventManager();
        List<string> others = new List<string> { "mom", "son", "daughter" };
        List<string> inside = new List<string> { "dad" };
        // Others already carried to the shelter by name are counted first.
        inside.AddRange(session.ShelteredNames.FindAll(others.Contains));
        others.RemoveAll(inside.Contains);
        // i starts at the number of others already inside, so the loop tops them up to
        // FamilyMembersCollected. With mom carried and 2 collected, i starts at 1 and one of son
        // or daughter is added at random. The loop also stops when no others are left.
        for (int i = inside.Count - 1; i < session.FamilyMembersCollected && others.Count > 0; i++)
        {
            int k = Random.Range(0, others.Count);
            inside.Add(others[k]);
            others.RemoveAt(k);
        }
        // Every name gets a Character, inside or not, in CharacterNames order, which ShowDay's
        // indexing relies on.
        foreach (string name in EventManager.CharacterNames)
        {
            Character c = new Character(name, !inside.Contains(name), inside.Contains(name));
            _characterManager.Add(c);
            c.Initialize();
        }

        _rationManager.Food = session.FoodCollected;
        _rationManager.Water = session.WaterCollected;
        // Food and water are kept by the ration manager, not as items.
        List<string> pool = _itemManager.ItemNames.FindAll(n => n != "food" && n != "water");
        List<string> carried = session.ShelteredNames.FindAll(pool.Contains);
        carried.ForEach(n => _data.AddAvailableItem(n, 1));
        // Items carried by name count toward ItemsCollected. Each random pick is removed from the
        // pool, so this loop never draws it twice.
        for (int i = carried.Count; i < session.ItemsCollected && pool.Count > 0; i++)
        {
            int k = Random.Range(0, pool.Count);
            _data.AddAvailableItem(pool[k], 1);
            pool.RemoveAt(k);
        }

        _data.DaysSurvived = 1;
        _survivalGUI.ClearStatusText();
        _eventManager.GetStatusInfo(_survivalGUI.StatusText, new[] { "start" });
        BeginDay(_eventManager.SelectNextEvent(_data.DaysSurvived));
        // Saved at once, so day 1 can be resumed.
        Save();
    }

    /// <summary>
    /// Ends the day: the current event with the player's decision, the rations, the expedition,
    /// the characters' day, their status lines in the journal, the next event, the save; then the
    /// end of the game when nobody is left in the shelter (or the goal is reached), else the next day starts.
    /// </summary>
    public void NextDay()
    {
        // A click after the end does nothing, so EndGame cannot run twice.
        if (_gameOver)
        {
            return;
        }
        if (OnDayEndBegin != null)
        {
            OnDayEndBegin();
        }
        SurvivalGUI gui = _survivalGUI;
        ConclusionData conclusion = GameSessionData.Instance.Conclusion;
        List<Character> family = _characterManager.Characters;
        gui.FadeScene(false);
        gui.ClearStatusText();

        SurvivalEvent ev = _eventManager.CurrentEvent;
        Character explorer = null;
        if (ev != null)
        {
            // Read before the EventItem.Reset calls below.
            string itemUsed = ChosenItem();
            bool success = true;
            if (ev.ForceExpedition)
            {
                explorer = ChosenExplorer();
                // An expedition event succeeds only if someone was picked to go.
                success = explorer != null;
            }
            else if (ev.YesAndNoDecision)
            {
                // Undecided (0) counts as a failure and adds to neither tally.
                success = _decision > 0;
                conclusion.YesCount += _decision > 0 ? 1 : 0;
                conclusion.NoCount += _decision < 0 ? 1 : 0;
            }
            else if (ev.GetItems().Count > 0 || ev.FailEffects.Count > 0)
            {
                // An event with no decision fails unless an item averts its fail effects, also when the family owns none of those it offers.
                success = itemUsed != null;
            }
            _eventManager.ExecuteEvent(ev, _data.DaysSurvived, success, true, false, itemUsed);
            gui.ShowEventItemDecisionPanel(false, false, null, false, false);
            foreach (EventItem item in FindObjectsOfType<EventItem>())
            {
                item.Reset();
            }
            Character away = _eventManager.CurrentExpeditionChar;
            // Happens before the rations and the characters' update for the day.
            if (ev.ForceReturnFromExpedition && away != null)
            {
                away.ComeBackFromExpedition();
            }
        }

        // Rations are applied before the explorer leaves, so the explorer still counts as in the
        // shelter and eats or drinks tonight if chosen.
        _rationManager.Apply(family, _data);
        if (explorer != null)
        {
            // A positive CustomExpeditionTime fixes the length: 3 gives min = max = 3. Otherwise
            // the character manager's range is used.
            int min = ev.CustomExpeditionTime > 0 ? ev.CustomExpeditionTime : _characterManager.ExpeditionDaysMin;
            int max = ev.CustomExpeditionTime > 0 ? ev.CustomExpeditionTime : _characterManager.ExpeditionDaysMax;
            explorer.GoOnExpedition(min, max, ev.IgnoreExpeditionEvent, ev.IgnoreExpeditionRisks);
        }

        // Incremented before the characters' update, which receives the new day number.
        _data.DaysSurvived++;
        foreach (Character c in family)
        {
            bool back = false;
            // Update sets back when the character returns from an expedition today.
            c.Update(_data.DaysSurvived, _characterManager, ref back);
            if (back)
            {
                // Every piece the return adds to the shelter: the packed ones and the finds.
                int added = _data.ItemsAdded;
                c.ComeBackFromExpedition();
                conclusion.ItemsBroughtBack += _data.ItemsAdded - added;
            }
        }
        // DeadChanged marks a death that happened today; each such death makes everyone still in
        // the shelter react once.
        foreach (Character dead in family.FindAll(c => c.Dead && c.DeadChanged))
        {
            foreach (Character c in family.FindAll(InShelter))
            {
                c.ReactToDeath(dead);
            }
        }

        List<string> parameters = new List<string>();
        foreach (Character c in family)
        {
            // The living get status lines, and the dead only on the day they died.
            bool more = !c.Dead || c.DeadChanged;
            // GenerateStatusConfiguration fills the list after the name and returns true while
            // more lines remain. A list longer than the name alone becomes a journal entry
            // followed by two line breaks.
            while (more)
            {
                parameters.Clear();
                parameters.Add(c.Name);
                more = c.GenerateStatusConfiguration(parameters);
                if (parameters.Count > 1)
                {
                    _eventManager.GetStatusInfo(gui.StatusText, parameters.ToArray());
                    SurvivalGUI.AddLineBreak(gui.StatusText, 2);
                }
            }
        }
        // If no line was written, the journal gets the quiet status.
        if (gui.StatusText.Length == 0)
        {
            _eventManager.GetStatusInfo(gui.StatusText, new[] { "quiet" });
        }

        // The next event is drawn and shown before saving, so the save holds the new day.
        BeginDay(_eventManager.SelectNextEvent(_data.DaysSurvived));
        Save();
        PlayDaySound(ref _endDaySound, "DayEnd");
        // The end check comes after the save, and EndGame then deletes the file. The game ends
        // when nobody is in the shelter, even while someone is still away, or when the event
        // manager reports the goal.
        if (Headcount == 0 || _eventManager.GoalAchieved)
        {
            EndGame();
            return;
        }
        // The start sound and the fade-in play only when the game goes on.
        PlayDaySound(ref _startDaySound, "DayStart");
        gui.FadeScene(true);
        if (OnDayStart != null)
        {
            OnDayStart();
        }
    }

    // Shows a new day: the event's text, the status pages with their doodles and the day's panels.
    private void BeginDay(SurvivalEvent ev)
    {
        SurvivalGUI gui = _survivalGUI;
        // Setting Length to 0 empties the shared StringBuilder so it can be reused.
        gui.EventText.Length = 0;
        if (ev != null)
        {
            gui.EventText.Append(ev.GetRandomDescription());
        }
        gui.SetEventText(gui.EventText.ToString());
        // With no event, the doodle name is an empty string.
        gui.ShowEventDoodle(ev != null ? ev.GetRandomDoodle() : string.Empty);

        gui.SetStatusText(gui.StatusText.ToString());
        gui.ProcessStatusText3();
        gui.ScrollStatusPage(0, false, true);
        gui.ShowStatusDoodle3(DOODLE_CHANCE);
        gui.ShowStatusDoodleLong3(DOODLE_CHANCE);
        gui.EnableFly(Random.Range(0, 100) < FLY_CHANCE);
        ShowDay();
    }

    // The day's view, also after loading: title and timer, characters, items, decision, ration and expedition panels.
    private void ShowDay()
    {
        SurvivalGUI gui = _survivalGUI;
        gui.ShowActiveDoodles(0, 0);
        gui.DayText.Length = 0;
        // The localized srv_day text is used as a format string and filled with the day number.
        gui.DayText.AppendFormat(Settings.Data.LocalizationManager.GetValue("srv_day"), _data.DaysSurvived);
        gui.SetTitleText(gui.DayText.ToString());
        gui.ShowTimer(true);

        foreach (Character c in _characterManager.Characters)
        {
            c.Show();
        }
        foreach (string itemName in _itemManager.ItemNames)
        {
            _data.ShowItem(itemName);
        }

        SurvivalEvent ev = _eventManager.CurrentEvent;
        // Each day starts undecided, also after loading.
        _decision = 0;
        gui.ShowEventPanel(ev != null);
        gui.ShowEventYesNoDecisionPanel(ev != null && ev.YesAndNoDecision);
        gui.ShowEventExpeditionPanel(ev != null && ev.ForceExpedition, true, null);
        // The item panel shows only for events decided by an item, not by yes/no or by an
        // expedition.
        if (ev != null && !ev.YesAndNoDecision && !ev.ForceExpedition && ev.GetItems().Count > 0)
        {
            gui.PopulateEventItemPanel(ev.GetItems());
            gui.ShowEventItemDecisionPanel(true, false, null, false, false);
        }

        foreach (RationsCharacter r in FindObjectsOfType<RationsCharacter>())
        {
            r.Refresh();
        }
        gui.ShowRationPanel(true, _rationManager.FoodWithConsumption, _rationManager.WaterWithConsumption);

        // One expedition text per character. Characters[i] must match CharacterNames[i], which
        // holds because StartGame and Load add them in that order.
        string[] texts = new string[EventManager.CharacterNames.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            List<string> p = new List<string> { "expedition" };
            _characterManager.Characters[i].GenerateStatusConfigurationExpedition(p);
            gui.ExpeditionText.Length = 0;
            // A second entry of "null" means the character has no expedition text, so that text
            // stays empty.
            if (p[1] != "null")
            {
                _eventManager.GetStatusInfo(gui.ExpeditionText, p.ToArray());
            }
            texts[i] = gui.ExpeditionText.ToString();
        }
        gui.ClearExpeditionText();
        Character away = _eventManager.CurrentExpeditionChar;
        if (away != null)
        {
            _eventManager.GetStatusInfo(gui.ExpeditionText, new[] { "expedition", "away", away.Name });
        }
        // texts[3] is passed before texts[2].
        gui.SetExpeditionText(gui.ExpeditionText.ToString(), texts[0], texts[1], texts[3], texts[2]);
    }

    private string ChosenItem()
    {
        // The first chosen item found wins; FindObjectsOfType returns objects in no set order.
        foreach (EventItem item in FindObjectsOfType<EventItem>())
        {
            if (item.Chosen)
            {
                return item.ItemName;
            }
        }
        return null;
    }

    private Character ChosenExplorer()
    {
        // A character counts as picked when its panel holds a DecisionChar.
        foreach (ExpeditionCharacter c in FindObjectsOfType<ExpeditionCharacter>())
        {
            if (c.DecisionChar != null)
            {
                return c.DecisionChar;
            }
        }
        return null;
    }

    public void DecideYes()
    {
        Decide(1, "ButtonYes", "ButtonNo");
    }

    public void DecideNo()
    {
        Decide(-1, "ButtonNo", "ButtonYes");
    }

    // A second click on the same button takes the decision back.
    private void Decide(int decision, string chosen, string other)
    {
        // Clicking the current choice clears it: with _decision at 1, DecideYes gives 0 and
        // DecideNo gives -1.
        _decision = _decision == decision ? 0 : decision;
        // The chosen button is shown only while a decision stands; the other button is hidden.
        _survivalGUI.ShowControl(chosen, _decision != 0, 1f, 0.3f);
        _survivalGUI.ShowControl(other, false, 1f, 0.3f);
    }

    /// <summary>The journal's page button: the next status page (after the last, the first).</summary>
    public void FlipStatusPage()
    {
        SurvivalGUI gui = _survivalGUI;
        if (gui.CanFlipStatusPage)
        {
            // Wraps around: with 3 pages, page 2 goes to 0.
            gui.CurrentStatusPage = (gui.CurrentStatusPage + 1) % gui.StatusPages;
            gui.ScrollStatusPage(gui.CurrentlyUsedStatusLabel, true);
            gui.ShowActiveDoodles(gui.CurrentStatusPage, gui.CurrentlyUsedStatusLabel);
        }
    }

    /// <summary>Hides the journal to look around the shelter, or brings it back.</summary>
    public void ToggleJournal()
    {
        _survivalGUI.ShowJournalTemp(_survivalGUI.JournalHiddenTemp);
    }

    private void PlayDaySound(ref string sound, string defaultSound)
    {
        // An override set by SetStartDaySound or SetEndDaySound plays once, and then the default
        // returns.
        GlobalTools.PlaySound(string.IsNullOrEmpty(sound) ? defaultSound : sound);
        sound = null;
    }

    public void SetStartDaySound(string soundName)
    {
        _startDaySound = soundName;
    }

    public void SetEndDaySound(string soundName)
    {
        _endDaySound = soundName;
    }

    private void EndGame()
    {
        // Set first, so NextDay and Exit skip their work from here on.
        _gameOver = true;
        ConclusionData conclusion = GameSessionData.Instance.Conclusion;
        conclusion.DaysSurvived = _data.DaysSurvived;
        conclusion.GoalAchieved = _eventManager.GoalAchieved;
        conclusion.ControlCharsAlive = Headcount > 0;
        // True when someone is alive but nobody is in the shelter, so every survivor is away or
        // gone.
        conclusion.AbsenceFail = AnyoneAlive && Headcount == 0;
        conclusion.Resolution = conclusion.GoalAchieved ? EGameResolution.ARMY_RESCUE : EGameResolution.NONE;
        conclusion.SurvivedChars.Clear();
        foreach (Character c in _characterManager.Characters.FindAll(c => !c.Dead))
        {
            conclusion.SurvivedChars.Add(c.Name);
        }

        PlayerProfile profile = Settings.Data.PlayerProfile;
        profile.AddRecord("TotalSurvival", _data.DaysSurvived);
        profile.AddRecord("SurvivalCount", 1);
        profile.AddRecord(conclusion.ControlCharsAlive ? "SurvivedSurvival" : "PerishedSurvival", 1);
        // Adds only how far this run beats the stored record: a record of 10 and a run of 14 days
        // add 4; a record of 20 adds 0.
        profile.AddRecord("LongestSurvival", Mathf.Max(0, _data.DaysSurvived - profile.GetRecord<int>("LongestSurvival")));
        if (conclusion.GoalAchieved && GameSessionData.Instance.Setup.GameType == EGameType.CHALLENGE_SURVIVAL)
        {
            profile.CompleteChallenge(GameSessionData.Instance.Setup, _data.DaysSurvived);
        }

        // An ended game leaves no save to resume.
        File.Delete(SavePath);
        _survivalGUI.ShowEnd();
        // Loads the conclusion scene when the circle fade ends.
        StartCoroutine(GUIHelper.DoCircleFade(false, 1f, 1f, false, true, GoToConclusion));
    }

    private void GoToConclusion(bool fadeIn)
    {
        Loader.NextLevelName = CONCLUSION_SCENE;
        Loader.GoToLoading(false);
    }

    private void Save()
    {
        // The persistent data folder may not exist yet.
        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream file = File.Create(SavePath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            GameSessionData session = GameSessionData.Instance;
            // Load reads these values back in exactly this order and with these types, so any
            // change here must be made there too.
            bf.Serialize(file, (int)session.Setup.GameType);
            // A null is written as an empty string, so Load's string casts always read a string.
            bf.Serialize(file, session.Setup.SetupName ?? string.Empty);
            bf.Serialize(file, session.CustomEventsPath ?? string.Empty);
            bf.Serialize(file, session.Conclusion);
            bf.Serialize(file, _rationManager.Food);
            bf.Serialize(file, _rationManager.Water);
            _data.SaveGame(bf, file);
            _survivalGUI.SaveGame(bf, file);
            _eventManager.SaveGame(bf, file);
            foreach (Character c in _characterManager.Characters)
            {
                c.SaveGame(bf, file);
            }
        }
    }

    // The session (setup, events, conclusion) comes first: the events and characters need it.
    private void Load()
    {
        using (FileStream file = File.OpenRead(SavePath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            GameSessionData session = GameSessionData.Instance;
            // Stored as an int and cast back to the enum.
            EGameType type = (EGameType)(int)bf.Deserialize(file);
            string setupName = (string)bf.Deserialize(file);
            // A setup name that is not found leaves the session's current setup in place.
            GameSetup setup = Array.Find(GameSetup.LoadGameSetup(type), s => s.SetupName == setupName);
            if (setup != null)
            {
                session.Setup = setup;
            }
            session.CustomEventsPath = (string)bf.Deserialize(file);
            session.Conclusion = (ConclusionData)bf.Deserialize(file);
            _rationManager.Food = (float)bf.Deserialize(file);
            _rationManager.Water = (float)bf.Deserialize(file);
            _data.LoadGame(bf, file);
            _survivalGUI.LoadGame(bf, file);
            _eventManager = new EventManager();
            // The characters are recreated in CharacterNames order before their saved state is
            // read.
            foreach (string name in EventManager.CharacterNames)
            {
                _characterManager.Add(new Character(name, false, true));
            }
            _eventManager.LoadGame(bf, file);
            foreach (Character c in _characterManager.Characters)
            {
                c.LoadGame(bf, file);
            }
        }
        // Only the view is rebuilt here: no new event is drawn and the status text is not
        // regenerated.
        ShowDay();
    }

    public void Exit()
    {
        // Saving after the end would recreate the file that EndGame deleted.
        if (ExitToMenu && !_gameOver)
        {
            Save();
        }
        _survivalGUI.CleanUp();
    }

    public void ShowItem(string name, bool show, GameObject parent = null)
    {
        _survivalGUI.ShowItem(name, show, parent);
    }

    public void ShowItem(GameObject item, bool show)
    {
        _survivalGUI.ShowItem(item, show);
    }

    public void ShowTooltip(bool show, string title, string body)
    {
        _survivalGUI.ShowTooltip(show, title, body);
    }

    /// <summary>The pointer moved onto another interactor: the old tooltip goes.</summary>
    public void ReportInteractorFocus(SurvivalInteractor interactor)
    {
        // The tooltip is hidden only when focus moves to a different interactor, not when the same
        // one is reported again.
        if (interactor != _focusedInteractor)
        {
            _focusedInteractor = interactor;
            ShowTooltip(false, null, null);
        }
    }

    public void ToggleFan()
    {
        _survivalGUI.FanOn = !_survivalGUI.FanOn;
    }

    public void FlickerLightsGo()
    {
        StartCoroutine(FlickerLights());
    }

    // An even number of toggles: the lights end as they were.
    private IEnumerator FlickerLights()
    {
        // Six toggles 0.1 s apart take about 0.6 s.
        for (int i = 0; i < 6; i++)
        {
            _survivalGUI.ToggleLights();
            yield return new WaitForSeconds(0.1f);
        }
    }

    // Now and then someone in the shelter blinks.
    private IEnumerator Blink()
    {
        while (true)
        {
            // Waits 2 to 5 seconds and then picks any family member; if that person is not in the
            // shelter, nobody blinks this round.
            yield return new WaitForSeconds(Random.Range(2f, 5f));
            Character c = _characterManager.Characters[Random.Range(0, _characterManager.Characters.Count)];
            if (InShelter(c))
            {
                c.OpenEyelids(false);
                yield return new WaitForSeconds(0.2f);
                c.OpenEyelids(true);
            }
        }
    }

    private static void Raise(DayEvent e)
    {
        // An event with no subscribers is null.
        if (e != null)
        {
            e();
        }
    }

    public void InvokeShowJournal()
    {
        // The flag is set before the event is raised, so handlers see the new state.
        _survivalGUI.JournalHidden = false;
        Raise(ShowJournal);
    }

    public void InvokeHideJournal()
    {
        _survivalGUI.JournalHidden = true;
        Raise(HideJournal);
    }

    public void InvokeShowJournalTemp(CustomAction onDone)
    {
        Raise(ShowJournalTemp);
        // The GUI's transition runs as a coroutine of this component.
        StartCoroutine(_survivalGUI.TransitionJournalTemp(onDone));
    }

    public void InvokeHideJournalTemp(CustomAction onDone)
    {
        Raise(HideJournalTemp);
        StartCoroutine(_survivalGUI.TransitionJournalTemp(onDone));
    }

    public void InvokeTimerFadeIn()
    {
        Raise(TimerFadeIn);
    }

    public void InvokeTimerFadeOut()
    {
        Raise(TimerFadeOut);
    }

    public void InvokeSceneFadeIn()
    {
        Raise(SceneFadeIn);
    }

    public void InvokeSceneFadeOut()
    {
        Raise(SceneFadeOut);
    }
}
