// Stand-in for UnityEngine's GameObject (the engine is a host: not rebuilt). A named list of components with a
// Transform; Awake runs when a behaviour is added to, or its object becomes, active in the hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new();
        internal bool m_activeSelf = true;
        // Prefabs (asset bundle contents, the game's placeholder prefabs) are inactive templates: no Awake runs
        // on them or their children. Instantiate makes active clones.
        internal bool m_isPrefab;
        private readonly Transform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform { m_gameObject = this };
            m_components.Add(m_transform);
        }

        public Transform transform => m_transform;

        public bool activeInHierarchy =>
            m_activeSelf && !m_isPrefab && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);

        // Active by its own and its parents' flags, not counting the prefab template state (lookups on prefabs
        // see their children like Unity's prefab editing does).
        internal bool activeIgnoringPrefab =>
            m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeIgnoringPrefab);

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            if (value) RunPendingAwake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_transform;
            var component = (Component)Activator.CreateInstance(componentType, true)!;
            component.m_gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) RunAwake(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T t && !c.m_destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_components)
                if (c is T t && !c.m_destroyed) result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        // Self first, then the children depth-first.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || activeIgnoringPrefab)
            {
                T own = GetComponent<T>();
                if (own != null) return own;
            }
            foreach (Transform child in m_transform.m_children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (includeInactive || activeIgnoringPrefab) result.AddRange(GetComponents<T>());
            foreach (Transform child in m_transform.m_children)
                child.gameObject.CollectInChildren(result, includeInactive);
        }

        // Self first, then the parents.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal void CollectHierarchy(List<GameObject> result)
        {
            result.Add(this);
            foreach (Transform child in m_transform.m_children) child.gameObject.CollectHierarchy(result);
        }

        // Runs Awake, in component order, on each behaviour of an object active in the hierarchy that has not had
        // it yet; then on the children.
        internal static void RunPendingAwake(GameObject go)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour behaviour && !behaviour.m_awoken && !behaviour.m_destroyed && !go.m_destroyed)
                    RunAwake(behaviour);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                RunPendingAwake(child.gameObject);
        }

        private static void RunAwake(MonoBehaviour behaviour)
        {
            behaviour.m_awoken = true;
            InvokeLifecycle(behaviour, "Awake");
        }

        private static readonly Dictionary<(Type, string), MethodInfo> s_lifecycle = new();

        // Unity finds Awake/OnDestroy by name on the runtime type, private ones of base classes included.
        internal static void InvokeLifecycle(MonoBehaviour behaviour, string methodName)
        {
            Type type = behaviour.GetType();
            MethodInfo method;
            lock (s_lifecycle)
            {
                if (!s_lifecycle.TryGetValue((type, methodName), out method))
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                        method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                            null, Type.EmptyTypes, null);
                    s_lifecycle[(type, methodName)] = method;
                }
            }
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
