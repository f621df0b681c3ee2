// Stand-in for Unity's engine: the player loop (life cycle, coroutines, Invoke, destroys, scene loads, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static (string name, LoadSceneMode mode)? pendingScene;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Assembly stubs = typeof(EngineLoop).Assembly;

        /// <summary>Called once per frame after Update and coroutines, before LateUpdate (tweens hook here).</summary>
        public static event Action OnFrame;
        /// <summary>Raised by Reset() after the engine state is cleared (libraries clear theirs).</summary>
        public static event Action OnReset;
        public static string ResourcesRoot { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>The start's scene table: creates the objects of the named scene.</summary>
        public static Action<string> SceneBuilder { get; set; }

        public static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The first frame counts as 1/60 s, and later gaps are capped at 0.1 s. Unity's
            // default cap, Time.maximumDeltaTime, is a third of a second, so a 0.5 s stall here
            // moves Time.time on by only 0.1 s.
            float real = lastFrame < 0 ? 1f / 60 : (float)Math.Min(now - lastFrame, 0.1);
            lastFrame = now;
            Time.Advance(real);
            Input.NextFrame();

            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Invoke(mb, "Start", null) is IEnumerator e) StartCoroutine(mb, e);
                }
            // This loop never sends FixedUpdate or OnGUI, unlike Unity's player loop, so scripts
            // relying on those messages see nothing from them here.
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "Update", null, false);

            foreach (var inv in invokes.ToArray())
            {
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                if (inv.repeat < 0) invokes.Remove(inv); else inv.at += Math.Max(inv.repeat, 0.0001f);
                if (!Call(inv.owner, inv.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }

            foreach (var c in coroutines.ToArray())
            {
                if (c.Finished || c.lastFrame == Time.frameCount || c.endOfFrame) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.stopped = true; continue; }
                if ((c.waitFor == null || c.waitFor.Finished) && (c.waitOp == null || c.waitOp.isDone) && Time.time >= c.resumeAt) Step(c);
            }
            Guard(() => OnFrame?.Invoke());
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate", null, false);
            foreach (var c in coroutines.ToArray())
                if (c.endOfFrame && !c.Finished) { c.endOfFrame = false; if (c.owner && c.owner.gameObject.activeInHierarchy) Step(c); else c.stopped = true; }
            coroutines.RemoveAll(c => c.Finished);

            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroy.Where(p => p.at <= Time.time).ToList();
                if (due.Count == 0) break;
                pendingDestroy.RemoveAll(p => p.at <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
            if (pendingScene is var (name, mode))
            {
                pendingScene = null;
                if (mode == LoadSceneMode.Single)
                    foreach (var g in objects.Where(g => g.tr.parentT == null && !g.ddol && !g.asset).ToArray()) DestroyNow(g);
                var scene = new Scene(name);
                SceneManager.active = scene;
                Time.timeSinceLevelLoad = 0;
                Guard(() => SceneBuilder?.Invoke(name));
                SceneManager.RaiseLoaded(scene, mode);
            }
        }

        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end) PacedFrame();
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds >= end) return false;
                PacedFrame();
            }
            return true;
        }

        static void PacedFrame()
        {
            double start = clock.Elapsed.TotalSeconds;
            RunFrame();
            int ms = (int)((start + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
            if (ms > 0) Thread.Sleep(ms);
        }

        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.tr.parentT == null).ToArray()) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            pendingScene = null; lastFrame = -1;
            Time.ResetClock();
            SceneManager.ResetState();
            Resources.cache.Clear();
            PlayerPrefs.Forget();
            Input.pressed.Clear(); Input.NextFrame();
            OnReset?.Invoke();
        }

        /// <summary>Presses a key for the next frame (Input.GetKeyDown answers true during it).</summary>
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        internal static void SceneLoad(string name, LoadSceneMode mode) => pendingScene = (name, mode);

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // ---- messages by name ----
        static MethodInfo Find(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(t, name)] = m;
        }

        internal static object Invoke(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        /// <summary>
        /// The last argument is ignored, so callers passing true get the same lookup and call as
        /// those passing false.
        /// </summary>
        internal static bool Call(object target, string name, object arg, bool _)
        {
            if (Find(target.GetType(), name) == null) return false;
            Invoke(target, name, arg);
            return true;
        }

        // ---- life cycle ----
        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.tr;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, fill);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (fill && type.Assembly != stubs) FillFields(mb);
                if (go.activeInHierarchy) Awaken(mb);
            }
            return c;
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake", null, false);
            if (!mb.destroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable", null, false); }
        }

        internal static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (on == mb.onEnabled) return;
            mb.onEnabled = on;
            Call(mb, on ? "OnEnable" : "OnDisable", null, false);
        }

        static IEnumerable<GameObject> ActiveTree(GameObject g)
        {
            yield return g;
            foreach (var c in g.tr.children.ToArray()) if (c.go.activeFlag) foreach (var x in ActiveTree(c.go)) yield return x;
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var g in ActiveTree(go).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (active) { if (!mb.awoken) Awaken(mb); else if (mb.enabledFlag) SetEnabledState(mb, true); }
                    else
                    {
                        SetEnabledState(mb, false);
                        foreach (var c in coroutines) if (c.owner == mb) c.stopped = true;
                    }
                }
        }

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) ActivationChanged(g, false);
                foreach (var c in g.tr.children.ToArray()) DestroyNow(c.go);
                foreach (var c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                g.tr.parentT?.children.Remove(g.tr);
                objects.Remove(g);
                g.destroyed = g.tr.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) SetEnabledState(mb, false);
                    if (mb.awoken) Call(mb, "OnDestroy", null, false);
                    behaviours.Remove(mb);
                    foreach (var co in coroutines) if (co.owner == mb) co.stopped = true;
                    invokes.RemoveAll(i => i.owner == mb);
                }
                c.go?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.resumeAt = float.MinValue; c.waitFor = null; c.waitOp = null;
            while (!c.stopped)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!moved) { c.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case null: return;
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: c.endOfFrame = true; return;
                    case Coroutine co: if (co.Finished) continue; c.waitFor = co; return;
                    case AsyncOperation op: if (op.isDone) continue; c.waitOp = op; return;
                    case IEnumerator e: c.stack.Push(e); continue;
                    // Any other yielded value resumes the coroutine on the next frame, just as a
                    // null yield does.
                    default: return;
                }
            }
        }

        // ---- serialized fields: blank placeholders for the game's own scripts ----
        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), true));

        /// <summary>
        /// Unity leaves unassigned serialized references null, but this fills each empty serialized
        /// GameObject or concrete stub-component field of a game script with a new child object
        /// named after the field. The child is made through AddComponent with filling on, so its
        /// own fields are filled too. Abstract types and bare Component, Behaviour or MonoBehaviour
        /// fields stay null.
        /// </summary>
        static void FillFields(MonoBehaviour mb)
        {
            for (var t = mb.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (!Serialized(f) || ft.IsAbstract || ft.Assembly != stubs || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) continue;
                    if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    if (f.GetValue(mb) is Object cur && cur) continue;
                    var child = new GameObject(f.Name);
                    child.tr.parentT = mb.gameObject.tr;
                    mb.gameObject.tr.children.Add(child.tr);
                    f.SetValue(mb, ft == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(ft) ? child.tr : (object)AddComponent(child, ft, true));
                }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map.ToArray()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            var rt = root.tr;
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (parent == null || worldStays) { rt.position = src.tr.position; rt.rotation = src.tr.rotation; rt.localScale = src.tr.lossyScale; }
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { activeFlag = src.activeFlag, tag = src.tag, layer = src.layer };
            map[src] = g; map[src.tr] = g.tr;
            var a = src.tr; var b = g.tr;
            b.localPosition = a.localPosition; b.localRotation = a.localRotation; b.localScale = a.localScale;
            b.anchorMin = ((RectTransform)a).anchorMin; b.anchorMax = ((RectTransform)a).anchorMax; b.pivot = ((RectTransform)a).pivot; b.sizeDelta = ((RectTransform)a).sizeDelta;
            foreach (var c in src.Live.ToArray())
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g; g.components.Add(n); map[c] = n;
                if (n is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (var child in src.tr.children.ToArray())
            {
                var cg = CloneTree(child.go, map);
                cg.tr.parentT = g.tr; g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (t.Assembly == stubs || Serialized(f)))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Array arr:
                    var na = (Array)arr.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                    return na;
                // Only arrays and List<T> are copied element by element. An instance of any other
                // serializable class is assigned by reference, so original and clone share it,
                // whereas Unity's Instantiate gives the clone its own copy.
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(Remap(x, map));
                    return nl;
                default: return v;
            }
        }
    }
}
