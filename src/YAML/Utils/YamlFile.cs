using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BepInEx;
using ServerSync;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace WildBears.YAML.Utils;

/// <summary>
/// One YAML file of configs keyed by prefab name, as the holders other than Creature keep it: it
/// reads and writes the file, keeps the host's copy in the synced value and runs the holder's
/// apply, if it has one, after a finalize, a reload and a change from the sync (not after the
/// first load in Initialize).
/// </summary>
internal sealed class YamlFile<TConfig> where TConfig : class
{
	private static string ConfigFolderPath => Path.Combine(Paths.ConfigPath, "WelriDor", "WildBears");

	private static readonly ISerializer _serializer = YamlHelper.CreateSerializerBuilder()
		.WithNamingConvention(UnderscoredNamingConvention.Instance)
		.Build();

	/// <summary>
	/// Keys with no matching property are skipped instead of throwing.
	/// </summary>
	private static readonly IDeserializer _deserializer = YamlHelper.CreateDeserializerBuilder()
		.WithNamingConvention(UnderscoredNamingConvention.Instance)
		.IgnoreUnmatchedProperties()
		.Build();

	private readonly string _fileName;
	private readonly string _syncIdentifier;
	/// <summary>
	/// What the file holds in the log's error lines, such as "attack" in "Error loading attack
	/// config".
	/// </summary>
	private readonly string _kind;
	private readonly string _title;
	private readonly string[] _comments;
	/// <summary>
	/// Null for a holder whose entries are read where they are used, so that holding them is what
	/// applies them.
	/// </summary>
	private readonly Action? _apply;
	private CustomSyncedValue<string>? _syncedYamlData;

	/// <summary>
	/// The entries by prefab name. A load replaces the whole dictionary.
	/// </summary>
	public Dictionary<string, TConfig> Configs { get; private set; } = new();

	/// <param name="title">The header's title, after "WildBears - " and before " Configuration".</param>
	/// <param name="comments">The header's lines between the title and the sync notes.</param>
	public YamlFile(string fileName, string syncIdentifier, string kind, string title, string[] comments, Action? apply = null)
	{
		_fileName = fileName;
		_syncIdentifier = syncIdentifier;
		_kind = kind;
		_title = title;
		_comments = comments;
		_apply = apply;
	}

	private string ConfigFilePath => Path.Combine(ConfigFolderPath, _fileName);

	public void Initialize(ConfigSync configSync)
	{
		// The key must be the same on every peer. The empty default is what OnYamlDataChanged
		// skips.
		_syncedYamlData = new CustomSyncedValue<string>(configSync, _syncIdentifier, "");
		_syncedYamlData.ValueChanged += OnYamlDataChanged;
		LoadConfig();
	}

	public TConfig? GetConfig(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
			return null;
		return Configs.TryGetValue(prefabName, out var config) ? config : null;
	}

	/// <summary>
	/// Merges the registered defaults with the file: a file entry replaces the whole registered
	/// entry, registered names the file lacks are added, file-only names are kept. Then the file is
	/// written and the apply runs. A file that does not parse is logged and left as it is.
	/// </summary>
	public void FinalizeAndSave()
	{
		if (Configs.Count == 0)
			return;

		var registeredConfigs = new Dictionary<string, TConfig>(Configs);

		if (File.Exists(ConfigFilePath))
		{
			try
			{
				Configs = _deserializer.Deserialize<Dictionary<string, TConfig>>(File.ReadAllText(ConfigFilePath))
					?? new Dictionary<string, TConfig>();
			}
			catch (YamlDotNet.Core.YamlException yamlEx)
			{
				LogParseError(yamlEx);
				return;
			}
			catch (Exception ex)
			{
				WildBearsPlugin.WildBearsLogger.LogError($"[{_fileName}] Error loading config: {ex.Message}");
				return;
			}
		}

		foreach (var kvp in registeredConfigs)
		{
			Configs.TryAdd(kvp.Key, kvp.Value);
		}

		SaveConfig();
		_apply?.Invoke();
	}

