// Stand-in for Unity's player loop: not Unity's code; the host and the other stand-ins run frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Per-frame hooks of the other stand-ins (physics messages, tweens, input state), called in this order each frame.
        internal static readonly List<Action> FixedUpdateHooks = new List<Action>();
        internal static readonly List<Action> EarlyUpdateHooks = new List<Action>();
        internal static readonly List<Action> UpdateHooks = new List<Action>();
        internal static readonly List<Action> LateUpdateHooks = new List<Action>();
        internal static readonly List<Action> EndOfFrameHooks = new List<Action>();
        // What the other stand-ins forget on Reset (a new start of the game).
        internal static readonly List<Action> ResetHooks = new List<Action>();

        public static bool QuitRequested;
        public static int FrameCount => Time.s_Frame;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Active = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();
        internal static readonly List<AsyncOperation> s_AsyncOps = new List<AsyncOperation>();
        static List<Component> s_Deferred;
        internal static bool s_InFrame;
        enum Phase { Fixed, Main, EndOfFrame }

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
        }

        public static void RunFrame()
        {
            s_InFrame = true;
            try
            {
                RunStarts();
                RunAsyncOps();
                // FixedUpdate runs exactly once per frame here whenever time runs, unlike Unity,
                // which runs it zero or more times per frame depending on the elapsed time and the
                // fixed timestep.
                if (Time.timeScale > 0f)
                {
                    Broadcast("FixedUpdate");
                    RunHooks(FixedUpdateHooks);
                    StepCoroutines(Phase.Fixed);
                }
                RunHooks(EarlyUpdateHooks);
                Broadcast("Update");
                StepCoroutines(Phase.Main);
                RunInvokes();
                RunHooks(UpdateHooks);
                Broadcast("LateUpdate");
                RunHooks(LateUpdateHooks);
                StepCoroutines(Phase.EndOfFrame);
                RunHooks(EndOfFrameHooks);
                RunDestroys();
                SceneManagement.SceneManager.RunPendingLoad();
                s_Active.RemoveAll(c =>
                {
                    if (c.m_On) return false;
                    c.m_Listed = false;
                    return true;
                });
            }
            finally
            {
                s_InFrame = false;
                Time.Advance();
            }
        }

        // Calls OnApplicationQuit on every live component and raises Application.quitting; the host calls it before it exits.
        public static void Shutdown()
        {
            foreach (var go in s_Objects.ToArray())
                if (go.IsLive)
                    foreach (var c in go.m_Components.ToArray())
                        Call(c, "OnApplicationQuit");
            Application.RaiseQuitting();
        }

        // Back to a blank world for the next test: every object destroyed, queues emptied, time at zero, the reset hooks run. The hooks stay.
        public static void Reset()
        {
            // OnDestroy callbacks may create objects of their own: destroy until no live root is left.
            for (bool any = true; any;)
            {
                any = false;
                foreach (var go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null) { DestroyNow(go); any = true; }
            }
            s_Objects.Clear();
            s_Active.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_AsyncOps.Clear();
            Resources.s_Cache.Clear();
            QuitRequested = false;
            Time.s_Frame = 0;
            Time.s_Time = Time.s_Unscaled = 0;
            Time.timeScale = 1f;
            RunHooks(ResetHooks);
            Application.ClearQuitting();
            Screen.SetResolution(1920, 1080, true);
        }

        // A GameObject that is a project asset (a prefab), not live in the scene: no callbacks until it is Instantiate-d.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true);
            foreach (var t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) go.AddComponent(t);
            return go;
        }

        static void RunHooks(List<Action> hooks)
        {
            foreach (var h in hooks.ToArray())
                Guard(h);
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- lifecycle ----

        internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive = false)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.IsLive || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Brings a component's callbacks in line with its state: Awake once its GameObject is active, then OnEnable/OnDisable.
        internal static void Refresh(Component c)
        {
            var go = c.m_GameObject;
            if (c.m_Destroyed || go == null || !go.IsLive) return;
            if (s_Deferred != null) { s_Deferred.Add(c); return; }
            if (!c.m_Awoken && go.activeInHierarchy)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
                if (c.m_Destroyed) return;
            }
            bool on = c.m_Awoken && go.activeInHierarchy && (!(c is Behaviour b) || b.m_Enabled);
            if (on && !c.m_On)
            {
                c.m_On = true;
                var info = Info(c.GetType());
                if (!c.m_Listed && info.Updates) { c.m_Listed = true; s_Active.Add(c); }
                if (!c.m_Started && (info.Start != null || info.Updates)) s_PendingStart.Add(c);
                Call(c, "OnEnable");
            }
            else if (!on && c.m_On)
            {
                c.m_On = false;
                Call(c, "OnDisable");
                if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb, null);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                Refresh(c);
            foreach (var child in go.transform.m_Children.ToArray())
                RefreshTree(child.gameObject);
        }

        // Scene loading: objects made by a build action get Awake/OnEnable once all of them exist, as Unity does on load.
        internal static void Deferred(Action build)
        {
            var outer = s_Deferred;
            var list = s_Deferred = new List<Component>();
            try { Guard(build); }
            finally { s_Deferred = outer; }
            foreach (var c in list)
                Refresh(c);
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var c in batch)
                {
                    if (!c.m_On || c.m_Started) continue;
                    c.m_Started = true;
                    Call(c, "Start");
                }
            }
        }

        static void Broadcast(string method)
        {
            var list = s_Active.ToArray();
            foreach (var c in list)
                if (c.m_On && c.m_Started && !c.m_Destroyed) Call(c, method);
        }

        // ---- reflection dispatch ----

        sealed class TypeInfo
        {
            public readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
            public MethodInfo Start;
            public bool Updates;
        }

        static readonly Dictionary<Type, TypeInfo> s_Types = new Dictionary<Type, TypeInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Messages = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static TypeInfo Info(Type t)
        {
            if (!s_Types.TryGetValue(t, out var info))
            {
                s_Types[t] = info = new TypeInfo();
                info.Start = Method(t, "Start");
                info.Updates = Method(t, "Update") != null || Method(t, "LateUpdate") != null || Method(t, "FixedUpdate") != null;
            }
            return info;
        }

        // The most derived parameterless method of that name, whatever its access.
        static MethodInfo Method(Type type, string name)
        {
            var info = s_Types.TryGetValue(type, out var i) ? i : null;
            if (info != null && info.Methods.TryGetValue(name, out var m)) return m;
            m = null;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                if ((m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null)) != null) break;
            if (info != null) info.Methods[name] = m;
            return m;
        }

        internal static void Call(Object target, string method)
        {
            Info(target.GetType());
            var m = Method(target.GetType(), method);
            if (m != null) Invoke(target, m, null);
        }

        static void Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                // Any called method that returns an IEnumerator is started as a coroutine here,
                // Awake and Update included, unlike Unity, where Awake and Update cannot act as
                // coroutines.
                if (m.Invoke(target, args) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Calls that method on every enabled MonoBehaviour of the GameObject that declares it (with 0 or 1 parameter), as the physics messages need.
        internal static void SendMessage(GameObject go, string method, object arg)
        {
            if (!go) return;
            foreach (var c in go.m_Components.ToArray())
            {
                // Components that are off are skipped here, unlike Unity, which also sends
                // collision and trigger messages to disabled MonoBehaviours.
                if (!(c is MonoBehaviour mb) || !mb.m_On || mb.m_Destroyed) continue;
                var key = (c.GetType(), method);
                if (!s_Messages.TryGetValue(key, out var ms))
                {
                    var found = new List<MethodInfo>();
                    for (var t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                        foreach (var m in t.GetMethods(Declared))
                            if (m.Name == method && m.GetParameters().Length <= 1 && !found.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
                                found.Add(m);
                    s_Messages[key] = ms = found.ToArray();
                }
                MethodInfo pick = null;
                foreach (var m in ms)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
                    if (ps.Length == 0 && pick == null) pick = m;
                }
                if (pick != null) Invoke(mb, pick, pick.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator root)
        {
            foreach (var co in s_Coroutines)
                if (co.m_Owner == owner && (root == null || co.m_Root == root)) co.m_Done = true;
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; break; }
                if (co.m_Done) break;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_WaitFrame = Time.s_Frame;
                if (cur is WaitForSeconds ws) co.m_Due = Time.s_Time + ws.m_Seconds;
                else if (cur is WaitForSecondsRealtime wr) co.m_Due = Time.s_Unscaled + wr.m_Seconds;
                break;
            }
            if (!co.m_Done) return;
            s_Coroutines.Remove(co);
            foreach (var waiting in s_Coroutines.ToArray())
                if (waiting.m_Wait == co && !waiting.m_Done) Step(waiting);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_Wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case Coroutine other: return phase == Phase.Main && other.m_Done;
                case AsyncOperation op: return phase == Phase.Main && op.isDone;
            }
            if (phase != Phase.Main || co.m_WaitFrame >= Time.s_Frame) return false;
            if (co.m_Wait is WaitForSeconds) return Time.s_Time + 1e-6 >= co.m_Due;
            if (co.m_Wait is WaitForSecondsRealtime) return Time.s_Unscaled + 1e-6 >= co.m_Due;
            return true;
        }

        static void StepCoroutines(Phase phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                var owner = co.m_Owner;
                if (!co.m_Done && (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)) co.m_Done = true;
                if (co.m_Done) { s_Coroutines.Remove(co); continue; }
                if (Ready(co, phase)) Step(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
            => s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.s_Time + time, Repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour owner, string method)
            => s_Invokes.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => s_Invokes.Exists(e => e.Owner == owner && e.Method == method);

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.s_Time + 1e-6 < e.Due || !s_Invokes.Contains(e)) continue;
                if (e.Repeat > 0f) e.Due += e.Repeat; else s_Invokes.Remove(e);
                var m = Method(e.Owner.GetType(), e.Method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else Invoke(e.Owner, m, null);
            }
        }

        // ---- async operations ----

        static void RunAsyncOps()
        {
            foreach (var op in s_AsyncOps.ToArray())
                if (op.m_Frame < Time.s_Frame && op.m_Activate == null) { s_AsyncOps.Remove(op); op.Complete(); }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t) => s_Destroys.Add((obj, Time.s_Time + Math.Max(0f, t)));

        static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = s_Destroys.FindAll(d => d.due <= Time.s_Time + 1e-6);
                if (due.Count == 0) return;
                s_Destroys.RemoveAll(d => d.due <= Time.s_Time + 1e-6);
                foreach (var d in due)
                    DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Gather(go, tree);
                foreach (var g in tree)
                    foreach (var c in g.m_Components.ToArray())
                        if (c.m_On) { c.m_On = false; Call(c, "OnDisable"); }
                foreach (var g in tree)
                    foreach (var c in g.m_Components.ToArray())
                        if (c.m_Awoken && !c.m_Destroyed) Call(c, "OnDestroy");
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (var g in tree)
                {
                    foreach (var c in g.m_Components)
                        Kill(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
                if (comp.m_On) { comp.m_On = false; Call(comp, "OnDisable"); }
                if (comp.m_Awoken) Call(comp, "OnDestroy");
                comp.m_GameObject?.m_Components.Remove(comp);
                Kill(comp);
            }
            else
            {
                if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
                obj.m_Destroyed = true;
            }
        }

        static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.transform.m_Children)
                Gather(c.gameObject, into);
        }

        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            c.m_On = false;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
                CancelInvokes(mb, null);
            }
        }

        // Destroys every live root object that is not marked DontDestroyOnLoad (a scene change).
        internal static void DestroyScene()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_Asset && !go.m_DontDestroy) DestroyNow(go);
        }
    }
}
