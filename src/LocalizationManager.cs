using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class KeyValueEntry
{
    public string Key;
    public string Value;
}

[Serializable]
public class LocalizationTable
{
    public List<KeyValueEntry> Entries = new List<KeyValueEntry>();
}

/// <summary>
/// Strings of one language: every file in Resources/Localization/CODE, merged.
/// </summary>
public class LocalizationManager
{
    private const string Folder = "Localization";
    private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

    public bool IsAvailable { get; private set; }

    /// <summary>The codes of the languages that ship: the folders under Resources/Localization.</summary>
    public static List<string> Languages()
    {
        List<string> codes = new List<string>();
        foreach (string dir in Directory.GetDirectories(Path.Combine(Resources.Root, Folder)))
        {
            codes.Add(Path.GetFileName(dir));
        }
        codes.Sort(StringComparer.Ordinal);
        return codes;
    }

    public void Bind(string languageCode)
    {
        _values.Clear();
        foreach (TextAsset asset in Resources.LoadAll<TextAsset>(Folder + "/" + languageCode))
        {
            foreach (KeyValueEntry entry in JsonUtility.FromJson<LocalizationTable>(asset.text).Entries)
            {
                _values[entry.Key] = entry.Value;
            }
        }
        IsAvailable = true;
    }

    /// <summary>The text for the key, or the key itself when it is not one.</summary>
    public string GetValue(string key)
    {
        string value;
        if (key != null && _values.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }
}
