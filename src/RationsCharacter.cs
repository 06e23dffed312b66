using UnityEngine;

/// <summary>
/// A family member on the ration panel, shown while they are in the shelter. Clicks toggle
/// their ration of food and water and the medkit for tonight; the marks show the choices and
/// the panel what is left.
/// </summary>
public class RationsCharacter : MonoBehaviour
{
    [SerializeField]
    private string _characterName;
    [SerializeField]
    private dfControl _foodMark;
    [SerializeField]
    private dfControl _waterMark;
    [SerializeField]
    private dfControl _medkitMark;

    private SurvivalControl Control
    {
        get { return GlobalTools.GetController<SurvivalControl>(); }
    }

    public Character DecisionChar
    {
        get { return Control.TheCharacterManager.GetCharacter(_characterName); }
    }

    public void ToggleFood()
    {
        Control.TheRationManager.ToggleFood(DecisionChar);
        Refresh();
    }

    public void ToggleWater()
    {
        Control.TheRationManager.ToggleWater(DecisionChar);
        Refresh();
    }

    public void ToggleMedkit()
    {
        RationManager rations = Control.TheRationManager;
        Character c = DecisionChar;
        rations.MedkitTarget = rations.MedkitTarget != c && Control.Data.IsAvailable("medkit") && !c.Dead ? c : null;
        Control.TheSurvivalGUI.RefreshRationCharacters();
        Refresh();
    }

    public void DeactivateMedkit()
    {
        _medkitMark.IsVisible = false;
    }

    public void Refresh()
    {
        Character c = DecisionChar;
        RationManager rations = Control.TheRationManager;
        GetComponent<dfControl>().IsVisible = !c.Dead && !c.AwayOnExpedition && !c.Gone;
        _foodMark.IsVisible = rations.IsFed(c);
        _waterMark.IsVisible = rations.IsWatered(c);
        _medkitMark.IsVisible = rations.MedkitTarget == c;
        Control.TheSurvivalGUI.ShowRationPanel(true, rations.FoodWithConsumption, rations.WaterWithConsumption);
    }
}
