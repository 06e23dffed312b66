/*
 * Loads the item catalogue on construction; each instance parses Items.json again and keeps its
 * own template cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Item templates by name (Resources/Items.json): survival name, icon and weight.</summary>
public class ItemManager
{
    // Named as Item's serialized fields, so an entry's JSON fills an Item.
    [Serializable]
    private class ItemData
    {
        public string _survivalName;
        public string _iconName;
        public int _weight = 1;
    }

    [Serializable]
    private class ItemCatalog
    {
        public List<ItemData> Items = new List<ItemData>();
        public List<string> Damageable = new List<string>();
    }

    private readonly ItemCatalog _catalog;
    private readonly Dictionary<string, Item> _templates = new Dictionary<string, Item>();

    public ItemManager()
    {
        _catalog = JsonUtility.FromJson<ItemCatalog>(Resources.Load<TextAsset>("Items").text);
        ItemNames = _catalog.Items.ConvertAll(d => d._survivalName);
    }

    public List<string> ItemNames { get; private set; }

    public bool CanBeDamaged(string itemName)
    {
        // Any name missing from the Damageable list, unknown names included, counts as
        // undamageable.
        return _catalog.Damageable.Contains(itemName);
    }

    public Item GetItemTemplate(string itemName)
    {
        Item item;
        // An unknown name returns null and is not cached, so later calls search the catalogue
        // again.
        if (!_templates.TryGetValue(itemName, out item))
        {
            ItemData data = _catalog.Items.Find(d => d._survivalName == itemName);
            if (data == null)
            {
                return null;
            }
            // The template is a new, active object in the current scene.
            item = new GameObject("template_" + itemName).AddComponent<Item>();
            // Round-tripping through JSON sets Item's private serialized fields, which have no
            // setters.
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(data), item);
            _templates[itemName] = item;
        }
        return item;
    }
}
