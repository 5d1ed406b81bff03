// Stand-ins for UnityEngine's ScriptableObject and Sprite (the engine is a host: not rebuilt). Plain objects.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    // An image reference; nothing is drawn.
    public class Sprite : Object
    {
    }
}
