/*
 * Fields set in the editor describe one part: its kind, the states it stands for, a progress step,
 * a variant, a tag, a chance to show and a hat suffix. Read-only properties expose them. Flags and
 * Weight are plain settable values with no logic in this class.
 */
using UnityEngine;

/// <summary>
/// One body-part sprite of a character (a child of the character's object, found by its name)
/// and the state it suits.
/// </summary>
public class CharBodyPartData : MonoBehaviour
{
    public enum EBodyPartType
    {
        BODY,
        HEAD,
        EYELIDS,
        LAYER,
        SPECIAL,
        HAT,
        HAIR
    }

    [SerializeField]
    private EBodyPartType _bodyPartType;
    [SerializeField]
    private bool _sick;
    [SerializeField]
    private bool _hurt;
    [SerializeField]
    private bool _tired;
    [SerializeField]
    private bool _fatigued;
    [SerializeField]
    private bool _crazy;
    [SerializeField]
    private bool _dead;
    [SerializeField]
    private int _progressIndex;
    [SerializeField]
    private int _variant;
    [SerializeField]
    private string _tag;
    [SerializeField]
    private float _chanceToShow = 1f;
    // A hat part shows the sprite hat id + "_" + character + "_" + suffix.
    [SerializeField]
    private string _decorSuffix;

    /// <summary>
    /// Returns the GameObject's own name, with no separate field, so renaming the child changes
    /// this value.
    /// </summary>
    public string BodyPartName { get { return name; } }
    public GameObject Handle { get { return gameObject; } }
    public EBodyPartType BodyPartType { get { return _bodyPartType; } }
    public bool Sick { get { return _sick; } }
    public bool Hurt { get { return _hurt; } }
    public bool Tired { get { return _tired; } }
    public bool Fatigued { get { return _fatigued; } }
    public bool Crazy { get { return _crazy; } }
    public bool Dead { get { return _dead; } }
    public int ProgressIndex { get { return _progressIndex; } }
    public int Variant { get { return _variant; } }
    public string Tag { get { return _tag; } }
    public float ChanceToShow { get { return _chanceToShow; } }
    public string DecorSuffix { get { return _decorSuffix; } }
    /// <summary>
    /// Auto-properties are not serialized by Unity, so Flags and Weight start at 0 and must be set
    /// at runtime.
    /// </summary>
    public int Flags { get; set; }
    public int Weight { get; set; }
}
