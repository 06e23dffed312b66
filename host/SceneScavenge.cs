/*
 * Builds the scavenge scene in code. The scene has a player object carrying movement, interaction,
 * inventory and the ScavengePlayer that joins them, plus supplies, family members and physics
 * props. Over it sits a Daikon Forge HUD with uGUI inputs, inventory slots, pickup popups,
 * tutorial, restart and pause menu. Components are added through Kit, and their fields are filled
 * by name through Kit.Set. Single instances of GameFlow, PauseMenuControl, Camera, EventSystem and
 * the HUD's dfInputManager are handed to several components. The small helpers at the end create
 * the tweens, tween bindings, property bindings and buttons that those fields take.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.GUI;
using Assets.Scripts.GUI.Scavenge;
using Assets.Scripts.Gameplay.Scavenge;
using Assets.Scripts.Gameplay.Scavenge.Inputs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using Slot = Assets.Scripts.GUI.Scavenge.InventoryItem;

public static partial class Scenes
{
    /// <summary>
    /// The ResolutionHandler is added at the scene root before ScavengeScene builds the rest.
    /// </summary>
    static void BuildScavenge()
    {
        Kit.Add<ResolutionHandler>("ResolutionHandler");
        ScavengeScene.Build();
    }

    // In a class of its own, so its helpers' names stay clear of the other builders' in this partial class.
    static class ScavengeScene
    {
        // The player starts at the origin facing +z; the shelter is behind it, more items lie ahead.
        public static void Build()
        {
            // Kept in a variable because the restart button further down is given this same
            // EventSystem.
            EventSystem events = Kit.Add<EventSystem>("EventSystem");
            // One GameFlow is shared: the restart button and the pause menu both receive this
            // instance.
            GameFlow flow = Kit.Add<GameFlow>("GameFlow");
            // Templates for Instantiate; they leave with the scene.
            Transform prefabs = Kit.Obj("Prefabs").transform;

            // The camera is a child of the player, so it moves with it. It sits 8 up and 6 behind,
            // pitched 50 degrees down toward the player.
            GameObject player = Kit.Obj("Player");
            Camera camera = Kit.Add<Camera>("Main Camera", player.transform);
            camera.transform.localPosition = new Vector3(0f, 8f, -6f);
            camera.transform.eulerAngles = new Vector3(50f, 0f, 0f);
            Animator animator = player.AddComponent<Animator>();
            CharacterController controller = player.AddComponent<CharacterController>();
            PlayerInventory inventory = player.AddComponent<PlayerInventory>();
            // A weight budget of 4. Each family member weighs 2 (see Family), so two members fill
            // it; catalogue items bring their own weights.
            inventory._maxWeight = 4;
            inventory._freeSlotIcon = "icon_slot_free";
            inventory._blockedSlotIcon = "icon_slot_blocked";
            PlayerMovement movement = player.AddComponent<PlayerMovement>();
            // The movement component gets the camera's GameObject, not the Camera component.
            Kit.Set(movement, "_gameCameraController", camera.gameObject);
            Kit.Set(movement, "_pushEnabled", true);
            Kit.Set(movement, "_limitSpeed", false);
            // The collision effect is a ParticleSystem on an object under Prefabs, so it is a
            // template rather than something placed in the world.
            Kit.Set(movement, "_collisionEffect", Engine.Prefab(Kit.Obj("CollisionEffect", prefabs)).AddComponent<ParticleSystem>());
            // Inactive until the first run, as PlayerMovement switches them on.
            ParticleSystem trail1 = Kit.Add<ParticleSystem>("Trail1", player.transform, false);
            ParticleSystem trail2 = Kit.Add<ParticleSystem>("Trail2", player.transform, false);
            Kit.Set(movement, "_currentRunTrail1", trail1);
            Kit.Set(movement, "_currentRunTrail2", trail2);
            // These are the Animator and CharacterController added above; PlayerInteraction below
            // shares the same Animator and inventory.
            Kit.Set(movement, "animator", animator);
            Kit.Set(movement, "characterController", controller);
            PlayerInteraction interaction = player.AddComponent<PlayerInteraction>();
            Kit.Set(interaction, "_playerInventory", inventory);
            Kit.Set(interaction, "_animator", animator);
            // ScavengePlayer is given the three player components wired above, so it comes after
            // them.
            ScavengePlayer scavenger = player.AddComponent<ScavengePlayer>();
            Kit.Set(scavenger, "playerInteraction", interaction);
            Kit.Set(scavenger, "playerInventory", inventory);
            Kit.Set(scavenger, "playerMovement", movement);

            // Positions are (x, z) on the ground. Soup1 and the radio sit next to the start,
            // water, axe and medkit about 10 to 11 ahead, and Soup2 off to the side at x = -8.
            Pickable("Soup1", "food", 1f, 0f);
            Pickable("Radio", "radio", -1.5f, 0.5f);
            Pickable("Water1", "water", 0f, 10f);
            Pickable("Axe", "axe", 1f, 11f);
            Pickable("Medkit", "medkit", -1f, 11f);
            Pickable("Soup2", "food", -8f, 4f);
            // The family is carried to the shelter like the supplies.
            Family("Mom", 3f, -3f);
            Family("Son", -4f, 8f);
            Family("Daughter", 4f, 8f);
            // The shelter lies at z = -6, directly behind the starting player.
            Kit.Add<ShelterInventory>("Shelter").transform.position = new Vector3(0f, 0f, -6f);

            // The crate's DestructionEffector gets the GameObject of the debris ParticleSystem, a
            // template under Prefabs. The barrel is a plain physics body.
            DestructionEffector crate = Body("Crate", 4f, 2f).gameObject.AddComponent<DestructionEffector>();
            Kit.Set(crate, "_effector", Engine.Prefab(Kit.Obj("CrateDebris", prefabs)).AddComponent<ParticleSystem>().gameObject);
            Body("Barrel", -4f, 2f);
            // The fan turns about the vertical axis only, at a speed of 20.
            Body("Fan", 0f, 6f).gameObject.AddComponent<RotateElemet>().Speed = new Vector3(0f, 20f, 0f);

            // The HUD: Daikon Forge controls (its input manager is the one pausing turns off) and uGUI parts.
            dfGUIManager hud = Kit.Add<dfGUIManager>("HUD");
            // This dfInputManager is handed to the pause menu at the end of Build.
            dfInputManager input = hud.gameObject.AddComponent<dfInputManager>();

            // The Image components give these uGUI panels a graphic, which uGUI pointer raycasts
            // need in order to hit them.
            InputController inputArea = Kit.Add<InputController>("InputArea", hud);
            inputArea.gameObject.AddComponent<Image>();
            JoysticPanel joystick = Kit.Add<JoysticPanel>("Joystick", inputArea);
            joystick.gameObject.AddComponent<Image>();
            // The joystick gets a base RectTransform and the stick Image's RectTransform;
            // InputController then gets the joystick and rotation panels.
            Kit.Set(joystick, "joystics", Kit.Obj("JoystickBase", joystick).AddComponent<RectTransform>());
            Kit.Set(joystick, "stick", Kit.Add<Image>("Stick", joystick).rectTransform);
            InputPanel rotatePanel = Kit.Add<InputPanel>("RotatePanel", inputArea);
            rotatePanel.gameObject.AddComponent<Image>();
            Kit.Set(inputArea, "joysticPanel", joystick);
            Kit.Set(inputArea, "rotationPanel", rotatePanel);

            Main main = Kit.Add<Main>("Main", hud);
            // Main gets two warning bindings. Each is on its own label, which starts at scale 0
            // and has a tween shrinking it from 1 to 0 over 2.5.
            Kit.Set(main, "_fullLabelTween", Warning("FullLabel", main, "Your hands are full!"));
            Kit.Set(main, "_noRoomTween", Warning("NoRoomLabel", main, "No room for that."));

            Inventory bag = Kit.Add<Inventory>("Inventory", hud);
            Kit.Set(bag, "_show", Scale("InventoryShow", bag, 0f, 1f, 0.3f));
            Kit.Set(bag, "_hide", Scale("InventoryHide", bag, 1f, 0f, 0.3f));
            // Four slots, numbered from 1 to match the inventory's members. For example, slot 3
            // binds _item3 to its ImageName and _item3Opacity to its Opacity.
            List<Slot> slots = new List<Slot>();
            for (int i = 1; i <= 4; i++)
            {
                Slot slot = Kit.Add<Slot>("Slot" + i, bag);
                Image image = slot.gameObject.AddComponent<Image>();
                // Each slot starts out showing the inventory's free-slot icon.
                image.sprite = new Sprite(inventory._freeSlotIcon);
                Kit.Set(slot, "_image", image);
                Kit.Set(slot, "_spriteAtlas", new SpriteAtlas());
                // A slot's swap animation scales it from 0 to 1 over 0.75, slower than the bag's
                // 0.3 show and hide.
                slot._swapEventsBinding = Binding(slot.gameObject, Scale("Swap" + i, slot, 0f, 1f, 0.75f));
                // The proxy is created before the Bind calls below, because each property binding
                // takes it as its data source.
                slot._dataObjectProxy = slot.gameObject.AddComponent<dfDataObjectProxy>();
                Bind(slot, "_item" + i, "ImageName");
                Bind(slot, "_item" + i + "Opacity", "Opacity");
                slots.Add(slot);
            }
            // The bag receives the slots in order, 1 to 4.
            Kit.Set(bag, "_items", slots);

            CollectGUI collect = Kit.Add<CollectGUI>("CollectGUI", hud);
            // The pickup popup is a 90 by 90 template under Prefabs with its own show and hide
            // scale tweens. CollectGUI gets it as the prefab to create from, and PlayerInteraction
            // reaches it through CollectGUI.
            CollectItem collectItem = Engine.Prefab(Kit.Obj("CollectItem", prefabs)).AddComponent<CollectItem>();
            RectTransform collectRect = collectItem.gameObject.AddComponent<RectTransform>();
            collectRect.sizeDelta = new Vector2(90f, 90f);
            Kit.Set(collectItem, "rectTransform", collectRect);
            Kit.Set(collectItem, "_image", collectItem.gameObject.AddComponent<Image>());
            Kit.Set(collectItem, "_spriteAtlas", new SpriteAtlas());
            Kit.Set(collectItem, "_show", Scale("Show", collectItem, 0f, 1f, 0.3f));
            Kit.Set(collectItem, "_hide", Scale("Hide", collectItem, 1f, 0f, 0.3f));
            Kit.Set(collect, "_collectItemPrefab", collectItem);
            Kit.Set(interaction, "_collectGUI", collect);

            TutorialGUI tutorial = Kit.Add<TutorialGUI>("TutorialGUI", hud);
            Kit.Set(tutorial, "rectTransform", tutorial.gameObject.AddComponent<RectTransform>());
            tutorial._goalLavel = Kit.Add<Wrapped>("GoalLabel", tutorial);
            tutorial._gmanSubtitles = Kit.Add<Wrapped>("Subtitles", tutorial);
            TutorialHands hands = Kit.Add<TutorialHands>("TutorialHands", hud);
            // The tutorial hands start at scale 0 and become visible only through their _show
            // tween, which scales them from 0 to 1.
            hands.transform.localScale = Vector3.zero;
            Kit.Set(hands, "_show", Scale("HandsShow", hands, 0f, 1f, 0.3f));
            Kit.Set(hands, "_hide", Scale("HandsHide", hands, 1f, 0f, 0.3f));
            Kit.Set(hands, "okButton", Kit.Button("OkButton", hands));
            AlertResize alert = Kit.Add<AlertResize>("Alert", hud);
            // The dfSprite is read from the Alert object rather than added here. Its width is set
            // to 1600, and the player's camera is passed as UICamera.
            dfSprite alertSprite = alert.GetComponent<dfSprite>();
            alertSprite.Width = 1600f;
            Kit.Set(alert, "Sprite", alertSprite);
            Kit.Set(alert, "UICamera", camera);

            PauseMenuControl pause = Kit.Add<PauseMenuControl>("PauseMenu");
            RadialButton restart = Kit.Add<RadialButton>("RestartButton", hud);
            restart.gameObject.AddComponent<Image>();
            // The restart button gets the pause control, GameFlow and EventSystem created earlier;
            // its ring is a child Image.
            restart._pauseControl = pause;
            restart._gameFlow = flow;
            restart._time = 2f;
            restart._radialImage = Kit.Add<Image>("RestartRing", restart);
            restart._eventSystem = events;
            ProcessIndicator indicator = Kit.Add<ProcessIndicator>("ProcessIndicator", hud);
            // Both colours are white and differ only in alpha, so the indicator's fades change
            // opacity alone.
            Color clear = new Color(1f, 1f, 1f, 0f), white = new Color(1f, 1f, 1f, 1f);
            Image glow = indicator.gameObject.AddComponent<Image>();
            // The glow starts fully transparent; fadeIn takes it to opaque and fadeOut takes it
            // back, each over 0.3.
            glow.color = clear;
            Kit.Set(indicator, "radialButton", restart);
            Kit.Set(indicator, "image", glow);
            Kit.Set(indicator, "fadeIn", Tween(Kit.Add<dfTweenColor>("FadeIn", indicator), glow, "color", clear, white, 0.3f));
            Kit.Set(indicator, "fadeOut", Tween(Kit.Add<dfTweenColor>("FadeOut", indicator), glow, "color", white, clear, 0.3f));

            // The HUD pause button gets the pause handler directly, whereas the pause menu's
            // buttons go through PauseButton, which calls ButtonClick first.
            Kit.Add<dfButton>("PauseButton", hud).Click += pause.TogglePauseOnClick;
            Kit.Add<dfPanel>("CompactLoading", hud).gameObject.AddComponent<CompactLoading>();
            Kit.Fader(hud);

            // The pause GUI has its own GUI manager, so it takes clicks while the HUD's input is off.
            // Its Show/Hide tweens take no time, as they play while the game's time stands still.
            dfPanel pauseGui = Kit.Add<dfPanel>("PauseGUI");
            pauseGui.gameObject.AddComponent<dfGUIManager>();
            // Scale 0 keeps the menu invisible until its Show tween sets scale 1.
            pauseGui.transform.localScale = Vector3.zero;
            Binding(pauseGui.gameObject, Scale("Show", pauseGui, 0f, 1f, 0f));
            Binding(pauseGui.gameObject, Scale("Hide", pauseGui, 1f, 0f, 0f));
            Kit.Add<dfLabel>("PauseTitle", pauseGui).Text = "Paused";
            PauseButton("ResumeButton", pauseGui, pause, pause.TogglePause);
            PauseButton("PauseRestartButton", pauseGui, pause, pause.RestartLevel);
            PauseButton("ExitButton", pauseGui, pause, pause.ExitToMenu);
            PauseButton("ApplyButton", pauseGui, pause, pause.ApplySettings);
            // The volume sliders go up to 1 and sensitivity up to 2; each change is written
            // straight into the pause control.
            Slider("SliderSfx", pauseGui, 1f, v => pause.VolumeSfx = v);
            Slider("SliderMusic", pauseGui, 1f, v => pause.VolumeMusic = v);
            Slider("SliderSensitivity", pauseGui, 2f, v => pause.Sensitivty = v);
            // The pause control gets the panel's GameObject, the shared GameFlow and the HUD's
            // input manager.
            Kit.Set(pause, "_pauseGUI", pauseGui.gameObject);
            Kit.Set(pause, "_gameFlow", flow);
            Kit.Set(pause, "_inputManager", input);
        }

        // An item as the game's catalogue (Resources/Items.json) describes it.
        static Item Pickable(string name, string survivalName, float x, float z)
        {
            // GetItemTemplate supplies the Item for a catalogue name. Only its name and position
            // are set here, so everything else comes from the catalogue.
            Item item = new ItemManager().GetItemTemplate(survivalName);
            item.name = name;
            item.transform.position = new Vector3(x, 0f, z);
            return item;
        }

        static Item Family(string name, float x, float z)
        {
            // Family members are built directly, not from the catalogue. For example, "Mom" gives
            // survival name "mom", icon "icon_mom" and weight 2.
            Item member = Kit.Add<Item>(name);
            Kit.Set(member, "_survivalName", name.ToLowerInvariant());
            Kit.Set(member, "_iconName", "icon_" + name.ToLowerInvariant());
            Kit.Set(member, "_weight", 2);
            member.transform.position = new Vector3(x, 0f, z);
            return member;
        }

        static Rigidbody Body(string name, float x, float z)
        {
            // A Rigidbody with a Collider, standing on the ground at (x, 0, z).
            Rigidbody body = Kit.Add<Rigidbody>(name);
            body.gameObject.AddComponent<Collider>();
            body.transform.position = new Vector3(x, 0f, z);
            return body;
        }

        // A warning label that shows when its binding's event is raised and shrinks away.
        static dfTweenEventBinding Warning(string name, Component parent, string text)
        {
            // The label starts at scale 0, so it cannot be seen until its scale changes; the bound
            // tween then takes it from 1 to 0 over 2.5.
            dfLabel label = Kit.Add<dfLabel>(name, parent);
            label.Text = text;
            label.transform.localScale = Vector3.zero;
            return Binding(label.gameObject, Scale(name + "Fade", label, 1f, 0f, 2.5f));
        }

        // Shows (scale 1) or hides (scale 0) the parent; hidden objects are left out of the host's show.
        static dfTweenVector3 Scale(string name, Component parent, float from, float to, float length)
        {
            // The tween is added as a child of parent and targets the parent's own localScale. For
            // example, Scale("InventoryShow", bag, 0, 1, 0.3) takes the bag from (0,0,0) to
            // (1,1,1) in 0.3.
            return Tween(Kit.Add<dfTweenVector3>(name, parent), parent.transform, "localScale", Vector3.one * from, Vector3.one * to, length);
        }

        /// <summary>
        /// Fills in a tween that already exists and returns that same object, so the calls can be
        /// nested inside Kit.Set.
        /// </summary>
        static T Tween<T, V>(T tween, Component target, string property, V from, V to, float length) where T : dfTweenComponent<V>
        {
            tween.Target = target;
            tween.PropertyName = property;
            tween.StartValue = from;
            tween.EndValue = to;
            tween.Length = length;
            return tween;
        }

        /// <summary>
        /// Adds a dfTweenEventBinding to the given object with only its Tween set; callers keep the
        /// returned binding where a component needs it.
        /// </summary>
        static dfTweenEventBinding Binding(GameObject on, Component tween)
        {
            dfTweenEventBinding binding = on.AddComponent<dfTweenEventBinding>();
            binding.Tween = tween;
            return binding;
        }

        static void PauseButton(string name, Component parent, PauseMenuControl pause, Action action)
        {
            // On each click, ButtonClick runs before the chosen action.
            Kit.Add<dfButton>(name, parent).Click += (control, args) =>
            {
                pause.ButtonClick();
                action();
            };
        }

        // The slot shows a member of the PlayerInventory its proxy holds.
        static void Bind(Slot slot, string member, string property)
        {
            // One dfPropertyBinding per call, all on the slot's object and all reading from the
            // slot's proxy.
            dfPropertyBinding binding = slot.gameObject.AddComponent<dfPropertyBinding>();
            binding.DataSource = slot._dataObjectProxy;
            binding.SourceMember = member;
            binding.DataTarget = slot;
            binding.TargetMember = property;
        }

        // 100 pixels wide, as the options' sliders.
        static void Slider(string name, Component parent, float max, Action<float> set)
        {
            // The slider gets width 100 and the given maximum; ValueChanged passes each new value
            // on to set.
            dfSlider slider = Kit.Add<dfSlider>(name, parent);
            slider.Width = 100f;
            slider.MaxValue = max;
            slider.ValueChanged += (control, value) => set(value);
        }
    }
}
