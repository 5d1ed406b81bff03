/*
 * Registers six build pieces, three fish ponds and three decorations, from an asset bundle through
 * PieceManager, then feeds each into the YAML piece configuration layer. RegisterAll must run
 * first, because it sets the static properties that every later step reads. For each piece,
 * ExtractPieceConfig reads the prefab's Piece, WearNTear and StationExtension components plus the
 * recipe, category and tool settings into a PieceConfig of defaults, which the YAML layer saves
 * and then reloads and applies. RefreshConfigsFromPrefabs re-extracts later, fills only the unset
 * fields of existing YAML configs, and saves again.
 */
namespace WildBears.Registration
{
    using System.Collections.Generic;
    using BepInEx;
    using WildBears.YAML;
    using SpecialProperties = PieceManager.SpecialProperties;
    using System.Linq;

    public static class Piece
    {
        /// <summary>
        /// Each piece is null until RegisterAll runs and is set only inside this class.
        /// RefreshConfigsFromPrefabs finds pieces by reflecting over public static BuildPiece
        /// properties, so a new property of this type is picked up there automatically, but it must
        /// also be added to the list in RegisterAllPiecesWithYaml to get a default YAML entry.
        /// </summary>
        public static PieceManager.BuildPiece Pond { get; private set; }
        public static PieceManager.BuildPiece PondGlass { get; private set; }
        public static PieceManager.BuildPiece PondMarble { get; private set; }
        public static PieceManager.BuildPiece ToyFish { get; private set; }
        public static PieceManager.BuildPiece ToyShrimp { get; private set; }
        public static PieceManager.BuildPiece Trap { get; private set; }

        /// <summary>
        /// The two PieceManager statics are set before any BuildPiece is constructed in the helpers
        /// below, and YAML registration runs last because it reads the pieces those helpers create.
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            PieceManager.BuildPiece.ConfigurationEnabled = false;
            PieceManager.BuildPiece._plugin = WildBearsPlugin.context;
            
            RegisterFishPonds(bundleName);
            RegisterDecorations(bundleName);
            
            // Register all pieces with YAML
            RegisterAllPiecesWithYaml();
        }

        /// <summary>
        /// Creates the three pond pieces; each costs 10 of one material, with the plant pond built
        /// at the Workbench and the glass and marble ponds at the StoneCutter, all in the Misc
        /// category.
        /// </summary>
        private static void RegisterFishPonds(string bundleName)
        {
            Pond = new PieceManager.BuildPiece(bundleName, "wb_pond_plant", "assets");
            Pond.Name.English("Fish Pond Plant");
            Pond.Description.English("Put your fish in here");
            Pond.RequiredItems.Add("Wood", 10, true);
            Pond.Category.Set("Misc");
            Pond.Crafting.Set(PieceManager.CraftingTable.Workbench);
            // SpecialProperties is replaced with only NoConfig set, so AdminOnly keeps its
            // default, which ExtractPieceConfig later copies into the YAML defaults.
            Pond.SpecialProperties = new SpecialProperties { NoConfig = false };

            PondGlass = new PieceManager.BuildPiece(bundleName, "wb_pond_glass", "assets");
            PondGlass.Name.English("Fish Pond Glass");
            PondGlass.Description.English("Put your fish in here");
            PondGlass.RequiredItems.Add("Crystal", 10, true);
            PondGlass.Category.Set("Misc");
            PondGlass.Crafting.Set(PieceManager.CraftingTable.StoneCutter);
            PondGlass.SpecialProperties = new SpecialProperties { NoConfig = false };

            PondMarble = new PieceManager.BuildPiece(bundleName, "wb_pond_marble", "assets");
            PondMarble.Name.English("Fish Pond Marble");
            PondMarble.Description.English("Put your fish in here");
            PondMarble.RequiredItems.Add("BlackMarble", 10, true);
            PondMarble.Category.Set("Misc");
            PondMarble.Crafting.Set(PieceManager.CraftingTable.StoneCutter);
            PondMarble.SpecialProperties = new SpecialProperties { NoConfig = false };
        }

