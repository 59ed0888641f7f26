// Stand-in for the Unity engine's object model (the engine itself can't be had here): Object with
// the engine's null semantics, GameObject, Component, Behaviour, MonoBehaviour with coroutines, and
// the attributes the scripts use. Only the members that the project calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52 }
    public enum PrimitiveType { Plane = 4 }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) { type = t; } }

    public class Object
    {
        static int nextId = 1;
        int id = nextId++;
        internal bool destroyed;
        public virtual string name { get; set; } = "";
        public HideFlags hideFlags;

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>Marks the object for removal at the end of the frame, as the engine does.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.pendingDestroy.Add(obj); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so any object is destroyed,
        /// unlike Unity, which refuses to destroy an asset unless the argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the target alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        /// <summary>Clones a whole object tree with its components' fields; references inside the
        /// tree point at the clones. Assets (textures, clips, ...) are copied member by member.</summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return GameObject.CloneTree(go);
            if (original is Component c)
            {
                GameObject g = GameObject.CloneTree(c.gameObject);
                int index = c.gameObject.components.IndexOf(c);
                return g.components[index];
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.id = nextId++;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Returns the first live component of type T in scene order, whether or not its object is
        /// active, unlike Unity, which skips inactive objects by default.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in GameObject.scene.ToList())
                foreach (Component c in g.components)
                    if (c is T t && !c.destroyed) return t;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform component.
            if (this is Transform) { go.DestroyNow(); return; }
            destroyed = true;
            if (this is MonoBehaviour mb) { mb.Call("OnDisable"); mb.Call("OnDestroy"); mb.coroutines.Clear(); }
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && go != null && go.inScene && mb.awoken) mb.Call(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    /// <summary>
    /// progress here is only 0 or 1, unlike Unity, where it climbs through the load.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } = true; public float progress { get { return isDone ? 1 : 0; } } }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal object waitingFor;
        internal float resumeTime;
        internal int resumeFrame;
        internal bool done;
        internal MonoBehaviour owner;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal void Call(string method)
        {
            MethodInfo m = Engine.Method(GetType(), method);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
        }

        /// <summary>Runs the routine up to its first yield at once, as the engine does, then
        /// resumes it from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { root = routine, owner = this };
            co.stack.Push(routine);
            coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        public void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        public void StopAllCoroutines() { foreach (Coroutine co in coroutines.ToList()) StopCoroutine(co); }
    }
}
