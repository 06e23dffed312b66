using System.Collections;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Loading
{
    /// <summary>
    /// Scene changes. Through the loading scene: its LoadingSetup fades in, the level loads in the
    /// background, OnLoadDone is raised (LoadingSetup fades out), then the level is activated.
    /// The instance only runs that coroutine and is kept across scenes.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        public const string LoadingSceneName = "loading";

        public delegate void LoadDoneHandler(string levelName, float progress, bool complete);

        public static event LoadDoneHandler OnLoadDone;

        private static Loader _runner;

        public static string NextLevelName { get; set; }

        /// <summary>The fader of the current scene; it registers itself on Awake.</summary>
        public static CircleFader CircleFader { get; set; }

        public static void GoToLoading(bool useLoadingScene = true)
        {
            if (!useLoadingScene)
            {
                if (CompactLoading.I)
                {
                    CompactLoading.I.Use();
                }
                SceneManager.LoadScene(NextLevelName);
                return;
            }

            if (!_runner)
            {
                GameObject go = new GameObject("Loader");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<Loader>();
            }
            SceneManager.LoadScene(LoadingSceneName);
            _runner.StartCoroutine(_runner.LoadLevel(NextLevelName));
        }

        private IEnumerator LoadLevel(string levelName)
        {
            // The loading scene arrives on the next frame and starts its fade-in.
            yield return null;
            while (CircleFader.IsActive)
            {
                yield return null;
            }

            AsyncOperation operation = SceneManager.LoadSceneAsync(levelName);
            if (operation == null)
            {
                yield break;
            }
            operation.allowSceneActivation = false;
            while (operation.progress < 0.9f)
            {
                yield return null;
            }

            if (OnLoadDone != null)
            {
                OnLoadDone(levelName, 1f, true);
            }
            while (CircleFader.IsActive)
            {
                yield return null;
            }
            operation.allowSceneActivation = true;
        }
    }
}
