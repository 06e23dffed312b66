/*
 * Makes a UI control clickable in the survival scene. A click runs the object's
 * SurvivalInteraction list and shows the collected title and body text as a tooltip through
 * SurvivalControl. Character interactors tell a single click from a double click with a coroutine:
 * a single click runs primary interactions and a double click runs secondary ones. When this
 * interactor is not available, its alternative interactors are tried in order. Availability
 * depends on bound controls being visible, and optionally on the visibility of child controls
 * listed at the same index.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;

public class SurvivalInteractor : MonoBehaviour
{
    [Serializable]
    private class BindedItems
    {
        public List<dfControl> _bindedItems;
    }

    [SerializeField]
    private dfControl[] _bindedItems;
    /// <summary>
    /// Each entry lines up by index with _bindedItems and is read only when
    /// _bindedItemsChildrenTest is set.
    /// </summary>
    [SerializeField]
    private BindedItems[] _bindedItemsChilder;
    [SerializeField]
    private bool _bindedItemsChildrenTest;
    [SerializeField]
    private bool _alwaysAvailable;
    [SerializeField]
    private bool _characterInteration;
    [SerializeField]
    private string _customText = string.Empty;
    [SerializeField]
    private SurvivalInteraction[] _interactions;
    [SerializeField]
    private SurvivalInteractor[] _alternativeInteractors;
    [SerializeField]
    private SurvivalControl _survivalControl;
    [SerializeField]
    private bool _active = true;
    [SerializeField]
    private bool _followBindedItem;

    private dfControl _selfControl;
    private StringBuilder _titleBuilder = new StringBuilder();
    private StringBuilder _bodyBuilder = new StringBuilder();
    private bool _mouseUp = true;
    /// <summary>
    /// The window is in milliseconds and is compared against the elapsed TotalMilliseconds in
    /// DoubleClick.
    /// </summary>
    private float _doubleTapTime = 400f;

    private SurvivalControl SurvivalControl
    {
        get
        {
            if (!_survivalControl || !_survivalControl.gameObject)
            {
                _survivalControl = GlobalTools.GetController<SurvivalControl>();
            }
            return _survivalControl;
        }
    }

	void Start ()
    {
        _selfControl = GetComponent<dfControl>();
	}
	
	void Update ()
    {
	    if (_followBindedItem && _bindedItems.Length > 0)
        {
            // Every frame, the control moves to the first bound item's position. _selfControl is
            // set in Start, so this relies on Start having run first.
            _selfControl.transform.position = _bindedItems[0].transform.position;
        }
	}

    void OnMouseDown()
    {
        if (_characterInteration)
        {
            // A first click clears the flag and starts the timing coroutine. A second click inside
            // the window sets the flag again, which the coroutine reads as a double click.
            if (_mouseUp)
            {
                _mouseUp = false;
                StartCoroutine(DoubleClick(DateTime.Now));
            }
            else
            {
                _mouseUp = true;
            }
        }
        else
        {
            Activate(true);
        }
    }

    private IEnumerator DoubleClick(DateTime tapTime)
    {
        while ((DateTime.Now - tapTime).TotalMilliseconds < _doubleTapTime)
        {
            if (_mouseUp)
            {
                // A second click within 400 ms runs secondary interactions.
                Activate(false);
                yield break;
            }
            yield return null;
        }
        // When the window expires with no second click, primary interactions run and the flag is
        // reset for the next click.
        Activate(true);
        _mouseUp = true;
    }

    void OnMouseEnter()
    {
        SurvivalControl.ReportInteractorFocus(this);
    }

    public void Activate(bool primaryInteraction)
    {
        // Alternatives are asked through Interact, not Activate, so their own alternatives are not
        // consulted. The loop stops at the first alternative that accepts.
        if (!Interact(primaryInteraction) && _alternativeInteractors != null)
        {
            for (int i = 0; i < _alternativeInteractors.Length; ++i)
            {
                if (_alternativeInteractors[i].Interact(primaryInteraction))
                {
                    break;
                }
            }
        }
    }

    public bool IsAvailable(ref dfControl item)
    {
        // _alwaysAvailable is checked before _active, so it also overrides an inactive interactor,
        // and item stays null in that case.
        if (_alwaysAvailable)
        {
            return true;
        }
        if (!_active)
        {
            return false;
        }
        if (_bindedItems != null && _bindedItems.Length > 0)
        {
            for (int i = 0; i < _bindedItems.Length; ++i)
            {
                // Only the first visible bound item is considered. If its child test fails, the
                // method returns false without checking later bound items.
                if (_bindedItems[i].IsVisible)
                {
                    item = _bindedItems[i];
                    if (_bindedItemsChildrenTest)
                    {
                        BindedItems items = _bindedItemsChilder[i];
                        foreach (dfControl childItem in items._bindedItems)
                        {
                            if (childItem && childItem.IsVisible)
                            {
                                // A visible child counts as available either way, but it replaces
                                // the reported item only when it has a tooltip.
                                if (!string.IsNullOrEmpty(childItem.Tooltip))
                                {
                                    item = childItem;
                                }
                                return true;
                            }
                        }
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            // With no bound items configured, the interactor is always available while active.
            return true;
        }

        return false;
    }

    public bool Interact(bool primaryInteraction)
    {
        dfControl item = null;
        if (IsAvailable(ref item))
        {
            // Builders are reused between clicks.
            if (_titleBuilder.Length > 0)
            {
                _titleBuilder.Remove(0, _titleBuilder.Length);
            }
            if (_bodyBuilder.Length > 0)
            {
                _bodyBuilder.Remove(0, _bodyBuilder.Length);
            }

            // When both are set, the item's tooltip and the custom text are joined with no
            // separator.
            if (item != null && !string.IsNullOrEmpty(item.Tooltip))
            {
                _titleBuilder.Append(Settings.Data.LocalizationManager.GetValue(item.Tooltip));
            }
            if (!string.IsNullOrEmpty(_customText))
            {
                _titleBuilder.Append(Settings.Data.LocalizationManager.GetValue(_customText));
            }

            if (_interactions != null)
            {
                for (int i = 0; i < _interactions.Length; ++i)
                {
                    if (_interactions[i].CanRun(primaryInteraction))
                    {
                        _interactions[i].Run(_titleBuilder, _bodyBuilder);
                    }
                    else
                    {
                        // An interaction that cannot run still shows its previous text, so the
                        // tooltip keeps its last random line during the cooldown.
                        if (!string.IsNullOrEmpty(_interactions[i].LastResult))
                        {
                            _bodyBuilder.Append(_interactions[i].LastResult);
                        }
                    }
                }
            }

            if (Settings.Data.DoesCurrentLanguageWordwrap())
            {
                // ClearDelimiters returns a builder that replaces the stored one, and that builder
                // is cleared and reused on the next interaction.
                _titleBuilder = WordWrapper.GetInstance().ClearDelimiters(_titleBuilder);
                _bodyBuilder = WordWrapper.GetInstance().ClearDelimiters(_bodyBuilder);
            }

            SurvivalControl.ShowTooltip(true, _titleBuilder.ToString(), _bodyBuilder.ToString());

            // The method reports success once the interactor is available, even if no interaction
            // was able to run.
            return true;
        }
        return false;
    }
}
