// Stand-in for the game's ZNetScene, ZNetView, ZDO, ZDOVars and the string hash extension (the game is a host: not
// rebuilt). The scene keeps the prefab lists; a view holds one ZDO, a plain key/value store.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new();
    public List<GameObject> m_nonNetViewPrefabs = new();
    public Dictionary<int, GameObject> m_namedPrefabs = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        // An empty m_prefabs is filled here from GamePlaceholders.ForWorld().ScenePrefabs; the
        // game's Awake registers only the prefabs set on the scene object.
        if (m_prefabs.Count == 0) m_prefabs.AddRange(GamePlaceholders.ForWorld().ScenePrefabs);
        foreach (GameObject prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        foreach (GameObject prefab in m_nonNetViewPrefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public GameObject GetPrefab(string name)
    {
        if (m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab) && prefab != null) return prefab;
        // On a hash miss this stub also searches both prefab lists by exact name; the game's
        // lookup goes by the hash table alone and gives null.
        foreach (GameObject p in m_prefabs)
            if (p != null && p.name == name) return p;
        foreach (GameObject p in m_nonNetViewPrefabs)
            if (p != null && p.name == name) return p;
        return null;
    }

    /// <summary>
    /// Destroys the object on this side only; the game's ZNetScene.Destroy also destroys the
    /// object's ZDO, so that every peer drops it.
    /// </summary>
    public void Destroy(GameObject go) => UnityEngine.Object.Destroy(go);
}

public partial class ZNetView : MonoBehaviour
{
    public static ZDO m_initZDO;

    private ZDO m_zdo;

    private void Awake()
    {
        m_zdo = m_initZDO ?? new ZDO();
        m_initZDO = null;
    }

    public ZDO GetZDO() => m_zdo;

    public bool IsValid() => m_zdo != null;

    /// <summary>
    /// Fixed to true here; in the game it depends on whether this peer owns the view's ZDO.
    /// </summary>
    public bool IsOwner() => true;
}

public partial class ZDO
{
    private readonly Dictionary<int, float> m_floats = new();
    private readonly Dictionary<int, int> m_ints = new();
    private readonly Dictionary<int, long> m_longs = new();
    private readonly Dictionary<int, string> m_strings = new();
    private readonly Dictionary<int, Vector3> m_vecs = new();

    public void Set(string name, float value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, int value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, bool value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, string value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, long value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, Vector3 value) => Set(name.GetStableHashCode(), value);

    public void Set(int hash, float value) => m_floats[hash] = value;
    public void Set(int hash, int value) => m_ints[hash] = value;
    // The game keeps bools as ints.
    public void Set(int hash, bool value) => m_ints[hash] = value ? 1 : 0;
    public void Set(int hash, string value) => m_strings[hash] = value;
    public void Set(int hash, long value) => m_longs[hash] = value;
    public void Set(int hash, Vector3 value) => m_vecs[hash] = value;

    public float GetFloat(string name, float defaultValue = 0f) => GetFloat(name.GetStableHashCode(), defaultValue);
    public int GetInt(string name, int defaultValue = 0) => GetInt(name.GetStableHashCode(), defaultValue);
    public bool GetBool(string name, bool defaultValue = false) => GetBool(name.GetStableHashCode(), defaultValue);
    public string GetString(string name, string defaultValue = "") => GetString(name.GetStableHashCode(), defaultValue);
    public long GetLong(string name, long defaultValue = 0L) => GetLong(name.GetStableHashCode(), defaultValue);
    public Vector3 GetVec3(string name, Vector3 defaultValue) => GetVec3(name.GetStableHashCode(), defaultValue);

    public float GetFloat(int hash, float defaultValue = 0f) => m_floats.TryGetValue(hash, out float v) ? v : defaultValue;
    public int GetInt(int hash, int defaultValue = 0) => m_ints.TryGetValue(hash, out int v) ? v : defaultValue;
    public bool GetBool(int hash, bool defaultValue = false) => m_ints.TryGetValue(hash, out int v) ? v != 0 : defaultValue;
    public string GetString(int hash, string defaultValue = "") => m_strings.TryGetValue(hash, out string v) ? v : defaultValue;
    public long GetLong(int hash, long defaultValue = 0L) => m_longs.TryGetValue(hash, out long v) ? v : defaultValue;
    public Vector3 GetVec3(int hash, Vector3 defaultValue) => m_vecs.TryGetValue(hash, out Vector3 v) ? v : defaultValue;
}

public static partial class ZDOVars
{
    public static readonly int s_stamina = "stamina".GetStableHashCode();
    public static readonly int s_tamed = "tamed".GetStableHashCode();
}

public static partial class StringExtensionMethods
{
    // The game's stable (process-independent) string hash.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash1 = 5381;
            int hash2 = hash1;
            for (int i = 0; i < str.Length && str[i] != '\0'; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ str[i];
                if (i == str.Length - 1 || str[i + 1] == '\0') break;
                hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
            }
            return hash1 + hash2 * 1566083941;
        }
    }
}