        /// <summary>
        /// Creates the three decoration pieces, each costing 5 Wood at the Workbench in the Misc
        /// category; SpecialProperties is set the same way as for the ponds.
        /// </summary>
        private static void RegisterDecorations(string bundleName)
        {
            ToyFish = new PieceManager.BuildPiece(bundleName, "wb_toy_fish", "assets");
            ToyFish.Name.English("Fish Toy");
            ToyFish.Description.English("Fish Toy Decoration");
            ToyFish.RequiredItems.Add("Wood", 5, true);
            ToyFish.Category.Set("Misc");
            ToyFish.Crafting.Set(PieceManager.CraftingTable.Workbench);
            ToyFish.SpecialProperties = new SpecialProperties { NoConfig = false };

            ToyShrimp = new PieceManager.BuildPiece(bundleName, "wb_toy_shrimp", "assets");
            ToyShrimp.Name.English("Shrimp Toy");
            ToyShrimp.Description.English("Shrimp Toy Decoration");
            ToyShrimp.RequiredItems.Add("Wood", 5, true);
            ToyShrimp.Category.Set("Misc");
            ToyShrimp.Crafting.Set(PieceManager.CraftingTable.Workbench);
            ToyShrimp.SpecialProperties = new SpecialProperties { NoConfig = false };

            Trap = new PieceManager.BuildPiece(bundleName, "wb_trap", "assets");
            Trap.Name.English("Fish Trap");
            Trap.Description.English("Fish Trap Decoration");
            Trap.RequiredItems.Add("Wood", 5, true);
            Trap.Category.Set("Misc");
            Trap.Crafting.Set(PieceManager.CraftingTable.Workbench);
            Trap.SpecialProperties = new SpecialProperties { NoConfig = false };
        }

        /// <summary>
        /// Every piece is handed to the YAML layer first, the file is written once with all of
        /// them, and only then is the YAML read back and applied.
        /// </summary>
        private static void RegisterAllPiecesWithYaml()
        {
            // Register all pieces
            RegisterPiecesWithYaml(
                Pond,
                PondGlass,
                PondMarble,
                ToyFish,
                ToyShrimp,
                Trap
            );

            // Generate YAML once after all pieces are registered
            WildBears.YAML.Piece.FinalizeAndSave();
            
            // Reload and apply YAML configurations
            WildBears.YAML.Piece.ReloadAndApply();
        }

        /// <summary>
        /// Register pieces with YAML configuration support
        /// Extracts default configurations from prefabs
        /// </summary>
        private static void RegisterPiecesWithYaml(params PieceManager.BuildPiece[] pieces)
        {
            foreach (var piece in pieces)
            {
                // A piece is null if RegisterAll has not created it yet; such entries are skipped
                // rather than registered.
                if (piece == null) continue;
                
                // Extract configuration from prefab first
                var defaultConfig = ExtractPieceConfig(piece);
                
                // Register with YAML API
                WildBears.YAML.Piece.RegisterPiece(piece, defaultConfig);
            }
        }

