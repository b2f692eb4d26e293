// Stand-in for the engine's player loop (engine not available here): frames, messages, coroutines, Invoke, destroys and scenes, driven by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class EngineLoop
    {
        // ---- settings and state the host and tests read or set ----
        public static bool AutoFill = true;             // running without scenes: Find/GetChild/GetComponent and serialized fields fill themselves
        public static bool Quiet;                       // drop Debug.Log lines (warnings and errors still print)
        public static string DeviceId = "standin-device-0001";
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage Language = SystemLanguage.English;
        public static bool QuitRequested;
        public static readonly List<Exception> LoggedExceptions = new List<Exception>();
        public static string ActiveScene { get; private set; }
        public static event Action AfterReset;         // stand-ins with their own queues (tweens, loads) clear them here

        internal static int s_Suspend;                  // > 0 while Instantiate builds a copy: no filling, no messages

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<DestroyEntry> s_DestroyQueue = new List<DestroyEntry>();
        static readonly List<Action<float, float>> s_Tickers = new List<Action<float, float>>();
        static readonly List<KeyValuePair<Action, int>> s_NextFrame = new List<KeyValuePair<Action, int>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static AsyncOperation s_PendingScene;
        static bool s_Dirty;

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due, Rate;
            public bool Cancelled;
        }

        sealed class DestroyEntry
        {
            public Object Target;
            public float Due;
        }

        // ---- public API ----

        public static void AddTicker(Action<float, float> tick) { s_Tickers.Add(tick); }

        // Runs the callback during the next frame (safe to call from another thread).
        public static void NextFrame(Action callback)
        {
            lock (s_NextFrame) s_NextFrame.Add(new KeyValuePair<Action, int>(callback, Time.frameCount));
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        // A GameObject outside the scene (a prefab to Instantiate): it gets no messages and FindObjectOfType skips it.
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        public static IEnumerable<GameObject> LiveObjects
        {
            get
            {
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && !go.IsAsset) yield return go;
            }
        }

        // Every live component of type T in the scene, inactive ones included.
        public static List<T> FindAll<T>() where T : class
        {
            List<T> list = new List<T>();
            foreach (Component c in FindAll(typeof(T), true)) list.Add(c as T);
            return list;
        }

        public static List<Component> FindAll(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.IsAsset) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // Runs frames of `step` seconds until `seconds` of game time have passed (or quit is requested).
        public static void Advance(float seconds, float step)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / step - 1e-4));
            for (int i = 0; i < n && !QuitRequested; i++) Frame(step);
        }

        public static void SendApplicationPause(bool paused)
        {
            object[] args = { paused };
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Messages.OnApplicationPause != null && b.m_Awoken && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                    Call(b, b.m_Messages.OnApplicationPause, args);
        }

        // Destroys everything (no callbacks) and resets time, quit flag and loop queues. Registered scenes, resources and tickers stay.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (Coroutine co in s_Coroutines) co.m_Done = true;
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            lock (s_NextFrame) s_NextFrame.Clear();
            s_Resources.Clear();
            s_PendingScene = null;
            ActiveScene = null;
            QuitRequested = false;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Language = SystemLanguage.English;
            lock (LoggedExceptions) LoggedExceptions.Clear();
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0f;
            Time.deltaTime = Time.unscaledDeltaTime = Time.smoothDeltaTime = 1f / 30f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            AfterReset?.Invoke();
        }

        // ---- the frame ----

        public static void Frame(float dt)
        {
            if (!(dt > 0f)) dt = 0.0001f;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            // smoothDeltaTime is simply this frame's deltaTime here, unlike Unity, which smooths
            // it over recent frames.
            Time.smoothDeltaTime = Time.deltaTime;
            Time.unscaledTime += dt;
            // realtimeSinceStartup advances by the simulated step rather than by wall-clock time
            // as in Unity, so it rises in step with unscaledTime.
            Time.realtimeSinceStartup += dt;
            Time.time += Time.deltaTime;

            StepScene();

            MonoBehaviour[] list = s_Behaviours.ToArray();
            foreach (MonoBehaviour b in list)
            {
                if (b.m_Started || !Runs(b)) continue;
                b.m_Started = true;
                if (b.m_Messages.Start == null) continue;
                if (Call(b, b.m_Messages.Start, null) is IEnumerator routine && !b.m_Destroyed)
                    StartCoroutine(b, routine, null);
            }
            RunMessage(list, m => m.Update);
            RunCoroutines(false);
            RunInvokes();
            foreach (Action<float, float> tick in s_Tickers.ToArray())
            {
                try { tick(Time.deltaTime, Time.unscaledDeltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
            RunNextFrame();
            list = s_Behaviours.ToArray();
            RunMessage(list, m => m.LateUpdate);
            // FixedUpdate runs exactly once per frame here, after LateUpdate and using the frame's
            // deltaTime. Unity instead calls it zero or more times per frame on a fixed timestep,
            // before Update.
            RunMessage(list, m => m.FixedUpdate);
            RunCoroutines(true);
            ProcessDestroys();
            if (s_Dirty)
            {
                s_Dirty = false;
                s_Objects.RemoveAll(g => g.m_Destroyed);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_Invokes.RemoveAll(e => e.Owner.m_Destroyed);
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.m_GameObject.activeInHierarchy;
        }

        static void RunMessage(MonoBehaviour[] list, Func<Messages, System.Reflection.MethodInfo> pick)
        {
            foreach (MonoBehaviour b in list)
            {
                System.Reflection.MethodInfo m = pick(b.m_Messages);
                if (m != null && b.m_Started && Runs(b)) Call(b, m, null);
            }
        }

        internal static object Call(MonoBehaviour b, System.Reflection.MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        static void RunNextFrame()
        {
            List<KeyValuePair<Action, int>> due;
            lock (s_NextFrame)
            {
                if (s_NextFrame.Count == 0) return;
                due = s_NextFrame.FindAll(e => e.Value < Time.frameCount);
                s_NextFrame.RemoveAll(e => e.Value < Time.frameCount);
            }
            foreach (KeyValuePair<Action, int> e in due)
            {
                try { e.Key(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        // ---- objects and components ----

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        // By reference: Unity's equality makes every destroyed object equal to every other.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static object Construct(Type type, GameObject owner)
        {
            Component.s_ConstructingOwner = owner;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = owner;
                return c;
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally { Component.s_ConstructingOwner = null; }
        }

        internal static bool CanAutoAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!CanAutoAdd(type)) throw new ArgumentException("AddComponent: " + type + " is not a concrete component type");
            Component c = (Component)Construct(type, go);
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                mb.m_Messages = Messages.For(type);
                s_Behaviours.Add(mb);
            }
            if (s_Suspend > 0) return c;
            if (AutoFill) Filler.Fill(c);
            if (c is MonoBehaviour b && go.activeInHierarchy) Awaken(b);
            return c;
        }

        internal static void Awaken(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b.m_Messages.Awake != null) Call(b, b.m_Messages.Awake, null);
            }
            if (!b.m_Destroyed && b.m_Enabled && !b.m_OnEnableCalled && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                if (b.m_Messages.OnEnable != null) Call(b, b.m_Messages.OnEnable, null);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            if (b.m_Messages.OnDisable != null) Call(b, b.m_Messages.OnDisable, null);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_Destroyed || go.m_ActiveSelf == value) return;
            go.m_ActiveSelf = value;
            Propagate(go);
        }

        internal static void HierarchyChanged(GameObject go) { if (!go.m_Destroyed) Propagate(go); }

        // Delivers Awake/OnEnable or OnDisable (and stops coroutines) down a hierarchy whose activity changed.
        internal static void Propagate(GameObject go)
        {
            if (s_Suspend > 0) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.m_Destroyed) continue;
                if (active) Awaken(b);
                else
                {
                    Disable(b);
                    StopAll(b);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Propagate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || b.m_Destroyed || !b.m_Awoken || b.m_GameObject is null) return;
            if (!b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Awaken(b);
            else Disable(b);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            s_DestroyQueue.Add(new DestroyEntry { Target = obj, Due = Time.time + t });
        }

        static void ProcessDestroys()
        {
            if (s_DestroyQueue.Count == 0) return;
            foreach (DestroyEntry e in s_DestroyQueue.ToArray())
            {
                if (e.Due > Time.time && !e.Target.m_Destroyed) continue;
                s_DestroyQueue.Remove(e);
                DestroyNow(e.Target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            s_Dirty = true;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b.m_Awoken && b.m_Messages.OnDestroy != null) Call(b, b.m_Messages.OnDestroy, null);
                }
                Kill(c);
                if (c.m_GameObject is not null) RemoveRef(c.m_GameObject.m_Components, c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go.m_Transform, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour b && !b.m_Destroyed) Disable(b);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour b && !b.m_Destroyed && b.m_Awoken && b.m_Messages.OnDestroy != null)
                        Call(b, b.m_Messages.OnDestroy, null);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components) Kill(c);
                g.m_Destroyed = true;
            }
            Transform t = go.m_Transform;
            if (t.m_Parent is not null) RemoveRef(t.m_Parent.m_Children, t);
            t.m_Parent = null;
        }

        static void CollectTree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform c in t.m_Children) CollectTree(c, list);
        }

        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour b) StopAll(b);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (owner.m_Destroyed || owner.m_GameObject is null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Method = method, m_Root = routine };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        static void StopAll(MonoBehaviour b)
        {
            foreach (Coroutine co in b.m_Coroutines) co.m_Done = true;
            b.m_Coroutines.Clear();
        }

        // Runs a coroutine until its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        StopCoroutine(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                co.m_ResumeFrame = Time.frameCount + 1;
                co.m_WakeTime = -1f;
                co.m_Until = null;
                co.m_WaitFor = null;
                co.m_WaitOp = null;
                co.m_EndOfFrame = false;
                switch (y)
                {
                    case WaitForSeconds w: co.m_WakeTime = Time.time + w.m_Seconds; return;
                    case WaitUntil u: co.m_Until = u.m_Predicate; return;
                    case WaitForEndOfFrame _: co.m_EndOfFrame = true; return;
                    case Coroutine c: co.m_WaitFor = c; return;
                    case AsyncOperation op: co.m_WaitOp = op; return;
                    case IEnumerator nested: co.m_Stack.Push(nested); continue;
                    // WaitForFixedUpdate resumes on the next frame, just like null. Unity resumes
                    // it after the next physics step.
                    default: return;    // null, WaitForFixedUpdate, anything else: the next frame
                }
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.m_EndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount < co.m_ResumeFrame) return false;
            if (co.m_WakeTime >= 0f) return Time.time >= co.m_WakeTime;
            if (co.m_WaitFor != null) return co.m_WaitFor.m_Done;
            if (co.m_WaitOp != null) return co.m_WaitOp.m_IsDone;
            if (co.m_Until != null)
            {
                try { return co.m_Until(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return false;
                }
            }
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            if (s_Coroutines.Count == 0) return;
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && Ready(co, endOfFrame)) Step(co);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, time), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) e.Cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            if (s_Invokes.Count == 0) return;
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (Time.time < e.Due) continue;
                if (e.Rate > 0f) e.Due += e.Rate;
                else e.Cancelled = true;
                try { Messages.CallByName(e.Owner, e.Method); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- scenes ----

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { m_SceneName = name };
            s_PendingScene = op;
            return op;
        }

        internal static void LoadSceneNow(string name)
        {
            s_PendingScene = null;
            LoadScene(name);
        }

        // Progress climbs to 0.9; once activation is allowed, a later frame swaps the scene.
        static void StepScene()
        {
            AsyncOperation op = s_PendingScene;
            if (op == null) return;
            // Load progress is simulated: each frame adds 0.3, capped at 0.9. Once progress is at
            // 0.9 and allowSceneActivation is true, the scene is swapped at the start of a frame.
            // Unity's progress follows the real load instead.
            if (op.m_Progress < 0.9f) op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
            else if (op.allowSceneActivation)
            {
                s_PendingScene = null;
                LoadScene(op.m_SceneName);
                op.m_Progress = 1f;
                op.m_IsDone = true;
            }
        }

        static void LoadScene(string name)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_IsAsset && !go.m_DontDestroy) DestroyNow(go);
            ActiveScene = name;
            if (s_Scenes.TryGetValue(name, out Action build))
            {
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            else Debug.LogWarning("Scene '" + name + "' has no registered builder; it loads empty.");
        }

        // ---- resources ----

        internal static Object LoadResource(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            // Any path yields an object here: a new prefab, a component looked up on a new prefab,
            // or a blank asset named after the text after the last '/'. The object is cached per
            // path and type, and rebuilt once the cached one is destroyed. Unity's Resources.Load
            // returns null for a path with no asset.
            if (s_Resources.TryGetValue(key, out Object cached) && cached) return cached;
            Object o;
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || type == typeof(Object)) o = CreatePrefab(shortName);
            else if (typeof(Component).IsAssignableFrom(type)) o = CreatePrefab(shortName).GetComponent(type);
            else if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type))
            {
                try { o = (Object)Activator.CreateInstance(type, true); o.name = shortName; }
                catch (Exception) { o = null; }
            }
            else o = null;
            if (o is not null && !type.IsInstanceOfType(o) && o is GameObject g) o = g.GetComponent(type);
            s_Resources[key] = o;
            return o;
        }
    }
}
