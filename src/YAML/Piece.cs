using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ServerSync;
using WildBears.YAML.Utils;

namespace WildBears.YAML;

/// <summary>
/// Static holder for the build piece configs, keyed by piece prefab name. It reads and writes
/// Pieces.yml, keeps the host's copy in the synced value and applies each entry to its piece's
/// components and to the PieceManager settings that make it buildable.
/// </summary>
[PublicAPI]
public static class Piece
{
	private static readonly YamlFile<PieceConfig> _file = new("Pieces.yml", "PieceConfigYaml", "piece", "Piece", new[]
	{
		"# Build cost, category, tools, crafting station and stats of each build piece, keyed by prefab name",
		"# category: Misc, Crafting, BuildingWorkbench, BuildingStonecutter, Furniture, Feasts, Food, Meads or Custom (+ custom_category)",
		"# crafting_station / extends_station: Workbench, Forge, Cauldron, ArtisanTable, StoneCutter, MageTable, BlackForge or Custom (+ custom_...)",
		"# tools: comma-separated tool prefab names (Hammer by default)",
	}, ApplyConfigs);
	/// <summary>
	/// The registered pieces by prefab name, so that an entry can reach its piece's settings.
	/// </summary>
	private static readonly Dictionary<string, PieceManager.BuildPiece> _pieces = new();

	public static void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

	/// <summary>
	/// The first registration for a prefab wins; later ones with the same name are ignored.
	/// </summary>
	public static void RegisterPiece(PieceManager.BuildPiece piece, PieceConfig config)
	{
		if (piece?.Prefab == null || config == null)
			return;
		string prefabName = piece.Prefab.name;
		_pieces.TryAdd(prefabName, piece);
		_file.Configs.TryAdd(prefabName, config);
	}

	public static PieceConfig? GetConfig(string prefabName) => _file.GetConfig(prefabName);

	/// <summary>
	/// Merges the registered defaults with the file (file entries win), writes the file and applies
	/// the entries. A file that does not parse is logged and left as it is.
	/// </summary>
	public static void FinalizeAndSave() => _file.FinalizeAndSave();

	/// <summary>
	/// Reloads the file and applies it, on the server or a game with no network instance only.
	/// </summary>
	public static void ReloadAndApply() => _file.ReloadAndApply();

	/// <summary>
	/// Applies every entry whose piece was registered. Entries for unknown names stay in the file
	/// and are not applied.
	/// </summary>
	private static void ApplyConfigs()
	{
		foreach (var kvp in _file.Configs)
		{
			if (kvp.Value != null && _pieces.TryGetValue(kvp.Key, out var piece))
			{
				ApplyConfig(piece, kvp.Value);
			}
		}
	}

