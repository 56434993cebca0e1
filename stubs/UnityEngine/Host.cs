// Stand-in for the Unity player loop (not Unity's code): the scene build, the frame loop, the text screen and the command input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static bool building, quitPending;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static int frameCount;
        internal static float unscaledTime;
        static double lastFrame;
        static bool initialized;

        public static float FixedStep;
        public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static bool Quitting { get; internal set; }

        public static void Post(Action action) => posted.Enqueue(action);

        // Work off the main thread that will Post its result (web requests); with a fixed step each frame first waits for it,
        // so the network answers within a step however fast the frames run.
        public static int Pending;

        public static void BeginScene() => building = true;

        public static void EndScene()
        {
            building = false;
            if (!initialized)
            {
                initialized = true;
                // Methods marked with RuntimeInitializeOnLoadMethodAttribute run here before the
                // root objects are activated, so before any Awake. Unity by default runs them
                // after the scene has loaded, after Awake and before Start, and lets the attribute
                // choose another load point; this stub's attribute takes no load type.
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(Host).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")))
                    foreach (var m in asm.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                            try { m.Invoke(null, null); } catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
            foreach (var g in objects.Where(g => g.transform.m_parent == null).ToArray()) if (g.activeInHierarchy) GameObject.Activate(g);
        }

        // AddComponent, then the scene's leaf UI: null serialized GameObject/Unity-component fields get a child named after the field.
        public static T Add<T>(GameObject go) where T : Component
        {
            bool was = building;
            building = true;
            var c = go.AddComponent<T>();
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Clone.Serialized(f) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(Host).Assembly && !ft.IsAbstract)
                    {
                        var child = Child(go, f.Name);
                        var leaf = ft == typeof(GameObject) ? (Object)child : child.AddComponent(ft);
                        f.SetValue(c, leaf);
                        // Unity's default widgets come with their parts: a scroll view's viewport and content, an input field's text.
                        if (leaf is ScrollRect sr) { sr.viewport = (RectTransform)Child(child, "Viewport").transform; sr.content = (RectTransform)Child(sr.viewport.gameObject, "Content").transform; }
                        if (leaf is InputField inf) inf.textComponent = Child(child, "Text").AddComponent<Text>();
                    }
                    else Defaults(c, f, 0);
                }
            building = was;
            if (!was && go.activeInHierarchy) GameObject.Activate(go);
            return c;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        // What Unity's loader gives null serialized fields: "" strings, empty arrays and lists, constructed [Serializable] classes and events.
        static void Defaults(object o, FieldInfo f, int depth)
        {
            var t = f.FieldType;
            if (f.GetValue(o) != null || depth > 7) return;
            if (t == typeof(string)) f.SetValue(o, "");
            else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
            else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var v = Activator.CreateInstance(t);
                f.SetValue(o, v);
                foreach (var g in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(Clone.Serialized)) Defaults(v, g, depth + 1);
            }
        }

        public static void Frame()
        {
            frameCount++;
            double now = clock.Elapsed.TotalSeconds;
            float dt = FixedStep > 0 ? FixedStep : (float)Math.Min(now - lastFrame, 1 / 3.0);
            lastFrame = now;
            unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            if (FixedStep > 0) while (Volatile.Read(ref Pending) > 0) Thread.Sleep(1);
            while (posted.TryDequeue(out var a)) try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            // Behaviours get no FixedUpdate in this loop. Unity calls FixedUpdate at its fixed
            // physics rate before Update.
            var list = behaviours.ToArray();
            foreach (var b in list) if (b && !b.started && b.live) { b.started = true; b.Send("Start"); }
            foreach (var b in list) if (b && b.started && b.live) b.Send("Update");
            foreach (var c in coroutines.ToArray()) if (!c.done && !(c.wait is WaitForEndOfFrame) && c.steppedFrame < frameCount && c.Ready) c.Step();
            foreach (var b in list) if (b && b.started && b.live) b.Send("LateUpdate");
            foreach (var c in coroutines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) c.Step();
            coroutines.RemoveAll(c => c.done);
            for (int i = 0; i < pendingDestroy.Count; i++) Object.DestroyNow(pendingDestroy[i]);
            pendingDestroy.Clear();
            Input.EndFrame();

            if (quitPending)
            {
                quitPending = false;
                foreach (var b in behaviours.ToArray()) if (b && b.live) b.Send("OnApplicationQuit");
                foreach (var g in objects.Where(g => g.transform.m_parent == null).ToArray()) Object.DestroyNow(g);
            }
        }

        internal static void StopCoroutines(MonoBehaviour b) { foreach (var c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true; }

        internal static string PathOf(GameObject g) => g.transform.m_parent == null ? g.name : PathOf(g.transform.m_parent.gameObject) + "/" + g.name;

        // Active objects in hierarchy order.
        static IEnumerable<GameObject> Active()
        {
            IEnumerable<GameObject> Walk(GameObject g) => g.activeSelf ? new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => Walk(c.gameObject))) : Enumerable.Empty<GameObject>();
            return objects.Where(g => g.transform.m_parent == null).ToArray().SelectMany(Walk);
        }

        // "NAME#N" is the Nth active object of that name, for rows made from one prefab.
        static List<GameObject> Named(string spec) => spec.LastIndexOf('#') is int h && h > 0 && int.TryParse(spec.Substring(h + 1), out int n)
            ? Named(spec.Substring(0, h)).Skip(n - 1).Take(1).ToList()
            : Active().Where(g => { var p = PathOf(g); return p == spec || p.EndsWith("/" + spec); }).ToList();

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var g in Active())
            {
                var parts = new List<string>();
                foreach (var c in g.comps)
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    switch (c)
                    {
                        case Text t when !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<InputField>()?.textComponent != t: parts.Add(Quote(t.text)); break;
                        case TMPro.TMP_Text t when !string.IsNullOrEmpty(t.text): parts.Add(Quote(t.text)); break;
                        case InputField i: parts.Add("[input " + Quote(i.text) + "]"); break;
                        case Toggle t: parts.Add(t.isOn ? "[x]" : "[ ]"); break;
                        case Dropdown d: parts.Add("[dropdown " + d.value + "]"); break;
                        case TMPro.TMP_Dropdown d: parts.Add("[dropdown " + (d.value < d.options.Count ? Quote(d.options[d.value].text) : d.value.ToString()) + "]"); break;
                        case Button bt: parts.Add(bt.interactable ? "[button]" : "[button, not interactable]"); break;
                        case Image i when i.sprite != null: parts.Add("[image]"); break;
                    }
                }
                if (parts.Count > 0) sb.Append(PathOf(g)).Append(' ').AppendLine(string.Join(" ", parts));
            }
            return sb.ToString();
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        public static void Run(TextReader commands, TextWriter output)
        {
            Frame();
            if (commands == Console.In && !Console.IsInputRedirected)
            {
                var lines = new ConcurrentQueue<string>();
                var done = false;
                new Thread(() => { string l; while ((l = commands.ReadLine()) != null) lines.Enqueue(l); done = true; }) { IsBackground = true }.Start();
                while (!Quitting)
                {
                    while (!Quitting && lines.TryDequeue(out var line)) if (Command(line, output)) Frame();
                    if (done && lines.IsEmpty) return;
                    Frame();
                    Thread.Sleep(16);
                }
                return;
            }
            string cmd;
            while (!Quitting && (cmd = commands.ReadLine()) != null) if (Command(cmd, output)) Frame();
        }

        // One player command; false for blank and comment lines.
        static bool Command(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return false;
            var words = new List<string>();
            int i = 0;
            string Next()
            {
                while (i < line.Length && line[i] == ' ') i++;
                if (i >= line.Length) return null;
                int start = i;
                if (line[i] == '"') { int end = line.IndexOf('"', i + 1); if (end < 0) end = line.Length; i = Math.Min(end + 1, line.Length); return line.Substring(start + 1, end - start - 1); }
                while (i < line.Length && line[i] != ' ') i++;
                return line.Substring(start, i - start);
            }
            string Rest() { while (i < line.Length && line[i] == ' ') i++; return line.Substring(i); }
            string verb = Next(), target;
            try
            {
                switch (verb)
                {
                    case "tap":
                        target = Next();
                        string method = Next();
                        if (target == null) { output.WriteLine("error: tap needs an object"); break; }
                        if (method == null) Tap(target, output); else Call(target, method, Rest(), output);
                        break;
                    case "type":
                        target = Next();
                        string text = Rest();
                        var field = Named(target ?? "").Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null);
                        if (field == null) output.WriteLine("error: no active input field named '" + target + "'");
                        else if (!field.interactable) output.WriteLine("'" + target + "' is not interactable");
                        else { field.text = text; field.onEndEdit.Invoke(text); }
                        break;
                    case "key":
                        string k = Next();
                        if (Enum.TryParse(k, true, out KeyCode code)) Input.Press(code); else output.WriteLine("error: unknown key '" + k + "'");
                        break;
                    case "wait":
                        if (!float.TryParse(Next(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds)) { output.WriteLine("error: wait needs seconds"); break; }
                        // With a FixedStep the wait adds a fixed time per frame and takes almost
                        // no real time. In Unity, game time always follows the real clock.
                        for (float end = unscaledTime + seconds; unscaledTime < end && !Quitting;) { Frame(); if (FixedStep <= 0) Thread.Sleep(16); }
                        break;
                    case "show": output.Write(Screen()); break;
                    case "quit": Application.Quit(); break;
                    default: output.WriteLine("error: unknown command '" + verb + "'"); break;
                }
            }
            catch (Exception ex) { Debug.LogException(ex); }
            output.Flush();
            return true;
        }

        // A tap is a pointer click: the first click handler on the object or above it gets it.
        static void Tap(string target, TextWriter output)
        {
            var found = Named(target);
            if (found.Count == 0) { output.WriteLine("error: no active object named '" + target + "'"); return; }
            var handler = found.Select(g => g.GetComponentsInParent<IPointerClickHandler>().FirstOrDefault(h => !(h is Behaviour b) || b.isActiveAndEnabled)).FirstOrDefault(h => h != null);
            if (handler == null) { output.WriteLine("error: nothing to tap on '" + target + "'"); return; }
            if (handler is Selectable s && !s.interactable) { output.WriteLine("'" + target + "' is not interactable"); return; }
            // The event carries no pointer position or raycast result. Unity's event system fills
            // these from the pointer that clicked.
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        // A scene listener: a public method of a component of the object, with no argument or one converted from ARG.
        static void Call(string target, string method, string arg, TextWriter output)
        {
            var found = Named(target);
            if (found.Count == 0) { output.WriteLine("error: no active object named '" + target + "'"); return; }
            int n = arg.Length == 0 ? 0 : 1;
            foreach (var c in found.SelectMany(g => g.comps))
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method && m.GetParameters().Length == n))
                {
                    object value = null;
                    if (n == 1)
                    {
                        var pt = m.GetParameters()[0].ParameterType;
                        var inv = System.Globalization.CultureInfo.InvariantCulture;
                        if (pt == typeof(string)) value = arg;
                        else if (pt == typeof(int) && int.TryParse(arg, out int iv)) value = iv;
                        else if (pt == typeof(float) && float.TryParse(arg, System.Globalization.NumberStyles.Float, inv, out float fv)) value = fv;
                        else if (pt == typeof(bool) && bool.TryParse(arg, out bool bv)) value = bv;
                        else if (pt == typeof(GameObject)) value = Named(arg).FirstOrDefault() ?? objects.FirstOrDefault(g => g.name == arg || PathOf(g).EndsWith("/" + arg));
                        if (value == null) continue;
                    }
                    try { m.Invoke(c, n == 0 ? null : new[] { value }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                    return;
                }
            output.WriteLine("error: no public method " + method + (n == 1 ? "(" + arg + ")" : "()") + " on '" + target + "'");
        }
    }
}
