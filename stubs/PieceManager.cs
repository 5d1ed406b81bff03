// Replacement for the PieceManager library (not served by any registry): loads the plug-in's build pieces from its
// embedded asset bundle and makes them buildable (prefab list, tool piece tables, requirements, category, station,
// English names). Written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace PieceManager
{
    public enum CraftingTable
    {
        None,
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

    public enum BuildPieceCategory
    {
        Misc = 0,
        Crafting = 1,
        BuildingWorkbench = 2,
        BuildingStonecutter = 3,
        Furniture = 4,
        Feasts = 5,
        Food = 6,
        Meads = 7,
        All = 100,
        Custom = 99
    }

    public struct SpecialProperties
    {
        public bool NoConfig;
        public bool AdminOnly;
    }

    public class Requirement
    {
        public string itemName = "";
        public int amount = 1;
        public bool recover = true;
    }

    public class RequiredItemList
    {
        public readonly List<Requirement> Requirements = new();

        public void Add(string itemName, int amount, bool recover) =>
            Requirements.Add(new Requirement { itemName = itemName, amount = amount, recover = recover });
    }

    public class BuildingPieceCategory
    {
        public BuildPieceCategory Category = BuildPieceCategory.Misc;
        public string custom = "";

        public void Set(BuildPieceCategory category) => Category = category;

        /// <summary>A name of a BuildPieceCategory member sets that member; any other name sets Custom.</summary>
        public void Set(string categoryName)
        {
            if (Enum.GetNames(typeof(BuildPieceCategory)).Contains(categoryName))
            {
                Category = (BuildPieceCategory)Enum.Parse(typeof(BuildPieceCategory), categoryName);
                return;
            }
            Category = BuildPieceCategory.Custom;
            custom = categoryName;
        }
    }

    public class CraftingStationConfig
    {
        public CraftingTable Table = CraftingTable.None;
        public string custom;
    }

    public class CraftingStationList
    {
        public readonly List<CraftingStationConfig> Stations = new();

        public void Set(CraftingTable table)
        {
            Stations.Clear();
            Add(table);
        }

        public void Set(string customStation)
        {
            Stations.Clear();
            Add(customStation);
        }

        public void Add(CraftingTable table) => Stations.Add(new CraftingStationConfig { Table = table });

        public void Add(string customStation) =>
            Stations.Add(new CraftingStationConfig { Table = CraftingTable.Custom, custom = customStation });
    }

    public class PieceTool
    {
        /// <summary>Item prefab names of the tools that build the piece; empty means the Hammer.</summary>
        public readonly HashSet<string> Tools = new();

        public void Add(string tool) => Tools.Add(tool);
    }

    public class BuildPiece
    {
        /// <summary>
        /// Nothing in this stub reads this flag, so no config entries are ever made; in the real
        /// library it decides whether pieces get config entries.
        /// </summary>
        public static bool ConfigurationEnabled = true;
        public static BaseUnityPlugin _plugin;

        internal static readonly List<BuildPiece> RegisteredPieces = new();
        private static readonly List<string> customCategories = new();
        private static readonly Harmony harmony = new("WildBears.Stubs.PieceManager");
        private static bool patched;

        public GameObject Prefab { get; }
        public ItemManager.LocalizeKey Name { get; }
        public ItemManager.LocalizeKey Description { get; }
        public RequiredItemList RequiredItems = new();
        public BuildingPieceCategory Category = new();
        public CraftingStationList Crafting = new();
        public PieceTool Tool = new();
        /// <summary>
        /// Nothing in this stub reads these flags: NoConfig and AdminOnly change nothing here,
        /// while in the real library AdminOnly limits the piece to admins and NoConfig keeps it out
        /// of the config.
        /// </summary>
        public SpecialProperties SpecialProperties;

        // Tool piece tables the piece was last put into, so a later apply can take it out again.
        private readonly List<PieceTable> appliedTables = new();

        public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            EnsurePatched();
            Prefab = ItemManager.Bundles.LoadPrefab(assetBundleFileName, prefabName, folderName);

            string lowerName = Prefab.name.Replace(" ", "_").ToLowerInvariant();
            global::Piece PieceOf() => Prefab.GetComponent<global::Piece>();
            Name = new ItemManager.LocalizeKey(() => PieceOf()?.m_name, v => { if (PieceOf() is { } p) p.m_name = v; },
                "piece_" + lowerName);
            Description = new ItemManager.LocalizeKey(() => PieceOf()?.m_description, v => { if (PieceOf() is { } p) p.m_description = v; },
                "piece_" + lowerName + "_description");

            RegisteredPieces.Add(this);
            if (ZNetScene.instance != null) ItemManager.Bundles.AddToZNetScene(ZNetScene.instance, Prefab);
        }

        private static void EnsurePatched()
        {
            if (patched) return;
            patched = true;
            HarmonyMethod Postfix(string name) =>
                new(AccessTools.DeclaredMethod(typeof(BuildPiece), name), Priority.High);
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), postfix: Postfix(nameof(ZNetSceneAwakePostfix)));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: Postfix(nameof(ObjectDBAwakePostfix)));
        }

        private static void ZNetSceneAwakePostfix(ZNetScene __instance)
        {
            foreach (BuildPiece piece in RegisteredPieces)
            {
                ItemManager.Bundles.AddToZNetScene(__instance, piece.Prefab);
                piece.ApplyChanges();
            }
        }

        private static void ObjectDBAwakePostfix(ObjectDB __instance)
        {
            foreach (BuildPiece piece in RegisteredPieces) piece.ApplyChanges();
            ItemManager.LocalizeKey.AddAllWords();
        }

        /// <summary>
        /// Re-applies requirements, category and station to the Piece component and puts the prefab into its tools'
        /// PieceTables (taking it out of tables no longer listed). Does nothing before ObjectDB runs.
        /// </summary>
        public void ApplyChanges()
        {
            ObjectDB db = ObjectDB.instance;
            if (db == null) return;

            global::Piece piece = Prefab.GetComponent<global::Piece>();
            global::Piece.PieceCategory category = GameCategory();
            if (piece != null)
            {
                piece.m_resources = Resources(db);
                piece.m_category = category;
                piece.m_craftingStation = Station();
            }

            foreach (PieceTable table in appliedTables) table.m_pieces?.Remove(Prefab);
            appliedTables.Clear();
            IEnumerable<string> tools = Tool.Tools.Count > 0 ? Tool.Tools : new[] { "Hammer" };
            foreach (string tool in tools)
            {
                GameObject toolPrefab = db.GetItemPrefab(tool);
                PieceTable table = toolPrefab == null ? null : toolPrefab.GetComponent<ItemDrop>()?.m_itemData?.m_shared?.m_buildPieces;
                if (table == null)
                {
                    Debug.Log($"PieceManager: tool '{tool}' with a piece table for {Prefab.name} not found.");
                    continue;
                }
                table.m_pieces ??= new List<GameObject>();
                if (!table.m_pieces.Contains(Prefab)) table.m_pieces.Add(Prefab);
                table.m_categories ??= new List<global::Piece.PieceCategory>();
                if (!table.m_categories.Contains(category)) table.m_categories.Add(category);
                appliedTables.Add(table);
            }
        }

        private global::Piece.Requirement[] Resources(ObjectDB db)
        {
            var resources = new List<global::Piece.Requirement>();
            foreach (Requirement requirement in RequiredItems.Requirements)
            {
                ItemDrop resItem = ItemManager.Bundles.FindItem(db, requirement.itemName);
                if (resItem == null)
                {
                    Debug.Log($"PieceManager: requirement '{requirement.itemName}' for {Prefab.name} not found in ObjectDB; skipped.");
                    continue;
                }
                resources.Add(new global::Piece.Requirement
                {
                    m_resItem = resItem,
                    m_amount = requirement.amount,
                    m_recover = requirement.recover
                });
            }
            return resources.ToArray();
        }

        // Custom categories get game category numbers after the game's own (Max).
        private global::Piece.PieceCategory GameCategory()
        {
            if (Category.Category != BuildPieceCategory.Custom) return (global::Piece.PieceCategory)(int)Category.Category;
            string name = Category.custom ?? "";
            if (!customCategories.Contains(name)) customCategories.Add(name);
            // Only a number is made here; no tab name is registered for it, whereas the real
            // library shows each custom category as its own named build tab.
            return (global::Piece.PieceCategory)((int)global::Piece.PieceCategory.Max + 1 + customCategories.IndexOf(name));
        }

        private CraftingStation Station()
        {
            CraftingStationConfig station = Crafting.Stations.FirstOrDefault();
            if (station == null) return null;
            string prefabName = station.Table switch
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
                CraftingTable.Custom => station.custom,
                _ => null
            };
            if (prefabName == null) return null;
            CraftingStation craftingStation = ItemManager.Bundles.FindStation(prefabName);
            if (craftingStation == null) Debug.Log($"PieceManager: crafting station '{prefabName}' for {Prefab.name} not found.");
            return craftingStation;
        }
    }
}
