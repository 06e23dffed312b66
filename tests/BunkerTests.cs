/*
 * Drives the survival bunker level through typed host commands and checks what the player sees and
 * hears: tooltips, sounds counted in the captured output, interaction limits, radio broadcasts,
 * character sprites, hats, ration fills and the line-break helpers. Each scene test first calls
 * Bunker, which fills in the session and loads level_survival. The helpers then look objects up by
 * name, read private fields by reflection and change them through chained Kit.Set calls, each of
 * which hands back the object it set. Play advances game time frame by frame, so the cooldowns and
 * delays tested here pass without real waiting.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class BunkerTests : GameTest
{
    SurvivalControl Control => Find<SurvivalControl>("SurvivalControl");
    Character Who(string name) => Control.TheCharacterManager.GetCharacter(name);
    /// <summary>
    /// Reads the private _interactions array of the named object's SurvivalInteractor and returns
    /// entry i, so a test can change that interaction's limits or texts in place.
    /// </summary>
    SurvivalInteraction Act(string on, int i = 0) => ((SurvivalInteraction[])Field(Find<SurvivalInteractor>(on), "_interactions"))[i];
    static dfControl Part(string who, string part) => GameObject.Find(who).transform.Find(part).GetComponent<dfControl>();
    /// <summary>
    /// Names of the visible dfSprite children under the character, in the order the engine returns
    /// them; several looks tests compare whole arrays, so that order matters.
    /// </summary>
    static string[] Shown(string who) => GameObject.Find(who).GetComponentsInChildren<dfSprite>().Where(s => s.IsVisible).Select(s => s.name).ToArray();
    /// <summary>
    /// Null while the tooltip label is hidden, which lets tests assert that a tooltip line was not
    /// shown.
    /// </summary>
    static string Tip(int n) { dfLabel t = Find<dfLabel>("Tooltip" + n); return t.IsVisible ? t.Text : null; }
    /// <summary>
    /// Fill amounts of the sprites kind1 to kind4 on the ration panel. A hidden sprite counts as 0,
    /// so three and three-quarter rations read {1, 1, 1, 0.75}.
    /// </summary>
    static float[] Fills(string kind) => Enumerable.Range(1, 4).Select(i => (dfSprite)Part("RationPanel", kind + i)).Select(s => s.IsVisible ? s.FillAmount : 0f).ToArray();
    /// <summary>
    /// Exact match after trimming, so a sound whose name begins another's cannot inflate the count,
    /// and a trailing carriage return does not spoil the match.
    /// </summary>
    int Plays(string sound) => Output.ToString().Split('\n').Count(l => l.Trim() == "[sound] play " + sound);

    void Bunker()
    {
        // The setup and survival data go into the session before the level loads, so the scene
        // starts from them, and fixed numbers keep tooltips such as "Soup cans: 6" the same on
        // every run.
        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(EGameType.SURVIVAL)[0];
        GameSessionData.Instance.SetSurvivalData(true, true, 12, 3, 4, 6);
        Load("level_survival");
    }

    [Fact]
    public void Interactions_ClickRunsThemAndShowsTooltip()
    {
        Bunker();
        Run("click food_shelf");
        Assert.Equal(("Food:", "Soup cans: 6"), (Tip(1), Tip(2)));
        Who("dad").Sick = true;
        Who("dad").Hurt = true;
        // After one click and a half-second wait, the tooltip lists the states, each ending in a
        // newline, and the hat is unchanged; only the double click in the hat tests changes it.
        Run("click dad", "wait 0.5");
        Assert.Equal(("Dad", "Sick\nHurt\n"), (Tip(1), Tip(2)));
        Assert.Null(Who("dad").CurrentHat);
        Run("click item_radio");
        Assert.Equal("Radio", Tip(1));
        // One click on the radio on the first day plays static.
        Assert.Equal(1, Plays("RadioStatic"));
    }

    [Fact]
    public void CanRun_CooldownAndDayAndTotalLimits()
    {
        Bunker();
        // Three quick door clicks give two plays; after two seconds of game time the door plays
        // again on a fourth click.
        Run("click door", "click door", "click door");
        Assert.Equal(2, Plays("BunkerDoorOpen")); // the clip's length blocks from the second run on
        Play(2f);
        Run("click door");
        Assert.Equal(3, Plays("BunkerDoorOpen"));

        SurvivalInteraction thought = Act("wall");
        // Day limit 2 and total limit 3: clicks one and two show new texts, click three is refused
        // on day 1, day 2 allows one more run (TimesRan 3), and the next click is refused by the
        // total limit.
        Kit.Set(Kit.Set(thought, "_dayRunLimit", 2), "_runLimit", 3);
        Run("click wall");
        string first = Tip(2);
        Run("click wall");
        string second = Tip(2);
        Run("click wall");
        Assert.NotEqual(first, second);
        Assert.Equal(second, Tip(2)); // blocked: the last text again
        Control.Data.DaysSurvived = 2;
        Run("click wall");
        Assert.NotEqual(second, Tip(2));
        string third = Tip(2);
        Run("click wall");
        Assert.Equal(third, Tip(2));
        Assert.Equal(3, thought.TimesRan);

        // With one entry in the collection and both limits raised to 5, the two extra clicks take
        // TimesRan from 3 to 5 and show the only text.
        TextCollection one = ScriptableObject.CreateInstance<TextCollection>();
        one.Entries.Add(new TextEntry { Text = "One thought." });
        Kit.Set(Kit.Set(Kit.Set(thought, "_textData", one), "_runLimit", 5), "_dayRunLimit", 5);
        Run("click wall", "click wall");
        Assert.Equal(("One thought.", 5), (Tip(2), thought.TimesRan));
    }

    [Fact]
    public void PlayRadio_BroadcastsByDayAndClickAndHearingAllUnlocksTheAchievement()
    {
        Bunker();
        // Three clicks a day for four days, each followed by six seconds so the clip can end; the
        // 12 clicks give 8 static plays and 4 broadcasts, split 2, 1 and 1.
        for (int day = 1; day <= 4; day++)
        {
            for (int click = 1; click <= 3; click++)
            {
                Run("click item_radio");
                Play(6f);
            }
            Run("click NextDay");
            Play(6f);
        }
        Assert.Equal((8, 2, 1, 1), (Plays("RadioStatic"), Plays("RadioBroadcast1"), Plays("RadioBroadcast2"), Plays("RadioBroadcast3")));
        Assert.Equal(111, Settings.Data.PlayerProfile.GetRecord<int>("Pankrowa"));
        // The unlock line comes right before the third broadcast's play line, so the achievement
        // is given as that broadcast starts.
        Assert.Contains("[achievement] ACH_PAN_KROWA unlocked\n[sound] play RadioBroadcast3", Output.ToString());
    }

    [Fact]
    public void Availability_AlternativesBoundItemsAndAlwaysAvailable()
    {
        Bunker();
        SurvivalInteractor food = Find<SurvivalInteractor>("food_shelf");
        // The food shelf is made inactive with the water shelf as its alternative, so clicking
        // food shows the water tooltip; _alwaysAvailable then brings food back although _active
        // stays false.
        Kit.Set(Kit.Set(food, "_active", false), "_alternativeInteractors", new[] { Find<SurvivalInteractor>("water_shelf") });
        Run("click food_shelf");
        Assert.Equal(("Water:", "Water bottles: 4"), (Tip(1), Tip(2)));
        Kit.Set(food, "_alwaysAvailable", true);
        Run("click food_shelf");
        Assert.Equal("Food:", Tip(1));

        // A hidden character gives no tooltip, while a dead one shown again gives its name but no
        // state line.
        Who("dad").Hide();
        Run("click dad", "wait 0.5");
        Assert.Null(Tip(1));
        Who("dad").SetDead();
        Who("dad").Show();
        Run("click dad", "wait 0.5");
        Assert.Equal(("Dad", null), (Tip(1), Tip(2)));
    }

    [Fact]
    public void BunkerObjects_FanLightsMapAndFly()
    {
        Bunker();
        dfTweenPlayableBase fan = Find<dfTweenPlayableBase>("fan");
        // The first fan click starts its tween and the second stops it.
        Run("click fan");
        Assert.True(fan.IsPlaying);
        Assert.Equal("Fan", Tip(1));
        Run("click fan");
        Assert.False(fan.IsPlaying);

        dfControl lights = Part("Bunker", "lights");
        // Clicking the lamp hides the lights, and one second of play brings them back.
        Run("click lamp");
        Assert.False(lights.IsVisible);
        Play(1f);
        Assert.True(lights.IsVisible);

        // Two map clicks show the marker and set the next expedition's return-chance bonus,
        // checked as 7.
        Run("click map", "click map");
        Assert.True(Part("map", "marker").IsVisible);
        Assert.Equal(7, Control.TheEventManager.NextExpeditionReturnChanceBonus);

        // Enabling the fly plays its buzz once, and clicking it deactivates the fly object.
        Control.TheSurvivalGUI.EnableFly(true);
        Assert.Equal(1, Plays("FlyBuzz"));
        Run("click fly");
        Assert.False(Part("Bunker", "fly").gameObject.activeSelf);
    }

    [Fact]
    public void LineBreaks_AddAndRemove()
    {
        StringBuilder sb = new StringBuilder();
        // With its defaults nothing is added to an empty builder; passing false as the third
        // argument adds both breaks anyway.
        SurvivalGUI.AddLineBreak(sb, 2);
        Assert.Equal("", sb.ToString());
        SurvivalGUI.AddLineBreak(sb, 2, false);
        // The last argument is a position: 2 * 4 is the length of the two four-character breaks
        // already there, so the third break goes in front of the a.
        SurvivalGUI.AddLineBreak(sb.Append("a"), 1, true, false, 2 * 4);
        Assert.Equal("<br><br><br>a", sb.ToString());
        // Two breaks added at the end and two removed give back the same text.
        SurvivalGUI.AddLineBreak(sb, 2);
        SurvivalGUI.RemoveLineBreak(sb, 2);
        Assert.Equal("<br><br><br>a", sb.ToString());
        // The text ends in a, not a break, so removing one or five breaks changes nothing.
        SurvivalGUI.RemoveLineBreak(sb);
        SurvivalGUI.RemoveLineBreak(sb, 5);
        Assert.Equal("<br><br><br>a", sb.ToString());
    }

    [Fact]
    public void RationPanel_PartialAndExtraRations()
    {
        Bunker();
        // Rationing to dad gives full food in all four slots plus an extra shown as +1, and water
        // of three and three quarters with no extra.
        Run("click FoodDad", "click WaterDad");
        Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Fills("Food"));
        Assert.Equal("+1", ((dfLabel)Part("RationPanel", "FoodExtra")).Text);
        Assert.True(Part("RationPanel", "FoodExtra").IsVisible);
        Assert.Equal(new[] { 1f, 1f, 1f, 0.75f }, Fills("Water"));
        Assert.False(Part("RationPanel", "WaterExtra").IsVisible);

        // With 4.5 and 0 passed straight in, the food extra reads + instead of a number, and every
        // water slot reads 0.
        Control.TheSurvivalGUI.ShowRationPanel(true, 4.5f, 0f);
        Assert.Equal("+", ((dfLabel)Part("RationPanel", "FoodExtra")).Text);
        Assert.True(Part("RationPanel", "FoodExtra").IsVisible);
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, Fills("Water"));
    }

    [Fact]
    public void Looks_MatchTheStateAndHatsChangeOnDoubleClick()
    {
        Bunker();
        Assert.Equal(new[] { "body", "head", "hair", "hat" }, Shown("dad"));
        // Hurt reaches the looks after the next day: hurt body and head plus a bandage.
        Who("dad").Hurt = true;
        Run("click NextDay");
        Assert.Equal(new[] { "body_hurt", "head_hurt", "bandage", "hair", "hat" }, Shown("dad"));
        // A double click puts on the first cap and hides the hair; each line of the show listing
        // gives a sprite and its image name in brackets.
        Run("click dad", "click dad");
        Assert.Equal(new[] { "body_hurt: [dad_body_hurt]", "head_hurt: [dad_head_hurt]", "bandage: [dad_bandage]", "hat: [hat_cap_dad_a]", "body: [mom_body]" }, Show().Take(5));
        Assert.False(Part("dad", "hair").IsVisible);
        // No state line is shown after the double click.
        Assert.Null(Tip(2));
    }

    [Fact]
    public void Looks_SickWinsTiesLayersProgressSpecialAndDead()
    {
        Bunker();
        // Adds a hidden pale body marked sick, so three bodies compete once dad is both sick and
        // hurt.
        Who("dad").AddBodyPart(Extra("dad", "body_pale", CharBodyPartData.EBodyPartType.BODY, "_sick", true));
        Who("dad").Sick = true;
        Who("dad").Hurt = true;
        Who("dad").Show(); // body_hurt, body_sick and body_pale tie: the last sick one wins
        Assert.Equal(new[] { "head_sick", "bandage", "sweat", "hair", "hat", "body_pale" }, Shown("dad"));

        // A body with progress index 1 replaces the plain body only while ProgressIndex is 1; back
        // at 0 the plain body returns, first in the list.
        Who("son").AddBodyPart(Extra("son", "body_old", CharBodyPartData.EBodyPartType.BODY, "_progressIndex", 1));
        Who("son").ProgressIndex = 1;
        Who("son").Show();
        Assert.Contains("body_old", Shown("son"));
        Assert.DoesNotContain("body", Shown("son"));
        Who("son").ProgressIndex = 0;
        Who("son").Show();
        Assert.Equal("body", Shown("son")[0]);
        Assert.DoesNotContain("body_old", Shown("son"));

        // A special part tagged mutant is the only sprite shown once Special is set, and showing
        // it unlocks ACH_MUTANT.
        Who("mom").AddBodyPart(Extra("mom", "mutant", CharBodyPartData.EBodyPartType.SPECIAL, "_tag", "mutant"));
        Who("mom").Special = true;
        Who("mom").Show();
        Assert.Equal(new[] { "mutant" }, Shown("mom"));
        Assert.True(Settings.Data.PlayerProfile.IsAchievementUnlocked("ACH_MUTANT"));

        // A dead character shows only the dead sprite, while one lost on an expedition shows
        // nothing at all.
        Who("dad").SetDead();
        Who("dad").Show();
        Assert.Equal(new[] { "dead" }, Shown("dad"));
        Who("daughter").SetDead(EDeathReason.LOST_ON_EXPEDITION);
        Who("daughter").Show();
        Assert.Empty(Shown("daughter"));
    }

    /// <summary>
    /// Adds a sprite under the character with a CharBodyPartData of the given type and one more
    /// field set, such as _sick to true; it starts hidden, so it appears only if Show picks it.
    /// </summary>
    static CharBodyPartData Extra(string who, string name, CharBodyPartData.EBodyPartType type, string field, object value)
    {
        dfSprite sprite = Kit.Add<dfSprite>(name, GameObject.Find(who).transform);
        sprite.IsVisible = false;
        return Kit.Set(Kit.Set(sprite.gameObject.AddComponent<CharBodyPartData>(), "_bodyPartType", type), field, value);
    }

    [Fact]
    public void Eyelids_OpenAndSomeoneBlinks()
    {
        Bunker();
        // No eyelids show at the start; then each of 360 one-frame steps adds the number of
        // visible eyelid sprites across the family, so one character's blink adds one per closed
        // frame.
        string[] family = EventManager.CharacterNames;
        Assert.DoesNotContain(family, n => Part(n, "eyelids").IsVisible);
        int closedFrames = 0;
        for (int i = 0; i < 6 * 60; i++)
        {
            Run("frames 1");
            closedFrames += family.Count(n => Part(n, "eyelids").IsVisible);
        }
        Assert.InRange(closedFrames, 1, 2 * 13); // a blink or two of 0.2 s in 6 s
    }

    [Fact]
    public void Hats_NextOnDoubleClickHideHairWhenTheySaySo()
    {
        Bunker();
        // Double clicks on dad and then on mom leave mom in the bow hat with her hair showing, and
        // unlock the madhatter achievement.
        Run("click dad", "click dad", "click mom", "click mom");
        Assert.Equal(("hat_bow_mom_a", true), (((dfSprite)Part("mom", "hat")).SpriteName, Part("mom", "hair").IsVisible));
        Assert.True(Settings.Data.PlayerProfile.IsAchievementUnlocked("ACH_MADHATTER"));
        // Another double click on dad moves past his last cap to no hat, an empty sprite name,
        // with the hair back.
        Run("click dad", "click dad");
        Assert.Equal(("", true), (((dfSprite)Part("dad", "hat")).SpriteName, Part("dad", "hair").IsVisible));

        // Reloading the level keeps the chosen hats: mom's bow stays and dad still has none.
        Load("level_survival");
        Assert.Equal("hat_bow_mom_a", ((dfSprite)Part("mom", "hat")).SpriteName);
        Assert.Null(Who("dad").CurrentHat);
    }
}
