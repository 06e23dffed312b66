/*
 * Drives the survival-phase interface: the ration, event, expedition and end panels, the paged
 * status journal, tooltips, doodles, hats and ambient effects such as lights, fly, dust and fan.
 * Game logic reaches it through public Show/Set methods, and it calls back into a lazily cached
 * SurvivalControl for event, item and ration data and for the journal, timer and scene fade
 * animations. Status text is built in StringBuilders, padded with "<br>" line breaks so it fills
 * whole label-height pages, then copied into every status label. The scroll offset and doodle
 * placement both depend on that page count. Part of the widget state is written to a save stream
 * and read back in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using Assets.Scripts.GUI;

[System.Serializable]
public class SurvivalGUI : ISaveable
{
    /// <summary>
    /// Root control whose direct children have their visibility saved and restored by name in
    /// SaveGame and LoadGame.
    /// </summary>
    [SerializeField]
    private dfControl _sceneControl;
    [SerializeField]
    public Wrapped _datTimerText;
    [SerializeField]
    private dfLabel _textTitleLabel;
    [SerializeField]
    private dfPanel[] _statusPanels;
    /// <summary>
    /// Every label here receives the same full status text. Each shows one page by scrolling, and
    /// label 0's size and font set the page maths.
    /// </summary>
    [SerializeField]
    private dfRichTextLabel[] _statusPagesLabels;
    [SerializeField]
    private dfRichTextLabel _expeditionStatusLabel;
    [SerializeField]
    private List<dfAtlas> _additionalContentAtlases = new List<dfAtlas>();
    [SerializeField]
    private dfPanel _expeditionPanel;
    [SerializeField]
    private dfPanel _rationPanel;
    [SerializeField]
    private dfPanel _eventPanel;
    [SerializeField]
    private dfPanel _eventExpeditionPanel;
    [SerializeField]
    private dfPanel _eventYesNoDecisionPanel;
    [SerializeField]
    private dfPanel _eventItemDecisionPanel1;
    [SerializeField]
    private dfPanel _eventItemDecisionPanel2;
    [SerializeField]
    private dfPanel _eventItemDecisionPanel3;
    [SerializeField]
    private dfPanel _eventItemDecisionPanel4;
    [SerializeField]
    private InventoryItem[] _inventoryItems;
    [SerializeField]
    private dfPanel _endGui;
    [SerializeField]
    private dfLabel _expeditionDadLabel;
    [SerializeField]
    private dfLabel _expeditionMomLabel;
    [SerializeField]
    private dfLabel _expeditionSonLabel;
    [SerializeField]
    private dfLabel _expeditionDaughterLabel;
    [SerializeField]
    private dfControl[] _rationChars;
    [SerializeField]
    private dfSprite[] _waterRations;
    [SerializeField]
    private dfSprite[] _foodRations;
    [SerializeField]
    private dfLabel _waterExtraRations;
    [SerializeField]
    private dfLabel _foodExtraRations;
    /// <summary>
    /// Candidate doodle names. ShowStatusDoodle3 picks from the short list and
    /// ShowStatusDoodleLong3 from the long one, and an empty entry means no doodle.
    /// </summary>
    [SerializeField]
    private string[] _shortStatusDoodles;
    [SerializeField]
    private string[] _longStatusDoodles;
    [SerializeField]
    private dfSprite[] _eventDoodles;
    [SerializeField]
    private dfSprite _lights;
    [SerializeField]
    private dfSprite _fly;
    [SerializeField]
    private GameObject _dust;
    [SerializeField]
    private dfTweenPlayableBase _fanCycle;
    [SerializeField]
    private dfTweenPlayableBase _fanRunner;
    [SerializeField]
    private dfControl[] _infoControls;
    [SerializeField]
    private dfLabel _tooltip1;
    [SerializeField]
    private dfLabel _tooltip2;
    [SerializeField]
    private dfControl _interactionLayer;

    /// <summary>
    /// _journalHiddenTemp tracks the temporary hide done by ShowJournalTemp. _journalTransitioning
    /// blocks further toggles while TransitionJournalTemp runs. _interactionLayerActive is the
    /// remembered layer state that unpausing restores.
    /// </summary>
    private bool _canFlipStatusPage = true;
    private bool _journalHidden = false;
    private bool _journalHiddenTemp = false;
    private bool _journalTransitioning = false;
    private bool _fanOn = false;
    private bool _interactionLayerActive = false;
    /// <summary>
    /// Blank height padded onto the last status page by ProcessStatusText3. ShowActiveDoodles
    /// compares it with half a label height to decide whether the long doodle fits.
    /// </summary>
    private float _lastStatusDiff;

    /// <summary>
    /// Page count of the current status text. It is at least 1 after ResetStatus, and LongStatus is
    /// true when it exceeds 1.
    /// </summary>
    private int _statusPages = 1;
    private int _currentStatusPage = 0;
    private int _currentlyUsedStatusLabel = 0;

    private string _currentStatusText = string.Empty;
    private string _currentEventText = string.Empty;
    private string _currentExpeditionText = string.Empty;
    /// <summary>
    /// The name and page of the doodle picked for display. A page of -1 with an empty name means
    /// none is active.
    /// </summary>
    private string _activeStatusDoodle = string.Empty;
    private int _activeStatusDoodlePage = -1;
    private string _activeLongStatusDoodle = string.Empty;
    private int _activeLongStatusDoodlePage = -1;

    private StringBuilder _dayText = new StringBuilder();
    private StringBuilder _statusText = new StringBuilder();
    private StringBuilder _rationText = new StringBuilder();
    private StringBuilder _eventText = new StringBuilder();
    private StringBuilder _summaryText = new StringBuilder();
    private StringBuilder _expeditionText = new StringBuilder();

    private SurvivalControl _survivalControl;

    /// <summary>
    /// Rich-text image markup for minus and plus icons, for insertion into label text.
    /// </summary>
    public const string Markup_Minus = "<img color=\"white\" src=\"minus\" height=\"40\">";
    public const string Markup_Plus = "<img color=\"white\" src=\"plus\" height=\"40\">";

    #region Public API methods
    public SurvivalGUI()
    {
        InitializeInfoControls();
    }

    /// <summary>
    /// Re-fetches the controller when the cached reference is null or its GameObject is gone, which
    /// covers a destroyed Unity object comparing equal to null. A new controller can therefore
    /// replace the old one without this object being rebuilt.
    /// </summary>
    private SurvivalControl SurvivalControl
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

    /// <summary>
    /// Subscribes to the pause menu so pausing hides the interaction layer and unpausing restores
    /// it. When no pause menu is found, nothing is subscribed.
    /// </summary>
    public void Initialize()
    {
        var instance = GameObject.FindObjectOfType<PauseMenuControl>();

        if (instance != null)
        {
            instance.Pause += DisableInteractionLayer;
            instance.Unpause += EnableInteractionLayer;
        }
    }

    public void CleanUp()
    {
        foreach (var atlas in _additionalContentAtlases)
        {
            atlas.UnloadAssets();
        }
    }

    /// <summary>
    /// Writes fan state, then the child count, then a name and visibility pair for each child of
    /// the scene control, then the texts and doodle state. LoadGame reads in exactly this order, so
    /// any change here must be mirrored there. Null strings are written as empty so the reader
    /// always gets a string.
    /// </summary>
    public void SaveGame(BinaryFormatter bf, FileStream file)
    {
        bf.Serialize(file, _fanOn);

        bf.Serialize(file, _sceneControl.transform.childCount);

        for (var i = 0; i < _sceneControl.transform.childCount; i++)
        {
            var child = _sceneControl.transform.GetChild(i);
            var control = child.GetComponent<dfControl>();

            // The name is what LoadGame uses to find the child again, so two children with the
            // same name would restore to one widget.
            bf.Serialize(file, control.name);
            bf.Serialize(file, control.IsVisible);
        }

        bf.Serialize(file, _currentStatusText ?? string.Empty);
        bf.Serialize(file, _currentExpeditionText ?? string.Empty);
        bf.Serialize(file, _expeditionDadLabel.Text ?? string.Empty);
        bf.Serialize(file, _expeditionMomLabel.Text ?? string.Empty);
        bf.Serialize(file, _expeditionDaughterLabel.Text ?? string.Empty);
        bf.Serialize(file, _expeditionSonLabel.Text ?? string.Empty);
        bf.Serialize(file, _currentEventText ?? string.Empty);
        bf.Serialize(file, _activeLongStatusDoodle ?? string.Empty);
        bf.Serialize(file, _activeLongStatusDoodlePage);
        bf.Serialize(file, _activeStatusDoodle ?? string.Empty);
        bf.Serialize(file, _activeStatusDoodlePage);
    }

    /// <summary>
    /// Restores through the public setters rather than raw fields, so the fan tween, the labels and
    /// the cached current texts all update together. The expedition strings arrive in save order:
    /// text, dad, mom, daughter, son. That matches SetExpeditionText's parameter order.
    /// </summary>
    public void LoadGame(BinaryFormatter bf, FileStream file)
    {
        FanOn = (bool)bf.Deserialize(file);

        var len = (int)bf.Deserialize(file);

        for (var i = 0; i < len; i++)
        {
            var name = bf.Deserialize(file) as string;
            var vis = (bool)bf.Deserialize(file);

            // Children saved under a name no longer present are read and skipped, which keeps the
            // stream position correct.
            var childControl = _sceneControl.Find(name);

            if (childControl != null)
            {
                childControl.IsVisible = vis;
            }
        }

        SetStatusText(bf.Deserialize(file) as string);
        SetExpeditionText(bf.Deserialize(file) as string,
            bf.Deserialize(file) as string,
            bf.Deserialize(file) as string,
            bf.Deserialize(file) as string,
            bf.Deserialize(file) as string);
        SetEventText(bf.Deserialize(file) as string);
        _activeLongStatusDoodle = bf.Deserialize(file) as string;
        _activeLongStatusDoodlePage = (int)bf.Deserialize(file);
        _activeStatusDoodle = bf.Deserialize(file) as string;
        _activeStatusDoodlePage = (int)bf.Deserialize(file);
    }

    public void ShowEnd()
    {
        if (_endGui != null)
        {
            _endGui.IsVisible = true;
        }
    }

    /// <summary>
    /// Shows a fractional amount on a row of sprites. Whole units fill sprites, the fraction
    /// partially fills the next one, and the label shows any surplus beyond the row. With 4
    /// sprites: 2.5 shows two full sprites and the third at fill 0.5 with no label. 5.3 shows four
    /// full sprites and "+1". 4.5 shows four full sprites and "+", because floor(0.5) is 0.
    /// </summary>
    void ShowRationPanelValue(float amount, dfSprite[] rations, dfLabel extraRations)
    {

        var wholeRations = Mathf.FloorToInt(amount);

        extraRations.IsVisible = false;

        for (var i = 0; i < rations.Length; i++)
        {
            rations[i].IsVisible = (i < wholeRations);
            // Resets fill on every sprite, so a partial fill from an earlier call never lingers.
            rations[i].FillAmount = 1f;
        }

        extraRations.IsVisible = amount > rations.Length;

        if (extraRations.IsVisible)
        {
            var extra = Mathf.FloorToInt(amount - rations.Length);

            if (extra == 0)
            {
                extraRations.Text = "+";
            }
            else
            {
                extraRations.Text = string.Format("+{0}", extra);
            }
        }

        var remainder = amount - wholeRations;
        if (remainder > 0)
        {
            // The fraction has no sprite left to draw on, so the surplus label is shown instead.
            // This covers amounts such as exactly 4.5 with 4 sprites.
            if (wholeRations >= rations.Length)
            {
                extraRations.IsVisible = true;
            }
            else if (rations.Length > wholeRations)
            {
                rations[wholeRations].IsVisible = true;
                rations[wholeRations].FillAmount = remainder;
            }
        }
    }

    public void ShowRationPanel(bool show, float food, float water)
    {
        _rationPanel.IsVisible = show;

        if (show)
        {
            ShowRationPanelValue(food, _foodRations, _foodExtraRations);
            ShowRationPanelValue(water, _waterRations, _waterExtraRations);
        }
    }

    /// <summary>
    /// Turns off the medkit marker on every ration character except the current medkit target.
    /// Controls without a RationsCharacter component are skipped.
    /// </summary>
    public void RefreshRationCharacters()
    {
        var sc = SurvivalControl;

        for (var i = 0; i < _rationChars.Length; i++)
        {
            var @char = _rationChars[i].GetComponent<RationsCharacter>();

            if (@char != null)
            {
                if (sc.TheRationManager.MedkitTarget != @char.DecisionChar)
                {
                    @char.DeactivateMedkit();
                }
            }
        }
    }

    /// <summary>
    /// The inventory items are reset only when the inventory panel goes from hidden to shown, so a
    /// selection survives repeated calls while the panel is open. The panel is then hidden again if
    /// the current event ignores inventory choice. With showChar, every character slot except the
    /// given character is reset, which leaves one selection. Hiding the event panel also hides the
    /// inventory.
    /// </summary>
    public void ShowEventExpeditionPanel(bool show, bool showChar, Character character)
    {
        _eventExpeditionPanel.IsVisible = show;

        var invPanel = _eventExpeditionPanel.Find("InventoryPanel");

        if (show)
        {
            if (invPanel.IsVisible != show)
            {
                for (var i = 0; i < invPanel.transform.childCount; i++)
                {
                    var child = invPanel.transform.GetChild(i);
                    var item = child.GetComponent<InventoryItem>();

                    if (item != null)
                    {
                        item.Reset();
                    }
                }
            }

            invPanel.IsVisible = show;

            var currentEvent = SurvivalControl.TheEventManager.CurrentEvent;

            if (currentEvent != null)
            {
                invPanel.IsVisible = !currentEvent.IgnoreInventoryChoice;
            }

            var charPanel = _eventExpeditionPanel.Find("CharacterPanel");

            for (var i = 0; i < charPanel.transform.childCount; i++)
            {
                var child = charPanel.transform.GetChild(i);
                var charItem = child.GetComponent<ExpeditionCharacter>();

                if (showChar && charItem != null)
                {
                    if (charItem.DecisionChar != character)
                    {
                        charItem.Reset();
                    }
                }
            }
        }
        else
        {
            invPanel.IsVisible = false;
        }
    }

    /// <summary>
    /// Whether the panel is being shown or hidden, both Yes and No buttons are left dimmed to 0.3
    /// opacity, because show is false. Callers brighten them later through ShowControl.
    /// </summary>
    public void ShowEventYesNoDecisionPanel(bool show)
    {
        _eventYesNoDecisionPanel.IsVisible = show;

        ShowControl("ButtonYes", false, 1f, 0.3f);
        ShowControl("ButtonNo", false, 1f, 0.3f);
    }

    /// <summary>
    /// Chooses the prebuilt panel that has one slot per item (1 to 4). Every slot is cleared, then
    /// the first items.Count slots get the template's display name, the matching available item and
    /// its icon. Slots beyond the count stay cleared.
    /// </summary>
    public void PopulateEventItemPanel(List<string> items)
    {
        dfPanel panel = null;

        switch (items.Count)
        {
            case 1:
                panel = _eventItemDecisionPanel1;
                break;
            case 2:
                panel = _eventItemDecisionPanel2;
                break;
            case 3:
                panel = _eventItemDecisionPanel3;
                break;
            case 4:
                panel = _eventItemDecisionPanel4;
                break;
        }

        var sc = SurvivalControl;

        for (var i = 0; i < panel.transform.childCount; i++)
        {
            // Children are read through the Controls list while the count comes from the
            // transform, so the two orders are assumed to line up.
            var child = panel.Controls[i] as dfSprite;
            var item = child.GetComponent<EventItem>();

            item.Clear();

            if (items.Count > i)
            {
                var template = sc.TheItemManager.GetItemTemplate(items[i]);

                item.ItemName = template.SurvivalName;
                item.DecisionItem = sc.Data.GetAvailableItem(items[i]);
                child.SpriteName = template.IconName;
            }
        }
    }

    /// <summary>
    /// Works only for events that are not yes/no. The panel is chosen by the event's item count, as
    /// in PopulateEventItemPanel. With showItem, every slot not holding the chosen item is reset.
    /// When foodItem or waterItem is set, the chosen slot is also reset unless its name is "food"
    /// or "water" respectively.
    /// </summary>
    public void ShowEventItemDecisionPanel(bool show, bool showItem, Item item, bool foodItem, bool waterItem)
    {
        dfPanel panel = null;

        var currentEvent = SurvivalControl.TheEventManager.CurrentEvent;

        if (currentEvent != null && !currentEvent.YesAndNoDecision)
        {
            switch (currentEvent.GetItems().Count)
            {
                case 1:
                    panel = _eventItemDecisionPanel1;
                    break;
                case 2:
                    panel = _eventItemDecisionPanel2;
                    break;
                case 3:
                    panel = _eventItemDecisionPanel3;
                    break;
                case 4:
                    panel = _eventItemDecisionPanel4;
                    break;
            }

            if (panel != null)
            {
                panel.IsVisible = show;

                if (show)
                {
                    for (var i = 0; i < panel.transform.childCount; i++)
                    {
                        var eventItem = panel.transform.GetChild(i).GetComponent<EventItem>();

                        if (showItem && eventItem != null)
                        {
                            if (eventItem.DecisionItem != item)
                            {
                                eventItem.Reset();
                            }
                            else if (foodItem && eventItem.ItemName != "food")
                            {
                                eventItem.Reset();
                            }
                            else if (waterItem && eventItem.ItemName != "water")
                            {
                                eventItem.Reset();
                            }
                        }
                    }
                }
            }
        }
    }

    public void ToggleLights()
    {
        if (_lights != null)
        {
            _lights.IsVisible = !_lights.IsVisible;
        }
    }

    public void EnableFly(bool enable)
    {
        if (_fly != null)
        {
            _fly.gameObject.SetActive(enable);
        }
    }

    public void EnableDust(bool enable)
    {
        if (_dust != null)
        {
            _dust.SetActive(enable);
        }
    }

    public void ShowEventPanel(bool show)
    {
        _eventPanel.IsVisible = show;
    }

    /// <summary>
    /// Returns false when the object is null or has no dfControl, so a missing widget reads as
    /// hidden.
    /// </summary>
    public bool IsItemVisible(GameObject item)
    {
        if (item != null)
        {
            var widget = item.GetComponent<dfControl>();

            if (widget != null)
            {
                return widget.IsVisible;
            }
        }

        return false;
    }

    /// <summary>
    /// Hiding first hides each direct child, then the widget. Showing sets only the widget, so
    /// children keep whatever visibility they had. A re-shown widget may therefore appear with
    /// hidden children.
    /// </summary>
    public void ShowItem(GameObject item, bool show)
    {
        if (item != null)
        {
            var widget = item.GetComponent<dfControl>();

            if (widget != null)
            {
                if (!show)
                {
                    //Hide all children first
                    for (var i = 0; i < widget.Controls.Count; i++)
                    {
                        var child = widget.Controls[i];
                        child.IsVisible = show;
                    }
                }

                widget.IsVisible = show;
            }
        }
    }

    /// <summary>
    /// With a parent, only that parent's transform is searched by path. Without one,
    /// GameObject.Find searches the whole scene, and it only finds active objects.
    /// </summary>
    public void ShowItem(string name, bool show, GameObject parent = null)
    {
        if (parent != null)
        {
            var child = parent.transform.Find(name);
            if (child != null)
            {
                ShowItem(child.gameObject, show);
            }
        }
        else
        {
            var item = GameObject.Find(name);
            if (item != null)
            {
                ShowItem(item, show);
            }
        }
    }

    /// <summary>
    /// Lookup works as in ShowItem, and an unfound object reads as not shown.
    /// </summary>
    public bool IsShown(string name, GameObject parent = null)
    {
        if (parent != null)
        {
            var child = parent.transform.Find(name);
            if (child != null)
            {
                return child.GetComponent<dfControl>().IsVisible;
            }
        }
        else
        {
            var item = GameObject.Find(name);
            if (item != null)
            {
                return item.GetComponent<dfControl>().IsVisible;
            }
        }

        return false;
    }

    public void ShowJournal(bool show)
    {
        if (show)
        {
            SurvivalControl.InvokeShowJournal();
        }
        else
        {
            SurvivalControl.InvokeHideJournal();
        }
    }

    /// <summary>
    /// Parameterless form used on unpause. It re-enables the layer only if the remembered state
    /// says it was active before the pause.
    /// </summary>
    public void EnableInteractionLayer()
    {
        if (_interactionLayerActive)
        {
            EnableInteractionLayer(true, true);
        }
    }

    /// <summary>
    /// Hides without remembering, so the stored state survives the pause and EnableInteractionLayer
    /// can restore it.
    /// </summary>
    public void DisableInteractionLayer()
    {
        EnableInteractionLayer(false, false);
    }

    /// <summary>
    /// remember decides whether the new state becomes what unpausing will restore. The remembered
    /// flag is updated even when the layer control is missing.
    /// </summary>
    public void EnableInteractionLayer(bool enable, bool remember)
    {
        if (_interactionLayer != null)
        {
            _interactionLayer.gameObject.SetActive(enable);
        }

        if (remember)
        {
            _interactionLayerActive = enable;
        }
    }

    /// <summary>
    /// Does nothing while a transition is running or when the journal is already in the requested
    /// temporary state. Hiding the journal turns the interaction layer on, and showing it turns the
    /// layer off, both remembered. onDone is handed to the controller's show or hide call.
    /// </summary>
    public void ShowJournalTemp(bool show, SurvivalControl.CustomAction onDone = null)
    {
        var control = SurvivalControl;

        if (!_journalTransitioning)
        {
            if (show)
            {
                if (_journalHiddenTemp)
                {
                    _journalHiddenTemp = false;
                    control.InvokeShowJournalTemp(onDone);
                    EnableInteractionLayer(false, true);
                }
            }
            else
            {
                if (!_journalHiddenTemp)
                {
                    _journalHiddenTemp = true;
                    control.InvokeHideJournalTemp(onDone);
                    EnableInteractionLayer(true, true);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that blocks ShowJournalTemp for one second and then invokes onDone. It must be
    /// started through a MonoBehaviour's StartCoroutine for the delay to run.
    /// </summary>
    public System.Collections.IEnumerator TransitionJournalTemp(SurvivalControl.CustomAction onDone)
    {
        _journalTransitioning = true;
        yield return new WaitForSeconds(1f);
        _journalTransitioning = false;

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// The day text is copied into the timer label only when fading in. Edits to DayText after that
    /// show up on the next fade-in.
    /// </summary>
    public void ShowTimer(bool show)
    {
        var control = SurvivalControl;

        if (show)
        {
            _datTimerText.text = _dayText.ToString();
            control.InvokeTimerFadeIn();
        }
        else
        {
            control.InvokeTimerFadeOut();
        }
    }

    public void ShowScene(bool show)
    {
        if (_sceneControl != null)
        {
            if (show)
            {
                _sceneControl.Show();
            }
            else
            {
                _sceneControl.Hide();
            }
        }
    }

    public void FadeScene(bool fadeIn)
    {
        var control = SurvivalControl;

        if (fadeIn)
        {
            control.InvokeSceneFadeIn();
        }
        else
        {
            control.InvokeSceneFadeOut();
        }
    }

    /// <summary>
    /// Sets opacity to showVal or hideVal. Visibility is changed only when visibility is true, so a
    /// dimmed control normally stays visible. The name is looked up scene-wide.
    /// </summary>
    public void ShowControl(string name, bool show, float showVal, float hideVal, bool visibility = false)
    {
        var item = GameObject.Find(name).GetComponent<dfControl>();

        if (show)
        {
            item.Opacity = showVal;
        }
        else
        {
            item.Opacity = hideVal;
        }

        if (visibility)
        {
            item.IsVisible = show;
        }
    }

    public void SetTitleText(string text)
    {
        _textTitleLabel.Text = text;
    }

    /// <summary>
    /// The cached expedition text is updated only when the status label exists. Each per-character
    /// label is set independently if present.
    /// </summary>
    public void SetExpeditionText(string text, string dadText, string momText, string daughterText, string sonText)
    {
        if (_expeditionStatusLabel != null)
        {
            _currentExpeditionText = text;
            _expeditionStatusLabel.Text = text;
        }

        if (_expeditionDadLabel != null)
        {
            _expeditionDadLabel.Text = dadText;
        }

        if (_expeditionMomLabel != null)
        {
            _expeditionMomLabel.Text = momText;
        }

        if (_expeditionSonLabel != null)
        {
            _expeditionSonLabel.Text = sonText;
        }

        if (_expeditionDaughterLabel != null)
        {
            _expeditionDaughterLabel.Text = daughterText;
        }
    }

    /// <summary>
    /// Empties the builder and the cached text but leaves the label showing its last text.
    /// </summary>
    public void ClearExpeditionText()
    {
        _expeditionText.Remove(0, _expeditionText.Length);
        _currentExpeditionText = string.Empty;
    }

    /// <summary>
    /// Stores the text only when at least one status label exists, and gives every label the whole
    /// text. Paging is done later by scrolling.
    /// </summary>
    public void SetStatusText(string text)
    {
        if (_statusPagesLabels != null && _statusPagesLabels.Length > 0)
        {
            _currentStatusText = text;

            for (var i = 0; i < _statusPagesLabels.Length; i++)
            {
                _statusPagesLabels[i].Text = text;
            }
        }
    }

    public void ClearStatusText()
    {
        _statusText.Remove(0, _statusText.Length);
        _currentStatusText = string.Empty;
    }

    /// <summary>
    /// Puts the page count back to 1 and blanks every label, but keeps _currentStatusText.
    /// </summary>
    public void ResetStatus()
    {
        _statusPages = 1;

        if (_statusPagesLabels != null)
        {
            for (var i = 0; i < _statusPagesLabels.Length; i++)
            {
                _statusPagesLabels[i].Text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Pads the cached status text with line breaks so the last page is full, appends optional
    /// text, adds spaces after periods, and writes the result to all labels. The page count becomes
    /// the pages needed plus pageAppend. Both page indexes restart at 0. The measurements come from
    /// label 0, so its text and size must already reflect the current text before this runs.
    /// </summary>
    public void ProcessStatusText3(string append = null, int pageAppend = 0)
    {
        if (_statusPagesLabels != null && _statusPagesLabels.Length > 0)
        {
            _currentStatusPage = 0;
            _currentlyUsedStatusLabel = 0;
            // True when the rendered height is an exact multiple of one page, in which case no
            // padding is needed. It uses the measured height before trailing breaks are
            // discounted.
            var firstIsExact = _statusPagesLabels[0].ContentSize.y / _statusPagesLabels[0].Size.y % 1f == 0;
            var lSizeY = _statusPagesLabels[0].Size.y;
            var lContentSizeY = _statusPagesLabels[0].ContentSize.y;
            var lSizeYScans = lSizeY;
            var i = 1;

            _statusText.Remove(0, _statusText.Length);
            _statusText.Append(_currentStatusText);

            //Discount trailing line breaks from the content height
            var lineBreaks = 0; //Current line break count
            // Only the last three "<br>" widths are scanned, so at most a short run of trailing
            // breaks is counted. Texts shorter than 12 characters skip the scan.
            var textScanIndex = _currentStatusText.Length - ("<br>".Length * 3); //Start scanning near the end of the text

            if (textScanIndex > 0)
            {
                var index = -1;
                var lastIndex = -1;

                // The scan start moves by four characters rather than past each match, so the same
                // break can be found twice. The lastIndex check keeps each one from being counted
                // twice.
                while ((index = _currentStatusText.IndexOf("<br>", textScanIndex)) >= 0)
                {
                    if (index != lastIndex)
                    {
                        lineBreaks++;
                    }

                    textScanIndex += "<br>".Length;
                    lastIndex = index;
                }
            }

            // Each trailing break is assumed to take one font-size of height, so empty trailing
            // lines do not push the text onto another page.
            lContentSizeY -= _statusPagesLabels[0].FontSize * lineBreaks;

            // Finds the smallest page count i whose combined height holds the content, up to 100.
            // Example: page 300, content 700, font 30. The content fits at i = 3 (900), overflow
            // is 200, round(6.67) gives 7 breaks appended, and the page count is 3. If the content
            // never fits, i leaves the loop as 101.
            for (i = 1; i <= 100; i++)
            {
                if (lContentSizeY <= lSizeYScans)
                {
                    if (firstIsExact) { break; }

                    var overflow = lSizeYScans - lContentSizeY;
                    _lastStatusDiff = overflow;
                    var addBreaks = Mathf.RoundToInt(overflow / _statusPagesLabels[0].FontSize);

                    AddLineBreak(_statusText, addBreaks);
                    break;
                }

                lSizeYScans += lSizeY;
            }

            if (!string.IsNullOrEmpty(append))
            {
                _statusText.Append(append);
            }

            // Inserts a space after any period followed by a character other than a space or
            // another period. For example, "end.Next" becomes "end. Next", while "..." is left as
            // it is. The inserted space makes the next check pass, so the loop moves on.
            for (var i2 = 0; i2 < _statusText.Length; i2++)
            {
                if (_statusText[i2] == '.' && ((i2 + 1) < _statusText.Length) && _statusText[(i2 + 1)] != ' ' && _statusText[i2 + 1] != '.')
                {
                    _statusText.Insert(i2 + 1, ' ');
                }
            }
           
            //Assign to labels
            _currentStatusText = _statusText.ToString();

            for (var k = 0; k < _statusPagesLabels.Length; k++)
            {
                _statusPagesLabels[k].Text = _currentStatusText;
            }

            // i is whatever page count the fitting loop stopped at.
            _statusPages = (i + pageAppend);
        }
    }

    /// <summary>
    /// Scrolling to the end or top uses the label's own scroll calls. Otherwise both directions
    /// jump to the current page, at an offset of page index times label 0's height. For example,
    /// page 2 with a height of 300 gives y = 600. Out-of-range label indexes are ignored.
    /// </summary>
    public void ScrollStatusPage(int pageIndex, bool down, bool toEnd = false)
    {
        if (_statusPagesLabels != null && _statusPagesLabels.Length > 0 && (pageIndex >= 0 && pageIndex < _statusPagesLabels.Length))
        {
            if (down)
            {
                if (toEnd)
                {
                    _statusPagesLabels[pageIndex].ScrollToBottom();
                }
                else
                {
                    _statusPagesLabels[pageIndex].ForceScrollPosition(new Vector2(0, _currentStatusPage * _statusPagesLabels[0].Size.y));
                }
            }
            else
            {
                if (toEnd)
                {
                    _statusPagesLabels[pageIndex].ScrollToTop();
                }
                else
                {
                    _statusPagesLabels[pageIndex].ForceScrollPosition(new Vector2(0, _currentStatusPage * _statusPagesLabels[0].Size.y));
                }
            }
        }
    }

    /// <summary>
    /// Rich-text label named "TextLabel" inside the ration panel. The event panel uses a child of
    /// the same name.
    /// </summary>
    public void SetRationText(string text)
    {
        var control = _rationPanel.Find("TextLabel") as dfRichTextLabel;
        control.Text = text;
    }

    public void SetEventText(string text)
    {
        var control = _eventPanel.Find("TextLabel") as dfRichTextLabel;
        control.Text = text;
        _currentEventText = text;
    }

    /// <summary>
    /// Removes "&lt;br&gt;" tags only within the last count*4 characters. If the builder is shorter
    /// than that, nothing is removed.
    /// </summary>
    public static void RemoveLineBreak(StringBuilder sb, int count = 1)
    {
        if (sb != null && sb.Length > 0)
        {
            var index = sb.Length - ("<br>".Length * count);

            if (index >= 0)
            {
                sb.Replace("<br>", string.Empty, index, "<br>".Length * count);
            }
        }
    }

    /// <summary>
    /// Adds count "&lt;br&gt;" tags, either appended or each inserted at insertIndex. With
    /// testIfNotEmpty, an empty builder is left empty, so text never starts with breaks.
    /// </summary>
    public static void AddLineBreak(StringBuilder sb, int count = 1, bool testIfNotEmpty = true, bool append = true, int insertIndex = 0)
    {
        if (!testIfNotEmpty || sb.Length > 0)
        {
            for (var i = 0; i < count; i++)
            {
                if (append)
                {
                    sb.Append("<br>");
                }
                else
                {
                    sb.Insert(insertIndex, "<br>");
                }
            }
        }
    }

    /// <summary>
    /// The short doodle shows on its chosen page. The long doodle shows on its page only when the
    /// padding blank on the last page is more than half a label height.
    /// </summary>
    public void ShowActiveDoodles(int page, int label)
    {
        TryToShowActiveDoodle(page, label, _activeStatusDoodlePage, _activeStatusDoodle);
        TryToShowActiveDoodle(page, label, _activeLongStatusDoodlePage, _activeLongStatusDoodle, _lastStatusDiff > (_statusPagesLabels[0].Size.y / 2f));
    }

    /// <summary>
    /// Looks up the doodle by name inside the status panel for the given label and shows it only
    /// when the page matches. A missing doodle name or widget is ignored.
    /// </summary>
    private void TryToShowActiveDoodle(int currentPage, int currentLabel, int doodlePage, string doodleName, bool visibleFlag = true)
    {
        if (!string.IsNullOrEmpty(doodleName))
        {
            var show = (currentPage == doodlePage && visibleFlag);
            var doodle = _statusPanels[currentLabel].Find(doodleName);

            if (doodle != null)
            {
                doodle.IsVisible = show;
            }
        }
    }

    /// <summary>
    /// Hides the old long doodle everywhere and clears it. Then, only for multi-page status, it
    /// picks a random long doodle for the last page. Random.Range(0, 100) returns 0 to 99, so
    /// chance 100 always picks and 0 never does. It only chooses the doodle, and ShowActiveDoodles
    /// displays it.
    /// </summary>
    public void ShowStatusDoodleLong3(int chance = 100)
    {
        if (!string.IsNullOrEmpty(_activeLongStatusDoodle))
        {
            for (var i = 0; i < _statusPanels.Length; i++)
            {
                var doodle = _statusPanels[i].Find(_activeLongStatusDoodle);
                if (doodle != null)
                {
                    doodle.IsVisible = false;
                }
            }
        }

        _activeLongStatusDoodle = string.Empty;
        _activeLongStatusDoodlePage = -1;

        //Special doodle for the last page
        if (_statusPages > 1)
        {
            var chanceHit = UnityEngine.Random.Range(0, 100);

            if (chanceHit < chance)
            {
                var name = _longStatusDoodles[UnityEngine.Random.Range(0, _longStatusDoodles.Length)];

                if (!string.IsNullOrEmpty(name))
                {
                    _activeLongStatusDoodle = name;
                    _activeLongStatusDoodlePage = _statusPages - 1;
                }
            }
        }
    }

    /// <summary>
    /// Works like ShowStatusDoodleLong3 but for the short list, on a random page from 0 to
    /// _statusPages - 1, and also for single-page status.
    /// </summary>
    public void ShowStatusDoodle3(int chance = 100)
    {
        if (!string.IsNullOrEmpty(_activeStatusDoodle))
        {
            for (var i = 0; i < _statusPanels.Length; i++)
            {
                var doodle = _statusPanels[i].Find(_activeStatusDoodle);
                if (doodle != null)
                {
                    doodle.IsVisible = false;
                }
            }
        }

        _activeStatusDoodle = string.Empty;
        _activeStatusDoodlePage = -1;

        var chanceHit = UnityEngine.Random.Range(0, 100);

        if (chanceHit < chance)
        {
            var name = _shortStatusDoodles[UnityEngine.Random.Range(0, _shortStatusDoodles.Length)];

            if (!string.IsNullOrEmpty(name))
            {
                _activeStatusDoodle = name;
                _activeStatusDoodlePage = UnityEngine.Random.Range(0, _statusPages);
            }
        }
    }

    /// <summary>
    /// Shows only the event doodle whose object name matches. A null or unknown name hides them
    /// all.
    /// </summary>
    public void ShowEventDoodle(string name)
    {
        for (var i = 0; i < _eventDoodles.Length; i++)
        {
            _eventDoodles[i].IsVisible = (_eventDoodles[i].name == name);
        }
    }

    /// <summary>
    /// Moves the scene's "marker" to where the mouse ray hits its parent and makes it visible. The
    /// return-chance bonus of 7 is added only when the marker goes from hidden to visible, so
    /// moving it again gives no more bonus.
    /// </summary>
    public void MakeMapMark()
    {
        var marker = GameObject.Find("marker");

        if (marker != null)
        {
            var widget = marker.GetComponent<dfControl>();

            if (widget != null)
            {
                if (!widget.IsVisible)
                {
                    SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus += 7;
                }

                widget.IsVisible = true;

                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                var mousePos = widget.Parent.GetHitPosition(ray);
                var pos3 = new Vector3(mousePos.x, mousePos.y, 0);

                widget.RelativePosition = pos3;
            }
        }
    }
    #endregion
    #region Widget methods
    /// <summary>
    /// Swaps each info control's tooltip, used as a localization key, for its localized value. This
    /// runs from the constructor and only when the array is already set.
    /// </summary>
    public void InitializeInfoControls()
    {
        if (_infoControls != null)
        {
            for (var i = 0; i < _infoControls.Length; i++)
            {
                _infoControls[i].Tooltip = Settings.Data.LocalizationManager.GetValue(_infoControls[i].Tooltip);
            }
        }
    }

    /// <summary>
    /// Point-in-rectangle test with inclusive edges, using the control's position and size in the
    /// same space as pos.
    /// </summary>
    bool TestControlBounds(dfControl ctrl, Vector2 pos)
    {
        if (ctrl != null)
        {
            var ctrlPos = ctrl.Position;
            var ctrlSize = ctrl.Size;

            if (pos.x >= ctrlPos.x && pos.x <= ctrlPos.x + ctrlSize.x
                && pos.y >= ctrlPos.y && pos.y <= ctrlPos.y + ctrlSize.y)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Places the tooltip above the cursor, raised by its own height plus 25 and by the extra
    /// offset. It is clamped at the top, and shifted left when it would run past the screen's right
    /// edge, using _tooltip1's width. It then shows the tooltip at full opacity and plays its
    /// tween. An empty text leaves a shown tooltip untouched.
    /// </summary>
    void ShowTooltip(dfLabel tooltip, bool show, string text, Vector2 offset)
    {
        if (tooltip != null)
        {
            if (show)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    tooltip.Text = text;

                    // the offset from the cursor to the bottom right corner of the tooltip
                    var delta = new Vector2(0, tooltip.Height + 25f);
                    delta += offset;

                    // the new relative position of the tooltip
                    var manager = tooltip.GetManager();
                    var pos = Input.mousePosition;

                    pos = manager.ScreenToGui(pos) - delta;

                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }

                    if (pos.x + _tooltip1.Width > manager.GetScreenSize().x)
                    {
                        pos.x =  manager.GetScreenSize().x - _tooltip1.Width - 25;
                    }

                    tooltip.RelativePosition = pos;

                    // show the tooltip
                    tooltip.IsVisible = true;
                    tooltip.Opacity = 1;

                    tooltip.GetComponent<dfTweenPlayableBase>().Play();
                }
            }
            else
            {
                tooltip.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// The body tooltip appears only when body is non-empty. The title is then raised by the body's
    /// height so it sits above it. Finally the body is aligned horizontally with the title.
    /// </summary>
    public void ShowTooltip(bool show, string title, string body)
    {
        var multipleVals = !string.IsNullOrEmpty(body);

        ShowTooltip(_tooltip2, (show && multipleVals), body, Vector2.zero);
        ShowTooltip(_tooltip1, show, title, multipleVals ? new Vector2(0f, _tooltip2.Height) : Vector2.zero);

        _tooltip2.Position = new Vector3(_tooltip1.Position.x, _tooltip2.Position.y, _tooltip2.Position.z);
    }
    #endregion
    #region Hat methods
    /// <summary>
    /// Sprite names are the hat id, character id and each slot's suffix joined by underscores. For
    /// example, hat "cap", character "dad" and suffix "front" give "cap_dad_front". The builder is
    /// trimmed back to the prefix after each slot. A null hat clears every slot's sprite.
    /// </summary>
    public void UpdateHat(bool show, List<CharBodyPartData> hatSlots, GameUnlock hat, string charId)
    {
        var builder = hat == null ? null : new StringBuilder(hat.Id + "_" + charId + "_");
        var prefix = hat == null ? null : builder.ToString();

        for (var i = 0; i < hatSlots.Count; i++)
        {
            var sprite = hatSlots[i].Handle.GetComponent<dfSprite>();

            if (hat == null)
            {
                sprite.SpriteName = string.Empty;
            }
            else
            {
                sprite.Atlas = GetAdditionalContentAtlas(hat.GetParameter("atlas"));
                sprite.SpriteName = builder.Append(hatSlots[i].DecorSuffix).ToString();
                builder.Remove(prefix.Length, builder.Length - prefix.Length);
            }
        }
    }

    /// <summary>
    /// Linear search by atlas name. The material is created before the atlas is returned, and null
    /// is returned when no name matches.
    /// </summary>
    dfAtlas GetAdditionalContentAtlas(string key)
    {
        for (var i = 0; i < _additionalContentAtlases.Count; i++)
        {
            if (_additionalContentAtlases[i].name == key)
            {
                _additionalContentAtlases[i].CreateMaterial();
                return _additionalContentAtlases[i];
            }
        }

        return null;
    }
    #endregion

    public bool JournalHiddenTemp
    {
        get { return _journalHiddenTemp; }
    }

    public bool JournalHidden
    {
        get { return _journalHidden; }
        set { _journalHidden = value;}
    }

    /// <summary>
    /// Turning the fan on starts the cycle tween if it is not playing. Turning it off stops the
    /// runner tween instead.
    /// </summary>
    public bool FanOn
    {
        get { return _fanOn; }
        set
        {
            _fanOn = value;

            if (_fanOn)
            {
                if (_fanCycle != null)
                {
                    if (!_fanCycle.IsPlaying)
                    {
                        _fanCycle.Play();
                    }
                }
            }
            else
            {
                if (_fanRunner != null)
                {
                    _fanRunner.Stop();
                }
            }
        }
    }

    public StringBuilder RationText
    {
        get { return _rationText; }
    }

    public StringBuilder EventText
    {
        get { return _eventText; }
    }

    public StringBuilder StatusText
    {
        get { return _statusText; }
    }

    public StringBuilder SummaryText
    {
        get { return _summaryText; }
    }

    public StringBuilder ExpeditionText
    {
        get { return _expeditionText; }
    }

    public StringBuilder DayText
    {
        get { return _dayText; }
    }

    /// <summary>
    /// Multi-page status, which is what ShowStatusDoodleLong3 needs to place a long doodle.
    /// </summary>
    public bool LongStatus
    {
        get { return _statusPages > 1; }
    }

    public int CurrentStatusPage
    {
        get { return _currentStatusPage; }
        set { _currentStatusPage = value; }
    }

    public int CurrentlyUsedStatusLabel
    {
        get { return _currentlyUsedStatusLabel; }
        set { _currentlyUsedStatusLabel = value; }
    }

    public int StatusPages
    {
        set { _statusPages = value; }
        get { return _statusPages; }
    }

    public string CurrentStatusText
    {
        get { return _currentStatusText; }
    }

    public string CurrentExpeditionText
    {
        get { return _currentExpeditionText; }
    }

    public string CurrentEventText
    {
        get { return _currentEventText; }
    }

    public bool CanFlipStatusPage
    {
        get { return _canFlipStatusPage; }
        set { _canFlipStatusPage = value; }
    }

    public InventoryItem[] InventoryItems
    {
        get { return _inventoryItems; }
    }
}
