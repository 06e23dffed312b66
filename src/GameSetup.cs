/*
 * Describes the kinds of game and one playable setup, stored as ScriptableObject assets under
 * Resources/Setups/<game type>. A setup carries its texts, levels, reward and per-difficulty data.
 * GameSessionData picks the Easy, Normal or Hard block, and GameFlow reads the times and the
 * collect list from it. The Is... tests split game types into those with a scavenge phase and
 * those with a survival phase; TUTORIAL and FULL have both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public enum EGameType
{
    TUTORIAL,
    FULL,
    SCAVENGE,
    SURVIVAL,
    CHALLENGE_SCAVENGE,
    CHALLENGE_SURVIVAL,
    SCENARIO
}

public enum EGameDifficulty
{
    NONE,
    EASY,
    NORMAL,
    HARD
}

[Serializable]
public struct SIntRange
{
    public int Value1;
    public int Value2;

    public int Value
    {
        // Random.Range for ints leaves out its upper end, hence the +1: Value1 2 and Value2 4 give
        // 2, 3 or 4. Each read draws a new number.
        get { return Random.Range(Value1, Value2 + 1); }
    }
}

[Serializable]
public struct SDifficultyData
{
    public int PrepareTime;
    public int ScavengeTime;
    public SIntRange FamilyMembersCollected;
    public SIntRange ItemsCollected;
    public SIntRange FoodCollected;
    public SIntRange WaterCollected;
}

[Serializable]
public class DifficultySet
{
    public SDifficultyData Easy;
    public SDifficultyData Normal;
    public SDifficultyData Hard;
}

public class GameSetup : ScriptableObject
{
    public EGameType GameType;
    public string SetupName;
    public string SetupDescription;
    public List<string> SetupExtraInfo = new List<string>();
    public string ForcedLevelStem;
    public List<string> ScavengeLevelNames = new List<string>();
    public DifficultySet Difficulties = new DifficultySet();
    public string RewardId;
    public bool Enabled = true;
    public int Version;
    [SerializeField]
    private List<string> _collectItems = new List<string>();

    // The items to collect, as the item catalogue describes them.
    public List<GameObject> CollectItems
    {
        get
        {
            ItemManager items = new ItemManager();
            // Every read makes a new ItemManager, which reads Items.json again and creates new
            // template objects. Each name must be in the catalogue.
            return _collectItems.ConvertAll(name => items.GetItemTemplate(name).gameObject);
        }
    }

    public string GetRandomScavengeLevelName()
    {
        return ScavengeLevelNames.Count > 0 ? ScavengeLevelNames[Random.Range(0, ScavengeLevelNames.Count)] : null;
    }

    public bool IsThereExtraInfo()
    {
        return SetupExtraInfo.Count > 0;
    }

    public bool IsChallengeGame()
    {
        return GameType == EGameType.CHALLENGE_SCAVENGE || GameType == EGameType.CHALLENGE_SURVIVAL;
    }

    public bool IsScavengeGame()
    {
        return GameType == EGameType.TUTORIAL || GameType == EGameType.FULL || GameType == EGameType.SCAVENGE || GameType == EGameType.CHALLENGE_SCAVENGE;
    }

    public bool IsSurvivalGame()
    {
        return GameType != EGameType.SCAVENGE && GameType != EGameType.CHALLENGE_SCAVENGE;
    }

    public static GameSetup[] LoadGameSetup(EGameType gameType)
    {
        return Resources.LoadAll<GameSetup>("Setups/" + gameType);
    }
}
