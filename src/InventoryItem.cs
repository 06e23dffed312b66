using UnityEngine;

/// <summary>
/// A slot of the expedition's inventory panel for one item: shown while the family has the
/// item; a click (Pack) packs it for the expedition or takes it out again.
/// </summary>
public class InventoryItem : MonoBehaviour
{
    [SerializeField]
    private string _itemName;

    private bool _packed;

    private SurvivalData Data
    {
        get { return GlobalTools.GetController<SurvivalControl>().Data; }
    }

    public Item ItemObject
    {
        get { return _packed ? Data.GetAvailableItem(_itemName) : null; }
    }

    public void Pack()
    {
        _packed = !_packed && Data.IsAvailable(_itemName);
        Show();
    }

    public void Clear()
    {
        Reset();
    }

    public void Reset()
    {
        _packed = false;
        Show();
    }

    private void Show()
    {
        dfControl control = GetComponent<dfControl>();
        control.IsVisible = Data.IsAvailable(_itemName);
        control.Opacity = _packed ? 1f : 0.5f;
    }
}