	/// <summary>
	/// The reverse of the registration's extraction. The components change on the prefab at once;
	/// requirements, category, tools and station are PieceManager settings, which ApplyChanges
	/// pushes into a running game (before the game runs, PieceManager uses them when it starts).
	/// A null field leaves the piece's value as it is.
	/// </summary>
	private static void ApplyConfig(PieceManager.BuildPiece piece, PieceConfig config)
	{
		var prefab = piece.Prefab;
		if (prefab == null)
			return;

		if (config.AdminOnly.HasValue)
		{
			var specialProperties = piece.SpecialProperties;
			specialProperties.AdminOnly = config.AdminOnly.Value;
			piece.SpecialProperties = specialProperties;
		}

		// A $token names the text; anything else is the English text for the piece's token.
		var pieceComponent = prefab.GetComponent<global::Piece>();
		if (pieceComponent != null)
		{
			if (!string.IsNullOrEmpty(config.Name))
			{
				if (config.Name.StartsWith("$"))
					pieceComponent.m_name = config.Name;
				else
					piece.Name.English(config.Name);
			}
			if (!string.IsNullOrEmpty(config.Description))
			{
				if (config.Description.StartsWith("$"))
					pieceComponent.m_description = config.Description;
				else
					piece.Description.English(config.Description);
			}
			if (config.Comfort.HasValue)
				pieceComponent.m_comfort = config.Comfort.Value;
		}

		var wearNTear = prefab.GetComponent<WearNTear>();
		if (wearNTear != null)
		{
			if (config.Health.HasValue)
				wearNTear.m_health = config.Health.Value;
			if (!string.IsNullOrEmpty(config.MaterialType) && Enum.TryParse<WearNTear.MaterialType>(config.MaterialType, out var materialType))
				wearNTear.m_materialType = materialType;
			if (config.NoRoofWear.HasValue)
				wearNTear.m_noRoofWear = config.NoRoofWear.Value;
			if (config.NoSupportWear.HasValue)
				wearNTear.m_noSupportWear = config.NoSupportWear.Value;
			if (config.AshDamageImmune.HasValue)
				wearNTear.m_ashDamageImmune = config.AshDamageImmune.Value;
			if (config.AshDamageResist.HasValue)
				wearNTear.m_ashDamageResist = config.AshDamageResist.Value;
			if (config.Burnable.HasValue)
				wearNTear.m_burnable = config.Burnable.Value;
			if (config.Supports.HasValue)
				wearNTear.m_supports = config.Supports.Value;
			if (config.MinToolTier.HasValue)
				wearNTear.m_minToolTier = config.MinToolTier.Value;

			// The extraction writes only the modifiers other than Normal, so a type missing from
			// the map is Normal. A value that does not parse leaves that type as it is.
			if (config.DamageModifiers != null)
			{
				wearNTear.m_damages.m_blunt = DamageModifier(config.DamageModifiers, "Blunt", wearNTear.m_damages.m_blunt);
				wearNTear.m_damages.m_slash = DamageModifier(config.DamageModifiers, "Slash", wearNTear.m_damages.m_slash);
				wearNTear.m_damages.m_pierce = DamageModifier(config.DamageModifiers, "Pierce", wearNTear.m_damages.m_pierce);
				wearNTear.m_damages.m_chop = DamageModifier(config.DamageModifiers, "Chop", wearNTear.m_damages.m_chop);
				wearNTear.m_damages.m_pickaxe = DamageModifier(config.DamageModifiers, "Pickaxe", wearNTear.m_damages.m_pickaxe);
				wearNTear.m_damages.m_fire = DamageModifier(config.DamageModifiers, "Fire", wearNTear.m_damages.m_fire);
				wearNTear.m_damages.m_frost = DamageModifier(config.DamageModifiers, "Frost", wearNTear.m_damages.m_frost);
				wearNTear.m_damages.m_lightning = DamageModifier(config.DamageModifiers, "Lightning", wearNTear.m_damages.m_lightning);
				wearNTear.m_damages.m_poison = DamageModifier(config.DamageModifiers, "Poison", wearNTear.m_damages.m_poison);
				wearNTear.m_damages.m_spirit = DamageModifier(config.DamageModifiers, "Spirit", wearNTear.m_damages.m_spirit);
			}
		}

		var stationExtension = prefab.GetComponent<StationExtension>();
		if (stationExtension != null)
		{
			// The station is a game prefab, found once ZNetScene runs; until then it stays as it is.
			string? stationPrefabName = config.ExtendsStation == "Custom"
				? config.CustomExtendStation
				: StationPrefabName(config.ExtendsStation);
			if (!string.IsNullOrEmpty(stationPrefabName) && ZNetScene.instance != null)
			{
				var stationPrefab = ZNetScene.instance.GetPrefab(stationPrefabName);
				var craftingStation = stationPrefab != null ? stationPrefab.GetComponent<CraftingStation>() : null;
				if (craftingStation != null)
					stationExtension.m_craftingStation = craftingStation;
			}
			if (config.MaxStationDistance.HasValue)
				stationExtension.m_maxStationDistance = config.MaxStationDistance.Value;
		}

		// The listed items replace the requirements. An item listed before keeps its recover flag.
		if (config.RequiredItems != null)
		{
			var recoverByItem = new Dictionary<string, bool>();
			foreach (var requirement in piece.RequiredItems.Requirements)
				recoverByItem[requirement.itemName] = requirement.recover;
			piece.RequiredItems.Requirements.Clear();
			foreach (var requiredItem in config.RequiredItems)
			{
				bool recover = !recoverByItem.TryGetValue(requiredItem.Key, out var wasRecovered) || wasRecovered;
				piece.RequiredItems.Add(requiredItem.Key, requiredItem.Value, recover);
			}
		}

		// Custom takes its name from custom_category; any other value is a category name.
		if (config.Category == "Custom")
		{
			if (!string.IsNullOrEmpty(config.CustomCategory))
				piece.Category.Set(config.CustomCategory);
		}
		else if (!string.IsNullOrEmpty(config.Category))
		{
			piece.Category.Set(config.Category);
		}

		// The tools replace the piece's tools. The Hammer alone is PieceManager's default, an
		// empty list.
		if (config.Tools != null)
		{
			var tools = config.Tools.Split(',').Select(tool => tool.Trim()).Where(tool => tool.Length > 0).ToList();
			piece.Tool.Tools.Clear();
			if (!(tools.Count == 1 && tools[0] == "Hammer"))
			{
				foreach (var tool in tools)
					piece.Tool.Add(tool);
			}
		}

		// Custom takes its prefab name from custom_crafting_station; a table name that does not
		// parse leaves the station as it is.
		if (config.CraftingStation == "Custom")
		{
			if (!string.IsNullOrEmpty(config.CustomCraftingStation))
				piece.Crafting.Set(config.CustomCraftingStation);
		}
		else if (!string.IsNullOrEmpty(config.CraftingStation) && Enum.TryParse<PieceManager.CraftingTable>(config.CraftingStation, out var craftingTable))
		{
			piece.Crafting.Set(craftingTable);
		}

		piece.ApplyChanges();
	}

	private static HitData.DamageModifier DamageModifier(Dictionary<string, string> modifiers, string damageType, HitData.DamageModifier current)
	{
		if (!modifiers.TryGetValue(damageType, out var value))
			return HitData.DamageModifier.Normal;
		return Enum.TryParse<HitData.DamageModifier>(value, out var modifier) ? modifier : current;
	}

	/// <summary>
	/// The game prefab of a crafting table name, as the registration names them.
	/// </summary>
	private static string? StationPrefabName(string? table)
	{
		return table switch
		{
			"Workbench" => "piece_workbench",
			"Forge" => "forge",
			"Cauldron" => "piece_cauldron",
			"ArtisanTable" => "piece_artisanstation",
			"StoneCutter" => "piece_stonecutter",
			"MageTable" => "piece_magetable",
			"BlackForge" => "blackforge",
			"FoodPreparationTable" => "piece_preparationtable",
			"MeadKetill" => "piece_MeadCauldron",
			_ => null
		};
	}
}
