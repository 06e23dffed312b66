/*
 * Keeps the state of one game across scene loads: the chosen setup and difficulty, the scavenge
 * times, what the scavenge brought to the shelter, and the figures for the conclusion screen. The
 * single instance is made on first use of Instance and survives scene changes. This lets the
 * scavenge level write results that the survival level and the conclusion read later. Reset
 * returns everything but Conclusion to the menu state; ClearConclusionData empties Conclusion.
 * While the instance lives, it also watches for the survival save file and raises on_can_be_loaded
 * when that file appears or goes away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UI;
using UnityEngine;

public class GameSessionData : MonoBehaviour
{
    private static GameSessionData _instance;

    public event Action<bool> on_can_be_loaded;

    /// <summary>
    /// Last value reported through on_can_be_loaded. It starts false, so the first Update that
    /// finds a save file raises the event with true.
    /// </summary>
    private bool _canBeLoaded;
    private bool _gotToBunker;

    public static GameSessionData Instance
    {
        get
        {
            // The Unity null test also catches an instance that was destroyed, so a fresh one is
            // made in its place.
            if (!_instance)
            {
                _instance = new GameObject("GameSessionData").AddComponent<GameSessionData>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public GameSetup Setup { get; set; }
    public EGameDifficulty Difficulty { get; set; }
    public string CustomEventsPath { get; set; }
    public bool ToLoad { get; set; }
    public ECurrentGameStage CurrentGameStage { get; set; }
    public ConclusionData Conclusion { get; set; } = new ConclusionData();

    public int PrepareTime { get; private set; }
    public int ScavengeTime { get; private set; }
    public bool UnlimitedSupplyDrops { get; private set; }
    public bool UnlimitedRandomItems { get; private set; }
    public int ItemsCollected { get; private set; }
    public int FamilyMembersCollected { get; private set; }
    public int WaterCollected { get; private set; }
    public int FoodCollected { get; private set; }
    // The family members and items (not food or water) carried to the shelter, by name.
    public List<string> ShelteredNames { get; set; } = new List<string>();

    // Games without a scavenge phase start in the bunker.
    public bool GotToBunker
    {
        // Setup may be null, for example after Reset, and then only the stored flag counts. For
        // SURVIVAL, CHALLENGE_SURVIVAL and SCENARIO setups this is always true.
        get { return _gotToBunker || (Setup && !Setup.IsScavengeGame()); }
        set { _gotToBunker = value; }
    }

    public bool CanBeLoaded
    {
        // Asks the file system on every read, and Update polls it each frame.
        get { return File.Exists(Path.Combine(Application.persistentDataPath, "survival.sav")); }
    }

    private void Update()
    {
        bool canBeLoaded = CanBeLoaded;
        if (canBeLoaded != _canBeLoaded)
        {
            _canBeLoaded = canBeLoaded;
            if (on_can_be_loaded != null)
            {
                on_can_be_loaded(canBeLoaded);
            }
        }
    }

    public SDifficultyData GetCurrentDifficulty()
    {
        // Requires Setup to be set. NONE falls through to the Normal data, as NORMAL does.
        switch (Difficulty)
        {
            case EGameDifficulty.EASY:
                return Setup.Difficulties.Easy;
            case EGameDifficulty.HARD:
                return Setup.Difficulties.Hard;
            default:
                return Setup.Difficulties.Normal;
        }
    }

    /// <summary>
    /// Zeroes here make GameFlow take both times from the current difficulty instead.
    /// </summary>
    public void SetScavengeData(int prepareTime, int scavengeTime)
    {
        PrepareTime = prepareTime;
        ScavengeTime = scavengeTime;
    }

    public void SetSurvivalData(bool unlimitedSupplyDrops, bool unlimitedRandomItems, int itemsCollected, int familyMembersCollected, int waterCollected, int foodCollected)
    {
        UnlimitedSupplyDrops = unlimitedSupplyDrops;
        UnlimitedRandomItems = unlimitedRandomItems;
        ItemsCollected = itemsCollected;
        FamilyMembersCollected = familyMembersCollected;
        WaterCollected = waterCollected;
        FoodCollected = foodCollected;
    }

    /// <summary>
    /// Leaves Conclusion as it is. ShelteredNames gets a new list rather than a cleared one, so a
    /// list handed out earlier keeps its contents.
    /// </summary>
    public void Reset()
    {
        Setup = null;
        Difficulty = EGameDifficulty.NONE;
        CustomEventsPath = null;
        ToLoad = false;
        GotToBunker = false;
        CurrentGameStage = ECurrentGameStage.MENU;
        SetScavengeData(0, 0);
        SetSurvivalData(false, false, 0, 0, 0, 0);
        ShelteredNames = new List<string>();
    }
}

[Serializable]
public class ConclusionData
{
    public int DaysSurvived, FoodConsumed, WaterConsumed, TimesDefendedBunker, YesCount, NoCount;
    public int ExpeditionCount, SuccessfulExpeditions, ItemsBroughtBack;
    public bool ControlCharsAlive, GoalAchieved, GoalFailed, AbsenceFail;
    public EGameResolution Resolution;
    public List<string> SurvivedChars = new List<string>();

    public void AddExpeditionCount(int count)
    {
        // Counts build up over a game until ClearConclusionData resets them.
        ExpeditionCount += count;
    }

    public void AddSuccessfulExpeditions(int count)
    {
        SuccessfulExpeditions += count;
    }

    public bool HasSurvived(string characterName)
    {
        // Exact, case-sensitive match on the name.
        return SurvivedChars.Contains(characterName);
    }

    public void ClearConclusionData()
    {
        DaysSurvived = FoodConsumed = WaterConsumed = TimesDefendedBunker = YesCount = NoCount = 0;
        ExpeditionCount = SuccessfulExpeditions = ItemsBroughtBack = 0;
        ControlCharsAlive = GoalAchieved = GoalFailed = AbsenceFail = false;
        Resolution = EGameResolution.NONE;
        // Clears the list in place, so the same list object stays in use.
        SurvivedChars.Clear();
    }
}

namespace UI
{
    public enum ECurrentGameStage
    {
        MENU,
        SCAVENGE,
        SURVIVAL,
        CONCLUSION
    }

    public enum EGameResolution
    {
        NONE,
        ARMY_RESCUE,
        RECONSTRUCTION,
        RAIDERS
    }
}
