/*
 * Tracks the items the player carries against a weight limit and mirrors them into four GUI slot
 * fields, each an icon name plus an opacity, which the Inventory view reads through its data
 * proxy. Each unit of weight takes one slot, so the current weight is also the index of the next
 * free slot. AddItem checks for duplicates and fit, then ShowItem starts one SetItemPreview
 * coroutine per weight unit. Each coroutine fires that slot's swap event, waits, writes the slot,
 * waits again and reports a full inventory once. Initialize binds the GUI tweens and slot views to
 * these events by name.
 */
using Assets.Scripts.GUI.Scavenge;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{

    // Public References

    public bool _inventoryShown;
    /// <summary>
    /// Cap on the summed weight of held items. Slot indices run from 0 to weight minus 1, and
    /// SetItemPreview writes only indices 0 to 3.
    /// </summary>
    public int _maxWeight;
    public string _item1;
    public string _item2;
    public string _item3;
    public string _item4;
    public float _item1Opacity;
    public float _item2Opacity;
    public float _item3Opacity;
    public float _item4Opacity;
    public string _freeSlotIcon;
    public string _blockedSlotIcon;

    // Constants

    private const float FULL_OPACITY = 1f;
    /// <summary>
    /// Used for the extra slots of a heavy item when no blocked-slot icon is set; those slots
    /// repeat the item's icon dimmed.
    /// </summary>
    private const float PARTIAL_OPACITY = 0.6f;

    // Delegates

    public delegate void PlayerInventoryAction();

    /// <summary>
    /// ConnectToGUI binds to these by the string "Item{n}Swap", so renaming them breaks the slot
    /// animations.
    /// </summary>
    public event PlayerInventoryAction Item1Swap;
    public event PlayerInventoryAction Item2Swap;
    public event PlayerInventoryAction Item3Swap;
    public event PlayerInventoryAction Item4Swap;
    public event PlayerInventoryAction InvokeNoRoom;
    public event PlayerInventoryAction InvokeFull;

    // Private References

    private int _weight;
    /// <summary>
    /// Makes the full notification fire once; only DropEverythingToBunker clears it.
    /// </summary>
    private bool _fullReported;

    // Object References

    private ShelterInventory shelterInventory;
    private PlayerInteraction playerInteraction;

    private List<Item> _items = new List<Item>();
    private Item _lastItemAdded;

    // Shortcuts for References

    private ShelterInventory ShelterInventory
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed object as false, so a destroyed
            // cached reference is fetched again.
            if (!this.shelterInventory || !this.shelterInventory.gameObject)
            {
                this.shelterInventory = GlobalTools.GetShelterInventory();
            }

            return this.shelterInventory;
        }
    }

    private PlayerInteraction PlayerInteraction
    {
        get
        {
            if (!this.playerInteraction || !this.playerInteraction.gameObject)
            {
                this.playerInteraction = GlobalTools.GetPlayerInteraction();
            }

            return this.playerInteraction;
        }
    }

    // Accessors

    public Item LastItemAdded { get { return this._lastItemAdded; } }

    public bool InventoryShown
    {
        get { return this._inventoryShown; }
        set { this._inventoryShown = value; }
    }

    // Public Methods

    public void Initialize()
    {
        this.ConnectToGUI();
    }

    /// <summary>
    /// ShowItem runs before _weight grows because it uses the old weight as the first slot index.
    /// For example, at weight 1 an item of weight 2 fills slots 1 and 2, and the weight becomes 3.
    /// </summary>
    public bool AddItem(Item item)
    {
        if (this.CanAddItem(item))
        {
            this.ShowItem(item.IconName, item.Weight);

            this._items.Add(item);
            this._weight += item.Weight;

            this._lastItemAdded = item;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing if no shelter inventory is found. With reset false, the items stay listed and
    /// their slots stay filled, though _fullReported is still cleared.
    /// </summary>
    public void DropEverythingToBunker(bool reset = true)
    {
        if (this.ShelterInventory != null)
        {
            this.ShelterInventory.DropItems(this._items);

            if (reset)
                this.ResetInventory();

            this._fullReported = false;
        }
    }

    public bool IsInventoryEmpty()
    {
        return this._weight == 0;
    }

    public bool IsInventoryFull()
    {
        return this._weight >= this._maxWeight;
    }

    public void ShowGrabFull()
    {
        if (this.InvokeFull != null)
            this.InvokeFull();
    }

    public void ShowGrabLimit()
    {
        if (this.InvokeNoRoom != null)
            this.InvokeNoRoom();
    }
    
    // Private Methods

    private void ConnectToGUI()
    {
        this._item1 = this._freeSlotIcon;
        this._item2 = this._freeSlotIcon;
        this._item3 = this._freeSlotIcon;
        this._item4 = this._freeSlotIcon;

        this._item1Opacity = FULL_OPACITY;
        this._item2Opacity = FULL_OPACITY;
        this._item3Opacity = FULL_OPACITY;
        this._item4Opacity = FULL_OPACITY;

        Main mainView = FindObjectOfType<Main>();
        mainView.NoRoomTween.EventSource = this;
        mainView.NoRoomTween.StartEvent = "InvokeNoRoom";
        mainView.NoRoomTween.Bind();

        mainView.FullLabelTween.EventSource = this;
        mainView.FullLabelTween.StartEvent = "InvokeFull";
        mainView.FullLabelTween.Bind();

        Inventory inventoryView = FindObjectOfType<Inventory>();
        for (int i = 0; i < inventoryView.Items.Count; i++)
        {
            inventoryView.Items[i]._dataObjectProxy.Data = this;

            inventoryView.Items[i]._swapEventsBinding.EventSource = this;
            // Slot events are 1-based, so view item 0 binds to Item1Swap.
            inventoryView.Items[i]._swapEventsBinding.StartEvent = string.Format("Item{0}Swap", i + 1);
            inventoryView.Items[i]._swapEventsBinding.Bind();
        }
    }

    public void ResetInventory()
    {
        // Loops over weight rather than item count because each weight unit holds a slot; it must
        // run before _weight is zeroed.
        for (int i = 0; i < this._weight; i++)
        {
            this.StartCoroutine(this.SetItemPreview(i, this._freeSlotIcon, this.GetSwapReport(i), FULL_OPACITY));
        }

        this._items.Clear();
        this._weight = 0;
    }

    private bool CanAddItem(Item item)
    {
        return !this._items.Contains(item) && this.WillItemFit(item);
    }

    public bool WillItemFit(Item item)
    {
        return this._weight + item.Weight <= this._maxWeight;
    }

    private PlayerInventoryAction GetSwapReport(int index)
    {
        switch (index)
        {
            case 0:
                return this.Item1Swap;
            case 1:
                return this.Item2Swap;
            case 2:
                return this.Item3Swap;
            case 3:
                return this.Item4Swap;
        }

        return null;
    }

    /// <summary>
    /// The swap delegate is captured when the coroutine starts. It fires first, the slot fields
    /// change 0.75 s later, and the full check comes after a further 0.75 s, by which time AddItem
    /// has updated _weight.
    /// </summary>
    private IEnumerator SetItemPreview(int index, string iconName, PlayerInventoryAction swapReport, float opacity)
    {
        if (swapReport != null)
            swapReport();
        yield return new WaitForSeconds(0.75f);

        switch (index)
        {
            case 0:
                this._item1 = iconName;
                this._item1Opacity = opacity;
                break;
            case 1:
                this._item2 = iconName;
                this._item2Opacity = opacity;
                break;
            case 2:
                this._item3 = iconName;
                this._item3Opacity = opacity;
                break;
            case 3:
                this._item4 = iconName;
                this._item4Opacity = opacity;
                break;
        }

        yield return new WaitForSeconds(0.75f);

        // On the first full state, the interaction shows its delayed grab-limit message and
        // InvokeFull starts the full-label tween.
        if (!this._fullReported && this.IsInventoryFull())
        {
            this.PlayerInteraction.DelayShowGrabLimit();

            this._fullReported = true;
            this.ShowGrabFull();
        }
    }

    private void ShowItem(string iconName, int weight)
    {
        int index = this._weight;
        // Number of slots beyond the first; an item of weight 1 gives 0 and fills a single slot.
        int additionalWeight = weight - 1;

        this.StartCoroutine(this.SetItemPreview(index, iconName, this.GetSwapReport(index), FULL_OPACITY));

        if (additionalWeight > 0)
        {
            bool isBlockedIconMissing = string.IsNullOrEmpty(this._blockedSlotIcon);
            // Without a blocked icon, the item's own icon is shown at partial opacity; otherwise
            // the blocked icon is shown at full opacity.
            string icon = isBlockedIconMissing ? iconName : this._blockedSlotIcon;
            float opacity = isBlockedIconMissing ? PARTIAL_OPACITY : FULL_OPACITY;

            // For an item of weight 3 at index 0, slot 0 gets the item icon and this loop fills
            // slots 1 and 2.
            index++;
            for (int i = index; i < index + additionalWeight; i++)
            {
                this.StartCoroutine(this.SetItemPreview(i, icon, this.GetSwapReport(i), opacity));
            }
        }
    }
}
