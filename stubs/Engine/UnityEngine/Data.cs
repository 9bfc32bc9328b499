// Stand-in for the Unity engine: data (PlayerPrefs file, JsonUtility via Newtonsoft.Json, Resources folder assets, TextAsset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public TextAsset(string text, string name) { this.text = text; this.name = name; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> i = new(); public Dictionary<string, float> f = new(); public Dictionary<string, string> s = new(); }
        static Store _store;
        // As the engine on Linux: a "prefs" file beside the save files, not a ".json" one that a save list would take in.
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");
        static Store Data => _store ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
        internal static void ResetCache() => _store = null;

        /// <summary>
        /// Each set rewrites the whole prefs file at once. Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { DeleteKey(key); Data.s[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Data.s.TryGetValue(key, out var v) ? v : defaultValue;
        static void DeleteKey(string key) { Data.i.Remove(key); Data.f.Remove(key); Data.s.Remove(key); }
        static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                UnityJson.Serializer.Serialize(w, obj);
            return sw.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return null;
            var o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var r = new JsonTextReader(new StringReader(json));
            UnityJson.Serializer.Populate(r, objectToOverwrite);
        }
    }

    internal static class UnityJson
    {
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        });

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Cloner.IsSerialized(f) && !list.Any(m => m.Name == f.Name)) list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var t = ((FieldInfo)member).FieldType;
                var item = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = AssetRef.Instance;
                else if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = AssetRef.Instance;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null) c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        class AssetRef : JsonConverter
        {
            internal static readonly AssetRef Instance = new AssetRef();
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                return token.Type == JTokenType.String ? Resources.LoadReference((string)token, objectType) : null;
            }
            /// <summary>
            /// An asset reference is written as its Resources path, or null when it wasn't loaded
            /// or registered through Resources. Unity's JsonUtility writes an instance ID instead.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(Resources.PathOf((Object)value));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static string Key(string path) => path.Replace('\\', '/').Trim('/');

        /// <summary>
        /// This isn't part of Unity's Resources: a prefab must be registered in code under a path
        /// before Load or LoadAll can return it.
        /// </summary>
        public static void RegisterPrefab(string path, GameObject prefab) => _prefabs[Key(path)] = prefab;
        internal static void ResetCache() => _cache.Clear();
        internal static string PathOf(Object o) =>
            o == null ? null : _cache.FirstOrDefault(p => p.Value == (object)o).Key ?? _prefabs.FirstOrDefault(p => p.Value == (object)o).Key;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Key(path);
            if (_prefabs.TryGetValue(key, out var prefab))
            {
                if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            if (_cache.TryGetValue(key, out var cached)) return systemTypeInstance.IsInstanceOfType(cached) ? cached : null;
            var file = FindFile(key);
            return file == null ? null : LoadFile(key, file, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Key(path);
            var result = new List<Object>();
            var dir = Path.Combine(Root, key);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta")) continue;
                    var k = Key(Path.GetRelativePath(Root, f));
                    k = k.Substring(0, k.Length - Path.GetExtension(f).Length);
                    var o = _cache.TryGetValue(k, out var c) ? c : LoadFile(k, f, systemTypeInstance);
                    if (systemTypeInstance.IsInstanceOfType(o)) result.Add(o);
                }
            foreach (var p in _prefabs.OrderBy(p => p.Key, StringComparer.Ordinal))
                if ((key.Length == 0 || p.Key.StartsWith(key + "/")) && systemTypeInstance.IsInstanceOfType(p.Value)) result.Add(p.Value);
            return result.ToArray();
        }

        internal static Object LoadReference(string path, Type type)
        {
            var o = Load(path, type);
            if (o != null || typeof(GameObject) == type || typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return o;
            var key = Key(path);
            try { o = (Object)Activator.CreateInstance(type, true); } catch (MissingMethodException) { return null; }
            o.name = key.Substring(key.LastIndexOf('/') + 1);
            return _cache[key] = o;
        }

        static string FindFile(string key)
        {
            if (!Directory.Exists(Root)) return null;
            var dir = Path.GetDirectoryName(Path.Combine(Root, key));
            var name = Path.GetFileName(key);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        static Object LoadFile(string key, string file, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            var ext = Path.GetExtension(file).ToLowerInvariant();
            // Every file except .json becomes a TextAsset, whatever type was asked for. Unity
            // imports images, audio and similar files as their own asset types.
            if (ext != ".json") return _cache[key] = new TextAsset(File.ReadAllText(file), name);
            // A .json file stands for a ScriptableObject asset. If its "type" string names a class
            // assignable to the requested type, that class is used. The asset is cached before its
            // fields are filled, then Awake and OnEnable run. Unity loads such assets from
            // imported .asset files instead.
            var json = JObject.Parse(File.ReadAllText(file));
            var assetType = typeof(ScriptableObject).IsAssignableFrom(type) ? type : typeof(ScriptableObject);
            if (json["type"]?.Type == JTokenType.String && FindType((string)json["type"]) is Type named && assetType.IsAssignableFrom(named)) assetType = named;
            if (assetType.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(assetType)) return null;
            var so = ScriptableObject.Create(assetType, false);
            so.name = name;
            _cache[key] = so;
            using (var r = json.CreateReader()) UnityJson.Serializer.Populate(r, so);
            EngineLoop.Call(so, "Awake");
            EngineLoop.Call(so, "OnEnable");
            return so;
        }

        static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } });
            var candidates = all.Where(x => x.FullName == name || x.Name == name).ToList();
            t = candidates.FirstOrDefault(x => x.Namespace == "SpaceCraft") ?? candidates.FirstOrDefault();
            return _types[name] = t;
        }
    }
}
