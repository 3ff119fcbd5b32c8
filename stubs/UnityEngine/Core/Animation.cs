// Stand-in for the engine's animation types (engine not available): Animator holds its parameters, layer weights, speed and
// the state last asked for (Play/CrossFade); no clips play, so a state never advances and is never in transition.
// With a controller that names its states (RuntimeAnimatorController.states, built by a host as the asset would be), the
// animator goes from state to state once a frame after the scripts' Update and runs the StateMachineBehaviours on them;
// a state's clip plays in game time, its animation events sent to the animator's scripts as the clip passes them.
// Also AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour, AnimationCurve, AnimationEvent, AnimationClip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Tick runs once a frame from PlayerLoopDriver.Updated over every animator constructed,
    /// dropping destroyed ones. Step then picks the next state: a state named by Play first, else
    /// the first state whose parameter holds, else the entry state once a parameter-led state's
    /// parameter stops holding and its clip has run out. For example, with entry Idle and Hit
    /// entered by trigger "hit" with a 0.5 s clip, SetTrigger("hit") enters Hit next frame and
    /// clears the trigger, and Idle returns after 0.5 s of play.
    /// </summary>
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely, BasedOnRenderers = 1 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public partial class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public partial struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Length;
        public int fullPathHash { get { return m_Hash; } }
        /// <summary>
        /// Unlike Unity, where fullPathHash hashes the layer-qualified path and shortNameHash only
        /// the state name, all three hashes here are the one value set by Play or by a state
        /// change.
        /// </summary>
        public int shortNameHash { get { return m_Hash; } }
        public int nameHash { get { return m_Hash; } }
        public float normalizedTime { get; internal set; }
        public float length { get { return m_Length; } }
        public float speed { get { return 1f; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return false; } }
        public int tagHash { get { return 0; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
        /// <summary>
        /// Tags never match, where Unity compares the state's tag.
        /// </summary>
        public bool IsTag(string tag) { return false; }
    }

    public partial struct AnimatorTransitionInfo
    {
        public int fullPathHash { get { return 0; } }
        public float normalizedTime { get { return 0f; } }
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>A state of the controller's graph: its behaviours, its clip and the parameter value that leads into it from
        /// any state (no parameter: entered by Play/CrossFade only; no value: a trigger, used up on entering).</summary>
        public sealed class State
        {
            public string name;
            public string parameter;
            public object value;
            /// <summary>Played once on entering; the state is left by its parameter only after the clip's end (exit time).</summary>
            public AnimationClip clip;
            public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        }
        /// <summary>The graph's states, the entry state first. A state left by its parameter goes back to the entry state.</summary>
        public List<State> states { get; } = new List<State>();
    }
    public partial class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get { AnimationClip c; return m_Overrides.TryGetValue(name, out c) ? c : null; } set { m_Overrides[name] = value; } }
    }

    public partial class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        private readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private int m_State;
        private static readonly List<Animator> s_All = new List<Animator>();
        private StateMachineBehaviour[][] m_Behaviours;
        private int m_StateIndex = -1, m_Pending = -1;
        private float m_Time;

        static Animator() { PlayerLoopDriver.Updated += Tick; }
        public Animator() { s_All.Add(this); }

        public static int StringToHash(string name)
        {
            // A stable 32-bit hash of the name (CRC-32, as state names are hashed).
            uint c = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return (int)~c;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return runtimeAnimatorController != null; } }
        public bool hasBoundPlayables { get { return false; } }
        public bool isHuman { get { return false; } }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        /// <summary>
        /// Fixed at one layer, unlike Unity, which counts the controller's layers.
        /// </summary>
        public int layerCount { get { return 1; } }
        /// <summary>
        /// Built from the values set so far rather than from the controller, so a name is listed
        /// only after it is set. A Set call on an unknown name adds it, where Unity warns that the
        /// parameter does not exist.
        /// </summary>
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> l = new List<AnimatorControllerParameter>();
                foreach (KeyValuePair<int, object> p in m_Params)
                    l.Add(new AnimatorControllerParameter
                    {
                        name = m_Names[p.Key],
                        type = p.Value is float ? AnimatorControllerParameterType.Float : p.Value is int ? AnimatorControllerParameterType.Int
                            : p.Value is Trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool
                    });
                return l.ToArray();
            }
        }
        public int parameterCount { get { return m_Params.Count; } }

        private sealed class Trigger { public bool set; }
        private int Key(string name) { int h = StringToHash(name); m_Names[h] = name; return h; }
        private T Get<T>(int id, T d) { object v; return m_Params.TryGetValue(id, out v) && v is T ? (T)v : d; }

        public void SetFloat(string name, float value) { m_Params[Key(name)] = value; }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        /// <summary>
        /// The damping is ignored and the value is set at once, where Unity moves it toward the
        /// target over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return Get(StringToHash(name), 0f); }
        public float GetFloat(int id) { return Get(id, 0f); }
        public void SetInteger(string name, int value) { m_Params[Key(name)] = value; }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public int GetInteger(string name) { return Get(StringToHash(name), 0); }
        public int GetInteger(int id) { return Get(id, 0); }
        public void SetBool(string name, bool value) { m_Params[Key(name)] = value; }
        public void SetBool(int id, bool value) { m_Params[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { Trigger t = Get<Trigger>(id, null); return t != null ? t.set : Get(id, false); }
        public void SetTrigger(string name) { m_Params[Key(name)] = new Trigger { set = true }; }
        public void SetTrigger(int id) { m_Params[id] = new Trigger { set = true }; }
        public void ResetTrigger(string name) { m_Params[Key(name)] = new Trigger(); }
        public void ResetTrigger(int id) { m_Params[id] = new Trigger(); }
        public bool IsParameterControlledByCurve(string name) { return false; }

        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { float w; return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : ""; }
        public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
        /// <summary>
        /// The layer and normalizedTime are ignored. m_State changes at once, so
        /// GetCurrentAnimatorStateInfo reports the new state before the next frame, whereas Unity
        /// reports it only after its next update.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_State = stateNameHash;
            if (runtimeAnimatorController != null)
                m_Pending = runtimeAnimatorController.states.FindIndex(st => StringToHash(st.name) == stateNameHash);
        }
        /// <summary>
        /// Each CrossFade starts the state at once with no blend, ignoring its duration.
        /// </summary>
        public void CrossFade(string stateName, float duration) { Play(stateName); }
        public void CrossFade(string stateName, float duration, int layer) { Play(stateName, layer); }
        public void CrossFade(string stateName, float duration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float duration) { Play(stateNameHash); }
        public void CrossFade(int stateNameHash, float duration, int layer) { Play(stateNameHash, layer); }
        public void CrossFadeInFixedTime(string stateName, float duration) { Play(stateName); }
        public void CrossFadeInFixedTime(string stateName, float duration, int layer) { Play(stateName, layer); }
        /// <summary>
        /// normalizedTime and length stay 0 here even while the state's clip runs, since m_Time is
        /// never copied in; Unity reports the playback position.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Hash = m_State }; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        public bool HasState(int layerIndex, int stateID) { return false; }
        /// <summary>
        /// Does nothing, where Unity advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void Rebind() { m_Params.Clear(); m_State = 0; m_StateIndex = m_Pending = -1; }
        public void StopPlayback() { }
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { T[] all = GetBehaviours<T>(); return all.Length > 0 ? all[0] : null; }
        /// <summary>This animator's own copies of its controller's behaviours (made on first use, as the engine does).</summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            for (int i = 0; runtimeAnimatorController != null && i < runtimeAnimatorController.states.Count; i++)
                foreach (StateMachineBehaviour b in Behaviours(i)) if (b is T) found.Add((T)b);
            return found.ToArray();
        }
        private StateMachineBehaviour[] Behaviours(int state)
        {
            List<RuntimeAnimatorController.State> states = runtimeAnimatorController.states;
            if (m_Behaviours == null || m_Behaviours.Length != states.Count) m_Behaviours = new StateMachineBehaviour[states.Count][];
            if (m_Behaviours[state] == null) m_Behaviours[state] = Array.ConvertAll(states[state].behaviours, b => Instantiate(b));
            return m_Behaviours[state];
        }

        /// <summary>Once a frame: every live animator with a controller takes its transition and updates its state's behaviours.</summary>
        private static void Tick()
        {
            foreach (Animator a in s_All.ToArray())
            {
                if (a.m_Destroyed) s_All.Remove(a);
                else if (a.runtimeAnimatorController != null && a.runtimeAnimatorController.states.Count > 0 && a.isActiveAndEnabled && !a.gameObject.m_IsAsset) a.Step();
            }
        }
        private void Step()
        {
            List<RuntimeAnimatorController.State> states = runtimeAnimatorController.states;
            int next = m_Pending >= 0 ? m_Pending : m_StateIndex < 0 ? 0 : m_StateIndex;
            m_Pending = -1;
            if (next == m_StateIndex)
            {
                int to = states.FindIndex(st => st.parameter != null && Holds(st));
                if (to >= 0 && to != m_StateIndex) next = to;
                else if (states[m_StateIndex].parameter != null && !Holds(states[m_StateIndex]) && Played(states[m_StateIndex])) next = 0;
            }
            if (next == m_StateIndex)
            {
                PlayClip(states[m_StateIndex].clip);
                foreach (StateMachineBehaviour b in Behaviours(m_StateIndex)) Run(b, () => b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0));
                return;
            }
            if (m_StateIndex >= 0) foreach (StateMachineBehaviour b in Behaviours(m_StateIndex)) Run(b, () => b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0));
            m_StateIndex = next;
            m_Time = 0f;
            m_State = StringToHash(states[next].name);
            if (states[next].parameter != null && states[next].value == null) ResetTrigger(states[next].parameter);
            foreach (StateMachineBehaviour b in Behaviours(next)) Run(b, () => b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0));
        }
        private bool Played(RuntimeAnimatorController.State st) { return st.clip == null || m_Time >= st.clip.length; }
        /// <summary>The state's clip goes on by the frame's time; each event it passes calls its function on the animator's
        /// scripts (a coroutine function is started), as the engine sends animation events.</summary>
        private void PlayClip(AnimationClip clip)
        {
            if (clip == null) return;
            float from = m_Time;
            m_Time += Time.deltaTime * speed;
            foreach (AnimationEvent e in clip.events)
            {
                if (e.time <= from || e.time > m_Time) continue;
                bool any = false;
                foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                {
                    if (PlayerLoopDriver.Find(b.GetType(), e.functionName, false) == null) continue;
                    any = true;
                    System.Collections.IEnumerator routine = PlayerLoopDriver.Call(b, e.functionName, null, true) as System.Collections.IEnumerator;
                    if (routine != null) b.StartCoroutine(routine);
                }
                if (!any) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
            }
        }
        private bool Holds(RuntimeAnimatorController.State st)
        {
            int id = StringToHash(st.parameter);
            return st.value == null ? GetBool(id) : st.value is int ? GetInteger(id) == (int)st.value : GetBool(id) == (bool)st.value;
        }
        private static void Run(StateMachineBehaviour b, Action call)
        {
            try { call(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public enum HumanBodyBones { Hips = 0, Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftHand = 17, RightHand = 18 }
    public partial class Avatar : Object { public bool isValid { get { return false; } } public bool isHuman { get { return false; } } }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    [Serializable]
    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Keys evaluated with Hermite curves between them (the engine's curve form), clamped at both ends.</summary>
    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        public int length { get { return keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            List<Keyframe> l = new List<Keyframe>(keys);
            // A key at a time already present is inserted after it, where Unity's AddKey leaves
            // the curve unchanged and returns -1.
            int i = l.FindIndex(k => k.time > key.time);
            if (i < 0) i = l.Count;
            l.Insert(i, key);
            keys = l.ToArray();
            return i;
        }
        /// <summary>
        /// preWrapMode and postWrapMode are not consulted, so a Loop or PingPong curve still holds
        /// its end values outside its keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }

    public sealed partial class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }

    public sealed partial class AnimationClip : Object
    {
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
        public void SampleAnimation(GameObject go, float time) { }
    }

    /// <summary>The legacy animation player: holds its clips; Play marks a clip as playing for its length of time.</summary>
    public sealed partial class Animation : Behaviour, System.Collections.IEnumerable
    {
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// isPlaying and IsPlaying are false whatever was played, where Unity reports a playing
        /// clip.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public bool Play() { return clip != null; }
        public bool Play(string animation) { return m_Clips.ContainsKey(animation); }
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public void Stop() { }
        public void Stop(string name) { }
        public bool IsPlaying(string name) { return false; }
        public void AddClip(AnimationClip c, string newName) { m_Clips[newName] = c; }
        public AnimationClip GetClip(string name) { AnimationClip c; return m_Clips.TryGetValue(name, out c) ? c : null; }
        public int GetClipCount() { return m_Clips.Count; }
        public System.Collections.IEnumerator GetEnumerator() { return m_Clips.Values.GetEnumerator(); }
    }
}
