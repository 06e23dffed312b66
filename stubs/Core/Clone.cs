// Stand-in for the Unity engine: Instantiate's copying of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    // Copies the hierarchy with its components: the engine's own components in full, scripts' serialized
    // fields (public or [SerializeField]) deeply for lists, arrays and [Serializable] values; references to
    // objects inside the copied hierarchy are pointed at their copies. Clones wake after the copy is complete.
    static class Cloner {
        internal static Object Clone(Object original) {
            if (!(original is GameObject || original is Component)) {
                var copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            // Inside an outer Build, such as a scene builder, the clones' Awake waits for that
            // builder, whereas Unity runs Awake before Instantiate returns.
            Engine.Build(() => {
                clone = CloneTree(root, map);
                clone.name = root.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                clone.transform.localPosition = root.transform.position;
                clone.transform.localRotation = root.transform.rotation;
            });
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<object, object> map) {
            var c = new GameObject(g.name, g.transform.GetType());
            c.active = g.active;
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.localPosition = g.transform.localPosition;
            c.transform.localRotation = g.transform.localRotation;
            c.transform.localScale = g.transform.localScale;
            if (g.transform is RectTransform rt) ((RectTransform)c.transform).sizeDelta = rt.sizeDelta;
            foreach (var comp in g.components.Skip(1)) {
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                c.Attach(copy);
                map[comp] = copy;
            }
            foreach (Transform child in g.transform) CloneTree(child.gameObject, map).transform.SetParent(c.transform, false);
            return c;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (t.Assembly == typeof(Object).Assembly
                            || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized))
                        f.SetValue(to, CloneValue(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object CloneValue(object v, Dictionary<object, object> map) {
            if (v == null) return null;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            var t = v.GetType();
            if (v is Array a) {
                var array = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) array.SetValue(CloneValue(a.GetValue(i), map), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) list.Add(CloneValue(x, map));
                return list;
            }
            // A non-[Serializable] class, or a core-library collection such as a Dictionary, is
            // handed over as the same object; Unity does not serialize such fields, so its clone
            // keeps its own.
            if (v is Object || v is Delegate || t.IsPrimitive || t.IsEnum || !t.IsSerializable || t.Assembly == typeof(object).Assembly) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            // All fields are copied, including private and [NonSerialized] ones, and a value met
            // twice gives one shared copy; Unity copies only serialized fields and inlines each
            // reference.
            for (var bt = t; bt != null; bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CloneValue(f.GetValue(v), map));
            return copy;
        }
    }
}
