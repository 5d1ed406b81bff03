/*
 * Builds fifteen creature wrappers (six bears, six cubs and three fish-group creatures) from one
 * asset bundle. It then keeps their prefab components and spawn settings in step with per-creature
 * YAML configs keyed by prefab name. RegisterAll fixes the order: create the wrappers, snapshot
 * each prefab into a CreatureConfig and register it, call FinalizeAndSave, then read the configs
 * back and write them onto prefabs and wrappers. The static properties are the shared state; every
 * later step walks all fifteen and skips any still null. A reload event reapplies the configs, and
 * RefreshConfigsFromPrefabs fills gaps in stored configs from the current prefabs without
 * overwriting values already stored.
 */
using System.Collections.Generic;
using WildBears.YAML;
using UnityEngine;

namespace WildBears.Registration
{
    /// <summary>
    /// All state is static, so there is one set of wrappers per load. Apply and Refresh calls made
    /// before RegisterAll find every property null and skip those creatures, though
    /// RefreshCreatureConfigs still calls FinalizeAndSave at the end.
    /// </summary>
    public static class Creature
    {
        /// <summary>
        /// Adult bear wrappers. The private setters mean only this class assigns them. Each stays
        /// null until RegisterBears runs, which is why every per-creature helper below starts with
        /// a null check.
        /// </summary>
        public static CreatureManager.Creature PandaBear { get; private set; }
        public static CreatureManager.Creature BlackBear { get; private set; }
        public static CreatureManager.Creature BrownBear { get; private set; }
        public static CreatureManager.Creature GrizzlyBear { get; private set; }
        public static CreatureManager.Creature CosmicBear { get; private set; }
        public static CreatureManager.Creature PolarBear { get; private set; }
        
        /// <summary>
        /// Cub wrappers assigned by RegisterBearCubs. Each uses its adult's biome and food list,
        /// but is built with CanSpawn and CanBeTamed false, while every adult has both true. The
        /// factions match the adults except the panda cub, which uses ForestMonsters where the
        /// adult uses AnimalsVeg.
        /// </summary>
        public static CreatureManager.Creature PandaBearCub { get; private set; }
        public static CreatureManager.Creature BlackBearCub { get; private set; }
        public static CreatureManager.Creature BrownBearCub { get; private set; }
        public static CreatureManager.Creature GrizzlyBearCub { get; private set; }
        public static CreatureManager.Creature CosmicBearCub { get; private set; }
        public static CreatureManager.Creature PolarBearCub { get; private set; }

        /// <summary>
        /// Wrappers assigned by RegisterFishCreatures. Their drop entries carry the two raw salmon
        /// items that every bear and cub except the pandas lists in FoodItems.
        /// </summary>
        public static CreatureManager.Creature PondNoodle { get; private set; }
        public static CreatureManager.Creature SockeyeSalmon { get; private set; }
        public static CreatureManager.Creature ChinookSalmon { get; private set; }

        /// <summary>
        /// Entry point that runs the whole pipeline in a fixed order. The wrappers must exist
        /// before RegisterConfigsToYaml reads their prefabs. ApplyYamlConfigurations comes after
        /// FinalizeAndSave, so the values it reads back through GetConfig are the ones
        /// YAML.Creature holds at that point, not the values just computed in memory.
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            // All three Register* helpers pass the same bundleName and the same third argument
            // "assets" to every wrapper constructor, so all fifteen prefabs come from one bundle.
            RegisterBears(bundleName);
            RegisterBearCubs(bundleName);
            RegisterFishCreatures(bundleName);
            // Snapshot step: turns each wrapper's prefab components and spawn settings into a
            // CreatureConfig registered under its prefab name.
            RegisterConfigsToYaml();
            // Called once after all fifteen RegisterCreature calls, not once per creature, so the
            // registrations are finalized as a single batch.
            YAML.Creature.FinalizeAndSave();
            // Write-back step: pushes the configs YAML.Creature now holds onto prefab components
            // and wrapper settings. A creature with no config under its prefab name keeps the
            // values set in code.
            ApplyYamlConfigurations();
        }

