// Stand-in for the Unity engine (UnityEngine): the player loop (lifecycle, coroutines, invokes, destroys, level loads)
// and EngineHost, the player's entry for hosts and tests (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Not Unity API: the player's entry for hosts and tests.</summary>
    public static class EngineHost
    {
        private static string projectPath, persistentPath;

        public static string ProjectPath
        {
            get { return projectPath ?? (projectPath = FindProject(AppContext.BaseDirectory) ?? FindProject(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory()); }
            set { projectPath = value; }
        }

        public static string PersistentDataPath
        {
            get { if (persistentPath == null) PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent"); return persistentPath; }
            set { persistentPath = value; if (value != null) Directory.CreateDirectory(value); }
        }

        public static Action<string, object[]> CurrentActivity { get; set; }

        public static void LoadLevel(string name) { Application.LoadLevelAsync(name); }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

        public static void RunSeconds(float seconds)
        {
            double end = Engine.time + seconds - 1e-6;
            while (Engine.time < end) Engine.Frame();
        }

        public static GameObject[] Roots() { return Engine.scene.FindAll(g => g.tr.parentT == null && !g.destroyed).ToArray(); }

        private static string FindProject(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Scenes"))) return d.FullName;
            return null;
        }
    }

    internal sealed class Invocation
    {
        internal MonoBehaviour owner;
        internal string method;
        internal double time;
        internal float rate;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<KeyValuePair<string, AsyncOperation>> levels = new List<KeyValuePair<string, AsyncOperation>>();
        internal static readonly List<string> screenshots = new List<string>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int frame;
        internal static double time;
        internal static bool inFrame, endOfFrame;

        internal static void EnterScene(GameObject g) { g.inScene = true; scene.Add(g); }

        // Active scene objects, depth first from the roots (only the roots when asked).
        internal static IEnumerable<GameObject> Walk(bool rootsOnly)
        {
            foreach (GameObject root in EngineHost.Roots())
            {
                if (!root.activeFlag) continue;
                if (rootsOnly) { yield return root; continue; }
                Stack<GameObject> todo = new Stack<GameObject>();
                todo.Push(root);
                while (todo.Count > 0)
                {
                    GameObject g = todo.Pop();
                    if (g.destroyed || !g.activeFlag) continue;
                    yield return g;
                    for (int i = g.tr.children.Count - 1; i >= 0; i--) todo.Push(g.tr.children[i].go);
                }
            }
        }

        internal static List<GameObject> Subtree(GameObject g)
        {
            List<GameObject> all = new List<GameObject> { g };
            for (int i = 0; i < all.Count; i++) foreach (Transform c in all[i].tr.children) all.Add(c.go);
            return all;
        }

        // ---- calling script methods by name (private ones too, cached per type) ----
        internal static MethodInfo FindMethod(Type type, string name, bool oneArgAllowed)
        {
            string key = type.FullName + "::" + name + oneArgAllowed;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == 0 || (oneArgAllowed && m.GetParameters().Length == 1)))
                    {
                        if (found == null || m.GetParameters().Length == 0) found = m;
                    }
            methods[key] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogError(e); return null; }
        }

        private static void Message(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, false);
            if (m == null) return;
            object result = Call(b, m, null);
            if (result is IEnumerator && name == "Start") b.StartCoroutine((IEnumerator)result);
        }

        // ---- lifecycle ----
        internal static void Refresh(GameObject g)
        {
            foreach (GameObject o in Subtree(g))
                foreach (Component c in o.components.ToArray())
                    if (c is MonoBehaviour) UpdateState((MonoBehaviour)c);
        }

        internal static void UpdateState(MonoBehaviour b)
        {
            if (b.destroyed || b.go == null || !b.go.inScene || b.go.destroyed) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                Message(b, "Awake");
                active = !b.destroyed && b.go.activeInHierarchy;
            }
            bool enable = active && b.enabledFlag && !b.destroyed;
            if (enable && !b.enabledState) { b.enabledState = true; Message(b, "OnEnable"); }
            else if (!enable && b.enabledState) { b.enabledState = false; Message(b, "OnDisable"); }
            if (!active) StopCoroutines(b, c => true);
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner || !owner.go.inScene || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "") + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
            co.stack.Add(routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner && which(c)) c.done = true;
        }

        private static void ResumeCoroutines(bool atEndOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if ((c.wait is WaitForEndOfFrame) != atEndOfFrame || frame < c.readyFrame || !c.WaitOver()) continue;
                if (c.wait is WaitForSeconds && time + 1e-6 < c.readyTime) continue;
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = time + delay, rate = rate });
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || time + 1e-6 < i.time) continue;
                if (i.rate > 0) i.time += i.rate; else invokes.Remove(i);
                if (!i.owner) { invokes.Remove(i); continue; }
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, m, null);
            }
        }

        // ---- destroying ----
        internal static void Destroy(Object obj, float delay)
        {
            if (obj) destroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            GameObject g = obj as GameObject;
            Component comp = obj as Component;
            if (g != null)
            {
                List<GameObject> all = Subtree(g);
                foreach (GameObject o in all)
                    foreach (Component c in o.components.ToArray())
                        if (c is MonoBehaviour) Disable((MonoBehaviour)c);
                foreach (GameObject o in all)
                {
                    foreach (Component c in o.components.ToArray()) DestroyComponent(c);
                    o.destroyed = true;
                    scene.Remove(o);
                }
                if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
            }
            else if (comp is Transform) Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
            else if (comp != null)
            {
                if (comp is MonoBehaviour) Disable((MonoBehaviour)comp);
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        private static void Disable(MonoBehaviour b)
        {
            if (b.enabledState) { b.enabledState = false; Message(b, "OnDisable"); }
            StopCoroutines(b, c => true);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken) Message(b, "OnDestroy");
            c.destroyed = true;
            invokes.RemoveAll(i => i.owner == (object)c);
        }

        // ---- the frame ----
        internal static void Frame()
        {
            frame++;
            inFrame = true;
            endOfFrame = false;
            // Time advances by a fixed step of one over Application.targetFrameRate, or 1/30 s
            // when that is zero or less, so each frame adds about 0.033 s by default. Unity's
            // Time.deltaTime is the measured duration of the previous frame.
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            time += Time.deltaTime;
            try
            {
                // All queued level loads run in request order at the start of the next frame, and
                // each AsyncOperation reports done with progress 1 within that frame. A scene here
                // is a JSON array of views under Assets/Scenes, not a built Unity scene.
                while (levels.Count > 0)
                {
                    KeyValuePair<string, AsyncOperation> level = levels[0];
                    levels.RemoveAt(0);
                    LoadLevel(level.Key);
                    level.Value.isDone = true;
                    level.Value.progress = 1f;
                }
                behaviours.RemoveAll(b => b.destroyed);
                MonoBehaviour[] now = behaviours.ToArray();
                foreach (MonoBehaviour b in now)
                    if (!b.started && b.enabledState && !b.destroyed) { b.started = true; Message(b, "Start"); }
                foreach (MonoBehaviour b in now)
                    if (b.started && b.enabledState && !b.destroyed) Message(b, "Update");
                ResumeCoroutines(false);
                RunInvokes();
                foreach (MonoBehaviour b in now)
                    if (b.started && b.enabledState && !b.destroyed) Message(b, "LateUpdate");
                endOfFrame = true;
                ResumeCoroutines(true);
                // Each screenshot asked for this frame is written at its end under
                // persistentDataPath as the same blank 1x1 PNG, unlike Unity, which captures the
                // rendered screen.
                foreach (string shot in screenshots)
                {
                    string path = Path.Combine(Application.persistentDataPath, shot);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, Texture2D.Png);
                }
                screenshots.Clear();
                for (int guard = 0; guard < 100; guard++)
                {
                    List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= time + 1e-6);
                    if (due.Count == 0) break;
                    destroys.RemoveAll(d => d.Value <= time + 1e-6);
                    foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
                }
            }
            finally { inFrame = false; }
        }

        private static void LoadLevel(string name)
        {
            foreach (GameObject root in EngineHost.Roots()) if (!root.dontDestroy) DestroyNow(root);
            string file = Path.Combine(EngineHost.ProjectPath, "Assets", "Scenes", name + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings (no " + file + ")");
                return;
            }
            List<GameObject> built = new List<GameObject>();
            try
            {
                foreach (JToken view in JArray.Parse(File.ReadAllText(file))) built.Add(Assets.BuildView((JObject)view, null));
            }
            catch (Exception e) { Debug.LogError("Level '" + name + "': " + e.Message); }
            foreach (GameObject g in built) foreach (GameObject o in Subtree(g)) EnterScene(o);
            foreach (GameObject g in built) Refresh(g);
        }
    }
}
