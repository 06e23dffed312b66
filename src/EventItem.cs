using UnityEngine;

/// <summary>
/// One item of an event's item decision panel. A click (Choose) picks it as the decision when
/// the family has it, and unpicks the others.
/// </summary>
public class EventItem : MonoBehaviour
{
    private bool _chosen;

    public string ItemName { get; set; }
    public Item DecisionItem { get; set; }

    public bool Chosen
    {
        get { return _chosen; }
    }

    public void Choose()
    {
        SurvivalControl control = GlobalTools.GetController<SurvivalControl>();
        bool food = ItemName == "food";
        bool water = ItemName == "water";
        if (DecisionItem != null || (food && control.TheRationManager.Food > 0) || (water && control.TheRationManager.Water > 0))
        {
            _chosen = !_chosen;
            if (_chosen)
            {
                control.TheSurvivalGUI.ShowEventItemDecisionPanel(true, true, DecisionItem, food, water);
            }
            Show();
        }
    }

    public void Clear()
    {
        ItemName = null;
        DecisionItem = null;
        Reset();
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