        /// <summary>
        /// Creates the six adult bears. They all share altitude 5 to 1000, ocean depth 0 to 0,
        /// GroupSize 0 to 1, Maximum 1, CheckSpawnInterval 600, FedDuration 600 and TamingTime
        /// 1800, three times the fed duration. They differ in biome, faction, food and SpawnChance,
        /// which is 10 for the panda and cosmic bears and 50 for the other four.
        /// </summary>
        private static void RegisterBears(string bundleName)
        {
            // ConfigurationEnabled starts false here, and RegisterCreatureToYaml sets it false
            // again before extraction. The panda is the only adult whose FoodItems is the bamboo
            // bundle and the only adult with faction AnimalsVeg. Like the black bear and both
            // their cubs, it uses the Meadows biome.
            PandaBear = new CreatureManager.Creature(bundleName, "wb_bear_panda_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = true,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.AnimalsVeg,
                FoodItems = "wb_bamboo_bundle",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Meadows,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 10f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            // Drops is indexed by item prefab name. This pair of lines follows every bear and cub
            // and gives each a RawMeat entry with amount 0 to 0 and chance 0.
            PandaBear.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            PandaBear.Drops["RawMeat"].DropChance = 0f;

            // Black bear: same spawn block as the panda except faction ForestMonsters, a
            // comma-separated FoodItems string naming both raw salmon items, and SpawnChance 50.
            BlackBear = new CreatureManager.Creature(bundleName, "wb_bear_black_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = true,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.ForestMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Meadows,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            BlackBear.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            BlackBear.Drops["RawMeat"].DropChance = 0f;

            // Brown bear: identical to the black bear except that its biome is BlackForest.
            BrownBear = new CreatureManager.Creature(bundleName, "wb_bear_brown_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = true,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.ForestMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.BlackForest,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            BrownBear.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            BrownBear.Drops["RawMeat"].DropChance = 0f;

            // Grizzly bear: Plains biome with faction PlainsMonsters. Every other value matches
            // the brown bear.
            GrizzlyBear = new CreatureManager.Creature(bundleName, "wb_bear_grizzly_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = true,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.PlainsMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Plains,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            GrizzlyBear.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            GrizzlyBear.Drops["RawMeat"].DropChance = 0f;

            // Cosmic bear: Mistlands biome and MistlandsMonsters faction, with SpawnChance 10 like
            // the panda rather than the 50 used by the other salmon-eating adults.
            CosmicBear = new CreatureManager.Creature(bundleName, "wb_bear_cosmic_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = true,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.MistlandsMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Mistlands,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 10f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            CosmicBear.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            CosmicBear.Drops["RawMeat"].DropChance = 0f;

            // Polar bear: DeepNorth biome and MountainMonsters faction, with SpawnChance 50.
            PolarBear = new CreatureManager.Creature(bundleName, "wb_bear_polar_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = true,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.MountainMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.DeepNorth,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            PolarBear.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            PolarBear.Drops["RawMeat"].DropChance = 0f;
        }

        /// <summary>
        /// Creates the six cubs. Each copies its adult's biome and food list, but CanSpawn and
        /// CanBeTamed are false and SpawnChance is 50 for all of them, including the panda and
        /// cosmic cubs, whose adults use 10. Because ApplyYamlToCreature reads CanSpawn back from
        /// YAML, a stored config can change it without touching this code.
        /// </summary>
        private static void RegisterBearCubs(string bundleName)
        {
            // Panda cub: Meadows and bamboo like its adult, but faction ForestMonsters.
            PandaBearCub = new CreatureManager.Creature(bundleName, "wb_bear_cub_panda_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = false,
                Faction = Character.Faction.ForestMonsters,
                FoodItems = "wb_bamboo_bundle",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Meadows,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            PandaBearCub.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            PandaBearCub.Drops["RawMeat"].DropChance = 0f;

            // Black cub: Meadows, ForestMonsters and salmon food, matching the black bear apart
            // from the spawn and taming flags.
            BlackBearCub = new CreatureManager.Creature(bundleName, "wb_bear_cub_black_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = false,
                Faction = Character.Faction.ForestMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Meadows,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            BlackBearCub.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            BlackBearCub.Drops["RawMeat"].DropChance = 0f;

            // Brown cub: BlackForest and ForestMonsters, matching the brown bear apart from the
            // spawn and taming flags.
            BrownBearCub = new CreatureManager.Creature(bundleName, "wb_bear_cub_brown_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = false,
                Faction = Character.Faction.ForestMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.BlackForest,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            BrownBearCub.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            BrownBearCub.Drops["RawMeat"].DropChance = 0f;

            // Grizzly cub: Plains and PlainsMonsters, matching the grizzly apart from the spawn
            // and taming flags.
            GrizzlyBearCub = new CreatureManager.Creature(bundleName, "wb_bear_cub_grizzly_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = false,
                Faction = Character.Faction.PlainsMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Plains,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            GrizzlyBearCub.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            GrizzlyBearCub.Drops["RawMeat"].DropChance = 0f;

            // Cosmic cub: Mistlands and MistlandsMonsters, matching the cosmic bear apart from the
            // flags and its SpawnChance of 50.
            CosmicBearCub = new CreatureManager.Creature(bundleName, "wb_bear_cub_cosmic_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = false,
                Faction = Character.Faction.MistlandsMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Mistlands,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            CosmicBearCub.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            CosmicBearCub.Drops["RawMeat"].DropChance = 0f;

            // Polar cub: DeepNorth and MountainMonsters, matching the polar bear apart from the
            // spawn and taming flags.
            PolarBearCub = new CreatureManager.Creature(bundleName, "wb_bear_cub_polar_wild", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = false,
                Faction = Character.Faction.MountainMonsters,
                FoodItems = "wb_chinook_salmon_raw, wb_sockeye_salmon_raw",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.DeepNorth,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            PolarBearCub.Drops["RawMeat"].Amount = new CreatureManager.Range(0f, 0f);
            PolarBearCub.Drops["RawMeat"].DropChance = 0f;
        }

        /// <summary>
        /// Creates PondNoodle and the two salmon. All three are built with CanSpawn false and
        /// CanBeTamed true. Unlike the bears and cubs, their drop entries have nonzero amounts and
        /// chances.
        /// </summary>
        private static void RegisterFishCreatures(string bundleName)
        {
            // PondNoodle uses the Meadows biome, faction ForestMonsters and FoodItems "RawMeat".
            // Its spawn block otherwise matches the bears'.
            PondNoodle = new CreatureManager.Creature(bundleName, "wb_pondnoodle", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.ForestMonsters,
                FoodItems = "RawMeat",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.Meadows,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            // Two separate entries, one per raw salmon item, each with amount exactly 1 (range 1
            // to 1) and chance 50.
            PondNoodle.Drops["wb_sockeye_salmon_raw"].Amount = new CreatureManager.Range(1f, 1f);
            PondNoodle.Drops["wb_sockeye_salmon_raw"].DropChance = 50f;
            PondNoodle.Drops["wb_chinook_salmon_raw"].Amount = new CreatureManager.Range(1f, 1f);
            PondNoodle.Drops["wb_chinook_salmon_raw"].DropChance = 50f;

            // Both salmon use the DeepNorth biome, faction AnimalsVeg and FoodItems "wb_RawMeat".
            SockeyeSalmon = new CreatureManager.Creature(bundleName, "wb_sockeye_salmon", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.AnimalsVeg,
                FoodItems = "wb_RawMeat",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.DeepNorth,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            // Sockeye drops its raw item at chance 100, four times the 25 given to its roe. Both
            // amounts are exactly 1.
            SockeyeSalmon.Drops["wb_sockeye_salmon_raw"].Amount = new CreatureManager.Range(1f, 1f);
            SockeyeSalmon.Drops["wb_sockeye_salmon_raw"].DropChance = 100f;
            SockeyeSalmon.Drops["wb_sockeye_roe"].Amount = new CreatureManager.Range(1f, 1f);
            SockeyeSalmon.Drops["wb_sockeye_roe"].DropChance = 25f;

            ChinookSalmon = new CreatureManager.Creature(bundleName, "wb_chinook_salmon", "assets")
            {
                ConfigurationEnabled = false,
                
                // Wild Bears Specific
                CanSpawn = false,
                SpawnsTamed = false,
                CanBeTamed = true,
                Faction = Character.Faction.AnimalsVeg,
                FoodItems = "wb_RawMeat",
                FedDuration = 600f,
                TamingTime = 1800f,
                Biome = Heightmap.Biome.DeepNorth,
                SpecificSpawnArea = CreatureManager.SpawnArea.Everywhere,
                ForestSpawn = CreatureManager.Forest.Both,
                SpawnAltitude = 10f,
                RequiredAltitude = new CreatureManager.Range(5f, 1000f),
                RequiredOceanDepth = new CreatureManager.Range(0f, 0f),
                SpecificSpawnTime = CreatureManager.SpawnTime.Always,
                RequiredGlobalKey = CreatureManager.GlobalKey.None,
                RequiredWeather = CreatureManager.Weather.ClearSkies,
                SpawnChance = 50f,
                Maximum = 1,
                CheckSpawnInterval = 600,
                GroupSize = new CreatureManager.Range(0f, 1f),
                CanHaveStars = true,
                AttackImmediately = false
            };
            // Chinook mirrors sockeye with its own raw and roe items at the same amounts and
            // chances.
            ChinookSalmon.Drops["wb_chinook_salmon_raw"].Amount = new CreatureManager.Range(1f, 1f);
            ChinookSalmon.Drops["wb_chinook_salmon_raw"].DropChance = 100f;
            ChinookSalmon.Drops["wb_chinook_roe"].Amount = new CreatureManager.Range(1f, 1f);
            ChinookSalmon.Drops["wb_chinook_roe"].DropChance = 25f;
        }

        /// <summary>
        /// Registers all fifteen wrappers in the same order ApplyYamlConfigurations uses. Adding a
        /// creature means adding a property, a Register* block, and a line here, in
        /// ApplyYamlConfigurations, in ApplyYamlConfigsToCreatures and in
        /// RefreshConfigsFromPrefabs.
        /// </summary>
        private static void RegisterConfigsToYaml()
        {
            RegisterCreatureToYaml(PandaBear);
            RegisterCreatureToYaml(BlackBear);
            RegisterCreatureToYaml(BrownBear);
            RegisterCreatureToYaml(GrizzlyBear);
            RegisterCreatureToYaml(CosmicBear);
            RegisterCreatureToYaml(PolarBear);
            RegisterCreatureToYaml(PandaBearCub);
            RegisterCreatureToYaml(BlackBearCub);
            RegisterCreatureToYaml(BrownBearCub);
            RegisterCreatureToYaml(GrizzlyBearCub);
            RegisterCreatureToYaml(CosmicBearCub);
            RegisterCreatureToYaml(PolarBearCub);
            RegisterCreatureToYaml(PondNoodle);
            RegisterCreatureToYaml(SockeyeSalmon);
            RegisterCreatureToYaml(ChinookSalmon);
        }

        /// <summary>
        /// Snapshots one wrapper into the YAML store. A null wrapper is skipped. A wrapper whose
        /// Prefab is null is not checked here, so ExtractCreatureConfig throws on its first
        /// GetComponent call.
        /// </summary>
        private static void RegisterCreatureToYaml(CreatureManager.Creature creature)
        {
            if (creature == null) return;
            // Forces the flag false on every wrapper before extraction, whatever the Register*
            // block set.
            creature.ConfigurationEnabled = false;
            CreatureConfig config = ExtractCreatureConfig(creature);
            // The key is Prefab.name, the same key ApplyYamlToCreature and RefreshCreatureConfigs
            // look up, so a renamed prefab no longer finds a config stored under its old name.
            YAML.Creature.RegisterCreature(creature.Prefab.name, config);
        }

        /// <summary>
        /// Builds a CreatureConfig from the live prefab components plus the wrapper's spawn
        /// settings. Each component section runs only when that component exists. A field whose
        /// source is missing keeps CreatureConfig's own default, and where that default is null,
        /// ApplyYamlToCreature and MergeConfigs treat the field as absent.
        /// </summary>
        private static CreatureConfig ExtractCreatureConfig(CreatureManager.Creature creature)
        {
            // Starts from a fresh object each call, so no state carries over between creatures or
            // between RegisterAll and RefreshCreatureConfigs.
            CreatureConfig config = new CreatureConfig();
            
            // Get the Humanoid and Character components
            Humanoid humanoid = creature.Prefab.GetComponent<Humanoid>();
            // Humanoid and Character are fetched separately. Name and all movement, jump, swim,
            // damage and tolerance fields need Character, while Health needs Humanoid.
            Character character = creature.Prefab.GetComponent<Character>();
            // The true argument makes GetComponentInChildren include inactive children, so a Sadle
            // on a disabled child object is still found.
            Sadle sadle = creature.Prefab.GetComponentInChildren<Sadle>(true);
            // Tameable supplies FedDuration, TamingTime and SpawnsTamed. Without it, those three
            // fields stay unset.
            Tameable tameable = creature.Prefab.GetComponent<Tameable>();
            
            // Base Creature
            if (character != null) config.Name = character.m_name;
            // Health comes only from Humanoid, so a prefab with a Character but no Humanoid
            // records no health, and ApplyYamlToCreature then has no Humanoid to write one to.
            if (humanoid != null) config.Health = humanoid.m_health;
            
            // Stamina
            if (sadle != null)
            {
                // Stamina values come from the Sadle component, not from Character. With no Sadle
                // they stay unset, and ApplyYamlToCreature skips the stamina block as well.
                config.Stamina = sadle.m_maxStamina;
                config.StaminaRegen = sadle.m_staminaRegen;
                config.StaminaRegenHungry = sadle.m_staminaRegenHungry;
            }
            
            // Movement
            if (character != null)
            {
                // The seven movement values are copied as they are. ApplyYamlToCreature writes the
                // same seven fields back, so a round trip with no edits leaves them unchanged.
                config.CrouchSpeed = character.m_crouchSpeed;
                config.WalkSpeed = character.m_walkSpeed;
                config.Speed = character.m_speed;
                config.RunSpeed = character.m_runSpeed;
                config.TurnSpeed = character.m_turnSpeed;
                config.RunTurnSpeed = character.m_runTurnSpeed;
                config.Acceleration = character.m_acceleration;
            }
            
            // Jumping
            if (character != null)
            {
                // Jump values come from the same Character component, one field each, and are
                // written back field by field on apply.
                config.JumpForce = character.m_jumpForce;
                config.JumpForceForward = character.m_jumpForceForward;
                config.JumpForceTiredFactor = character.m_jumpForceTiredFactor;
                config.JumpStaminaUsage = character.m_jumpStaminaUsage;
                config.AirControl = character.m_airControl;
            }
            
            // Swimming
            if (character != null)
            {
                // CanSwim is stored alongside the swim numbers, but on apply each is set
                // independently, so turning CanSwim off does not clear SwimSpeed or the others.
                config.CanSwim = character.m_canSwim;
                config.SwimDepth = character.m_swimDepth;
                config.SwimSpeed = character.m_swimSpeed;
                config.SwimTurnSpeed = character.m_swimTurnSpeed;
                config.SwimAcceleration = character.m_swimAcceleration;
            }
            
            // Damage Modifiers
            if (character != null)
            {
                // A new dictionary is built for each call. Each modifier is stored as its enum
                // member name via ToString rather than as a number, so the YAML holds words that
                // ApplyYamlToCreature parses back with Enum.TryParse. These ten keys are the
                // exact, case-sensitive keys the apply switch recognises.
                config.DamageModifiers = new Dictionary<string, string>();
                HitData.DamageModifiers dmgMods = character.m_damageModifiers;
                config.DamageModifiers["Blunt"] = dmgMods.m_blunt.ToString();
                config.DamageModifiers["Slash"] = dmgMods.m_slash.ToString();
                config.DamageModifiers["Pierce"] = dmgMods.m_pierce.ToString();
                config.DamageModifiers["Chop"] = dmgMods.m_chop.ToString();
                config.DamageModifiers["Pickaxe"] = dmgMods.m_pickaxe.ToString();
                config.DamageModifiers["Fire"] = dmgMods.m_fire.ToString();
                config.DamageModifiers["Frost"] = dmgMods.m_frost.ToString();
                config.DamageModifiers["Lightning"] = dmgMods.m_lightning.ToString();
                config.DamageModifiers["Poison"] = dmgMods.m_poison.ToString();
                config.DamageModifiers["Spirit"] = dmgMods.m_spirit.ToString();
            }
            
            // AI Parameters
            BaseAI baseAI = creature.Prefab.GetComponent<BaseAI>();
            MonsterAI monsterAI = creature.Prefab.GetComponent<MonsterAI>();
            
            if (baseAI != null)
            {
                config.ViewRange = baseAI.m_viewRange;
                config.ViewAngle = baseAI.m_viewAngle;
                config.HearRange = baseAI.m_hearRange;
                // MistVision is a bool on BaseAI but a float in the config: true becomes 1 and
                // false becomes 0. ApplyYamlToCreature maps it back with a greater-than-zero test,
                // so a hand-edited 0.5 also reads as true and -1 as false.
                config.MistVision = baseAI.m_mistVision ? 1f : 0f;
            }
            
            if (monsterAI != null)
            {
                // The MonsterAI fields are skipped together when the prefab has no MonsterAI, even
                // if BaseAI is present.
                config.AlertRange = monsterAI.m_alertRange;
                config.MaxChaseDistance = monsterAI.m_maxChaseDistance;
                config.AttackPlayerObjects = monsterAI.m_attackPlayerObjects;
                config.EnableHuntPlayer = monsterAI.m_enableHuntPlayer;
                config.CirculateWhileCharging = monsterAI.m_circulateWhileCharging;
            }
            
            if (baseAI != null)
            {
                // Aggravatable sits in its own BaseAI block. Reordering the blocks is harmless
                // because extraction only reads components.
                config.Aggravatable = baseAI.m_aggravatable;
            }
            
            // Environmental Tolerances
            if (character != null)
            {
                // The tolerances come from Character, while the avoidance flags a few lines below
                // come from BaseAI. Apply uses the same split.
                config.TolerateFire = character.m_tolerateFire;
                config.TolerateWater = character.m_tolerateWater;
                config.TolerateSmoke = character.m_tolerateSmoke;
                config.TolerateTar = character.m_tolerateTar;
            }
            
            if (baseAI != null)
            {
                config.AvoidFire = baseAI.m_avoidFire;
                config.AfraidOfFire = baseAI.m_afraidOfFire;
                config.AvoidWater = baseAI.m_avoidWater;
            }
            
            // Wild Bears Specific
            config.CanBeTamed = creature.CanBeTamed;
            config.Faction = creature.Faction.ToString();
            config.FoodItems = creature.FoodItems;
            if (tameable != null)
            {
                // FedDuration and TamingTime are read from the prefab's Tameable, not from the
                // FedDuration and TamingTime properties set on the wrapper in the Register*
                // blocks.
                config.FedDuration = tameable.m_fedDuration;
                config.TamingTime = tameable.m_tamingTime;
            }
            
            // Advanced Taming Properties - set defaults since they're not stored on creature wrapper
            config.FoodWhitelist = new List<string>();
            config.FoodBlacklist = new List<string>();
            config.FlatHealItems = new Dictionary<string, float>();
            config.FoodHealMultiplier = 1f;
            config.FoodHealCooldown = 10f;
            config.ArmorBufferAmount = 0f;
            config.ArmorRegenRate = 5f;
            config.ArmorRegenDelay = 5f;
            config.RestEnabled = false;
            config.RestStartTime = "20:00";
            config.RestEndTime = "08:00";
            config.RestPiecePrefab = "";
            config.RestRadius = 10f;
            config.RestHealthRegen = 10f;
            config.RestStaminaRegen = 10f;
            config.RestArmorRegen = 10f;
            config.RestStartSFX = "";
            config.RestStartVFX = "";
            config.RestEndSFX = "";
            config.RestEndVFX = "";
            config.RespawnEnabled = false;
            config.RespawnCooldown = 600f;
            config.RespawnPiecePrefab = "";
            config.RespawnSaveInventory = true;
            config.RespawnDropTombstone = false;
            config.RespawnTombstonePrefab = "";
            config.RespawnSFX = "";
            config.RespawnVFX = "";
            
            // CanSpawn comes from the wrapper, but SpawnsTamed comes from Tameable.m_startsTamed,
            // not from the wrapper's SpawnsTamed. Without a Tameable it is left unset.
            config.CanSpawn = creature.CanSpawn;
            if (tameable != null)
                config.SpawnsTamed = tameable.m_startsTamed;
            // The enum spawn settings are stored by member name so the YAML can be edited as text.
            // ApplyYamlToCreature parses each one back and keeps the wrapper value for any string
            // that does not parse.
            config.Biome = creature.Biome.ToString();
            config.SpecificSpawnArea = creature.SpecificSpawnArea.ToString();
            config.ForestSpawn = creature.ForestSpawn.ToString();
            config.SpawnAltitude = creature.SpawnAltitude;
            // Each range becomes a RangeConfig with Min and Max copied from the wrapper's min and
            // max. For example, RequiredAltitude 5 to 1000 gives Min 5 and Max 1000, and GroupSize
            // 0 to 1 gives Min 0 and Max 1.
            config.RequiredAltitude = new RangeConfig { Min = creature.RequiredAltitude.min, Max = creature.RequiredAltitude.max };
            config.RequiredOceanDepth = new RangeConfig { Min = creature.RequiredOceanDepth.min, Max = creature.RequiredOceanDepth.max };
            config.SpecificSpawnTime = creature.SpecificSpawnTime.ToString();
            config.RequiredGlobalKey = creature.RequiredGlobalKey.ToString();
            config.RequiredWeather = creature.RequiredWeather.ToString();
            config.SpawnChance = creature.SpawnChance;
            config.Maximum = creature.Maximum;
            config.CheckSpawnInterval = creature.CheckSpawnInterval;
            config.GroupSize = new RangeConfig { Min = creature.GroupSize.min, Max = creature.GroupSize.max };
            config.CanHaveStars = creature.CanHaveStars;
            config.AttackImmediately = creature.AttackImmediately;
            
            // Drops
            CharacterDrop characterDrop = creature.Prefab.GetComponent<CharacterDrop>();
            // Drops are recorded only when a CharacterDrop exists and holds at least one entry.
            // Otherwise config.Drops is not assigned here, and on apply a null or empty Drops
            // leaves the prefab's drop list as it is.
            if (characterDrop != null && characterDrop.m_drops.Count > 0)
            {
                config.Drops = new Dictionary<string, DropConfig>();
                foreach (CharacterDrop.Drop drop in characterDrop.m_drops)
                {
                    // Entries with no item prefab are skipped. The key is the item's prefab name,
                    // so two entries for the same item collapse into the last one read.
                    if (drop.m_prefab != null)
                    {
                        // Amount keeps m_amountMin and m_amountMax in a RangeConfig, and
                        // DropChance copies m_chance unchanged. Per-drop flags such as
                        // m_onePerPlayer are not recorded.
                        DropConfig dropConfig = new DropConfig
                        {
                            Amount = new RangeConfig { Min = drop.m_amountMin, Max = drop.m_amountMax },
                            DropChance = drop.m_chance
                        };
                        config.Drops[drop.m_prefab.name] = dropConfig;
                    }
                }
            }
            
            return config;
        }

        /// <summary>
        /// Pushes the YAML configs onto all fifteen creatures at the end of RegisterAll. Its body
        /// is the same list as ApplyYamlConfigsToCreatures, which serves the reload event.
        /// </summary>
        private static void ApplyYamlConfigurations()
        {
            ApplyYamlToCreature(PandaBear);
            ApplyYamlToCreature(BlackBear);
            ApplyYamlToCreature(BrownBear);
            ApplyYamlToCreature(GrizzlyBear);
            ApplyYamlToCreature(CosmicBear);
            ApplyYamlToCreature(PolarBear);
            ApplyYamlToCreature(PandaBearCub);
            ApplyYamlToCreature(BlackBearCub);
            ApplyYamlToCreature(BrownBearCub);
            ApplyYamlToCreature(GrizzlyBearCub);
            ApplyYamlToCreature(CosmicBearCub);
            ApplyYamlToCreature(PolarBearCub);
            ApplyYamlToCreature(PondNoodle);
            ApplyYamlToCreature(SockeyeSalmon);
            ApplyYamlToCreature(ChinookSalmon);
        }

        /// <summary>
        /// Applies one config to the prefab components and the wrapper. Every field is optional:
        /// nullable values apply only when HasValue is true, strings only when non-empty and
        /// parseable, and ranges only when non-null. A config that holds only Health therefore
        /// changes just the health. With no config under the prefab name, nothing changes.
        /// </summary>
        private static void ApplyYamlToCreature(CreatureManager.Creature creature)
        {
            if (creature == null) return;

            // Looked up by prefab name, matching RegisterCreatureToYaml. Only the wrapper is
            // null-checked above, so a null Prefab throws here.
            CreatureConfig config = YAML.Creature.GetConfig(creature.Prefab.name);
            if (config == null) return;

            // Get components
            Humanoid humanoid = creature.Prefab.GetComponent<Humanoid>();
            Character character = creature.Prefab.GetComponent<Character>();
            // Components are found the same way as in ExtractCreatureConfig, including inactive
            // children for Sadle, so each value returns to the component it came from.
            Sadle sadle = creature.Prefab.GetComponentInChildren<Sadle>(true);
            Tameable tameable = creature.Prefab.GetComponent<Tameable>();
            BaseAI baseAI = creature.Prefab.GetComponent<BaseAI>();
            MonsterAI monsterAI = creature.Prefab.GetComponent<MonsterAI>();

            // Apply Base Creature
            if (config.Health.HasValue && humanoid != null)
                humanoid.m_health = config.Health.Value;

            // Apply Stamina
            if (sadle != null)
            {
                // The three stamina values apply only to a Sadle. A config carrying stamina for a
                // prefab without one is ignored silently.
                if (config.Stamina.HasValue)
                    sadle.m_maxStamina = config.Stamina.Value;
                if (config.StaminaRegen.HasValue)
                    sadle.m_staminaRegen = config.StaminaRegen.Value;
                if (config.StaminaRegenHungry.HasValue)
                    sadle.m_staminaRegenHungry = config.StaminaRegenHungry.Value;
            }

            // Apply Damage Modifiers
            if (config.DamageModifiers != null && character != null)
            {
                // An entry takes effect only if its value parses as a HitData.DamageModifier,
                // either by member name (case-sensitive in this overload) or as a numeric string,
                // and its key is one of the ten cases below. Anything else, such as an unknown
                // word, is skipped without error, and modifiers with no entry keep their current
                // value.
                foreach (var kvp in config.DamageModifiers)
                {
                    HitData.DamageModifier modifier;
                    if (System.Enum.TryParse<HitData.DamageModifier>(kvp.Value, out modifier))
                    {
                        // The string switch is case-sensitive, so only the exact key spellings
                        // written by ExtractCreatureConfig apply. For example, "blunt" in lower
                        // case matches no case.
                        switch (kvp.Key)
                        {
                            case "Blunt":
                                character.m_damageModifiers.m_blunt = modifier;
                                break;
                            case "Slash":
                                character.m_damageModifiers.m_slash = modifier;
                                break;
                            case "Pierce":
                                character.m_damageModifiers.m_pierce = modifier;
                                break;
                            case "Chop":
                                character.m_damageModifiers.m_chop = modifier;
                                break;
                            case "Pickaxe":
                                character.m_damageModifiers.m_pickaxe = modifier;
                                break;
                            case "Fire":
                                character.m_damageModifiers.m_fire = modifier;
                                break;
                            case "Frost":
                                character.m_damageModifiers.m_frost = modifier;
                                break;
                            case "Lightning":
                                character.m_damageModifiers.m_lightning = modifier;
                                break;
                            case "Poison":
                                character.m_damageModifiers.m_poison = modifier;
                                break;
                            case "Spirit":
                                character.m_damageModifiers.m_spirit = modifier;
                                break;
                        }
                    }
                }
            }

            // Apply Movement
            if (character != null)
            {
                // Each movement field is applied on its own, so a config may override just
                // RunSpeed and leave the other six as the prefab had them.
                if (config.CrouchSpeed.HasValue)
                    character.m_crouchSpeed = config.CrouchSpeed.Value;
                if (config.WalkSpeed.HasValue)
                    character.m_walkSpeed = config.WalkSpeed.Value;
                if (config.Speed.HasValue)
                    character.m_speed = config.Speed.Value;
                if (config.RunSpeed.HasValue)
                    character.m_runSpeed = config.RunSpeed.Value;
                if (config.TurnSpeed.HasValue)
                    character.m_turnSpeed = config.TurnSpeed.Value;
                if (config.RunTurnSpeed.HasValue)
                    character.m_runTurnSpeed = config.RunTurnSpeed.Value;
                if (config.Acceleration.HasValue)
                    character.m_acceleration = config.Acceleration.Value;
            }

            // Apply Jumping
            if (character != null)
            {
                // Jump fields follow the same pattern: each one is written only when the config
                // has a value.
                if (config.JumpForce.HasValue)
                    character.m_jumpForce = config.JumpForce.Value;
                if (config.JumpForceForward.HasValue)
                    character.m_jumpForceForward = config.JumpForceForward.Value;
                if (config.JumpForceTiredFactor.HasValue)
                    character.m_jumpForceTiredFactor = config.JumpForceTiredFactor.Value;
                if (config.JumpStaminaUsage.HasValue)
                    character.m_jumpStaminaUsage = config.JumpStaminaUsage.Value;
                if (config.AirControl.HasValue)
                    character.m_airControl = config.AirControl.Value;
            }

            // Apply Swimming
            if (character != null)
            {
                // The swim fields are independent; setting CanSwim to false does not reset
                // SwimDepth or the speeds.
                if (config.CanSwim.HasValue)
                    character.m_canSwim = config.CanSwim.Value;
                if (config.SwimDepth.HasValue)
                    character.m_swimDepth = config.SwimDepth.Value;
                if (config.SwimSpeed.HasValue)
                    character.m_swimSpeed = config.SwimSpeed.Value;
                if (config.SwimTurnSpeed.HasValue)
                    character.m_swimTurnSpeed = config.SwimTurnSpeed.Value;
                if (config.SwimAcceleration.HasValue)
                    character.m_swimAcceleration = config.SwimAcceleration.Value;
            }

            // Apply AI Parameters
            if (baseAI != null)
            {
                // BaseAI values are written to the component found on the prefab root, the same
                // one extraction read from.
                if (config.ViewRange.HasValue)
                    baseAI.m_viewRange = config.ViewRange.Value;
                if (config.ViewAngle.HasValue)
                    baseAI.m_viewAngle = config.ViewAngle.Value;
                if (config.HearRange.HasValue)
                    baseAI.m_hearRange = config.HearRange.Value;
                // Any positive value enables mist vision: 1 or 0.5 gives true, and 0 or a negative
                // value gives false.
                if (config.MistVision.HasValue)
                    baseAI.m_mistVision = config.MistVision.Value > 0f;
            }

            if (monsterAI != null)
            {
                // MonsterAI settings are skipped when the prefab has no MonsterAI, whatever the
                // config holds.
                if (config.AlertRange.HasValue)
                    monsterAI.m_alertRange = config.AlertRange.Value;
                if (config.MaxChaseDistance.HasValue)
                    monsterAI.m_maxChaseDistance = config.MaxChaseDistance.Value;
                if (config.AttackPlayerObjects.HasValue)
                    monsterAI.m_attackPlayerObjects = config.AttackPlayerObjects.Value;
                if (config.EnableHuntPlayer.HasValue)
                    monsterAI.m_enableHuntPlayer = config.EnableHuntPlayer.Value;
                if (config.CirculateWhileCharging.HasValue)
                    monsterAI.m_circulateWhileCharging = config.CirculateWhileCharging.Value;
            }

            if (baseAI != null)
            {
                // Aggravatable goes to BaseAI, like the view and hearing values above.
                if (config.Aggravatable.HasValue)
                    baseAI.m_aggravatable = config.Aggravatable.Value;
            }

            // Apply Environmental Tolerances
            if (character != null)
            {
                // Tolerances are written to Character, matching where ExtractCreatureConfig read
                // them.
                if (config.TolerateFire.HasValue)
                    character.m_tolerateFire = config.TolerateFire.Value;
                if (config.TolerateWater.HasValue)
                    character.m_tolerateWater = config.TolerateWater.Value;
                if (config.TolerateSmoke.HasValue)
                    character.m_tolerateSmoke = config.TolerateSmoke.Value;
                if (config.TolerateTar.HasValue)
                    character.m_tolerateTar = config.TolerateTar.Value;
            }

            if (baseAI != null)
            {
                // The avoidance flags go to BaseAI, not Character, mirroring extraction.
                if (config.AvoidFire.HasValue)
                    baseAI.m_avoidFire = config.AvoidFire.Value;
                if (config.AfraidOfFire.HasValue)
                    baseAI.m_afraidOfFire = config.AfraidOfFire.Value;
                if (config.AvoidWater.HasValue)
                    baseAI.m_avoidWater = config.AvoidWater.Value;
            }

            // Apply Wild Bears Specific
            if (!string.IsNullOrEmpty(config.Faction) && character != null)
            {
                // Faction is written to Character.m_faction only. The wrapper's Faction, which
                // ExtractCreatureConfig reads, is not changed, so a later extraction still reports
                // the wrapper's value.
                Character.Faction faction;
                if (System.Enum.TryParse<Character.Faction>(config.Faction, out faction))
                    character.m_faction = faction;
            }
            // FoodItems is copied to the wrapper as one whole string. A null or empty value keeps
            // the current list.
            if (!string.IsNullOrEmpty(config.FoodItems))
                creature.FoodItems = config.FoodItems;
            if (tameable != null)
            {
                // FedDuration and TamingTime go to the prefab's Tameable, the same source
                // ExtractCreatureConfig reads. The wrapper properties of the same name are not
                // touched.
                if (config.FedDuration.HasValue)
                    tameable.m_fedDuration = config.FedDuration.Value;
                if (config.TamingTime.HasValue)
                    tameable.m_tamingTime = config.TamingTime.Value;
            }

            // Apply CanSpawn
            if (config.CanSpawn.HasValue)
                creature.CanSpawn = config.CanSpawn.Value;

            // Apply SpawnsTamed
            if (tameable != null && config.SpawnsTamed.HasValue)
                tameable.m_startsTamed = config.SpawnsTamed.Value;

            // Apply spawn parameters from config
            if (!string.IsNullOrEmpty(config.Biome))
            {
                // Each enum spawn setting follows one pattern: skip when empty, parse by member
                // name (or numeric string), and keep the wrapper value when parsing fails. For
                // example, a misspelled "Meadow" leaves Meadows in place.
                Heightmap.Biome biome;
                if (System.Enum.TryParse<Heightmap.Biome>(config.Biome, out biome))
                    creature.Biome = biome;
            }
            if (!string.IsNullOrEmpty(config.SpecificSpawnArea))
            {
                CreatureManager.SpawnArea spawnArea;
                // Same parse-or-keep pattern for the spawn area.
                if (System.Enum.TryParse<CreatureManager.SpawnArea>(config.SpecificSpawnArea, out spawnArea))
                    creature.SpecificSpawnArea = spawnArea;
            }
            if (!string.IsNullOrEmpty(config.ForestSpawn))
            {
                CreatureManager.Forest forest;
                // Same parse-or-keep pattern for the forest setting.
                if (System.Enum.TryParse<CreatureManager.Forest>(config.ForestSpawn, out forest))
                    creature.ForestSpawn = forest;
            }
            // SpawnAltitude is a plain number and is applied whenever present.
            if (config.SpawnAltitude.HasValue)
                creature.SpawnAltitude = config.SpawnAltitude.Value;
            // Each range is rebuilt from Min and Max. A RangeConfig present in the YAML replaces
            // both ends at once, with Min and Max passed through as given.
            if (config.RequiredAltitude != null)
                creature.RequiredAltitude = new CreatureManager.Range(config.RequiredAltitude.Min, config.RequiredAltitude.Max);
            if (config.RequiredOceanDepth != null)
                creature.RequiredOceanDepth = new CreatureManager.Range(config.RequiredOceanDepth.Min, config.RequiredOceanDepth.Max);
            if (!string.IsNullOrEmpty(config.SpecificSpawnTime))
            {
                CreatureManager.SpawnTime spawnTime;
                // Same parse-or-keep pattern for spawn time.
                if (System.Enum.TryParse<CreatureManager.SpawnTime>(config.SpecificSpawnTime, out spawnTime))
                    creature.SpecificSpawnTime = spawnTime;
            }
            if (!string.IsNullOrEmpty(config.RequiredGlobalKey))
            {
                CreatureManager.GlobalKey globalKey;
                // Same parse-or-keep pattern for the global key.
                if (System.Enum.TryParse<CreatureManager.GlobalKey>(config.RequiredGlobalKey, out globalKey))
                    creature.RequiredGlobalKey = globalKey;
            }
            if (!string.IsNullOrEmpty(config.RequiredWeather))
            {
                CreatureManager.Weather weather;
                // Same parse-or-keep pattern for weather.
                if (System.Enum.TryParse<CreatureManager.Weather>(config.RequiredWeather, out weather))
                    creature.RequiredWeather = weather;
            }
            // SpawnChance, Maximum and CheckSpawnInterval are copied straight to the wrapper when
            // present, with no range adjustment.
            if (config.SpawnChance.HasValue)
                creature.SpawnChance = config.SpawnChance.Value;
            if (config.Maximum.HasValue)
                creature.Maximum = config.Maximum.Value;
            if (config.CheckSpawnInterval.HasValue)
                creature.CheckSpawnInterval = config.CheckSpawnInterval.Value;
            // GroupSize is rebuilt from its RangeConfig, like the altitude and depth ranges.
            if (config.GroupSize != null)
                creature.GroupSize = new CreatureManager.Range(config.GroupSize.Min, config.GroupSize.Max);
            if (config.CanHaveStars.HasValue)
                creature.CanHaveStars = config.CanHaveStars.Value;
            if (config.AttackImmediately.HasValue)
                creature.AttackImmediately = config.AttackImmediately.Value;

            // Apply Drops from config
            if (config.Drops != null && config.Drops.Count > 0)
            {
                // Runs only when the config names at least one drop, and only if the prefab has a
                // CharacterDrop to hold them.
                CharacterDrop characterDrop = creature.Prefab.GetComponent<CharacterDrop>();
                if (characterDrop != null)
                {
                    // The list is cleared before any lookup, so the config's Drops map replaces
                    // the prefab's drops entirely. If ObjectDB.instance is null or no key resolves
                    // to an item, every entry is skipped and the creature ends with an empty drop
                    // list.
                    characterDrop.m_drops.Clear();
                    foreach (var dropKvp in config.Drops)
                    {
                        // Items are looked up by the YAML key, which ExtractCreatureConfig wrote
                        // as the item prefab name. A key that is not found drops that entry only.
                        GameObject itemPrefab = ObjectDB.instance?.GetItemPrefab(dropKvp.Key);
                        if (itemPrefab != null)
                        {
                            // The amounts are cast to int, which truncates: Min 1.9 becomes 1 and
                            // Max 2.5 becomes 2. A missing Amount gives 1 to 1 and a missing
                            // DropChance gives 1. m_onePerPlayer false and m_levelMultiplier true
                            // are set on every rebuilt drop, whatever the prefab had before.
                            CharacterDrop.Drop drop = new CharacterDrop.Drop
                            {
                                m_prefab = itemPrefab,
                                m_amountMin = dropKvp.Value.Amount != null ? (int)dropKvp.Value.Amount.Min : 1,
                                m_amountMax = dropKvp.Value.Amount != null ? (int)dropKvp.Value.Amount.Max : 1,
                                m_chance = dropKvp.Value.DropChance ?? 1f,
                                m_onePerPlayer = false,
                                m_levelMultiplier = true
                            };
                            // Entries are added in the dictionary's enumeration order, one per
                            // resolved key.
                            characterDrop.m_drops.Add(drop);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same fifteen calls as ApplyYamlConfigurations. This is the handler SubscribeToYamlReload
        /// attaches, so edited YAML reaches the prefabs without re-registering. Repeated runs give
        /// the same result, since each pass sets the same fields and rebuilds drops from scratch.
        /// </summary>
        private static void ApplyYamlConfigsToCreatures()
        {
            ApplyYamlToCreature(PandaBear);
            ApplyYamlToCreature(BlackBear);
            ApplyYamlToCreature(BrownBear);
            ApplyYamlToCreature(GrizzlyBear);
            ApplyYamlToCreature(CosmicBear);
            ApplyYamlToCreature(PolarBear);
            ApplyYamlToCreature(PandaBearCub);
            ApplyYamlToCreature(BlackBearCub);
            ApplyYamlToCreature(BrownBearCub);
            ApplyYamlToCreature(GrizzlyBearCub);
            ApplyYamlToCreature(CosmicBearCub);
            ApplyYamlToCreature(PolarBearCub);
            ApplyYamlToCreature(PondNoodle);
            ApplyYamlToCreature(SockeyeSalmon);
            ApplyYamlToCreature(ChinookSalmon);
        }

        public static void SubscribeToYamlReload()
        {
            // Each call adds the handler once more, so calling this twice makes every reload apply
            // the configs twice. Nothing in this class removes it.
            YAML.Creature.OnConfigReloaded += ApplyYamlConfigsToCreatures;
        }

        /// <summary>
        /// Refreshes the YAML creature configs from the prefabs and saves them.
        /// </summary>
        public static void RefreshConfigsFromPrefabs()
        {
            // Passes all fifteen wrappers as one params array. Null entries are skipped inside.
            RefreshCreatureConfigs(
                PandaBear, BlackBear, BrownBear, GrizzlyBear, CosmicBear, PolarBear,
                PandaBearCub, BlackBearCub, BrownBearCub, GrizzlyBearCub, CosmicBearCub, PolarBearCub,
                PondNoodle, SockeyeSalmon, ChinookSalmon
            );
        }

        /// <summary>
        /// For each creature, compares the stored config with a fresh snapshot of the prefab. An
        /// existing config is filled in place by MergeConfigs and keeps its own values. A creature
        /// with no stored config gets the snapshot registered. FinalizeAndSave runs once after the
        /// loop, even if every creature was skipped.
        /// </summary>
        private static void RefreshCreatureConfigs(params CreatureManager.Creature[] creatures)
        {
            foreach (var creature in creatures)
            {
                // Unlike RegisterCreatureToYaml, this also skips a wrapper whose Prefab is null,
                // so a half-built wrapper cannot throw here.
                if (creature == null || creature.Prefab == null)
                {
                    continue;
                }

                CreatureConfig existingConfig = YAML.Creature.GetConfig(creature.Prefab.name);
                // If ApplyYamlToCreature has already run, this snapshot includes the values it
                // wrote to the components, so gaps are filled with those applied values rather
                // than the prefab's original ones.
                CreatureConfig prefabConfig = ExtractCreatureConfig(creature);

                // In this branch the object returned by GetConfig is changed directly, and
                // RegisterCreature is not called again for it.
                if (existingConfig != null)
                {
                    // Merge: existing values are kept, prefab values fill the missing ones
                    MergeConfigs(existingConfig, prefabConfig);
                }
                else
                {
                    // New creature: use prefab extraction
                    YAML.Creature.RegisterCreature(creature.Prefab.name, prefabConfig);
                }
            }

            YAML.Creature.FinalizeAndSave();
        }

        /// <summary>
        /// Fills each null property of existing from prefab. A set value always wins, even false or
        /// 0. For example, an existing Health of null with a prefab value of 300 becomes 300, while
        /// an existing 500 stays 500. Only null counts as missing, so an empty string or empty list
        /// is kept.
        /// </summary>
        private static void MergeConfigs(CreatureConfig existing, CreatureConfig prefab)
        {
            // Fill each missing property from the prefab, existing value wins
            existing.Health ??= prefab.Health;
            // Stamina values stay null in both configs when the prefab has no Sadle, so they
            // remain unset after merging.
            existing.Stamina ??= prefab.Stamina;
            existing.StaminaRegen ??= prefab.StaminaRegen;
            existing.StaminaRegenHungry ??= prefab.StaminaRegenHungry;
            // The dictionary is taken whole, by reference, not merged key by key. An existing map
            // that lacks "Fire" does not gain it from the prefab.
            if (existing.DamageModifiers == null && prefab.DamageModifiers != null)
                existing.DamageModifiers = prefab.DamageModifiers;
            existing.CrouchSpeed ??= prefab.CrouchSpeed;
            existing.WalkSpeed ??= prefab.WalkSpeed;
            existing.Speed ??= prefab.Speed;
            existing.RunSpeed ??= prefab.RunSpeed;
            existing.TurnSpeed ??= prefab.TurnSpeed;
            existing.RunTurnSpeed ??= prefab.RunTurnSpeed;
            existing.Acceleration ??= prefab.Acceleration;
            existing.JumpForce ??= prefab.JumpForce;
            existing.JumpForceForward ??= prefab.JumpForceForward;
            existing.JumpForceTiredFactor ??= prefab.JumpForceTiredFactor;
            existing.JumpStaminaUsage ??= prefab.JumpStaminaUsage;
            existing.AirControl ??= prefab.AirControl;
            existing.CanSwim ??= prefab.CanSwim;
            existing.SwimDepth ??= prefab.SwimDepth;
            existing.SwimSpeed ??= prefab.SwimSpeed;
            existing.SwimTurnSpeed ??= prefab.SwimTurnSpeed;
            existing.SwimAcceleration ??= prefab.SwimAcceleration;
            existing.ViewRange ??= prefab.ViewRange;
            existing.ViewAngle ??= prefab.ViewAngle;
            existing.HearRange ??= prefab.HearRange;
            // MistVision merges as the float form, 1 or 0, produced by extraction.
            existing.MistVision ??= prefab.MistVision;
            existing.AlertRange ??= prefab.AlertRange;
            existing.MaxChaseDistance ??= prefab.MaxChaseDistance;
            existing.AttackPlayerObjects ??= prefab.AttackPlayerObjects;
            existing.EnableHuntPlayer ??= prefab.EnableHuntPlayer;
            existing.CirculateWhileCharging ??= prefab.CirculateWhileCharging;
            existing.Aggravatable ??= prefab.Aggravatable;
            existing.TolerateFire ??= prefab.TolerateFire;
            existing.TolerateWater ??= prefab.TolerateWater;
            existing.TolerateSmoke ??= prefab.TolerateSmoke;
            existing.TolerateTar ??= prefab.TolerateTar;
            existing.AvoidFire ??= prefab.AvoidFire;
            existing.AfraidOfFire ??= prefab.AfraidOfFire;
            existing.AvoidWater ??= prefab.AvoidWater;
            // Wrapper-derived fields such as CanBeTamed, Faction and FoodItems fill from the
            // snapshot like the rest.
            existing.CanBeTamed ??= prefab.CanBeTamed;
            existing.Faction ??= prefab.Faction;
            existing.FoodItems ??= prefab.FoodItems;
            existing.FedDuration ??= prefab.FedDuration;
            existing.TamingTime ??= prefab.TamingTime;
            // The fixed defaults set in ExtractCreatureConfig reach an existing config only
            // through these lines, and only for entries it lacks.
            existing.FoodWhitelist ??= prefab.FoodWhitelist;
            existing.FoodBlacklist ??= prefab.FoodBlacklist;
            existing.FlatHealItems ??= prefab.FlatHealItems;
            existing.FoodHealMultiplier ??= prefab.FoodHealMultiplier;
            existing.FoodHealCooldown ??= prefab.FoodHealCooldown;
            existing.ArmorBufferAmount ??= prefab.ArmorBufferAmount;
            existing.ArmorRegenRate ??= prefab.ArmorRegenRate;
            existing.ArmorRegenDelay ??= prefab.ArmorRegenDelay;
            existing.RestEnabled ??= prefab.RestEnabled;
            // Behaves like the ??= lines around it: copies only when existing is null and the
            // prefab value is not.
            if (existing.RestStartTime == null && prefab.RestStartTime != null) existing.RestStartTime = prefab.RestStartTime;
            if (existing.RestEndTime == null && prefab.RestEndTime != null) existing.RestEndTime = prefab.RestEndTime;
            existing.RestPiecePrefab ??= prefab.RestPiecePrefab;
            existing.RestRadius ??= prefab.RestRadius;
            existing.RestHealthRegen ??= prefab.RestHealthRegen;
            existing.RestStaminaRegen ??= prefab.RestStaminaRegen;
            existing.RestArmorRegen ??= prefab.RestArmorRegen;
            existing.RestStartSFX ??= prefab.RestStartSFX;
            existing.RestStartVFX ??= prefab.RestStartVFX;
            existing.RestEndSFX ??= prefab.RestEndSFX;
            existing.RestEndVFX ??= prefab.RestEndVFX;
            existing.RespawnEnabled ??= prefab.RespawnEnabled;
            existing.RespawnCooldown ??= prefab.RespawnCooldown;
            existing.RespawnPiecePrefab ??= prefab.RespawnPiecePrefab;
            existing.RespawnSaveInventory ??= prefab.RespawnSaveInventory;
            existing.RespawnDropTombstone ??= prefab.RespawnDropTombstone;
            existing.RespawnTombstonePrefab ??= prefab.RespawnTombstonePrefab;
            existing.RespawnSFX ??= prefab.RespawnSFX;
            existing.RespawnVFX ??= prefab.RespawnVFX;
            // The spawn fields merge like the others. An existing Biome string that does not parse
            // is kept here and then ignored on apply.
            existing.CanSpawn ??= prefab.CanSpawn;
            existing.SpawnsTamed ??= prefab.SpawnsTamed;
            existing.Biome ??= prefab.Biome;
            existing.SpecificSpawnArea ??= prefab.SpecificSpawnArea;
            existing.ForestSpawn ??= prefab.ForestSpawn;
            existing.SpawnAltitude ??= prefab.SpawnAltitude;
            // Each RangeConfig is replaced as one object, never per Min or Max.
            existing.RequiredAltitude ??= prefab.RequiredAltitude;
            existing.RequiredOceanDepth ??= prefab.RequiredOceanDepth;
            existing.SpecificSpawnTime ??= prefab.SpecificSpawnTime;
            existing.RequiredWeather ??= prefab.RequiredWeather;
            existing.RequiredGlobalKey ??= prefab.RequiredGlobalKey;
            existing.SpawnChance ??= prefab.SpawnChance;
            existing.Maximum ??= prefab.Maximum;
            existing.CheckSpawnInterval ??= prefab.CheckSpawnInterval;
            existing.GroupSize ??= prefab.GroupSize;
            existing.CanHaveStars ??= prefab.CanHaveStars;
            existing.AttackImmediately ??= prefab.AttackImmediately;
            // Drops are also taken whole. An existing empty map stays empty, because only null is
            // filled.
            if (existing.Drops == null && prefab.Drops != null) existing.Drops = prefab.Drops;
        }
    }
}
