/*
 * Describes one configurable action that a clickable scene object can trigger. Run updates the run
 * counters, dispatches on the interaction type to a static handler, and may append localized text
 * to the caller's title and body builders. CanRun checks the primary or secondary click mode, the
 * daily and total run limits, the active flag and the cooldown. Handlers read their settings from
 * the serialized string parameters, check the count with ValidateParameters, and reach the scene
 * through a lazily looked-up SurvivalControl shared by every instance. Sound handlers overwrite
 * Delay with the clip length, which lengthens the cooldown from the following run onwards.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class SurvivalInteraction
{
    /// <summary>
    /// The intro format turns a localized label into a title such as "Food:". The outro format
    /// prints the localized label (argument 1) before the amount (argument 0).
    /// </summary>
    private const string SUPPLY_REPORT_FORMAT_INTRO = "{0}:";
    private const string SUPPLY_REPORT_FORMAT_OUTRO = "{1}: {0}";
    private const string SUPPLY_REPORT_FORMAT_OUTRO_ARGS = "{0}\n";

    /// <summary>
    /// This cache is shared by all instances and is refreshed by the property below whenever it is
    /// lost.
    /// </summary>
    private static SurvivalControl _survivalControl = null;
    [SerializeField]
    private ESurvivalInteractionType _interactionType = ESurvivalInteractionType.NONE;
    [SerializeField]
    private string[] _parameters;
    [SerializeField]
    private float _delay;
    [SerializeField]
    private bool _standardProcessing = true;
    [SerializeField]
    private int _dayRunLimit;
    [SerializeField]
    private int _runLimit;
    [SerializeField]
    private TextCollection _textData;
    [SerializeField]
    private bool _active = true;
    [SerializeField]
    private bool _primaryInteraction = true;

    private string _lastResult = string.Empty;
    private float _nextRunTime;
    private int _timesRan;
    private int _lastDayRan;
    private int _timesRanToday;

    private static SurvivalControl SurvivalControl
    {
        get
        {
            // Unity's overloaded null check also catches a controller that has been destroyed,
            // which triggers a new lookup.
            if (!_survivalControl || !_survivalControl.gameObject)
            {
                _survivalControl = GlobalTools.GetController<SurvivalControl>();
            }
            return _survivalControl;
        }
    }

    public float Delay
    {
        get { return _delay; }
        set { _delay = value; }
    }

    public int TimesRan
    {
        get { return _timesRan; }
    }

    public int TimesRanToday
    {
        get { return _timesRanToday; }
    }

    public TextCollection TextData
    {
        get { return _textData; }
    }

    public string LastResult
    {
        get { return _lastResult; }
    }

    public bool PrimaryInteraction
    {
        get { return _primaryInteraction; }
    }

    public void Run(StringBuilder title, StringBuilder body)
    {
        string result = string.Empty;
        // The cooldown is computed from the current Delay before the handler runs. A clip length
        // that a sound handler writes into Delay therefore only affects the next run's cooldown.
        _nextRunTime = Time.time + _delay;
        ++_timesRan;

        int currentDay = SurvivalControl.Data.DaysSurvived;
        // If the day value is 0 on the very first run, it matches the default _lastDayRan of 0, so
        // the counter goes from 0 to 1, the same result as the else branch.
        if (currentDay == _lastDayRan)
        {
            // The counter is updated before dispatch, so PlayRadio compares its orbit values
            // against a count that already includes this run.
            ++_timesRanToday;
        }
        else
        {
            _lastDayRan = currentDay;
            _timesRanToday = 1;
        }

        switch (_interactionType)
        {
            case ESurvivalInteractionType.PLAY_SOUND:
                PlaySound(this, _parameters);
                break;
            case ESurvivalInteractionType.SHOW_OBJECT:
                ShowObject(this, _parameters);
                break;
            case ESurvivalInteractionType.REPORT_FOOD:
                ReportFood(this, _parameters, title, body);
                break;
            case ESurvivalInteractionType.REPORT_WATER:
                ReportWater(this, _parameters, title, body);
                break;
            case ESurvivalInteractionType.REPORT_CHARACTER:
                ReportCharacter(this, _parameters, body);
                break;
            case ESurvivalInteractionType.PLAY_SOUND_GROUP:
                PlaySoundGroup(this, _parameters);
                break;
            case ESurvivalInteractionType.FLICKER_LIGHTS:
                FlickerLights(this);
                break;
            case ESurvivalInteractionType.TOGGLE_FAN:
                ToggleFan(this);
                break;
            case ESurvivalInteractionType.MAP_MARK:
                MakeMapMark(this);
                break;
            case ESurvivalInteractionType.PLAY_RADIO:
                PlayRadio(this, _parameters);
                break;
            case ESurvivalInteractionType.KILL_FLY:
                KillFly(this);
                break;
            case ESurvivalInteractionType.GET_RANDOM_TEXT:
                result = GetRandomText(this);
                break;
            case ESurvivalInteractionType.CHANGE_HAT:
                ChangeHat(this, _parameters);
                break;
            default:
                break;
        }

        // Only GET_RANDOM_TEXT produces a result. An empty result keeps the previous LastResult,
        // which SurvivalInteractor shows again when this interaction cannot run.
        if (!string.IsNullOrEmpty(result))
        {
            _lastResult = result;
        }

        if (_standardProcessing && !string.IsNullOrEmpty(result))
        {
            body.Append(result);
        }
    }

    public bool CanRun(bool primaryInteraction)
    {
        // The click mode has to match exactly: primary interactions respond only to primary
        // clicks, and secondary interactions respond only to secondary clicks.
        if (primaryInteraction && !_primaryInteraction)
        {
            return false;
        }
        if (!primaryInteraction && _primaryInteraction)
        {
            return false;
        }

        if (_dayRunLimit > 0)
        {
            // The daily limit only applies when the last run was on the current day, so a new day
            // clears it without any reset.
            if (_lastDayRan == SurvivalControl.Data.DaysSurvived && _dayRunLimit <= _timesRanToday)
            {
                return false;
            }
        }
        if (_runLimit > 0)
        {
            if (_timesRan >= _runLimit)
            {
                return false;
            }
        }
        // Both limits are ignored when they are 0 or negative. For example, with _runLimit 3, the
        // fourth call returns false after three runs.
        return _active && (Time.time >= _nextRunTime);
    }

    private static bool ValidateParameters(string[] parameters, bool nullParams = false, int minCount = 1, int maxCount = 3)
    {
        // In this mode, a null or empty array is required and the count bounds are ignored.
        if (nullParams)
        {
            if (parameters != null && parameters.Length > 0)
            {
                return false;
            }
        }
        else
        {
            if (parameters == null)
            {
                return false;
            }
            // The bounds are inclusive. For example, with min 2 and max 2, only an array of
            // exactly two entries passes.
            if (parameters.Length < minCount)
            {
                return false;
            }
            if (parameters.Length > maxCount)
            {
                return false;
            }
        }

        return true;
    }

    private static string GetRandomText(SurvivalInteraction interaction)
    {
        // When no text collection is set, the result is an empty string, so Run leaves LastResult
        // and the body unchanged.
        if (interaction.TextData != null)
        {
            TextEntry data = interaction.TextData.GetRandomText();
            string result = Settings.Data.LocalizationManager.GetValue(data.Text);
            // Draws again when the text repeats and another line exists, so two runs in a row show
            // the same line only when the collection has no other.
            if (result == interaction.LastResult &&
                interaction.TextData.Entries.Exists(e => Settings.Data.LocalizationManager.GetValue(e.Text) != result))
            {
                return GetRandomText(interaction);
            }
            else
            {
                return result;
            }
        }
        return string.Empty;
    }

    private static void KillFly(SurvivalInteraction interaction)
    {
        // Only the first Fly that Unity finds is affected, and only its sound is stopped.
        Fly fly = Object.FindObjectOfType<Fly>();
        if (fly != null)
        {
            fly.StopSound();
        }
    }

    private static void MakeMapMark(SurvivalInteraction interaction)
    {
        SurvivalControl.TheSurvivalGUI.MakeMapMark();
    }

    private static void ChangeHat(SurvivalInteraction interaction, string[] parameters)
    {
        // Parameter 0 names the character. An optional parameter 1 names a sound that plays only
        // when ChangeHat(null) returns true.
        if (ValidateParameters(parameters, false, 1, 2))
        {
            Character character = SurvivalControl.TheCharacterManager.GetCharacter(parameters[0]);
            if (character != null && character.ChangeHat(null))
            {
                if (parameters.Length == 2)
                {
                    GlobalTools.PlaySound(parameters[1]);
                }
            }
        }
    }

    private static void ToggleFan(SurvivalInteraction interaction)
    {
        SurvivalControl.ToggleFan();
    }

    private static void FlickerLights(SurvivalInteraction interaction)
    {
        SurvivalControl.FlickerLightsGo();
    }

    private static void ReportCharacter(SurvivalInteraction interaction, string[] parameters, StringBuilder body)
    {
        // Takes exactly one parameter, the character name. A character that is missing or dead
        // adds nothing to the body.
        if (ValidateParameters(parameters, false, 1, 1))
        {
            Character character = SurvivalControl.TheCharacterManager.GetCharacter(parameters[0]);
            if (character != null && !character.Dead)
            {
                // Dehydration takes precedence over thirst, and starvation over hunger, so at most
                // one line appears from each pair. Each status line ends with a newline.
                if (character.IsDehydrated())
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_dehydration"));
                }
                else if (character.IsThirsty())
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_thirsty"));
                }

                if (character.IsStarving())
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_starvation"));
                }
                else if (character.IsHungry())
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_hungry"));
                }

                if (character.Sick)
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_sick"));
                }

                if (character.Hurt)
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_hurt"));
                }

                if (character.Crazy)
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_crazy"));
                }

                if (character.Tired)
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_tired"));
                }

                if (character.Fatigued)
                {
                    body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_fatigued"));
                }
            }
        }
    }

    private static void ReportFood(SurvivalInteraction interaction, string[] parameters, StringBuilder title, StringBuilder body)
    {
        // Takes two localization keys: parameter 0 for the title label and parameter 1 for the
        // body label. For example, with labels "Food" and "Days" and an amount of 5, the title
        // gets "Food:" and the body gets "Days: 5".
        if (ValidateParameters(parameters, false, 2, 2))
        {
            title.AppendFormat(SUPPLY_REPORT_FORMAT_INTRO, Settings.Data.LocalizationManager.GetValue(parameters[0]));
            body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO, SurvivalControl.TheRationManager.FoodWithConsumption, Settings.Data.LocalizationManager.GetValue(parameters[1]));
        }
    }

    private static void ReportWater(SurvivalInteraction interaction, string[] parameters, StringBuilder title, StringBuilder body)
    {
        if (ValidateParameters(parameters, false, 2, 2))
        {
            title.AppendFormat(SUPPLY_REPORT_FORMAT_INTRO, Settings.Data.LocalizationManager.GetValue(parameters[0]));
            body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO, SurvivalControl.TheRationManager.WaterWithConsumption, Settings.Data.LocalizationManager.GetValue(parameters[1]));
        }
    }

    private static void PlaySound(SurvivalInteraction interaction, string[] parameters)
    {
        if (ValidateParameters(parameters, false, 1, 1))
        {
            // Delay takes the length of the clip that was actually played. If nothing played, the
            // previous value is kept.
            AudioSource source = GlobalTools.PlaySound(parameters[0]);
            if (source != null)
            {
                interaction.Delay = source.clip.length;
            }
        }
    }

    private static void PlaySoundGroup(SurvivalInteraction interaction, string[] parameters)
    {
        if (ValidateParameters(parameters, false, 1, 1))
        {
            // The played entry's clip length becomes the new Delay only when playback returns a
            // source.
            AudioEntry entry = SoundManager.Instance.LoadFromGroup(parameters[0]);
            if (GlobalTools.PlaySound(entry) != null)
            {
                interaction.Delay = entry.Clip.length;
            }
        }
    }

    private static void PlayRadio(SurvivalInteraction interaction, string[] parameters)
    {
        // Parameter 0 is the default clip. Each following triple is a clip, a day divisor and a
        // required TimesRanToday value. For example, with ["a","b","3","2"] on day 6, 6 % 3 is 0,
        // so the second run that day plays "b". Any other run that day plays "a".
        if (ValidateParameters(parameters, false, 1, 9999))
        {
            // This counter holds the index of the current triple and is used as the bit number in
            // the "Pankrowa" record.
            int pankrowaBit = 0;
            string resultSound = parameters[0];
            int currentDay = SurvivalControl.Data.DaysSurvived;

            // 3 parameters per entry (clip, day, orbit)
            for (int i = 2; i + 1 < parameters.Length; i += 3, ++pankrowaBit)
            {
                // Try to retrieve the day
                int day;
                // A day or orbit value that does not parse, or a day of 0 or less, skips the
                // triple without error.
                if (int.TryParse(parameters[i], out day))
                {
                    if (day > 0 && (currentDay % day) == 0)
                    {
                        int orbit;
                        if (int.TryParse(parameters[i + 1], out orbit))
                        {
                            if (interaction.TimesRanToday == orbit)
                            {
                                resultSound = parameters[i - 1];
                                if (!Settings.Data.PlayerProfile.TestRecordBitfield("Pankrowa", pankrowaBit))
                                {
                                    Settings.Data.PlayerProfile.AddRecordBitfield("Pankrowa", pankrowaBit);

                                    int pankrowaValue = 0;
                                    // The check value sums powers of ten, one for each group of
                                    // three parameters. For seven parameters that is 7 / 3 = 2
                                    // groups, giving 1 + 10 = 11, which is passed to
                                    // TestRecordBitfieldValue.
                                    int pankrowaCount = parameters.Length / 3;
                                    for (int shiftCount = 0; shiftCount < pankrowaCount; shiftCount++)
                                    { 
                                        pankrowaValue += (int) Mathf.Pow(10f, shiftCount);
                                    }
                                    if (Settings.Data.PlayerProfile.TestRecordBitfieldValue("Pankrowa", pankrowaValue))
                                    {
                                        Settings.Data.PlayerProfile.UnlockAchievement("ACH_PAN_KROWA");
                                    }
                                }
                                // The first triple that matches wins, and later triples are not
                                // checked.
                                break;
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(resultSound))
            {
                AudioSource source = GlobalTools.PlaySound(resultSound);
                if (source != null)
                {
                    interaction.Delay = source.clip.length;
                }
            }
        }
    }

    private static void ShowObject(SurvivalInteraction interaction, string[] parameters)
    {
        if (ValidateParameters(parameters, false, 2, 2))
        {
            // bool.Parse accepts only "true" or "false" in any letter case, and throws on any
            // other text.
            SurvivalControl.ShowItem(parameters[0], bool.Parse(parameters[1]));
        }
    }
}
