// Stands in for the Unity engine's player loop (messages, coroutines, Invoke, Time, Destroy) so
// that the game's scripts run here without Unity. The host calls Engine.Step() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;
        internal float resumeAt;
        internal bool endOfFrame;
    }

    /// <summary>The host's handle on the player loop.</summary>
    public static class Engine
    {
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions thrown by scripts: logged as Unity does, and kept for whoever checks.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Called at the end of each frame (the input stand-in clears its one-frame state).</summary>
        public static event Action frameEnded;

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float at;
        }

        /// <summary>Seconds a frame lasts: one over the target frame rate (30 when unset).</summary>
        public static float FrameTime
        {
            // A targetFrameRate of zero or below gives 30 frames a second here, while Unity treats
            // its default of -1 as the platform's own rate.
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            // Time advances only here, by the fixed FrameTime each Step, so at 30 frames a second
            // Time.time reads about 0.0333 after the first Step and 1.0 after thirty; Unity
            // instead measures the real time each frame took.
            Time.deltaTime = FrameTime;
            Time.time += Time.deltaTime;

            SceneManager.ProcessPendingLoads();

            foreach (MonoBehaviour b in live.ToArray())
            {
                if (b.destroyed || started.Contains(b) || !b.isActiveAndEnabled) continue;
                started.Add(b);
                object result = Call(b, "Start", null);
                if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
            }
            // FixedUpdate runs exactly once a frame here, just before Update, whereas Unity runs
            // it on its own fixed timestep, zero or several times in one frame.
            foreach (MonoBehaviour b in Updatable()) Call(b, "FixedUpdate", null);
            foreach (MonoBehaviour b in Updatable()) Call(b, "Update", null);

            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.at > Time.time || !invokes.Contains(e)) continue;
                if (e.target.destroyed) { invokes.Remove(e); continue; }
                invokes.Remove(e);
                Call(e.target, e.method, null);
            }

            foreach (Coroutine co in routines.ToArray())
                if (!co.done && !co.endOfFrame && Ready(co)) Advance(co);

            foreach (MonoBehaviour b in Updatable()) Call(b, "LateUpdate", null);

            foreach (Coroutine co in routines.ToArray())
                if (!co.done && co.endOfFrame) { co.endOfFrame = false; Advance(co); }
            routines.RemoveAll(c => c.done);

            foreach (var pair in pendingDestroy.ToArray())
                if (pair.Value <= Time.time)
                {
                    pendingDestroy.Remove(pair);
                    DestroyNow(pair.Key);
                }

            if (frameEnded != null) frameEnded();
        }

        static IEnumerable<MonoBehaviour> Updatable()
        {
            foreach (MonoBehaviour b in live.ToArray())
                if (!b.destroyed && started.Contains(b) && b.isActiveAndEnabled) yield return b;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            methodCache[key] = found;
            return found;
        }

        static object Call(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? new object[0] : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Debug.LogError(e.ToString());
        }

        internal static void CallMessage(Component target, string name, object arg) { Call(target, name, arg); }

        internal static void Awaken(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || awoken.Contains(b) || b.destroyed || b.transform.root.gameObject.isAsset || SceneManager.building) return;
            awoken.Add(b);
            live.Add(b);
            Call(b, "Awake", null);
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                if (t != go.transform && t.parent.gameObject.activeInHierarchy != nowActive) continue;
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b == null || b.destroyed) continue;
                    if (nowActive)
                    {
                        if (!awoken.Contains(b)) Awaken(b);
                        else if (b.enabled) Call(b, "OnEnable", null);
                    }
                    else if (awoken.Contains(b))
                    {
                        if (b.enabled) Call(b, "OnDisable", null);
                        StopAllCoroutines(b);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !awoken.Contains(mb)) return;
            Call(mb, value ? "OnEnable" : "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float at)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
                    foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
                foreach (Transform t in go.transform.SelfAndDescendants().ToArray()) t.gameObject.destroyed = true;
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                    go.transform.parent.gameObject.SendMessage("OnTransformChildrenChanged");
                }
                else GameObject.Roots.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && awoken.Contains(b))
            {
                if (b.isActiveAndEnabled) Call(b, "OnDisable", null);
                Call(b, "OnDestroy", null);
                StopAllCoroutines(b);
                invokes.RemoveAll(e => ReferenceEquals(e.target, b));
                awoken.Remove(b);
                started.Remove(b);
                live.Remove(b);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // No check for an inactive game object is made here, unlike Unity, which will not
            // start a coroutine on an inactive object and logs an error instead.
            var co = new Coroutine { owner = owner, root = routine };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed) { co.done = true; return false; }
            object w = co.waitingOn;
            if (w == null) return Time.time >= co.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            PropertyInfo isDone = w.GetType().GetProperty("isDone");
            if (isDone != null) return (bool)isDone.GetValue(w, null);
            return true;
        }

        static void Advance(Coroutine co)
        {
            co.waitingOn = null;
            co.resumeAt = 0f;
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds) { co.resumeAt = Time.time + ((WaitForSeconds)y).seconds; return; }
                if (y is WaitForEndOfFrame) { co.endOfFrame = true; return; }
                if (y is Coroutine) { co.waitingOn = y; return; }
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                if (y != null && y.GetType().GetProperty("isDone") != null) { co.waitingOn = y; return; }
                co.resumeAt = Time.time + 0.00001f;
                return;
            }
            co.done = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in routines)
                if (c.owner == owner && ((co != null && c == co) || (routine != null && c.root == routine))) c.done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines)
                if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time });
        }

        /// <summary>Destroys every object and forgets all state: a new start of the player (tests).</summary>
        public static void Shutdown()
        {
            foreach (GameObject root in GameObject.Roots.ToArray()) DestroyNow(root);
            live.Clear();
            awoken.Clear();
            started.Clear();
            routines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            errors.Clear();
            SceneManager.Clear();
            Time.time = 0f;
        }
    }
}
