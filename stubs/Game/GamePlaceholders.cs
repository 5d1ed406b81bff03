// Host helper of the game stand-in: builds the game's own prefabs that the plug-in names, as blank placeholders with
// the one component each needs (the game is a host: its content is not rebuilt). ZNetScene and ObjectDB take them
// when their lists start empty; one world shares one set.
using System.Collections.Generic;
using UnityEngine;

public sealed class GamePlaceholders
{
    private static GamePlaceholders s_current;

    public readonly List<GameObject> Items = new();
    public readonly List<GameObject> ScenePrefabs = new();

    // The set the other half of the running world already uses, or a fresh one for a new world.
    public static GamePlaceholders ForWorld()
    {
        GameObject marker = s_current?.Items[0];
        bool inUse = marker != null &&
                     ((ZNetScene.instance != null && ZNetScene.instance.m_prefabs.Contains(marker)) ||
                      (ObjectDB.instance != null && ObjectDB.instance.m_items.Contains(marker)));
        if (!inUse) s_current = Build();
        return s_current;
    }

    public static GamePlaceholders Build()
    {
        var set = new GamePlaceholders();
        set.Items.Add(Item("Honey", ItemDrop.ItemData.ItemType.Consumable));
        set.Items.Add(Item("Raspberry", ItemDrop.ItemData.ItemType.Consumable));
        set.Items.Add(Item("Blueberries", ItemDrop.ItemData.ItemType.Consumable));
        set.Items.Add(Item("Wood", ItemDrop.ItemData.ItemType.Material));
        set.Items.Add(Item("Crystal", ItemDrop.ItemData.ItemType.Material));
        set.Items.Add(Item("BlackMarble", ItemDrop.ItemData.ItemType.Material));
        set.Items.Add(Item("LeatherScraps", ItemDrop.ItemData.ItemType.Material));
        set.Items.Add(Item("RawMeat", ItemDrop.ItemData.ItemType.Material));
        GameObject hammer = Item("Hammer", ItemDrop.ItemData.ItemType.Tool);
        hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = Prefab("_HammerPieceTable").AddComponent<PieceTable>();
        set.Items.Add(hammer);

        set.ScenePrefabs.AddRange(set.Items);
        set.ScenePrefabs.Add(Creature("Neck", "$enemy_neck"));
        set.ScenePrefabs.Add(Creature("Serpent", "$enemy_serpent"));
        set.ScenePrefabs.Add(Station("piece_workbench", "$piece_workbench"));
        set.ScenePrefabs.Add(Station("piece_stonecutter", "$piece_stonecutter"));
        set.ScenePrefabs.Add(Station("forge", "$piece_forge"));
        return set;
    }

    private static GameObject Prefab(string name) => new(name) { m_isPrefab = true };

    private static GameObject Item(string name, ItemDrop.ItemData.ItemType type)
    {
        GameObject prefab = Prefab(name);
        ItemDrop.ItemData.SharedData shared = prefab.AddComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name = "$item_" + name.ToLowerInvariant();
        shared.m_itemType = type;
        return prefab;
    }

    private static GameObject Creature(string name, string displayName)
    {
        GameObject prefab = Prefab(name);
        prefab.AddComponent<Character>().m_name = displayName;
        prefab.AddComponent<CharacterDrop>();
        prefab.AddComponent<ZNetView>();
        return prefab;
    }

    private static GameObject Station(string name, string displayName)
    {
        GameObject prefab = Prefab(name);
        Piece piece = prefab.AddComponent<Piece>();
        piece.m_name = displayName;
        prefab.AddComponent<CraftingStation>().m_name = displayName;
        return prefab;
    }
}
