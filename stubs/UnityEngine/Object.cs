// Stand-in for the Unity engine (UnityEngine.dll): objects, components and the scene, with Unity's
// rules for Awake, Destroy, DontDestroyOnLoad and Instantiate. Not the engine; only what the game's
// scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        public string name;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Host.destroyQueue.Add(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.transform.root.gameObject.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>Copies a GameObject's hierarchy: new components with their public and
        /// [SerializeField] fields copied, references into the original pointing at the copies.</summary>
        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here. Unity also accepts a component, copies its
            // object and returns the copy's component.
            GameObject go = (GameObject)original;
            GameObject copy = CloneTree(go, null, map);
            copy.name = go.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                foreach (FieldInfo f in Fields(pair.Key.GetType()))
                {
                    object v = f.GetValue(pair.Key);
                    Object mapped;
                    if (v is Object && map.TryGetValue((Object)v, out mapped)) v = mapped;
                    f.SetValue(pair.Value, v);
                }
            copy.AwakeTree();
            return copy;
        }

        static GameObject CloneTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(go.name);
            copy.active = go.active;
            map[go] = copy;
            foreach (Component c in go.components)
            {
                Component n;
                if (c is RectTransform) n = copy.AddComponent<RectTransform>();
                else if (c is Transform) n = copy.transform;
                else copy.Attach(n = (Component)Activator.CreateInstance(c.GetType()));
                map[c] = n;
            }
            if (parent != null) copy.transform.SetParent(parent);
            foreach (Transform child in go.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly) yield return f;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept, asset;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            if (value) AwakeTree();
        }

        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToList()) c.WakeUp();
            foreach (Transform child in transform.children.ToList()) child.gameObject.AwakeTree();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            if (c is RectTransform)
            {
                ((RectTransform)c).Replace(transform);
                components[0] = c;
                c.gameObject = this;
                transform = (Transform)c;
                return c;
            }
            Attach(c);
            if (activeInHierarchy) c.WakeUp();
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            if (activeInHierarchy)
            {
                list.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children) list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return list.ToArray();
        }

        /// <summary>Finds an active object by its path from a root, such as "A/B/C".</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in Host.Roots())
                if (root.name == parts[0])
                {
                    // A name without '/' matches only a root object here, while Unity searches the
                    // whole hierarchy for it.
                    Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        internal void WakeUp()
        {
            if (awoken || gameObject.asset) return;
            awoken = true;
            Host.Send(this, "Awake");
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        internal int lastFrame;
        object wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Step()
        {
            lastFrame = Host.frame;
            try
            {
                if (routine.MoveNext()) wait = routine.Current;
                else done = true;
            }
            catch (Exception e) { Debug.LogException(e); done = true; }
        }

        internal void Resume()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy) done = true;
            else if (lastFrame != Host.frame && (wait is WWW ? ((WWW)wait).isDone : wait is Coroutine ? ((Coroutine)wait).done : true)) Step();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 position;
        [SerializeField] Vector3 scale = new Vector3(1, 1, 1);
        [SerializeField] Vector3 euler;
        public Transform parent { get; private set; }

        public Vector3 localPosition { get { return position; } set { position = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Transform root { get { return parent == null ? this : parent.root; } }

        /// <summary>The sum of the local positions up to the root; scale and rotation are left out.</summary>
        internal Vector3 worldPosition
        {
            get
            {
                Vector3 p = parent == null ? new Vector3() : parent.worldPosition;
                return new Vector3(p.x + position.x, p.y + position.y);
            }
        }

        /// <summary>
        /// The angles just add, and only z wraps at 360, unlike Unity, which turns by a rotation.
        /// </summary>
        public void Rotate(Vector3 angles) { euler = new Vector3(euler.x + angles.x, euler.y + angles.y, (euler.z + angles.z) % 360); }

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }

        /// <summary>The child at a path of names below this one, such as "B/C", or null.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
            return t;
        }

        internal void Replace(Transform old)
        {
            position = old.position;
            scale = old.scale;
            parent = old.parent;
            if (parent != null) parent.children[parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform c in children) c.parent = this;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        /// <summary>
        /// Treats the anchors as one point and the pivot as the centre. Unity also counts the
        /// anchor spread and the pivot.
        /// </summary>
        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x / 2, anchoredPosition.y - sizeDelta.y / 2); }
            set { Vector2 max = offsetMax; SetOffsets(value, max); }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPosition.x + sizeDelta.x / 2, anchoredPosition.y + sizeDelta.y / 2); }
            set { Vector2 min = offsetMin; SetOffsets(min, value); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            anchoredPosition = new Vector2((min.x + max.x) / 2, (min.y + max.y) / 2);
            sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
        }
    }
}
