/*
 * Keeps a list of Item references for the shelter's stock, filled from dropped lists or by finding
 * a scene item by SurvivalName, and trimmed by Clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShelterInventory : MonoBehaviour
{
    private List<Item> _items = new List<Item>();

    public void DropItems(List<Item> items)
    {
        for (int i = 0; i < items.Count; ++i)
        {
            _items.Add(items[i]);
        }
    }

    public void AddItem(string itemName)
    {
        // Takes the first match found among active scene objects, and the same item can be added
        // more than once.
        Item[] items = FindObjectsOfType<Item>();
        if (items != null)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i].SurvivalName == itemName)
                {
                    _items.Add(items[i]);
                    break;
                }
            }
        }
    }

    public void Clear(int count)
    {
        if (count == 0)
        {
            _items.Clear();
        }
        else
        {
            // Keeps the first count items: with 5 items, Clear(3) removes indices 3 and 4, a count
            // at or above ItemCount changes nothing, and a negative count makes RemoveRange throw.
            int excess = _items.Count - count;
            if (excess > 0)
            {
                _items.RemoveRange(count, excess);
            }
        }
    }


    public Item[] GetItems()
    {
        // Returns a copy, so callers cannot change the list through it.
        return _items.ToArray();
    }

    public int ItemCount
    {
        get { return _items.Count; }
    }

    public bool Contains(string itemName)
    {
        for (int i = 0; i < _items.Count; ++i)
        {
            if (_items[i].SurvivalName == itemName)
            {
                return true;
            }
        }
        return false;
    }
}
