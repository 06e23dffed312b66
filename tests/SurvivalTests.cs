/*
 * Plays survival games through named UI clicks and checks the journal text, ration amounts,
 * character state, profile records, events, expeditions, and saving and loading. Start sets up the
 * shared GameSessionData and loads level_survival. NextDayUntil feeds everyone and ends days until
 * the current event matches, and fails after 12 days. Some tests write private fields with Kit.Set
 * or read them with Field to force a state, while Shelter and Events fold visible state into
 * strings that are compared before saving and after reloading. The accessors at the top look
 * objects up on each call, so they reach a reloaded level's objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SurvivalTests : GameTest
{
    static SurvivalControl Control => Find<SurvivalControl>("SurvivalControl");
    static Character Who(string name) => Control.TheCharacterManager.GetCharacter(name);
    static string Journal => Find<dfRichTextLabel>("StatusText").Text;
    static int Record(string key) => Settings.Data.PlayerProfile.GetRecord<int>(key);
    static ConclusionData Conclusion => GameSessionData.Instance.Conclusion;

    // As the menu starts a survival game; family 3 brings everyone in.
    void Start(int items, int food = 2, int water = 2, EGameType type = EGameType.SURVIVAL)
    {
        GameSessionData session = GameSessionData.Instance;
        // Takes the first setup listed for the game type.
        session.Setup = GameSetup.LoadGameSetup(type)[0];
        session.Difficulty = EGameDifficulty.NORMAL;
        // Arguments go in as items, 3, water, food, so the helper lists food before water but
        // passes them the other way round.
        session.SetSurvivalData(true, true, items, 3, water, food);
        session.CustomEventsPath = "Events/Custom";
        Load("level_survival");
    }

    // Days pass, everyone in the shelter fed and watered while supplies last, until the day of the event wanted.
    void NextDayUntil(Func<SurvivalEvent, bool> wanted)
    {
        // At most 12 days pass, and the assertion after the loop fails the test if the event never
        // came.
        for (int i = 0; i < 12 && !(Control.TheEventManager.CurrentEvent is SurvivalEvent e && wanted(e)); i++)
        {
            foreach (string name in new[] { "Dad", "Mom", "Son", "Daughter" })
            {
                Run("click Food" + name, "click Water" + name);
            }
            Run("click NextDay");
        }
        Assert.True(wanted(Control.TheEventManager.CurrentEvent));
    }

    [Fact]
    public void NextDayFeedsTheFamilyAndWritesTheJournal()
    {
        Start(items: 0);
        int ends = 0, starts = 0;
        Control.OnDayEndBegin += () => ends++;
        Control.OnDayStart += () => starts++;
        Assert.Equal("Day 1", Find<dfLabel>("DayTitle").Text);
        Assert.Contains("We made it to the shelter.", Journal);

        // Food 2 minus Dad's ration shows as Food1 full and Food2 at 0.75, so one ration is a
        // quarter. Water 2 minus two rations shows Water2 at 0.5.
        Run("click FoodDad", "click WaterDad", "click WaterMom");
        Assert.True(Find<dfSprite>("FoodDadMark").IsVisible);
        Assert.Equal((true, 1f, true, 0.75f, false), (Find<dfSprite>("Food1").IsVisible, Find<dfSprite>("Food1").FillAmount,
            Find<dfSprite>("Food2").IsVisible, Find<dfSprite>("Food2").FillAmount, Find<dfSprite>("Food3").IsVisible));
        Assert.Equal(0.5f, Find<dfSprite>("Water2").FillAmount);

        Run("click NextDay");
        Assert.Equal(("Day 2", "Day 2"), (Find<dfLabel>("DayTitle").Text, Find<Wrapped>("DayTimer").text));
        Assert.Equal((1, 1), (ends, starts));
        Assert.EndsWith("[sound] play DayEnd\n[sound] play DayStart\n", Output.ToString().Replace("\r", ""));
        // The stock left after the day matches the marks: 2 - 0.25 = 1.75 food and 2 - 2 × 0.25 =
        // 1.5 water.
        Assert.Equal((1.75f, 1.5f), (Control.TheRationManager.Food, Control.TheRationManager.Water));
        // Dad got both, Mom only water and Son nothing, which gives food and water day counters of
        // 0 and 0, 1 and 0, and 1 and 1.
        Assert.Equal((0, 0, 1, 0, 1, 1), (Who("dad").DaysSinceFood, Who("dad").DaysSinceWater, Who("mom").DaysSinceFood,
            Who("mom").DaysSinceWater, Who("son").DaysSinceFood, Who("son").DaysSinceWater));
        // The consumed counts follow the rations handed out, one food and two water, not their
        // quarter-sized amounts.
        Assert.Equal((1, 2), (Conclusion.FoodConsumed, Conclusion.WaterConsumed));
        Assert.False(Find<dfSprite>("FoodDadMark").IsVisible);

        Run("click NextDay");
        // On day 3, Dad, fed once, is at 100 and Son, never fed, is at 90.
        Assert.Equal((100, 90), (Who("dad").Hunger, Who("son").Hunger));
        Run("click NextDay");
        Assert.Contains("Son is thirsty.", Journal);
        Assert.DoesNotContain("Dad is thirsty.", Journal);

        // Hunger 20 for everyone pushes the journal past one page. StatusPages is then 2, and
        // FlipPage scrolls to 192 and then wraps back to 0.
        Control.TheCharacterManager.Characters.ForEach(c => c.Hunger = 20);
        Run("click NextDay");
        dfRichTextLabel page = Find<dfRichTextLabel>("StatusText");
        Assert.Equal((2, 0f), (Control.TheSurvivalGUI.StatusPages, page.ScrollPosition.y));
        Run("click FlipPage");
        Assert.Equal(192f, page.ScrollPosition.y);
        Run("click FlipPage");
        Assert.Equal(0f, page.ScrollPosition.y);
    }

    [Fact]
    public void DeathsByThirstHungerSicknessAndWoundsEndTheGame()
    {
        Start(items: 0);
        // During the first day, Dad at 6 days without water dies of thirst, and Mom, at zero
        // hunger and health with six dry days, starves. Son and Daughter, at health 1 and sick or
        // hurt, drop to 0 that day.
        Who("dad").DaysSinceWater = 6;
        Who("mom").DaysSinceFood = 5;
        Who("mom").Hunger = 0;
        Who("mom").Health = 0;
        Who("mom").DaysSinceWater = 6;
        Who("son").Sick = true;
        Who("son").Health = 1;
        Who("daughter").Hurt = true;
        Who("daughter").Health = 1;
        Who("daughter").SickLevel = 0;

        Run("click NextDay");
        Assert.Contains("Dad died of thirst.", Journal);
        Assert.Contains("Mom starved to death.", Journal);
        Assert.Equal((EDeathReason.THIRST, EDeathReason.HUNGER), (Who("dad").DeathReason, Who("mom").DeathReason));
        Assert.Contains(Control.TheEventManager.Stories, s => s.Text == "Dad died.");
        Assert.Equal((0, 0), (Who("son").Health, Who("daughter").Health));
        // Health 0 does not kill at once: Son and Daughter live through two more days and die on
        // the third, of sickness and of wounds.
        Run("click NextDay", "click NextDay");
        Assert.False(Who("son").Dead || Who("daughter").Dead);
        Run("click NextDay");
        Assert.Contains("Son died of sickness.", Journal);
        Assert.Contains("Daughter died of wounds.", Journal);
        // Each kind of death adds one to its own profile record, and the lost game counts once as
        // perished.
        Assert.Equal((1, 1, 1, 1), (Record("ThirstPerished"), Record("HungerPerished"), Record("SicknessPerished"), Record("InjuryPerished")));
        Assert.Equal((1, 0), (Record("PerishedSurvival"), Record("SurvivedSurvival")));
        Assert.False(Conclusion.ControlCharsAlive);
        // With every controlled character dead the game can no longer be loaded, and after 4
        // seconds of play the conclusion scene is active.
        Assert.False(GameSessionData.Instance.CanBeLoaded);
        Play(4);
        Assert.Equal("conclusion", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HungerAndThirstLevelsInTheJournal()
    {
        Start(items: 0);
        (string name, int hunger, int daysSinceWater)[] family = { ("dad", 20, 2), ("mom", 21, 4), ("son", 70, 3), ("daughter", 69, 1) };
        foreach (var (name, hunger, daysSinceWater) in family)
        {
            Who(name).HungerLevel = 20;
            Who(name).Hunger = hunger;
            Who(name).DaysSinceFood = 1;
            Who(name).DaysSinceWater = daysSinceWater;
        }
        Run("click NextDay");
        foreach (string line in new[] { "Dad is starving!", "Dad is thirsty.", "Mom is hungry.", "Mom is dying of thirst!", "Son is thirsty.", "Daughter is hungry." })
        {
            Assert.Contains(line, Journal);
        }
        // These lines would appear if any boundary fell one step the other way.
        foreach (string line in new[] { "Mom is starving", "Son is hungry", "Son is dying", "Daughter is thirsty" })
        {
            Assert.DoesNotContain(line, Journal);
        }
    }

    [Fact]
    public void MadnessSabotagesThenKillsUnlessJustBackFromAnExpedition()
    {
        Start(items: 0);
        foreach (string name in new[] { "dad", "mom" })
        {
            Who(name).Crazy = true;
            Who(name).Sanity = 0;
        }
        // Kit.Set returns its target, so the calls chain. Dad sabotages after one day and dies
        // after two, while Mom's one-day death timeout is held off on the day after her recorded
        // expedition return on day 1.
        Kit.Set(Kit.Set(Who("dad"), "_crazySabotageTimeout", 1), "_crazyDeathTimeout", 2);
        Kit.Set(Kit.Set(Who("mom"), "_crazyDeathTimeout", 1), "_lastExpeditionReturnDay", 1);

        Run("click NextDay");
        Assert.Contains("Dad went crazy and ate some food in secret.", Journal);
        Assert.Contains("src=\"minus\"", Journal);
        // The secret meal took one of the two food, leaving 1.
        Assert.Equal(1f, Control.TheRationManager.Food);
        Assert.False(Who("dad").Dead || Who("mom").Dead);

        Run("click NextDay");
        Assert.Contains("Dad went mad and ran off into the wasteland.", Journal);
        Assert.Equal(EDeathReason.INSANITY, Who("dad").DeathReason);
        // A character lost to insanity also has their bunker panel hidden.
        Assert.False(Find<dfPanel>("dad").IsVisible);
        Assert.True(Who("mom").Dead);
    }

    const string Plus = "<img color=\"white\" src=\"plus\" height=\"40\">", Minus = "<img color=\"white\" src=\"minus\" height=\"40\">";

    static string Supply(string sign, int count, string icon) => sign + $"<img color=\"white\" src=\"{count}\" height=\"40\"> <img color=\"white\" src=\"{icon}\" height=\"40\">";

    [Fact]
    public void EventDecisionsApplyTheirEffectsWithSupplyIcons()
    {
        Start(items: 14);
        NextDayUntil(e => e.YesAndNoDecision);
        SurvivalEvent rain = Control.TheEventManager.CurrentEvent;
        int day = Control.Data.DaysSurvived;
        float water = Control.TheRationManager.Water;
        Assert.Equal("It is raining. Should someone go out and collect rain water?", Control.TheSurvivalGUI.CurrentEventText);
        Run("click ButtonYes");
        Assert.Equal(1f, Find<dfButton>("ButtonYes").Opacity);
        Run("click NextDay");
        // Yes on the rain adds 2 water, and the journal shows a plus, a 2 and a bottle icon.
        Assert.Equal(water + 2, Control.TheRationManager.Water);
        Assert.Contains("We collected some rain water. <br><x>" + Supply(Plus, 2, "icon_bottle") + "  </x>", Journal);
        Assert.Equal((1, 0), (Conclusion.YesCount, Conclusion.NoCount));
        // Counted from the day read before answering, Rain cannot recur four days later but can
        // five days later.
        Assert.False(rain.CanOccurOnDay(day + 4));
        Assert.True(rain.CanOccurOnDay(day + 5));

        NextDayUntil(e => e.Name == "Spiders");
        // Here EventItem1 is the bug spray, which is used up, and the Spiders event is then
        // removed from the list.
        Run("click EventItem1");
        Run("click NextDay");
        Assert.Contains("The bug spray drove them away.", Journal);
        Assert.Contains(Supply(Minus, 1, "icon_bugspray"), Journal);
        Assert.False(Control.Data.IsAvailable("bugspray"));
        Assert.DoesNotContain(Control.TheEventManager.Events, e => e.Name == "Spiders");
    }

    [Fact]
    public void AnsweringTheRadioCallWinsASurvivalGame()
    {
        // 20 food and 20 water keep the family alive until the Radio event comes.
        Start(items: 14, food: 20, water: 20);
        NextDayUntil(e => e.Name == "Radio");
        Run("click ButtonYes", "click NextDay");
        Assert.True(Conclusion.GoalAchieved);
        Assert.Equal(1, Record("SurvivedSurvival"));
        Play(4);
        Assert.Equal("YOU SURVIVED UNTIL RESCUE.", Find<Wrapped>("EndingText").text);
    }

    [Fact]
    public void AWonSurvivalChallengeIsRecordedWithItsDays()
    {
        Start(items: 14, food: 20, water: 20, type: EGameType.CHALLENGE_SURVIVAL);
        NextDayUntil(e => e.Name == "Radio");
        Run("click ButtonYes", "click NextDay");
        // The challenge completion is stored under the setup's name, with the days survived as a
        // float and today's date.
        Settings.Data.PlayerProfile.GetChallengeCompletionData(GameSessionData.Instance.Setup.name, out float days, out DateTime date);
        Assert.Equal((Control.Data.DaysSurvived, DateTime.Today), ((int)days, date.Date));
    }

    [Fact]
    public void ASurvivalChallengeStartsAsItsDescriptionSays()
    {
        Load("main_menu");
        Play(2);
        foreach (string command in new[] { "click PlayButton", "click ChallengesButton", "click SortSurvival", "click Challenge4" })
        {
            Run(command);
            Play(0.6f);
        }
        Assert.Equal("Dad starts alone in the bunker with no supplies.\nWin: be rescued while he lives.", Find<Wrapped>("ModeDescription").text);
        Run("click StartButton");
        Play(8);
        // The start matches the description: one character, no food, no water and no items.
        Assert.Equal((1, 0f, 0f, 0), (Control.Headcount, Control.TheRationManager.Food, Control.TheRationManager.Water, Control.Data.AvailableItems.Count));
    }

    /// <summary>
    /// Builds an event from JSON that names its serialized private fields, and fields left out keep
    /// the values that CreateInstance gave them.
    /// </summary>
    static SurvivalEvent Event(string json)
    {
        SurvivalEvent ev = ScriptableObject.CreateInstance<SurvivalEvent>();
        JsonUtility.FromJsonOverwrite(json, ev);
        return ev;
    }

    [Fact]
    public void EventTestNeedsEveryExclusiveConditionAndOneOfTheOthers()
    {
        Start(items: 0);
        // The event allows days 2 to 9 and has an exclusive radio condition plus two others: any
        // hurt character, or Mom sick.
        SurvivalEvent ev = Event("{\"_canOccurFromDay\":2,\"_canOccurToDay\":9,\"_conditions\":[{\"_target\":\"radio\",\"_exclusive\":true},"
            + "{\"_type\":\"CHARACTER\",\"_state\":\"hurt\"},{\"_type\":\"CHARACTER\",\"_target\":\"mom\",\"_state\":\"sick\"}]}");
        // Mom being sick fails on its own for lack of the radio. Once the radio is added, day 2
        // passes while days 1 and 10 fall outside the range.
        Who("mom").Sick = true;
        Assert.False(ev.Test(null, null, 2));
        Control.Data.AddAvailableItem("radio", 1);
        Assert.True(ev.Test(null, null, 2));
        Assert.False(ev.Test(null, null, 1));
        Assert.False(ev.Test(null, null, 10));
        // Son's sickness does not meet the Mom-only condition, but Dad being hurt does, until Dad
        // is gone, after which his state no longer counts.
        Who("mom").Sick = false;
        Who("son").Sick = true;
        Assert.False(ev.Test(null, null, 2));
        Who("dad").Hurt = true;
        Assert.True(ev.Test(null, null, 2));
        Who("dad").Gone = true;
        Assert.False(ev.Test(null, null, 2));

        // The built-in Expedition event can occur while nobody is out, but not once Mom is the
        // expedition character.
        SurvivalEvent expedition = Control.TheEventManager.FindEvent("Expedition", false);
        Assert.True(expedition.Test(null, null, 2));
        Control.TheEventManager.CurrentExpeditionChar = Who("mom");
        Assert.False(expedition.Test(null, null, 2));
    }

    [Fact]
    public void EventsRecurOnScheduleAndExpire()
    {
        Start(items: 0);
        SurvivalEvent once = Event("{\"_name\":\"Once\",\"_removeAfterUse\":false,\"_canBeRandomlyChosen\":false}");
        SurvivalEvent every4 = Event("{\"_name\":\"Every4\",\"_recurrence\":4,\"_canOccurToDay\":9,\"_removeAfterUse\":false,\"_canBeRandomlyChosen\":false}");
        EventManager events = Control.TheEventManager;
        events.Events.AddRange(new[] { once, every4 });
        // Both events run on day 1. Once has no recurrence, so it expires from day 2, while Every4
        // can come back on day 1 + 4 = 5 and expires after its last day, 9.
        events.ExecuteEvent(once, 1, true, true, false);
        events.ExecuteEvent(every4, 1, true, true, false);
        Assert.Equal((false, true), (once.HasExpired(1), once.HasExpired(2)));
        Assert.Equal((false, true, false, true), (every4.CanOccurOnDay(4), every4.CanOccurOnDay(5), every4.HasExpired(9), every4.HasExpired(10)));
        // CrazySabotageDad does not expire, even at day 1000.
        Assert.False(events.FindEvent("CrazySabotageDad", false).HasExpired(1000));

        // Selecting the next event drops expired events from the list: Once at day 2 and Every4 at
        // day 10.
        events.SelectNextEvent(2);
        Assert.DoesNotContain(once, events.Events);
        Assert.Contains(every4, events.Events);
        events.SelectNextEvent(10);
        Assert.DoesNotContain(every4, events.Events);
    }

    [Fact]
    public void ItemDecisionsFailOrDamageTheItemUsedAndOnlyARepelledRaidCounts()
    {
        Start(items: 14, food: 20, water: 20);
        NextDayUntil(e => e.Name == "Spiders");
        // Taking no item on Spiders lets a spider bite, and someone ends up hurt.
        Run("click NextDay");
        Assert.Contains("A spider bit one of us.", Journal);
        // Equal split counts mean every <x> has a matching </x>.
        Assert.Equal(Journal.Split("<x>").Length, Journal.Split("</x>").Length);
        Assert.Contains(Control.TheCharacterManager.Characters, c => c.Hurt);

        NextDayUntil(e => e.Name == "Raiders");
        // The raid offers rifle, axe and padlock, in that order, in ItemPanel3.
        Assert.Equal(new[] { "icon_rifle", "icon_axe", "icon_padlock" },
            new[] { 1, 2, 3 }.Select(i => ((dfSprite)Find<dfPanel>("ItemPanel3").Find("EventItem" + i)).SpriteName));
        Run("click EventItem1", "click NextDay");
        Assert.Contains("We scared the raiders away. Everyone feels safer. <br><x>" + Supply(Minus, 1, "icon_rifle"), Journal);
        // The rifle used against the raid leaves storage and is listed in the private
        // _damagedItems, and the repelled raid raises TimesDefendedBunker.
        Assert.False(Control.Data.IsAvailable("rifle"));
        Assert.Contains("rifle", (List<string>)Field(Control.Data, "_damagedItems"));
        Assert.Contains(Control.TheEventManager.Stories, s => s.Text == "We fought off the raiders.");
        Assert.Equal(1, Conclusion.TimesDefendedBunker);

        // With no rifle, axe or padlock left nothing is offered, and the raiders rob.
        Control.Data.UseAvailableItem("axe", true);
        Control.Data.UseAvailableItem("padlock", true);
        NextDayUntil(e => e.Name == "Raiders");
        Run("click NextDay");
        Assert.Contains("The raiders broke in and took something.", Journal);
        Assert.Contains(Control.TheEventManager.Stories, s => s.Text == "Raiders robbed us.");
        // The robbery leaves the defence count at 1.
        Assert.Equal(1, Conclusion.TimesDefendedBunker);
    }

    [Fact]
    public void ExpeditionLeavesWithPackedItemsAndComesBackWithFinds()
    {
        Start(items: 14, food: 20, water: 20);
        NextDayUntil(e => e.ForceExpedition);
        Assert.Equal("Dad is ready to go.", Find<dfLabel>("ExpeditionDad").Text);
        // Packing moves the map from storage into Dad's inventory when he leaves.
        Run("click PackMap", "click SendDad", "click NextDay");
        Character dad = Who("dad");
        Assert.True(dad.AwayOnExpedition);
        Assert.Equal(new[] { "map" }, dad.Inventory);
        Assert.False(Control.Data.IsAvailable("map"));
        Assert.Contains("Dad went outside on an expedition.", Journal);
        Assert.Equal("Dad is out on an expedition.", Find<dfRichTextLabel>("ExpeditionText").Text);
        Assert.Contains("[sound] play BunkerDoorClose", Output.ToString());
        // Dad's own record, the total record and the conclusion count each reach one.
        Assert.Equal((1, 1, 1), (Record("DadExpeditions"), Record("ExpeditionsUndertaken"), Conclusion.ExpeditionCount));

        // Waits at most five more days for the return.
        for (int i = 0; i < 5 && dad.AwayOnExpedition; i++)
        {
            Run("click NextDay");
        }
        Assert.Contains("Dad is back from the expedition!<br>" + Supply(Plus, 1, "icon_map"), Journal);
        // While Dad was out, the padlock guarded the shelter and was used up.
        Assert.Contains("While Dad was away, the padlock kept the shelter safe. <br>" + Supply(Minus, 1, "icon_padlock"), Journal);
        Assert.Contains("The expedition searched the ruins.", Journal);
        Assert.True(Control.Data.IsAvailable("map"));
        Assert.False(Control.Data.IsAvailable("padlock"));
        // On return the inventory empties back into storage, so the map is available again.
        Assert.Empty(dad.Inventory);
        Assert.Equal((1, 2), (Conclusion.SuccessfulExpeditions, Conclusion.ItemsBroughtBack));
        Assert.Contains("[sound] play BunkerDoorOpen", Output.ToString());
    }

    [Fact]
    public void AnItemBroughtBackCountsWhenRaidersEmptyTheShelterThatNight()
    {
        Start(items: 14, food: 20, water: 20);
        NextDayUntil(e => e.ForceExpedition);
        Run("click PackGasmask", "click SendDad");
        // Packing took the only gas mask, so a second one is added to storage. The padlock is used
        // up so nothing guards the shelter, and the ExpFind and ExpBandits events are removed so
        // that neither can be chosen.
        Control.Data.AddAvailableItem("gasmask", 1);
        Control.Data.UseAvailableItem("padlock", true);
        Control.TheEventManager.Events.RemoveAll(e => e.Name == "ExpFind" || e.Name == "ExpBandits");
        Control.Data.DaysSurvived = 8;
        Run("click NextDay");
        for (int i = 0; i < 5 && Who("dad").AwayOnExpedition; i++)
        {
            Run("click NextDay");
        }
        Assert.Contains("Raiders broke in during the expedition and took everything!", Journal);
        // The raid took every stored item, including the added mask. The packed mask comes back,
        // is the only item left and counts once in ItemsBroughtBack.
        Assert.Equal(new[] { "gasmask" }, Control.Data.AvailableItems);
        Assert.Equal(1, Conclusion.ItemsBroughtBack);
    }

    [Fact]
    public void SendingOutTheLastOneInTheShelterEndsInAbsence()
    {
        Start(items: 0);
        foreach (string name in new[] { "mom", "son", "daughter" })
        {
            Who(name).SetDead();
        }
        NextDayUntil(e => e.ForceExpedition);
        // With only Dad left, sending him out empties the bunker, and the game ends with
        // AbsenceFail, recorded as a perished survival.
        Run("click SendDad", "click NextDay");
        Assert.True(Conclusion.AbsenceFail);
        Assert.Equal((1, 0), (Record("PerishedSurvival"), Record("SurvivedSurvival")));
        Play(4);
        Assert.Equal("THE BUNKER STOOD EMPTY FOR TOO LONG.", Find<Wrapped>("EndingText").text);
    }

    [Fact]
    public void ExpeditionsAreLostOrCapturedUnlessRiskFree()
    {
        Start(items: 0);
        EventManager events = Control.TheEventManager;
        // A return chance bonus of -200 is set before each send-off, and with it Dad and Mom do
        // not come back.
        events.NextExpeditionReturnChanceBonus = -200;
        Who("dad").GoOnExpedition(1, 1, true, false);
        Run("click NextDay");
        Assert.Contains("Dad never came back from the expedition.", Journal);
        Assert.Equal(EDeathReason.LOST_ON_EXPEDITION, Who("dad").DeathReason);

        // With _countdownEndDay set to 1, Mom's failed expedition ends in capture rather than
        // loss, and both failures count under ExpeditionsPerished.
        Kit.Set(events, "_countdownEndDay", 1);
        events.NextExpeditionReturnChanceBonus = -200;
        Who("mom").GoOnExpedition(1, 1, true, false);
        Run("click NextDay");
        Assert.Contains("Mom was captured by bandits.", Journal);
        Assert.Equal(2, Record("ExpeditionsPerished"));

        events.NextExpeditionReturnChanceBonus = -200;
        // The same bonus does not stop Son when the last argument is true. He returns, which makes
        // 3 expeditions with 1 success.
        Who("son").GoOnExpedition(1, 1, true, true);
        Run("click NextDay");
        Assert.Contains("Son is back from the expedition!", Journal);
        Assert.False(Who("son").Dead);
        Assert.Equal((3, 1), (Conclusion.ExpeditionCount, Conclusion.SuccessfulExpeditions));
    }

    [Fact]
    public void ExpeditionItemsMayBreakAndAGasMaskKeepsSicknessAway()
    {
        Start(items: 0);
        string[] packed = { "gasmask", "axe", "rifle", "radio", "map" };
        // A +200 bonus brings Mom back, and seeding Random with 1 fixes the outcome, so exactly
        // one of the five packed items is missing from storage and it matches the damaged list.
        Control.TheEventManager.NextExpeditionReturnChanceBonus = 200;
        Who("mom").Inventory.AddRange(packed);
        Who("mom").GoOnExpedition(1, 1, true, false);
        UnityEngine.Random.InitState(1);
        Run("click NextDay");
        var damaged = (List<string>)Field(Control.Data, "_damagedItems");
        string[] broken = packed.Where(item => !Control.Data.IsAvailable(item)).ToArray();
        Assert.Single(broken);
        Assert.Equal(broken, damaged);
        Assert.Contains("Something broke on the way back. <br>" + Supply(Minus, 1, "icon_" + broken[0]), Journal);
        // The other four items come back, each on a plus line. Mom, who carried the gas mask,
        // keeps 100 health, while Dad, sent without one, ends between 60 and 95.
        Assert.All(packed.Except(broken), item => Assert.Contains(Supply(Plus, 1, "icon_" + item), Journal));
        Assert.Equal(100, Who("mom").Health);

        Control.TheEventManager.NextExpeditionReturnChanceBonus = 200;
        Who("dad").GoOnExpedition(1, 1, true, false);
        Run("click NextDay");
        Assert.InRange(Who("dad").Health, 60, 95);
    }

    /// <summary>
    /// Joins what the shelter shows into one string: each bunker control with + if visible or - if
    /// not, the day title, journal, event text, fan state, stored items, water, and each
    /// character's state and inventory. One string can then be compared before and after a reload.
    /// </summary>
    static string Shelter() => string.Join(" ", Find<dfPanel>("Bunker").Controls.Select(c => c.name + (c.IsVisible ? "+" : "-")))
        + " " + Find<dfLabel>("DayTitle").Text + " " + Journal + " " + Control.TheSurvivalGUI.CurrentEventText + " fan:" + Control.TheSurvivalGUI.FanOn
        + " " + string.Join(",", Control.Data.AvailableItems) + " " + Control.TheRationManager.Water
        + string.Join(" ", Control.TheCharacterManager.Characters.Select(c => $"{c.Name} {c.Dead} {c.DeathReason} {c.AwayOnExpedition} {c.Hunger} {c.DaysSinceWater} {string.Join(",", c.Inventory)}"));

    [Fact]
    public void ContinueRestoresTheSavedDay()
    {
        Start(items: 14, food: 20, water: 20);
        NextDayUntil(e => e.ForceExpedition);
        // Mom, at 6 dry days, dies that day, and setting _nextProgressDay to 0 for Son lets a
        // son_decor control show. Both, along with the fan and Dad's expedition, must come through
        // the save.
        Who("mom").DaysSinceWater = 6;
        Kit.Set(Who("son"), "_nextProgressDay", 0);
        Run("click PackMap", "click SendDad", "click fan", "click NextDay");
        string saved = Shelter();
        Assert.Contains("Mom died of thirst.", saved);
        Assert.Matches("son_decor\\d\\+.*fan:True", saved);

        Load("main_menu");
        Play(2);
        // Continue from the menu reloads the saved day, and after 8 seconds of play the active
        // scene is level_survival again.
        Run("click ContinueButton");
        Play(8);
        Assert.Equal("level_survival", SceneManager.GetActiveScene().name);
        Assert.Equal(saved, Shelter());
        // The expedition reference points at the reloaded Dad object itself, not just an equal
        // one.
        Assert.Same(Who("dad"), Control.TheEventManager.CurrentExpeditionChar);
    }

    /// <summary>
    /// Folds together the event list with next occurrence days, the current event, the stories as
    /// day plus text, the yes count and whether ItemPanel2 shows.
    /// </summary>
    static string Events() => string.Join(" ", Control.TheEventManager.Events.Select(e => e.Name + ":" + e.NextOcurrenceDay)) + " " + Control.TheEventManager.CurrentEvent.Name
        + " " + string.Join(",", Control.TheEventManager.Stories.Select(s => s.Day + s.Text)) + " " + Conclusion.YesCount + " " + Find<dfPanel>("ItemPanel2").IsVisible;

    [Fact]
    public void LoadingKeepsTheEventsStoriesAndTheDecisionToTake()
    {
        Start(items: 14, food: 20, water: 20);
        NextDayUntil(e => e.YesAndNoDecision);
        Run("click ButtonYes");
        Who("son").SetDead();
        NextDayUntil(e => e.Name == "Spiders");
        string saved = Events();
        // Rain is scheduled again, and the current event Spiders is followed by the first story,
        // "Son died.", on day 2. YesCount is 1 and the item panel is visible.
        Assert.Matches("Rain:[1-9]", saved);
        Assert.Contains(" Spiders 2Son died.", saved);
        Assert.EndsWith(" 1 True", saved);

        // With ToLoad set, loading level_survival restores the save rather than starting fresh.
        // The event state must match and the pending Spiders decision must still work.
        GameSessionData.Instance.ToLoad = true;
        Load("level_survival");
        Assert.Equal(saved, Events());
        Run("click EventItem1", "click NextDay");
        Assert.Contains("The bug spray drove them away.", Journal);
    }
}
