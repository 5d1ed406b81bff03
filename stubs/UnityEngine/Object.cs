// Stand-in for UnityEngine's Object (the engine is a host: not rebuilt). Unity's null rule, Instantiate (clone a
// GameObject hierarchy and run Awake), Destroy (immediate: there is no frame loop) and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string __name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get => __name;
            set => __name = value;
        }

        // Unity's null rule: a destroyed object compares equal to null and is false as a bool.
        private static bool IsNull(Object o) => (object)o == null || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static GameObject Instantiate(GameObject original)
        {
            GameObject clone = CloneHierarchy(original);
            GameObject.RunPendingAwake(clone);
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = CloneHierarchy(original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            GameObject.RunPendingAwake(clone);
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = CloneHierarchy(original);
            clone.transform.SetParent(parent, false);
            GameObject.RunPendingAwake(clone);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    go.CollectHierarchy(all);
                    // Only OnDestroy is called on the destroyed behaviours here; Unity also calls
                    // OnDisable on each enabled behaviour of an active object before OnDestroy.
                    foreach (GameObject g in all)
                        foreach (Component c in g.m_components.ToArray())
                            if (c is MonoBehaviour mb && mb.m_awoken)
                                GameObject.InvokeLifecycle(mb, "OnDestroy");
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.m_components) c.m_destroyed = true;
                        g.m_destroyed = true;
                    }
                    go.transform.DetachFromParent();
                    break;
                case Transform:
                    // Throws here, where Unity logs this message as an error and leaves the
                    // transform in place.
                    throw new InvalidOperationException("Destroying the transform component is not allowed.");
                case Component component:
                    if (component is MonoBehaviour behaviour && behaviour.m_awoken)
                        GameObject.InvokeLifecycle(behaviour, "OnDestroy");
                    component.gameObject.m_components.Remove(component);
                    component.m_destroyed = true;
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        // There are no scenes to unload, so every object already outlives a scene change.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // Copies the hierarchy: new GameObjects and components with the original's field values. References to
        // GameObjects/components inside the hierarchy point to the clone's counterparts; lists, arrays,
        // dictionaries and sets are copied into new collections (Unity serializes them per object).
        private static GameObject CloneHierarchy(GameObject original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneObjects(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            return root;
        }

        private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map,
            List<(Component, Component)> pairs)
        {
            var clone = new GameObject(source.name);
            clone.m_activeSelf = source.m_activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            if (parent != null)
            {
                // Linked directly: no Awake may run before the fields are copied.
                clone.transform.m_parent = parent;
                parent.m_children.Add(clone.transform);
            }
            foreach (Component c in source.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                copy.m_gameObject = clone;
                clone.m_components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.m_children)
                CloneObjects(child.gameObject, clone.transform, map, pairs);
            return clone;
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_fieldCache = new();

        private static FieldInfo[] CopiedFields(Type type)
        {
            lock (s_fieldCache)
            {
                if (s_fieldCache.TryGetValue(type, out var cached)) return cached;
                var fields = new List<FieldInfo>();
                // Engine bookkeeping on Object/Component/MonoBehaviour is set up for the clone, not copied.
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                    if (t != typeof(MonoBehaviour))
                        fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                return s_fieldCache[type] = fields.ToArray();
            }
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field is copied, private ones without SerializeField included, and
            // the copy's constructors and field initializers never run; Unity's Instantiate
            // carries over only serialized fields, and the others keep the values the new object's
            // initializers give.
            foreach (FieldInfo field in CopiedFields(from.GetType()))
                field.SetValue(to, CopyValue(field.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType()!, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (!type.IsGenericType) return value;
            Type definition = type.GetGenericTypeDefinition();
            if (definition == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type)!;
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (definition == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(type)!;
                foreach (DictionaryEntry entry in (IDictionary)value) copy[entry.Key] = CopyValue(entry.Value, map);
                return copy;
            }
            if (definition == typeof(HashSet<>))
                return Activator.CreateInstance(type, value);
            return value;
        }
    }
}
