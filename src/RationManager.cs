using System.Collections.Generic;

/// <summary>
/// Food and water (in cans and bottles) and tonight's choices: who eats and drinks a ration,
/// and who gets the medkit.
/// </summary>
public class RationManager
{
    public const float RATION = 0.25f;

    private readonly List<Character> _fed = new List<Character>();
    private readonly List<Character> _watered = new List<Character>();

    public float Food { get; set; }
    public float Water { get; set; }
    public Character MedkitTarget { get; set; }

    public float FoodWithConsumption
    {
        get { return Food - _fed.Count * RATION; }
    }

    public float WaterWithConsumption
    {
        get { return Water - _watered.Count * RATION; }
    }

    public bool IsFed(Character c)
    {
        return _fed.Contains(c);
    }

    public bool IsWatered(Character c)
    {
        return _watered.Contains(c);
    }

    public void ToggleFood(Character c)
    {
        Toggle(_fed, c, FoodWithConsumption);
    }

    public void ToggleWater(Character c)
    {
        Toggle(_watered, c, WaterWithConsumption);
    }

    // A ration is chosen only for someone in the shelter and while a ration is left.
    private static void Toggle(List<Character> chosen, Character c, float left)
    {
        if (!chosen.Remove(c) && left >= RATION && !c.Dead && !c.AwayOnExpedition && !c.Gone)
        {
            chosen.Add(c);
        }
    }

    /// <summary>
    /// Those fed (watered) go back to 0 days without food (water), the others in the shelter
    /// count one more day; the medkit heals its target; the choices are cleared.
    /// </summary>
    public void Apply(List<Character> family, SurvivalData data)
    {
        ConclusionData conclusion = GameSessionData.Instance.Conclusion;
        int meals = 0;
        int sips = 0;
        foreach (Character c in family)
        {
            if (c.Dead || c.AwayOnExpedition || c.Gone)
            {
                continue;
            }
            bool eats = _fed.Contains(c) && Food >= RATION;
            bool drinks = _watered.Contains(c) && Water >= RATION;
            Food -= eats ? RATION : 0f;
            Water -= drinks ? RATION : 0f;
            meals += eats ? 1 : 0;
            sips += drinks ? 1 : 0;
            c.DaysSinceFood = eats ? 0 : c.DaysSinceFood + 1;
            c.DaysSinceWater = drinks ? 0 : c.DaysSinceWater + 1;
        }
        conclusion.FoodConsumed += meals;
        conclusion.WaterConsumed += sips;
        Settings.Data.PlayerProfile.AddRecord("SoupCount", meals);
        Settings.Data.PlayerProfile.AddRecord("WaterCount", sips);

        if (MedkitTarget != null && data.IsAvailable("medkit"))
        {
            data.UseAvailableItem("medkit", false);
            MedkitTarget.Hurt = false;
            MedkitTarget.Sick = false;
            MedkitTarget.ChangeHealth(true);
        }
        _fed.Clear();
        _watered.Clear();
        MedkitTarget = null;
    }
}
