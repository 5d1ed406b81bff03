using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JetBrains.Annotations;
using BepInEx;
using ServerSync;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace WildBears.YAML;

/// <summary>
/// The container size of a creature's inventory, in slots.
/// </summary>
public class InventoryConfig
{
	public int Width { get; set; }
	public int Height { get; set; }
}

/// <summary>
/// Static holder for the creature inventory sizes, keyed by creature prefab name. It reads and
/// writes Inventory.yml and keeps the host's copy in the synced value. The Tameable patch reads
/// the size through GetConfig when a creature wakes, so holding the entries is what applies them;
/// creatures already in the world keep the size they were made with.
/// </summary>
[PublicAPI]
public static class Inventory
{
	private static string ConfigFolderPath => Path.Combine(Paths.ConfigPath, "WelriDor", "WildBears");
	private static readonly string ConfigFileName = "Inventory.yml";
	private static string ConfigFilePath => Path.Combine(ConfigFolderPath, ConfigFileName);
	private static Dictionary<string, InventoryConfig> _inventoryConfigs = new();
	private static CustomSyncedValue<string>? _syncedYamlData;

	private static readonly ISerializer _serializer = WildBears.YAML.Utils.YamlHelper.CreateSerializerBuilder()
		.WithNamingConvention(UnderscoredNamingConvention.Instance)
		.Build();

	/// <summary>
	/// Keys with no matching property are skipped instead of throwing.
	/// </summary>
	private static readonly IDeserializer _deserializer = WildBears.YAML.Utils.YamlHelper.CreateDeserializerBuilder()
		.WithNamingConvention(UnderscoredNamingConvention.Instance)
		.IgnoreUnmatchedProperties()
		.Build();

	public static void Initialize(ConfigSync configSync)
	{
		// The key must be the same on every peer. The empty default is what OnYamlDataChanged
		// skips.
		_syncedYamlData = new CustomSyncedValue<string>(configSync, "InventoryConfigYaml", "");
		_syncedYamlData.ValueChanged += OnYamlDataChanged;
		LoadConfig();
	}

	/// <summary>
	/// The first registration for a prefab wins; later ones with the same name are ignored.
	/// </summary>
	public static void RegisterInventory(string prefabName, int width, int height)
	{
		if (string.IsNullOrEmpty(prefabName))
			return;
		if (!_inventoryConfigs.ContainsKey(prefabName))
		{
			_inventoryConfigs[prefabName] = new InventoryConfig { Width = width, Height = height };
		}
	}

	/// <summary>
	/// Null for a creature with no inventory entry, which then gets no container.
	/// </summary>
	public static InventoryConfig? GetConfig(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
			return null;
		return _inventoryConfigs.TryGetValue(prefabName, out var config) ? config : null;
	}

	/// <summary>
	/// Merges the registered defaults with the file: a file entry replaces the registered entry,
	/// registered names the file lacks are added, file-only names are kept. A file that does not
	/// parse is logged and left as it is.
	/// </summary>
	public static void FinalizeAndSave()
	{
		if (_inventoryConfigs.Count == 0)
			return;

		var registeredConfigs = new Dictionary<string, InventoryConfig>(_inventoryConfigs);

		if (File.Exists(ConfigFilePath))
		{
			try
			{
				_inventoryConfigs = _deserializer.Deserialize<Dictionary<string, InventoryConfig>>(File.ReadAllText(ConfigFilePath))
					?? new Dictionary<string, InventoryConfig>();
			}
			catch (YamlDotNet.Core.YamlException yamlEx)
			{
				LogParseError(yamlEx);
				return;
			}
			catch (Exception ex)
			{
				WildBearsPlugin.WildBearsLogger.LogError($"[{ConfigFileName}] Error loading config: {ex.Message}");
				return;
			}
		}

		foreach (var kvp in registeredConfigs)
		{
			if (!_inventoryConfigs.ContainsKey(kvp.Key))
			{
				_inventoryConfigs[kvp.Key] = kvp.Value;
			}
		}

		SaveConfig();
	}

	/// <summary>
	/// Only the server, or a game with no network instance, reloads from disk; clients get the
	/// server's file through the sync instead. Loading publishes the file's text to the clients,
	/// and the loaded sizes are what the next creature to wake gets.
	/// </summary>
	public static void ReloadAndApply()
	{
		if (ZNet.instance != null && !ZNet.instance.IsServer())
			return;

		if (!LoadConfig())
			return;

		if (Utils.Reload.PlayerHasSpawned && !Utils.Reload.IsInitialLoad)
		{
			WildBearsPlugin.WildBearsLogger.LogInfo($"[{ConfigFileName}] ✔ Config reloaded successfully");
		}
	}

