// Stand-ins for UnityEngine's Component, Behaviour and MonoBehaviour (the engine is a host: not rebuilt). A component
// belongs to one GameObject; the lookups forward to it.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject.transform;

        public override string name
        {
            get => m_gameObject.name;
            set => m_gameObject.name = value;
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public Component GetComponent(System.Type type) => m_gameObject.GetComponent(type);

        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);

        /// <summary>
        /// The lookup here walks every parent whatever its active state; Unity returns only
        /// components on active objects unless includeInactive is set.
        /// </summary>
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
    }
}
