// Replacement for the CreatureManager library (not served by any registry): loads the plug-in's creatures from its
// embedded asset bundle and registers them with the game (prefab list, taming/faction/food settings, drops, spawn
// list). Written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace CreatureManager
{
    public enum SpawnArea
    {
        Center,
        Edge,
        Everywhere
    }

    public enum Forest
    {
        Both,
        ForestOnly,
        OutsideForest
    }

    public enum SpawnTime
    {
        Always,
        Day,
        Night
    }

    public enum GlobalKey
    {
        None,
        defeated_eikthyr,
        defeated_gdking,
        defeated_bonemass,
        defeated_dragon,
        defeated_goblinking,
        defeated_queen,
        defeated_fader,
        defeated_serpent,
        KilledTroll,
        killed_surtling,
        KilledBat
    }

    public enum Weather
    {
        None,
        ClearSkies,
        Clear,
        HeathClear,
        LightRain,
        Rain,
        ThunderStorm,
        nofogts,
        SwampRain,
        Darklands_dark,
        Ashrain,
        Snow,
        SnowStorm,
        DeepForestMist,
        Misty,
        Twilight_Snow,
        Twilight_SnowStorm,
        Twilight_Clear,
        Eikthyr,
        GDKing,
        Bonemass,
        Moder,
        GoblinKing,
        Crypt,
        SunkenCrypt
    }

    public class Range
    {
        public float min;
        public float max;

        public Range(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public class Drop
    {
        public Range Amount = new(1, 1);
        /// <summary>Chance in percent (0..100).</summary>
        public float DropChance = 100;
        public bool DropOnePerPlayer = false;
        public bool MultiplyDropByLevel = true;
    }

    public class DropList
    {
        internal readonly Dictionary<string, Drop> drops = new();

        /// <summary>The drop of the named item prefab, created on first use.</summary>
        public Drop this[string prefabName]
        {
            get
            {
                if (!drops.TryGetValue(prefabName, out Drop drop)) drops[prefabName] = drop = new Drop();
                return drop;
            }
        }
    }

    public class Creature
    {
        internal static readonly List<Creature> RegisteredCreatures = new();
        private static readonly Harmony harmony = new("WildBears.Stubs.CreatureManager");
        private static bool patched;
        private static SpawnSystemList spawnList;

        public GameObject Prefab { get; }
        public bool ConfigurationEnabled { get; set; } = true;
        public DropList Drops { get; } = new();

        // Spawn settings: read when a SpawnSystem starts.
        public bool CanSpawn { get; set; } = true;
        public Heightmap.Biome Biome { get; set; } = Heightmap.Biome.Meadows;
        public SpawnArea SpecificSpawnArea { get; set; } = SpawnArea.Everywhere;
        public Forest ForestSpawn { get; set; } = Forest.Both;
        public float SpawnAltitude { get; set; } = 0.5f;
        public Range RequiredAltitude { get; set; } = new(-1000, 1000);
        public Range RequiredOceanDepth { get; set; } = new(0, 0);
        public Range GroupSize { get; set; } = new(1, 1);
        public SpawnTime SpecificSpawnTime { get; set; } = SpawnTime.Always;
        public GlobalKey RequiredGlobalKey { get; set; } = GlobalKey.None;
        public Weather RequiredWeather { get; set; } = Weather.None;
        /// <summary>Chance in percent (0..100).</summary>
        public float SpawnChance { get; set; } = 100;
        public int Maximum { get; set; } = 1;
        public int CheckSpawnInterval { get; set; } = 4;
        public bool CanHaveStars { get; set; } = true;
        public bool AttackImmediately { get; set; } = false;

        // Settings that change a component of the prefab at once; kept here too for when the component is absent.
        private Character.Faction faction;
        private bool canBeTamed;
        private float? fedDuration;
        private float? tamingTime;
        private bool? spawnsTamed;
        private string foodItems = "";

        public Creature(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            EnsurePatched();
            Prefab = ItemManager.Bundles.LoadPrefab(assetBundleFileName, prefabName, folderName);

            Character character = Prefab.GetComponent<Character>();
            if (character != null) faction = character.m_faction;
            canBeTamed = Prefab.GetComponent<Tameable>() != null;
            MonsterAI monsterAI = Prefab.GetComponent<MonsterAI>();
            if (monsterAI != null && monsterAI.m_consumeItems != null)
                foodItems = string.Join(", ", monsterAI.m_consumeItems.Where(i => i != null).Select(i => i.name));

            RegisteredCreatures.Add(this);
            if (ZNetScene.instance != null) ItemManager.Bundles.AddToZNetScene(ZNetScene.instance, Prefab);
        }

        /// <summary>Character.m_faction of the prefab.</summary>
        public Character.Faction Faction
        {
            get => faction;
            set
            {
                faction = value;
                Character character = Prefab.GetComponent<Character>();
                if (character != null) character.m_faction = value;
            }
        }

        /// <summary>False removes the prefab's Tameable; true adds one when missing.</summary>
        public bool CanBeTamed
        {
            get => canBeTamed;
            set
            {
                canBeTamed = value;
                Tameable tameable = Prefab.GetComponent<Tameable>();
                if (!value && tameable != null)
                {
                    UnityEngine.Object.Destroy(tameable);
                }
                else if (value && tameable == null)
                {
                    tameable = Prefab.AddComponent<Tameable>();
                    if (fedDuration.HasValue) tameable.m_fedDuration = fedDuration.Value;
                    if (tamingTime.HasValue) tameable.m_tamingTime = tamingTime.Value;
                    if (spawnsTamed.HasValue) tameable.m_startsTamed = spawnsTamed.Value;
                }
            }
        }

        /// <summary>Tameable.m_fedDuration of the prefab.</summary>
        public float FedDuration
        {
            get => TameableOf() is { } t ? t.m_fedDuration : fedDuration ?? 0;
            set
            {
                fedDuration = value;
                if (TameableOf() is { } tameable) tameable.m_fedDuration = value;
            }
        }

        /// <summary>Tameable.m_tamingTime of the prefab.</summary>
        public float TamingTime
        {
            get => TameableOf() is { } t ? t.m_tamingTime : tamingTime ?? 0;
            set
            {
                tamingTime = value;
                if (TameableOf() is { } tameable) tameable.m_tamingTime = value;
            }
        }

        /// <summary>Tameable.m_startsTamed of the prefab.</summary>
        public bool SpawnsTamed
        {
            get => TameableOf() is { } t ? t.m_startsTamed : spawnsTamed ?? false;
            set
            {
                spawnsTamed = value;
                if (TameableOf() is { } tameable) tameable.m_startsTamed = value;
            }
        }

        /// <summary>Comma separated item prefab names: the MonsterAI's m_consumeItems (resolved through ObjectDB).</summary>
        public string FoodItems
        {
            get => foodItems;
            set
            {
                foodItems = value ?? "";
                if (ObjectDB.instance != null) ApplyFood(ObjectDB.instance);
            }
        }

        private Tameable TameableOf()
        {
            Tameable tameable = Prefab.GetComponent<Tameable>();
            return tameable != null ? tameable : null;
        }

        private static void EnsurePatched()
        {
            if (patched) return;
            patched = true;
            HarmonyMethod Postfix(string name) =>
                new(AccessTools.DeclaredMethod(typeof(Creature), name), Priority.High);
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), postfix: Postfix(nameof(ZNetSceneAwakePostfix)));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: Postfix(nameof(ObjectDBAwakePostfix)));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(SpawnSystem), "Awake"), postfix: Postfix(nameof(SpawnSystemAwakePostfix)));
        }

        private static void ZNetSceneAwakePostfix(ZNetScene __instance)
        {
            foreach (Creature creature in RegisteredCreatures) ItemManager.Bundles.AddToZNetScene(__instance, creature.Prefab);
        }

        private static void ObjectDBAwakePostfix(ObjectDB __instance)
        {
            foreach (Creature creature in RegisteredCreatures)
            {
                creature.ApplyFood(__instance);
                creature.ApplyDrops(__instance);
            }
        }

        /// <summary>One spawn entry per creature with CanSpawn, built from the values at this time.</summary>
        private static void SpawnSystemAwakePostfix(SpawnSystem __instance)
        {
            if (spawnList == null)
            {
                var host = new GameObject("CreatureManager spawn list");
                UnityEngine.Object.DontDestroyOnLoad(host);
                spawnList = host.AddComponent<SpawnSystemList>();
            }
            spawnList.m_spawners ??= new List<SpawnSystem.SpawnData>();
            spawnList.m_spawners.Clear();
            foreach (Creature creature in RegisteredCreatures)
                if (creature.CanSpawn) spawnList.m_spawners.Add(creature.SpawnData());

            __instance.m_spawnLists ??= new List<SpawnSystemList>();
            if (!__instance.m_spawnLists.Contains(spawnList)) __instance.m_spawnLists.Add(spawnList);
        }

        private void ApplyFood(ObjectDB db)
        {
            MonsterAI monsterAI = Prefab.GetComponent<MonsterAI>();
            if (monsterAI == null) return;
            var items = new List<ItemDrop>();
            foreach (string name in foodItems.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                ItemDrop item = ItemManager.Bundles.FindItem(db, name);
                if (item == null) Debug.Log($"CreatureManager: food item '{name}' for {Prefab.name} not found in ObjectDB; skipped.");
                else if (!items.Contains(item)) items.Add(item);
            }
            monsterAI.m_consumeItems = items;
        }

        // Each named item's entries in the CharacterDrop are replaced by this library's drop (chance percent / 100).
        private void ApplyDrops(ObjectDB db)
        {
            if (Drops.drops.Count == 0) return;
            CharacterDrop characterDrop = Prefab.GetComponent<CharacterDrop>();
            if (characterDrop == null) characterDrop = Prefab.AddComponent<CharacterDrop>();
            characterDrop.m_drops ??= new List<CharacterDrop.Drop>();
            foreach (KeyValuePair<string, Drop> entry in Drops.drops)
            {
                GameObject item = db.GetItemPrefab(entry.Key);
                if (item == null)
                {
                    Debug.Log($"CreatureManager: drop item '{entry.Key}' for {Prefab.name} not found in ObjectDB; skipped.");
                    continue;
                }
                characterDrop.m_drops.RemoveAll(d => d != null && d.m_prefab == item);
                characterDrop.m_drops.Add(new CharacterDrop.Drop
                {
                    m_prefab = item,
                    m_amountMin = (int)entry.Value.Amount.min,
                    m_amountMax = (int)entry.Value.Amount.max,
                    m_chance = entry.Value.DropChance / 100f,
                    m_onePerPlayer = entry.Value.DropOnePerPlayer,
                    m_levelMultiplier = entry.Value.MultiplyDropByLevel
                });
            }
        }

        private SpawnSystem.SpawnData SpawnData() => new()
        {
            m_name = Prefab.name,
            m_enabled = true,
            m_prefab = Prefab,
            m_biome = Biome,
            m_biomeArea = SpecificSpawnArea switch
            {
                SpawnArea.Center => Heightmap.BiomeArea.Median,
                SpawnArea.Edge => Heightmap.BiomeArea.Edge,
                _ => Heightmap.BiomeArea.Everything
            },
            m_maxSpawned = Maximum,
            m_spawnInterval = CheckSpawnInterval,
            m_spawnChance = SpawnChance,
            m_requiredGlobalKey = RequiredGlobalKey == GlobalKey.None ? "" : RequiredGlobalKey.ToString(),
            m_requiredEnvironments = RequiredWeather == Weather.None ? new List<string>() : new List<string> { EnvironmentName(RequiredWeather) },
            m_groupSizeMin = (int)Math.Round(GroupSize.min),
            m_groupSizeMax = (int)Math.Round(GroupSize.max),
            m_spawnAtDay = SpecificSpawnTime != SpawnTime.Night,
            m_spawnAtNight = SpecificSpawnTime != SpawnTime.Day,
            m_minAltitude = RequiredAltitude.min,
            m_maxAltitude = RequiredAltitude.max,
            m_inForest = ForestSpawn != Forest.OutsideForest,
            m_outsideForest = ForestSpawn != Forest.ForestOnly,
            m_minOceanDepth = RequiredOceanDepth.min,
            m_maxOceanDepth = RequiredOceanDepth.max,
            m_huntPlayer = AttackImmediately,
            m_groundOffset = SpawnAltitude,
            m_minLevel = 1,
            m_maxLevel = CanHaveStars ? 3 : 1
        };

        private static string EnvironmentName(Weather weather) => weather switch
        {
            Weather.ClearSkies => "Clear",
            Weather.HeathClear => "Heath clear",
            Weather.DeepForestMist => "DeepForest Mist",
            _ => weather.ToString()
        };
    }
}
