// Stand-in for the Unity engine's player loop (the engine can't be had here): Engine.RunFrame runs
// one frame of fixed 1/60 s (Start before a component's first Update, Update, coroutines,
// LateUpdate, OnGUI, end-of-frame coroutines, then pending destroys), and feeds input for the next
// frame. Also Time, Screen, Input, GUI, Debug, Application and LayerMask as the project calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        /// <summary>Every line written through Debug, oldest first.</summary>
        public static readonly List<string> Log = new List<string>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>Clears the scene, time, input and screen, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.scene.ToList()) g.DestroyNow();
            GameObject.scene.Clear();
            pendingDestroy.Clear();
            Log.Clear();
            Time.frameCount = 0;
            Time.time = 0;
            Input.Clear();
            Input.pending.Clear();
            Screen.Apply();
            Screen.width = 1920; Screen.height = 1080; Screen.fullScreen = true;
            GUI.drawn.Clear();
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue(type, out var cache)) methods[type] = cache = new Dictionary<string, MethodInfo>();
            if (cache.TryGetValue(name, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return cache[name] = m;
        }

        internal static void LogException(Exception e) { Debug.Log("Exception: " + e); }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            mb.Call("Awake");
            if (mb.enabled && !mb.destroyed) mb.Call("OnEnable");
        }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in GameObject.scene.ToList())
                if (!g.destroyed)
                    foreach (Component c in g.components.ToList())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) list.Add(mb);
            return list;
        }

        /// <summary>Runs one frame of the scene.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            Input.Next();
            foreach (GameObject g in GameObject.scene.ToList())
                foreach (Component c in g.components.ToList())
                {
                    if (c is AudioSource a) a.Tick();
                    else if (c is VideoPlayer v) v.Tick();
                }
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.enabled && !mb.destroyed) { mb.started = true; mb.Call("Start"); }
            // Unlike Unity, no FixedUpdate is ever called here: a frame runs only Start, Update,
            // coroutines, LateUpdate, OnGUI, end-of-frame coroutines and destroys.
            foreach (MonoBehaviour mb in live)
                if (mb.enabled && !mb.destroyed) mb.Call("Update");
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in Live())
                if (mb.enabled && mb.started) mb.Call("LateUpdate");
            GUI.drawn.Clear();
            foreach (MonoBehaviour mb in Live())
                if (mb.enabled && mb.started) mb.Call("OnGUI");
            ResumeCoroutines(true);
            foreach (Object o in pendingDestroy.ToList()) o.DestroyNow();
            pendingDestroy.Clear();
            Screen.Apply();
        }

        /// <summary>Runs frames for that many seconds of play time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++) RunFrame();
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (GameObject g in GameObject.scene.ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed) continue;
                    foreach (Coroutine co in mb.coroutines.ToList())
                        if (!co.done && Ready(co, endOfFrame)) Step(co);
                }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.resumeFrame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime;
            if (w is Coroutine other) return other.done;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            return true;
        }

        /// <summary>Advances a coroutine to its next yield.</summary>
        internal static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; co.stack.Clear(); }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.waitingFor = y;
                co.resumeFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.resumeTime = Time.time + ws.seconds;
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is fixed at 1/60 s, so Run(2) is 120 frames; in Unity deltaTime follows the real
        /// length of each frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Unity advances fixedTime in steps of fixedDeltaTime; here it is simply equal to time.
        /// </summary>
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// Here this is play time, 1/60 s for each frame run, while Unity measures real time since
        /// startup, however fast frames run.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        static int[] pending;
        /// <summary>As in the engine, the new size takes effect when the current frame ends.</summary>
        public static void SetResolution(int w, int h, bool full) { pending = new[] { w, h }; fullScreen = full; }
        internal static void Apply() { if (pending != null) { width = pending[0]; height = pending[1]; pending = null; } }
    }

    public enum KeyCode { RightArrow = 275 }

    /// <summary>Input fed by Engine's callers: a click or a key given now is seen in the next frame.</summary>
    public static class Input
    {
        internal static readonly List<string> pending = new List<string>();
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static bool mouseDown;
        static Vector3 mouse;
        public static Vector3 mousePosition { get { return mouse; } }

        /// <summary>A click at a screen point, y from the bottom, in the next frame.</summary>
        public static void Click(float x, float y) { pending.Add("click " + x + " " + y); }
        /// <summary>A key by its name ("f11", "right", "space") pressed in the next frame.</summary>
        public static void Key(string name) { pending.Add("key " + name.ToLowerInvariant()); }

        internal static void Clear() { keysDown.Clear(); mouseDown = false; }
        internal static void Next()
        {
            Clear();
            foreach (string p in pending)
            {
                string[] w = p.Split(' ');
                if (w[0] == "key") keysDown.Add(w[1]);
                else { mouseDown = true; mouse = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0); }
            }
            pending.Clear();
        }
        static string Name(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.RightArrow: return "right";
                default: return k.ToString().ToLowerInvariant();
            }
        }
        public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(Name(key)); }
        /// <summary>
        /// Only button 0 can report a press here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
    }

    public class GUIStyle { }
    public class GUIContent
    {
        public string tooltip = "";
        public GUIContent(Texture image, string tooltip) { this.tooltip = tooltip; }
    }

    public static class GUI
    {
        /// <summary>The buttons drawn by the last OnGUI: label and rect (y down from the top).</summary>
        public static readonly List<KeyValuePair<string, Rect>> drawn = new List<KeyValuePair<string, Rect>>();
        /// <summary>True in the frame of a click inside the rect.</summary>
        public static bool Button(Rect r, GUIContent content)
        {
            drawn.Add(new KeyValuePair<string, Rect>(content.tooltip, r));
            if (!Input.GetMouseButtonDown(0)) return false;
            Vector3 m = Input.mousePosition;
            return r.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string s = message == null ? "Null" : message.ToString();
            Engine.Log.Add(s);
            Console.WriteLine(s);
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>The program's folder (the test output folder under dotnet test).</summary>
        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }
        /// <summary>
        /// This is always Linux, whatever machine runs it, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    /// <summary>The engine's built-in layers; other names have no layer (-1).</summary>
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
        public static int NameToLayer(string name) { return name == "" ? -1 : Array.IndexOf(names, name); }
    }
}
