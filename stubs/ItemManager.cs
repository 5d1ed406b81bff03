// Replacement for the ItemManager library (not served by any registry): loads the plug-in's items and prefabs from its
// embedded asset bundle and registers them with the game (prefab lists, recipes, creature drops, English names).
// Written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace ItemManager
{
    [Flags]
    public enum Configurability
    {
        Disabled = 0,
        Recipe = 1,
        Stats = 2,
        Drop = 4,
        Trader = 8,
        Full = Recipe | Drop | Stats | Trader
    }

    public enum CraftingTable
    {
        Disabled,
        Inventory,
        Workbench,
        Cauldron,
        Forge,
        ArtisanTable,
        StoneCutter,
        MageTable,
        BlackForge,
        FoodPreparationTable,
        MeadKetill,
        Custom
    }

    public class CraftingStationConfig
    {
        public CraftingTable Table = CraftingTable.Disabled;
        public int level = 1;
        public string custom;
    }

    public class CraftingStationList
    {
        public readonly List<CraftingStationConfig> Stations = new();

        public void Add(CraftingTable table, int level) =>
            Stations.Add(new CraftingStationConfig { Table = table, level = level });

        public void Add(string customTable, int level) =>
            Stations.Add(new CraftingStationConfig { Table = CraftingTable.Custom, level = level, custom = customTable });
    }

    public class Requirement
    {
        public string itemName = "";
        public int amount = 1;
        public int quality = 0;
    }

    public class RequiredResourceList
    {
        public readonly List<Requirement> Requirements = new();

        public void Add(string itemName, int amount, int quality = 0) =>
            Requirements.Add(new Requirement { itemName = itemName, amount = amount, quality = quality });
    }

    public class ItemRecipe
    {
        public RequiredResourceList RequiredItems = new();
        public RequiredResourceList RequiredUpgradeItems = new();
        public CraftingStationList Crafting = new();
        public int CraftAmount = 1;
        public bool RequireOnlyOneIngredient = false;
        public float QualityResultAmountMultiplier = 1;
    }

    public class DropTarget
    {
        public string creature;
        public float chance;
        public int min;
        public int max;
        public bool levelMultiplier;
    }

    public class DropTargets
    {
        public readonly List<DropTarget> Drops = new();

        /// <summary>chance is a 0..1 fraction; max defaults to min.</summary>
        public void Add(string creatureName, float chance, int min = 1, int? max = null, bool levelMultiplier = true) =>
            Drops.Add(new DropTarget
            {
                creature = creatureName,
                chance = chance,
                min = min,
                max = max ?? min,
                levelMultiplier = levelMultiplier
            });
    }

    /// <summary>
    /// A localization token of an item or piece (PieceManager uses it too). English(text) gives the game's
    /// Localization that text; when the target field holds no "$token" yet, one is made from the fallback and written
    /// back.
    /// </summary>
    public class LocalizeKey
    {
        // Every English text given, re-added whenever the game starts.
        internal static readonly Dictionary<string, string> Words = new();

        private readonly Func<string> get;
        private readonly Action<string> set;
        private readonly string fallbackKey;

        internal LocalizeKey(Func<string> get, Action<string> set, string fallbackKey)
        {
            this.get = get;
            this.set = set;
            this.fallbackKey = fallbackKey;
        }

        internal string Key
        {
            get
            {
                string current = get();
                return !string.IsNullOrEmpty(current) && current.StartsWith("$") ? current.Substring(1) : fallbackKey;
            }
        }

        public LocalizeKey English(string text)
        {
            string key = Key;
            if (get() != "$" + key) set("$" + key);
            Words[key] = text;
            // Writes the text into the running Localization every time; the library adds an
            // English text only when English is the selected language or the selected one has no
            // word for the key yet.
            Localization.instance.AddWord(key, text);
            return this;
        }

        internal static void AddAllWords()
        {
            foreach (KeyValuePair<string, string> word in Words) Localization.instance.AddWord(word.Key, word.Value);
        }
    }

    /// <summary>Finds and caches the embedded placeholder bundles (shared by the content libraries in stubs/).</summary>
    internal static class Bundles
    {
        private static readonly Dictionary<string, AssetBundle> cache = new();

        internal static AssetBundle Get(string assetBundleFileName, string folderName)
        {
            string cacheKey = folderName + "/" + assetBundleFileName;
            if (cache.TryGetValue(cacheKey, out AssetBundle cached) && cached != null) return cached;

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                string resourceName = assembly.GetName().Name + "." + folderName + "." + assetBundleFileName;
                string[] names;
                try { names = assembly.GetManifestResourceNames(); }
                catch (NotSupportedException) { continue; }
                if (!names.Contains(resourceName)) continue;

                using Stream stream = assembly.GetManifestResourceStream(resourceName);
                AssetBundle bundle = AssetBundle.LoadFromStream(stream);
                cache[cacheKey] = bundle;
                return bundle;
            }

            throw new FileNotFoundException(
                $"No loaded assembly holds the asset bundle resource '<Assembly>.{folderName}.{assetBundleFileName}'.");
        }

        internal static GameObject LoadPrefab(string assetBundleFileName, string prefabName, string folderName)
        {
            GameObject prefab = Get(assetBundleFileName, folderName).LoadAsset<GameObject>(prefabName);
            if (prefab == null)
                throw new InvalidOperationException(
                    $"The asset bundle '{folderName}/{assetBundleFileName}' holds no prefab named '{prefabName}'.");
            return prefab;
        }

        /// <summary>Adds a prefab to ZNetScene's prefab list and name table (no duplicates).</summary>
        internal static void AddToZNetScene(ZNetScene scene, GameObject prefab)
        {
            if (scene == null || prefab == null) return;
            scene.m_prefabs ??= new List<GameObject>();
            if (!scene.m_prefabs.Contains(prefab)) scene.m_prefabs.Add(prefab);
            if (scene.m_namedPrefabs != null) scene.m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }

        /// <summary>The CraftingStation of a game station prefab, found in ZNetScene.</summary>
        internal static CraftingStation FindStation(string prefabName)
        {
            if (string.IsNullOrEmpty(prefabName) || ZNetScene.instance == null) return null;
            GameObject prefab = ZNetScene.instance.GetPrefab(prefabName);
            return prefab == null ? null : prefab.GetComponent<CraftingStation>();
        }

        internal static ItemDrop FindItem(ObjectDB db, string itemName)
        {
            if (db == null || string.IsNullOrEmpty(itemName)) return null;
            GameObject prefab = db.GetItemPrefab(itemName);
            return prefab == null ? null : prefab.GetComponent<ItemDrop>();
        }
    }

    public static class PrefabManager
    {
        internal static readonly List<GameObject> RegisteredPrefabs = new();
        private static readonly Harmony harmony = new("WildBears.Stubs.ItemManager");
        private static bool patched;

        static PrefabManager() => EnsurePatched();

        internal static void EnsurePatched()
        {
            if (patched) return;
            patched = true;
            HarmonyMethod Postfix(string name) =>
                new(AccessTools.DeclaredMethod(typeof(PrefabManager), name), Priority.VeryHigh);
            // Only ZNetScene.Awake and ObjectDB.Awake get postfixes here; the library also hooks
            // ObjectDB.CopyOtherDB and further game methods.
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), postfix: Postfix(nameof(ZNetSceneAwakePostfix)));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: Postfix(nameof(ObjectDBAwakePostfix)));
        }

        /// <summary>
        /// Loads the prefab from the embedded bundle. It joins ZNetScene.m_prefabs when ZNetScene starts, and at
        /// once when ZNetScene already runs.
        /// </summary>
        public static GameObject RegisterPrefab(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            GameObject prefab = Bundles.LoadPrefab(assetBundleFileName, prefabName, folderName);
            RegisterPrefab(prefab);
            return prefab;
        }

        internal static void RegisterPrefab(GameObject prefab)
        {
            if (!RegisteredPrefabs.Contains(prefab)) RegisteredPrefabs.Add(prefab);
            if (ZNetScene.instance != null) Bundles.AddToZNetScene(ZNetScene.instance, prefab);
        }

        private static void ZNetSceneAwakePostfix(ZNetScene __instance)
        {
            foreach (GameObject prefab in RegisteredPrefabs) Bundles.AddToZNetScene(__instance, prefab);
            ApplyToRunningGame();
        }

        private static void ObjectDBAwakePostfix(ObjectDB __instance) => ApplyToRunningGame();

        /// <summary>Items into ObjectDB, then every item's recipes and drops, then the English names.</summary>
        private static void ApplyToRunningGame()
        {
            ObjectDB db = ObjectDB.instance;
            if (db != null)
            {
                db.m_items ??= new List<GameObject>();
                foreach (Item item in Item.RegisteredItems)
                    if (!db.m_items.Contains(item.Prefab)) db.m_items.Add(item.Prefab);
                db.UpdateRegisters();
            }
            foreach (Item item in Item.RegisteredItems) item.ApplyChanges();
            LocalizeKey.AddAllWords();
        }
    }

    public class Item
    {
        internal static readonly List<Item> RegisteredItems = new();

        public GameObject Prefab { get; }
        public LocalizeKey Name { get; }
        public LocalizeKey Description { get; }

        /// <summary>Holds the default recipe under the key "".</summary>
        public Dictionary<string, ItemRecipe> Recipes { get; } = new() { [""] = new ItemRecipe() };

        public CraftingStationList Crafting => Recipes[""].Crafting;

        public RequiredResourceList RequiredItems => Recipes[""].RequiredItems;

        public RequiredResourceList RequiredUpgradeItems => Recipes[""].RequiredUpgradeItems;

        public int CraftAmount
        {
            get => Recipes[""].CraftAmount;
            set => Recipes[""].CraftAmount = value;
        }

        /// <summary>
        /// Nothing in this stub reads it; in the library it caps the crafting-station level that an
        /// upgrade of the item asks for.
        /// </summary>
        public int MaximumRequiredStationLevel = int.MaxValue;
        public DropTargets DropsFrom = new();
        /// <summary>
        /// Stored only: no code here reads it, while the library creates config entries for the
        /// parts it names (recipe, stats, drops, trader).
        /// </summary>
        public Configurability Configurable = Configurability.Full;

        // What the last apply put into the game, so that a later apply can take it out again.
        private readonly List<Recipe> appliedRecipes = new();
        private readonly HashSet<string> appliedDropCreatures = new();

        public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
            : this(Bundles.LoadPrefab(assetBundleFileName, prefabName, folderName))
        {
        }

        public Item(GameObject prefab, bool skipRegistering = false)
        {
            PrefabManager.EnsurePatched();
            Prefab = prefab ?? throw new ArgumentNullException(nameof(prefab));

            string lowerName = prefab.name.Replace(" ", "_").ToLowerInvariant();
            ItemDrop.ItemData.SharedData Shared() => prefab.GetComponent<ItemDrop>()?.m_itemData?.m_shared;
            Name = new LocalizeKey(() => Shared()?.m_name, v => { if (Shared() is { } s) s.m_name = v; },
                "item_" + lowerName);
            Description = new LocalizeKey(() => Shared()?.m_description, v => { if (Shared() is { } s) s.m_description = v; },
                "item_" + lowerName + "_description");

            if (skipRegistering) return;
            if (!RegisteredItems.Any(i => i.Prefab == prefab)) RegisteredItems.Add(this);
            PrefabManager.RegisterPrefab(prefab);
            if (ObjectDB.instance != null && !ObjectDB.instance.m_items.Contains(prefab))
            {
                ObjectDB.instance.m_items.Add(prefab);
                ObjectDB.instance.UpdateRegisters();
            }
        }

        /// <summary>
        /// Rebuilds this item's recipes in ObjectDB.m_recipes and its drops on the creatures' CharacterDrop from
        /// the current settings. Does nothing for the parts of the game that are not running.
        /// </summary>
        public void ApplyChanges()
        {
            if (ObjectDB.instance != null) ApplyRecipes(ObjectDB.instance);
            if (ZNetScene.instance != null) ApplyDrops(ZNetScene.instance);
        }

        private void ApplyRecipes(ObjectDB db)
        {
            ItemDrop itemDrop = Prefab.GetComponent<ItemDrop>();
            db.m_recipes ??= new List<Recipe>();
            string baseName = "Recipe_" + Prefab.name;
            db.m_recipes.RemoveAll(r => r != null &&
                (appliedRecipes.Contains(r) || (r.m_item == itemDrop && r.name != null && r.name.StartsWith(baseName))));
            appliedRecipes.Clear();
            if (itemDrop == null) return;

            foreach (KeyValuePair<string, ItemRecipe> entry in Recipes)
            {
                ItemRecipe itemRecipe = entry.Value;
                string recipeName = entry.Key == "" ? baseName : baseName + "_" + entry.Key;
                int index = 0;
                foreach (CraftingStationConfig station in itemRecipe.Crafting.Stations)
                {
                    if (station.Table == CraftingTable.Disabled) continue;
                    CraftingStation craftingStation = null;
                    if (station.Table != CraftingTable.Inventory)
                    {
                        string stationPrefab = StationPrefabName(station);
                        craftingStation = Bundles.FindStation(stationPrefab);
                        if (craftingStation == null)
                        {
                            Debug.Log($"ItemManager: crafting station '{stationPrefab}' for {Prefab.name} not found; no recipe made.");
                            continue;
                        }
                    }

                    Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                    recipe.name = index == 0 ? recipeName : recipeName + "_" + index;
                    recipe.m_item = itemDrop;
                    recipe.m_amount = itemRecipe.CraftAmount;
                    recipe.m_enabled = true;
                    recipe.m_craftingStation = craftingStation;
                    recipe.m_minStationLevel = station.level;
                    recipe.m_requireOnlyOneIngredient = itemRecipe.RequireOnlyOneIngredient;
                    recipe.m_qualityResultAmountMultiplier = itemRecipe.QualityResultAmountMultiplier;
                    recipe.m_resources = Resources(db, itemRecipe);
                    db.m_recipes.Add(recipe);
                    appliedRecipes.Add(recipe);
                    index++;
                }
            }
        }

        // Crafting costs go into m_amount, upgrade costs into m_amountPerLevel of the same ingredient.
        private Piece.Requirement[] Resources(ObjectDB db, ItemRecipe itemRecipe)
        {
            var resources = new List<Piece.Requirement>();
            Piece.Requirement For(string itemName)
            {
                ItemDrop resItem = Bundles.FindItem(db, itemName);
                if (resItem == null)
                {
                    Debug.Log($"ItemManager: ingredient '{itemName}' for {Prefab.name} not found in ObjectDB; skipped.");
                    return null;
                }
                Piece.Requirement existing = resources.FirstOrDefault(r => r.m_resItem == resItem);
                if (existing != null) return existing;
                var requirement = new Piece.Requirement { m_resItem = resItem, m_amount = 0, m_amountPerLevel = 0, m_recover = true };
                resources.Add(requirement);
                return requirement;
            }

            foreach (Requirement requirement in itemRecipe.RequiredItems.Requirements)
                if (For(requirement.itemName) is { } r) r.m_amount = requirement.amount;
            foreach (Requirement requirement in itemRecipe.RequiredUpgradeItems.Requirements)
                if (For(requirement.itemName) is { } r) r.m_amountPerLevel = requirement.amount;
            return resources.ToArray();
        }

        private void ApplyDrops(ZNetScene scene)
        {
            var creatures = new HashSet<string>(appliedDropCreatures);
            foreach (DropTarget target in DropsFrom.Drops) creatures.Add(target.creature);
            appliedDropCreatures.Clear();

            foreach (string creatureName in creatures)
            {
                GameObject creature = scene.GetPrefab(creatureName);
                if (creature == null)
                {
                    Debug.Log($"ItemManager: creature '{creatureName}' for the drop of {Prefab.name} not found.");
                    continue;
                }
                CharacterDrop characterDrop = creature.GetComponent<CharacterDrop>();
                List<DropTarget> targets = DropsFrom.Drops.Where(d => d.creature == creatureName).ToList();
                if (characterDrop == null)
                {
                    if (targets.Count == 0) continue;
                    characterDrop = creature.AddComponent<CharacterDrop>();
                }
                characterDrop.m_drops ??= new List<CharacterDrop.Drop>();
                characterDrop.m_drops.RemoveAll(d => d != null && d.m_prefab == Prefab);
                foreach (DropTarget target in targets)
                {
                    characterDrop.m_drops.Add(new CharacterDrop.Drop
                    {
                        m_prefab = Prefab,
                        m_amountMin = target.min,
                        m_amountMax = target.max,
                        m_chance = target.chance,
                        m_onePerPlayer = false,
                        m_levelMultiplier = target.levelMultiplier
                    });
                }
                if (targets.Count > 0) appliedDropCreatures.Add(creatureName);
            }
        }

        private static string StationPrefabName(CraftingStationConfig station) => station.Table switch
        {
            CraftingTable.Workbench => "piece_workbench",
            CraftingTable.Cauldron => "piece_cauldron",
            CraftingTable.Forge => "forge",
            CraftingTable.ArtisanTable => "piece_artisanstation",
            CraftingTable.StoneCutter => "piece_stonecutter",
            CraftingTable.MageTable => "piece_magetable",
            CraftingTable.BlackForge => "blackforge",
            CraftingTable.FoodPreparationTable => "piece_preparationtable",
            CraftingTable.MeadKetill => "piece_MeadCauldron",
            _ => station.custom
        };
    }
}
