/*
 * These tests check the scavenge level's parts one at a time: movement, collisions, grabbing, the
 * player's bag, the shelter, the hold-to-restart ring and the pause menu. One further test checks
 * the survival level's pause lock. The helpers read the player, the four slot icon names, an
 * object's x scale, the scene name and how many output lines hold a text. Each test first calls
 * Level, which loads the first setup of a game type.
 */
using System;
using System.Linq;
using Assets.Scripts.GUI;
using Assets.Scripts.GUI.Scavenge;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScavengeTests : GameTest
{
    static Transform Player => GameObject.Find("Player").transform;
    static PlayerInventory Bag => Find<PlayerInventory>("Player");
    static ShelterInventory Shelter => Find<ShelterInventory>("Shelter");
    /// <summary>
    /// The four slot icon names, in slot order.
    /// </summary>
    static string[] Slots => new[] { Bag._item1, Bag._item2, Bag._item3, Bag._item4 };
    /// <summary>
    /// The tests treat an x scale of 0 as hidden and one above 0.5 as shown.
    /// </summary>
    static float Scale(string name) => GameObject.Find(name).transform.localScale.x;
    static string SceneName => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Rounding to whole units lets layout positions such as -45 and 45 be compared exactly.
    /// </summary>
    static double X(Component c) => Math.Round(c.transform.localPosition.x);
    string[] SlotsShown() => Show().Where(l => l.StartsWith("Slot")).ToArray();
    /// <summary>
    /// A count that stays at 1 after a second action means that action wrote no new matching line.
    /// </summary>
    int Lines(string text) => Output.ToString().Split('\n').Count(l => l.Contains(text));

    void Level(EGameType type = EGameType.SCAVENGE)
    {
        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(type)[0];
        Load("level_scavenge");
    }

    [Fact]
    public void Movement_JoystickMovesRotationTurnsRunningSpeedsUpWithSmoke()
    {
        Level();
        ParticleSystem trail = (ParticleSystem)Field(Find<PlayerMovement>("Player"), "_currentRunTrail2");
        Run("drag Joystick 0 100");
        Play(1);
        float z1 = Player.position.z;
        Play(1);
        // The distance covered in the first second of holding the joystick is the base speed for
        // the later check.
        float firstSecond = Player.position.z - z1;
        Assert.False(trail.gameObject.activeSelf);
        Play(4);
        z1 = Player.position.z;
        Play(1);
        // After four more seconds of holding, one second must cover more than 2 units beyond that
        // first second.
        Assert.True(Player.position.z - z1 > firstSecond + 2f, "running forward speeds up");
        Assert.True(trail.gameObject.activeSelf && trail.isPlaying && trail.enableEmission);
        // A straight-up drag moves along z only, so x stays at 0 to three places.
        Assert.Equal(0f, Player.position.x, 3);

        Run("up", "drag RotatePanel 90 0", "up");
        Play(1);
        // A 90-unit sideways drag on the rotate panel turns the player 45 degrees.
        Assert.Equal(45f, Player.eulerAngles.y, 0);
        // Letting go of the joystick ends the run and stops the trail.
        Assert.False(trail.isPlaying);

        Run("drag Joystick 0 100");
        Play(6);
        // Six seconds of running is enough to switch the trail back on.
        Assert.True(trail.isPlaying, "the trails come back on the next run");
    }

    [Fact]
    public void Movement_BlockedOrPausedStaysPut()
    {
        Level();
        PlayerMovement movement = Find<PlayerMovement>("Player");
        movement.Block(true);
        Run("drag Joystick 0 100");
        Play(1);
        movement.Block(false);
        Play(1);
        // A drag begun while blocked does not move the player, not even in the second after
        // unblocking.
        Assert.Equal(Vector3.zero, Player.position);

        // The joystick is released first, then Escape pauses, and a drag made while paused must
        // not move the player after resuming.
        Run("up", "key Escape", "drag Joystick 0 100");
        Play(1);
        Run("key Escape");
        Play(1);
        Assert.Equal(Vector3.zero, Player.position);
    }

    [Fact]
    public void Collision_PushesWithEffectSoundAchievementAndBreaksCrate()
    {
        Level();
        Rigidbody crate = Find<Rigidbody>("Crate");
        Run("hit Crate");
        // One hit gives the crate a z velocity of 2.
        Assert.Equal(new Vector3(0f, 0f, 2f), crate.velocity);
        ParticleSystem effect = Camera.main.gameObject.GetComponentsInChildren<ParticleSystem>().Single();
        Assert.True(effect.isPlaying);
        Assert.Equal(1, Lines("[sound] play Scavenge_Collision"));
        Assert.Equal(1, Settings.Data.PlayerProfile.GetRecord<int>("Collisions"));

        Run("hit Crate");
        // A second hit at once still pushes, raising the velocity to 4, but plays no sound. The
        // final count of 3 from four hits shows it is not counted either.
        Assert.Equal(new Vector3(0f, 0f, 4f), crate.velocity);
        Assert.Equal(1, Lines("[sound] play Scavenge_Collision"));

        Play(0.5f);
        Run("hit Crate");
        Assert.NotNull(GameObject.Find("Crate"));
        Play(0.5f);
        Run("hit Crate");
        // After half-second gaps, the second hit is counted but leaves the crate, and the third
        // counted hit replaces it with debris.
        Assert.Null(GameObject.Find("Crate"));
        Assert.NotNull(GameObject.Find("CrateDebris(Clone)"));
        Assert.Equal(3, Settings.Data.PlayerProfile.GetRecord<int>("Collisions"));
        // The break adds a second effect under the camera.
        Assert.Equal(2, Camera.main.gameObject.GetComponentsInChildren<ParticleSystem>().Length);
    }

    [Fact]
    public void Grab_FillsSlotsCollectListAndDropToShelter()
    {
        Level(EGameType.CHALLENGE_SCAVENGE);
        CollectGUI collect = Find<CollectGUI>("CollectGUI");
        Play(2);
        // The challenge's collect list shows the radio at -45 and the medkit at 45.
        Assert.Equal(("icon_radio", -45.0, "icon_medkit", 45.0), (collect[0].name, X(collect[0]), collect[1].name, X(collect[1])));

        Run("click InputArea");
        Play(1);
        Run("click InputArea");
        Play(2);
        // The radio sits in slot 2 and also takes slot 3, which shows the blocked icon. Slot 4
        // stays free.
        Assert.Equal(new[] { "Slot1: [icon_soup]", "Slot2: [icon_radio]", "Slot3: [icon_slot_blocked]", "Slot4: [icon_slot_free]" }, SlotsShown());
        Assert.Null(GameObject.Find("Soup1"));
        Assert.Equal(0f, Scale("icon_radio"));
        // Once the radio is taken, its icon shrinks to 0 and the medkit moves to the centre as the
        // only entry.
        Assert.Equal(("icon_medkit", 0.0), (collect[0].name, X(collect[0])));
        Assert.Null(collect[1]);

        Run("drag Joystick 0 -100");
        Play(1);
        Run("up");
        Play(0.5f);
        Run("click InputArea");
        Play(1);
        // Dropping in the shelter stores the items in grab order and frees every slot.
        Assert.Equal(new[] { "food", "radio" }, Shelter.GetItems().Select(i => i.SurvivalName));
        Assert.All(SlotsShown(), s => Assert.EndsWith(": [icon_slot_free]", s));
    }

    [Fact]
    public void PlayerInventory_FadedExtraSlotsAndFullWarningOnceUntilDropped()
    {
        Level();
        PlayerInventory bag = Bag;
        // With an empty blocked icon, the second slot of a two-slot item shows the item's own icon
        // at 0.6 opacity.
        bag._blockedSlotIcon = "";
        int full = 0;
        bag.InvokeFull += () => full++;
        Item radio = Find<Item>("Radio");
        Assert.True(bag.AddItem(radio));
        // The same radio cannot be added twice. The radio and the axe fill all four slots, so the
        // medkit is refused.
        Assert.False(bag.AddItem(radio));
        Assert.True(bag.AddItem(Find<Item>("Axe")));
        Assert.False(bag.AddItem(Find<Item>("Medkit")));
        Play(1);
        Assert.Equal(new[] { "icon_radio", "icon_radio", "icon_axe", "icon_axe" }, Slots);
        Assert.Equal(new[] { 1f, 0.6f, 1f, 0.6f }, new[] { bag._item1Opacity, bag._item2Opacity, bag._item3Opacity, bag._item4Opacity });
        // The full warning does not fire within the first second.
        Assert.Equal((0, 0f), (full, Scale("FullLabel")));

        Play(0.6f);
        Assert.Equal(1, full);
        Assert.True(Scale("FullLabel") > 0.5f);
        Assert.Equal(0f, Scale("NoRoomLabel"));
        Play(0.5f);
        // The no-room label appears about half a second after the full label.
        Assert.True(Scale("NoRoomLabel") > 0.5f);
        Play(3);
        // The warning fires once and does not repeat while the bag stays full.
        Assert.Equal(1, full);

        bag.DropEverythingToBunker();
        Assert.True(bag.AddItem(Find<Item>("Medkit")));
        Assert.True(bag.AddItem(Find<Item>("Soup2")));
        Assert.True(bag.AddItem(Find<Item>("Water1")));
        Assert.True(bag.AddItem(Find<Item>("Soup1")));
        Play(2);
        Assert.Equal(2, full);
        // After the drop, four one-slot items fill the bag again and fire the warning a second
        // time. The dropped radio and axe are the shelter's two items.
        Assert.Equal(2, Shelter.ItemCount);
    }

    [Fact]
    public void ShelterInventory_AddsByNameClearsToCountAndAnswersContains()
    {
        Level();
        ShelterInventory shelter = Shelter;
        foreach (string name in new[] { "water", "food", "axe", "rifle", "medkit" })
        {
            shelter.AddItem(name);
        }
        // Adding "rifle" leaves the list unchanged, while the other names are kept in the order
        // they were added.
        Assert.Equal(new[] { "water", "food", "axe", "medkit" }, shelter.GetItems().Select(i => i.SurvivalName));
        Assert.True(shelter.Contains("medkit"));
        shelter.Clear(5);
        // Clear keeps the first n items. A count above the item total keeps them all, and 0
        // empties the shelter.
        Assert.Equal(4, shelter.ItemCount);
        shelter.Clear(2);
        Assert.Equal(new[] { "water", "food" }, shelter.GetItems().Select(i => i.SurvivalName));
        Assert.False(shelter.Contains("medkit"));
        shelter.Clear(0);
        Assert.Equal(0, shelter.ItemCount);
    }

    [Fact]
    public void RadialButton_HoldingFillsRingAndRestartsLevel()
    {
        Level();
        Image ring = Find<Image>("RestartRing");
        Image glow = Find<Image>("ProcessIndicator");
        Run("click InputArea");
        Assert.Null(GameObject.Find("Soup1"));
        Run("down RestartButton");
        Play(1);
        // Holding for one second fills about half the ring, so a full fill takes about two
        // seconds. The glow is fully opaque and its fill rounds to 0.5.
        Assert.InRange(ring.fillAmount, 0.45f, 0.55f);
        Assert.Equal((1f, 0.5f), (glow.color.a, (float)Math.Round(glow.fillAmount, 1)));
        Play(1.2f);
        Assert.Equal(1f, ring.fillAmount);
        // Once the ring is full, the glow starts to fade before the scene reloads.
        Assert.True(glow.color.a < 1f);
        Play(1.2f);
        Assert.Equal("level_scavenge", SceneName);
        // The reload brings back the soup grabbed before the hold.
        Assert.NotNull(GameObject.Find("Soup1"));
    }

    [Fact]
    public void RadialButton_LettingGoDrainsAtDoubleSpeedAndFadesOut()
    {
        Level();
        Image ring = Find<Image>("RestartRing");
        Image glow = Find<Image>("ProcessIndicator");
        Run("click InputArea", "down RestartButton");
        Play(1);
        Run("up");
        Play(0.25f);
        // The ring held for a second is near 0.5, and a quarter second after release it is near
        // 0.25. It drains at 1 per second, twice the fill speed.
        Assert.InRange(ring.fillAmount, 0.2f, 0.3f);
        Play(0.5f);
        // By three quarters of a second after release, the ring and the glow are both at 0.
        Assert.Equal((0f, 0f), (ring.fillAmount, glow.color.a));
        Play(3);
        // A hold let go early never restarts the level, so the soup stays taken.
        Assert.Null(GameObject.Find("Soup1"));
    }

    [Fact]
    public void Pause_EscapePausesAndResumeButtonResumes()
    {
        Level();
        dfInputManager input = Find<dfInputManager>("HUD");
        Run("key Escape", "show");
        // Pausing sets time scale to 0, turns off HUD input and pauses the sound manager. Resume
        // undoes all three.
        Assert.Equal((0f, false, true), (Time.timeScale, input.enabled, (bool)Field(SoundManager.Instance, "_paused")));
        Assert.Contains("PauseTitle: Paused", Output.ToString());
        Run("click ResumeButton");
        Assert.Equal((1f, true, false), (Time.timeScale, input.enabled, (bool)Field(SoundManager.Instance, "_paused")));
        Assert.Equal(0f, Scale("PauseGUI"));
        Run("click PauseButton");
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void Pause_NotDuringFadeRestartsAndExitsToMenu()
    {
        Level();
        Run("click InputArea", "click PauseButton", "click PauseRestartButton", "key Escape");
        // Restart from the pause menu resumes time, and the Escape pressed during the fade does
        // not pause again.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(CircleFader.IsActive);
        Play(1.2f);
        Assert.NotNull(GameObject.Find("Soup1"));

        // The pause click after Exit also comes during the fade, so time stays at 1 and the menu
        // loads.
        Run("click PauseButton", "click ExitButton", "click PauseButton");
        Assert.Equal(1f, Time.timeScale);
        Play(1.2f);
        Assert.Equal("main_menu", SceneName);
    }

    [Fact]
    public void Pause_SlidersShowSettingsAndApplySavesThem()
    {
        Settings.Data.VolumeSfx = 0.3f;
        Settings.Data.ControlModeRotationSensitivity = 1.5f;
        Level();
        // The sliders start at the saved values, with music at 0.7 since it was not set here.
        Assert.Equal((0.3f, 0.7f, 1.5f), (Find<dfSlider>("SliderSfx").Value, Find<dfSlider>("SliderMusic").Value, Find<dfSlider>("SliderSensitivity").Value));
        Run("key Escape");
        Run("drag SliderMusic -100 0", "click ApplyButton");
        // A fresh SettingsData reads music as 0, so Apply saved the slider. The sound manager
        // keeps the sfx volume of 0.3.
        Assert.Equal((0f, 0.3f), (new SettingsData().VolumeMusic, SoundManager.Instance.SfxVolume));
    }

    [Fact]
    public void Pause_NotBetweenDayEndAndNextDayInBunker()
    {
        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(EGameType.SURVIVAL)[0];
        Load("level_survival");
        SurvivalControl control = FindObjectOfType<SurvivalControl>();
        ((Delegate)Field(control, "OnDayEndBegin")).DynamicInvoke();
        Run("key Escape");
        Assert.Equal(1f, Time.timeScale);
        ((Delegate)Field(control, "OnDayStart")).DynamicInvoke();
        Run("key Escape");
        Assert.Equal(0f, Time.timeScale);
    }

    static T FindObjectOfType<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
