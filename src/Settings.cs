/*
 * Holds the game's options in two copies: the applied values, loaded from and written to
 * settings.json in the persistent data path, and the pending values that the properties read and
 * write. The static Settings.Data creates one SettingsData on first use, and that object also owns
 * the localization binding and the player profile. Applying copies pending over applied, saves the
 * file and pushes both volumes to SoundManager. Rejecting copies applied back over pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Settings
{
    /// <summary>
    /// Built on the first read of Data, so the settings file is read at that moment and not
    /// earlier.
    /// </summary>
    private static SettingsData _data;

    public static string Version { get { return "1.0"; } }

    public static int VersionId { get { return 1; } }

    public static SettingsData Data
    {
        get
        {
            if (_data == null)
            {
                _data = new SettingsData();
            }
            return _data;
        }
    }
}

[Serializable]
public class SettingsValues
{
    public float VolumeSfx = 1f;
    public float VolumeMusic = 0.7f;
    public float ControlModeRotationSensitivity = 1f;
    public bool PinnedStick;
    public bool RightPanelRotate;
    public bool SkipIntro;
    public bool DisableFlashes;
    public bool DataLogging = true;
    public string Language = "EN";

    /// <summary>
    /// MemberwiseClone is enough here: every field is a value type or a string, which cannot be
    /// changed in place, so the copy shares no mutable state with its source.
    /// </summary>
    public SettingsValues Copy()
    {
        return (SettingsValues)MemberwiseClone();
    }
}

/// <summary>
/// Edits go to the pending values and become the applied ones (saved to settings.json) on apply.
/// </summary>
public class SettingsData
{
    private SettingsValues _applied;
    private SettingsValues _pending;
    private PlayerProfile _playerProfile;
    private readonly LocalizationManager _localizationManager = new LocalizationManager();

    public event Action OnSettingsUpdated;

    public SettingsData()
    {
        // With no settings file, the field initializers supply the defaults, for example music
        // volume 0.7 and language EN.
        _applied = File.Exists(FilePath) ? JsonUtility.FromJson<SettingsValues>(File.ReadAllText(FilePath)) : new SettingsValues();
        _pending = _applied.Copy();
        // Bound once, to the language read here; NextLanguage and PrevLanguage only change the
        // pending code and do not call Bind.
        _localizationManager.Bind(CurrentLanguageCode);
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "settings.json"); }
    }

    public LocalizationManager LocalizationManager { get { return _localizationManager; } }

    public PlayerProfile PlayerProfile
    {
        get
        {
            if (_playerProfile == null)
            {
                _playerProfile = new PlayerProfile();
            }
            return _playerProfile;
        }
    }

    /// <summary>
    /// These edit only the pending copy: nothing reaches the file until ApplySettingsManually, and
    /// RejectSettings undoes them.
    /// </summary>
    public float VolumeSfx { get { return _pending.VolumeSfx; } set { _pending.VolumeSfx = value; } }
    public float VolumeMusic { get { return _pending.VolumeMusic; } set { _pending.VolumeMusic = value; } }
    public float ControlModeRotationSensitivity { get { return _pending.ControlModeRotationSensitivity; } set { _pending.ControlModeRotationSensitivity = value; } }
    public bool PinnedStick { get { return _pending.PinnedStick; } set { _pending.PinnedStick = value; } }
    public bool RightPanelRotate { get { return _pending.RightPanelRotate; } set { _pending.RightPanelRotate = value; } }
    public bool SkipIntro { get { return _pending.SkipIntro; } set { _pending.SkipIntro = value; } }
    public bool DisableFlashes { get { return _pending.DisableFlashes; } set { _pending.DisableFlashes = value; } }
    public bool DataLogging { get { return _pending.DataLogging; } set { _pending.DataLogging = value; } }

    public string CurrentResolution
    {
        get { return Screen.width + "x" + Screen.height; }
    }

    public string CurrentLanguageCode { get { return _pending.Language; } }

    /// <summary>The localization key of the language's name.</summary>
    public string CurrentLanguage { get { return "lang_" + _pending.Language; } }

    /// <summary>Languages whose texts mark line breaks with delimiters that WordWrapper clears.</summary>
    public bool DoesCurrentLanguageWordwrap()
    {
        // Reads the pending code, so it follows a language that has been picked but not yet
        // applied.
        return CurrentLanguageCode == "JA" || CurrentLanguageCode == "ZH";
    }

    public void NextLanguage()
    {
        StepLanguage(1);
    }

    public void PrevLanguage()
    {
        StepLanguage(-1);
    }

    private void StepLanguage(int step)
    {
        List<string> codes = LocalizationManager.Languages();
        int index = codes.IndexOf(_pending.Language);
        // Adding Count keeps the sum non-negative before the modulo, so stepping wraps around:
        // with 5 codes, index 0 and step -1 give (0-1+5)%5 = 4, the last; index 4 and step 1 give
        // 0. A code not in the list (index -1) steps forward to the first.
        _pending.Language = codes[(index + step + codes.Count) % codes.Count];
    }

    /// <summary>
    /// Pushes the pending volume to SoundManager so a slider change can be heard before it is
    /// applied; this also creates the SoundManager if it does not exist yet.
    /// </summary>
    public void SetSfxVolume()
    {
        SoundManager.Instance.SfxVolume = _pending.VolumeSfx;
    }

    public void SetMusicVolume()
    {
        SoundManager.Instance.MusicVolume = _pending.VolumeMusic;
    }

    /// <summary>
    /// The menu is reloaded only when the pending language differs from the applied one.
    /// </summary>
    public void ApplySettingsEnum()
    {
        ApplySettingsManually(_pending.Language != _applied.Language);
    }

    /// <summary>Applies and saves the pending values; reloadMenu raises OnSettingsUpdated.</summary>
    public void ApplySettingsManually(bool reloadMenu)
    {
        // A copy, so later edits to pending do not reach the applied values.
        _applied = _pending.Copy();
        // The persistent data folder may not exist yet on the first save; CreateDirectory does
        // nothing when it already exists.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonUtility.ToJson(_applied));
        SetSfxVolume();
        SetMusicVolume();
        if (reloadMenu && OnSettingsUpdated != null)
        {
            OnSettingsUpdated();
        }
    }

    public void RejectSettings()
    {
        // Discards the edits and restores the volumes that a slider may have previewed.
        _pending = _applied.Copy();
        SetSfxVolume();
        SetMusicVolume();
    }

    /// <summary>Applies the defaults and reloads the menu, so the sliders show them.</summary>
    public void ResetSettings()
    {
        // Fresh defaults replace pending and are applied at once, so the file is overwritten with
        // them as well.
        _pending = new SettingsValues();
        ApplySettingsManually(true);
    }
}
