/*
 * Adds two console commands that remove or spawn WildBears creatures by a type key from
 * CreatureTypeMap or by "all". Removal scans loaded characters, strips the clone suffix from their
 * names and destroys matching networked objects through ZNetScene. Spawning places the mapped
 * prefabs evenly on a 5-unit circle around the local player. Only the "bear" key is mapped, so a
 * new type needs an entry in that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WildBears.Registration;

public static class Commands
{
    // Creature type mappings - add new creature types here
    private static readonly Dictionary<string, List<string>> CreatureTypeMap = new()
    {
        { "bear", new List<string>
            { 
                "wb_bear_black_wild", 
                "wb_bear_brown_wild", 
                "wb_bear_white_wild"
            }
        }
    };
    
    public static void RegisterCommands()
    {
        // Each ConsoleCommand is constructed for its registration; the instances are not kept.
        new Terminal.ConsoleCommand("wb.remove", "Remove WildBears creatures. Usage: wb.remove <type|all>", RemoveCreatures);
        new Terminal.ConsoleCommand("wb.add", "Spawn WildBears creatures. Usage: wb.add <type|all>", AddCreatures);
    }

    private static void RemoveCreatures(Terminal.ConsoleEventArgs args)
    {
        if (args.Length < 2)
        {
            args.Context.AddString("Usage: wb.remove <type|all>");
            args.Context.AddString("Types: bear, all");
            return;
        }

        // args[0] is the command itself, so the type comes from args[1], lowercased so that Bear
        // and BEAR match the map keys.
        string target = args[1].ToLower();
        int count = 0;

        if (target == "all")
        {
            // Remove all WildBears creatures
            foreach (var character in Character.GetAllCharacters().ToList())
            {
                if (character == null) continue;
                // Instantiated objects carry a (Clone) suffix; for example,
                // wb_bear_black_wild(Clone) becomes wb_bear_black_wild.
                string name = character.gameObject.name.Replace("(Clone)", "").Trim();
                if (name.StartsWith("wb_"))
                {
                    ZNetView nview = character.GetComponent<ZNetView>();
                    // Only objects with a valid network view are destroyed and counted.
                    if (nview && nview.IsValid())
                    {
                        ZNetScene.instance.Destroy(character.gameObject);
                        count++;
                    }
                }
            }
            args.Context.AddString($"Removed {count} WildBears creatures");
            return;
        }

        if (!CreatureTypeMap.TryGetValue(target, out var prefabNames))
        {
            args.Context.AddString($"Unknown type: {target}");
            args.Context.AddString("Types: bear, all");
            return;
        }

        foreach (var character in Character.GetAllCharacters().ToList())
        {
            if (character == null) continue;
            string name = character.gameObject.name.Replace("(Clone)", "").Trim();
            // Names must match a map entry exactly once the suffix is stripped.
            if (prefabNames.Contains(name))
            {
                ZNetView nview = character.GetComponent<ZNetView>();
                if (nview && nview.IsValid())
                {
                    ZNetScene.instance.Destroy(character.gameObject);
                    count++;
                }
            }
        }
        args.Context.AddString($"Removed {count} {target} creatures");
    }

    private static void AddCreatures(Terminal.ConsoleEventArgs args)
    {
        if (args.Length < 2)
        {
            args.Context.AddString("Usage: wb.add <type|all>");
            args.Context.AddString("Types: bear, all");
            return;
        }
        
        // Spawn positions are relative to the local player, so the command stops without one.
        Player player = Player.m_localPlayer;
        if (player == null)
        {
            args.Context.AddString("No local player found");
            return;
        }

        string target = args[1].ToLower();
        int count = 0;
        float spawnDistance = 5f;

        // Handle "all" - spawn one of each type in a circle
        if (target == "all")
        {
            // Collect all prefab names
            var allPrefabs = new List<string>();
            foreach (var prefabList in CreatureTypeMap.Values)
                allPrefabs.AddRange(prefabList);
            
            // Example: three prefabs give 120 degrees per step, and index 1 lands at 120 degrees
            // with an offset of about (-2.5, 0, 4.33), lifted 0.5 upward.
            float angleStep = 360f / allPrefabs.Count;
            
            for (int i = 0; i < allPrefabs.Count; i++)
            {
                GameObject prefab = ZNetScene.instance.GetPrefab(allPrefabs[i]);
                // A missing prefab is skipped and not counted but keeps its angle slot, which
                // leaves a gap in the circle.
                if (prefab == null) continue;
                
                float angle = i * angleStep * Mathf.Deg2Rad;
                Vector3 offset = new Vector3(Mathf.Cos(angle) * spawnDistance, 0, Mathf.Sin(angle) * spawnDistance);
                Vector3 spawnPos = player.transform.position + offset + Vector3.up * 0.5f;
                
                UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);
                count++;
            }
            args.Context.AddString($"Spawned {count} creatures");
            return;
        }

        // Handle specific type
        if (!CreatureTypeMap.TryGetValue(target, out var prefabNames))
        {
            args.Context.AddString($"Unknown type: {target}");
            args.Context.AddString("Types: bear, all");
            return;
        }

        // Spawn one of each variant in a circle
        float typeAngleStep = 360f / prefabNames.Count;
        
        for (int i = 0; i < prefabNames.Count; i++)
        {
            GameObject prefab = ZNetScene.instance.GetPrefab(prefabNames[i]);
            if (prefab == null) continue;
            
            float angle = i * typeAngleStep * Mathf.Deg2Rad;
            Vector3 offset = new Vector3(Mathf.Cos(angle) * spawnDistance, 0, Mathf.Sin(angle) * spawnDistance);
            Vector3 spawnPos = player.transform.position + offset + Vector3.up * 0.5f;
            
            UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);
            count++;
        }
        args.Context.AddString($"Spawned {count} {target} creatures");
    }
}
