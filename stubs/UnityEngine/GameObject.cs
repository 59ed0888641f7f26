// Stand-in for the Unity engine's GameObject and Transform: a scene list, components, tags, and a
// real transform hierarchy (local and world pose). Not the engine: only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live object of the scene, in the order they were made.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        public Transform transform { get; }
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool live, bool rect = false)
        {
            this.name = name;
            inScene = live;
            transform = rect ? new RectTransform() : new Transform();
            transform.go = this;
            components.Add(transform);
            if (live) scene.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            if (inScene && c is MonoBehaviour mb) Engine.Awaken(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        /// <summary>
        /// includeInactive is ignored, so every object of the subtree is searched, whereas Unity
        /// skips inactive objects unless includeInactive is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject g in transform.Tree())
                list.AddRange(g.components.OfType<T>());
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// This stub has no active state, so any object not yet destroyed matches by name, while
        /// Unity's Find returns only active objects.
        /// </summary>
        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(g => !g.destroyed && g.name == name);
        }
        /// <summary>
        /// A tag that was never defined simply finds nothing here, whereas Unity throws an
        /// exception for a tag that is not in the project's tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return scene.Where(g => !g.destroyed && g.tag == tag).ToArray();
        }

        /// <summary>The engine's primitives; the plane is 10 units square, 11x11 vertices, facing up.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            var mesh = new Mesh { name = type.ToString() };
            // Only the plane gets vertices, and no triangles, normals or UVs, and every other
            // primitive gets an empty mesh, unlike Unity, which builds a full mesh for each
            // primitive.
            if (type == PrimitiveType.Plane)
            {
                var v = new Vector3[121];
                for (int i = 0; i <= 10; i++)
                    for (int j = 0; j <= 10; j++)
                        v[i * 11 + j] = new Vector3(5f - j, 0, 5f - i);
                mesh.vertices = v;
            }
            g.AddComponent<MeshFilter>().mesh = mesh;
            g.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            // Every primitive gets a MeshCollider here, whereas Unity gives a cube a BoxCollider,
            // a sphere a SphereCollider, and a capsule or cylinder a CapsuleCollider.
            g.AddComponent<MeshCollider>();
            return g;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (GameObject child in transform.Children().Select(t => t.gameObject).ToList()) child.DestroyNow();
            foreach (Component c in components.ToList())
                if (!(c is Transform)) c.DestroyNow();
            destroyed = true;
            transform.destroyed = true;
            if (transform.parent != null) transform.parent.children.Remove(transform);
            scene.Remove(this);
        }

        /// <summary>Copies a tree: new objects, each component made anew with its fields copied;
        /// fields that point into the tree point at the copies. The copies wake up in the scene.</summary>
        internal static GameObject CloneTree(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneNode(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (Object o in map.Values.ToList())
                if (o is Component c && !(c is Transform)) RemapFields(c, map);
            foreach (GameObject g in root.transform.Tree().ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    Engine.Awaken(mb);
            return root;
        }
        static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, true, src.transform is RectTransform) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            g.transform.CopyFrom(src.transform);
            if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                CopyFields(c, copy);
                copy.go = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.Children()) CloneNode(child.gameObject, g.transform, map);
            return g;
        }
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.DeclaringType != typeof(MonoBehaviour) && f.DeclaringType != typeof(Behaviour)) yield return f;
        }
        static void CopyFields(Component from, Component to)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, f.GetValue(from));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }
        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
                if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy)) f.SetValue(c, copy);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
        }
        internal IEnumerable<Transform> Children() { return children.ToList(); }
        internal IEnumerable<GameObject> Tree()
        {
            yield return gameObject;
            foreach (Transform c in children.ToList())
                foreach (GameObject g in c.Tree()) yield return g;
        }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }

        Vector3 ParentScale() { return parentT == null ? Vector3.one : parentT.lossyScale; }
        public Vector3 lossyScale { get { return Vector3.Scale(ParentScale(), localScale); } }
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
        }
    }

    /// <summary>A transform with the UI layout of a rect: anchored position and size in pixels.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta; }
        }
    }
}
