// Stand-in for the Unity engine: the player loop (Engine), Time, Input, Application, Screen and Debug.
//
// What the host and the tests call:
//   Engine.RegisterScene(name, builder)  a scene for SceneManager.LoadScene(name); the builder creates the
//                                        scene's objects and sets their fields.
//   Engine.Build(builder)                runs a builder the way a scene loads: Awake/OnEnable of the objects it
//                                        creates wait until it returns (so serialized fields are set first).
//   Engine.Prefab(gameObject)            takes an object and its children out of play (never updated or found):
//                                        a template for Instantiate, whose clones are live.
//   Engine.Step(deltaSeconds = 1/60)     one frame: a pending scene load, Start, FixedUpdate (once, unless
//                                        timeScale is 0), Update, coroutines, end-of-frame Destroy, input flags.
//   Engine.SetFocus(bool)                sends OnApplicationFocus(bool) to every active script.
//   gameObject.SendMessage(name, arg)    calls a message (OnMouseDown, OnMouseEnter, OnControllerColliderHit...)
//                                        on each script of that object.
//   Engine.QuitRequested                 set by Application.Quit.
//   Engine.Reset()                       destroys everything; clears scenes, coroutines, input, time (timeScale 1).
//   Input.SetKey(key, held), Input.touchCount, Input.mousePosition, Input.deviceOrientation: the host's input.
//   Application.platform, Application.persistentDataPath, Screen.width/height, Resources.Root: settable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int buildDepth;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action builder) { SceneManagement.SceneManager.Register(name, builder); }

        public static void Build(Action builder) {
            buildDepth++;
            try {
                builder();
            } finally {
                buildDepth--;
            }
            if (buildDepth == 0)
                foreach (var b in Scripts())
                    if (!b.awoken && b.gameObject.activeInHierarchy) Wake(b);
        }

        public static GameObject Prefab(GameObject gameObject) {
            gameObject.prefab = true;
            return gameObject;
        }

        public static void Step(float deltaSeconds = 1 / 60f) {
            Time.Advance(deltaSeconds);
            SceneManagement.SceneManager.LoadPending();
            foreach (var b in Scripts().Where(b => b.awoken && !b.started))
                if (b.isActiveAndEnabled && !b.destroyed) {
                    b.started = true;
                    Send(b, "Start");
                }
            var running = Scripts().Where(b => b.started).ToList();
            // Unlike Unity, which runs FixedUpdate zero or more times a frame by fixedDeltaTime,
            // it is also skipped for Step(0).
            if (Time.deltaTime > 0) Call(running, "FixedUpdate");
            // No LateUpdate is sent after Update, unlike Unity.
            Call(running, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && c.Ready()) c.Run();
            coroutines.RemoveAll(c => c.done);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
        }

        public static void SetFocus(bool focus) { Call(Scripts(), "OnApplicationFocus", focus); }

        public static void Reset() {
            foreach (var g in objects.ToList()) DestroyNow(g);
            objects.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            SceneManagement.SceneManager.Clear();
            Resources.cache.Clear();
            Input.Clear();
            Time.Clear();
            QuitRequested = false;
        }

        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed); }

        internal static List<MonoBehaviour> Scripts() {
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Call(List<MonoBehaviour> scripts, string message, object arg = null) {
            foreach (var b in scripts)
                if (b.isActiveAndEnabled && !b.destroyed) Send(b, message, arg);
        }

        internal static void Wake(MonoBehaviour b) {
            if (!b.awoken) {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Send(object target, string message, object arg = null) {
            var key = (target.GetType(), message, arg != null);
            if (!methods.TryGetValue(key, out var m)) {
                for (var t = key.Item1; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= (arg != null ? 1 : 0));
                methods[key] = m;
            }
            if (m == null) return;
            try {
                var result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void DestroyNow(Object o) {
            if (o.destroyed) return;
            if (o is GameObject go) {
                var all = go.Hierarchy().ToList();
                foreach (var b in all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()))
                    if (b.awoken && b.enabled) Send(b, "OnDisable");
                foreach (var b in all.SelectMany(g => g.components.OfType<MonoBehaviour>())) {
                    if (b.awoken) Send(b, "OnDestroy");
                    b.StopAllCoroutines();
                }
                go.transform.Detach();
                foreach (var g in all) {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
            } else if (o is Component c && !(c is Transform)) {
                if (c is MonoBehaviour b) {
                    if (b.awoken && b.isActiveAndEnabled) Send(b, "OnDisable");
                    if (b.awoken) Send(b, "OnDestroy");
                    b.StopAllCoroutines();
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            } else {
                Send(o, "OnDisable");
                Send(o, "OnDestroy");
                o.destroyed = true;
            }
        }
    }

    public class Time {
        internal static double now, unscaledNow;
        public static float time { get { return (float)now; } }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds) {
            frameCount++;
            unscaledNow += seconds;
            // Unity caps deltaTime at Time.maximumDeltaTime, but here a long Step passes its full
            // length, scaled.
            deltaTime = seconds * timeScale;
            now += deltaTime;
        }

        internal static void Clear() {
            now = unscaledNow = 0;
            deltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Only these keys exist, numbered from 0 in order, so their integer values differ from Unity's
    /// KeyCode (where Space is 32, for example).
    /// </summary>
    public enum KeyCode {
        None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static int touchCount { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; }
        /// <summary>
        /// Only keys set through SetKey count here; Unity's anyKey also counts mouse buttons.
        /// </summary>
        public static bool anyKey { get { return held.Count > 0; } }

        // Down (or up) for the next frame when the key's state changes.
        public static void SetKey(KeyCode key, bool pressed) {
            if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        // A button is named after its key.
        public static bool GetButtonUp(string buttonName) { return Enum.TryParse(buttonName, out KeyCode k) && GetKeyUp(k); }

        internal static void EndFrame() {
            down.Clear();
            up.Clear();
        }

        internal static void Clear() {
            held.Clear();
            EndFrame();
            touchCount = 0;
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }

    /// <summary>
    /// These members are numbered from 0 in order, unlike Unity's RuntimePlatform values.
    /// </summary>
    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

    public class Application {
        static string _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");

        public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath {
            get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            set { _persistentDataPath = value; }
        }

        /// <summary>
        /// Nothing closes and no OnApplicationQuit is sent, unlike Unity's player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// Nothing is opened; the address is only logged.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public sealed class Screen {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public class Debug {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
    }
}
