/*
 * Holds one survival event as a Unity asset: the days it may happen on, its recurrence, tags, text
 * pools, conditions and four effect lists (pre, success, fail, post). Game code calls Test to see
 * whether the event may fire on a day and with an item, then PreExecute, Execute with the outcome,
 * and PostExecute. Execute writes localized effect text and supply-change icons into the GUI
 * status builder, and records stories through the event manager. Supply icons come either from an
 * effect's own action and value or from the event manager's added and removed lists and food and
 * water change, which are reset once shown. Scheduling state and the event type are runtime-only
 * and are not serialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class SurvivalEvent : ScriptableObject 
{
	public SurvivalEvent()
	{
		
	}
	
	/// <summary>
	/// Caches the controller lazily. Unity's overloaded truth test on the cached reference fails
	/// once the object is destroyed, so a destroyed controller is looked up again through
	/// GlobalTools instead of being returned.
	/// </summary>
	private SurvivalControl SurvivalControl { 
		get {
			if( !_survivalControl || !_survivalControl.gameObject )
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
			}
			
			return _survivalControl;
		}
	}
	
	/// <summary>
	/// Unity calls this when the asset is loaded or created. It replaces any null list with an
	/// empty one so later code can read Count and index without null checks. _conditions and _tags
	/// are not covered here.
	/// </summary>
	public void OnEnable()
	{
		if( _globalShortFail == null )
		{
			_globalShortFail = new List<string>();
		}
		
		if( _globalShortSuccess == null )
		{
			_globalShortSuccess = new List<string>();
		}
		
		if( _description == null )
		{
			_description = new List<string>();
		}
		
		if( _doodles == null )
		{
			_doodles = new List<string>();
		}
		
		if( _items == null )
		{
			_items = new List<string>();
		}
		
		if( _successEffects == null )
		{
			_successEffects = new List<EventEffect>();
		}
		
		if( _failEffects == null )
		{
			_failEffects = new List<EventEffect>();
		}
		
		if( _preEffects == null )
		{
			_preEffects = new List<EventEffect>();
		}
		
		if( _postEffects == null )
		{
			_postEffects = new List<EventEffect>();
		}
		
		if( _eventInitializers == null )
		{
			_eventInitializers = new List<EventInitializer>();
		}
	}
	
	/// <summary>
	/// Runs each initializer in list order and passes this event to it. An empty list does nothing.
	/// </summary>
	public void Initialize(){
		
		if( _eventInitializers.Count > 0 ){
			
			for( int i = 0; i < _eventInitializers.Count; i ++ ){
				
				_eventInitializers[i].Run(this);
			}
		}
	}
	
	/// <summary>
	/// Appends an empty string to whichever list the caller passes, such as Descriptions, as a
	/// blank slot to fill in later. RemoveValue drops the last entry, and List.RemoveAt throws on
	/// an empty list because the index would be -1.
	/// </summary>
	public void AddValue( List<string> vals )
	{
		vals.Add( string.Empty );
	}
	
	public void RemoveValue( List<string> vals )
	{
		vals.RemoveAt( vals.Count - 1 );
	}
	
	/// <summary>
	/// Returns the new effect so the caller can set it up after it has been added to the list.
	/// </summary>
	public EventEffect AddEffect( List<EventEffect> effects )
	{
		EventEffect effect = new EventEffect();
		effects.Add( effect );
		
		return effect;
	}
	
	public void RemoveEffect( List<EventEffect> effects )
	{
		effects.RemoveAt( effects.Count - 1 );
	}
	
	/// <summary>
	/// Removes the first entry equal to e and leaves the list unchanged if e is absent.
	/// </summary>
	public void RemoveEffect( List<EventEffect> effects, EventEffect e )
	{
		effects.Remove( e );
	}
	
	public void AddCondition( )
	{
		_conditions.Add( new EventCondition() );
	}
	
	public void RemoveCondition()
	{
		_conditions.RemoveAt( _conditions.Count - 1 );
	}
	
	public void AddInitializer()
	{
		_eventInitializers.Add( new EventInitializer() );
	}
	
	public void RemoveInitializer()
	{
		_eventInitializers.RemoveAt( _eventInitializers.Count - 1 );
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so the index always falls in 0..Count-1.
	/// An empty pool for the requested outcome yields an empty string. This text is returned as
	/// stored, with no localization lookup.
	/// </summary>
	public string GetRandomGlobalShort( bool success ){
		
		if( success ){
			
			if( _globalShortSuccess.Count > 0 ){
				
				return _globalShortSuccess[ UnityEngine.Random.Range( 0, _globalShortSuccess.Count ) ];
			}
		} else {
			
			if( _globalShortFail.Count > 0 ){
				
				return _globalShortFail[ UnityEngine.Random.Range( 0, _globalShortFail.Count ) ];
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// The stored entries are localization keys, so the chosen one is passed through the
	/// LocalizationManager before being returned.
	/// </summary>
	public string GetRandomDescription(){
		
		if( _description.Count > 0 ){
			return Settings.Data.LocalizationManager.GetValue(_description[ UnityEngine.Random.Range( 0, _description.Count ) ]);
		}
		
		return string.Empty;
	}
	
	public string GetRandomDoodle(){
		
		if( _doodles.Count > 0 ){
			return _doodles[ UnityEngine.Random.Range( 0, _doodles.Count ) ];
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Returns the live list, so changes the caller makes show up in this event.
	/// </summary>
	public List<string> GetItems(){
		
		return _items;
	}
	
	/// <summary>
	/// First rejects the event when the day is outside its window or before its next scheduled day,
	/// and rejects expedition-forcing events while an expedition runs. Then every exclusive
	/// condition must pass, and the non-exclusive ones combine as OR.
	/// </summary>
	public bool Test( SurvivalEvent parentEvent, string itemUsed, int day ){
		
		bool testVal = true;
		
		if( !CanOccurOnDay( day ) ){
			return false;
		}
		
		if( _forceExpedition && SurvivalControl.TheEventManager.ExpeditionRunning ){
			return false;
		}
		
		// conditions are processed in groups to preserve logical sequences sent through the UI. 
		// Its not practical to show layered sections of conditions, so this has to do
		bool? currentValue = null;
		// groupIndex is never reset, so the first non-exclusive condition seeds the value and
		// every later one can only turn it true. For example, with A failing and B passing, the
		// result goes false then true and the test passes. With both failing it stays false.
		int groupIndex = 0;
		
		for( int i = 0; i < _conditions.Count; i ++ ){
			
			bool passed = _conditions[i].Test( parentEvent, itemUsed, false );
			
			if( !currentValue.HasValue ) {
				//set the current value to what this first condition returns.
				currentValue = passed;
			}

			// an exclusive condition must be true for the whole test to pass
			if( _conditions[i].ExclusiveCondition )
			{
				if( !passed )
				{
					return false;
					
				} else {
					
					// A passing exclusive condition skips the grouping below, so it neither
					// changes currentValue nor advances groupIndex.
					continue;
				}
			}
			
			// if this is just the first condition in its sequence
			if ( groupIndex == 0 ){
				
				currentValue = passed ? currentValue : false;
			} else {
				
				currentValue = passed ? true : currentValue;
			}
			
			groupIndex++;
		}
		
		// With no conditions currentValue stays null and the test passes. The same holds when only
		// exclusive conditions exist and all pass, because the first of them set currentValue to
		// true.
		return !currentValue.HasValue ? testVal : currentValue.Value == testVal && currentValue.HasValue;
	}
	
	/// <summary>
	/// An exact, case-sensitive match against the fixed-size tag array. Slots that were never set
	/// simply fail to match.
	/// </summary>
	public bool TestTag( string tag ){
		
		for( int i = 0; i < _tags.Length; i ++ ){
			
			if( tag == _tags[i] ){
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Records a story only when _recordPriority is above zero. The text is a random global short
	/// for the outcome, stamped with the current DaysSurvived.
	/// </summary>
	private void TryToRecordGlobalStory( bool success )
	{
		if( _recordPriority > 0 )
		{
			SurvivalControl.TheEventManager.RecordStory( GetRandomGlobalShort( success ), SurvivalControl.Data.DaysSurvived, _recordPriority );
		}
	}
	
	/// <summary>
	/// Same priority rule, but uses the given effect's short description as the story text.
	/// </summary>
	private void TryToRecordStory( EventEffect effect )
	{
		if( _recordPriority > 0 )
		{
			SurvivalControl.TheEventManager.RecordStory( effect.ShortDescription, SurvivalControl.Data.DaysSurvived, _recordPriority );
		}
	}
	
	/// <summary>
	/// Executes each pre-effect whose Test passes, with no item. The first Execute argument tells
	/// the effect whether an earlier one in this pass already succeeded. Returns how many effects
	/// succeeded and writes no GUI text.
	/// </summary>
	public int PreExecute(){
		
		int success = 0;
		
		for( int i = 0; i < _preEffects.Count; i ++ ){
			
			if( _preEffects[i].Test( this, null, false ) ){
				
				bool thisEffect = _preEffects[i].Execute( success > 0, false );
				if( thisEffect ){
					
					success ++;
				}
			}
		}

		return success;
	}
	
	/// <summary>
	/// Same as PreExecute for the post-effects, except that the last item used is passed to each
	/// effect's Test.
	/// </summary>
	public int PostExecute( string lastItemUsed ){
		
		int success = 0;
		
		for( int i = 0; i < _postEffects.Count; i ++ ){
			
			if( _postEffects[i].Test( this, lastItemUsed, false ) ){
				
				bool thisEffect = _postEffects[i].Execute( success > 0, false );
				if( thisEffect )
				{
					success++;
				}
			}
		}

		return success;
	}
	
	/// <summary>
	/// Stores the item's SurvivalName rather than the item itself, and skips names already present.
	/// </summary>
	public void AddItem( Item item )
	{
		if( !_items.Contains( item.SurvivalName ) )
		{
			_items.Add( item.SurvivalName );
		}
	}
	
	/// <summary>
	/// Sets the length of _tags.
	/// </summary>
	private const int MAX_TAGS = 3;

	[SerializeField()]
	private string _name = string.Empty;
	[SerializeField()]
	private int _canOccurFromDay = 0;
	[SerializeField()]
	private int _canOccurToDay = 99999;
	
	[SerializeField()]
	private bool _canBeRandomlyChosen = true;
	
	/// <summary>
	/// The number of days ScheduleRecurrence adds. Any value above zero makes the event recurring.
	/// </summary>
	[SerializeField()]
	private int _recurrence = 0;

	[SerializeField()]
	private bool _ignoreInventoryChoice = true;
	[SerializeField()]
	private string[] _tags = new string[MAX_TAGS];
	[SerializeField()]
	private bool _removeUsedItem = false;
	[SerializeField()]
	private bool _damageUsedItem = false;
	[SerializeField()]
	private bool _removeUnusedItems = false;
	[SerializeField()]
	private bool _yesAndNoDecision = false;
	[SerializeField()]
	private List<string> _globalShortSuccess = new List<string>();
	[SerializeField()]
	private List<string> _globalShortFail = new List<string>();
	[SerializeField()]
	private List<string> _description = new List<string>();
	[SerializeField()]
	private List<string> _doodles = new List<string>();
	[SerializeField()]
	private List<string> _items = new List<string>();
	[SerializeField()]
	private List<EventCondition> _conditions = new List<EventCondition>();
	[SerializeField()]
	private List<EventEffect> _successEffects = new List<EventEffect>();
	[SerializeField()]
	private List<EventEffect> _failEffects = new List<EventEffect>();
	[SerializeField()]
	private bool _removeAfterUse = true;
	[SerializeField()]
	private bool _canExpire = true;
	[SerializeField()]
	private bool _forceExpedition = false;
	[SerializeField()]
	private bool _ignoreExpeditionEvent = false;
	[SerializeField()]
	private bool _ignoreExpeditionRisks = false;
	[SerializeField()]
	private bool _forceReturnFromExpedition = false;
	[SerializeField()]
	private int _customExpeditionTime = 0;
	/// <summary>
	/// Zero or below turns off all story recording for this event.
	/// </summary>
	[SerializeField()]
	private int _recordPriority = 0;

	[SerializeField()]
	private List<EventEffect> _preEffects = new List<EventEffect>();
	[SerializeField()]
	private List<EventEffect> _postEffects = new List<EventEffect>();
	[SerializeField()]
	private List<EventInitializer> _eventInitializers = new List<EventInitializer>();

	/// <summary>
	/// A value of 0 means no occurrence is scheduled, and CanOccurOnDay treats that as free to
	/// occur.
	/// </summary>
	private int _nextOcurrenceDay = 0;
	
	/// <summary>
	/// Not serialized, so it stays Null until SetEventType is called at runtime.
	/// </summary>
	private EEventDatabaseType _eventType = EEventDatabaseType.Null;
	
	private SurvivalControl _survivalControl = null;
	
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
	
	public int Recurrence
	{
		get
		{
			return _recurrence;
		}
		
		set
		{
			_recurrence = value;
		}
	}
	
	public int CanOccurFromDay
	{
		get
		{
			return _canOccurFromDay;
		}
		
		set
		{
			_canOccurFromDay = value;
		}
	}
	
	public int CanOccurToDay
	{
		get
		{
			return _canOccurToDay;
		}
		
		set
		{
			_canOccurToDay = value;
		}
	}
	
	public bool RemoveUsedItem
	{
		get
		{
			return _removeUsedItem;
		}
	}

	public bool DamageUsedItem
	{
		get
		{
			return _damageUsedItem;
		}
	}
	
	public bool RemoveUnusedItems
	{
		get
		{
			return _removeUnusedItems;
		}
	}

	public bool YesAndNoDecision
	{
		get
		{
			return _yesAndNoDecision;
		}
	}
	
	public bool RemoveAfterUse
	{
		get
		{
			return _removeAfterUse;
		}
	}
	
	public bool ForceExpedition
	{
		get
		{
			return _forceExpedition;
		}
	}
	
	public bool IgnoreExpeditionEvent
	{
		get
		{
			return _ignoreExpeditionEvent;
		}
	}
	
	public bool IgnoreExpeditionRisks
	{
		get
		{
			return _ignoreExpeditionRisks;
		}
	}
	
	public bool ForceReturnFromExpedition
	{
		get
		{
			return _forceReturnFromExpedition;
		}
	}
	
	public int CustomExpeditionTime
	{
		get
		{
			return _customExpeditionTime;
		}
	}
	
	public int RecordPriority
	{
		get
		{
			return _recordPriority;
		}
	}
	
	/// <summary>
	/// Also set from outside, in addition to ScheduleRecurrence.
	/// </summary>
	public int NextOcurrenceDay
	{
		get
		{
			return _nextOcurrenceDay;
		}
		
		set
		{
			_nextOcurrenceDay = value;
		}
	}
	
	public bool CanBeRandomlyChosen
	{
		get
		{
			return _canBeRandomlyChosen;
		}
	}
	
	/// <summary>
	/// This and the following list properties return the live serialized lists, not copies.
	/// </summary>
	public List<EventEffect> PreEffects
	{
		get
		{
			return _preEffects;
		}
	}
	
	public List<EventEffect> PostEffects
	{
		get
		{
			return _postEffects;
		}
	}
	
	public List<EventEffect> SuccessEffects
	{
		get
		{
			return _successEffects;
		}
	}
	
	public List<EventEffect> FailEffects
	{
		get
		{
			return _failEffects;
		}
	}
	
	public List<string> Descriptions
	{
		get
		{
			return _description;
		}
	}
	
	public bool IgnoreInventoryChoice
	{
		get
		{
			return _ignoreInventoryChoice;
		}
	}
	
	public bool CanExpire
	{
		get
		{
			return _canExpire;
		}
	}
	
	/// <summary>
	/// These tags wrap a run of supply icons in the status text. The prebreakDone flag tracks
	/// whether SUPPLY_INTRO has been written and still needs SUPPLY_OUTRO.
	/// </summary>
	private const string SUPPLY_INTRO = "<x>";
	private const string SUPPLY_OUTRO = "</x>";

	/// <summary>
	/// Runs the success or fail effects whose Test passes and writes each one's localized
	/// description and supply icons into the GUI status text. Returns the number of effects whose
	/// Execute returned true.
	/// </summary>
	public int Execute( bool success, string itemUsed, bool foodUsed, bool waterUsed, bool itemsRemoved, bool useDescriptionIfEffects, bool protection ){

		SurvivalGUI gui = SurvivalControl.TheSurvivalGUI;
		
		int successCount = 0;
		int effectsSinceLastPrebreak = 0;
		int totalInfoEffects = 0;
		bool prebreakDone = false;
		
		// if no item was used, see if the player used food or water
		// we should make this more versital, but I'm assuming that drinking and eating 
		// is going to be useage default
		if( String.IsNullOrEmpty( itemUsed ) ){
			
			// Water wins when both flags are set. This fallback applies only when itemUsed is null
			// or empty.
			if( waterUsed ){
				
				itemUsed = "water";
			} else if( foodUsed ){
				
				itemUsed = "food";
			}
		}
		
		// The global story is recorded before any effect runs, whether or not any effect later
		// succeeds.
		TryToRecordGlobalStory( success );
		
		if( success ){
			
			for( int i = 0; i < _successEffects.Count; i ++ ){
				
				if( _successEffects[i].Test( this, itemUsed, itemsRemoved ) ){
					
					bool thisEffect = _successEffects[i].Execute( successCount > 0, protection );
					if( thisEffect ){
						
						// Checking successCount == 0 means the random description is written at
						// most once, before the first successful effect, and not at all if none
						// succeeds.
						if( useDescriptionIfEffects && successCount == 0){
							gui.StatusText.Append(Settings.Data.LocalizationManager.GetValue(GetRandomDescription()));
							SurvivalGUI.AddLineBreak( gui.StatusText, 2, true, true );
						}

						string effectDesc = _successEffects[i].Description;
						
						bool effectHasString = !String.IsNullOrEmpty( effectDesc );
						if( effectHasString )
						{						
							// When an earlier effect already wrote text, this closes its open
							// supply block and adds a double break. Each described effect then
							// starts its own paragraph, and the reset flag makes the next supply
							// info open a fresh block.
							if( effectsSinceLastPrebreak > 0 )
							{
								
								if( prebreakDone )
								{
									gui.StatusText.Append( SUPPLY_OUTRO );
								}
								
								SurvivalGUI.AddLineBreak( gui.StatusText, 2, true, true );
								
								totalInfoEffects = 0;
								prebreakDone = false;
							}
							
							effectsSinceLastPrebreak ++;
							
							gui.StatusText.Append(Settings.Data.LocalizationManager.GetValue(effectDesc));
							
							TryToRecordStory( _successEffects[i] );
						}

						// Supply icons are shown even for effects with no description, and the
						// call opens a block through prebreakDone if none is open.
						bool info = TryToShowSupplyInfo( _successEffects[i], gui.StatusText, ref prebreakDone );
						
						if( info )
						{
							totalInfoEffects ++;
						}
						
						successCount ++;
					}
				}
			}
		} else {
			
			// The fail branch mirrors the success branch, using _failEffects.
			for( int i = 0; i < _failEffects.Count; i ++ ){
				
				if( _failEffects[i].Test( this, itemUsed, itemsRemoved ) ){
					
					bool thisEffect = _failEffects[i].Execute( successCount > 0, protection);
					if( thisEffect ){

						if( useDescriptionIfEffects && successCount == 0){
							gui.StatusText.Append(Settings.Data.LocalizationManager.GetValue(GetRandomDescription()));
							SurvivalGUI.AddLineBreak( gui.StatusText, 2, true, true );
						}
						
						string effectDesc = _failEffects[i].Description;
						
						bool effectHasString = !String.IsNullOrEmpty( effectDesc );
						
						if( effectHasString )
						{							
							if( effectsSinceLastPrebreak > 0 )
							{
								
								if( prebreakDone )
								{
									gui.StatusText.Append( SUPPLY_OUTRO );
								}
								
								SurvivalGUI.AddLineBreak( gui.StatusText, 2, true, true );
								
								prebreakDone = false;
								totalInfoEffects = 0;
							}
							
							effectsSinceLastPrebreak ++;
							
							gui.StatusText.Append(Settings.Data.LocalizationManager.GetValue(effectDesc));
							
							TryToRecordStory( _failEffects[i] );
						}
						
						bool info = TryToShowSupplyInfo( _failEffects[i], gui.StatusText, ref prebreakDone );
						
						if( info )
						{
							totalInfoEffects ++;
						}
						
						successCount ++;
					}
				}
			}
		}
		
		// Runs only if some effect wrote a description. The call always runs first, to show any
		// remaining manager-tracked changes, and the block is closed if that call or an earlier
		// one left it open.
		if( effectsSinceLastPrebreak > 0 )
		{
			if( TryToShowSupplyInfo( gui.StatusText, ref prebreakDone ) || prebreakDone )
			{
				gui.StatusText.Append( SUPPLY_OUTRO );
			}
			
			SurvivalGUI.AddLineBreak( gui.StatusText, 2, true, true );
		}
		
		return successCount;
	}
	
	/// <summary>
	/// Shows every supply change the event manager has gathered, then calls ResetAddedAndRemoved on
	/// it. Each food or water amount is shown as the absolute value of its ceiling. For example,
	/// -2.5 gives Ceil -2, which shows a minus icon and 2, and 1.2 gives 2. Each item counts as 1.
	/// </summary>
	private bool TryToShowSupplyInfo( System.Text.StringBuilder sb, ref bool prebreakDone )
	{
		bool hadInfo = false;
		
		// The amount in {1} is placed in an img src attribute, so it is rendered as an image named
		// by that number.
		string formatString = "{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">";
		
		List<Item> removedItems = SurvivalControl.TheEventManager.RemovedItems;
		List<Item> addedItems = SurvivalControl.TheEventManager.AddedItems;
		
		// Mathf.Approximately treats tiny float changes as no change, so they produce no icon.
		bool foodChange = !Mathf.Approximately( SurvivalControl.TheEventManager.FoodChange, 0 );
		bool waterChange = !Mathf.Approximately( SurvivalControl.TheEventManager.WaterChange, 0 );
		
		if( foodChange || waterChange || addedItems.Count > 0 || removedItems.Count > 0 )
		{
			// if we haven't inserted the prior </br>
			if( !prebreakDone )
			{
				// Opens the supply block with a single break only if it is not already open, and
				// reports that back through the ref flag.
				SurvivalGUI.AddLineBreak( sb, 1, true, true );
				sb.Append( SUPPLY_INTRO );
				prebreakDone = true;
			}
		}

		if( foodChange )
		{
			if( SurvivalControl.TheEventManager.FoodChange > 0 )
			{
				sb.AppendFormat( formatString, "<img color=\"white\" src=\"plus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.FoodChange ) ), "icon_soup" );
			}
			else
			{
				sb.AppendFormat( formatString, "<img color=\"white\" src=\"minus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.FoodChange ) ), "icon_soup" );
			}
			
			sb.Append("  ");
			
			hadInfo = true;
		}
		
		if( waterChange )
		{
			
			if( SurvivalControl.TheEventManager.WaterChange > 0 )
			{
				sb.AppendFormat( formatString, "<img color=\"white\" src=\"plus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.WaterChange ) ), "icon_bottle" );
			}
			else
			{
				sb.AppendFormat( formatString, "<img color=\"white\" src=\"minus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.WaterChange ) ), "icon_bottle" );
			}
			
			sb.Append("  ");
			
			hadInfo = true;
		}
		
		for( int j = 0; j < removedItems.Count; j ++ )
		{
			sb.AppendFormat( formatString, "<img color=\"white\" src=\"minus\" height=\"40\">", 1, removedItems[j].IconName );
			
			sb.Append("  ");
			
			hadInfo = true;
		}
		
		for( int j = 0; j < addedItems.Count; j ++ )
		{
			sb.AppendFormat( formatString, "<img color=\"white\" src=\"plus\" height=\"40\">", 1, addedItems[j].IconName );
			
			sb.Append("  ");
			
			hadInfo = true;
		}
		
		SurvivalControl.TheEventManager.ResetAddedAndRemoved();
		
		return hadInfo;
	}
	
	/// <summary>
	/// Chooses the sign and supply icon from the effect's Action. Item actions look up the icon of
	/// the template named by effect.Target. The two remove-items actions instead list the manager's
	/// actual changes. Actions not in the switch write nothing and return false.
	/// </summary>
	private bool TryToShowSupplyInfo( EventEffect effect, System.Text.StringBuilder sb, ref bool prebreakDone )
	{
		bool hadinfo = false;
		
		string formatString = "{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">";
		
		string symbol = string.Empty;
		// A Value of 0 is shown as 1 further down.
		int val = effect.Value;
		string supply = string.Empty;
		bool overrideColors = false;
		
		switch( effect.Action )
		{
		 case EEventEffectAction.ADD_FOOD:
				
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"plus\" height=\"40\">";
			supply = "icon_soup";
			break;
		
		case EEventEffectAction.REMOVE_FOOD:
			
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"minus\" height=\"40\">";
			supply = "icon_soup";
			break;
		
		case EEventEffectAction.ADD_WATER:
			
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"plus\" height=\"40\">";
			supply = "icon_bottle";
			break;
		
		case EEventEffectAction.REMOVE_WATER:
			
			symbol = "<img color=\"white\" src=\"minus\" height=\"40\">";
			supply = "icon_bottle";
			hadinfo = true;
			break;
		
		case EEventEffectAction.ADD_ITEM:
			
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"plus\" height=\"40\">";
			supply = SurvivalControl.TheItemManager.GetItemTemplate( effect.Target ).IconName;
			break;
		
		case EEventEffectAction.USE_ITEM:
			
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"minus\" height=\"40\">";
			supply = SurvivalControl.TheItemManager.GetItemTemplate( effect.Target ).IconName;
			break;
		
		case EEventEffectAction.REMOVE_ALL_ITEMS:
			
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"minus\" height=\"40\">";
			overrideColors = true;
			break;
		
		case EEventEffectAction.REMOVE_RANDOM_ITEM:

			hadinfo = true;
			symbol = "<img color=\"white\" src=\"minus\" height=\"40\">";
			overrideColors = true;
			break;
		
		case EEventEffectAction.DAMAGE_ITEM:
			
			hadinfo = true;
			symbol = "<img color=\"white\" src=\"minus\" height=\"40\">";
			supply = SurvivalControl.TheItemManager.GetItemTemplate( effect.Target ).IconName;
			break;
			
		}
		
		
		
		if( hadinfo )
		{
			
			if( prebreakDone )
			{
				// When a block is already open, one trailing "<br>" is stripped so this effect's
				// icons continue on the same line as the earlier ones.
				if( sb.ToString( sb.Length - "<br>".Length, "<br>".Length ).Contains( "<br>" ) )
				{
					sb.Remove( sb.Length - "<br>".Length, "<br>".Length );
				}
			}
			else
			{
				// Opens the block and sets the caller's flag by ref, so Execute knows to close it
				// with SUPPLY_OUTRO later.
				SurvivalGUI.AddLineBreak( sb, 1, true, true );
				sb.Append( SUPPLY_INTRO );
				prebreakDone = true;
			}

			// Every entry here uses the minus symbol, added items included, and the manager's
			// lists are reset afterwards so the closing call in Execute does not repeat them.
			if( overrideColors )
			{
				if( !Mathf.Approximately(SurvivalControl.TheEventManager.FoodChange, 0) )
				{
					sb.AppendFormat( formatString, symbol, Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.FoodChange ) ), "icon_soup" );
					sb.Append("  ");
				}
				
				if( !Mathf.Approximately(SurvivalControl.TheEventManager.WaterChange, 0) )
				{
					sb.AppendFormat( formatString, symbol, Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.WaterChange ) ), "icon_bottle" );
					sb.Append("  ");
				}
				
				List<Item> removedItems = SurvivalControl.TheEventManager.RemovedItems;
				
				for( int j = 0; j < removedItems.Count; j ++ )
				{
					sb.AppendFormat( formatString, symbol, 1, removedItems[j].IconName );
					
					sb.Append("  ");
				}
				
				List<Item> addedItems = SurvivalControl.TheEventManager.AddedItems;
				
				for( int j = 0; j < addedItems.Count; j ++ )
				{
					sb.AppendFormat( formatString, symbol, 1, addedItems[j].IconName );
					
					sb.Append("  ");
				}
				
				SurvivalControl.TheEventManager.ResetAddedAndRemoved();
			}
			else
			{
				if( val == 0 )
				{
					val = 1;
				}
				
				sb.AppendFormat( formatString, symbol, val, supply );
				sb.Append("  ");
			}
		}

		return hadinfo;
	}
	
	/// <summary>
	/// For example, day 10 with recurrence 3 schedules day 13. With recurrence 0 it schedules the
	/// same day, which CanOccurOnDay then allows.
	/// </summary>
	public void ScheduleRecurrence( int day ){
		
		_nextOcurrenceDay = day + _recurrence;
	}
	
	/// <summary>
	/// Never true when _canExpire is off. Otherwise the event expires once the day is past the
	/// window end, or when it is non-recurring and its next occurrence day is earlier than the day.
	/// For example, a non-recurring event with _nextOcurrenceDay 0 has expired by day 1.
	/// </summary>
	public bool HasExpired( int day ){
		
		if( _canExpire )
		{
			return ( day > _canOccurFromDay && day > _canOccurToDay ) || ( ( !IsRecurring() ) && ( _nextOcurrenceDay < day ) );
		}
		
		return false;
	}
	
	/// <summary>
	/// Both window ends are inclusive. For example, with a window of 3 to 7 and next occurrence 6,
	/// day 5 returns false and day 6 returns true.
	/// </summary>
	public bool CanOccurOnDay( int day ){
		
		if( day >= _canOccurFromDay && day <= _canOccurToDay )
		{
			return ( _nextOcurrenceDay == 0 || _nextOcurrenceDay <= day );
		}
		
		return false;
	}
	
	public void SetEventType( EEventDatabaseType eventType )
	{
		_eventType = eventType;
	}
	
	public EEventDatabaseType GetEventType()
	{
		return _eventType;
	}
	
	public bool IsRecurring()
	{
		return _recurrence > 0;
	}
}
