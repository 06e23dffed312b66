/*
 * Holds an item's survival name, icon name and weight; ItemManager fills these fields from
 * Items.json for templates.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    [SerializeField]
    private string _survivalName;
    [SerializeField]
    private string _iconName;
    [SerializeField]
    private int _weight = 1;

    public string SurvivalName { get { return _survivalName; } }
    public string IconName { get { return _iconName; } }
    public int Weight { get { return _weight; } }
}
