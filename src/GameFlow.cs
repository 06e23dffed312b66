using System;
using Assets.Scripts.Controllers;
using UnityEngine;

public class GameFlow : MonoBehaviour, IDestroyable
{
    public event Action onDestroy = delegate { };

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
    }

    public void Restart(bool flag)
    {
        ResetGame.RestartLevel();
    }

    public void ExitGame(bool flag)
    {
        SoundManager.Instance.StopSFX();
        Loading.Loader.NextLevelName = "main_menu";
        Loading.Loader.GoToLoading(false);
    }

    private void OnDestroy()
    {
        onDestroy();
    }
}
