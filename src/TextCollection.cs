using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TextEntry
{
    /// <summary>A localization key (or plain text).</summary>
    public string Text;
    public string[] Parameters = new string[0];
}

/// <summary>
/// Texts loaded from JSON: {"Entries":[{"Text":"key","Parameters":["a","b"]}, ...]}.
/// </summary>
public class TextCollection : ScriptableObject
{
    public List<TextEntry> Entries = new List<TextEntry>();

    public int Length
    {
        get { return Entries.Count; }
    }

    public TextEntry GetRandomText()
    {
        return Entries[UnityEngine.Random.Range(0, Entries.Count)];
    }

    /// <summary>
    /// The localized text of the first entry whose parameters are p0, p1 (when given) followed by
    /// entryParameters; empty when none matches.
    /// </summary>
    public string GetParametrisedEntry(string p0 = null, string p1 = null, string[] entryParameters = null)
    {
        List<string> wanted = new List<string>();
        if (p0 != null) wanted.Add(p0);
        if (p1 != null) wanted.Add(p1);
        if (entryParameters != null) wanted.AddRange(entryParameters);

        foreach (TextEntry entry in Entries)
        {
            if (Matches(entry.Parameters, wanted))
            {
                return Settings.Data.LocalizationManager.GetValue(entry.Text);
            }
        }
        return string.Empty;
    }

    private static bool Matches(string[] parameters, List<string> wanted)
    {
        if (parameters == null || parameters.Length != wanted.Count)
        {
            return false;
        }
        for (int i = 0; i < parameters.Length; i++)
        {
            if (!string.Equals(parameters[i], wanted[i], StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }
        return true;
    }
}
