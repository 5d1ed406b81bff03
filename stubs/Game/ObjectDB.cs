// Stand-in for the game's ObjectDB, Recipe and StatusEffect (the game is a host: not rebuilt). The item, recipe and
// status effect lists and a name -> item prefab register.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new();
    public List<Recipe> m_recipes = new();
    public List<StatusEffect> m_StatusEffects = new();

    private readonly Dictionary<int, GameObject> m_itemByHash = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        if (m_items.Count == 0) m_items.AddRange(GamePlaceholders.ForWorld().Items);
        UpdateRegisters();
    }

    public void UpdateRegisters()
    {
        m_itemByHash.Clear();
        foreach (GameObject item in m_items)
            if (item != null) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(string name)
    {
        // On a hash miss this stub also scans m_items by exact name; the game's GetItemPrefab
        // answers from its hash table alone and gives null there.
        if (m_itemByHash.TryGetValue(name.GetStableHashCode(), out GameObject prefab) && prefab != null) return prefab;
        foreach (GameObject item in m_items)
            if (item != null && item.name == name) return item;
        return null;
    }
}

public partial class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public float m_qualityResultAmountMultiplier = 1f;
    public CraftingStation m_craftingStation;
    public int m_minStationLevel = 1;
    public bool m_requireOnlyOneIngredient;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public partial class StatusEffect : ScriptableObject
{
    public string m_name = "";
}
