// Stand-in for the Unity engine: scenes (SceneManager, Scene, AsyncOperation) built by the host's registered builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    // A load happens at the start of the next frame: the old scene's objects (except DontDestroyOnLoad ones)
    // are destroyed and the scene's builder runs.
    public class SceneManager {
        static readonly List<(string name, Action builder)> scenes = new List<(string, Action)>();
        static Scene active = new Scene { name = "" };
        static string pending;
        static AsyncOperation pendingOperation;

        internal static void Register(string name, Action builder) {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, builder));
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Queue(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            var operation = new AsyncOperation();
            return Queue(sceneName, operation) ? operation : null;
        }

        static bool Queue(string sceneName, AsyncOperation operation) {
            if (!scenes.Any(s => s.name == sceneName)) {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return false;
            }
            pending = sceneName;
            pendingOperation = operation;
            return true;
        }

        internal static void LoadPending() {
            if (pending == null) return;
            var operation = pendingOperation;
            if (operation != null && !operation.allowSceneActivation) {
                operation.progress = 0.9f;
                return;
            }
            int index = scenes.FindIndex(s => s.name == pending);
            pending = null;
            pendingOperation = null;
            foreach (var g in Engine.Live().Where(g => g.transform.parent == null && !g.keep && !g.prefab).ToList())
                Engine.DestroyNow(g);
            active = new Scene { name = scenes[index].name };
            // The whole scene is built within one frame, so an async operation jumps straight to
            // progress 1 and isDone, unlike Unity, where an asynchronous load can span frames and
            // report progress along the way.
            Engine.Build(scenes[index].builder);
            if (operation != null) {
                operation.progress = 1;
                operation.isDone = true;
            }
        }

        internal static void Clear() {
            scenes.Clear();
            active = new Scene { name = "" };
            pending = null;
            pendingOperation = null;
        }
    }
}
