using System;
using System.Collections.Generic;
using Assets.Scripts.Controllers;
using UI;
using UnityEngine;

/// <summary>
/// The scavenge level: its clock (the prepare time, then the scavenge time) and its end. When the
/// time is up the bomb falls; a scavenge challenge is won as soon as the shelter holds its list.
/// </summary>
public class GameFlow : MonoBehaviour, IDestroyable
{
    public event Action onDestroy = delegate { };

    private readonly List<string> _collectList = new List<string>();
    private ShelterInventory _shelter;
    private float _runTime;
    private float _elapsed;
    private bool _over;

    // PauseMenuControl pauses by stopping time.
    public bool Paused { get { return Time.timeScale == 0; } }

    // The level's pause menu opens once the level runs.
    private void Start()
    {
        PauseMenuControl pause = FindObjectOfType<PauseMenuControl>();
        if (pause)
        {
            pause.CanPause = true;
        }

        _shelter = GlobalTools.GetShelterInventory();
        GameSessionData session = GameSessionData.Instance;
        session.CurrentGameStage = ECurrentGameStage.SCAVENGE;
        // The menu sets no times for the tutorial and the challenges: their difficulty gives them.
        SDifficultyData difficulty = session.GetCurrentDifficulty();
        int runTime = session.PrepareTime + session.ScavengeTime;
        _runTime = runTime > 0 ? runTime : difficulty.PrepareTime + difficulty.ScavengeTime;
        if (session.Setup.GameType == EGameType.CHALLENGE_SCAVENGE)
        {
            foreach (GameObject template in session.Setup.CollectItems)
            {
                // A template, not a pickable object of this scene.
                template.SetActive(false);
                _collectList.Add(template.GetComponent<Item>().SurvivalName);
            }
        }
    }

    // Paused, the scaled time stands still and so does the clock.
    private void Update()
    {
        if (_over)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_collectList.Count > 0 && HoldsAll(_shelter.GetItems()))
        {
            WinChallenge();
        }
        else if (_elapsed >= _runTime)
        {
            BombFalls(_shelter.GetItems());
        }
    }

    private bool HoldsAll(Item[] items)
    {
        List<string> held = new List<Item>(items).ConvertAll(i => i.SurvivalName);
        return _collectList.TrueForAll(name => held.Remove(name));
    }

    private void WinChallenge()
    {
        _over = true;
        GameSessionData session = GameSessionData.Instance;
        session.GotToBunker = true;
        session.Conclusion.ControlCharsAlive = true;
        session.Conclusion.GoalAchieved = true;
        Settings.Data.PlayerProfile.CompleteChallenge(session.Setup, _elapsed);
        LoadLevel("conclusion", false);
    }

    // The player in the shelter got to the bunker. A FULL or TUTORIAL game goes on there with what the
    // shelter holds; every other game ends.
    private void BombFalls(Item[] sheltered)
    {
        _over = true;
        GameSessionData session = GameSessionData.Instance;
        bool saved = GlobalTools.GetPlayerInteraction().IsInShelter();
        session.GotToBunker = saved;
        session.Conclusion.ControlCharsAlive = saved;

        // Family members and items are carried there by name, food and water as stocks.
        List<string> names = new List<string>();
        int food = 0, water = 0, family = 0;
        foreach (Item item in sheltered)
        {
            string name = item.SurvivalName;
            if (name == "food")
            {
                food++;
            }
            else if (name == "water")
            {
                water++;
            }
            else
            {
                names.Add(name);
                family += Array.IndexOf(EventManager.CharacterNames, name) >= 0 ? 1 : 0;
            }
        }

        PlayerProfile profile = Settings.Data.PlayerProfile;
        profile.AddRecord(saved ? "SurvivedScavenge" : "PerishedScavenge", 1);
        if (!saved)
        {
            profile.AddRecord("NukePerished", 1);
        }
        int collected = sheltered.Length - family;
        profile.AddRecord("TotalItemsCollected", collected);
        profile.AddRecord("MostItemsCollected", Mathf.Max(0, collected - profile.GetRecord<int>("MostItemsCollected")));

        if (saved && (session.Setup.GameType == EGameType.FULL || session.Setup.GameType == EGameType.TUTORIAL))
        {
            session.SetSurvivalData(false, false, names.Count - family, family, water, food);
            session.ShelteredNames = names;
            LoadLevel("level_survival", true);
        }
        else
        {
            LoadLevel("conclusion", false);
        }
    }

    public void Restart(bool fadeIn)
    {
        ResetGame.RestartLevel();
    }

    public void ExitGame(bool fadeIn)
    {
        LoadLevel("main_menu", false);
    }

    private void LoadLevel(string levelName, bool useLoadingScene)
    {
        SoundManager.Instance.StopSFX();
        Loading.Loader.NextLevelName = levelName;
        Loading.Loader.GoToLoading(useLoadingScene);
    }

    private void OnDestroy()
    {
        onDestroy();
    }
}
