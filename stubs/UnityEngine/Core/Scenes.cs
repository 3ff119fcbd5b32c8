// Stand-in for the engine's scene loading (Application.LoadLevel(Async), SceneManager) (engine not available). Scenes are
// not written: the host fills SceneTable with a build action per scene name. A load (next frame) destroys every root not
// marked DontDestroyOnLoad and runs the named scene's build action; an unknown scene is an empty scene (logged).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class SceneTable
    {
        internal static readonly List<string> s_Names = new List<string>();
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>();

        /// <summary>Names a scene and how to build it (its build index is the order of registration).</summary>
        public static void Register(string sceneName, Action build)
        {
            if (!s_Names.Contains(sceneName)) s_Names.Add(sceneName);
            s_Scenes[sceneName] = build;
        }
        /// <summary>A prefab Resources.Load finds at this path (without extension); built once, as an asset.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { s_Prefabs[path] = build; }

        /// <summary>For build actions: a root GameObject with these components, their serialized fields given placeholders
        /// (PlaceholderFill) before Awake runs.</summary>
        public static GameObject Spawn(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            foreach (Type t in components) go.AddComponent(t);
            foreach (Component c in go.GetComponents<Component>()) PlaceholderFill.Fill(c);
            go.SetActive(true);
            return go;
        }
    }

    internal static partial class SceneLoader
    {
        private sealed class Request { public string name; public AsyncOperation op; }
        private static readonly List<Request> s_Pending = new List<Request>();
        internal static string s_Current = "";

        internal static AsyncOperation Load(string name, bool async)
        {
            Request r = new Request { name = name, op = new AsyncOperation() };
            s_Pending.Add(r);
            return r.op;
        }
        internal static void Clear() { s_Pending.Clear(); s_Current = ""; }
        internal static string NameOf(int index)
        {
            return index >= 0 && index < SceneTable.s_Names.Count ? SceneTable.s_Names[index] : "#" + index;
        }
        internal static void ApplyPending()
        {
            while (s_Pending.Count > 0)
            {
                Request r = s_Pending[0];
                if (!r.op.allowSceneActivation) { r.op.m_Progress = 0.9f; return; }
                s_Pending.RemoveAt(0);
                foreach (GameObject go in GameObject.s_All.ToArray())
                    if (go.transform.parent == null && !go.m_DontDestroyOnLoad) go.DestroyNow();
                s_Current = r.name;
                PlayerLoopDriver.s_LevelLoadTime = Time.time;
                Action build;
                if (SceneTable.s_Scenes.TryGetValue(r.name, out build))
                {
                    try { build(); } catch (Exception e) { Debug.LogException(e); }
                }
                else Debug.LogWarning("Scene '" + r.name + "' is not in the scene table: loaded as an empty scene.");
                try { r.op.Finish(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static partial class Application
    {
        public static string loadedLevelName { get { return SceneLoader.s_Current; } }
        public static int loadedLevel { get { return SceneTable.s_Names.IndexOf(SceneLoader.s_Current); } }
        public static int levelCount { get { return SceneTable.s_Names.Count; } }
        public static bool isLoadingLevel { get { return false; } }
        public static void LoadLevel(string name) { SceneLoader.Load(name, false); }
        public static void LoadLevel(int index) { SceneLoader.Load(SceneLoader.NameOf(index), false); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneLoader.Load(name, true); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneLoader.Load(SceneLoader.NameOf(index), true); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        public int buildIndex { get { return SceneTable.s_Names.IndexOf(m_Name); } }
        public bool isLoaded { get { return m_Name == SceneLoader.s_Current; } }
        public bool IsValid() { return m_Name != null; }
    }

    public static partial class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { m_Name = SceneLoader.s_Current }; }
        public static void LoadScene(string sceneName) { SceneLoader.Load(sceneName, false); }
        public static void LoadScene(int sceneBuildIndex) { SceneLoader.Load(SceneLoader.NameOf(sceneBuildIndex), false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return SceneLoader.Load(sceneName, true); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return SceneLoader.Load(SceneLoader.NameOf(sceneBuildIndex), true); }
    }
}
