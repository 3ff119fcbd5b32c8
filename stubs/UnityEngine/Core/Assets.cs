// Stand-in for the engine's assets: Resources, AssetBundle (+ requests), TextAsset, Texture/Texture2D, Sprite, Material,
// Shader, AudioClip, Caching, JsonUtility (engine not available).
// Resources.Load looks in the host's prefab table (SceneTable.RegisterPrefab), then in a folder (env UNITY_RESOURCES_DIR,
// default ./Resources, else the program's own Resources folder): a file there is a TextAsset, or JSON filled into the requested ScriptableObject type. Missing art
// (Sprite, Texture2D, AudioClip, Material, GameObject, components...) is a blank placeholder named after the path.
// AssetBundle format (plain data, no art): a UTF-8 JSON object {"assetName": content, ...}; a string content is a
// TextAsset's text; an object or array content is JSON filled into the requested ScriptableObject type (or a TextAsset
// holding that JSON); an object {"$base64": "..."} is a TextAsset holding those bytes. Asset names match whole, or by file
// name with or without extension, ignoring case. mainAsset is the entry named "mainAsset", else the first entry.
// Art asked of a bundle (GameObject, components, Sprite, Texture, Material, AudioClip...) is taken like Resources.Load by
// asset name (host prefab table, else a blank placeholder); data that is not in the bundle is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>JSON as the engine's serializer sees a class: public fields and [SerializeField] private ones.</summary>
    internal sealed class SerializedFieldResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new SerializedFieldResolver() };
        protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type type)
        {
            // The base list also holds public properties, which Newtonsoft serializes but Unity's
            // serializer never does, so JsonUtility and asset loading here also read and write
            // properties.
            List<System.Reflection.MemberInfo> members = base.GetSerializableMembers(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.IsDefined(typeof(SerializeField), false) && !members.Contains(f)) members.Add(f);
            return members;
        }
        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            Newtonsoft.Json.Serialization.JsonProperty p = base.CreateProperty(member, memberSerialization);
            if (member.IsDefined(typeof(SerializeField), false)) p.Readable = p.Writable = true;
            return p;
        }
        // Unity calls ISerializationCallbackReceiver around (de)serialisation; so does this loader.
        protected override Newtonsoft.Json.Serialization.JsonContract CreateContract(Type objectType)
        {
            Newtonsoft.Json.Serialization.JsonContract c = base.CreateContract(objectType);
            if (!typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType)) return c;
            c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
            c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            return c;
        }
    }

    internal static partial class AssetLoader
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static string Folder
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
                if (!string.IsNullOrEmpty(d)) return d;
                return Directory.Exists("Resources") ? "Resources" : Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }
        internal static Object Load(string path, Type type)
        {
            type = type ?? typeof(Object);
            string key = path + "|" + type.FullName;
            Object o;
            if (s_Cache.TryGetValue(key, out o) && o != null) return o;
            o = Find(path, type);
            s_Cache[key] = o;
            return o;
        }
        private static Object Find(string path, Type type)
        {
            Func<GameObject> build;
            if (IsSceneType(type) && SceneTable.s_Prefabs.TryGetValue(path, out build))
                return AsType(Prefab(path, build), type);
            string file = FileFor(path);
            if (file != null) return FromText(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file), File.ReadAllBytes(file), type);
            return Placeholder(path, type);
        }
        internal static bool IsArt(Type t) { return t != typeof(Object) && t != typeof(TextAsset) && !typeof(ScriptableObject).IsAssignableFrom(t); }
        private static bool IsSceneType(Type t) { return t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }
        private static Object AsType(GameObject go, Type type)
        {
            return go == null || type == typeof(GameObject) || type == typeof(Object) ? go : (Object)go.GetComponent(type);
        }
        private static string FileFor(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            if (File.Exists(Path.Combine(dir, name))) return Path.Combine(dir, name);
            string[] hits = Directory.GetFiles(dir, name + ".*");
            return hits.Length > 0 ? hits[0] : null;
        }

        /// <summary>Builds a prefab from the host's table as an asset: no Awake until it is instantiated.</summary>
        internal static GameObject Prefab(string path, Func<GameObject> build)
        {
            GameObject go;
            GameObject.s_BuildingAsset++;
            try { go = build(); }
            catch (Exception e) { Debug.LogException(e); return null; }
            finally { GameObject.s_BuildingAsset--; }
            if (go == null) return null;
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) PlaceholderFill.Fill(c);
            return go;
        }

        /// <summary>A text asset as the requested type: TextAsset, JSON into a ScriptableObject, or a placeholder for art.</summary>
        internal static Object FromText(string name, string text, byte[] bytes, Type type)
        {
            if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                try { JsonConvert.PopulateObject(text, so, SerializedFieldResolver.Settings); }
                catch (JsonException e) { Debug.LogError("Asset '" + name + "' is not JSON for " + type.Name + ": " + e.Message); }
                o = so;
            }
            else if (type == typeof(Object) || type == typeof(TextAsset)) o = new TextAsset(text, bytes);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); o = t; }
            else o = Placeholder(name, type);
            if (o != null) o.name = name;
            return o;
        }

        /// <summary>A blank stand-in for missing art; data (TextAsset, ScriptableObject) that is missing stays null.</summary>
        internal static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            Object o;
            // Unity gives null for any missing asset, but here only TextAsset and ScriptableObject
            // types do, so a caller's null check never fires for missing art.
            if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            if (IsSceneType(type))
            {
                GameObject.s_BuildingAsset++;
                try { o = AsType(new GameObject(name, type == typeof(GameObject) || type == typeof(Object) ? Type.EmptyTypes : new[] { type }), type); }
                finally { GameObject.s_BuildingAsset--; }
                if (o is Component) foreach (Component c in ((Component)o).GetComponents<Component>()) PlaceholderFill.Fill(c);
                return o;
            }
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2);
            else if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            else o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }
    }

    public static partial class Resources
    {
        public static Object Load(string path) { return AssetLoader.Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) { return AssetLoader.Load(path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)AssetLoader.Load(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>Loads at once; the request reports done on the next frame, as the engine's does at the earliest.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { m_Asset = AssetLoader.Load(path, type) };
            PlayerLoopDriver.WhenDone(() => true, r.Finish);
            return r;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> all = new List<Object>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (string p in SceneTable.s_Prefabs.Keys)
                if (p.StartsWith(prefix, StringComparison.Ordinal) || p == path) all.Add(AssetLoader.Load(p, type));
            string dir = Path.Combine(AssetLoader.Folder, path);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir))
                    all.Add(AssetLoader.Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), type));
            all.RemoveAll(o => o == null);
            return all.ToArray();
        }
        /// <summary>
        /// Does nothing, unlike Unity, which frees the asset's memory; UnloadUnusedAssets below
        /// likewise finishes at once without freeing anything.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public partial class TextAsset : Object
    {
        private readonly string m_Text;
        private readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) : this(text, Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(string text, byte[] bytes) { m_Text = text ?? ""; m_Bytes = bytes; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return m_Text; }
    }

    public partial class AssetBundle : Object
    {
        private readonly JObject m_Data;
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        private AssetBundle(JObject data) { m_Data = data; }

        /// <summary>Reads a bundle file's bytes (the JSON format above); anything else is no bundle (null, logged).</summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            try
            {
                string text = Encoding.UTF8.GetString(binary ?? new byte[0]).TrimStart('\uFEFF');
                return new AssetBundle(JObject.Parse(text));
            }
            catch (JsonException) { Debug.LogError("AssetBundle: the data is not a valid bundle."); return null; }
        }
        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }
        /// <summary>
        /// The crc and offset arguments are ignored, so no checksum is checked and the whole file
        /// is read from its start, unlike Unity, which fails on a CRC mismatch and starts reading
        /// at the offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (!File.Exists(path)) { Debug.LogError("AssetBundle: unable to open archive file: " + path); return null; }
            AssetBundle b = LoadFromMemory(File.ReadAllBytes(path));
            if (b != null) b.name = Path.GetFileName(path);
            return b;
        }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return LoadFromMemoryAsync(binary, 0); }
        /// <summary>
        /// The bundle is read synchronously inside this call, with any error logged here before the
        /// request exists, unlike Unity, which loads in the background; only the request's
        /// completion waits a frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return Later(LoadFromMemory(binary, crc)); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return Later(LoadFromFile(path)); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return Later(LoadFromFile(path, crc)); }
        private static AssetBundleCreateRequest Later(AssetBundle b)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest { m_Bundle = b };
            PlayerLoopDriver.WhenDone(() => true, r.Finish);
            return r;
        }

        private string Key(string name)
        {
            if (name == null) return null;
            if (m_Data[name] != null) return name;
            string n = name.Replace('\\', '/');
            foreach (KeyValuePair<string, JToken> p in m_Data)
            {
                string k = p.Key.Replace('\\', '/');
                if (string.Equals(k, n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(k), Path.GetFileName(n), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(k), Path.GetFileNameWithoutExtension(n), StringComparison.OrdinalIgnoreCase))
                    return p.Key;
            }
            return null;
        }
        public bool Contains(string name) { return Key(name) != null; }
        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string, JToken> p in m_Data) names.Add(p.Key.ToLowerInvariant());
            return names.ToArray();
        }
        public Object mainAsset
        {
            get
            {
                if (m_Data["mainAsset"] != null) return LoadAsset("mainAsset", typeof(Object));
                foreach (KeyValuePair<string, JToken> p in m_Data) return LoadAsset(p.Key, typeof(Object));
                return null;
            }
        }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (AssetLoader.IsArt(type)) return AssetLoader.Load(name, type);
            string key = Key(name);
            if (key == null) return null;
            string cacheKey = key + "|" + type.FullName;
            Object o;
            if (m_Loaded.TryGetValue(cacheKey, out o)) return o;
            JToken token = m_Data[key];
            JToken b64 = token.Type == JTokenType.Object ? token["$base64"] : null;
            byte[] bytes = b64 != null ? Convert.FromBase64String((string)b64) : null;
            string text = bytes != null ? Encoding.UTF8.GetString(bytes) : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            o = AssetLoader.FromText(Path.GetFileNameWithoutExtension(key), text, bytes ?? Encoding.UTF8.GetBytes(text), type);
            m_Loaded[cacheKey] = o;
            return o;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object o = LoadAsset(name, type);
            return Request(o == null ? new Object[0] : new[] { o });
        }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o); }
        public Object[] LoadAllAssets(Type type)
        {
            List<Object> all = new List<Object>();
            foreach (KeyValuePair<string, JToken> p in m_Data) { Object o = LoadAsset(p.Key, type); if (o != null) all.Add(o); }
            return all.ToArray();
        }
        public AssetBundleRequest LoadAllAssetsAsync() { return Request(LoadAllAssets()); }
        public AssetBundleRequest LoadAllAssetsAsync(Type type) { return Request(LoadAllAssets(type)); }
        private static AssetBundleRequest Request(Object[] found)
        {
            AssetBundleRequest r = new AssetBundleRequest { m_All = found };
            PlayerLoopDriver.WhenDone(() => true, r.Finish);
            return r;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) if (o != null) Object.DestroyImmediate(o);
            m_Loaded.Clear();
            m_Destroyed = true;
        }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        internal Object[] m_All = new Object[0];
        public Object asset { get { return m_All.Length > 0 ? m_All[0] : null; } }
        public Object[] allAssets { get { return m_All; } }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    /// <summary>No download cache here: nothing is cached.</summary>
    public static partial class Caching
    {
        public static bool ready { get { return true; } }
        public static bool compressionEnabled { get; set; }
        public static long maximumAvailableDiskSpace { get; set; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
        public static bool CleanCache() { return true; }
        public static bool ClearCache() { return true; }
    }

    public static partial class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, SerializedFieldResolver.Settings);
        }
        /// <summary>
        /// Unlike Unity's JsonUtility, which rejects MonoBehaviour and ScriptableObject types in
        /// FromJson and does not handle top-level arrays or primitives, Newtonsoft here attempts
        /// any type.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, SerializedFieldResolver.Settings); }
        public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, SerializedFieldResolver.Settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, SerializedFieldResolver.Settings); }
    }
}