        /// <summary>
        /// Extract PieceConfig from a BuildPiece's prefab for default YAML generation
        /// </summary>
        private static WildBears.YAML.PieceConfig ExtractPieceConfig(PieceManager.BuildPiece piece)
        {
            // Builds the defaults field by field from the prefab and the BuildPiece settings; a
            // component the prefab lacks leaves its fields unset, and a null Prefab makes each
            // GetComponent lookup yield null, so only AdminOnly, recipe, category and tools get
            // filled. Tools are joined with ", " from the piece's tool list, so tools A and B give
            // "A, B", and Hammer is used when the list is null or empty.
            var config = new WildBears.YAML.PieceConfig();
            
            // Get AdminOnly from SpecialProperties (always set explicitly)
            config.AdminOnly = piece.SpecialProperties.AdminOnly;
            
            // Extract Piece component data
            var pieceComponent = piece.Prefab?.GetComponent<global::Piece>();
            if (pieceComponent != null)
            {
                // Name and Description come straight from the Piece component; Comfort is copied
                // only when positive, so a prefab with comfort 0 leaves it unset in the defaults.
                config.Name = pieceComponent.m_name;
                config.Description = pieceComponent.m_description;
                
                // Only set comfort if it's non-zero
                if (pieceComponent.m_comfort > 0)
                    config.Comfort = pieceComponent.m_comfort;
            }
            
            // Extract WearNTear component data
            var wearNTear = piece.Prefab?.GetComponent<WearNTear>();
            if (wearNTear != null)
            {
                config.Health = wearNTear.m_health;
                // The material enum is stored by its member name so it can be written as text.
                config.MaterialType = wearNTear.m_materialType.ToString();
                config.NoRoofWear = wearNTear.m_noRoofWear;
                config.NoSupportWear = wearNTear.m_noSupportWear;
                config.AshDamageImmune = wearNTear.m_ashDamageImmune;
                config.AshDamageResist = wearNTear.m_ashDamageResist;
                config.Burnable = wearNTear.m_burnable;
                config.Supports = wearNTear.m_supports;
                config.MinToolTier = wearNTear.m_minToolTier;
                
                // Always extract damage modifiers as dictionary
                config.DamageModifiers = new Dictionary<string, string>();
                // The dictionary is created whenever WearNTear exists, but only modifiers other
                // than Normal are added: a prefab whose only non-Normal modifier is m_blunt yields
                // a single Blunt entry holding that modifier's name, and an all-Normal prefab
                // yields an empty dictionary rather than null.
                if (wearNTear.m_damages.m_blunt != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Blunt"] = wearNTear.m_damages.m_blunt.ToString();
                if (wearNTear.m_damages.m_slash != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Slash"] = wearNTear.m_damages.m_slash.ToString();
                if (wearNTear.m_damages.m_pierce != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Pierce"] = wearNTear.m_damages.m_pierce.ToString();
                if (wearNTear.m_damages.m_chop != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Chop"] = wearNTear.m_damages.m_chop.ToString();
                if (wearNTear.m_damages.m_pickaxe != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Pickaxe"] = wearNTear.m_damages.m_pickaxe.ToString();
                if (wearNTear.m_damages.m_fire != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Fire"] = wearNTear.m_damages.m_fire.ToString();
                if (wearNTear.m_damages.m_frost != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Frost"] = wearNTear.m_damages.m_frost.ToString();
                if (wearNTear.m_damages.m_lightning != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Lightning"] = wearNTear.m_damages.m_lightning.ToString();
                if (wearNTear.m_damages.m_poison != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Poison"] = wearNTear.m_damages.m_poison.ToString();
                if (wearNTear.m_damages.m_spirit != HitData.DamageModifier.Normal)
                    config.DamageModifiers["Spirit"] = wearNTear.m_damages.m_spirit.ToString();
            }
            
            // Extract Crafting configuration
            if (piece.Crafting.Stations.Count > 0)
            {
                // Only the first configured station is recorded; any further stations are ignored.
                var station = piece.Crafting.Stations.First();
                // A Custom table is recorded as Custom plus its station name only when that name
                // is non-empty; otherwise the table's enum name is stored and
                // CustomCraftingStation stays unset.
                if (station.Table == PieceManager.CraftingTable.Custom && !string.IsNullOrEmpty(station.custom))
                {
                    config.CraftingStation = "Custom";
                    config.CustomCraftingStation = station.custom;
                }
                else
                {
                    config.CraftingStation = station.Table.ToString();
                }
            }
            
            // Extract required items
            config.RequiredItems = new Dictionary<string, int>();
            // Each requirement becomes an item-name-to-amount entry, so Pond yields Wood mapped to
            // 10; a repeated item name keeps the last amount.
            foreach (var requirement in piece.RequiredItems.Requirements)
            {
                config.RequiredItems[requirement.itemName] = requirement.amount;
            }
            
            // Extract Category configuration
            if (piece.Category.Category == PieceManager.BuildPieceCategory.Custom)
            {
                // Custom categories store the literal Custom plus the custom name, matching the
                // crafting station layout.
                config.Category = "Custom";
                config.CustomCategory = piece.Category.custom;
            }
            else
            {
                config.Category = piece.Category.Category.ToString();
            }
            
            // Extract Tools configuration - only if set
            if (piece.Tool?.Tools != null && piece.Tool.Tools.Count > 0)
                config.Tools = string.Join(", ", piece.Tool.Tools);
            else
                config.Tools = "Hammer"; // Default fallback
            
            // Extract StationExtension component
            var stationExtension = piece.Prefab?.GetComponent<StationExtension>();
            if (stationExtension != null)
            {
                // The extension's station is mapped to a known table name by its object name; a
                // name outside the table produces Custom, and the raw name is kept in
                // CustomExtendStation.
                if (stationExtension.m_craftingStation != null)
                {
                    // Try to get piece table name from prefab name
                    string stationType = GetCraftingTableFromPrefab(stationExtension.m_craftingStation.name);
                    if (stationType == "Custom")
                    {
                        config.ExtendsStation = "Custom";
                        config.CustomExtendStation = stationExtension.m_craftingStation.name;
                    }
                    else
                    {
                        config.ExtendsStation = stationType;
                    }
                }
                // The distance is copied whenever a StationExtension exists, even when it has no
                // station assigned.
                config.MaxStationDistance = stationExtension.m_maxStationDistance;
            }
            
            return config;
        }

        /// <summary>
        /// Attempt to identify the crafting table type from prefab name
        /// </summary>
        private static string GetCraftingTableFromPrefab(string prefabName)
        {
            // Exact, case-sensitive match on the whole name: "piece_stonecutter" gives
            // "StoneCutter", while any unlisted name, including one with extra characters
            // appended, gives "Custom".
            return prefabName switch
            {
                "piece_workbench" => "Workbench",
                "forge" => "Forge",
                "piece_cauldron" => "Cauldron",
                "piece_artisanstation" => "ArtisanTable",
                "piece_stonecutter" => "StoneCutter",
                "piece_magetable" => "MageTable",
                "blackforge" => "BlackForge",
                _ => "Custom"
            };
        }

        /// <summary>
        /// Refresh YAML configurations from all prefabs (useful for re-syncing)
        /// </summary>
        public static void RefreshConfigsFromPrefabs()
        {
            // Re-extract and merge configurations for all registered pieces
            var properties = typeof(Piece).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            
            // Reflection returns every public static property of this class; the type check keeps
            // only the BuildPiece ones.
            foreach (var property in properties)
            {
                if (property.PropertyType == typeof(PieceManager.BuildPiece))
                {
                    var piece = property.GetValue(null) as PieceManager.BuildPiece;
                    // Pieces that were never created, or that have no prefab, are skipped.
                    if (piece?.Prefab == null) continue;
                    
                    // Only pieces that already have a YAML config, looked up by prefab name, are
                    // refreshed; no new entries are created here.
                    var existingConfig = WildBears.YAML.Piece.GetConfig(piece.Prefab.name);
                    if (existingConfig == null) continue;
                    
                    // Extract fresh config from prefab
                    var refreshedConfig = ExtractPieceConfig(piece);
                    
                    // Merge: preserve existing YAML values, fill blanks from prefab
                    MergeConfigs(existingConfig, refreshedConfig);
                }
            }
            
            // Saving runs once after all merges, even when every piece was skipped.
            WildBears.YAML.Piece.FinalizeAndSave();
        }

        /// <summary>
        /// Merge configurations, keeping existing YAML values and filling only nulls from new config
        /// </summary>
        private static void MergeConfigs(WildBears.YAML.PieceConfig existing, WildBears.YAML.PieceConfig prefab)
        {
            // Only update if existing config doesn't have a value (null check)
            if (!existing.AdminOnly.HasValue) existing.AdminOnly = prefab.AdminOnly;
            // Each field is taken from the prefab only when the existing value is null, so an
            // existing Health of 0 is kept while a null Health with a prefab value of 400 becomes
            // 400. Name and Description are never merged.
            if (!existing.Comfort.HasValue) existing.Comfort = prefab.Comfort;
            if (!existing.Health.HasValue) existing.Health = prefab.Health;
            // Dictionaries are replaced as a whole, never merged by key, and an existing empty
            // dictionary counts as set and is kept.
            if (existing.DamageModifiers == null && prefab.DamageModifiers != null) 
                existing.DamageModifiers = prefab.DamageModifiers;
            if (existing.MaterialType == null) existing.MaterialType = prefab.MaterialType;
            if (!existing.NoRoofWear.HasValue) existing.NoRoofWear = prefab.NoRoofWear;
            if (!existing.NoSupportWear.HasValue) existing.NoSupportWear = prefab.NoSupportWear;
            if (!existing.AshDamageImmune.HasValue) existing.AshDamageImmune = prefab.AshDamageImmune;
            if (!existing.AshDamageResist.HasValue) existing.AshDamageResist = prefab.AshDamageResist;
            if (!existing.Burnable.HasValue) existing.Burnable = prefab.Burnable;
            if (!existing.Supports.HasValue) existing.Supports = prefab.Supports;
            if (!existing.MinToolTier.HasValue) existing.MinToolTier = prefab.MinToolTier;
            if (existing.Tools == null) existing.Tools = prefab.Tools;
            if (existing.Category == null) existing.Category = prefab.Category;
            // The custom name fields are filled independently of their kind fields, so a custom
            // name can be filled even when Category or CraftingStation was already set.
            if (existing.CustomCategory == null) existing.CustomCategory = prefab.CustomCategory;
            if (existing.CraftingStation == null) existing.CraftingStation = prefab.CraftingStation;
            if (existing.CustomCraftingStation == null) existing.CustomCraftingStation = prefab.CustomCraftingStation;
            if (existing.RequiredItems == null && prefab.RequiredItems != null)
                existing.RequiredItems = prefab.RequiredItems;
            if (existing.ExtendsStation == null) existing.ExtendsStation = prefab.ExtendsStation;
            if (existing.CustomExtendStation == null) existing.CustomExtendStation = prefab.CustomExtendStation;
            if (!existing.MaxStationDistance.HasValue) existing.MaxStationDistance = prefab.MaxStationDistance;
        }

    }
}
