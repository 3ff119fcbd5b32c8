// Stand-in for UnityEngine.GameObject and UnityEngine.Component (engine not available): a GameObject holds its components
// (a Transform first); AddComponent/GetComponent(s)(InChildren/InParent) work on types and interfaces; SetActive drives
// Awake/OnEnable/OnDisable through PlayerLoopDriver; Find searches the live scene objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        /// <summary>While above zero, new GameObjects are assets (prefab templates): no lifecycle, not in the scene.</summary>
        internal static int s_BuildingAsset;
        /// <summary>While above zero, lifecycle calls wait (trees being copied); the caller refreshes afterwards.</summary>
        internal static int s_Suspended;

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsAsset;
        private Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = s_BuildingAsset > 0;
            if (!m_IsAsset) s_All.Add(this);
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool isStatic { get; set; }
        private string m_Tag = "Untagged";
        /// <summary>
        /// Any string is accepted here, with null or empty turned into "Untagged". Unity accepts
        /// only tags defined in the project's tag list and reports an error for any other.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined simply gives false here.
        /// Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) { return m_Tag == t; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            PlayerLoopDriver.Refresh(this);
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add " + type + " to " + name);
                return null;
            }
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return MakeRectTransform();
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            PlayerLoopDriver.Added(c);
            return c;
        }
        private RectTransform MakeRectTransform()
        {
            RectTransform rt = m_Transform as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.m_GameObject = this;
            m_Transform.MoveTo(rt);
            m_Components[0] = rt;
            m_Transform = rt;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }
        public Component[] GetComponents(Type type)
        {
            List<Component> l = new List<Component>();
            Collect(type, l);
            return l.ToArray();
        }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        private void Collect(Type type, List<Component> into)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) into.Add(c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            CollectInChildren(type, includeInactive, l);
            return l.ToArray();
        }
        private void CollectInChildren(Type type, bool includeInactive, List<Component> into)
        {
            if (!includeInactive && !activeInHierarchy) return;
            Collect(type, into);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.gameObject.CollectInChildren(type, includeInactive, into);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Cast<T>(GetComponentsInParent(typeof(T), includeInactive)); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.Collect(type, l);
            return l.ToArray();
        }

        internal static T[] Cast<T>(Component[] found)
        {
            T[] r = new T[found.Length];
            for (int i = 0; i < found.Length; i++) r[i] = (T)(object)found[i];
            return r;
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour) any |= PlayerLoopDriver.Send((MonoBehaviour)c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored, so nothing is logged when no behaviour receives the
            // message. Unity logs an error in that case under RequireReceiver.
            foreach (Component c in GetComponentsInChildren(typeof(MonoBehaviour)))
                PlayerLoopDriver.Send((MonoBehaviour)c, methodName, value);
        }

        // ---- finding ----
        /// <summary>An active GameObject by name, or by path "A/B" or "/Root/B".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                foreach (GameObject go in s_All.ToArray())
                {
                    if (go.m_Transform.parent != null && name[0] == '/') continue;
                    if (go.name != first || !go.activeInHierarchy) continue;
                    Transform t = cut < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(cut + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in s_All.ToArray())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, whereas Unity throws for a tag that is
            // not defined.
            return s_All.FindAll(go => go.m_Tag == tag && go.activeInHierarchy).ToArray();
        }

        // ---- copying and destruction ----
        internal static GameObject CloneTree(GameObject source, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_Suspended++;
            GameObject copy;
            try
            {
                copy = CopyNode(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
                if (parent != null) copy.m_Transform.SetParent(parent, worldPositionStays);
            }
            finally { s_Suspended--; }
            PlayerLoopDriver.Refresh(copy);
            return copy;
        }
        private static GameObject CopyNode(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer; go.m_Tag = src.m_Tag; go.isStatic = src.isStatic;
            go.m_Transform.CopyLocal(src.m_Transform);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.m_GameObject = go;
                go.m_Components.Add(k);
                map[c] = k;
                PlayerLoopDriver.Added(k);
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CopyNode(child.gameObject, map);
                cc.m_Transform.SetParent(go.m_Transform, false);
            }
            return go;
        }
        /// <summary>Copies what a prefab would hold: the serialized fields of project scripts, all state of engine components
        /// (not lifecycle state). References into the copied tree point at the copies; arrays and lists are copied; UnityEvents
        /// stay the new component's own (listeners added at run time are not copied, as in the engine).</summary>
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields of project scripts are copied too. Unity's serializer skips
                    // readonly fields, so after Instantiate they keep the value the new object's
                    // constructor gave them.
                    if (!engine && (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))) continue;
                    object v = f.GetValue(src);
                    // Persistent listeners set up on the source event are skipped as well, so the
                    // copy keeps whatever its own constructor put there. Unity's Instantiate
                    // copies an event's serialized persistent calls.
                    if (v is Events.UnityEventBase) continue;
                    f.SetValue(dst, CopyValue(v, map, !engine));
                }
            }
        }
        /// <summary>A serialized data object inside a script is its copy's own, its references into the tree pointing at the
        /// copies, as the engine copies inline data.</summary>
        private static object CopyData(object v, Dictionary<Object, Object> map, int depth)
        {
            object copy = s_Clone.Invoke(v, null);
            if (depth > 8) return copy;
            for (Type t = copy.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        f.SetValue(copy, CopyValue(f.GetValue(copy), map, true, depth + 1));
            return copy;
        }
        private static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static object CopyValue(object v, Dictionary<Object, Object> map, bool cloneData, int depth = 0)
        {
            Object o = v as Object;
            Object m;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out m) ? m : o;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            System.Collections.IList list = v as System.Collections.IList;
            if (list != null && (v is Array || (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))))
            {
                System.Collections.IList copy = v is Array ? (System.Collections.IList)((Array)v).Clone() : (System.Collections.IList)Activator.CreateInstance(v.GetType(), v);
                for (int i = 0; i < copy.Count; i++)
                    if (copy[i] is Object && map.TryGetValue((Object)copy[i], out m)) copy[i] = m;
                    else if (cloneData && copy[i] != null && !(copy[i] is Object) && !(copy[i] is string) && !copy[i].GetType().IsValueType && copy[i].GetType().IsSerializable) copy[i] = CopyData(copy[i], map, depth);
                return copy;
            }
            if (!cloneData && v is System.Collections.IDictionary && v.GetType().IsGenericType) return Activator.CreateInstance(v.GetType(), v); // an engine component's own table
            return cloneData && v.GetType().IsSerializable ? CopyData(v, map, depth) : v;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            m_ActiveSelf = false;
            PlayerLoopDriver.Refresh(this);
            for (int i = m_Components.Count - 1; i >= 0; i--) m_Components[i].DestroyComponent();
            if (m_Transform.parent != null) m_Transform.parent.m_Children.Remove(m_Transform);
            m_Transform.m_Parent = null;
            m_Destroyed = true;
            s_All.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }

        internal virtual void DestroyComponent()
        {
            if (m_Destroyed) return;
            PlayerLoopDriver.Removing(this);
            m_Destroyed = true;
            if (m_GameObject != null) m_GameObject.m_Components.Remove(this);
        }
        internal override void DestroyNow()
        {
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            DestroyComponent();
        }
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) PlayerLoopDriver.Refresh(m_GameObject, false);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
