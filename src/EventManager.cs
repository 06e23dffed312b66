/*
 * Owns the survival event database and the event state that carries from day to day. It loads
 * SurvivalEvent assets from Resources and splits them by tag into a main pool and an expedition
 * pool. It picks a random passing event for the day. ExecuteEvent applies a chosen event and
 * records the items it added or removed and the ration changes. It also tracks a protector item, a
 * countdown end day and a capped story log. SaveGame and LoadGame write and read these in one
 * fixed order. Game state is reached through Control, which is cached and looked up again when its
 * object is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

public enum EEventDatabaseType
{
	Null,
	Main,
	Expedition
}

public class EventManager : ISaveable
{
	[Serializable()]
	public class Story
	{
		public string Text;
		public int Day;
		public int Priority;
	}

	/// <summary>
	/// The fixed family order. It is used to walk the characters and, in GetEntry, to tell names
	/// apart from other parameters.
	/// </summary>
	public static readonly string[] CharacterNames = { "dad", "mom", "son", "daughter" };

	private const string STANDARD_EVENTS = "Events/Standard";
	private const string EXPEDITION_TAG = "expedition";
	/// <summary>
	/// When the log grows past this cap, the lowest-priority story is dropped.
	/// </summary>
	private const int MAX_STORIES = 30;
	private const int FALLOUT_DAYS = 10;
	/// <summary>
	/// Percent chance on each TryToStartCountdown call.
	/// </summary>
	private const int COUNTDOWN_CHANCE = 25;
	private const int COUNTDOWN_MIN_DAYS = 3;
	private const int COUNTDOWN_MAX_DAYS = 7;
	/// <summary>
	/// Base percent, raised by the caller's bonus.
	/// </summary>
	private const int DODGE_BANDITS_CHANCE = 40;

	/// <summary>
	/// Cached by Control and refreshed when it is null or destroyed.
	/// </summary>
	private static SurvivalControl _control = null;

	public List<SurvivalEvent> Events = new List<SurvivalEvent>();
	public List<Story> Stories = new List<Story>();

	/// <summary>
	/// The only item CanUseProtection looks for.
	/// </summary>
	private readonly string[] _protectorItems = { "padlock" };
	private readonly string[] _expeditionChanceIncreasers = { "map", "flashlight" };
	private readonly List<Item> _addedItems = new List<Item>();
	private readonly List<Item> _removedItems = new List<Item>();
	/// <summary>
	/// Reset on each ExecuteEvent; only a used food or water ration is subtracted here.
	/// </summary>
	private float _foodChange = 0;
	private float _waterChange = 0;
	private string _currentProtectorItem = null;
	/// <summary>
	/// 0 means no countdown; otherwise it holds the day the countdown ends.
	/// </summary>
	private int _countdownEndDay = 0;

	public EventManager()
	{
		LoadEvents();
	}

	public static SurvivalControl Control
	{
		get
		{
			// Unity's null check is false for a controller destroyed with an earlier scene, which
			// triggers a fresh lookup.
			if( !_control || !_control.gameObject )
			{
				_control = GlobalTools.GetController<SurvivalControl>();
			}
			
			return _control;
		}
	}

	public SurvivalEvent CurrentEvent { get; set; }
	public Character CurrentExpeditionChar { get; set; }
	public int NextExpeditionReturnChanceBonus { get; set; }
	public bool GoalAchieved { get; set; }

	public bool ExpeditionRunning { get { return CurrentExpeditionChar != null; } }
	public List<Item> AddedItems { get { return _addedItems; } }
	public List<Item> RemovedItems { get { return _removedItems; } }
	public float FoodChange { get { return _foodChange; } }
	public float WaterChange { get { return _waterChange; } }
	public string CurrentProtectorItem { get { return _currentProtectorItem; } }
	public string[] ExpeditionChanceIncreasers { get { return _expeditionChanceIncreasers; } }
	public int ExpeditionChanceIncrease { get { return 10; } }
	public int ExpeditionEnergyDropMin { get { return -30; } }
	public int ExpeditionEnergyDropMax { get { return -10; } }
	public int ChanceToGetSickOnFallout { get { return 60; } }
	public int ChanceToGetSickAfterFallout { get { return 15; } }
	public int ChanceToBreakExpeditionInventory { get { return 15; } }

	private void LoadEvents()
	{
		string path = GameSessionData.Instance.CustomEventsPath;
		Events = new List<SurvivalEvent>( Resources.LoadAll<SurvivalEvent>( String.IsNullOrEmpty( path ) ? STANDARD_EVENTS : path ) );
		
		for( int i = 0; i < Events.Count; i++ )
		{
			SurvivalEvent ev = Events[i];
			// An event with no name takes its asset name, which FindEvent and the save data use as
			// its key.
			if( String.IsNullOrEmpty( ev.Name ) )
			{
				ev.Name = ev.name;
			}
			// 0 means not scheduled, and PickEvent never drops unscheduled events.
			ev.NextOcurrenceDay = 0;
			ev.SetEventType( ev.TestTag( EXPEDITION_TAG ) ? EEventDatabaseType.Expedition : EEventDatabaseType.Main );
		}
	}

	// The day's event: a random one of those whose test passes today; it becomes CurrentEvent (null when none).
	public SurvivalEvent SelectNextEvent( int day )
	{
		CurrentEvent = PickEvent( EEventDatabaseType.Main, day );
		
		if( CurrentEvent != null )
		{
			// Only main events become current and get initialized; an expedition pick is returned
			// as it is and not stored.
			CurrentEvent.Initialize();
		}
		
		return CurrentEvent;
	}

	public SurvivalEvent SelectNextExpeditionEvent()
	{
		return PickEvent( EEventDatabaseType.Expedition, Control.Data.DaysSurvived );
	}

	private SurvivalEvent PickEvent( EEventDatabaseType type, int day )
	{
		// Scheduled events whose HasExpired holds leave the database before candidates are chosen.
		Events.RemoveAll( e => e.NextOcurrenceDay > 0 && e.HasExpired( day ) );
		List<SurvivalEvent> candidates = Events.FindAll( e => e.GetEventType() == type && e.CanBeRandomlyChosen && e.Test( null, null, day ) );
		
		// Each candidate is equally likely; the result is null when none qualifies.
		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range( 0, candidates.Count )] : null;
	}

	public SurvivalEvent FindEvent( string eventName, bool mustPassTest )
	{
		SurvivalEvent ev = Events.Find( e => e.Name == eventName );
		
		// With mustPassTest false, the event is returned whatever today's test says, as LoadGame
		// relies on.
		if( ev != null && mustPassTest && !ev.Test( null, null, Control.Data.DaysSurvived ) )
		{
			return null;
		}
		
		return ev;
	}

	// Applies an event: the used item (or "food"/"water") taken when the event says so, then its pre, success or
	// fail, and post effects. Returns how many success/fail effects applied.
	public int ExecuteEvent( SurvivalEvent ev, int day, bool success, bool useDescription, bool protection, string itemUsed = null )
	{
		if( ev == null )
		{
			return 0;
		}
		
		SurvivalData data = Control.Data;
		bool food = itemUsed == "food";
		bool water = itemUsed == "water";
		bool itemsRemoved = false;
		
		ResetAddedAndRemoved();
		
		// The decision item is taken only when the event removes or damages it. Food and water
		// each cost one ration unit, which is also logged in the change totals.
		if( !String.IsNullOrEmpty( itemUsed ) && ( ev.RemoveUsedItem || ev.DamageUsedItem ) )
		{
			itemsRemoved = true;
			if( food )
			{
				Control.TheRationManager.Food -= 1;
				_foodChange -= 1;
			}
			else if( water )
			{
				Control.TheRationManager.Water -= 1;
				_waterChange -= 1;
			}
			else if( data.IsAvailable( itemUsed ) )
			{
				RemoveItem( itemUsed );
				// The item is always removed. A damaged copy comes back only for a damage event
				// whose item can be damaged.
				if( !ev.RemoveUsedItem && data.CanBeDamaged( itemUsed ) )
				{
					data.AddDamagedItem( itemUsed, 1 );
				}
			}
		}
		
		// Other listed items the family has are removed as well, apart from the one used.
		if( ev.RemoveUnusedItems )
		{
			List<string> items = ev.GetItems();
			for( int i = 0; i < items.Count; i++ )
			{
				if( items[i] != itemUsed && data.IsAvailable( items[i] ) )
				{
					RemoveItem( items[i] );
					itemsRemoved = true;
				}
			}
		}
		
		ev.PreExecute();
		// Food and water go in as flags rather than as itemUsed, so for them the event receives
		// null as the item.
		int count = ev.Execute( success, food || water ? null : itemUsed, food, water, itemsRemoved, useDescription, protection );
		ev.PostExecute( itemUsed );
		
		// A one-shot event leaves the database; any other event gets its next day scheduled.
		if( ev.RemoveAfterUse )
		{
			Events.Remove( ev );
		}
		else
		{
			ev.ScheduleRecurrence( day );
		}
		
		return count;
	}

	public void RemoveItem( string itemName )
	{
		// Uses one unit and logs the item's template, when there is one, in RemovedItems.
		Control.Data.UseAvailableItem( itemName, false );
		Item item = Control.TheItemManager.GetItemTemplate( itemName );
		if( item != null )
		{
			_removedItems.Add( item );
		}
	}

	/// <summary>
	/// Called at the start of ExecuteEvent so that these values cover only the latest event.
	/// </summary>
	public void ResetAddedAndRemoved()
	{
		_addedItems.Clear();
		_removedItems.Clear();
		_foodChange = 0;
		_waterChange = 0;
	}

	public bool CanUseProtection()
	{
		_currentProtectorItem = null;
		
		// Checked only while someone is on an expedition; with nobody away this returns false and
		// the item stays cleared.
		for( int i = 0; i < _protectorItems.Length && CurrentExpeditionChar != null; i++ )
		{
			if( Control.Data.IsAvailable( _protectorItems[i] ) )
			{
				_currentProtectorItem = _protectorItems[i];
				break;
			}
		}
		
		return _currentProtectorItem != null;
	}

	public bool IsProtectorItemActive()
	{
		// Reads the choice made by the last CanUseProtection call.
		return !String.IsNullOrEmpty( _currentProtectorItem );
	}

	public void ResetCurrentProtectorItem()
	{
		_currentProtectorItem = null;
	}

	public bool TryToStartCountdown()
	{
		// An existing countdown blocks a new one; otherwise a 25% roll decides.
		if( _countdownEndDay > 0 || UnityEngine.Random.Range( 0, 100 ) >= COUNTDOWN_CHANCE )
		{
			return false;
		}
		
		// The +1 makes 7 reachable. Example: on day 12 the countdown ends on a day from 15 to 19.
		_countdownEndDay = Control.Data.DaysSurvived + UnityEngine.Random.Range( COUNTDOWN_MIN_DAYS, COUNTDOWN_MAX_DAYS + 1 );
		return true;
	}

	public bool IsCountdownUp()
	{
		// True from the end day onward.
		return _countdownEndDay > 0 && Control.Data.DaysSurvived >= _countdownEndDay;
	}

	public bool CanExpeditionDodgeBandits( int chanceBonus )
	{
		// Example: a bonus of 10 gives success on 50 of the 100 possible rolls.
		return UnityEngine.Random.Range( 0, 100 ) < DODGE_BANDITS_CHANCE + chanceBonus;
	}

	public bool IsFallout( int day )
	{
		// Days up to and including 10 count as fallout.
		return day <= FALLOUT_DAYS;
	}

	public void GetStatusInfo( StringBuilder sb, string[] parameters )
	{
		sb.Append( GetEntry( "status_", parameters ) );
	}

	public void GetExpeditionInfo( StringBuilder sb, string[] parameters )
	{
		// Expedition texts are built from the same status_ keys.
		GetStatusInfo( sb, parameters );
	}

	public void GetExpeditionEndInfo( StringBuilder sb, string[] parameters )
	{
		GetStatusInfo( sb, parameters );
	}

	public string GetParametrisedShortStoryEntry( IList<string> parameters )
	{
		return GetEntry( "story_", parameters );
	}

	// The text keyed by the prefix and the parameters other than character names, joined by "_" (trailing
	// parameters are dropped until a key exists); {0} in it is the character named (else the one away).
	private string GetEntry( string prefix, IList<string> parameters )
	{
		LocalizationManager loc = Settings.Data.LocalizationManager;
		string name = CurrentExpeditionChar != null ? CurrentExpeditionChar.Name : string.Empty;
		List<string> parts = new List<string>();
		
		for( int i = 0; i < parameters.Count; i++ )
		{
			// Character names are taken out wherever they appear, and the last one wins.
			if( Array.IndexOf( CharacterNames, parameters[i] ) >= 0 )
			{
				name = parameters[i];
			}
			else
			{
				parts.Add( parameters[i] );
			}
		}
		
		// Example: story_ with {"food","dad","found","x"} tries story_food_found_x, then
		// story_food_found, then story_food.
		for( int n = parts.Count; n > 0; n-- )
		{
			string key = prefix + String.Join( "_", parts.GetRange( 0, n ) );
			string text = loc.GetValue( key );
			// A value equal to its key is treated as a missing text.
			if( text != key )
			{
				return String.Format( text, loc.GetValue( "ev_" + name ) );
			}
		}
		
		// Empty when no key matches, including when every parameter was a name.
		return string.Empty;
	}

	public void RecordStory( string story, int day, int priority )
	{
		if( String.IsNullOrEmpty( story ) )
		{
			return;
		}
		
		// Stored already localized, so saved stories keep the text as it was when recorded.
		Stories.Add( new Story { Text = Settings.Data.LocalizationManager.GetValue( story ), Day = day, Priority = priority } );
		
		if( Stories.Count > MAX_STORIES )
		{
			int lowest = 0;
			for( int i = 1; i < Stories.Count; i++ )
			{
				// Strict less-than removes the earliest story among equal lowest priorities, so
				// the new story is dropped only if its priority is below every other.
				if( Stories[i].Priority < Stories[lowest].Priority ) lowest = i;
			}
			Stories.RemoveAt( lowest );
		}
	}

	/// <summary>
	/// Writes eight values in a fixed order that LoadGame reads back in exactly the same order, so
	/// both must change together.
	/// </summary>
	public void SaveGame( BinaryFormatter bf, FileStream file )
	{
		List<string> names = new List<string>();
		List<int> days = new List<int>();
		for( int i = 0; i < Events.Count; i++ )
		{
			names.Add( Events[i].Name );
			days.Add( Events[i].NextOcurrenceDay );
		}
		
		// Parallel lists: index i of each belongs to the same event.
		bf.Serialize( file, names );
		bf.Serialize( file, days );
		bf.Serialize( file, CurrentEvent != null ? CurrentEvent.Name : string.Empty );
		bf.Serialize( file, CurrentExpeditionChar != null ? CurrentExpeditionChar.Name : string.Empty );
		bf.Serialize( file, NextExpeditionReturnChanceBonus );
		bf.Serialize( file, GoalAchieved );
		bf.Serialize( file, _countdownEndDay );
		bf.Serialize( file, Stories );
	}

	public void LoadGame( BinaryFormatter bf, FileStream file )
	{
		List<string> names = (List<string>)bf.Deserialize( file );
		List<int> days = (List<int>)bf.Deserialize( file );
		string current = (string)bf.Deserialize( file );
		string expeditionChar = (string)bf.Deserialize( file );
		
		// Reloads the assets, then drops any the save does not list, so events removed during play
		// stay removed.
		LoadEvents();
		Events.RemoveAll( e => !names.Contains( e.Name ) );
		for( int i = 0; i < Events.Count; i++ )
		{
			// Each kept event gets its saved day through the index of its name in the saved list.
			Events[i].NextOcurrenceDay = days[names.IndexOf( Events[i].Name )];
		}
		
		// The saved current event is looked up without today's test.
		CurrentEvent = FindEvent( current, false );
		if( CurrentEvent != null )
		{
			CurrentEvent.Initialize();
		}
		// Resolved through CharacterManager, so the family has to be registered before this runs,
		// or the result is null.
		CurrentExpeditionChar = String.IsNullOrEmpty( expeditionChar ) ? null : Control.TheCharacterManager.GetCharacter( expeditionChar );
		// The remaining values are read in their save order.
		NextExpeditionReturnChanceBonus = (int)bf.Deserialize( file );
		GoalAchieved = (bool)bf.Deserialize( file );
		_countdownEndDay = (int)bf.Deserialize( file );
		Stories = (List<Story>)bf.Deserialize( file );
	}
}
