/*
 * Checks for Android expansion (OBB) files before moving on to the intro or main menu. Off
 * Android, without external storage, or when a main or patch OBB already exists, it loads at once
 * and logs the reason or paths to _errorText. Otherwise it starts the OBB download and loads when
 * the app regains focus. Any exception is reported through ErrorReporter, and its message replaces
 * the on-screen text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using System;

public class Startup : MonoBehaviour {
  
    private bool _initialized;
    [SerializeField]
    Text _errorText;

    private bool Fetched;
    private string _infoMsg = string.Empty;
    private bool _startup = true;
    [SerializeField]
    private string _introSceneName = string.Empty;

    private bool Focused = true;


    void Start() {
        try {


			if (!GooglePlayDownloader.RunningOnAndroid()) {
				_errorText.text += "Use GooglePlayDownloader only on Android device!\n";
				Load();
				return;
			}

			String expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (string.IsNullOrEmpty(expPath)) {
				_errorText.text += "External storage is not available!\n";
				Load();
				return;
			}

			String mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			// Shows only the part of the path after the expansion folder.
			_errorText.text += "Main = ..." + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)) + '\n';

			string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
			_errorText.text += "Patch = ..." + (patchPath == null ? " NOT AVAILABLE" : patchPath.Substring(expPath.Length)) + '\n';

			if (!string.IsNullOrEmpty(mainPath) || !string.IsNullOrEmpty(patchPath)) {
				Load();
				return;
			}

			GooglePlayDownloader.FetchOBB();
			Fetched = true;


		} catch (Exception e) {
			ErrorReporter.I.SendRaport(e.Message, e.StackTrace);
            _errorText.text = e.Message;
        }

    }

    void OnApplicationFocus(bool focus)
    {
        // Fires only when focus returns after being lost, and only once the download has been
        // started.
        if(!Focused && focus && Fetched)
        {
            Load();
        }
        Focused = focus;
    }

    private void Load()
    {
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
        Screen.sleepTimeout = -1;
        // Skipping the intro, or having no intro scene set, goes through the loading scene to
        // main_menu.
        if (Settings.Data.SkipIntro || string.IsNullOrEmpty(_introSceneName))
        {
            _startup = false;
            Loading.Loader.NextLevelName = "main_menu";
            Loading.Loader.GoToLoading(false);
        }
        else
        {
            SceneManager.LoadScene(_introSceneName);
        }
    }
}