	/// <summary>
	/// Only the server, or a game with no network instance, reloads from disk; clients get the
	/// server's file through the sync instead. Loading publishes the file's text to the clients.
	/// </summary>
	public void ReloadAndApply()
	{
		if (ZNet.instance != null && !ZNet.instance.IsServer())
			return;

		if (!LoadConfig())
			return;
		_apply?.Invoke();

		if (Reload.PlayerHasSpawned && !Reload.IsInitialLoad)
		{
			WildBearsPlugin.WildBearsLogger.LogInfo($"[{_fileName}] ✔ Config reloaded successfully");
		}
	}

	/// <summary>
	/// Reads the file into the dictionary and, on the host, publishes its text. A missing file is
	/// written from the dictionary. Returns false when the file could not be read or parsed; the
	/// configs in memory are then kept.
	/// </summary>
	private bool LoadConfig()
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

			Dictionary<string, TConfig> loadedConfigs;
			try
			{
				loadedConfigs = _deserializer.Deserialize<Dictionary<string, TConfig>>(yaml) ?? new Dictionary<string, TConfig>();
			}
			catch (YamlDotNet.Core.YamlException yamlEx)
			{
				LogParseError(yamlEx);
				return false;
			}

			Configs = loadedConfigs;
			PublishYaml(yaml);
			return true;
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error loading {_kind} config: {ex}");
			return false;
		}
	}

	/// <summary>
	/// Errors are logged and swallowed, so a failed write leaves the old file in place.
	/// </summary>
	private void SaveConfig()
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
			WildBearsPlugin.WildBearsLogger.LogError($"Error saving {_kind} config: {ex.Message}");
		}
	}

	private string GenerateYaml()
	{
		var sb = new StringBuilder();
		sb.AppendLine("# ========================================");
		sb.AppendLine($"# WildBears - {_title} Configuration");
		sb.AppendLine("# ========================================");
		foreach (var comment in _comments)
			sb.AppendLine(comment);
		sb.AppendLine("# Singleplayer: Changes take effect immediately on save");
		sb.AppendLine("# Multiplayer: Server config syncs to all clients immediately on save");
		sb.AppendLine();
		sb.Append(_serializer.Serialize(Configs));
		return sb.ToString();
	}

	/// <summary>
	/// Only the source of truth (the server, or a game with no network) sends its text. Setting
	/// the same text again sends nothing.
	/// </summary>
	private void PublishYaml(string yaml)
	{
		if (_syncedYamlData == null || (ZNet.instance != null && !ZNet.instance.IsServer()))
			return;
		if (_syncedYamlData.Value != yaml)
		{
			_syncedYamlData.Value = yaml;
		}
	}

	private void LogParseError(YamlDotNet.Core.YamlException yamlEx)
	{
		WildBearsPlugin.WildBearsLogger.LogError($"[{_fileName}] YAML PARSE ERROR!");
		WildBearsPlugin.WildBearsLogger.LogError($"[{_fileName}] File: {ConfigFilePath}");
		if (yamlEx.Start.Line > 0)
			WildBearsPlugin.WildBearsLogger.LogError($"[{_fileName}] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
		WildBearsPlugin.WildBearsLogger.LogError($"[{_fileName}] Error: {yamlEx.Message}");
	}

	/// <summary>
	/// Runs on a client when the server's text arrives: the entries replace the local ones, the
	/// local file is rewritten with the received text, and the apply runs. The empty default is
	/// ignored, and text that does not parse leaves everything as it was.
	/// </summary>
	private void OnYamlDataChanged()
	{
		if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value))
			return;

		try
		{
			string yaml = _syncedYamlData.Value;
			Configs = _deserializer.Deserialize<Dictionary<string, TConfig>>(yaml) ?? new Dictionary<string, TConfig>();
			Directory.CreateDirectory(ConfigFolderPath);
			File.WriteAllText(ConfigFilePath, yaml);
			_apply?.Invoke();
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error applying synced {_kind} config: {ex}");
		}
	}
}
