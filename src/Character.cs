/*
 * Simulates one survivor through a day-based survival loop. It tracks four 0–100 stats (health,
 * energy, hunger, sanity), status flags that each stat sets when it falls below a per-character
 * threshold, death and expedition state, carried items, and which body-part sprites are visible.
 * Update advances one day: it checks whether a new progress stage is due, applies food and water
 * effects, ticks the timeouts that can kill, applies health and energy recovery, and then
 * recomputes the flags through setters that raise change flags. GenerateStatusConfiguration
 * consumes those change flags one per call to build status-text parameters. SaveGame and LoadGame
 * must write and read the fields in the same fixed order, and LoadGame finishes with Initialize to
 * rebind scene objects and hats. Show scores the registered body parts against the current flags
 * to choose what is drawn, and the expedition methods run in order: GoOnExpedition, then
 * UpdateExpedition each day, then ComeBackFromExpedition.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

/// <summary>
/// Unity serializes the [SerializeField] fields below; the binary save path does not rely on this
/// and goes through SaveGame and LoadGame field by field instead.
/// </summary>
[System.Serializable]
public class Character : ISaveable
{
	/// <summary>
	/// Upper bound for every stat: ChangeHealth, ChangeEnergy, ChangeHunger and ChangeSanity all
	/// clamp into PARAM_MIN_VALUE..PARAM_MAX_VALUE. It also serves as the exclusive upper bound of
	/// the 0..99 percentage rolls made with Random.Range(0, PARAM_MAX_VALUE).
	/// </summary>
	public const int PARAM_MAX_VALUE = 100;
	public const int PARAM_MIN_VALUE = 0;

	/// <summary>
	/// Lower bound of the randomized thresholds in InitializeLevels. ComeBackFromExpedition also
	/// uses it as the health floor when expedition sickness would drop health to 0.
	/// </summary>
	public const int PARAM_MIN_RAND_VALUE = 15;
	/// <summary>
	/// Default threshold, and the exclusive upper bound of the random thresholds, so rolled levels
	/// fall in 15..49.
	/// </summary>
	public const int PARAM_LEVEL_DEFAULT = 50;

	#region fields

	[SerializeField]
	private string _name = string.Empty;
	[SerializeField]
	private string _tag = null;

	/// <summary>
	/// Scene object looked up by _name. It is passed as the parent to every ShowItem call for body
	/// parts, and Show fetches it again when it is null.
	/// </summary>
	private GameObject _object = null;
	/// <summary>
	/// The four stats start full. After construction they only move through the Change* methods or
	/// the property setters, all of which clamp to 0..100.
	/// </summary>
	private int _health = PARAM_MAX_VALUE;
	private int _energy = PARAM_MAX_VALUE;
	private int _hunger = PARAM_MAX_VALUE;
	private int _sanity = PARAM_MAX_VALUE;
	/// <summary>
	/// Set from outside through the properties. Update turns the food count into hunger gain or
	/// loss, and compares the water count against ThirstDeathTimeout for thirst and death.
	/// </summary>
	private int _daysSinceFood = 0;
	private int _daysSinceWater = 0;

	/// <summary>
	/// Incremented each time _nextProgressDay is reached. ShowBestMatch rewards body parts whose
	/// ProgressIndex equals or trails this value.
	/// </summary>
	[SerializeField]
	private int _progressIndex = 0;
	[SerializeField]
	private bool _sick = false;
	[SerializeField]
	private bool _hurt = false;
	[SerializeField]
	private bool _tired = false;
	[SerializeField]
	private bool _fatigued = false;
	[SerializeField]
	private bool _crazy = false;
	[SerializeField]
	private bool _dead = false;
	[SerializeField]
	private bool _gone = false;
	[SerializeField]
	private bool _special = false;

	/// <summary>
	/// When false, Update returns without doing anything.
	/// </summary>
	[SerializeField]
	private bool _updateAllowed = true;
	private EDeathReason _deathReason = EDeathReason.NONE;

	/// <summary>
	/// Expedition state. _returnInDays counts down once per day, while _expeditionTime keeps the
	/// trip length it started from. The gap between the two tells GenerateStatusConfiguration
	/// whether it is the first day away.
	/// </summary>
	private bool _awayOnExpedition = false;
	private bool _ignoreExpeditionEvent = false;
	private bool _ignoreExpeditionRisks = false;
	private int _expeditionCount = 0;
	private int _returnInDays = 0;
	private int _expeditionTime = 0;
	private int _lastExpeditionReturnDay = 0;
	private bool _reportInventory = false;
	private bool _reportReturnInventory = false;
	private bool _ignoreNextStatusUpdate = false;

	/// <summary>
	/// Per-character thresholds: a stat strictly below its level sets the matching flag in Update.
	/// InitializeLevels rerolls them, and they are saved.
	/// </summary>
	[SerializeField]
	private int _hungerLevel = PARAM_LEVEL_DEFAULT;
	[SerializeField]
	private int _energyLevel = PARAM_LEVEL_DEFAULT;
	[SerializeField]
	private int _sickLevel = PARAM_LEVEL_DEFAULT;
	[SerializeField]
	private int _sanityLevel = PARAM_LEVEL_DEFAULT;

	/// <summary>
	/// Range of the sanity loss in ReactToDeath. Integer Random.Range excludes the maximum, so the
	/// defaults give 20..49.
	/// </summary>
	[SerializeField]
	private int _sanityDeathPenaltyMin = 20;
	[SerializeField]
	private int _sanityDeathPenaltyMax = 50;

	/// <summary>
	/// Days until the next progress stage. Random.Range(5, 8) gives 5..7, and "dad" gets 15..17.
	/// </summary>
	[SerializeField]
	private int _progressMin = 5;
	[SerializeField]
	private int _progressMax = 8;

	/// <summary>
	/// Inclusive range for _fatigueBarrier, because InitializeLevels passes max + 1.
	/// </summary>
	[SerializeField]
	private int _fatigueBarrierMin = 20;
	[SerializeField]
	private int _fatigueBarrierMax = 30;

	/// <summary>
	/// A dead character with this false is not drawn by Show.
	/// </summary>
	private bool _gotToBunker = true;

	/// <summary>
	/// Absolute day number after which Update sets Fatigued; it is compared against daysElapsed,
	/// not counted down.
	/// </summary>
	private int _fatigueBarrier = 0;
	private int _nextProgressDay = 0;
	/// <summary>
	/// The sickness and hurt timeouts tick only on days when health is 0 and reset on any other
	/// day. The two crazy timeouts tick every day the character is crazy and not special.
	/// </summary>
	private int _sicknessTimeout = 0;
	private int _hurtTimeout = 0;
	private int _crazySabotageTimeout = 0;
	private int _crazyDeathTimeout = 0;
	/// <summary>
	/// Pending-report flags. The setters and Update raise them, GenerateStatusConfiguration clears
	/// them one at a time, and SaveGame persists them.
	/// </summary>
	bool _hungerChanged = false;
	bool _thirstChanged = false;
	bool _sicknessChanged = false;
	bool _sanityChanged = false;
	bool _fatigueChanged = false;
	bool _injuryChanged = false;
	bool _tirednessChanged = false;
	bool _deathChanged = false;

	bool _showHair = true;

	/// <summary>
	/// SurvivalName strings of carried items, and duplicates are allowed. GoOnExpedition fills it
	/// from the GUI slots, and ComeBackFromExpedition returns the items to the shelter and clears
	/// it.
	/// </summary>
	private List<string> _inventory = new List<string>();

	/// <summary>
	/// Parts currently displayed. Hide and Show hide each one through ShowItem and then clear the
	/// list, so every part shown must be recorded here.
	/// </summary>
	private List<CharBodyPartData> _activeParts = new List<CharBodyPartData>();
	/// <summary>
	/// Candidate parts per type, filled only by AddBodyPart. They are not part of SaveGame.
	/// </summary>
	private List<CharBodyPartData> _heads = new List<CharBodyPartData>();
	private List<CharBodyPartData> _bodies = new List<CharBodyPartData>();
	private List<CharBodyPartData> _layers = new List<CharBodyPartData>();
	private List<CharBodyPartData> _specials = new List<CharBodyPartData>();
	private List<CharBodyPartData> _eyelids = new List<CharBodyPartData>();
	private List<CharBodyPartData> _hats = new List<CharBodyPartData>();
	private List<CharBodyPartData> _hair = new List<CharBodyPartData>();
	/// <summary>
	/// Scratch list reused by ShowAllThatMatch and cleared at the start of each call, so its
	/// contents are valid only until the next call.
	/// </summary>
	private List<CharBodyPartData> _matchList = new List<CharBodyPartData>();

	private readonly string[] _expeditionNoticedParams = new string[] { "countdown", "expedition" };
	private readonly string[] _expeditionEndParams = new string[] { "expedition", "end" };
	/// <summary>
	/// Built in Initialize when full is true, because it embeds the character's name; it stays null
	/// until then.
	/// </summary>
	private string[] _expeditionReturnParams = null;

	private string _currentHat = null;

	/// <summary>
	/// Hat unlocks for this character, filled by GetUnlocks in Initialize. All hat lookups and
	/// cycling walk this array.
	/// </summary>
	private GameUnlock[] _availableHats = null;

	private static SurvivalControl _survivalControl = null;

	#endregion

	#region properties

	/// <summary>
	/// Static cache shared by every Character. It is fetched again when the reference is null or
	/// when its gameObject compares equal to null, which is how Unity reports a destroyed object.
	/// </summary>
	private static SurvivalControl SurvivalControl
	{
		get
		{
			if (_survivalControl == null || _survivalControl.gameObject == null)
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
			}
			return _survivalControl;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	public string Tag
	{
		get
		{
			return _tag;
		}
	}

	public bool AwayOnExpedition
	{
		get { return _awayOnExpedition; }
	}

	public int ExpeditionCount
	{
		get { return _expeditionCount; }
	}

	public bool Dead
	{
		get { return _dead; }
	}

	public EDeathReason DeathReason
	{
		get { return _deathReason; }
	}

	public bool Special
	{
		get { return _special; }
		// Turning special on sets the tag to "mutant" and clears four flags directly on the
		// fields, which bypasses the setters, so no change flags are raised; _hurt is left alone.
		// Turning it off restores nothing.
		set
		{
			_special = value;
			if (_special)
			{
				_tag = "mutant";
				_crazy = false;
				_sick = false;
				_tired = false;
				_fatigued = false;

				Settings.Data.PlayerProfile.UnlockAchievement("ACH_MUTANT");
			}
		}
	}

	public int ProgressIndex
	{
		get
		{
			return _progressIndex;
		}
		set
		{
			_progressIndex = value;
		}
	}

	public bool Sick
	{
		get
		{
			return _sick;
		}
		// Ignored while special. The change flag is raised only on an actual transition, so
		// setting the same value twice reports nothing.
		set
		{
			if (_sick != value && !_special)
			{
				_sick = value;
				_sicknessChanged = true;
			}
		}
	}

	public bool Hurt
	{
		get
		{
			return _hurt;
		}
		// Unlike Sick, Tired, Fatigued and Crazy, this setter is not blocked for special
		// characters.
		set
		{
			if (_hurt != value)
			{
				_hurt = value;
				_injuryChanged = true;
			}
		}
	}

	public bool Tired
	{
		get
		{
			return _tired;
		}
		set
		{
			if (_tired != value && !_special)
			{
				_tired = value;
				_tirednessChanged = true;
			}
		}
	}

	public bool Fatigued
	{
		get
		{
			return _fatigued;
		}
		set
		{
			if (_fatigued != value && !_special)
			{
				_fatigued = value;
				_fatigueChanged = true;
			}
		}
	}

	public bool Crazy
	{
		get
		{
			return _crazy;
		}
		set
		{
			if (_crazy != value && !_special)
			{
				_crazy = value;
				_sanityChanged = true;
			}
		}
	}

	public bool Gone
	{
		get
		{
			return _gone;
		}
		set
		{
			_gone = value;
		}
	}

	public int DaysSinceFood
	{
		get
		{
			return _daysSinceFood;
		}
		set
		{
			_daysSinceFood = value;
		}
	}

	public int DaysSinceWater
	{
		get
		{
			return _daysSinceWater;
		}
		set
		{
			_daysSinceWater = value;
		}
	}

	public bool DeadChanged
	{
		get { return _deathChanged; }
	}

	public bool GotToBunker
	{
		get { return _gotToBunker; }
	}

	public bool ReportInventory
	{
		get { return _reportInventory; }
		set
		{
			_reportInventory = value;
		}
	}

	public bool ReportReturnInventory
	{
		get { return _reportReturnInventory; }
		set
		{
			_reportReturnInventory = value;
		}
	}

	public List<string> Inventory
	{
		get { return _inventory; }
	}

	public bool IgnoreNextStatusUpdate
	{
		get { return _ignoreNextStatusUpdate; }
		set { _ignoreNextStatusUpdate = value; }
	}

	public int Sanity
	{
		get { return _sanity; }
		// Assigns an absolute value by zeroing and then adding through ChangeSanity, so the clamp
		// applies: 150 stores 100 and -5 stores 0. Hunger, Health and Energy work the same way.
		set 
		{
			_sanity = 0;
			ChangeSanity(value);
		}
	}

	public int Hunger
	{
		get { return _hunger; }
		set 
		{
			_hunger = 0;
			ChangeHunger(value);
		}
	}

	public int Health
	{
		get { return _health; }
		set 
		{
			_health = 0;
			ChangeHealth(value);
		}
	}

	public int Energy
	{
		get { return _energy; }
		set 
		{
			_energy = 0;
			ChangeEnergy(value);
		}
	}

	/// <summary>
	/// The level setters store the value unclamped, and the thresholds compare against it as given.
	/// </summary>
	public int HungerLevel
	{
		get
		{
			return _hungerLevel;
		}
		set
		{
			_hungerLevel = value;
		}
	}

	public int EnergyLevel
	{
		get
		{
			return _energyLevel;
		}
		set
		{
			_energyLevel = value;
		}
	}

	public int SanityLevel
	{
		get
		{
			return _sanityLevel;
		}
		set
		{
		  _sanityLevel = value;
		}
	}

	public int SickLevel
	{
		get
		{
			return _sickLevel;
		}
		set
		{
			_sickLevel = value;
		}
	}

	public bool UpdateAllowed
	{
		get { return _updateAllowed; }
	}

	public int SanityDeathPenaltyMin
	{
		get { return _sanityDeathPenaltyMin; }
	}
	public int SanityDeathPenaltyMax
	{
		get { return _sanityDeathPenaltyMax; }
	}


	public bool IgnoreExpeditionEvent
	{
		get { return _ignoreExpeditionEvent; }
	}

	public bool IgnoreExpeditionRisks
	{
		get { return _ignoreExpeditionRisks; }
	}

	public int ReturnInDays
	{
		get { return _returnInDays; }
	}

	public int ExpeditionTime
	{
		get { return _expeditionTime; }
	}

	public int LastExpeditionReturnDay
	{
		get { return _lastExpeditionReturnDay; }
	}

	public int FatigueBarrier
	{
		get { return _fatigueBarrier; }
		set
		{
			_fatigueBarrier = value;
		}
	}

	public int NextProgressDay
	{
		get { return _nextProgressDay; }
	}

	public int SicknessTimeout
	{
		get { return _sicknessTimeout; }
	}

	public int HurtTimeout
	{
		get { return _hurtTimeout; }
	}

	public int CrazySabotageTimeout
	{
		get { return _crazySabotageTimeout; }
	}

	public int CrazyDeathTimeout
	{
		get { return _crazyDeathTimeout; }
	}

	public bool ShowHair
	{
		get { return _showHair; }
	}

	public string CurrentHat
	{
		get { return _currentHat; }
	}

	public int FatigueBarrierMin
	{
		get { return _fatigueBarrierMin; }
	}

	public int FatigueBarrierMax
	{
		get { return _fatigueBarrierMax; }
	}
	#endregion

	public Character() { }

	/// <summary>
	/// Does not call Initialize, so the levels keep their default of 50 and the timeouts stay 0
	/// until Initialize or LoadGame runs.
	/// </summary>
	public Character(string name, bool dead, bool gotToBunker, bool updateAllowed = true)
	{
		_updateAllowed = updateAllowed;
		_gotToBunker = gotToBunker;
		_dead = dead;
		_name = name;
	}

	/// <summary>
	/// Copies state through the public properties into this instance, and the inventory into a new
	/// list. The body-part lists, _object, the hat unlocks, the progress and fatigue ranges and the
	/// report change flags are not copied. _currentHat is assigned directly without SetHat, so the
	/// profile is not updated.
	/// </summary>
	public void CopyFrom(Character c)
	{
		_name = c.Name;
		_tag = c.Tag;
		_health = c.Health;
		_energy = c.Energy;
		_hunger = c.Hunger;
		_sanity = c.Sanity;
		_daysSinceFood = c.DaysSinceFood;
		_daysSinceWater = c.DaysSinceWater;
		_updateAllowed = c.UpdateAllowed;
		_progressIndex = c.ProgressIndex;
		_sick = c.Sick;
		_hurt = c.Hurt;
		_tired = c.Tired;
		_fatigued = c.Fatigued;
		_crazy = c.Crazy;
		_dead = c.Dead;
		_gone = c.Gone;
		_special = c.Special;
		_hungerLevel = c.HungerLevel;
		_energyLevel = c.EnergyLevel;
		_sickLevel = c.SickLevel;
		_sanityLevel = c.SanityLevel;
		_sanityDeathPenaltyMin = c.SanityDeathPenaltyMin;
		_sanityDeathPenaltyMax = c.SanityDeathPenaltyMax;
		_gotToBunker = c.GotToBunker;
		_deathReason = c.DeathReason;
		_inventory = new List<string>(c.Inventory);
		_awayOnExpedition = c.AwayOnExpedition;
		_ignoreExpeditionEvent = c.IgnoreExpeditionEvent;
		_ignoreExpeditionRisks = c.IgnoreExpeditionRisks;
		_expeditionCount = c.ExpeditionCount;
		_returnInDays = c.ReturnInDays;
		_expeditionTime = c.ExpeditionTime;
		_lastExpeditionReturnDay = c.LastExpeditionReturnDay;
		_reportInventory = c.ReportInventory;
		_reportReturnInventory = c.ReportReturnInventory;
		_ignoreNextStatusUpdate = c.IgnoreNextStatusUpdate;
		_fatigueBarrier = c.FatigueBarrier;
		_nextProgressDay = c.NextProgressDay;
		_sicknessTimeout = c.SicknessTimeout;
		_hurtTimeout = c.HurtTimeout;
		_crazySabotageTimeout = c.CrazySabotageTimeout;
		_crazyDeathTimeout = c.CrazyDeathTimeout;
		_showHair = c.ShowHair;
		_currentHat = c.CurrentHat;
	}

	private void InitializeLevels()
	{
		// Integer Random.Range excludes its maximum, so each level falls in 15..49. The fatigue
		// barrier uses max + 1 to make 20..30 inclusive.
		_hungerLevel = UnityEngine.Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_sanityLevel = UnityEngine.Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_energyLevel = UnityEngine.Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_sickLevel = UnityEngine.Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_fatigueBarrier = UnityEngine.Random.Range(_fatigueBarrierMin, _fatigueBarrierMax + 1);
	}

	/// <summary>
	/// standard resets the sickness timeout and schedules the next progress day counted from day 0.
	/// full binds the scene object, builds the return parameters, loads hat unlocks and restores
	/// the profile's hat (SetHat writes it back). levels rerolls the thresholds. Both standard and
	/// full need a SurvivalControl to be reachable.
	/// </summary>
	public void Initialize(bool standard = true, bool full = true, bool levels = true)
	{
		if (standard)
		{
			ResetSicknessTimeout();
			UpdateNextProgress(0);
		}

		if (full)
		{
			_object = GameObject.Find(_name);
			_expeditionReturnParams = new string[] { "expedition", "return", _name };
			Settings.Data.PlayerProfile.GetUnlocks(EGameUnlockType.HAT, _name, out _availableHats);
			SetHat(Settings.Data.PlayerProfile.GetCurrentHat(Name));
		}

		if (levels)
			InitializeLevels();
	}

	/// <summary>
	/// The write order is a contract with LoadGame: any field added must be written and read at the
	/// same position, or every later read gets the wrong value or fails its cast. The inventory is
	/// written as a count followed by that many strings.
	/// </summary>
	public void SaveGame(BinaryFormatter bf, FileStream file)
	{
		bf.Serialize(file, _name);
		bf.Serialize(file, _health);
		bf.Serialize(file, _energy);
		bf.Serialize(file, _hunger);
		bf.Serialize(file, _sanity);
		bf.Serialize(file, _daysSinceFood);
		bf.Serialize(file, _daysSinceWater);
		bf.Serialize(file, _progressIndex);
		bf.Serialize(file, _sick);
		bf.Serialize(file, _hurt);
		bf.Serialize(file, _tired);
		bf.Serialize(file, _fatigued);
		bf.Serialize(file, _crazy);
		bf.Serialize(file, _dead);
		bf.Serialize(file, _gone);
		bf.Serialize(file, _gotToBunker);
		// Written as int. LoadGame unboxes it straight to EDeathReason, which works while the enum
		// keeps int as its underlying type.
		bf.Serialize(file, (int)_deathReason);
		bf.Serialize(file, _special);
		bf.Serialize(file, _hungerLevel);
		bf.Serialize(file, _energyLevel);
		bf.Serialize(file, _sickLevel);
		bf.Serialize(file, _sanityLevel);
		bf.Serialize(file, _inventory.Count);
		for (int i = 0; i < _inventory.Count; i++)
		{
			bf.Serialize(file, _inventory[i]);
		}
		bf.Serialize(file, _awayOnExpedition);
		bf.Serialize(file, _ignoreExpeditionEvent);
		bf.Serialize(file, _ignoreExpeditionRisks);
		bf.Serialize(file, _expeditionCount);
		bf.Serialize(file, _returnInDays);
		bf.Serialize(file, _expeditionTime);
		bf.Serialize(file, _lastExpeditionReturnDay);
		bf.Serialize(file, _fatigueBarrier);
		bf.Serialize(file, _nextProgressDay);
		bf.Serialize(file, _sicknessTimeout);
		bf.Serialize(file, _hurtTimeout);
		bf.Serialize(file, _crazyDeathTimeout);
		bf.Serialize(file, _crazySabotageTimeout);
		bf.Serialize(file, _hungerChanged);
		bf.Serialize(file, _thirstChanged);
		bf.Serialize(file, _sicknessChanged);
		bf.Serialize(file, _sanityChanged);
		bf.Serialize(file, _fatigueChanged);
		bf.Serialize(file, _injuryChanged);
		bf.Serialize(file, _tirednessChanged);
		bf.Serialize(file, _deathChanged);
		// A null tag is written as an empty string, and LoadGame turns an empty string back into
		// null.
		bf.Serialize(file, string.IsNullOrEmpty(_tag) ? string.Empty : _tag);
	}

	/// <summary>
	/// Loaded items are appended without clearing _inventory first, so any items already held stay
	/// ahead of the loaded ones.
	/// </summary>
	public void LoadGame(BinaryFormatter bf, FileStream file)
	{
		_name = bf.Deserialize(file) as string;
		_health = (int)bf.Deserialize(file);
		_energy = (int)bf.Deserialize(file);
		_hunger = (int)bf.Deserialize(file);
		_sanity = (int)bf.Deserialize(file);
		_daysSinceFood = (int)bf.Deserialize(file);
		_daysSinceWater = (int)bf.Deserialize(file);
		_progressIndex = (int)bf.Deserialize(file);
		_sick = (bool)bf.Deserialize(file);
		_hurt = (bool)bf.Deserialize(file);
		_tired = (bool)bf.Deserialize(file);
		_fatigued = (bool)bf.Deserialize(file);
		_crazy = (bool)bf.Deserialize(file);
		_dead = (bool)bf.Deserialize(file);
		_gone = (bool)bf.Deserialize(file);
		_gotToBunker = (bool)bf.Deserialize(file);
		_deathReason = (EDeathReason)bf.Deserialize(file);
		_special = (bool)bf.Deserialize(file);
		_hungerLevel = (int)bf.Deserialize(file);
		_energyLevel = (int)bf.Deserialize(file);
		_sickLevel = (int)bf.Deserialize(file);
		_sanityLevel = (int)bf.Deserialize(file);
		int inventoryCount = (int)bf.Deserialize(file);
		for (int i = 0; i < inventoryCount; i++)
		{
			_inventory.Add(bf.Deserialize(file) as string);
		}
		_awayOnExpedition = (bool)bf.Deserialize(file);
		_ignoreExpeditionEvent = (bool)bf.Deserialize(file);
		_ignoreExpeditionRisks = (bool)bf.Deserialize(file);
		_expeditionCount = (int)bf.Deserialize(file);
		_returnInDays = (int)bf.Deserialize(file);
		_expeditionTime = (int)bf.Deserialize(file);
		_lastExpeditionReturnDay = (int)bf.Deserialize(file);
		_fatigueBarrier = (int)bf.Deserialize(file);
		_nextProgressDay = (int)bf.Deserialize(file);
		_sicknessTimeout = (int)bf.Deserialize(file);
		_hurtTimeout = (int)bf.Deserialize(file);
		_crazyDeathTimeout = (int)bf.Deserialize(file);
		_crazySabotageTimeout = (int)bf.Deserialize(file);
		_hungerChanged = (bool)bf.Deserialize(file);
		_thirstChanged = (bool)bf.Deserialize(file);
		_sicknessChanged = (bool)bf.Deserialize(file);
		_sanityChanged = (bool)bf.Deserialize(file);
		_fatigueChanged = (bool)bf.Deserialize(file);
		_injuryChanged = (bool)bf.Deserialize(file);
		_tirednessChanged = (bool)bf.Deserialize(file);
		_deathChanged = (bool)bf.Deserialize(file);
		string savedTag = bf.Deserialize(file) as string;
		if (string.IsNullOrEmpty(savedTag))
		{
			_tag = null;
		}
		else
		{
			_tag = savedTag;
		}
		
		// Rebinds the scene object, return parameters and hats without rerolling levels or
		// resetting the sickness timeout and progress day, because those values were just loaded.
		Initialize(false, true, false);
	}

	/// <summary>
	/// Clears only the dead flag and the reason. The stats, timeouts and _deathChanged are left as
	/// they were.
	/// </summary>
	public void ForceAlive()
	{
		_dead = false;
		_deathReason = EDeathReason.NONE;
	}

	/// <summary>
	/// Each chance is a percentage checked against a 0..99 roll: 30 succeeds on 30 of 100 values, 0
	/// never and 100 always. SetTired, SetSick and SetCrazy with maxedLevel push the stat to 0 when
	/// the flag is currently off, and the next Update then raises the flag. Hurt is set directly,
	/// with no change flag.
	/// </summary>
	public void SetAlive(int chanceToBeSick, int chanceToBeHurt, int chanceToBeCrazy, int chanceToBeHungry)
	{
		_dead = false;
		_gotToBunker = true;
		_awayOnExpedition = false;
		_inventory.Clear();

		_health = PARAM_MAX_VALUE;
		_energy = PARAM_MAX_VALUE;
		_hunger = PARAM_MAX_VALUE;
		_sanity = PARAM_MAX_VALUE;

		ResetSicknessTimeout();
		ResetHurtTimeout();
		ResetCrazyDeathTimeout();
		ResetCrazySabotageTimeout();
		_hungerChanged = false;
		_thirstChanged = false;
		_sicknessChanged = false;
		_sanityChanged = false;
		_fatigueChanged = false;
		_injuryChanged = false;
		_tirednessChanged = false;
		_deathChanged = false;
		_daysSinceFood = 0;
		_daysSinceWater = 0;

		SetTired(true, true, true);

		if (UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < chanceToBeSick)
			SetSick(true, true, true);
		if (UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < chanceToBeHungry)
			_hunger = 20;
		if (UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < chanceToBeHurt)
			_hurt = true;
		if (UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < chanceToBeCrazy)
			SetCrazy(true, true, true);
	}

	private void UpdateNextProgress(int daysElapsed)
	{
		int min = _progressMin;
		int max = _progressMax;
		// Depends on the exact name string; only "dad" gets the +10 offset.
		if (Name == "dad")
		{
			min += 10;
			max += 10;
		}
			
		// daysElapsed 12 with the default range gives a next progress day of 17..19.
		_nextProgressDay = daysElapsed + UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Advances one day. Dead or update-blocked characters are skipped entirely. runExpeditionEvent
	/// is assigned only when the character is away, otherwise the caller's value is untouched. The
	/// order matters: flags are recomputed last, from the stats this day produced.
	/// </summary>
	public void Update(int daysElapsed, CharacterManager manager, ref bool runExpeditionEvent)
	{
		if (!_dead && _updateAllowed)
		{
			SurvivalControl sControl = SurvivalControl;

			if (_nextProgressDay <= daysElapsed)
			{
				_progressIndex++;
				UpdateNextProgress(daysElapsed);
				// The progress stage still advances while the character is away or gone; only the
				// decor is skipped.
				if (!_awayOnExpedition && !_gone)
				{
					sControl.ShowItem(manager.GetRandomCharDecor(_name), true);
				}
			}

			// Once the barrier day has passed, Fatigued is set on every later Update and is never
			// cleared here. With a barrier of 25 the character becomes fatigued from day 26.
			if (_fatigueBarrier < daysElapsed)
			{
				if (!_fatigued)
					Fatigued = true;
			}

			if (_awayOnExpedition)
			{
				runExpeditionEvent = UpdateExpedition();
			} else if (!_gone) {
				// Both values are captured before this day's changes. tryToHeal becomes false
				// below if the character is sick or hurt, so healing happens only for a character
				// who is neither, with health at or above _sickLevel.
				bool isHealthy = !_hurt;
				bool tryToHeal = (!CanGetSick() || _sick) && !_hurt;
				
				// 0 or 1 days without food adds the per-meal gain. After that the loss grows each
				// day: 3 days with a modifier of 5 takes 15.
				if (_daysSinceFood <= 1)
				{
					ChangeHunger(manager.HungerIncreasePerMeal);
				} else {
					ChangeHunger(-(_daysSinceFood * manager.HungerFoodModifier));
				}
				if (IsVeryHungry() || IsStarving())
				{
					// hunger - level is the shortfall: hunger 20 with level 40 costs 20 health.
					// Hunger death needs both hunger and health at 0, and never happens in the
					// tutorial.
					ChangeHealth(_hunger - _hungerLevel);

					if (_hunger == 0 && _health == 0 && !_dead)
					{
						if (GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
						{
							SetDead(EDeathReason.HUNGER);
						}
					} else {
						_hungerChanged = true;
					}
				} else if (IsHungry()) 
				{
					_hungerChanged = true;
				}

				if (IsThirsty() || IsDehydrated())
				{
					_thirstChanged = true;

					// Death needs strictly more days than the timeout. With a timeout of 6 the
					// character is thirsty from day 3, dehydrated from day 5 and dies on day 7.
					if (_daysSinceWater > sControl.TheCharacterManager.ThirstDeathTimeout && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						SetDead(EDeathReason.THIRST);
					}
				}

				// The countdown runs only on days spent sick at 0 health. Any other day refills
				// it, so the timeout has to run out over consecutive days.
				if (_sick && _health == 0)
				{
					_sicknessTimeout--;
					if (_sicknessTimeout <= 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						SetDead(EDeathReason.SICKNESS);
					}
				} else {
					ResetSicknessTimeout();
				}

				if (!_special && _crazy)
				{	
					_crazySabotageTimeout--;

					// Fires only when the count equals 0, not when it is at or below 0. After
					// firing it keeps dropping below 0, so sabotage happens at most once until
					// ResetCrazySabotageTimeout runs.
					if (_crazySabotageTimeout == 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						string evName = string.Empty;
						switch (Name)
						{
							case "dad":
								evName = "CrazySabotageDad";
							break;
							case "mom":
								evName = "CrazySabotageMom";
							break;
							case "son":
								evName = "CrazySabotageSon";
							break;
							case "daughter":
								evName = "CrazySabotageDaughter";
							break;
						}

						// Names outside the four cases leave evName empty, and the event runs only
						// if FindEvent returns one.
						SurvivalEvent ev = sControl.TheEventManager.FindEvent(evName, false);
						if (ev != null)
						{
							SurvivalGUI.RemoveLineBreak(sControl.TheSurvivalGUI.StatusText, 3);
							sControl.TheEventManager.ExecuteEvent(ev, SurvivalControl.Data.DaysSurvived, false, true, false);
						}
					}

					_crazyDeathTimeout--;

					if (_crazyDeathTimeout <= 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						// A character who returned today or yesterday gets the increment back,
						// which delays the insanity death check by a day. When SetDead succeeds,
						// the character's object is hidden by name.
						if (_awayOnExpedition || (!_awayOnExpedition && (_lastExpeditionReturnDay == sControl.Data.DaysSurvived || _lastExpeditionReturnDay + 1 == sControl.Data.DaysSurvived)))
						{
							// extend
							_crazyDeathTimeout++;
						} else if (SetDead(EDeathReason.INSANITY)) {
							sControl.ShowItem(Name, false, null);
						}
					}
				}
				else
				{
					ResetCrazySabotageTimeout();
					ResetCrazyDeathTimeout();
				}

				if (_hurt && _health == 0)
				{
					_hurtTimeout--;
					if (_hurtTimeout <= 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						SetDead(EDeathReason.INJURIES);
					}
				} else {
					ResetHurtTimeout();
				}

				// The effects below run only for characters who survived the checks above. Each
				// Random.Range result is applied as a delta, with its maximum excluded.
				if (!_dead)
				{
					if (_sick)
					{
						ChangeHealth(UnityEngine.Random.Range(manager.SickHealthDropMin, manager.SickHealthDropMax));
						tryToHeal = false;
					}
					if (_hurt)
					{
						ChangeHealth(UnityEngine.Random.Range(manager.HurtHealthDropMin, manager.HurtHealthDropMax));
						tryToHeal = false;
					}
					
					if (tryToHeal)
					{
						ChangeHealth(UnityEngine.Random.Range(manager.HealthIncreaseMin, manager.HealthIncreaseMax));
					}

					if (isHealthy)
					{
						ChangeEnergy(UnityEngine.Random.Range(manager.EnergyIncreaseMin, manager.EnergyIncreaseMax));
					}

					// Flags are recomputed from stats against levels through the setters, so only
					// real transitions raise change flags. For special characters the Crazy, Tired
					// and Sick setters do nothing.
					if (CanGetCrazy())
					{
						if (!_crazy)
							Crazy = true;
					} else if (_crazy) {
						Crazy = false;
					}

					if (CanGetTired()) {
						if (!_tired) {
							Tired = true;
						}
					} else if (_tired) {
						Tired = false;
					}

					if (CanGetSick()) {
						if (!_sick) {
							Sick = true;
						}
					} else if (_sick) {
						Sick = false;
					}
				}
			} else if (sControl.Headcount == 0 && sControl.AnyoneAlive) {
				
				SetDead(EDeathReason.KILLED_BY_PEOPLE);
			}
		}
	}

	private void ResetCrazyDeathTimeout()
	{
		CharacterManager manager = SurvivalControl.TheCharacterManager;
		// Integer Random.Range, so the maximum timeout is never rolled. The sabotage timeout below
		// works the same way.
		_crazyDeathTimeout = UnityEngine.Random.Range(manager.MinInsanityDeathTimeout, manager.MaxInsanityDeathTimeout);
	}

	private void ResetCrazySabotageTimeout()
	{
		CharacterManager manager = SurvivalControl.TheCharacterManager;
		_crazySabotageTimeout = UnityEngine.Random.Range(manager.MinInsanitySabotageTimeout, manager.MaxInsanitySabotageTimeout);
	}

	private void ResetHurtTimeout()
	{
		_hurtTimeout = SurvivalControl.TheCharacterManager.HurtTimeout;
	}

	private void ResetSicknessTimeout()
	{
		_sicknessTimeout = SurvivalControl.TheCharacterManager.SicknessTimeout;
	}

	private bool CanGetCrazy()
	{
		// The comparison is strict: sanity equal to _sanityLevel does not make the character
		// crazy. CanGetTired and CanGetSick use the same rule.
		return _sanity < _sanityLevel;
	}

	private bool CanGetTired()
	{
		return _energy < _energyLevel;
	}

	private bool CanGetSick()
	{
		return _health < _sickLevel;
	}

	/// <summary>
	/// The dead character passed in is not used. The loss is rolled from the penalty range and
	/// ChangeSanity clamps the result at 0.
	/// </summary>
	public void ReactToDeath(Character character)
	{
		ChangeSanity(-UnityEngine.Random.Range(_sanityDeathPenaltyMin, _sanityDeathPenaltyMax));
	}

	/// <summary>
	/// Appends "null" for a character who cannot go, otherwise the name followed by "no" (tired),
	/// "yes" or "maybe". The yes/maybe answer comes from a fresh random roll in
	/// IsComingBackFromExpedition, so repeated calls can disagree.
	/// </summary>
	public void GenerateStatusConfigurationExpedition(List<string> parameters)
	{
		if (Dead || AwayOnExpedition || Gone)
		{
			parameters.Add("null");
		} else {
			parameters.Add(Name);

			if (Tired)
			{
				parameters.Add("no");
			} else {
				bool canReturn = IsComingBackFromExpedition(SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus);
				if (canReturn)
				{
					parameters.Add("yes");
				} else {
					parameters.Add("maybe");
				}
			}
		}
	}

	/// <summary>
	/// Returns false when a death change was pending, consuming it so the caller stops building
	/// this character's status; returns true otherwise. A pending change on a living character,
	/// such as after ForceAlive, adds nothing but still returns false. Reasons outside the switch
	/// add only "dead".
	/// </summary>
	public bool GenerateStatusConfigurationDead(List<string> parameters)
	{
		SurvivalControl sControl = SurvivalControl;
		if (_deathChanged)
		{
			_deathChanged = false;
			if (_dead)
			{
				parameters.Add("dead");
				switch(_deathReason)
				{
					case EDeathReason.THIRST:
						parameters.Add("thirsty");
					break;
					case EDeathReason.HUNGER:
						parameters.Add("hungry");
					break;
					case EDeathReason.SICKNESS:
						parameters.Add("sick");
					break;
					case EDeathReason.INJURIES:
						parameters.Add("hurt");
					break;
					case EDeathReason.INSANITY:
						parameters.Add("crazy");
					break;
					case EDeathReason.KILLED:
						parameters.Add("killed");
					break;
					case EDeathReason.KILLED_BY_PEOPLE:
						parameters.Add("killed");
						parameters.Add("people");
					break;
					case EDeathReason.KILLED_BY_CREATURES:
						parameters.Add("killed");
						parameters.Add("creatures");
					break;
					case EDeathReason.LOST_ON_EXPEDITION:
						parameters.Add("expedition");
					break;
					case EDeathReason.CAPTURED_ON_EXPEDITION:
						parameters.Add("expedition");
						parameters.Add("captured");
					break;
				}
				sControl.TheEventManager.RecordStory(sControl.TheEventManager.GetParametrisedShortStoryEntry(parameters), sControl.Data.DaysSurvived, Character.PARAM_MAX_VALUE);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reports at most one change per call, in a fixed priority order: hunger, thirst, sickness,
	/// sanity, fatigue, injury, tiredness. It returns true when a token was added, so callers can
	/// call repeatedly to drain the flags. While the character is away every flag stays pending.
	/// </summary>
	public bool GenerateStatusConfiguration(List<string> parameters, bool checkDead = true)
	{
		if (checkDead && !GenerateStatusConfigurationDead(parameters))
			return false;

		SurvivalControl sControl = SurvivalControl;
		if (_awayOnExpedition)
		{
			// True only on the first day away: a 3-day trip has _returnInDays 2 after one
			// UpdateExpedition. The method still returns false after appending.
			if (_expeditionTime - _returnInDays == 1)
			{
				parameters.Add("expedition");
			}
			return false;
		}

		if (_hungerChanged)
		{
			_hungerChanged = false;
			
			if (IsStarving())
			{
				parameters.Add("starvation");
			} else if (IsHungry())
			{
				parameters.Add("hungry");
			} else {
				parameters.Add("nothungry");
			}
			return true;
		}

		if (_thirstChanged)
		{
			_thirstChanged = false;
			
			if (IsDehydrated())
			{
				parameters.Add("dehydration");
			} else if (IsThirsty()) {
				parameters.Add("thirsty");
			} else {
				parameters.Add("notthirsty");
			}
			return true;
		}

		if (_sicknessChanged)
		{
			_sicknessChanged = false;
			if (_sick)
			{
				parameters.Add("sick");
			} else {
				parameters.Add("notsick");
			}
			return true;
		}

		if (_sanityChanged)
		{
			_sanityChanged = false;
			if (_crazy)
			{
				parameters.Add("crazy");
				SurvivalControl.TheEventManager.RecordStory(sControl.TheEventManager.GetParametrisedShortStoryEntry(parameters), sControl.Data.DaysSurvived, 5);
			} else {
				parameters.Add("notcrazy");
			}
			return true;
		}

		if (_fatigueChanged)
		{
			_fatigueChanged = false;
			if (_fatigued)
			{
				parameters.Add("fatigued");
			} else {
				parameters.Add("notfatigued");
			}
			return true;
		}

		if (_injuryChanged)
		{
			_injuryChanged = false;
			if (_hurt)
			{
				parameters.Add("hurt");
			} else {
				parameters.Add("nothurt");
			}
			return true;
		}

		if (_tirednessChanged)
		{
			_tirednessChanged = false;
			if (_tired)
			{
				parameters.Add("tired");
			} else {
				parameters.Add("nottired");
			}
			return true;
		}

		return false;
	}

	#region inventory
	
	public void ClearInventory()
	{
		_inventory.Clear();
	}

	public void AddToInventory(Item item)
	{
		_inventory.Add(item.SurvivalName);
	}

	/// <summary>
	/// Removes only the first matching entry, so duplicates survive one call each. The Item
	/// overload does the same through List.Remove.
	/// </summary>
	public void RemoveFromInventory(string name)
	{
		for(int i = 0; i < _inventory.Count; i++)
		{
			if (_inventory[i] == name)
			{
				_inventory.RemoveAt(i);
				break;
			}
		}
	}

	public void RemoveFromInventory(Item item)
	{
		_inventory.Remove(item.SurvivalName);
	}

	public bool HasInInventory(string name)
	{
		for(int i = 0; i < _inventory.Count; i++)
		{
			if (_inventory[i] == name)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasInInventory(Item item)
	{
		return HasInInventory(item.SurvivalName);
	}

	#endregion

	/// <summary>
	/// Hides only the parts recorded in _activeParts, using _object as the parent.
	/// </summary>
	public void Hide()
	{
		SurvivalControl sControl = SurvivalControl;
		for(int i = 0; i < _activeParts.Count; i++)
		{
			sControl.ShowItem(_activeParts[i].BodyPartName, false, _object);
		}
		_activeParts.Clear();
	}

	/// <summary>
	/// Hides the previous parts first, then chooses again. Nothing is drawn for gone or away
	/// characters, for dead characters who did not reach the bunker, or for deaths by absence. If a
	/// special part is shown, body, head, eyelids and layers are skipped; hair is shown only while
	/// alive, and the hat is always shown.
	/// </summary>
	public void Show()
	{
		if (_object == null)
		{
			_object = GameObject.Find(_name);
		}
		SurvivalControl sControl = SurvivalControl;
		if (_activeParts == null)
			_activeParts = new List<CharBodyPartData>();
		for(int i = 0; i < _activeParts.Count; i++)
		{
			sControl.ShowItem(_activeParts[i].BodyPartName, false, _object);
		}
		_activeParts.Clear();

		if (!_gone && !_awayOnExpedition && !(_dead && !_gotToBunker) && !(_dead && IsDeathReasonAbsence()))
		{
			CharBodyPartData forceResult = null;
			if (!ShowBestSpecialMatch(_specials) && !_dead)
			{
				ShowBestMatch(_bodies);
				// The chosen body is the last active part at this point, because the list was just
				// cleared. Its Variant is forced onto the later parts so they match the body. When
				// no body was chosen, variant 0 is forced instead.
				forceResult = _activeParts.Count > 0 ? _activeParts[_activeParts.Count - 1] : null;
				ShowBestMatch(_heads, forceResult == null ? 0 : forceResult.Variant);
				ShowBestMatch(_eyelids, forceResult == null ? 0 : forceResult.Variant);
				// OpenEyelids(true) hides the eyelid sprite, and false shows it. Only the first
				// active eyelid part is affected.
				OpenEyelids(true);
				ShowAllThatMatch(_layers, forceResult == null ? 0 : forceResult.Variant);
			}

			if (!_dead)
			{
				ShowBestMatch(_hair, forceResult == null ? 0 : forceResult.Variant);
			}

			ShowBestMatch(_hats, forceResult == null ? 0 : forceResult.Variant);
			UpdateHat();
		}
	}

	public void OpenEyelids(bool open)
	{
		for(int i = 0; i < _activeParts.Count; i++)
		{
			if (_activeParts[i].BodyPartType == CharBodyPartData.EBodyPartType.EYELIDS)
			{
				SurvivalControl.ShowItem(_activeParts[i].Handle, !open);
				break;
			}
		}
	}

	public CharBodyPartData GetActiveBodyPart(CharBodyPartData.EBodyPartType bodyPart)
	{
		for(int i = 0; i < _activeParts.Count; i++)
		{
			if (_activeParts[i].BodyPartType == bodyPart)
			{
				return _activeParts[i];
			}
		}

		return null;
	}

	public CharBodyPartData[] GetActiveBodyParts(CharBodyPartData.EBodyPartType bodyPart)
	{
		List<CharBodyPartData> result = null;
		for(int i = 0; i < _activeParts.Count; i++)
		{
			if (_activeParts[i].BodyPartType == bodyPart)
			{
				if (result == null)
					result = new List<CharBodyPartData>();

				result.Add(_activeParts[i]);
			}
		}
		// Returns null rather than an empty array when nothing matches.
		return result == null ? null : result.ToArray();
	}

	/// <summary>
	/// Within the forced variant (-1 means any), each of five flags scores +1 when character and
	/// part agree. A part needing a state the character lacks is excluded. A state the character
	/// has but the part lacks scores -1. A sick-only character scores 3 against a flagless part.
	/// Every surviving part is shown, best first.
	/// </summary>
	private bool ShowAllThatMatch(List<CharBodyPartData> parts, int forceVariant = -1)
	{
		if (parts == null)
		{
			return false;
		}
		SurvivalControl sControl = SurvivalControl;
		
		List<CharBodyPartData> matches = _matchList;
		matches.Clear();
		for(int i = 0; i < parts.Count; i++)
		{
			int matchedFlags = 0;

			if (forceVariant >= 0 && forceVariant != parts[i].Variant)
				continue;

			if ((_sick && parts[i].Sick) || (!_sick && !parts[i].Sick))
			{
				matchedFlags++;
			} else if (_sick && !parts[i].Sick)
			{
				matchedFlags--;
			} else if (!_sick && parts[i].Sick)
			{
				continue;
			}

			if ((_hurt && parts[i].Hurt) || (!_hurt && !parts[i].Hurt))
			{
				matchedFlags++;
			} else if (_hurt && !parts[i].Hurt)
			{
				matchedFlags--;
			} else if (!_hurt && parts[i].Hurt)
			{
				continue;
			}

			if ((_tired && parts[i].Tired) || (!_tired && !parts[i].Tired))
			{
				matchedFlags++;
			} else if (_tired && !parts[i].Tired)
			{
				matchedFlags--;
			} else if (!_tired && parts[i].Tired)
			{
				continue;
			}

			if ((_fatigued && parts[i].Fatigued) || (!_fatigued && !parts[i].Fatigued))
			{
				matchedFlags++;
			} else if (_fatigued && !parts[i].Fatigued)
			{
				matchedFlags--;
			} else if (!_fatigued && parts[i].Fatigued)
			{
				continue;
			}

			if ((_crazy && parts[i].Crazy) || (!_crazy && !parts[i].Crazy))
			{
				matchedFlags++;
			} else if (_crazy && !parts[i].Crazy)
			{
				matchedFlags--;
			} else if (!_crazy && parts[i].Crazy)
			{
				continue;
			}

			// The score is stored on the shared part data object, so it is overwritten on each
			// call.
			parts[i].Weight = matchedFlags;
			matches.Add(parts[i]);
		}

		if (matches.Count > 0)
		{
			// Descending by weight. List.Sort is unstable, so the order among equal weights is not
			// guaranteed.
			matches.Sort(delegate(CharBodyPartData x, CharBodyPartData y) {
				if (x.Weight < y.Weight) return 1;
				else if (x.Weight > y.Weight) return -1;
				return 0;
			});

			// limit to max of 99
			for(int i = 0; i < 99 && i < matches.Count; i++)
			{
				sControl.ShowItem(matches[i].BodyPartName, true, _object);
				_activeParts.Add(matches[i]);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Each part rolls independently, and float Random.Range includes both ends. A part is skipped
	/// when the roll exceeds ChanceToShow, so 1 always passes. The first part that passes and is a
	/// dead part for a dead character, or a non-dead part for a living special one, is shown.
	/// Living non-special characters never get one.
	/// </summary>
	private bool ShowBestSpecialMatch(List<CharBodyPartData> parts)
	{
		if (parts == null)
		{
			return false;
		}

		int result = -1;
		for(int i = 0; i < parts.Count; i++)
		{
			float chance = UnityEngine.Random.Range(0f, 1f);
			if (chance > parts[i].ChanceToShow)
				continue;
			if (parts[i].Dead)
			{
				if (_dead)
				{
					result = i;
					break;
				}
			} else if (_special && !_dead)
			{
				result = i;
				break;
			}
		}

		if (result >= 0)
		{	
			SurvivalControl.ShowItem(parts[result].BodyPartName, true, _object);
			_activeParts.Add(parts[result]);
			return true;
		}

		return false;
	}

	/// <summary>
	/// A dead character gets the last dead part in the list, and a special one the last part whose
	/// Tag equals _tag; forceVariant is ignored in both cases. Otherwise dead and tagged parts are
	/// excluded and the highest score wins, starting from -999 so any candidate beats the initial
	/// value.
	/// </summary>
	private CharBodyPartData ShowBestMatch(List<CharBodyPartData> parts, int forceVariant = -1)
	{
		if (parts == null)
		{
			return null;
		}

		SurvivalControl sControl = SurvivalControl;

		int result = -1;
		int bestScore = -999;
		
		for(int i = 0; i < parts.Count; i++)
		{
			int matchScore = 0;

			if (_dead)
			{
				if (parts[i].Dead)
				{
					result = i;
				} else {
					continue;
				}
			} else if (_special)
			{
				if (parts[i].Tag == _tag)
				{
					result = i;
				} else {
					continue;
				}
			} else {
				if (parts[i].Dead || !string.IsNullOrEmpty(parts[i].Tag))
					continue;

				if ((_sick && parts[i].Sick) || (!_sick && !parts[i].Sick))
				{
					matchScore++;
				} else {
					matchScore--;
				}

				if ((_hurt && parts[i].Hurt) || (!_hurt && !parts[i].Hurt))
				{
					matchScore++;
				} else {
					matchScore--;
				}

				if ((_tired && parts[i].Tired) || (!_tired && !parts[i].Tired))
				{
					matchScore++;
				} else {
					matchScore--;
				}

				if ((_fatigued && parts[i].Fatigued) || (!_fatigued && !parts[i].Fatigued))
				{
					matchScore++;
				} else {
					matchScore--;
				}

				if ((_crazy && parts[i].Crazy) || (!_crazy && !parts[i].Crazy))
				{
					matchScore++;
				} else {
					matchScore--;
				}

				// Matching progress adds 5. A character ahead by d stages adds 5 - d: progress 3
				// against a part at 1 adds 3. A part ahead of the character subtracts 5.
				if (_progressIndex == parts[i].ProgressIndex)
				{
					matchScore += 5;
				} else if (_progressIndex > parts[i].ProgressIndex)
				{
					matchScore += 5 - (_progressIndex - parts[i].ProgressIndex);
				} else {
					matchScore -= 5;
				}

				if (forceVariant >= 0 && forceVariant == parts[i].Variant)
				{
					// +100 outweighs every other term, so a part of the forced variant beats every
					// part of other variants.
					matchScore += PARAM_MAX_VALUE;
				}

				bool validResult = false;
				if (matchScore > bestScore)
				{
					validResult = true;
				} else if (matchScore == bestScore)
				{
					// On a tie the later part wins only if both it and the character are sick;
					// otherwise the earlier one is kept.
					if (parts[i].Sick && _sick)
						validResult = true;
				}
				
				if (validResult)
				{
					result = i;
					bestScore = matchScore;
				}
			}
		}

		if (result >= 0)
		{	
			sControl.ShowItem(parts[result].BodyPartName, true, _object);
			_activeParts.Add(parts[result]);
			return parts[result];
		}
		
		return null;
	}

	public void AddBodyPart(CharBodyPartData data)
	{
		// Flags are precomputed by CharacterManager before filing. Types without a case here are
		// silently dropped.
		data.Flags = CharacterManager.CalculateCharFlags(data.Crazy, data.Dead, data.Fatigued, data.Hurt, data.Sick, data.Tired, data.ProgressIndex);
		switch(data.BodyPartType)
		{
			case CharBodyPartData.EBodyPartType.BODY:
				if (_bodies == null)
					_bodies = new List<CharBodyPartData>();
				_bodies.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.EYELIDS:
				if (_eyelids == null)
					_eyelids = new List<CharBodyPartData>();
				_eyelids.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.HEAD:
				if (_heads == null)
					_heads = new List<CharBodyPartData>();
				_heads.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.LAYER:
				if (_layers == null)
					_layers = new List<CharBodyPartData>();
				_layers.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.SPECIAL:
				if (_specials == null)
					_specials = new List<CharBodyPartData>();
				_specials.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.HAT:
				if (_hats == null)
					_hats = new List<CharBodyPartData>();
				_hats.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.HAIR:
				if (_hair == null)
					_hair = new List<CharBodyPartData>();
				_hair.Add(data);
			break;
		}
	}

	/// <summary>
	/// Toggles every active part of the given type through its Handle. UpdateHat uses this to show
	/// or hide hair.
	/// </summary>
	private void ShowBodyPart(CharBodyPartData.EBodyPartType bodyPartType, bool show)
	{
		for(int i = 0; i < _activeParts.Count; i++)
		{
			if (_activeParts[i].BodyPartType == bodyPartType)
			{
				SurvivalControl.ShowItem(_activeParts[i].Handle, show);
			}
		}
	}

	/// <summary>
	/// Leaves the expedition without returning items or running events. SetDead calls it first. The
	/// manager's current expedition character is cleared only if it points at this character.
	/// </summary>
	public void TerminateExpedition()
	{
		if (_awayOnExpedition)
		{
			SurvivalControl sControl = SurvivalControl;
			if (sControl.TheEventManager.CurrentExpeditionChar == this)
			{
				sControl.TheEventManager.CurrentExpeditionChar = null;
			}
			_awayOnExpedition = false;
			_returnInDays = _expeditionTime = 0;
		}
	}

	public void GoOnExpedition(int minDays, int maxDays, bool ignoreExpeditionEvent, bool ignoreExpeditionRisks)
	{
		GameSessionData.Instance.Conclusion.AddExpeditionCount(1);
		Settings.Data.PlayerProfile.AddRecord("ExpeditionsUndertaken", 1);

		SurvivalControl sControl = SurvivalControl;

		sControl.SetEndDaySound("BunkerDoorClose");
		sControl.TheEventManager.CurrentExpeditionChar = this;
		_awayOnExpedition = true;
		_ignoreExpeditionEvent = ignoreExpeditionEvent;
		_ignoreExpeditionRisks = ignoreExpeditionRisks;
		_expeditionCount++;
		// maxDays + 1 makes the range inclusive: 2 and 4 give a 2..4 day trip. _expeditionTime
		// keeps this length after _returnInDays starts counting down.
		_returnInDays = UnityEngine.Random.Range(minDays, maxDays + 1);
		_expeditionTime = _returnInDays;
		
		// Every filled GUI inventory slot is moved onto the character, used up from the shelter
		// data and cleared.
		for(int i = 0; i < sControl.TheSurvivalGUI.InventoryItems.Length; i++)
		{
			Item item = sControl.TheSurvivalGUI.InventoryItems[i].ItemObject;
			if (item != null)
			{
				AddToInventory(item);
				sControl.Data.UseAvailableItem(item.SurvivalName, false);
				sControl.TheSurvivalGUI.InventoryItems[i].Clear();
			}
		}

		if (_inventory.Count > 0)
		{
			_reportInventory = true;
			_reportReturnInventory = false;
		}

		switch(Name)
		{
			case "dad":
				// Each name-specific record is given its current value plus one, while the general
				// counter above is passed 1. Other names update no per-character record.
				Settings.Data.PlayerProfile.AddRecord("DadExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("DadExpeditions") + 1);
			break;
			case "mom":
				Settings.Data.PlayerProfile.AddRecord("MomExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("MomExpeditions") + 1);
			break;
			case "son":
				Settings.Data.PlayerProfile.AddRecord("SonExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("SonExpeditions") + 1);
			break;
			case "daughter":
				Settings.Data.PlayerProfile.AddRecord("DaughterExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("DaughterExpeditions") + 1);
			break;
		}
	}

	/// <summary>
	/// Does nothing unless the character is away. A capture check runs first, then the return roll.
	/// A successful return applies events, energy and sickness effects, broken items and recovered
	/// items; a failed one is a loss on expedition. Finally, a living character gets one Update.
	/// </summary>
	public void ComeBackFromExpedition(bool autoFail = false)
	{
		if (_awayOnExpedition)
		{
			_returnInDays = 0;

			SurvivalControl sControl = SurvivalControl;

			_lastExpeditionReturnDay = sControl.Data.DaysSurvived;

			CharacterManager characterManager = SurvivalControl.TheCharacterManager;
			EventManager eventManager = SurvivalControl.TheEventManager;
			bool processItems = true;
			// The carried-over bonus is read and then reset, so it applies only to this return.
			// Each listed increaser item the character holds adds ExpeditionChanceIncrease.
			int expeditionBonus = sControl.TheEventManager.NextExpeditionReturnChanceBonus;
			
			sControl.TheEventManager.NextExpeditionReturnChanceBonus = 0;
			
			// Computed once and used by the capture check, the return roll and both executed
			// events.
			bool canUseProtection = sControl.TheEventManager.CanUseProtection();

			if (sControl.TheEventManager.ExpeditionChanceIncreasers != null)
			{
				for(int i = 0; i < sControl.TheEventManager.ExpeditionChanceIncreasers.Length; i++)
				{
					if (HasInInventory(sControl.TheEventManager.ExpeditionChanceIncreasers[i]))
					{
						expeditionBonus += sControl.TheEventManager.ExpeditionChanceIncrease;
					}
				}
			}

			// SetDead comes last in the && chain, so it is called only when every other condition
			// holds. If it refuses, items are still processed.
			if (!_special && eventManager.IsCountdownUp() && !_ignoreExpeditionRisks &&
				!eventManager.CanExpeditionDodgeBandits(expeditionBonus) && !canUseProtection && 
				SetDead(EDeathReason.CAPTURED_ON_EXPEDITION))
			{
				processItems = false;
			}

			if (processItems)
			{
				bool comingBack = !autoFail && (IsComingBackFromExpedition(expeditionBonus) || _ignoreExpeditionRisks);

				if (comingBack)
				{
					sControl.TheEventManager.GetStatusInfo(sControl.TheSurvivalGUI.StatusText, _expeditionReturnParams);
					SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, _inventory.Count > 0 ? 1 : 2, true, true);
					// Marks where the return text ends, so recovered-item icons are inserted
					// there, ahead of any text the events append later.
					int itemLastPos = sControl.TheSurvivalGUI.StatusText.Length;
					if (sControl.TheEventManager.IsProtectorItemActive())
					{
						Item protectorItem = sControl.TheItemManager.GetItemTemplate(sControl.TheEventManager.CurrentProtectorItem);
						if (protectorItem != null)
						{
							sControl.TheEventManager.GetExpeditionInfo(sControl.TheSurvivalGUI.StatusText, new string[] { "absence", "padlock" });
							SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 1, true, true);

							sControl.Data.UseAvailableItem(protectorItem.SurvivalName, false);
							sControl.TheSurvivalGUI.StatusText.AppendFormat("{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">", SurvivalGUI.Markup_Minus, 1, protectorItem.IconName);
							SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 2, true, true);

							sControl.TheEventManager.ResetCurrentProtectorItem();
						}
					}

					if (!_ignoreExpeditionRisks && sControl.TheEventManager.TryToStartCountdown())
					{
						sControl.TheEventManager.GetStatusInfo(sControl.TheSurvivalGUI.StatusText, _expeditionNoticedParams);
						SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 2, true, true);
						sControl.TheEventManager.RecordStory(sControl.TheEventManager.GetParametrisedShortStoryEntry(_expeditionNoticedParams), sControl.Data.DaysSurvived, PARAM_MAX_VALUE);
					}

					// Cleared before the events run and before the closing Update, which only
					// processes characters who are not away.
					_awayOnExpedition = false;
					if (!_ignoreExpeditionEvent)
					{
						int effectsApplied = eventManager.ExecuteEvent(eventManager.SelectNextExpeditionEvent(), SurvivalControl.Data.DaysSurvived, false, true, canUseProtection);
						eventManager.ExecuteEvent(eventManager.FindEvent("PostExpedition", false), SurvivalControl.Data.DaysSurvived, false, true, canUseProtection);
						// Falls back to the generic end-of-expedition text when the selected event
						// applied no effects.
						if (effectsApplied == 0)
						{
							eventManager.GetExpeditionEndInfo(sControl.TheSurvivalGUI.StatusText, _expeditionEndParams);
							SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 2, true, true);
						}
					}
					_ignoreExpeditionEvent = false;

					if (!_dead)
					{
						sControl.SetStartDaySound("BunkerDoorOpen");
						if (!_ignoreExpeditionRisks)
						{
							ChangeEnergy(UnityEngine.Random.Range(sControl.TheEventManager.ExpeditionEnergyDropMin, sControl.TheEventManager.ExpeditionEnergyDropMax));
							
							bool gasMask = HasInInventory("gasmask");
							// Fallout is checked on the departure day, DaysSurvived minus the trip
							// length. Carrying "gasmask" forces the chance to 0.
							int chanceToGetSick = sControl.TheEventManager.IsFallout(sControl.Data.DaysSurvived - _expeditionTime) ? sControl.TheEventManager.ChanceToGetSickOnFallout : sControl.TheEventManager.ChanceToGetSickAfterFallout;
							if (gasMask)
							{
								chanceToGetSick = 0;
							}
							bool getSick = UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < chanceToGetSick;
							if (getSick)
							{
								ChangeHealth(UnityEngine.Random.Range(sControl.TheCharacterManager.ExpeditionSickHealthDecreaseMin, sControl.TheCharacterManager.ExpeditionSickHealthDecreaseMax));
								if (_health == 0)
								{
									// A sickness drop that would leave health at 0 instead leaves
									// it at PARAM_MIN_RAND_VALUE.
									_health = Character.PARAM_MIN_RAND_VALUE;
								}
							}
							// Hunger resets to the level and the food count becomes the trip
							// length, so the closing Update subtracts the whole trip at once.
							// After a 3-day trip with a modifier of 5, hunger falls 15 below the
							// level, which makes the character very hungry and costs health.
							_daysSinceFood = _expeditionTime;
							_hunger = _hungerLevel;
						}
						DaysSinceWater = 0;

						string[] param = new string[2];
						param[0] = "broken";
						// Iterates backwards because entries are removed. Only items the shelter
						// does not already have can break. Removal goes through the event
						// manager's current expedition character, which GoOnExpedition set to this
						// character.
						for (int i = _inventory.Count - 1; i >= 0; i--)
						{
							if (UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < sControl.TheEventManager.ChanceToBreakExpeditionInventory)
							{
								Item item = sControl.TheItemManager.GetItemTemplate(_inventory[i]);
								if (item != null && !sControl.Data.IsAvailable(item.SurvivalName))
								{
									eventManager.CurrentExpeditionChar.RemoveFromInventory(item.SurvivalName);
									if (sControl.Data.CanBeDamaged(item.SurvivalName))
									{
										sControl.Data.AddDamagedItem(item.SurvivalName, 1);
									}
									param[1] = item.SurvivalName;
									sControl.TheEventManager.GetStatusInfo(sControl.TheSurvivalGUI.StatusText, param);
									SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 1, true, true);
									sControl.TheSurvivalGUI.StatusText.AppendFormat("{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">", SurvivalGUI.Markup_Minus, 1, item.IconName);
									SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 2, true, true);
								}
							}
						}

						// Each remaining item the shelter does not already have is added once, and
						// its icon caption is inserted at itemLastPos, which then advances past
						// it. Items the shelter already has are not added again.
						for (int i = 0; i < _inventory.Count; i++)
						{
							if (!sControl.Data.IsAvailable(_inventory[i]))
							{
								sControl.Data.AddAvailableItem(_inventory[i], 1);
								string caption = string.Format("{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">", SurvivalGUI.Markup_Plus, 1, sControl.TheItemManager.GetItemTemplate(_inventory[i]).IconName);
								sControl.TheSurvivalGUI.StatusText.Insert(itemLastPos, caption);
								itemLastPos += caption.Length;
								sControl.TheSurvivalGUI.StatusText.Insert(itemLastPos, "  ");
								itemLastPos += "  ".Length;
							}
						}

						if (_inventory.Count > 0)
						{
							SurvivalGUI.AddLineBreak(sControl.TheSurvivalGUI.StatusText, 2, false, false, itemLastPos);
							ClearInventory();
						}

						GameSessionData.Instance.Conclusion.AddSuccessfulExpeditions(1);
					}
				} else {
					// SetDead also clears the away flag through TerminateExpedition. The explicit
					// reset covers the case where SetDead refuses because CanDie is false.
					SetDead(EDeathReason.LOST_ON_EXPEDITION);
					_awayOnExpedition = false;
				}
			}

			if (!Dead)
			{
				bool runExpeditionEvent = false;
				// Applies one day of processing on the return day. The expedition-event result is
				// discarded.
				Update(sControl.Data.DaysSurvived, characterManager, ref runExpeditionEvent);
			}

			_ignoreExpeditionRisks = false;
			eventManager.CurrentExpeditionChar = null;
		}
	}

	public bool IsComingBackFromExpedition(int chanceBonus)
	{
		CharacterManager manager = SurvivalControl.TheCharacterManager;

		// Integer average, truncated: energy 60, health 80 and sanity 70 give 70. With a random 5
		// and no bonus the chance is 75, so a 0..99 roll succeeds on 75 of 100 values. The
		// tutorial sets the chance to 100. Special characters always return, and so does anyone
		// when CanUseProtection holds.
		int avgCharLevel = (_energy + _health + _sanity) / 3;
		int chance = GameSessionData.Instance.Setup.GameType == EGameType.TUTORIAL ? PARAM_MAX_VALUE : avgCharLevel + UnityEngine.Random.Range(manager.ExpeditionChanceMin, manager.ExpeditionChanceMax);
		chance += chanceBonus;
		return _special || UnityEngine.Random.Range(0, PARAM_MAX_VALUE) < chance || SurvivalControl.TheEventManager.CanUseProtection();
	}

	public bool UpdateExpedition()
	{
		// Returns true once the count reaches 0: a 3-day trip returns true on the third call. The
		// count keeps going negative, so later calls also return true.
		_returnInDays--;
		if (_returnInDays <= 0)
		{
			return true;
		}
		return false;
	}

	private bool IsDeathReasonAbsence()
	{
		// Deaths for which Show draws no body.
		return _deathReason == EDeathReason.LOST_ON_EXPEDITION || _deathReason == EDeathReason.CAPTURED_ON_EXPEDITION || _deathReason == EDeathReason.INSANITY || _deathReason == EDeathReason.KILLED_BY_CREATURES || _deathReason == EDeathReason.KILLED_BY_PEOPLE;
	}

	public bool CanDie()
	{
		EventManager eventManager = SurvivalControl.TheEventManager;
		// Once the goal is achieved, SetDead refuses every death.
		if (eventManager.GoalAchieved)
			return false;

		return true;
	}

	public bool SetDead(EDeathReason reason = EDeathReason.KILLED)
	{
		// Returns false without changing anything if already dead or CanDie fails. The expedition
		// is terminated first so the manager stops pointing at this character. The killed reasons
		// update no death record.
		if (_dead || !CanDie())
			return false;

		TerminateExpedition();

		_dead = true;
		_deathChanged = true;
		_deathReason = reason;
		_awayOnExpedition = false;
		_gone = false;

		switch(reason)
		{
			case EDeathReason.HUNGER: Settings.Data.PlayerProfile.AddRecord("HungerPerished", 1); break;
			case EDeathReason.THIRST: Settings.Data.PlayerProfile.AddRecord("ThirstPerished", 1); break;
			case EDeathReason.SICKNESS: Settings.Data.PlayerProfile.AddRecord("SicknessPerished", 1); break;
			case EDeathReason.INJURIES: Settings.Data.PlayerProfile.AddRecord("InjuryPerished", 1); break;
			case EDeathReason.INSANITY: Settings.Data.PlayerProfile.AddRecord("InsanityPerished", 1); break;
			case EDeathReason.CAPTURED_ON_EXPEDITION: Settings.Data.PlayerProfile.AddRecord("ExpeditionsPerished", 1); break;
			case EDeathReason.LOST_ON_EXPEDITION: Settings.Data.PlayerProfile.AddRecord("ExpeditionsPerished", 1); break;
		}

		return true;
	}

	public bool IsVeryHungry()
	{
		return _hunger < _hungerLevel;
	}

	public bool IsHungry()
	{
		// The midpoint between the level and the maximum: level 40 gives 70, so hunger 69 counts
		// as hungry.
		int lvl = _hungerLevel + (PARAM_MAX_VALUE - _hungerLevel) / 2;
		return _hunger < lvl;
	}

	public bool IsStarving()
	{
		return _hunger <= SurvivalControl.TheCharacterManager.StarvationLevel;
	}

	public bool IsDehydrated()
	{
		// One day before the death limit: with ThirstDeathTimeout 6 the character is dehydrated
		// from 5 days. Special characters are never dehydrated or thirsty.
		return _special ? false : _daysSinceWater + 1 >= SurvivalControl.TheCharacterManager.ThirstDeathTimeout;
	}

	public bool IsThirsty()
	{
		// Integer division: a timeout of 7 makes the character thirsty from 3 days.
		return _special ? false : _daysSinceWater >= SurvivalControl.TheCharacterManager.ThirstDeathTimeout / 2;
	}

	public void ChangeEnergy(int delta)
	{
		_energy += delta;
		_energy = Mathf.Clamp(_energy, 0, PARAM_MAX_VALUE);
	} 

	/// <summary>
	/// The bool overloads jump straight to PARAM_MAX_VALUE or 0.
	/// </summary>
	public void ChangeEnergy(bool max)
	{
		_energy = max ? PARAM_MAX_VALUE : 0;
	}

	public void ChangeHealth(int delta)
	{
		_health += delta;
		_health = Mathf.Clamp(_health, 0, PARAM_MAX_VALUE);
	} 

	public void ChangeHealth(bool max)
	{
		_health = max ? PARAM_MAX_VALUE : 0;
	}

	public void ChangeHunger(int delta)
	{
		_hunger += delta;
		_hunger = Mathf.Clamp(_hunger, 0, PARAM_MAX_VALUE);
	} 

	public void ChangeHunger(bool max)
	{
		_hunger = max ? PARAM_MAX_VALUE : 0;
	}

	public void ChangeSanity(int delta)
	{
		_sanity += delta;
		_sanity = Mathf.Clamp(_sanity, 0, PARAM_MAX_VALUE);
	} 

	public void ChangeSanity(bool max)
	{
		_sanity = max ? PARAM_MAX_VALUE : 0;
	}

	/// <summary>
	/// Acts only when the flag differs. forceLevel changes the stat rather than the flag and leaves
	/// Update to flip the flag. maxedLevel passes the current, old flag, so becoming crazy sets
	/// sanity to 0. Otherwise sanity lands just past the level: level 30 gives 29 when becoming
	/// crazy and 31 when recovering. Without forceLevel the Crazy setter runs, which special
	/// characters block.
	/// </summary>
	public void SetCrazy(bool crazy, bool forceLevel, bool maxedLevel = false)
	{
		if (_crazy != crazy)
		{
			if (forceLevel)
			{
				if (maxedLevel)
				{
					ChangeSanity(_crazy);
				} else {
					_sanity = _sanityLevel + (_crazy ? 1 : -1);
				}
			} else {
				Crazy = crazy;
			}
		}
	}

	/// <summary>
	/// Same scheme as SetCrazy, applied to energy and _energyLevel.
	/// </summary>
	public void SetTired(bool tired, bool forceLevel, bool maxedLevel = false)
	{
		if (_tired != tired)
		{
			if (forceLevel)
			{
				if (maxedLevel)
				{
					ChangeEnergy(_tired);
				} else {
					_energy = _energyLevel + (_tired ? 1 : -1);
				}
			} else {
				Tired = tired;
			}
		}
	}

	public void SetHungry(bool hungry)
	{
		// Becoming very hungry sets hunger to 0, and leaving that state sets it to 100. Nothing
		// happens when the state already matches.
		if (IsVeryHungry() != hungry)
		{
			if (IsVeryHungry())
			{
				_hunger = PARAM_MAX_VALUE;
			} else {
				_hunger = 0;
			}
		}
	}

	/// <summary>
	/// Same scheme as SetCrazy, applied to health and _sickLevel.
	/// </summary>
	public void SetSick(bool sick, bool forceLevel, bool maxedLevel = false)
	{
		if (_sick != sick)
		{
			if (forceLevel)
			{
				if (maxedLevel)
				{
					ChangeHealth(_sick);
				} else {
					_health = _sickLevel + (_sick ? 1 : -1);
				}
			} else {
				Sick = sick;
			}
		}
	}

	public void SetGone(bool val)
	{
		Gone = val;
	}

	/// <summary>
	/// Without a hat, hair is shown. With one, its "showhair" parameter decides, and when
	/// GetParameterBool returns false _showHair keeps its previous value. The GUI is refreshed
	/// afterwards.
	/// </summary>
	private void UpdateHat()
	{
		bool hatExists = !string.IsNullOrEmpty(_currentHat);
		GameUnlock hat = hatExists ? GetCurrentHat() : null;
		if (hat == null)
			_showHair = true;
		else {
			bool showhair = true;
			if (hat.GetParameterBool("showhair", ref showhair))
				_showHair = showhair;
		}
		ShowBodyPart(CharBodyPartData.EBodyPartType.HAIR, _showHair);

		SurvivalControl.TheSurvivalGUI.UpdateHat(hatExists, _hats, hat, _name);
	}

	/// <summary>
	/// Returns null when no hat is set or the id is not among this character's unlocks.
	/// </summary>
	private GameUnlock GetCurrentHat()
	{
		if (!string.IsNullOrEmpty(_currentHat) && _availableHats != null && _availableHats.Length > 0)
		{
			for(int i = 0; i < _availableHats.Length; i++)
			{
				if (_availableHats[i].Id == _currentHat)
				{
					return _availableHats[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Steps forward from the current hat to the next unlocked one, starting at index 0 when none
	/// is set. If none follows, it calls SetHat(null) and returns null, which makes cycling wrap
	/// through "no hat". With unlocked A, locked B and unlocked C: A goes to C, C goes to none, and
	/// none goes to A.
	/// </summary>
	private GameUnlock GetNextAvailableHat()
	{
		if (_availableHats != null && _availableHats.Length > 0)
		{
			int index = -1;
			if (!string.IsNullOrEmpty(_currentHat))
			{
				for(int i = 0; i < _availableHats.Length; i++)
				{
					if (_availableHats[i].Id == _currentHat)
					{
						index = i;
						break;
					}
				}
			}
			int nextIndex = index;
			for(int i = index + 1; i < _availableHats.Length; i++)
			{
				if (_availableHats[i].Unlocked)
				{
					nextIndex = i;
					break;
				}
			}
			if (nextIndex == index)
			{
				SetHat(null);
			} else {
				return _availableHats[nextIndex];
			}
		}

		return null;
	}

	/// <summary>
	/// Persisted to the profile except in the scavenge challenge. Visuals are not refreshed here;
	/// ChangeHat calls UpdateHat.
	/// </summary>
	public void SetHat(string id = null)
	{
		_currentHat = id;
		if (GameSessionData.Instance.Setup.GameType != EGameType.CHALLENGE_SCAVENGE)
			Settings.Data.PlayerProfile.SetCurrentHat(Name, _currentHat);
	}

	/// <summary>
	/// Does nothing without unlocks. A null id cycles to the next hat and grants the achievement
	/// only when a hat is returned. Returns true, after refreshing the hat, only when the id
	/// actually changed, which includes cycling to no hat.
	/// </summary>
	public bool ChangeHat(string id = null)
	{
		if (_availableHats != null && _availableHats.Length > 0)
		{
			string oldHat = _currentHat;
			if (string.IsNullOrEmpty(id))
			{
				GameUnlock hat = GetNextAvailableHat();
				if (hat != null)
				{
					Settings.Data.PlayerProfile.UnlockAchievement("ACH_MADHATTER");
					SetHat(hat.Id);
				}
			} else {
				SetHat(id);
			}
			if (_currentHat != oldHat)
			{
				UpdateHat();
				return true;
			}
		}
		return false;
	}
}
