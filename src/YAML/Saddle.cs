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
/// The animations of a rideable creature. Null means the game's own: RidingAnimation is the
/// rider's attach animation, and while ridden the Animator layer named CombatLayer plays in place
/// of the one named Layer.
/// </summary>
public class SaddleConfig
{
	public string? RidingAnimation { get; set; }
	public string? Layer { get; set; }
	public string? CombatLayer { get; set; }
}

/// <summary>
/// Static holder for the saddle animations, keyed by creature prefab name. It reads and writes
/// Saddles.yml and keeps the host's copy in the synced value. The Riding and Combat patches read
/// the entry through GetConfig each time a player mounts or dismounts, so holding the entries is
/// what applies them.
/// </summary>
[PublicAPI]
public static class Saddle
{
	private static string ConfigFolderPath => Path.Combine(Paths.ConfigPath, "WelriDor", "WildBears");
	private static readonly string ConfigFileName = "Saddles.yml";
	private static string ConfigFilePath => Path.Combine(ConfigFolderPath, ConfigFileName);
	private static Dictionary<string, SaddleConfig> _saddleConfigs = new();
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
		_syncedYamlData = new CustomSyncedValue<string>(configSync, "SaddleConfigYaml", "");
		_syncedYamlData.ValueChanged += OnYamlDataChanged;
		LoadConfig();
	}

	/// <summary>
	/// The first registration of a creature's riding animation wins; a later one is ignored.
	/// </summary>
	public static void RegisterRidingAnimation(string prefabName, string animation)
	{
		var config = GetOrAddConfig(prefabName);
		if (config != null && config.RidingAnimation == null)
		{
			config.RidingAnimation = animation;
		}
	}

	/// <summary>
	/// The first registration of a creature's combat layers wins; a later one is ignored.
	/// </summary>
	public static void RegisterCombatAnimation(string prefabName, string layer, string combatLayer)
	{
		var config = GetOrAddConfig(prefabName);
		if (config != null && config.Layer == null && config.CombatLayer == null)
		{
			config.Layer = layer;
			config.CombatLayer = combatLayer;
		}
	}

	/// <summary>
	/// The riding and combat registrations of one creature share its entry.
	/// </summary>
	private static SaddleConfig? GetOrAddConfig(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
			return null;
		if (!_saddleConfigs.TryGetValue(prefabName, out var config) || config == null)
		{
			config = new SaddleConfig();
			_saddleConfigs[prefabName] = config;
		}
		return config;
	}

	/// <summary>
	/// Null for a creature with no saddle entry, which keeps the game's animations.
	/// </summary>
	public static SaddleConfig? GetConfig(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
			return null;
		return _saddleConfigs.TryGetValue(prefabName, out var config) ? config : null;
	}

	/// <summary>
	/// Merges the registered defaults with the file: a file entry replaces the registered entry,
	/// registered names the file lacks are added, file-only names are kept. A file that does not
	/// parse is logged and left as it is.
	/// </summary>
	public static void FinalizeAndSave()
	{
		if (_saddleConfigs.Count == 0)
			return;

		var registeredConfigs = new Dictionary<string, SaddleConfig>(_saddleConfigs);

		if (File.Exists(ConfigFilePath))
		{
			try
			{
				_saddleConfigs = _deserializer.Deserialize<Dictionary<string, SaddleConfig>>(File.ReadAllText(ConfigFilePath))
					?? new Dictionary<string, SaddleConfig>();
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
			if (!_saddleConfigs.ContainsKey(kvp.Key))
			{
				_saddleConfigs[kvp.Key] = kvp.Value;
			}
		}

		SaveConfig();
	}

	/// <summary>
	/// Only the server, or a game with no network instance, reloads from disk; clients get the
	/// server's file through the sync instead. Loading publishes the file's text to the clients,
	/// and the loaded animations are what the next mount gets.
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

			Dictionary<string, SaddleConfig> loadedConfigs;
			try
			{
				loadedConfigs = _deserializer.Deserialize<Dictionary<string, SaddleConfig>>(yaml) ?? new Dictionary<string, SaddleConfig>();
			}
			catch (YamlDotNet.Core.YamlException yamlEx)
			{
				LogParseError(yamlEx);
				return false;
			}

			_saddleConfigs = loadedConfigs;
			PublishYaml(yaml);
			return true;
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error loading saddle config: {ex}");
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
			WildBearsPlugin.WildBearsLogger.LogError($"Error saving saddle config: {ex.Message}");
		}
	}

	private static string GenerateYaml()
	{
		var sb = new StringBuilder();
		sb.AppendLine("# ========================================");
		sb.AppendLine("# WildBears - Saddle Configuration");
		sb.AppendLine("# ========================================");
		sb.AppendLine("# Riding animations of each rideable creature, keyed by prefab name");
		sb.AppendLine("# riding_animation: the rider's attach animation | layer / combat_layer: Animator layer swapped while ridden");
		sb.AppendLine("# Singleplayer: Changes take effect immediately on save");
		sb.AppendLine("# Multiplayer: Server config syncs to all clients immediately on save");
		sb.AppendLine();
		sb.Append(_serializer.Serialize(_saddleConfigs));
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
			_saddleConfigs = _deserializer.Deserialize<Dictionary<string, SaddleConfig>>(yaml) ?? new Dictionary<string, SaddleConfig>();
			Directory.CreateDirectory(ConfigFolderPath);
			File.WriteAllText(ConfigFilePath, yaml);
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error applying synced saddle config: {ex}");
		}
	}
}
