// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform,
// RectTransform, Behaviour and MonoBehaviour, with Unity's hierarchy, activation and
// null-on-destroy rules. The frame loop that drives them lives in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;
        internal bool destroyQueued;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            Host.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Host.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // worldPositionStays is not passed on to Cloner, so this acts like the two-argument
            // form, whereas in Unity false keeps the original's local transform values relative to
            // the new parent.
            return Cloner.Instantiate(original, parent);
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        internal bool placeholder;

        public GameObject(string name)
        {
            this.name = name;
            // Every object here gets a RectTransform as its transform, whereas Unity's GameObject
            // constructor adds a plain Transform and only UI objects carry a RectTransform.
            AttachComponent(new RectTransform());
            Host.AddRoot(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                Transform p = transform.parent;
                return p == null ? !InAsset : p.gameObject.activeInHierarchy;
            }
        }

        internal bool InAsset { get { return transform.root.gameObject.isAsset; } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            List<GameObject> all = transform.Hierarchy().Select(t => t.gameObject).ToList();
            Dictionary<GameObject, bool> before = all.ToDictionary(g => g, g => g.activeInHierarchy);
            activeSelfValue = value;
            foreach (GameObject g in all)
            {
                bool now = g.activeInHierarchy;
                if (now == before[g]) continue;
                foreach (Component c in g.components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (now) Host.Activate(mb);
                        else Host.Deactivate(mb);
                    }
                }
            }
        }

        internal void AttachComponent(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponentNoAdd(t) == null) AddComponent(t);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (placeholder) SceneFiller.FillPlaceholderComponent(c);
            Host.ComponentAdded(c);
            return c;
        }

        internal Component GetComponentNoAdd(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            Component c = GetComponentNoAdd(type);
            // Unity's GetComponent never adds a component and gives null when none is found; here
            // an object marked placeholder creates the missing non-abstract component on demand.
            if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                c = AddComponent(type);
            }
            return c;
        }

        internal T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Transform t in transform.Hierarchy())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && t != transform) continue;
                Component c = t.gameObject.GetComponentNoAdd(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return placeholder ? GetComponent<T>() : default(T);
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (Transform t in transform.Hierarchy())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && t != transform) continue;
                found.AddRange(t.gameObject.GetComponents<T>());
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponentNoAdd(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return placeholder ? GetComponent<T>() : default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Host.SceneRoots())
            {
                if (!root.activeInHierarchy) continue;
                Transform found = name.Contains("/") ? FindPath(root.transform, name) : FindByName(root.transform, name);
                if (found != null) return found.gameObject;
            }
            return null;
        }

        static Transform FindByName(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy || t.gameObject.destroyed) return null;
            if (t.name == name) return t;
            foreach (Transform child in t.children)
            {
                Transform found = FindByName(child, name);
                if (found != null) return found;
            }
            return null;
        }

        static Transform FindPath(Transform root, string path)
        {
            string[] parts = path.Trim('/').Split('/');
            if (root.name != parts[0]) return null;
            Transform t = root;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
            }
            return t;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }

        public Transform transform { get { return gameObjectRef?.transform; } }

        public override string name
        {
            get { return gameObjectRef != null ? gameObjectRef.name : base.name; }
            set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentRef != null) t = t.parentRef;
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            // Only offsets are summed up the parent chain, unlike Unity, which also applies the
            // parents' rotation and scale. With a parent at (10,0,0) scaled by 2, a child at local
            // (5,0,0) reads (15,0,0) here, where Unity gives (20,0,0).
            get { return parentRef == null ? localPosition : parentRef.position + localPosition; }
            set { localPosition = parentRef == null ? value : value - parentRef.position; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentRef != null) parentRef.children.Remove(this);
            else Host.RemoveRoot(gameObject);
            parentRef = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Host.AddRoot(gameObject);
            if (worldPositionStays) position = world;
            Host.ActivationChanged(gameObject, wasActive);
        }

        public Transform GetChild(int index)
        {
            // Unity throws for an index past the last child, whereas an object marked placeholder
            // here adds children named "child 0", "child 1" and so on up to that index.
            if (gameObject.placeholder)
            {
                while (children.Count <= index) Host.MakePlaceholderChild(this, "child " + children.Count);
            }
            return children[index];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (next == null && t.gameObject.placeholder) next = Host.MakePlaceholderChild(t, part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, whereas Unity reorders root objects within
            // the scene.
            if (parentRef == null) return;
            List<Transform> list = parentRef.children;
            list.Remove(this);
            index = Math.Max(0, Math.Min(index, list.Count));
            list.Insert(index, this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal IEnumerable<Transform> Hierarchy()
        {
            yield return this;
            foreach (Transform child in children.ToList())
            {
                foreach (Transform t in child.Hierarchy()) yield return t;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 offsetMax;

        public Rect rect
        {
            // The rect is always centred on the pivot and sized by sizeDelta, whereas Unity
            // derives it from the anchors, the pivot and the parent's size. The default 100 by 100
            // gives x and y of -50.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) Host.Activate(mb);
                    else Host.Deactivate(mb);
                }
            }
        }

        internal bool isActiveAndEnabled
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal int awokenFrame;
        internal bool started;
        internal bool enableCalled;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.StopAllCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invoke(this, methodName, time);
        }
    }

    public class ScriptableObject : Object
    {
    }
}
