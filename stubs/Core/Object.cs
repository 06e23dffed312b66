// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        public virtual string name { get; set; }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        public static bool operator ==(Object x, Object y) {
            bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return exists != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives only the name, while Unity's Object.ToString appends the type in parentheses, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            var clone = Cloner.Clone(original);
            var t = clone is GameObject g ? g.transform : ((Component)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void Destroy(Object obj) { if (obj) Engine.toDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child is handled by marking its root object to be kept, whereas Unity warns and
            // keeps nothing when DontDestroyOnLoad is given a non-root object.
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.Live().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component {
        bool _enabled = true;
        internal bool awoken;
        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && go.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }
        public void StopAllCoroutines() {
            foreach (var c in Engine.coroutines.Where(c => c.owner == (object)this).ToList()) c.Stop();
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) {
            var so = Create(type);
            Awaken(so);
            return so;
        }
        internal static ScriptableObject Create(Type type) {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
        internal static void Awaken(ScriptableObject so) {
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep, prefab;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) {
            this.name = name;
            _transform = typeof(RectTransform).IsAssignableFrom(components.FirstOrDefault()) ? new RectTransform() : new Transform();
            Attach(_transform);
            Engine.objects.Add(this);
            foreach (var type in components.Where(t => t != _transform.GetType())) AddComponent(type);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get { return active && !prefab && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            var before = Hierarchy().Where(g => g.activeInHierarchy).ToList();
            active = value;
            if (value) {
                if (Engine.buildDepth == 0) foreach (var g in Hierarchy().Where(g => g.activeInHierarchy)) g.Wake();
            } else {
                foreach (var g in before) g.Sleep();
            }
        }

        internal IEnumerable<GameObject> Hierarchy() {
            yield return this;
            foreach (Transform child in _transform)
                foreach (var g in child.gameObject.Hierarchy()) yield return g;
        }

        internal void Wake() {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Wake(b);
        }

        void Sleep() {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) {
                if (b.awoken && b.enabled) Engine.Send(b, "OnDisable");
                b.StopAllCoroutines();
            }
        }

        internal void Attach(Component c) {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (_transform is RectTransform || type == typeof(Transform)) return _transform;
                var rt = new RectTransform();
                rt.Replace(_transform);
                components[0] = rt;
                rt.go = this;
                return _transform = rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy && Engine.buildDepth == 0) Engine.Wake(b);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) {
            results.Clear();
            results.AddRange(components.OfType<T>());
        }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public void SendMessage(string methodName, object value = null) {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, methodName, value);
        }

        public static GameObject Find(string name) {
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        int frame;
        double until;

        internal void Stop() {
            done = true;
            stack.Clear();
        }

        internal bool Ready() {
            if (Time.frameCount <= frame) return false;
            switch (wait) {
                case WaitForSeconds _: return Time.now + 1e-6 >= until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Run() {
            while (stack.Count > 0 && !done) {
                var e = stack.Peek();
                bool moved;
                try {
                    moved = e.MoveNext();
                } catch (Exception ex) {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (!moved) {
                    stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator inner) {
                    stack.Push(inner);
                    continue;
                }
                wait = e.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) until = Time.now + w.seconds;
                return;
            }
            done = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
