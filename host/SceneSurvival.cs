/*
 * Builds the shelter scene in code around one SurvivalControl and the SurvivalGUI object it
 * receives, filling both by field name through Kit.Set. Df creates each control with a chosen
 * visibility, so the panels the game toggles start hidden. Interactor and Act assemble
 * SurvivalInteractor and SurvivalInteraction objects from an interaction type and string
 * parameters. Bind attaches tweens to SurvivalControl's events by event name. The family list from
 * EventManager drives the characters, expedition choices and ration rows, and Title builds their
 * control and field names. The pause menu has its own GUI and input managers, and PauseMenuControl
 * gets the scene's dfInputManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using InteractionType = ESurvivalInteractionType;

public static partial class Scenes
{
    /// <summary>
    /// The family names as EventManager lists them. Each name yields a character in the bunker, an
    /// expedition choice, an expedition label and a ration row.
    /// </summary>
    static readonly string[] Family = EventManager.CharacterNames;
    /// <summary>
    /// Items that can be packed for an expedition; each becomes a sprite named Pack plus its
    /// capitalised name, such as PackGasmask.
    /// </summary>
    static readonly string[] Expedition = { "gasmask", "map", "flashlight", "axe", "rifle", "radio" };

    /// <summary>
    /// The shelter: SurvivalControl with its SurvivalGUI (the bunker scene, the journal with the day's
    /// panels, tooltips), the family's body-part sprites, the bunker's interactors, the pause menu.
    /// Panels that the code shows or hides start hidden; fades are Opacity tweens.
    /// </summary>
    static void BuildSurvival()
    {
        Kit.Add<EventSystem>("EventSystem");
        Kit.Add<ResolutionHandler>("ResolutionHandler");
        Kit.Add<Camera>("Main Camera").transform.position = new Vector3(0f, 0f, -10f);
        SurvivalControl control = Kit.Add<SurvivalControl>("SurvivalControl");
        // SurvivalGUI is created with new, not added as a component; Kit.Set fills its fields
        // throughout this method.
        SurvivalGUI gui = new SurvivalGUI();
        Kit.Set(control, "_survivalGUI", gui);
        Transform root = Kit.Obj("GUI").transform;
        root.gameObject.AddComponent<dfGUIManager>();
        // Kept for the pause menu, which receives this input manager at the end.
        dfInputManager input = root.gameObject.AddComponent<dfInputManager>();

        // The bunker: every child a control, its visibility saved with the game.
        dfPanel bunker = Df<dfPanel>("Bunker", root);
        Kit.Set(gui, "_sceneControl", bunker);
        // Both scene fades are Opacity tweens on the bunker panel, started by SurvivalControl's
        // SceneFadeOut and SceneFadeIn events.
        Bind(control, Fade(bunker, 1f, 0f), "SceneFadeOut");
        Bind(control, Fade(bunker, 0f, 1f), "SceneFadeIn");
        foreach (string name in Family)
        {
            Character(name, bunker, control);
        }
        // A hidden sprite for each catalogue item except food and water, which have shelves below.
        // For example, "radio" gives item_radio.
        foreach (string item in new ItemManager().ItemNames.Where(n => n != "food" && n != "water"))
        {
            Df<dfSprite>("item_" + item, bunker, false);
        }
        Interactor(Df<dfSprite>("food_shelf", bunker), control, null, Act(InteractionType.REPORT_FOOD, "srv_report_food", "srv_report_food_amount"));
        Interactor(Df<dfSprite>("water_shelf", bunker), control, null, Act(InteractionType.REPORT_WATER, "srv_report_water", "srv_report_water_amount"));
        // Found by name among the sprites made in the loop above, so it relies on "radio" being
        // one of the catalogue's names.
        dfSprite radio = (dfSprite)bunker.Find("item_radio");
        // Static, or a broadcast: (clip, on days that are a multiple of this, on this click of the day).
        SurvivalInteraction broadcasts = Act(InteractionType.PLAY_RADIO, "RadioStatic", "RadioBroadcast1", "2", "1", "RadioBroadcast2", "3", "2", "RadioBroadcast3", "4", "3");
        // The radio interactor is bound to the radio sprite itself.
        Interactor(radio, control, "srv_obj_radio", broadcasts).Bound(radio);
        dfSprite fan = Df<dfSprite>("fan", bunker);
        dfTweenPlayableBase spin = fan.gameObject.AddComponent<dfTweenPlayableBase>();
        // One tween component serves as both fan fields.
        Kit.Set(gui, "_fanCycle", spin);
        Kit.Set(gui, "_fanRunner", spin);
        Interactor(fan, control, "srv_obj_fan", Act(InteractionType.TOGGLE_FAN));
        Kit.Set(gui, "_lights", Df<dfSprite>("lights", bunker));
        // The lamp carries the interaction, while SurvivalGUI gets the separate lights sprite.
        Interactor(Df<dfSprite>("lamp", bunker), control, "srv_obj_lights", Act(InteractionType.FLICKER_LIGHTS));
        dfSprite map = Df<dfSprite>("map", bunker);
        // The map marker starts hidden as a child of the map.
        Df<dfSprite>("marker", map, false);
        Interactor(map, control, "srv_obj_map", Act(InteractionType.MAP_MARK));
        dfSprite fly = Df<dfSprite>("fly", bunker);
        fly.gameObject.AddComponent<Fly>();
        // The fly's object starts inactive; SurvivalGUI reaches it through _fly.
        fly.gameObject.SetActive(false);
        Kit.Set(gui, "_fly", fly);
        Interactor(fly, control, "srv_obj_fly", Act(InteractionType.KILL_FLY));
        SurvivalInteraction thoughts = Act(InteractionType.GET_RANDOM_TEXT);
        // The random-text interaction reads its lines from the TextCollection at
        // Resources/Texts/BunkerThoughts.
        Kit.Set(thoughts, "_textData", Resources.Load<TextCollection>("Texts/BunkerThoughts"));
        Interactor(Df<dfSprite>("wall", bunker), control, null, thoughts);
        Interactor(Df<dfSprite>("door", bunker), control, null, Act(InteractionType.PLAY_SOUND, "BunkerDoorOpen"));
        // The dust object is created inactive.
        Kit.Set(gui, "_dust", Kit.Obj("dust", null, false));
        dfAtlas hats = Kit.Add<dfAtlas>("hats", root);
        // The hats atlas is the only extra content atlas.
        Kit.Set(gui, "_additionalContentAtlases", new List<dfAtlas> { hats });

        // The journal: day title, paged status, the day's event and decision, expedition and rations.
        dfPanel journal = Df<dfPanel>("Journal", root);
        // Each event name gets its own binding. So ShowJournal and ShowJournalTemp play the same
        // fade-in, and both hide events play the same fade-out.
        Bind(control, Fade(journal, 0f, 1f), "ShowJournal", "ShowJournalTemp");
        Bind(control, Fade(journal, 1f, 0f), "HideJournal", "HideJournalTemp");
        Kit.Set(gui, "_textTitleLabel", Df<dfLabel>("DayTitle", journal));
        dfPanel status = Df<dfPanel>("StatusPanel", journal);
        // One status panel and one page label, each passed as a one-element array.
        Kit.Set(gui, "_statusPanels", new[] { status });
        dfRichTextLabel statusText = Df<dfRichTextLabel>("StatusText", status);
        statusText.Size = new Vector2(360f, 192f);
        Kit.Set(gui, "_statusPagesLabels", new[] { statusText });
        // The doodle sprites are created hidden in the status panel; SurvivalGUI gets only their
        // names.
        Kit.Set(gui, "_shortStatusDoodles", Sprites(status, false, "doodle_sun", "doodle_skull").Select(s => s.name).ToArray());
        Kit.Set(gui, "_longStatusDoodles", Sprites(status, false, "doodle_family").Select(s => s.name).ToArray());
        Button("FlipPage", journal, control.FlipStatusPage);
        Button("NextDay", journal, control.NextDay);
        Button("ToggleJournal", root, control.ToggleJournal);

        dfPanel ev = Df<dfPanel>("EventPanel", journal, false);
        Kit.Set(gui, "_eventPanel", ev);
        Df<dfRichTextLabel>("TextLabel", ev);
        Kit.Set(gui, "_eventDoodles", Sprites(ev, false, "doodle_event"));
        dfPanel yesNo = Df<dfPanel>("YesNoPanel", journal, false);
        Kit.Set(gui, "_eventYesNoDecisionPanel", yesNo);
        Button("ButtonYes", yesNo, control.DecideYes);
        Button("ButtonNo", yesNo, control.DecideNo);
        // Panel n offers n visible item slots. For example, ItemPanel3 holds EventItem1 to
        // EventItem3, so the four panels hold 10 slots in all.
        for (int n = 1; n <= 4; n++)
        {
            dfPanel panel = Df<dfPanel>("ItemPanel" + n, journal, false);
            Kit.Set(gui, "_eventItemDecisionPanel" + n, panel);
            foreach (dfSprite slot in Sprites(panel, true, Enumerable.Range(1, n).Select(i => "EventItem" + i).ToArray()))
            {
                EventItem item = slot.gameObject.AddComponent<EventItem>();
                // A click on a slot calls Choose on the EventItem added to that slot.
                slot.Click += (c, e) => item.Choose();
            }
        }

        dfPanel expedition = Df<dfPanel>("ExpeditionEventPanel", journal, false);
        Kit.Set(gui, "_eventExpeditionPanel", expedition);
        dfPanel pack = Df<dfPanel>("InventoryPanel", expedition, false);
        // Each expedition item gets a hidden sprite with an InventoryItem whose _itemName is the
        // lowercase name, and a click calls Pack. The array keeps Expedition's order.
        Kit.Set(gui, "_inventoryItems", Expedition.Select(name =>
        {
            InventoryItem item = Kit.Set(Df<dfSprite>("Pack" + Title(name), pack, false).gameObject.AddComponent<InventoryItem>(), "_itemName", name);
            item.GetComponent<dfControl>().Click += (c, e) => item.Pack();
            return item;
        }).ToArray());
        dfPanel send = Df<dfPanel>("CharacterPanel", expedition);
        foreach (string name in Family)
        {
            // One clickable ExpeditionCharacter per family member; its _characterName is the name
            // as listed.
            ExpeditionCharacter who = Kit.Set(Df<dfSprite>("Send" + Title(name), send).gameObject.AddComponent<ExpeditionCharacter>(), "_characterName", name);
            who.GetComponent<dfControl>().Click += (c, e) => who.Choose();
        }
        dfPanel ready = Df<dfPanel>("ExpeditionPanel", expedition);
        Kit.Set(gui, "_expeditionPanel", ready);
        foreach (string name in Family)
        {
            // The field names follow the pattern _expedition + Title(name) + Label, so each family
            // name picks its SurvivalGUI field by its capitalised form.
            Kit.Set(gui, "_expedition" + Title(name) + "Label", Df<dfLabel>("Expedition" + Title(name), ready));
        }
        Kit.Set(gui, "_expeditionStatusLabel", Df<dfRichTextLabel>("ExpeditionText", journal));

        dfPanel rations = Df<dfPanel>("RationPanel", journal, false);
        Kit.Set(gui, "_rationPanel", rations);
        Df<dfRichTextLabel>("TextLabel", rations);
        Kit.Set(gui, "_foodRations", Sprites(rations, false, "Food1", "Food2", "Food3", "Food4"));
        Kit.Set(gui, "_waterRations", Sprites(rations, false, "Water1", "Water2", "Water3", "Water4"));
        Kit.Set(gui, "_foodExtraRations", Df<dfLabel>("FoodExtra", rations, false));
        Kit.Set(gui, "_waterExtraRations", Df<dfLabel>("WaterExtra", rations, false));
        // Each ration row is a panel holding a RationsCharacter, three hidden marks and three
        // toggle buttons. SurvivalGUI gets the panels in family order.
        Kit.Set(gui, "_rationChars", Family.Select(name =>
        {
            dfPanel panel = Df<dfPanel>("Ration" + Title(name), rations);
            RationsCharacter who = Kit.Set(panel.gameObject.AddComponent<RationsCharacter>(), "_characterName", name);
            foreach (string part in new[] { "Food", "Water", "Medkit" })
            {
                // For example, part "Medkit" makes the sprite Medkit + Title(name) + Mark and
                // stores it in the _medkitMark field.
                Kit.Set(who, "_" + part.ToLower() + "Mark", Df<dfSprite>(part + Title(name) + "Mark", panel, false));
            }
            Button("Food" + Title(name), panel, who.ToggleFood);
            Button("Water" + Title(name), panel, who.ToggleWater);
            Button("Medkit" + Title(name), panel, who.ToggleMedkit);
            return (dfControl)panel;
        }).ToArray());

        // The day title over the scene, tooltips, the end overlay, the layer over the hidden journal.
        Wrapped timer = Kit.Add<Wrapped>("DayTimer", root);
        gui._datTimerText = timer;
        Color shown = new Color(1f, 1f, 1f, 1f), clear = new Color(1f, 1f, 1f, 0f);
        // Both colour tweens sit on the timer and target it. The colour stays white and only alpha
        // moves, from 0 to 1 on TimerFadeIn and from 1 to 0 on TimerFadeOut.
        Bind(control, Tween<dfTweenColor, Color>(timer, timer, "color", clear, shown), "TimerFadeIn");
        Bind(control, Tween<dfTweenColor, Color>(timer, timer, "color", shown, clear), "TimerFadeOut");
        for (int i = 1; i <= 2; i++)
        {
            dfLabel tooltip = Df<dfLabel>("Tooltip" + i, root, false);
            tooltip.Size = new Vector2(300f, 40f);
            // Each of the two tooltips is 300 by 40, starts hidden and has an Opacity fade from 1
            // to 0 lasting 4.
            Fade(tooltip, 1f, 0f).Length = 4f;
            Kit.Set(gui, "_tooltip" + i, tooltip);
        }
        Kit.Set(gui, "_endGui", Df<dfPanel>("EndPanel", root, false));
        dfPanel layer = Df<dfPanel>("InteractionLayer", root);
        // The interaction layer is created visible but with its object inactive, unlike the panels
        // hidden through IsVisible.
        layer.gameObject.SetActive(false);
        Kit.Set(gui, "_interactionLayer", layer);
        Kit.Fader(root);

        // Pause: its own GUI manager, so the pause buttons work while the game's input is off.
        GameFlow flow = Kit.Add<GameFlow>("GameFlow");
        PauseMenuControl pause = Kit.Add<PauseMenuControl>("PauseMenuControl");
        GameObject pauseRoot = Kit.Obj("PauseGUI");
        pauseRoot.AddComponent<dfGUIManager>();
        pauseRoot.AddComponent<dfInputManager>();
        dfPanel menu = Df<dfPanel>("PauseMenu", pauseRoot.transform);
        // The menu starts fully transparent. Show and Hide set its Opacity to 1 or 0 at once,
        // because their length is 0.
        menu.Opacity = 0f;
        foreach (string name in new[] { "Show", "Hide" })
        {
            // Each tween sits on a child object named Show or Hide and targets the menu's Opacity;
            // its binding is on the menu.
            dfTweenFloat tween = Tween<dfTweenFloat, float>(Kit.Obj(name, menu).transform, menu, "Opacity", name == "Show" ? 0f : 1f, name == "Show" ? 1f : 0f);
            tween.Length = 0f;
            menu.gameObject.AddComponent<dfTweenEventBinding>().Tween = tween;
        }
        // Button already wires the action; this extra Click handler also calls ButtonClick.
        Button("Resume", menu, pause.TogglePause).Click += (c, e) => pause.ButtonClick();
        Button("ExitToMenu", menu, pause.ExitToMenu).Click += (c, e) => pause.ButtonClick();
        Kit.Set(pause, "_pauseGUI", menu.gameObject);
        Kit.Set(pause, "_gameFlow", flow);
        // This pause control, unlike the scavenge one, also gets the SurvivalControl.
        Kit.Set(pause, "_survivalControl", control);
        Kit.Set(pause, "_inputManager", input);
    }

    // A family member: its object holds the body-part sprites (all hidden until Character.Show picks
    // them); a click reports their condition, a double click changes the hat.
    static void Character(string name, dfPanel bunker, SurvivalControl control)
    {
        dfPanel body = Df<dfPanel>(name, bunker);
        // The empty state is the plain part, so body and head each get six sprites: body,
        // body_sick and so on.
        string[] states = { "", "sick", "hurt", "tired", "fatigued", "crazy" };
        List<dfControl> bound = new List<dfControl>();
        foreach (CharBodyPartData.EBodyPartType type in new[] { CharBodyPartData.EBodyPartType.BODY, CharBodyPartData.EBodyPartType.HEAD })
        {
            foreach (string state in states)
            {
                // For example, HEAD with "sick" makes head_sick, sets its flag field _sick and
                // names its sprite after the panel.
                CharBodyPartData part = Part(body, type.ToString().ToLower() + (state == "" ? "" : "_" + state), type, state);
                // Only body sprites are collected; they get the tooltip and become the
                // interactor's bound items.
                if (type == CharBodyPartData.EBodyPartType.BODY)
                {
                    bound.Add(part.GetComponent<dfControl>());
                }
            }
        }
        Part(body, "eyelids", CharBodyPartData.EBodyPartType.EYELIDS, "");
        Part(body, "bandage", CharBodyPartData.EBodyPartType.LAYER, "hurt");
        Part(body, "sweat", CharBodyPartData.EBodyPartType.LAYER, "sick");
        // The dead sprite joins the bound list, so it also gets the tooltip and the binding.
        bound.Add(Part(body, "dead", CharBodyPartData.EBodyPartType.SPECIAL, "dead").GetComponent<dfControl>());
        Part(body, "hair", CharBodyPartData.EBodyPartType.HAIR, "");
        // The hat gets decor suffix "a" and, because Part skips hats, no sprite name here.
        Kit.Set(Part(body, "hat", CharBodyPartData.EBodyPartType.HAT, ""), "_decorSuffix", "a");
        foreach (dfControl part in bound)
        {
            // The tooltip key is ev_ followed by the character's name.
            part.Tooltip = "ev_" + name;
        }
        SurvivalInteraction hat = Act(InteractionType.CHANGE_HAT, name);
        // The hat change is marked as not the primary interaction; the report comes first in the
        // list.
        Kit.Set(hat, "_primaryInteraction", false);
        // The interactor on the body panel holds both interactions and the bound sprites, and is
        // flagged as a character interactor.
        Kit.Set(Interactor(body, control, null, Act(InteractionType.REPORT_CHARACTER, name), hat).Bound(bound.ToArray()), "_characterInteration", true);
        // Two hidden decor sprites per character are placed on the bunker, named after the
        // character.
        Sprites(bunker, false, name + "_decor1", name + "_decor2");
    }

    static CharBodyPartData Part(dfPanel body, string name, CharBodyPartData.EBodyPartType type, string state)
    {
        // Every part starts as a hidden sprite in the character's panel.
        CharBodyPartData part = Df<dfSprite>(name, body, false).gameObject.AddComponent<CharBodyPartData>();
        Kit.Set(part, "_bodyPartType", type);
        if (type != CharBodyPartData.EBodyPartType.HAT)
        {
            // Its picture is named after the character and the part; a hat's comes with the hat.
            part.GetComponent<dfSprite>().SpriteName = body.name + "_" + name;
        }
        if (state != "")
        {
            // A non-empty state sets the part's boolean field named after it; for example, "hurt"
            // sets _hurt.
            Kit.Set(part, "_" + state, true);
        }
        return part;
    }

    static SurvivalInteractor Interactor(dfControl on, SurvivalControl control, string text, params SurvivalInteraction[] interactions)
    {
        SurvivalInteractor interactor = on.gameObject.AddComponent<SurvivalInteractor>();
        Kit.Set(interactor, "_survivalControl", control);
        // A null text becomes an empty string.
        Kit.Set(interactor, "_customText", text ?? string.Empty);
        // The interactions keep the order in which they were passed.
        return Kit.Set(interactor, "_interactions", interactions);
    }

    static SurvivalInteractor Bound(this SurvivalInteractor interactor, params dfControl[] items)
    {
        // Bound is an extension method, so it chains straight after Interactor and sets the
        // controls the interactor is bound to.
        return Kit.Set(interactor, "_bindedItems", items);
    }

    static SurvivalInteraction Act(InteractionType type, params string[] parameters)
    {
        // A new SurvivalInteraction with its type and parameters set by field name.
        return Kit.Set(Kit.Set(new SurvivalInteraction(), "_interactionType", type), "_parameters", parameters);
    }

    static T Df<T>(string name, Component parent, bool visible = true) where T : dfControl
    {
        T control = Kit.Add<T>(name, parent);
        // Visible by default; passing false creates the control hidden.
        control.IsVisible = visible;
        return control;
    }

    static dfSprite[] Sprites(Component parent, bool visible, params string[] names)
    {
        return names.Select(name => Df<dfSprite>(name, parent, visible)).ToArray();
    }

    static dfButton Button(string name, Component parent, Action onClick)
    {
        dfButton button = Df<dfButton>(name, parent);
        // Wraps the parameterless action as a Click handler and returns the button, so callers can
        // add more handlers.
        button.Click += (c, e) => onClick();
        return button;
    }

    static dfTweenFloat Fade(dfControl control, float from, float to)
    {
        // The fade tween is added to the same control it fades.
        return Tween<dfTweenFloat, float>(control, control, "Opacity", from, to);
    }

    static T Tween<T, V>(Component on, Component target, string property, V from, V to) where T : dfTweenComponent<V>
    {
        // Adds a new tween to on; its Length stays unset unless the caller sets it afterwards.
        T tween = on.gameObject.AddComponent<T>();
        tween.Target = target;
        tween.PropertyName = property;
        tween.StartValue = from;
        tween.EndValue = to;
        return tween;
    }

    // Plays the tween on each of SurvivalControl's events named.
    static void Bind(SurvivalControl control, dfTweenPlayableBase tween, params string[] events)
    {
        foreach (string name in events)
        {
            // One binding per event name, each on the tween's object and each playing the same
            // tween.
            dfTweenEventBinding binding = tween.gameObject.AddComponent<dfTweenEventBinding>();
            binding.EventSource = control;
            binding.StartEvent = name;
            binding.Tween = tween;
        }
    }

    static string Title(string name)
    {
        // Only the first letter is capitalised, so "gasmask" gives "Gasmask". An empty name
        // throws, because name[0] has no character.
        return char.ToUpper(name[0]) + name.Substring(1);
    }
}
