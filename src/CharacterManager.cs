/*
 * Holds the family's Character objects and a set of tuning numbers. The constructor overwrites the
 * public fields from the CharacterTuning text asset through JsonUtility, so any field missing from
 * the JSON keeps its initializer. Add registers a character and attaches each CharBodyPartData
 * found directly under the scene object that has the same name. GetCharacter looks characters up
 * by that name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The family by name, and the tuning values Character reads (Resources/CharacterTuning.json).
/// Health and energy changes are Random.Range(min, max) amounts.
/// </summary>
public class CharacterManager
{
    public int HungerIncreasePerMeal;
    public int HungerFoodModifier;
    public int StarvationLevel;
    public int ThirstDeathTimeout;
    public int SicknessTimeout;
    public int HurtTimeout;
    public int SickHealthDropMin;
    public int SickHealthDropMax;
    public int HurtHealthDropMin;
    public int HurtHealthDropMax;
    public int HealthIncreaseMin;
    public int HealthIncreaseMax;
    public int EnergyIncreaseMin;
    public int EnergyIncreaseMax;
    public int MinInsanityDeathTimeout;
    public int MaxInsanityDeathTimeout;
    public int MinInsanitySabotageTimeout;
    public int MaxInsanitySabotageTimeout;
    public int ExpeditionChanceMin;
    public int ExpeditionChanceMax;
    public int ExpeditionSickHealthDecreaseMin;
    public int ExpeditionSickHealthDecreaseMax;
    public int ExpeditionDaysMin;
    public int ExpeditionDaysMax;
    // Decor objects are named character + "_" + decor.
    public string[] Decors = new string[0];

    private readonly List<Character> _characters = new List<Character>();

    public CharacterManager()
    {
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("CharacterTuning").text, this);
    }

    public List<Character> Characters
    {
        get { return _characters; }
    }

    /// <summary>Adds the character with the body parts found on its object's children.</summary>
    public void Add(Character character)
    {
        _characters.Add(character);
        GameObject body = GameObject.Find(character.Name);
        // Only direct children are checked. If no object has the character's name, the character
        // is still added, just without parts.
        for (int i = 0; body != null && i < body.transform.childCount; i++)
        {
            CharBodyPartData part = body.transform.GetChild(i).GetComponent<CharBodyPartData>();
            if (part != null)
            {
                character.AddBodyPart(part);
            }
        }
    }

    public Character GetCharacter(string name)
    {
        // Linear search; it returns null when no character has the name, and the first match when
        // names repeat.
        return _characters.Find(c => c.Name == name);
    }

    public string GetRandomCharDecor(string characterName)
    {
        // The integer Random.Range excludes its max, so any entry can be picked; with Decors
        // {"a","b"} and "dad" the result is "dad_a" or "dad_b".
        return characterName + "_" + Decors[Random.Range(0, Decors.Length)];
    }

    public static int CalculateCharFlags(bool crazy, bool dead, bool fatigued, bool hurt, bool sick, bool tired, int progressIndex)
    {
        // Bits 0 to 5 hold crazy, dead, fatigued, hurt, sick and tired, and progressIndex sits
        // from bit 6 up. Example: dead and tired with progress 2 give 2 | 32 | (2 << 6) = 162.
        return (crazy ? 1 : 0) | (dead ? 2 : 0) | (fatigued ? 4 : 0) | (hurt ? 8 : 0) | (sick ? 16 : 0) | (tired ? 32 : 0) | (progressIndex << 6);
    }
}
