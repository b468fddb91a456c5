// Stand-in for the game engine's player loop (UnityEngine): simulated time, the lifecycle
// messages, coroutines, Invoke, SendMessage, delayed Destroy, Instantiate, and the inspector's
// wiring of a script's fields. A script callback's exception is logged and counted; the frame
// goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one static scene: roots holds the scene's top objects, and the coroutine, timer and
    /// posted-action lists are the work waiting on later frames. Spawn, LoadPrefab and Clone build
    /// object trees, add scripts, fill script fields, and send Awake and OnEnable as objects become
    /// active. Each Frame runs posted actions, then Start, FixedUpdate and Update, timers,
    /// coroutines, LateUpdate and OnGUI, then advances the clock. Messages are found by reflection
    /// and cached per type, name and argument count. Reset clears all of this state and should be
    /// called before each test.
    /// </summary>
    public static class Engine
    {
        public const float Step = 0.05f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
        static readonly Dictionary<string, Type[]> parts = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> hiddenParts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Action<GameObject>> shapes = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static string building;
        static Dictionary<string, GameObject> built;
        public static float Time;
        public static int FrameCount;
        public static int ExceptionCount;
        public static readonly List<string> Exceptions = new List<string>();

        class Timer
        {
            public float at, repeat = -1f;
            public MonoBehaviour owner;
            public string method;
            public Action action;
        }

        // the start and the tests: a fresh scene
        public static void Reset()
        {
            // the old scene's objects are gone (== null), as in a new process
            foreach (GameObject go in AllObjects())
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            roots.Clear(); coroutines.Clear(); timers.Clear(); posted.Clear();
            Time = 0; FrameCount = 0; ExceptionCount = 0; Exceptions.Clear();
            UnityEngine.Time.timeScale = 1f;
            PlayerPrefs.Reload();
        }

        // a view or popup prefab: Resources.Load of the name gives an object with these scripts
        public static void RegisterPrefab(string name, params Type[] scripts) { prefabs[name] = scripts; }
        // a prefab's children and components the code counts or walks
        public static void RegisterPrefab(string name, Action<GameObject> shape) { shapes[name] = shape; }
        // a part of a prefab the inspector wired into a script's field, carrying scripts of its own
        // (one object of the prefab: every field of that name, in any case, is wired to it)
        public static void RegisterPart(string prefab, string field, params Type[] scripts) { parts[prefab + "/" + field] = scripts; }
        // a part the prefab holds switched off until a script shows it
        public static void RegisterHiddenPart(string prefab, string field, params Type[] scripts)
        {
            RegisterPart(prefab, field, scripts);
            hiddenParts.Add(prefab + "/" + field);
        }
        // a part whose children and components the prefab holds (art the code counts or walks)
        public static void RegisterPart(string prefab, string field, Action<GameObject> shape) { shapes[prefab + "/" + field] = shape; }

        internal static GameObject LoadPrefab(string name)
        {
            Type[] scripts;
            Action<GameObject> shape;
            GameObject go = Build(name, prefabs.TryGetValue(name, out scripts) ? scripts : new Type[0]);
            if (shapes.TryGetValue(name, out shape)) shape(go);
            return go;
        }

        // an object of the one scene, built as the scene file would have it
        public static GameObject Spawn(string name, params Type[] scripts)
        {
            GameObject go = Build(name, scripts);
            Unasset(go);
            roots.Add(go);
            Activated(go);
            return go;
        }

        static GameObject Build(string name, Type[] scripts)
        {
            var go = new GameObject(name, true);
            string outer = building;
            var outerBuilt = built;
            building = name;
            built = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
            foreach (Type t in scripts) go.AddComponent(t);
            building = outer;
            built = outerBuilt;
            // the inspector wires a field of a script type to that script on the same prefab
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && typeof(Component).IsAssignableFrom(f.FieldType)
                            && !IsEngineType(f.FieldType) && f.GetValue(c) == null)
                            f.SetValue(c, go.GetComponentInChildren(f.FieldType));
            return go;
        }

        // a native plug-in's answer arrives on the next frame
        public static void Post(Action a) { posted.Add(a); }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Step));
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            var now = posted.ToList();
            posted.Clear();
            foreach (Action a in now) Guard(a);
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.awoken && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            // Each live script gets FixedUpdate exactly once per frame, just before Update; the
            // engine runs FixedUpdate zero or more times per frame on its own fixed timestep, so
            // code that counts physics steps against frames can behave differently here.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour mb in live) if (Running(mb)) Call(mb, message);
            RunTimers();
            RunCoroutines();
            // OnGUI is called once per frame here, while the engine may call it several times in
            // one frame, once for each GUI event such as layout and repaint.
            foreach (string message in new[] { "LateUpdate", "OnGUI" })
                foreach (MonoBehaviour mb in live) if (Running(mb)) Call(mb, message);
            FrameCount++;
            UnityEngine.Time.deltaTime = Step * UnityEngine.Time.timeScale;
            // The clock always advances by the full Step, whatever Time.timeScale is, so
            // WaitForSeconds and Invoke delays run on unscaled time here. In the engine,
            // Time.time, WaitForSeconds and Invoke follow timeScale, and at a timeScale of 0 they
            // never come due. Only deltaTime is scaled, and it is set after the frame, so the
            // frame just run saw the previous value.
            Time += Step;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationQuit");
        }

        // still in the scene, active and enabled since the frame began
        static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject r in roots.ToList()) LiveIn(r, list);
            return list;
        }
        static void LiveIn(GameObject go, List<MonoBehaviour> list)
        {
            if (go.destroyed || !go.active) return;
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) list.Add(mb);
            List<Transform> children = go.transform.children;
            for (int i = 0; i < children.Count; i++) LiveIn(children[i].gameObject, list);
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToList()) Walk(r, list);
            return list;
        }
        static void Walk(GameObject go, List<GameObject> list)
        {
            if (go.destroyed) return;
            list.Add(go);
            List<Transform> children = go.transform.children;
            for (int i = 0; i < children.Count; i++) Walk(children[i].gameObject, list);
        }

        public static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
            return "/" + p;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Method(Type type, string name, int args)
        {
            var key = (type, name, args);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (args < 0 || m.GetParameters().Length == args));
            methods[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Method(mb.GetType(), name, args.Length);
            if (m == null) return;
            Invoke(mb, m, args);
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex); }
            catch (Exception ex) { Report(ex); }
        }

        public static void Report(Exception ex)
        {
            ExceptionCount++;
            Exceptions.Add(ex.ToString());
            Console.Error.WriteLine("Exception: " + ex);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex); }
            catch (Exception ex) { Report(ex); }
        }

        internal static void Send(GameObject go, string name, object value, bool withValue)
        {
            if (go == null) return;
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m = withValue ? Method(c.GetType(), name, 1) : null;
                object[] args = new[] { value };
                if (m == null) { m = Method(c.GetType(), name, 0); args = new object[0]; }
                if (m == null) continue;
                received = true;
                Invoke(mb, m, args);
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
        }

        // ---- lifecycle ----
        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToList())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
                foreach (Component c in g.components.ToList())
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        if (mb.enabled) Call(mb, "OnDisable");
                        StopCoroutines(mb, x => true);
                    }
        }

        static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            Walk(go, list);
            return list;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool was = go.activeInHierarchy;
                foreach (GameObject g in Subtree(go))
                {
                    foreach (Component c in g.components.ToList())
                    {
                        if (c is MonoBehaviour mb && mb.awoken)
                        {
                            if (was && mb.enabled) Call(mb, "OnDisable");
                            Call(mb, "OnDestroy");
                        }
                        Forget(c);
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                Forget(comp);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            StopCoroutines(mb, x => true);
            timers.RemoveAll(t => t.owner == mb);
        }

        // ---- timers: Invoke and delayed actions ----
        internal static void Schedule(float delay, Action a)
        {
            timers.Add(new Timer { at = Time + Math.Max(0f, delay), action = a });
        }
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            timers.Add(new Timer { at = Time + Math.Max(0f, delay), repeat = repeat, owner = mb, method = method });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            timers.RemoveAll(t => t.owner == mb && t.method == method);
        }
        static void RunTimers()
        {
            foreach (Timer t in timers.Where(x => x.at <= Time + 1e-4f).OrderBy(x => x.at).ToList())
            {
                if (!timers.Contains(t)) continue;
                if (t.action != null) { timers.Remove(t); Guard(t.action); continue; }
                if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
                if (t.owner.destroyed || !t.owner.gameObject.activeInHierarchy) { if (t.owner.destroyed) timers.Remove(t); continue; }
                MethodInfo m = Method(t.owner.GetType(), t.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                else Invoke(t.owner, m, new object[0]);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                // A coroutine started earlier in this same frame, from Start, Update or a timer,
                // is already in the list and resumes here if it yielded null. In the engine, a
                // coroutine that yields null from Update resumes only on the next frame.
                if (!Ready(co)) continue;
                Advance(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waiting;
            if (w == null) return true;
            if (w is WaitForSeconds s) return Time + 1e-4f >= s.until;
            if (w is Coroutine c) return c.done;
            if (w is WWW www) return www.isDone;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            // WaitForEndOfFrame and WaitForFixedUpdate fall through to true, so they resume at the
            // next coroutine step, as a null yield does. The engine resumes them after rendering
            // and after the physics step.
            return true;
        }

        static void Advance(Coroutine co)
        {
            co.waiting = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds s) s.until = Time + s.seconds;
                co.waiting = y;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        // ---- the inspector: null fields of engine object types get blank objects ----
        // the engine's own components, and stand-in components that sit in the engine's menu
        internal static bool IsEngineType(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") || t.IsDefined(typeof(AddComponentMenu), false);
        }

        internal static void Wire(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly) continue;
                    // an array the constructor sized with no entries is replaced by the inspector's
                    if (f.GetValue(c) is Array made && made.Length > 0 && made.Cast<object>().All(x => x == null)
                        && f.FieldType.IsArray && IsEngineType(f.FieldType.GetElementType()))
                    {
                        for (int i = 0; i < made.Length; i++) made.SetValue(Blank(f.FieldType.GetElementType(), f.Name + "[" + i + "]", c.gameObject), i);
                        continue;
                    }
                    if (f.GetValue(c) != null) continue;
                    object v = Blank(f.FieldType, f.Name, c.gameObject);
                    if (v != null) f.SetValue(c, v);
                }
            }
        }

        static object Blank(Type type, string name, GameObject owner)
        {
            if (type.IsArray)
            {
                // an array the inspector filled: four blank entries
                Type e = type.GetElementType();
                if (!typeof(Object).IsAssignableFrom(e) || !IsEngineType(e)) return null;
                Array a = Array.CreateInstance(e, 4);
                for (int i = 0; i < a.Length; i++) a.SetValue(Blank(e, name + "[" + i + "]", owner), i);
                return a;
            }
            if (!typeof(Object).IsAssignableFrom(type) || !IsEngineType(type) || type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Type[] scripts = null;
                string part = building + "/" + name;
                bool isPart = building != null && parts.TryGetValue(part, out scripts);
                GameObject go;
                if (isPart && built.TryGetValue(part, out go))
                    return type == typeof(GameObject) ? go : go.GetComponent(type);
                go = new GameObject(name, owner.asset);
                go.transform.SetParent(owner.transform, false);
                if (isPart)
                {
                    built[part] = go;
                    if (hiddenParts.Contains(part)) go.active = false;
                    foreach (Type t in scripts) go.AddComponent(t);
                }
                object result = type == typeof(GameObject) ? go : go.GetComponent(type);
                Action<GameObject> shape;
                if (building != null && shapes.TryGetValue(part, out shape)) shape(go);
                return result;
            }
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }

        // ---- Instantiate: the tree cloned, components with their field values ----
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent, false);
            Unasset(copy);
            if (parent == null) roots.Add(copy);
            if (copy.activeInHierarchy) Activated(copy);
            return original is GameObject ? (Object)copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name + (map.Count == 0 ? "(Clone)" : ""), true);
            go.active = src.active; go.blank = src.blank; go.tag = src.tag;
            RectTransform from = (RectTransform)src.transform, to = (RectTransform)go.transform;
            to.localPosition = from.localPosition; to.localScale = from.localScale; to.sizeDelta = from.sizeDelta;
            to.anchoredPosition = from.anchoredPosition;
            map[src] = go; map[src.transform] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType());
                clone.gameObject = go; clone.name = go.name;
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void Unasset(GameObject go, bool asset = false)
        {
            go.asset = asset;
            foreach (Transform c in go.transform.children) Unasset(c.gameObject, asset);
        }

        // a prefab that a field of a scene object refers to: an asset, out of the scene
        public static void MakeAsset(GameObject go)
        {
            Unasset(go, true);
            go.transform.SetParent(null, false);
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private fields without SerializeField;
            // only the two MonoBehaviour flags are skipped. The engine's Instantiate copies only
            // serialized fields and leaves the others at the values the new object's initializers
            // give.
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType == typeof(MonoBehaviour) && (f.Name.Contains("awoken") || f.Name.Contains("started"))) continue;
                    object v = f.GetValue(from);
                    object m;
                    if (v != null && map.TryGetValue(v, out m)) v = m;
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            object e = copy.GetValue(i);
                            if (e != null && map.TryGetValue(e, out m)) copy.SetValue(m, i);
                        }
                        v = copy;
                    }
                    else if (v != null && v.GetType().IsClass && CloneValue(v, map, out m)) v = m;
                    f.SetValue(to, v);
                }
        }

        // engine value objects (events, settings) are copied with the component, as serialized
        static bool CloneValue(object v, Dictionary<object, object> map, out object copy)
        {
            copy = null;
            if (v is UnityEngine.Events.UnityEventBase ev) { copy = ev.CloneFor(map); return true; }
            return false;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds, until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
