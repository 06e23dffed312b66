/*
 * One outcome of a survival event, defined in serialized fields. Test checks whether it is
 * eligible: the decision item must match and a percent roll must pass. Execute then applies it,
 * unless it is an otherwise-effect after an earlier one applied or a protectable one while
 * protected, and reports whether anything changed. Ration, item, goal and bunker actions return
 * from the first switch. HURT, MAKE_SICK, HEAL and CHANGE_SANITY go on to act on the characters
 * that GetTargets picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EEventEffectAction
{
	ADD_FOOD,
	REMOVE_FOOD,
	ADD_WATER,
	REMOVE_WATER,
	ADD_ITEM,
	USE_ITEM,
	REMOVE_ALL_ITEMS,
	REMOVE_RANDOM_ITEM,
	DAMAGE_ITEM,
	HURT,
	MAKE_SICK,
	HEAL,
	CHANGE_SANITY,
	ACHIEVE_GOAL,
	DEFEND_BUNKER
}

[Serializable()]
public class EventEffect
{
	[SerializeField()]
	private EEventEffectAction _action = EEventEffectAction.ADD_FOOD;
	// an item name, or for character actions: a character name, "all", "expedition" or empty (a random one)
	[SerializeField()]
	private string _target = string.Empty;
	[SerializeField()]
	private int _value = 0;
	[SerializeField()]
	private string _description = string.Empty;
	[SerializeField()]
	private string _shortDescription = string.Empty;
	// applies only when this item was the decision
	[SerializeField()]
	private string _itemUsed = string.Empty;
	// percent chance to apply, 0 = always
	[SerializeField()]
	private int _chance = 0;
	// applies only when no earlier effect of the event applied
	[SerializeField()]
	private bool _otherwise = false;
	// blocked while the shelter is protected
	[SerializeField()]
	private bool _protectable = false;

	public EEventEffectAction Action { get { return _action; } }
	public string Target { get { return _target; } }
	public int Value { get { return _value; } }
	public string Description { get { return _description; } }
	public string ShortDescription { get { return _shortDescription; } }

	public bool Test( SurvivalEvent parentEvent, string itemUsed, bool itemsRemoved )
	{
		if( !String.IsNullOrEmpty( _itemUsed ) && _itemUsed != itemUsed )
		{
			return false;
		}
		
		// Range(0, 100) gives 0 to 99, so a _chance of 30 passes on 30 of the 100 values, and 100
		// or more always passes.
		return _chance <= 0 || UnityEngine.Random.Range( 0, 100 ) < _chance;
	}

	public bool Execute( bool previousApplied, bool protection )
	{
		// A refusal here returns false, so a later otherwise-effect can still apply.
		if( ( _otherwise && previousApplied ) || ( _protectable && protection ) )
		{
			return false;
		}
		
		SurvivalControl control = EventManager.Control;
		EventManager manager = control.TheEventManager;
		RationManager rations = control.TheRationManager;
		// Amounts below 1 become 1, so a 0 value still adds or removes one unit; CHANGE_SANITY
		// uses the raw _value instead.
		int amount = Mathf.Max( 1, _value );
		
		switch( _action )
		{
		case EEventEffectAction.ADD_FOOD:
			rations.Food += amount;
			return true;
		case EEventEffectAction.REMOVE_FOOD:
			// With nothing to take, the effect counts as not applied.
			if( rations.Food <= 0 ) return false;
			// Clamped at zero: 5 food minus 8 leaves 0.
			rations.Food = Mathf.Max( 0, rations.Food - amount );
			return true;
		case EEventEffectAction.ADD_WATER:
			rations.Water += amount;
			return true;
		case EEventEffectAction.REMOVE_WATER:
			if( rations.Water <= 0 ) return false;
			rations.Water = Mathf.Max( 0, rations.Water - amount );
			return true;
		case EEventEffectAction.ADD_ITEM:
			control.Data.AddAvailableItem( _target, amount );
			return true;
		case EEventEffectAction.USE_ITEM:
		case EEventEffectAction.DAMAGE_ITEM:
			// Both actions take one unit. DAMAGE_ITEM also records a damaged copy when the item
			// can be damaged.
			if( !control.Data.IsAvailable( _target ) ) return false;
			control.Data.UseAvailableItem( _target, false );
			if( _action == EEventEffectAction.DAMAGE_ITEM && control.Data.CanBeDamaged( _target ) )
			{
				control.Data.AddDamagedItem( _target, 1 );
			}
			return true;
		case EEventEffectAction.REMOVE_ALL_ITEMS:
		case EEventEffectAction.REMOVE_RANDOM_ITEM:
			// The loop runs over a copy, so removals made through RemoveItem cannot affect it.
			List<string> items = new List<string>( control.Data.AvailableItems );
			if( items.Count == 0 ) return false;
			if( _action == EEventEffectAction.REMOVE_RANDOM_ITEM )
			{
				// Cuts the list down to one random entry. Each removal goes through the manager so
				// that it shows in RemovedItems.
				items = new List<string> { items[UnityEngine.Random.Range( 0, items.Count )] };
			}
			for( int i = 0; i < items.Count; i++ )
			{
				manager.RemoveItem( items[i] );
			}
			return true;
		case EEventEffectAction.ACHIEVE_GOAL:
			manager.GoalAchieved = true;
			return true;
		case EEventEffectAction.DEFEND_BUNKER:
			GameSessionData.Instance.Conclusion.TimesDefendedBunker++;
			return true;
		}
		
		// Only the four character actions reach this point.
		List<Character> targets = GetTargets( control );
		for( int i = 0; i < targets.Count; i++ )
		{
			Character c = targets[i];
			switch( _action )
			{
			case EEventEffectAction.HURT:
				c.Hurt = true;
				break;
			case EEventEffectAction.MAKE_SICK:
				c.SetSick( true, true );
				c.Sick = true;
				break;
			case EEventEffectAction.HEAL:
				c.Hurt = false;
				c.SetSick( false, true );
				c.Sick = false;
				break;
			case EEventEffectAction.CHANGE_SANITY:
				c.ChangeSanity( _value );
				break;
			}
		}
		
		// Counts as applied when at least one character was targeted, even if that character was
		// already in the state.
		return targets.Count > 0;
	}

	/// <summary>
	/// With "expedition", only the character away is chosen. Otherwise it keeps present characters
	/// other than the one away, filtered by name, "all" or empty, and an empty target then keeps
	/// one at random. Example: with three present and an empty target, one of the three is
	/// returned.
	/// </summary>
	private List<Character> GetTargets( SurvivalControl control )
	{
		List<Character> targets = new List<Character>();
		Character exp = control.TheEventManager.CurrentExpeditionChar;
		
		if( _target == "expedition" )
		{
			if( exp != null ) targets.Add( exp );
			return targets;
		}
		
		for( int i = 0; i < EventManager.CharacterNames.Length; i++ )
		{
			Character c = control.TheCharacterManager.GetCharacter( EventManager.CharacterNames[i] );
			if( c != null && !c.Dead && !c.Gone && !c.AwayOnExpedition && c != exp
				&& ( _target == "all" || String.IsNullOrEmpty( _target ) || _target == c.Name ) )
			{
				targets.Add( c );
			}
		}
		
		if( String.IsNullOrEmpty( _target ) && targets.Count > 1 )
		{
			targets = new List<Character> { targets[UnityEngine.Random.Range( 0, targets.Count )] };
		}
		
		return targets;
	}
}
