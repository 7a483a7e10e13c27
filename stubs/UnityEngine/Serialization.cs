// Stand-in for what Unity's serializer does with scenes and prefabs: Instantiate copies a
// hierarchy with its components' fields, and a scene's serialized fields are filled as Unity
// fills them. Fields that the start leaves null get blank placeholders, since no scene,
// prefab or art is written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Type[] hostTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects and components can be instantiated in this stub; any other Object
            // fails the cast to Component, while Unity also copies assets such as
            // ScriptableObjects.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Host.deferLifecycle++;
            GameObject clone;
            try
            {
                clone = CloneObject(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                }
                clone.transform.SetParent(parent, false);
            }
            finally
            {
                Host.deferLifecycle--;
            }
            Host.FlushActivation();
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            copy.placeholder = source.placeholder;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
                Host.ComponentAdded(cc);
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            for (Type t = from.GetType(); t != null && !hostTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((t == typeof(Transform) || t == typeof(RectTransform)) && !f.IsPublic) continue;
                    if (f.IsInitOnly) continue;
                    // Every instance field that is not readonly is copied, private and
                    // non-serialized ones included, unlike Unity's Instantiate, which copies only
                    // serialized fields and leaves the rest at their initial values in the clone.
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case Events.UnityEventBase unityEvent:
                    return unityEvent.CloneWith(map);
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            // Other values, including instances of serializable classes and dictionaries, are
            // passed by reference, so the clone shares them with the original. Unity's Instantiate
            // gives the clone its own copy of a serialized class instance and does not carry over
            // fields it cannot serialize.
            return value;
        }
    }

    internal static class SceneFiller
    {
        /// <summary>
        /// Unity's serializer goes down ten levels of nested serializable classes; filling here
        /// stops at seven.
        /// </summary>
        const int MaxDepth = 7;
        static readonly HashSet<Component> filled = new HashSet<Component>();
        static readonly Dictionary<Component, HashSet<string>> leftNull = new Dictionary<Component, HashSet<string>>();
        static readonly Dictionary<Component, Transform> placeholderParents = new Dictionary<Component, Transform>();
        static readonly Dictionary<(Component, string), Transform> fieldParents = new Dictionary<(Component, string), Transform>();

        internal static void Reset()
        {
            filled.Clear();
            leftNull.Clear();
            placeholderParents.Clear();
            fieldParents.Clear();
        }

        internal static void PlaceholderParent(Component c, Transform parent, string[] fields)
        {
            if (fields.Length == 0) placeholderParents[c] = parent;
            foreach (string f in fields) fieldParents[(c, f)] = parent;
        }

        internal static void LeaveNull(Component c, string[] fields)
        {
            if (!leftNull.TryGetValue(c, out HashSet<string> set)) leftNull[c] = set = new HashSet<string>();
            foreach (string f in fields) set.Add(f);
        }

        internal static bool IsGameType(Type t)
        {
            return t.Assembly != typeof(Host).Assembly;
        }

        internal static void FillAll(List<GameObject> made)
        {
            foreach (GameObject root in made)
            {
                foreach (Transform t in root.transform.Hierarchy().ToList())
                {
                    foreach (Component c in t.gameObject.components.ToList()) Fill(c, 0);
                }
            }
        }

        internal static void FillPlaceholderComponent(Component c)
        {
            Fill(c, 1);
        }

        static void Fill(Component c, int depth)
        {
            if (!IsGameType(c.GetType()) || filled.Contains(c)) return;
            filled.Add(c);
            leftNull.TryGetValue(c, out HashSet<string> skip);
            Transform parent = placeholderParents.TryGetValue(c, out Transform p) ? p : c.transform;
            FillFields(c, parent, depth, skip);
        }

        static void FillFields(object target, Transform owner, int depth, HashSet<string> skip)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (skip != null && skip.Contains(f.Name)) continue;
                object value = f.GetValue(target);
                Transform parent = target is Component c && fieldParents.TryGetValue((c, f.Name), out Transform p) ? p : owner;
                object result = FillValue(f.FieldType, value, f.Name, parent, depth);
                if (!ReferenceEquals(result, value)) f.SetValue(target, result);
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    yield return f;
                }
            }
        }

        static object FillValue(Type type, object value, string name, Transform owner, int depth)
        {
            if (type == typeof(string)) return value ?? "";
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Object.IsNull((Object)value) ? Placeholder(type, name, owner, depth) : value;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Type element = type.GetElementType();
                Array array = (Array)value ?? Array.CreateInstance(element, 0);
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(FillValue(element, array.GetValue(i), name + " " + i, owner, depth), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)value ?? (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i] = FillValue(element, list[i], name + " " + i, owner, depth);
                }
                return list;
            }
            if (IsSerializableClass(type) && depth < MaxDepth)
            {
                object instance = value ?? Create(type);
                FillFields(instance, owner, depth + 1, null);
                return instance;
            }
            return value;
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) &&
                   !typeof(Delegate).IsAssignableFrom(type) && IsGameType(type);
        }

        static object Create(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static object Placeholder(Type type, string name, Transform owner, int depth)
        {
            if (depth >= MaxDepth || type.IsAbstract) return null;
            if (type == typeof(GameObject))
            {
                return Host.MakePlaceholderChild(owner, name).gameObject;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject child = new GameObject(name);
                child.transform.SetParent(owner, false);
                Component c = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
                Fill(c, depth + 1);
                child.placeholder = true;
                return c;
            }
            Object asset = (Object)Create(type);
            asset.name = name;
            return asset;
        }
    }
}