	/// <summary>
	/// Reads the file into the dictionary and, on the host, publishes its text. A missing file is
	/// written from the dictionary. Returns false when the file could not be read or parsed; the
	/// configs in memory are then kept.
	/// </summary>
	private static bool LoadConfig()
	{
		try
		{
			Directory.CreateDirectory(ConfigFolderPath);

			if (!File.Exists(ConfigFilePath))
			{
				SaveConfig();
				return true;
			}

			string yaml = File.ReadAllText(ConfigFilePath);
			// An empty file leaves the configs already in memory unchanged.
			if (yaml.Length == 0)
				return true;

			Dictionary<string, InventoryConfig> loadedConfigs;
			try
			{
				loadedConfigs = _deserializer.Deserialize<Dictionary<string, InventoryConfig>>(yaml) ?? new Dictionary<string, InventoryConfig>();
			}
			catch (YamlDotNet.Core.YamlException yamlEx)
			{
				LogParseError(yamlEx);
				return false;
			}

			_inventoryConfigs = loadedConfigs;
			PublishYaml(yaml);
			return true;
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error loading inventory config: {ex}");
			return false;
		}
	}

	/// <summary>
	/// Errors are logged and swallowed, so a failed write leaves the old file in place.
	/// </summary>
	private static void SaveConfig()
	{
		try
		{
			Directory.CreateDirectory(ConfigFolderPath);
			string yaml = GenerateYaml();
			File.WriteAllText(ConfigFilePath, yaml);
			PublishYaml(yaml);
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error saving inventory config: {ex.Message}");
		}
	}

	private static string GenerateYaml()
	{
		var sb = new StringBuilder();
		sb.AppendLine("# ========================================");
		sb.AppendLine("# WildBears - Creature Inventory Configuration");
		sb.AppendLine("# ========================================");
		sb.AppendLine("# Inventory size (width x height slots) of each creature, keyed by prefab name");
		sb.AppendLine("# A new size applies to creatures spawned after the change; existing ones keep their saved size");
		sb.AppendLine("# Singleplayer: Changes take effect immediately on save");
		sb.AppendLine("# Multiplayer: Server config syncs to all clients immediately on save");
		sb.AppendLine();
		sb.Append(_serializer.Serialize(_inventoryConfigs));
		return sb.ToString();
	}

	/// <summary>
	/// Only the source of truth (the server, or a game with no network) sends its text. Setting
	/// the same text again sends nothing.
	/// </summary>
	private static void PublishYaml(string yaml)
	{
		if (_syncedYamlData == null || (ZNet.instance != null && !ZNet.instance.IsServer()))
			return;
		if (_syncedYamlData.Value != yaml)
		{
			_syncedYamlData.Value = yaml;
		}
	}

	private static void LogParseError(YamlDotNet.Core.YamlException yamlEx)
	{
		WildBearsPlugin.WildBearsLogger.LogError($"[{ConfigFileName}] YAML PARSE ERROR!");
		WildBearsPlugin.WildBearsLogger.LogError($"[{ConfigFileName}] File: {ConfigFilePath}");
		if (yamlEx.Start.Line > 0)
			WildBearsPlugin.WildBearsLogger.LogError($"[{ConfigFileName}] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
		WildBearsPlugin.WildBearsLogger.LogError($"[{ConfigFileName}] Error: {yamlEx.Message}");
	}

	/// <summary>
	/// Runs on a client when the server's text arrives: the entries replace the local ones and the
	/// local file is rewritten with the received text. The empty default is ignored, and text that
	/// does not parse leaves everything as it was.
	/// </summary>
	private static void OnYamlDataChanged()
	{
		if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value))
			return;

		try
		{
			string yaml = _syncedYamlData.Value;
			_inventoryConfigs = _deserializer.Deserialize<Dictionary<string, InventoryConfig>>(yaml) ?? new Dictionary<string, InventoryConfig>();
			Directory.CreateDirectory(ConfigFolderPath);
			File.WriteAllText(ConfigFilePath, yaml);
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error applying synced inventory config: {ex}");
		}
	}
}
