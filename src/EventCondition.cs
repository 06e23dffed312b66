/*
 * A serializable test of game state, read from the SurvivalControl reached through
 * EventManager.Control. Test works out a result by condition type, then inverts it when _not is
 * set. EventInitializer adds to an event the listed decision items the family has, and drops the
 * rest from the event's item list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class EventCondition
{
	public enum EType
	{
		ITEM_USED,
		ITEM_AVAILABLE,
		DAY,
		CHARACTER
	}

	[SerializeField()]
	private EType _type = EType.ITEM_AVAILABLE;
	// an item name, or a character name, "expedition" or empty (anyone) for CHARACTER
	[SerializeField()]
	private string _target = string.Empty;
	// CHARACTER: alive (in the shelter), sick, hurt, crazy, tired, fatigued, hungry, thirsty, away, dead
	[SerializeField()]
	private string _state = "alive";
	// DAY: at least this many days survived
	[SerializeField()]
	private int _value = 0;
	[SerializeField()]
	private bool _not = false;
	[SerializeField()]
	private bool _exclusive = false;

	/// <summary>
	/// Exposed to callers; Test itself never reads it.
	/// </summary>
	public bool ExclusiveCondition { get { return _exclusive; } }

	public bool Test( SurvivalEvent parentEvent, string itemUsed, bool itemsRemoved )
	{
		SurvivalControl control = EventManager.Control;
		bool result = false;
		
		switch( _type )
		{
		case EType.ITEM_USED:
			// A null itemUsed never equals a target, not even an empty one.
			result = _target == itemUsed;
			break;
		case EType.ITEM_AVAILABLE:
			Character exp = control.TheEventManager.CurrentExpeditionChar;
			// Food and water are checked by ration counts. Any other name counts if the shelter
			// has the item or the character away carries it.
			if( _target == "food" ) result = control.TheRationManager.Food > 0;
			else if( _target == "water" ) result = control.TheRationManager.Water > 0;
			else result = control.Data.IsAvailable( _target ) || ( exp != null && exp.HasInInventory( _target ) );
			break;
		case EType.DAY:
			result = control.Data.DaysSurvived >= _value;
			break;
		case EType.CHARACTER:
			// The loop stops at the first character that matches, so the result means any
			// character qualifies. For "expedition", every pass checks the same character away.
			for( int i = 0; i < EventManager.CharacterNames.Length && !result; i++ )
			{
				Character c = _target == "expedition" ? control.TheEventManager.CurrentExpeditionChar
					: control.TheCharacterManager.GetCharacter( EventManager.CharacterNames[i] );
				result = c != null && ( String.IsNullOrEmpty( _target ) || _target == "expedition" || _target == c.Name ) && HasState( c );
			}
			break;
		}
		
		// Exclusive-or: _not true turns true into false and false into true; _not false leaves the
		// result as it is.
		return result != _not;
	}

	private bool HasState( Character c )
	{
		// A character who is dead, gone or away is not present. Only the "dead" and "away" states
		// are checked without this.
		bool present = !c.Dead && !c.Gone && !c.AwayOnExpedition;
		
		switch( _state )
		{
		case "dead": return c.Dead;
		case "away": return c.AwayOnExpedition;
		case "sick": return present && c.Sick;
		case "hurt": return present && c.Hurt;
		case "crazy": return present && c.Crazy;
		case "tired": return present && c.Tired;
		case "fatigued": return present && c.Fatigued;
		case "hungry": return present && c.IsHungry();
		case "thirsty": return present && c.IsThirsty();
		}
		
		// Any other state, including the default "alive", just means present.
		return present;
	}
}

[Serializable()]
public class EventInitializer
{
	// offered as decision items while the family has them
	[SerializeField()]
	private List<string> _items = new List<string>();

	/// <summary>
	/// Items the family lacks are removed by name from the event's list, so they are not offered.
	/// </summary>
	public void Run( SurvivalEvent survivalEvent )
	{
		for( int i = 0; i < _items.Count; i++ )
		{
			Item item = EventManager.Control.Data.GetAvailableItem( _items[i] );
			if( item != null )
			{
				survivalEvent.AddItem( item );
			}
			else
			{
				survivalEvent.GetItems().Remove( _items[i] );
			}
		}
	}
}
