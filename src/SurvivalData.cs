using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// The survival state behind SurvivalControl.Data: the day and the family's items, one name per
/// piece. An item's object in the shelter ("item_" + name) shows while the family has it.
/// </summary>
public class SurvivalData : ISaveable
{
    private readonly SurvivalControl _control;
    private List<string> _availableItems = new List<string>();
    private List<string> _damagedItems = new List<string>();

    public SurvivalData(SurvivalControl control)
    {
        _control = control;
    }

    public int DaysSurvived { get; set; }

    /// <summary>The pieces added to the shelter since the game was loaded.</summary>
    public int ItemsAdded { get; private set; }

    public List<string> AvailableItems
    {
        get { return _availableItems; }
    }

    public bool IsAvailable(string itemName)
    {
        return _availableItems.Contains(itemName);
    }

    public Item GetAvailableItem(string itemName)
    {
        return IsAvailable(itemName) ? _control.TheItemManager.GetItemTemplate(itemName) : null;
    }

    public void AddAvailableItem(string itemName, int count)
    {
        for (int i = 0; i < count; i++)
        {
            _availableItems.Add(itemName);
            ItemsAdded++;
        }
        ShowItem(itemName);
    }

    /// <summary>Takes one piece of the item, or every piece when all is set.</summary>
    public void UseAvailableItem(string itemName, bool all)
    {
        while (_availableItems.Remove(itemName) && all)
        {
        }
        ShowItem(itemName);
    }

    public bool CanBeDamaged(string itemName)
    {
        return _control.TheItemManager.CanBeDamaged(itemName);
    }

    public void AddDamagedItem(string itemName, int count)
    {
        for (int i = 0; i < count; i++)
        {
            _damagedItems.Add(itemName);
        }
    }

    public void ShowItem(string itemName)
    {
        _control.ShowItem("item_" + itemName, IsAvailable(itemName));
    }

    public void SaveGame(BinaryFormatter bf, FileStream file)
    {
        bf.Serialize(file, DaysSurvived);
        bf.Serialize(file, _availableItems);
        bf.Serialize(file, _damagedItems);
    }

    public void LoadGame(BinaryFormatter bf, FileStream file)
    {
        DaysSurvived = (int)bf.Deserialize(file);
        _availableItems = (List<string>)bf.Deserialize(file);
        _damagedItems = (List<string>)bf.Deserialize(file);
    }
}
