using UnityEngine;

/// <summary>
/// A family member on the expedition panel. A click (Choose) picks them to go out tonight when
/// they are in the shelter and not tired, and unpicks the others; a second click takes it back.
/// </summary>
public class ExpeditionCharacter : MonoBehaviour
{
    [SerializeField]
    private string _characterName;

    private bool _chosen;

    private SurvivalControl Control
    {
        get { return GlobalTools.GetController<SurvivalControl>(); }
    }

    public Character DecisionChar
    {
        get { return _chosen ? Control.TheCharacterManager.GetCharacter(_characterName) : null; }
    }

    public void Choose()
    {
        Character c = Control.TheCharacterManager.GetCharacter(_characterName);
        _chosen = !_chosen && !c.Dead && !c.AwayOnExpedition && !c.Gone && !c.Tired;
        Control.TheSurvivalGUI.ShowEventExpeditionPanel(true, true, DecisionChar);
        Show();
    }

    public void Reset()
    {
        _chosen = false;
        Show();
    }

    private void Show()
    {
        GetComponent<dfControl>().Opacity = _chosen ? 1f : 0.5f;
    }
}
