// Stand-in for the Unity engine: Resources (data files under Resources.Root), TextAsset and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
    public class TextAsset : Object {
        public string text { get; internal set; }
        public override string ToString() { return text; }
    }

    // <path>.json fills a ScriptableObject or [Serializable] class, <path>.txt/.json gives a TextAsset, and any
    // other asset type (Sprite, AudioClip...) is a blank one named after the path's last part. Assets are
    // loaded once; a missing data file gives null.
    public sealed class Resources {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) {
            var type = typeof(T);
            var file = Path.Combine(Root, path);
            if (!typeof(Object).IsAssignableFrom(type))
                return File.Exists(file + ".json") ? JsonUtility.FromJson<T>(File.ReadAllText(file + ".json")) : default;
            if (cache.TryGetValue((path, type), out var cached) && cached) return (T)(object)cached;
            Object asset;
            if (type == typeof(TextAsset)) {
                var found = new[] { ".txt", ".json" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (found == null) return default;
                asset = new TextAsset { text = File.ReadAllText(found) };
            } else if (typeof(ScriptableObject).IsAssignableFrom(type)) {
                if (!File.Exists(file + ".json")) return default;
                var so = ScriptableObject.Create(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                so.name = Path.GetFileName(path);
                ScriptableObject.Awaken(so);
                asset = so;
            } else {
                // Any other asset type gives a fresh blank object whether or not a file exists at
                // the path, so these loads never return null; Unity returns null when no asset is
                // found.
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = Path.GetFileName(path);
            cache[(path, type)] = asset;
            return (T)(object)asset;
        }

        public static T[] LoadAll<T>(string path) {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            // Only .json files are listed, so text assets stored as .txt and blank asset types are
            // not returned, unlike Unity's LoadAll, which returns every asset of the type in the
            // folder.
            return Directory.GetFiles(dir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load<T>(path + "/" + n)).Where(x => x != null).ToArray();
        }
    }

    // Public and [SerializeField] fields; nested [Serializable] classes, lists and arrays; enums read from
    // names or numbers and written as names. References to engine objects are neither read nor written.
    public static class JsonUtility {
        public static T FromJson<T>(string json) {
            object result = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, result);
            return (T)result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            using (var doc = JsonDocument.Parse(json)) Fill(objectToOverwrite, doc.RootElement);
        }

        public static string ToJson(object obj, bool prettyPrint = false) {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint })) Write(writer, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        internal static IEnumerable<FieldInfo> Fields(Type type) {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized)
                        yield return f;
        }

        static Type ListItem(Type t) {
            return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static void Fill(object target, JsonElement json) {
            foreach (var f in Fields(target.GetType())) {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (json.TryGetProperty(f.Name, out var value)) f.SetValue(target, Read(value, f.FieldType));
                else if (f.GetValue(target) == null && (f.FieldType == typeof(string) || ListItem(f.FieldType) != null))
                    f.SetValue(target, Read(default, f.FieldType));
            }
        }

        static object Read(JsonElement json, Type t) {
            var kind = json.ValueKind;
            if (t == typeof(string)) return kind == JsonValueKind.String ? json.GetString() : kind == JsonValueKind.Undefined ? "" : json.GetRawText();
            if (t.IsEnum) return kind == JsonValueKind.String ? Enum.Parse(t, json.GetString(), true) : Enum.ToObject(t, json.GetInt64());
            if (t == typeof(bool)) return kind == JsonValueKind.True || kind == JsonValueKind.Number && json.GetDouble() != 0;
            if (t.IsPrimitive) return Convert.ChangeType(json.GetDouble(), t, CultureInfo.InvariantCulture);
            var item = ListItem(t);
            if (item != null) {
                var items = kind == JsonValueKind.Array ? json.EnumerateArray().Select(e => Read(e, item)).ToList() : new List<object>();
                var list = t.IsArray ? (IList)Array.CreateInstance(item, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) {
                    if (t.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                return list;
            }
            if (kind != JsonValueKind.Object) return t.IsValueType ? Activator.CreateInstance(t) : null;
            var result = Activator.CreateInstance(t, true);
            Fill(result, json);
            return result;
        }

        static void Write(Utf8JsonWriter w, object value) {
            switch (value) {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                // Enums are written as their names, whereas Unity's JsonUtility writes the
                // underlying number.
                case Enum e: w.WriteStringValue(e.ToString()); break;
                case float f: w.WriteNumberValue(f); break;
                case double d: w.WriteNumberValue(d); break;
                case IList list:
                    w.WriteStartArray();
                    foreach (var x in list) Write(w, x);
                    w.WriteEndArray();
                    break;
                default:
                    if (value.GetType().IsPrimitive) {
                        w.WriteNumberValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                        break;
                    }
                    w.WriteStartObject();
                    foreach (var f in Fields(value.GetType()).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType))) {
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(value));
                    }
                    w.WriteEndObject();
                    break;
            }
        }
    }
}
