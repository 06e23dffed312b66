/*
 * Keeps the player's lasting progress in profile.json under the persistent data path: numeric
 * records, achievements, unlocked rewards, each character's hat and completed challenges. The file
 * is read once when a PlayerProfile is made, and Save rewrites it whole after each change. Unlock
 * definitions come from Resources/Unlocks.json and achievement texts from the Achievements
 * TextCollection. An unlock counts as unlocked when its data says so or when its Id is in the
 * profile's Unlocks list, which CompleteChallenge fills from a challenge's RewardId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum EGameUnlockType
{
    HAT
}

/// <summary>
/// An unlockable (a hat) from Resources/Unlocks.json. Unlocked is true from the start when the
/// data says so, or once the profile has it.
/// </summary>
[Serializable]
public class GameUnlock
{
    public string Id;
    public string Name;
    public EGameUnlockType Type;
    public string[] Targets = new string[0];
    public List<KeyValueEntry> Parameters = new List<KeyValueEntry>();
    public bool Unlocked;

    public IEnumerable<string> GetTargets()
    {
        return Targets;
    }

    public string GetParameter(string key)
    {
        KeyValueEntry entry = Parameters.Find(p => p.Key == key);
        return entry == null ? null : entry.Value;
    }

    public bool GetParameterBool(string key, ref bool value)
    {
        bool parsed;
        // Leaves value untouched and returns false when the key is missing or its text is not true
        // or false, in any case.
        if (bool.TryParse(GetParameter(key), out parsed))
        {
            value = parsed;
            return true;
        }
        return false;
    }
}

[Serializable]
public class GameUnlockList
{
    public List<GameUnlock> Unlocks = new List<GameUnlock>();
}

[Serializable]
public class RecordEntry
{
    public string Key;
    public double Value;
}

[Serializable]
public class ChallengeEntry
{
    public string Name;
    public float Data;
    public string Timestamp;
}

[Serializable]
public class ProfileData
{
    public List<RecordEntry> Records = new List<RecordEntry>();
    public List<string> Achievements = new List<string>();
    public List<string> Unlocks = new List<string>();
    public List<KeyValueEntry> Hats = new List<KeyValueEntry>();
    public List<ChallengeEntry> Challenges = new List<ChallengeEntry>();
}

/// <summary>
/// Records, achievements, hats and challenge results, saved to profile.json after each change.
/// </summary>
public class PlayerProfile
{
    private readonly ProfileData _data;
    private readonly List<GameUnlock> _unlocks;

    public PlayerProfile()
    {
        // A missing file starts an empty profile; nothing is written until the first change.
        _data = File.Exists(FilePath) ? JsonUtility.FromJson<ProfileData>(File.ReadAllText(FilePath)) : new ProfileData();
        _unlocks = JsonUtility.FromJson<GameUnlockList>(Resources.Load<TextAsset>("Unlocks").text).Unlocks;
        Achievements = Resources.Load<TextCollection>("Achievements");
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "profile.json"); }
    }

    /// <summary>Entry Text = achievement id, Parameters = name, description, image, reward text.</summary>
    public TextCollection Achievements { get; private set; }

    private void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonUtility.ToJson(_data));
    }

    private RecordEntry Record(string key)
    {
        RecordEntry record = _data.Records.Find(r => r.Key == key);
        // A key not yet present gets a zero entry, added in memory only; the next Save writes it.
        if (record == null)
        {
            record = new RecordEntry { Key = key };
            _data.Records.Add(record);
        }
        return record;
    }

    public void AddRecord<T>(string key, T value)
    {
        Record(key).Value += Convert.ToDouble(value);
        Save();
    }

    public T GetRecord<T>(string key)
    {
        // Convert.ChangeType rounds to the nearest integer, with halves going to even: a stored
        // 2.5 read as int gives 2.
        return (T)Convert.ChangeType(Record(key).Value, typeof(T));
    }

    /// <summary>Bit k of a bit-field record is its decimal digit 10^k.</summary>
    public bool TestRecordBitfield(string key, int bit)
    {
        // Example: for record 101 and bit 2, 101 / 100 = 1 and 1 % 10 = 1, so the bit is set. For
        // bit 1, 101 / 10 = 10 and 10 % 10 = 0, so it is clear.
        return (long)Record(key).Value / (long)Math.Pow(10, bit) % 10 != 0;
    }

    public void AddRecordBitfield(string key, int bit)
    {
        // Adding 10^bit only when that digit is zero keeps each digit at 0 or 1; adding it a
        // second time would carry into the next bit.
        if (!TestRecordBitfield(key, bit))
        {
            AddRecord(key, Math.Pow(10, bit));
        }
    }

    public bool TestRecordBitfieldValue(string key, int value)
    {
        // Compares the whole truncated record against value, so it tests a full set of bits at
        // once: a record of 101 matches a value of 101.
        return (long)Record(key).Value == value;
    }

    public bool IsAchievementUnlocked(string achievementStringID)
    {
        return _data.Achievements.Contains(achievementStringID);
    }

    public void UnlockAchievement(string achievementId)
    {
        if (!IsAchievementUnlocked(achievementId))
        {
            _data.Achievements.Add(achievementId);
            Save();
            Debug.Log("[achievement] " + achievementId + " unlocked");
        }
    }

    /// <summary>
    /// Counts progress into the record (or sets it, when absolute) and unlocks the achievement
    /// once the record reaches the goal. Counting stops after the unlock unless keepCounting.
    /// </summary>
    public void ProgressAchievement(string achievementId, string recordKey, int progress, int goal, bool absolute, bool keepCounting)
    {
        // With keepCounting, the record keeps growing after the unlock, and UnlockAchievement
        // ignores the repeat.
        if (IsAchievementUnlocked(achievementId) && !keepCounting)
        {
            return;
        }
        if (absolute)
        {
            // Absolute mode sets the record to progress. Example: record 7, progress 3, goal 10.
            // Counting gives 10 and unlocks; absolute gives 3 and does not.
            Record(recordKey).Value = 0;
        }
        AddRecord(recordKey, progress);
        if (GetRecord<int>(recordKey) >= goal)
        {
            UnlockAchievement(achievementId);
        }
    }

    public void GetAchievementData(int id, bool localize, out string achievementStringID, out string achievementName,
        out string achievementDescription, out string achievementImagePath, out string achievementRewardText)
    {
        // id is an index into Entries, not the achievement's string id. Parameters must hold at
        // least four texts, and the image path is never localized.
        TextEntry entry = Achievements.Entries[id];
        string[] parameters = entry.Parameters;
        LocalizationManager texts = Settings.Data.LocalizationManager;
        achievementStringID = entry.Text;
        achievementName = localize ? texts.GetValue(parameters[0]) : parameters[0];
        achievementDescription = localize ? texts.GetValue(parameters[1]) : parameters[1];
        achievementImagePath = parameters[2];
        achievementRewardText = localize ? texts.GetValue(parameters[3]) : parameters[3];
    }

    public void GetUnlocks(EGameUnlockType type, string target, out GameUnlock[] unlocks)
    {
        // Targets match regardless of case.
        unlocks = FindUnlocks(u => u.Type == type &&
            Array.Exists(u.Targets, t => string.Equals(t, target, StringComparison.OrdinalIgnoreCase)));
    }

    public void GetUnlocks(string rewardId, out GameUnlock[] unlocks)
    {
        unlocks = FindUnlocks(u => u.Id == rewardId);
    }

    private GameUnlock[] FindUnlocks(Predicate<GameUnlock> match)
    {
        List<GameUnlock> found = _unlocks.FindAll(match);
        // Sets Unlocked on the shared GameUnlock objects and never clears it, so an unlock stays
        // set for this profile object.
        found.ForEach(u => u.Unlocked |= _data.Unlocks.Contains(u.Id));
        return found.ToArray();
    }

    public string GetCurrentHat(string characterName)
    {
        KeyValueEntry hat = _data.Hats.Find(h => h.Key == characterName);
        return hat == null ? null : hat.Value;
    }

    public void SetCurrentHat(string characterName, string hatId)
    {
        // Removing first keeps one hat entry per character.
        _data.Hats.RemoveAll(h => h.Key == characterName);
        _data.Hats.Add(new KeyValueEntry { Key = characterName, Value = hatId });
        Save();
    }

    public bool WasChallengeCompleted(string challengeName)
    {
        return _data.Challenges.Exists(c => c.Name == challengeName);
    }

    /// <summary>Records the challenge as completed with its seconds or days and today's date, and unlocks its reward.</summary>
    public void CompleteChallenge(GameSetup challenge, float data)
    {
        // Entries are keyed by the setup asset's name, so completing a challenge again replaces
        // its figure and date.
        _data.Challenges.RemoveAll(c => c.Name == challenge.name);
        // GetChallengeCompletionData parses this sortable pattern back with the same invariant
        // culture.
        _data.Challenges.Add(new ChallengeEntry { Name = challenge.name, Data = data, Timestamp = DateTime.Now.ToString("s", System.Globalization.CultureInfo.InvariantCulture) });
        // The reward Id is added only once, and a setup without a RewardId unlocks nothing.
        if (!string.IsNullOrEmpty(challenge.RewardId) && !_data.Unlocks.Contains(challenge.RewardId))
        {
            _data.Unlocks.Add(challenge.RewardId);
        }
        Save();
    }

    public void GetChallengeCompletionData(string challengeName, out float data, out DateTime timestamp)
    {
        ChallengeEntry entry = _data.Challenges.Find(c => c.Name == challengeName);
        data = entry == null ? 0f : entry.Data;
        // For a challenge never completed, data is 0 and the timestamp is the current time.
        timestamp = entry == null ? DateTime.Now : DateTime.Parse(entry.Timestamp, System.Globalization.CultureInfo.InvariantCulture);
    }
}
