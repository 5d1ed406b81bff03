/*
 * Keeps one table of creature settings keyed by prefab name, fills it from code registration and a
 * YAML file on disk, and shares it from server to clients through a ServerSync string value.
 * Registration comes first; FinalizeAndSave then loads the file, lets file entries win over
 * registered defaults and rewrites the file as hand-formatted, commented YAML. A server that
 * reloads or saves publishes YAML text to the synced value. Clients receive it in
 * OnYamlDataChanged, replace their table, rewrite their local file and raise OnConfigReloaded.
 * ApplyConfig copies every non-null setting onto the matching game components of a prefab, and
 * every load replaces the shared dictionary wholesale rather than merging into it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using BepInEx;
using ServerSync;
using UnityEngine;
using WildBears.YAML.Utils;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using Object = UnityEngine.Object;

namespace WildBears.YAML;

/// <summary>
/// Static, so every caller shares one table and one synced value; Initialize has to run before
/// anything can be published to or received from the sync.
/// </summary>
[PublicAPI]
public static class Creature
{
	/// <summary>
	/// Resolves under the BepInEx config folder; LoadConfig is the only method here that creates
	/// the folder, so the writes in SaveConfig and OnYamlDataChanged rely on it already existing.
	/// </summary>
	private static readonly string ConfigFolderPath = Path.Combine(Paths.ConfigPath, "WelriDor", "WildBears");
	private static readonly string ConfigFileName = "Creatures.yml";
	private static readonly string ConfigFilePath = Path.Combine(ConfigFolderPath, ConfigFileName);
	/// <summary>
	/// Each load swaps in a new dictionary instead of mutating this one, so a CreatureConfig
	/// obtained from GetConfig before a reload keeps pointing at the old object.
	/// </summary>
	private static Dictionary<string, CreatureConfig> _creatureConfigs = new();
	/// <summary>
	/// Raised after ReloadAndApply and after a synced update is applied; FinalizeAndSave does not
	/// raise it.
	/// </summary>
	public static event Action? OnConfigReloaded;
	/// <summary>
	/// Stays null until Initialize, and every publish path checks for null, so loading and saving
	/// still work locally before the sync exists.
	/// </summary>
	private static CustomSyncedValue<string>? _syncedYamlData;
	/// <summary>
	/// The naming convention turns property names into snake_case keys, for example
	/// StaminaRegenHungry becomes stamina_regen_hungry, which are the same keys
	/// GenerateFormattedYaml writes by hand.
	/// </summary>
	private static readonly ISerializer _serializer = WildBears.YAML.Utils.YamlHelper.CreateSerializerBuilder()
		.WithNamingConvention(UnderscoredNamingConvention.Instance)
		.Build();

	/// <summary>
	/// IgnoreUnmatchedProperties drops unknown or misspelled keys instead of throwing, so a typo in
	/// the file leaves that field null and ApplyConfig then leaves the prefab's value untouched.
	/// </summary>
	private static readonly IDeserializer _deserializer = WildBears.YAML.Utils.YamlHelper.CreateDeserializerBuilder()
		.WithNamingConvention(UnderscoredNamingConvention.Instance)
		.IgnoreUnmatchedProperties()
		.Build();

	/// <summary>
	/// While this flag is set, LoadConfig and SaveConfig leave the synced value alone. This keeps
	/// YAML that came from the sync from being pushed back out again.
	/// </summary>
	private static bool _isUpdatingFromSync;

	/// <summary>
	/// The key name "CreatureConfigYaml" must be the same on server and clients for the value to
	/// reach them. The change handler is attached before LoadConfig runs, and the synced value
	/// already exists when a server's load tries to publish the file text.
	/// </summary>
	public static void Initialize(ConfigSync configSync)
	{
		_syncedYamlData = new CustomSyncedValue<string>(configSync, "CreatureConfigYaml", "");
		_syncedYamlData.ValueChanged += OnYamlDataChanged;
		LoadConfig();
	}

	/// <summary>
	/// The first registration for a prefab name wins and later calls with the same name are
	/// ignored. Only entries registered before FinalizeAndSave take part in its merge with the
	/// file.
	/// </summary>
	public static void RegisterCreature(string prefabName, CreatureConfig config)
	{
		if (!_creatureConfigs.ContainsKey(prefabName))
		{
			_creatureConfigs[prefabName] = config;
		}
	}

	/// <summary>
	/// Does nothing when no creature was registered. Otherwise the file's entries replace the
	/// registered ones, then any registered prefab missing from the file is added back, and the
	/// result is written out. Example: Bear_A and Bear_B registered, file holding only Bear_A with
	/// health 500; the table ends with the file's Bear_A and the registered Bear_B, and the
	/// rewritten file contains both. Entries in the file that were never registered are kept too.
	/// </summary>
	public static void FinalizeAndSave()
	{
		if (_creatureConfigs.Count > 0)
		{
			// A copy of the registered table, taken because _creatureConfigs is replaced below and
			// the merge still needs the registered defaults.
			var yamlConfigs = new Dictionary<string, CreatureConfig>(_creatureConfigs);

			// Try to load the existing file
			// If file doesn't exist, still proceed to merge instances
			if (File.Exists(ConfigFilePath))
			{
				string existingYaml = File.ReadAllText(ConfigFilePath);

				try
				{
					var deserializedConfigs = _deserializer.Deserialize<Dictionary<string, CreatureConfig>>(existingYaml);
					// A file with no entries gives null or an empty map, which becomes an empty
					// table, so every registered prefab is then merged in.
					if (deserializedConfigs != null && deserializedConfigs.Count > 0)
					{
						_creatureConfigs = deserializedConfigs;
					}
					else
					{
						_creatureConfigs = new Dictionary<string, CreatureConfig>();
					}
				}
				catch (YamlDotNet.Core.YamlException yamlEx)
				{
					WildBearsPlugin.WildBearsLogger.LogError("[Creature.yml] YAML PARSE ERROR!");
					WildBearsPlugin.WildBearsLogger.LogError($"[Creature.yml] File: {ConfigFilePath}");
					// The location is logged only when the parser reports a line for the error.
					if (yamlEx.Start.Line > 0)
						WildBearsPlugin.WildBearsLogger.LogError($"[Creature.yml] Location: Line {yamlEx.Start.Line}, Column {yamlEx.Start.Column}");
					WildBearsPlugin.WildBearsLogger.LogError($"[Creature.yml] Error: {yamlEx.Message}");
					return;
				}
				catch (Exception ex)
				{
					WildBearsPlugin.WildBearsLogger.LogError($"[Creature.yml] Error loading config: {ex.Message}");
					return;
				}
			}

			// Merge instances AFTER config load so file config values win
			foreach (var kvp in yamlConfigs)
			{
				if (!_creatureConfigs.ContainsKey(kvp.Key))
				{
					_creatureConfigs[kvp.Key] = kvp.Value;
				}
			}

			// Save after loading and merging
			SaveConfig();
		}
	}


	/// <summary>
	/// A client inside a network session returns at once, since its settings come from the sync;
	/// with no ZNet instance, or on a server, the file is reloaded. LoadConfig catches its own
	/// errors, so OnConfigReloaded is raised whether or not the load succeeded.
	/// </summary>
	public static void ReloadAndApply()
	{
		if (ZNet.instance != null && !ZNet.instance.IsServer())
			return;


		// The flag stays clear here, so a server publishes the file it just reloaded.
		LoadConfig();
		OnConfigReloaded?.Invoke();


		// The success message is logged only once a player has spawned and the initial load is
		// over, which keeps startup reloads quiet.
		if (Utils.Reload.PlayerHasSpawned && !Utils.Reload.IsInitialLoad)
		{
			WildBearsPlugin.WildBearsLogger.LogInfo($"[{ConfigFileName}] ✔ Config reloaded successfully");
		}
	}

	/// <summary>
	/// Returns the live object stored in the table, or null for a prefab that is neither registered
	/// nor present in the loaded file.
	/// </summary>
	public static CreatureConfig? GetConfig(string prefabName)
	{
		return _creatureConfigs.TryGetValue(prefabName, out var config) ? config : null;
	}

	/// <summary>
	/// Each setting is written only when it is non-null and the prefab carries the component that
	/// holds it; null settings and missing components leave the prefab's values as they were. The
	/// Unity null check at the top also returns early for a destroyed prefab.
	/// </summary>
	public static void ApplyConfig(GameObject prefab, CreatureConfig config)
	{
		if (prefab == null || config == null)
			return;

		// Any of these lookups can return null, and each block below checks its own component
		// before writing.
		var humanoid = prefab.GetComponent<Humanoid>();
		var character = prefab.GetComponent<Character>();
		var baseAI = prefab.GetComponent<BaseAI>();
		var monsterAI = prefab.GetComponent<MonsterAI>();
		var tameable = prefab.GetComponent<Tameable>();
		// Stamina settings take effect only on prefabs that have this component and are otherwise
		// ignored.
		var sadle = prefab.GetComponent<Sadle>();

		if (!string.IsNullOrEmpty(config.Name) && character != null)
			character.m_name = config.Name;

		// Health is written only when the prefab has a Humanoid component, even if it has a
		// Character.
		if (config.Health.HasValue && humanoid != null)
			humanoid.m_health = config.Health.Value;

		if (sadle != null)
		{
			if (config.Stamina.HasValue)
				sadle.m_maxStamina = config.Stamina.Value;

			if (config.StaminaRegen.HasValue)
				sadle.m_staminaRegen = config.StaminaRegen.Value;

			if (config.StaminaRegenHungry.HasValue)
				sadle.m_staminaRegenHungry = config.StaminaRegenHungry.Value;
		}

		// Keys must match the case labels exactly: "Blunt" is applied, "blunt" or an unknown name
		// is skipped without a message.
		if (config.DamageModifiers != null && character != null)
		{
			foreach (var modifier in config.DamageModifiers)
			{
				// Enum.TryParse here is case-sensitive, so "Weak" parses and "weak" fails and is
				// skipped. It also accepts numeric strings, which are taken as the underlying enum
				// value.
				if (Enum.TryParse<HitData.DamageModifier>(modifier.Value, out var damageModifier))
				{
					switch (modifier.Key)
					{
						case "Blunt":
							character.m_damageModifiers.m_blunt = damageModifier;
							break;
						case "Slash":
							character.m_damageModifiers.m_slash = damageModifier;
							break;
						case "Pierce":
							character.m_damageModifiers.m_pierce = damageModifier;
							break;
						case "Chop":
							character.m_damageModifiers.m_chop = damageModifier;
							break;
						case "Pickaxe":
							character.m_damageModifiers.m_pickaxe = damageModifier;
							break;
						case "Fire":
							character.m_damageModifiers.m_fire = damageModifier;
							break;
						case "Frost":
							character.m_damageModifiers.m_frost = damageModifier;
							break;
						case "Lightning":
							character.m_damageModifiers.m_lightning = damageModifier;
							break;
						case "Poison":
							character.m_damageModifiers.m_poison = damageModifier;
							break;
						case "Spirit":
							character.m_damageModifiers.m_spirit = damageModifier;
							break;
					}
				}
			}
		}

		if (character != null)
		{
			if (config.Speed.HasValue)
				character.m_speed = config.Speed.Value;
			if (config.CrouchSpeed.HasValue)
				character.m_crouchSpeed = config.CrouchSpeed.Value;
			if (config.WalkSpeed.HasValue)
				character.m_walkSpeed = config.WalkSpeed.Value;
			if (config.RunSpeed.HasValue)
				character.m_runSpeed = config.RunSpeed.Value;
			if (config.TurnSpeed.HasValue)
				character.m_turnSpeed = config.TurnSpeed.Value;
			if (config.RunTurnSpeed.HasValue)
				character.m_runTurnSpeed = config.RunTurnSpeed.Value;
			if (config.Acceleration.HasValue)
				character.m_acceleration = config.Acceleration.Value;
		}

		if (character != null)
		{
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

		if (character != null)
		{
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

		if (baseAI != null)
		{
			if (config.ViewRange.HasValue)
				baseAI.m_viewRange = config.ViewRange.Value;
			if (config.ViewAngle.HasValue)
				baseAI.m_viewAngle = config.ViewAngle.Value;
			if (config.HearRange.HasValue)
				baseAI.m_hearRange = config.HearRange.Value;
			// The float is turned into a flag: 0.5 gives true, while 0 or any negative value gives
			// false.
			if (config.MistVision.HasValue)
				baseAI.m_mistVision = config.MistVision.Value > 0f;
		}

		if (monsterAI != null)
		{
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
			if (config.Aggravatable.HasValue)
				monsterAI.m_aggravatable = config.Aggravatable.Value;
		}

		if (character != null)
		{
			if (config.TolerateFire.HasValue)
				character.m_tolerateFire = config.TolerateFire.Value;
			if (config.TolerateWater.HasValue)
				character.m_tolerateWater = config.TolerateWater.Value;
			if (config.TolerateSmoke.HasValue)
				character.m_tolerateSmoke = config.TolerateSmoke.Value;
			if (config.TolerateTar.HasValue)
				character.m_tolerateTar = config.TolerateTar.Value;
		}

		if (monsterAI != null)
		{
			if (config.AvoidFire.HasValue)
				monsterAI.m_avoidFire = config.AvoidFire.Value;
			if (config.AfraidOfFire.HasValue)
				monsterAI.m_afraidOfFire = config.AfraidOfFire.Value;
			if (config.AvoidWater.HasValue)
				monsterAI.m_avoidWater = config.AvoidWater.Value;
		}

		// Taming settings apply only to prefabs that already have a Tameable component; this
		// method never adds one.
		if (tameable != null)
		{
			if (config.FedDuration.HasValue)
				tameable.m_fedDuration = config.FedDuration.Value;
			if (config.TamingTime.HasValue)
				tameable.m_tamingTime = config.TamingTime.Value;
		}
	}

	/// <summary>
	/// Creates the folder when missing, then either reads the file into the table or, when there is
	/// no file, writes the current table out to create it. Any exception is logged with its full
	/// details and leaves the table as it was before the failing step.
	/// </summary>
	private static void LoadConfig()
	{
		try
		{
			if (!Directory.Exists(ConfigFolderPath))
			{
				Directory.CreateDirectory(ConfigFolderPath);
			}

			if (File.Exists(ConfigFilePath))
			{
				string yaml = "";
				// Reads the file up to three times with a 100 ms pause between attempts, and stops
				// early only when a read is longer than 50000 characters. For a 2000-character
				// file all three reads happen, about 200 ms is spent sleeping, and the last read
				// is used.
				int maxAttempts = 3;
				for (int attempt = 0; attempt < maxAttempts; attempt++)
				{
					yaml = File.ReadAllText(ConfigFilePath);
					if (yaml.Length > 50000)
					{
						break;
					}
					if (attempt < maxAttempts - 1)
					{
						System.Threading.Thread.Sleep(100);
					}
				}
				// An empty file leaves the current table in place and publishes nothing.
				if (yaml.Length == 0) return;
				// Replaces the whole table, so a prefab deleted from the file disappears from it
				// and GetConfig returns null for it until it is registered and finalized again.
				_creatureConfigs = _deserializer.Deserialize<Dictionary<string, CreatureConfig>>(yaml) ?? new Dictionary<string, CreatureConfig>();

				// Publishes the raw file text, comments included, only on a server, only when not
				// applying a sync, and only when it differs from what was last published, so
				// repeated reloads of an unchanged file send nothing.
				if (!_isUpdatingFromSync && _syncedYamlData != null && ZNet.instance?.IsServer() == true && _syncedYamlData.Value != yaml)
				{
					_syncedYamlData.Value = yaml;
				}
			}
			else
			{
				SaveConfig();
			}
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error loading creature config: {ex}");
		}
	}

	/// <summary>
	/// The file gets the commented, hand-formatted text while the sync gets the plain serializer
	/// output of the same table. Both are read by the same deserializer, and clients turn the plain
	/// form back into the formatted file in OnYamlDataChanged.
	/// </summary>
	private static void SaveConfig()
	{
		try
		{
			string formattedYaml = GenerateFormattedYaml();
			File.WriteAllText(ConfigFilePath, formattedYaml);

			string yaml = _serializer.Serialize(_creatureConfigs);
			if (!_isUpdatingFromSync && _syncedYamlData != null && ZNet.instance?.IsServer() == true && _syncedYamlData.Value != yaml)
			{
				_syncedYamlData.Value = yaml;
			}
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error saving creature config: {ex.Message}");
		}
	}

	/// <summary>
	/// Pads a YAML line so its trailing comment starts at the given column. Example: "  health:
	/// 100" is 13 characters, so 87 spaces are added for column 100. A line already at or past the
	/// column gets a single space, so the comment stays separated from the value.
	/// </summary>
	private static string PadToColumn(string text, int column)
	{
		if (text.Length >= column)
			return text + " ";
		return text + new string(' ', column - text.Length);
	}

	/// <summary>
	/// Formats numbers with the invariant culture, so 1.5 is written as "1.5" even where the system
	/// culture would write "1,5" and break the YAML. Booleans become lowercase "true"/"false", and
	/// null becomes an empty string.
	/// </summary>
	private static string F(object? value)
	{
		return value switch
		{
			float f => f.ToString(CultureInfo.InvariantCulture),
			double d => d.ToString(CultureInfo.InvariantCulture),
			decimal dec => dec.ToString(CultureInfo.InvariantCulture),
			bool b => b.ToString().ToLower(),
			_ => value?.ToString() ?? ""
		};
	}

	/// <summary>
	/// FB writes a null bool as "false" and FN writes a null float as "0". Example: a Health of
	/// null is written as "health: 0", so after the file is reloaded the field holds 0 instead of
	/// null, and ApplyConfig will set it.
	/// </summary>
	private static string FB(bool? value) => value?.ToString().ToLower() ?? "false";
	private static string FN(float? value) => value?.ToString(CultureInfo.InvariantCulture) ?? "0";

	/// <summary>
	/// Builds the file text by hand so each key carries an aligned comment. The "Default:" part
	/// repeats the value being written, not a fixed default. Every key must spell the snake_case
	/// name the deserializer expects, or it is dropped on reload.
	/// </summary>
	private static string GenerateFormattedYaml()
	{
		var sb = new StringBuilder();

		sb.AppendLine("# ========================================");
		sb.AppendLine("# WildBears - Creature Configuration");
		sb.AppendLine("# ========================================");
		sb.AppendLine("# Configure stats, spawning, taming, and drops for all wild bears");
		sb.AppendLine("# Singleplayer: Changes take effect immediately on save");
		sb.AppendLine("# Multiplayer: Server config syncs to all clients immediately on save");
		sb.AppendLine();

		// Groups entries by the category returned for each prefab name, keeping the table's
		// enumeration order within a group.
		var groupedConfigs = new Dictionary<string, List<KeyValuePair<string, CreatureConfig>>>();
		foreach (var kvp in _creatureConfigs)
		{
			string category = Category.GetCategory(kvp.Key);
			if (!groupedConfigs.ContainsKey(category))
				groupedConfigs[category] = new List<KeyValuePair<string, CreatureConfig>>();
			groupedConfigs[category].Add(kvp);
		}

		// Groups are written in CategoryOrder's order, and only categories named in it are
		// written, so an entry whose category is not listed is left out of the file.
		foreach (var categoryName in Category.CategoryOrder)
		{
			if (!groupedConfigs.ContainsKey(categoryName))
				continue;

			sb.AppendLine($"# ===== {categoryName.ToUpper()} =====");
			sb.AppendLine();

			foreach (var kvp in groupedConfigs[categoryName])
			{
				// Each prefab becomes a top-level key with its settings indented two spaces below
				// it; nested maps use four spaces and drop entries six.
				sb.AppendLine($"{kvp.Key}:");
				var config = kvp.Value;

				// Display
				sb.AppendLine("  # ===== DISPLAY =====");
				sb.AppendLine($"{PadToColumn($"  name: {F(config.Name)}", 100)}# Default: {F(config.Name)} | Display name for this creature");
				sb.AppendLine();

				// CreatureStats
				sb.AppendLine("  # ===== CREATURE STATS =====");
				sb.AppendLine($"{PadToColumn($"  health: {FN(config.Health)}", 100)}# Default: {FN(config.Health)} | Creature health");
				sb.AppendLine($"{PadToColumn($"  stamina: {FN(config.Stamina)}", 100)}# Default: {FN(config.Stamina)} | Max stamina when mounted");
				sb.AppendLine($"{PadToColumn($"  stamina_regen: {FN(config.StaminaRegen)}", 100)}# Default: {FN(config.StaminaRegen)} | Stamina regen per second");
				sb.AppendLine($"{PadToColumn($"  stamina_regen_hungry: {FN(config.StaminaRegenHungry)}", 100)}# Default: {FN(config.StaminaRegenHungry)} | Stamina regen when hungry");
				sb.AppendLine();

				// DamageResistances
				sb.AppendLine("  # ===== DAMAGE RESISTANCES =====");
				sb.AppendLine($"{PadToColumn("  damage_modifiers:", 100)}# Damage type resistances");
				// Uses the same ten names as the switch in ApplyConfig. A type with no entry is
				// written as Normal, so after a reload every type is present and gets applied.
				string[] damageTypes = { "Blunt", "Slash", "Pierce", "Chop", "Pickaxe", "Fire", "Frost", "Lightning", "Poison", "Spirit" };
				foreach (string damageType in damageTypes)
				{
					string modifier = "Normal";
					if (config.DamageModifiers != null && config.DamageModifiers.ContainsKey(damageType))
					{
						modifier = config.DamageModifiers[damageType];
					}
					sb.AppendLine($"{PadToColumn($"    {damageType}: {modifier}", 100)}# Default: {modifier} | Options: Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak | Damage resistance type");
				}
				sb.AppendLine();

				// MovementGround
				sb.AppendLine("  # ===== MOVEMENT - GROUND =====");
				sb.AppendLine($"{PadToColumn($"  crouch_speed: {FN(config.CrouchSpeed)}", 100)}# Default: {FN(config.CrouchSpeed)} | Crouching speed");
				sb.AppendLine($"{PadToColumn($"  walk_speed: {FN(config.WalkSpeed)}", 100)}# Default: {FN(config.WalkSpeed)} | Walking speed");
				sb.AppendLine($"{PadToColumn($"  speed: {FN(config.Speed)}", 100)}# Default: {FN(config.Speed)} | Base movement speed");
				sb.AppendLine($"{PadToColumn($"  run_speed: {FN(config.RunSpeed)}", 100)}# Default: {FN(config.RunSpeed)} | Running speed");
				sb.AppendLine($"{PadToColumn($"  turn_speed: {FN(config.TurnSpeed)}", 100)}# Default: {FN(config.TurnSpeed)} | Turn speed while walking");
				sb.AppendLine($"{PadToColumn($"  run_turn_speed: {FN(config.RunTurnSpeed)}", 100)}# Default: {FN(config.RunTurnSpeed)} | Turn speed while running");
				sb.AppendLine($"{PadToColumn($"  acceleration: {FN(config.Acceleration)}", 100)}# Default: {FN(config.Acceleration)} | Movement acceleration");
				sb.AppendLine();

				// MovementJumping
				sb.AppendLine("  # ===== MOVEMENT - JUMPING =====");
				sb.AppendLine($"{PadToColumn($"  jump_force: {FN(config.JumpForce)}", 100)}# Default: {FN(config.JumpForce)} | Vertical jump force");
				sb.AppendLine($"{PadToColumn($"  jump_force_forward: {FN(config.JumpForceForward)}", 100)}# Default: {FN(config.JumpForceForward)} | Forward momentum when jumping");
				sb.AppendLine($"{PadToColumn($"  jump_force_tired_factor: {FN(config.JumpForceTiredFactor)}", 100)}# Default: {FN(config.JumpForceTiredFactor)} | Jump force multiplier when tired");
				sb.AppendLine($"{PadToColumn($"  jump_stamina_usage: {FN(config.JumpStaminaUsage)}", 100)}# Default: {FN(config.JumpStaminaUsage)} | Stamina cost per jump");
				sb.AppendLine($"{PadToColumn($"  air_control: {FN(config.AirControl)}", 100)}# Default: {FN(config.AirControl)} | Air control while jumping");
				sb.AppendLine();

				// MovementSwimming
				sb.AppendLine("  # ===== MOVEMENT - SWIMMING =====");
				// A null bool prints nothing after the colon, which YAML reads back as null, so
				// the setting stays unset across a save and reload.
				sb.AppendLine($"{PadToColumn($"  can_swim: {config.CanSwim?.ToString().ToLower()}", 100)}# Default: {config.CanSwim?.ToString().ToLower()} | Options: true, false | Can swim");
				sb.AppendLine($"{PadToColumn($"  swim_depth: {F(config.SwimDepth)}", 100)}# Default: {F(config.SwimDepth)} | Depth at which it swims");
				sb.AppendLine($"{PadToColumn($"  swim_speed: {F(config.SwimSpeed)}", 100)}# Default: {F(config.SwimSpeed)} | Swimming speed");
				sb.AppendLine($"{PadToColumn($"  swim_turn_speed: {F(config.SwimTurnSpeed)}", 100)}# Default: {F(config.SwimTurnSpeed)} | Turn speed while swimming");
				sb.AppendLine($"{PadToColumn($"  swim_acceleration: {F(config.SwimAcceleration)}", 100)}# Default: {F(config.SwimAcceleration)} | Swimming acceleration");
				sb.AppendLine();

				// AIDetection
				sb.AppendLine("  # ===== AI - DETECTION =====");
				sb.AppendLine($"{PadToColumn($"  view_range: {FN(config.ViewRange)}", 100)}# Default: {FN(config.ViewRange)} | How far creature can see");
				sb.AppendLine($"{PadToColumn($"  view_angle: {FN(config.ViewAngle)}", 100)}# Default: {FN(config.ViewAngle)} | Field of view angle");
				sb.AppendLine($"{PadToColumn($"  hear_range: {FN(config.HearRange)}", 100)}# Default: {FN(config.HearRange)} | How far creature can hear");
				sb.AppendLine($"{PadToColumn($"  mist_vision: {FN(config.MistVision)}", 100)}# Default: {FN(config.MistVision)} | Can see through mist");
				sb.AppendLine();

				// AIAggression
				sb.AppendLine("  # ===== AI - AGGRESSION =====");
				sb.AppendLine($"{PadToColumn($"  alert_range: {FN(config.AlertRange)}", 100)}# Default: {FN(config.AlertRange)} | Alert range for nearby creatures");
				sb.AppendLine($"{PadToColumn($"  max_chase_distance: {FN(config.MaxChaseDistance)}", 100)}# Default: {FN(config.MaxChaseDistance)} | Max distance to chase target");
				sb.AppendLine($"{PadToColumn($"  attack_player_objects: {config.AttackPlayerObjects?.ToString().ToLower()}", 100)}# Default: {config.AttackPlayerObjects?.ToString().ToLower()} | Options: true, false | Attacks player-built structures");
				sb.AppendLine($"{PadToColumn($"  enable_hunt_player: {config.EnableHuntPlayer?.ToString().ToLower()}", 100)}# Default: {config.EnableHuntPlayer?.ToString().ToLower()} | Options: true, false | Actively hunts players");
				sb.AppendLine($"{PadToColumn($"  circulate_while_charging: {config.CirculateWhileCharging?.ToString().ToLower()}", 100)}# Default: {config.CirculateWhileCharging?.ToString().ToLower()} | Options: true, false | Circles target while charging attack");
				sb.AppendLine($"{PadToColumn($"  aggravatable: {config.Aggravatable?.ToString().ToLower()}", 100)}# Default: {config.Aggravatable?.ToString().ToLower()} | Options: true, false | Can be aggravated by nearby combat");
				sb.AppendLine();

				// AIEnvironmental
				sb.AppendLine("  # ===== ENVIRONMENTAL TOLERANCES =====");
				sb.AppendLine($"{PadToColumn($"  tolerate_fire: {config.TolerateFire?.ToString().ToLower()}", 100)}# Default: {config.TolerateFire?.ToString().ToLower()} | Options: true, false | Immune to fire damage");
				sb.AppendLine($"{PadToColumn($"  tolerate_water: {config.TolerateWater?.ToString().ToLower()}", 100)}# Default: {config.TolerateWater?.ToString().ToLower()} | Options: true, false | Immune to water damage");
				sb.AppendLine($"{PadToColumn($"  tolerate_smoke: {config.TolerateSmoke?.ToString().ToLower()}", 100)}# Default: {config.TolerateSmoke?.ToString().ToLower()} | Options: true, false | Immune to smoke damage");
				sb.AppendLine($"{PadToColumn($"  tolerate_tar: {config.TolerateTar?.ToString().ToLower()}", 100)}# Default: {config.TolerateTar?.ToString().ToLower()} | Options: true, false | Immune to tar damage");
				sb.AppendLine();

				// AIAvoidance
				sb.AppendLine("  # ===== ENVIRONMENTAL AVOIDANCE =====");
				sb.AppendLine($"{PadToColumn($"  avoid_fire: {config.AvoidFire?.ToString().ToLower()}", 100)}# Default: {config.AvoidFire?.ToString().ToLower()} | Options: true, false | Avoids fire when pathfinding");
				sb.AppendLine($"{PadToColumn($"  afraid_of_fire: {config.AfraidOfFire?.ToString().ToLower()}", 100)}# Default: {config.AfraidOfFire?.ToString().ToLower()} | Options: true, false | Flees from fire sources");
				sb.AppendLine($"{PadToColumn($"  avoid_water: {config.AvoidWater?.ToString().ToLower()}", 100)}# Default: {config.AvoidWater?.ToString().ToLower()} | Options: true, false | Avoids water when pathfinding");
				sb.AppendLine();

				// Taming
				sb.AppendLine("  # ===== TAMING =====");
				sb.AppendLine($"{PadToColumn($"  can_be_tamed: {config.CanBeTamed?.ToString().ToLower()}", 100)}# Default: {config.CanBeTamed?.ToString().ToLower()} | Options: true, false | Creature can be tamed");
				// An empty faction is written as the word None, so a reload reads the literal
				// string "None" instead of an empty value.
				var factionValue = string.IsNullOrEmpty(config.Faction) ? "None" : config.Faction;
				sb.AppendLine($"{PadToColumn($"  faction: {factionValue}", 100)}# Default: {factionValue} | Faction name");
				var foodItemsValue = string.IsNullOrEmpty(config.FoodItems) ? "None" : config.FoodItems;
				sb.AppendLine($"{PadToColumn($"  food_items: {foodItemsValue}", 100)}# Default: {foodItemsValue} | Comma-separated list of food items");
				sb.AppendLine($"{PadToColumn($"  fed_duration: {FN(config.FedDuration)}", 100)}# Default: {FN(config.FedDuration)} | How long food lasts");
				sb.AppendLine($"{PadToColumn($"  taming_time: {FN(config.TamingTime)}", 100)}# Default: {FN(config.TamingTime)} | Time to tame");
				sb.AppendLine();

				// FoodHealing
				sb.AppendLine("  # ===== FOOD HEALING =====");
				// A null or empty list is written as the inline "[]"; otherwise each item goes on
				// its own "- " line under the key.
				if (config.FoodWhitelist != null && config.FoodWhitelist.Count > 0)
				{
					sb.AppendLine($"{PadToColumn("  food_whitelist:", 100)}# Food items that heal this creature");
					foreach (var food in config.FoodWhitelist)
					{
						sb.AppendLine($"    - {food}");
					}
				}
				else
				{
					sb.AppendLine($"{PadToColumn("  food_whitelist: []", 100)}# Default: [] | Food items that heal this creature");
				}

				if (config.FoodBlacklist != null && config.FoodBlacklist.Count > 0)
				{
					sb.AppendLine($"{PadToColumn("  food_blacklist:", 100)}# Food items that cannot heal this creature");
					foreach (var food in config.FoodBlacklist)
					{
						sb.AppendLine($"    - {food}");
					}
				}
				else
				{
					sb.AppendLine($"{PadToColumn("  food_blacklist: []", 100)}# Default: [] | Food items that cannot heal this creature");
				}

				if (config.FlatHealItems != null && config.FlatHealItems.Count > 0)
				{
					sb.AppendLine($"{PadToColumn("  flat_heal_items:", 100)}# Items that provide flat heal amount");
					foreach (var flatHeal in config.FlatHealItems)
					{
						sb.AppendLine($"{PadToColumn($"    {flatHeal.Key}: {F(flatHeal.Value)}", 100)}# Default: {F(flatHeal.Value)} | Heal amount for {flatHeal.Key}");
					}
				}
				else
				{
					// The first string is not interpolated and keeps its single braces, while the
					// interpolated comment needs "{{}}" to print "{}".
					sb.AppendLine($"{PadToColumn("  flat_heal_items: {}", 100)}# Default: {{}} | Items that provide flat heal amount");
				}
				sb.AppendLine($"{PadToColumn($"  food_heal_multiplier: {F(config.FoodHealMultiplier)}", 100)}# Default: {F(config.FoodHealMultiplier)} | Multiplier for food value healing");
				sb.AppendLine($"{PadToColumn($"  food_heal_cooldown: {F(config.FoodHealCooldown)}", 100)}# Default: {F(config.FoodHealCooldown)} | Cooldown between food heals");
				sb.AppendLine();

				// ArmorBuffer
				sb.AppendLine("  # ===== ARMOR BUFFER =====");
				sb.AppendLine($"{PadToColumn($"  armor_buffer_amount: {F(config.ArmorBufferAmount)}", 100)}# Default: {F(config.ArmorBufferAmount)} | Armor buffer when armored saddle equipped");
				sb.AppendLine($"{PadToColumn($"  armor_regen_rate: {F(config.ArmorRegenRate)}", 100)}# Default: {F(config.ArmorRegenRate)} | Armor regen per second out of combat");
				sb.AppendLine($"{PadToColumn($"  armor_regen_delay: {F(config.ArmorRegenDelay)}", 100)}# Default: {F(config.ArmorRegenDelay)} | Delay before armor starts regenerating");
				sb.AppendLine();

				// RestSystem
				sb.AppendLine("  # ===== REST SYSTEM =====");
				sb.AppendLine($"{PadToColumn($"  rest_enabled: {config.RestEnabled?.ToString().ToLower()}", 100)}# Default: {config.RestEnabled?.ToString().ToLower()} | Options: true, false | Whether creature rests at night");
				// The rest times are written exactly as stored, with no formatting applied.
				sb.AppendLine($"{PadToColumn($"  rest_start_time: {config.RestStartTime}", 100)}# Default: {config.RestStartTime} | Format: HH:MM or 0-1 fraction | Time when creature goes to rest");
				sb.AppendLine($"{PadToColumn($"  rest_end_time: {config.RestEndTime}", 100)}# Default: {config.RestEndTime} | Format: HH:MM or 0-1 fraction | Time when creature wakes up");
				sb.AppendLine($"{PadToColumn($"  rest_piece_prefab: {config.RestPiecePrefab}", 100)}# Default: {config.RestPiecePrefab} | Piece prefab creature rests at");
				sb.AppendLine($"{PadToColumn($"  rest_radius: {F(config.RestRadius)}", 100)}# Default: {F(config.RestRadius)} | Radius to search for rest piece");
				sb.AppendLine($"{PadToColumn($"  rest_health_regen: {F(config.RestHealthRegen)}", 100)}# Default: {F(config.RestHealthRegen)} | Health regen per second while resting");
				sb.AppendLine($"{PadToColumn($"  rest_stamina_regen: {F(config.RestStaminaRegen)}", 100)}# Default: {F(config.RestStaminaRegen)} | Stamina regen per second while resting");
				sb.AppendLine($"{PadToColumn($"  rest_armor_regen: {F(config.RestArmorRegen)}", 100)}# Default: {F(config.RestArmorRegen)} | Armor regen per second while resting");
				sb.AppendLine($"{PadToColumn($"  rest_start_sfx: {config.RestStartSFX}", 100)}# Default: {config.RestStartSFX} | Options: Any SFX prefab name | SFX prefab when entering rest");
				sb.AppendLine($"{PadToColumn($"  rest_start_vfx: {config.RestStartVFX}", 100)}# Default: {config.RestStartVFX} | Options: Any VFX prefab name | VFX prefab when entering rest");
				sb.AppendLine($"{PadToColumn($"  rest_end_sfx: {config.RestEndSFX}", 100)}# Default: {config.RestEndSFX} | Options: Any SFX prefab name | SFX prefab when waking up");
				sb.AppendLine($"{PadToColumn($"  rest_end_vfx: {config.RestEndVFX}", 100)}# Default: {config.RestEndVFX} | Options: Any VFX prefab name | VFX prefab when waking up");
				sb.AppendLine();

				// Spawning
				sb.AppendLine("  # ===== SPAWNING =====");
				// Only a CanSpawn of true takes the first branch; false and null both take the
				// second. The two branches write the same keys, but the first one writes an empty
				// required global key or weather as the word None.
				if (config.CanSpawn == true)
				{
					sb.AppendLine($"{PadToColumn($"  can_spawn: {config.CanSpawn}", 100)}# Default: {config.CanSpawn} | Options: true, false | Spawns naturally in world");
					sb.AppendLine($"{PadToColumn($"  spawns_tamed: {config.SpawnsTamed?.ToString().ToLower()}", 100)}# Default: {config.SpawnsTamed?.ToString().ToLower()} | Options: true, false | Spawns already tamed");
					sb.AppendLine($"{PadToColumn($"  biome: {config.Biome}", 100)}# Default: {config.Biome} | Options: Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean | Biome where creature spawns");
					sb.AppendLine($"{PadToColumn($"  specific_spawn_area: {config.SpecificSpawnArea}", 100)}# Default: {config.SpecificSpawnArea} | Options: Everywhere, Center, Edge | Area within biome where creature spawns");
					sb.AppendLine($"{PadToColumn($"  forest_spawn: {config.ForestSpawn}", 100)}# Default: {config.ForestSpawn} | Options: Both, ForestOnly, OutsideForest | Forest spawn requirement");
					sb.AppendLine($"{PadToColumn($"  spawn_altitude: {FN(config.SpawnAltitude)}", 100)}# Default: {FN(config.SpawnAltitude)} | Height from ground to spawn");
					// A null range is written as a YAML comment, so the key is absent on reload
					// and the range stays null.
					if (config.RequiredAltitude != null)
					{
						sb.AppendLine($"{PadToColumn($"  required_altitude:", 100)}# Default: min-max range | Altitude range required");
						sb.AppendLine($"    min: {FN(config.RequiredAltitude.Min)}                                                                                                    # Default: {FN(config.RequiredAltitude.Min)} | Minimum altitude");
						sb.AppendLine($"    max: {FN(config.RequiredAltitude.Max)}                                                                                                    # Default: {FN(config.RequiredAltitude.Max)} | Maximum altitude");
					}
					else
					{
						sb.AppendLine($"{PadToColumn($"  # required_altitude:", 100)}# Altitude range required");
					}
					if (config.RequiredOceanDepth != null)
					{
						sb.AppendLine($"{PadToColumn($"  required_ocean_depth:", 100)}# Default: min-max range | Ocean depth range required");
						sb.AppendLine($"    min: {FN(config.RequiredOceanDepth.Min)}                                                                                                    # Default: {FN(config.RequiredOceanDepth.Min)} | Minimum ocean depth");
						sb.AppendLine($"    max: {FN(config.RequiredOceanDepth.Max)}                                                                                                    # Default: {FN(config.RequiredOceanDepth.Max)} | Maximum ocean depth");
					}
					else
					{
						sb.AppendLine($"{PadToColumn($"  # required_ocean_depth:", 100)}# Ocean depth range required");
					}
					sb.AppendLine($"{PadToColumn($"  specific_spawn_time: {config.SpecificSpawnTime}", 100)}# Default: {config.SpecificSpawnTime} | Options: Always, Day, Night | Time of day when creature can spawn");
					var requiredGlobalKeyValue = string.IsNullOrEmpty(config.RequiredGlobalKey) ? "None" : config.RequiredGlobalKey;
					sb.AppendLine($"{PadToColumn($"  required_global_key: {requiredGlobalKeyValue}", 100)}# Default: {requiredGlobalKeyValue} | Options: None, defeated_eikthyr, defeated_gdking, defeated_bonemass, defeated_dragon, defeated_goblinking, defeated_queen, defeated_fader, defeated_serpent, KilledTroll, killed_surtling, KilledBat | Global key required for spawning");
					var requiredWeatherValue = string.IsNullOrEmpty(config.RequiredWeather) ? "None" : config.RequiredWeather;
					sb.AppendLine($"{PadToColumn($"  required_weather: {requiredWeatherValue}", 100)}# Default: {requiredWeatherValue} | Options: None, Clear, Heath clear, LightRain, Rain, ThunderStorm, nofogts, SwampRain, Darklands_dark, Ashrain, Snow, SnowStorm, DeepForest Mist, Misty, Twilight_Snow, Twilight_SnowStorm, Twilight_Clear, Eikthyr, GDKing, Bonemass, Moder, GoblinKing, Crypt, SunkenCrypt | Weather required for spawning");
					sb.AppendLine($"{PadToColumn($"  spawn_chance: {FN(config.SpawnChance)}", 100)}# Default: {FN(config.SpawnChance)} | Spawn chance percentage");
					sb.AppendLine($"{PadToColumn($"  maximum: {config.Maximum}", 100)}# Default: {config.Maximum} | Max creatures in area");
					sb.AppendLine($"{PadToColumn($"  check_spawn_interval: {config.CheckSpawnInterval}", 100)}# Default: {config.CheckSpawnInterval} | Spawn check interval");
					sb.AppendLine($"{PadToColumn("  group_size:", 100)}# Default: min-max range | Group size range for spawning");
					// A missing group size is written as min 0 and max 1, so after a reload
					// GroupSize holds those values instead of null.
					sb.AppendLine($"    min: {FN(config.GroupSize?.Min ?? 0f)}                                                                                                    # Default: {FN(config.GroupSize?.Min ?? 0f)} | Minimum group size");
					sb.AppendLine($"    max: {FN(config.GroupSize?.Max ?? 1f)}                                                                                                    # Default: {FN(config.GroupSize?.Max ?? 1f)} | Maximum group size");
					sb.AppendLine($"{PadToColumn($"  can_have_stars: {config.CanHaveStars}", 100)}# Default: {config.CanHaveStars} | Options: true, false | Can spawn with star levels");
					sb.AppendLine($"{PadToColumn($"  attack_immediately: {config.AttackImmediately}", 100)}# Default: {config.AttackImmediately} | Options: true, false | Attacks on sight without hesitation");
				}
				else
				{
					sb.AppendLine($"{PadToColumn($"  can_spawn: {config.CanSpawn?.ToString().ToLower()}", 100)}# Default: {config.CanSpawn?.ToString().ToLower()} | Options: true, false | Spawns naturally in world");
					sb.AppendLine($"{PadToColumn($"  spawns_tamed: {config.SpawnsTamed?.ToString().ToLower()}", 100)}# Default: {config.SpawnsTamed?.ToString().ToLower()} | Options: true, false | Spawns already tamed");
					sb.AppendLine($"{PadToColumn($"  biome: {config.Biome}", 100)}# Default: {config.Biome} | Options: Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean | Biome where creature spawns");
					sb.AppendLine($"{PadToColumn($"  specific_spawn_area: {config.SpecificSpawnArea}", 100)}# Default: {config.SpecificSpawnArea} | Options: Everywhere, Center, Edge | Area within biome where creature spawns");
					sb.AppendLine($"{PadToColumn($"  forest_spawn: {config.ForestSpawn}", 100)}# Default: {config.ForestSpawn} | Options: Both, ForestOnly, OutsideForest | Forest spawn requirement");
					sb.AppendLine($"{PadToColumn($"  spawn_altitude: {FN(config.SpawnAltitude)}", 100)}# Default: {FN(config.SpawnAltitude)} | Height from ground to spawn");
					if (config.RequiredAltitude != null)
					{
						sb.AppendLine($"{PadToColumn($"  required_altitude:", 100)}# Default: min-max range | Altitude range required");
						sb.AppendLine($"    min: {FN(config.RequiredAltitude.Min)}                                                                                                    # Default: {FN(config.RequiredAltitude.Min)} | Minimum altitude");
						sb.AppendLine($"    max: {FN(config.RequiredAltitude.Max)}                                                                                                    # Default: {FN(config.RequiredAltitude.Max)} | Maximum altitude");
					}
					else
					{
						sb.AppendLine($"{PadToColumn($"  # required_altitude:", 100)}# Altitude range required");
					}
					if (config.RequiredOceanDepth != null)
					{
						sb.AppendLine($"{PadToColumn($"  required_ocean_depth:", 100)}# Default: min-max range | Ocean depth range required");
						sb.AppendLine($"    min: {FN(config.RequiredOceanDepth.Min)}                                                                                                    # Default: {FN(config.RequiredOceanDepth.Min)} | Minimum ocean depth");
						sb.AppendLine($"    max: {FN(config.RequiredOceanDepth.Max)}                                                                                                    # Default: {FN(config.RequiredOceanDepth.Max)} | Maximum ocean depth");
					}
					else
					{
						sb.AppendLine($"{PadToColumn($"  # required_ocean_depth:", 100)}# Ocean depth range required");
					}
					sb.AppendLine($"{PadToColumn($"  specific_spawn_time: {config.SpecificSpawnTime}", 100)}# Default: {config.SpecificSpawnTime} | Options: Always, Day, Night | Time of day when creature can spawn");
					sb.AppendLine($"{PadToColumn($"  required_global_key: {config.RequiredGlobalKey}", 100)}# Default: {config.RequiredGlobalKey} | Options: None, defeated_eikthyr, defeated_gdking, defeated_bonemass, defeated_dragon, defeated_goblinking, defeated_queen, defeated_fader, defeated_serpent, KilledTroll, killed_surtling, KilledBat | Global key required for spawning");
					sb.AppendLine($"{PadToColumn($"  required_weather: {config.RequiredWeather}", 100)}# Default: {config.RequiredWeather} | Options: None, Clear, Heath clear, LightRain, Rain, ThunderStorm, nofogts, SwampRain, Darklands_dark, Ashrain, Snow, SnowStorm, DeepForest Mist, Misty, Twilight_Snow, Twilight_SnowStorm, Twilight_Clear, Eikthyr, GDKing, Bonemass, Moder, GoblinKing, Crypt, SunkenCrypt | Weather required for spawning");
					sb.AppendLine($"{PadToColumn($"  spawn_chance: {FN(config.SpawnChance)}", 100)}# Default: {FN(config.SpawnChance)} | Spawn chance percentage");
					sb.AppendLine($"{PadToColumn($"  maximum: {config.Maximum}", 100)}# Default: {config.Maximum} | Max creatures in area");
					sb.AppendLine($"{PadToColumn($"  check_spawn_interval: {config.CheckSpawnInterval}", 100)}# Default: {config.CheckSpawnInterval} | Spawn check interval");
					sb.AppendLine($"{PadToColumn("  group_size:", 100)}# Default: min-max range | Group size range for spawning");
					sb.AppendLine($"    min: {FN(config.GroupSize?.Min ?? 0f)}                                                                                                    # Default: {FN(config.GroupSize?.Min ?? 0f)} | Minimum group size");
					sb.AppendLine($"    max: {FN(config.GroupSize?.Max ?? 1f)}                                                                                                    # Default: {FN(config.GroupSize?.Max ?? 1f)} | Maximum group size");
					sb.AppendLine($"{PadToColumn($"  can_have_stars: {config.CanHaveStars?.ToString().ToLower()}", 100)}# Default: {config.CanHaveStars?.ToString().ToLower()} | Options: true, false | Can spawn with star levels");
					sb.AppendLine($"{PadToColumn($"  attack_immediately: {config.AttackImmediately?.ToString().ToLower()}", 100)}# Default: {config.AttackImmediately?.ToString().ToLower()} | Options: true, false | Attacks on sight without hesitation");
				}
				sb.AppendLine();

				// Respawn
				sb.AppendLine("  # ===== RESPAWN =====");
				sb.AppendLine($"{PadToColumn($"  respawn_enabled: {config.RespawnEnabled?.ToString().ToLower()}", 100)}# Default: {config.RespawnEnabled?.ToString().ToLower()} | Options: true, false | Whether creature respawns after death");
				sb.AppendLine($"{PadToColumn($"  respawn_cooldown: {F(config.RespawnCooldown)}", 100)}# Default: {F(config.RespawnCooldown)} | Cooldown before respawn");
				sb.AppendLine($"{PadToColumn($"  respawn_piece_prefab: {config.RespawnPiecePrefab}", 100)}# Default: {config.RespawnPiecePrefab} | Piece prefab where creature respawns");
				sb.AppendLine($"{PadToColumn($"  respawn_save_inventory: {config.RespawnSaveInventory?.ToString().ToLower()}", 100)}# Default: {config.RespawnSaveInventory?.ToString().ToLower()} | Options: true, false | Save inventory on death and restore on respawn");
				sb.AppendLine($"{PadToColumn($"  respawn_drop_tombstone: {config.RespawnDropTombstone?.ToString().ToLower()}", 100)}# Default: {config.RespawnDropTombstone?.ToString().ToLower()} | Options: true, false | Drop tombstone with inventory on death");
				sb.AppendLine($"{PadToColumn($"  respawn_tombstone_prefab: {config.RespawnTombstonePrefab}", 100)}# Default: {config.RespawnTombstonePrefab} | Options: Any container prefab name | Custom tombstone prefab");
				sb.AppendLine($"{PadToColumn($"  respawn_sfx: {config.RespawnSFX}", 100)}# Default: {config.RespawnSFX} | Options: Any SFX prefab name | SFX prefab when creature respawns");
				sb.AppendLine($"{PadToColumn($"  respawn_vfx: {config.RespawnVFX}", 100)}# Default: {config.RespawnVFX} | Options: Any VFX prefab name | VFX prefab when creature respawns");
				sb.AppendLine();

				// Drops
				sb.AppendLine("  # ===== DROPS =====");
				// The comment records how many drops are configured; an empty or null drop map is
				// written as the inline "{}".
				if (config.Drops != null && config.Drops.Count > 0)
				{
					sb.AppendLine($"{PadToColumn($"  drops:", 100)}# Drops configuration for this creature ({config.Drops.Count} items configured)");
					foreach (var drop in config.Drops)
					{
						// A missing amount or chance is written as the 1 that ApplyYamlToCreature uses for it.
						string dropMinValue = FN(drop.Value.Amount?.Min ?? 1f);
						string dropMaxValue = FN(drop.Value.Amount?.Max ?? 1f);
						string dropChanceValue = FN(drop.Value.DropChance ?? 1f);

						sb.AppendLine($"{PadToColumn($"    {drop.Key}:", 100)}# Default: {drop.Key} | Drop item configuration");
						sb.AppendLine($"{PadToColumn($"      amount:", 100)}# Default: min-max range | Amount range for this drop");
						sb.AppendLine($"{PadToColumn($"        min: {dropMinValue}", 100)}# Default: {dropMinValue} | Minimum drop amount");
						sb.AppendLine($"{PadToColumn($"        max: {dropMaxValue}", 100)}# Default: {dropMaxValue} | Maximum drop amount");
						sb.AppendLine($"{PadToColumn($"      drop_chance: {dropChanceValue}", 100)}# Default: {dropChanceValue} | Drop chance");
					}
				}
				else
				{
					sb.AppendLine($"{PadToColumn($"  drops: {{}}", 100)}# Default: {{}} | Drops configuration for this creature");
				}
				sb.AppendLine();
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Runs when the synced string changes. It replaces the table with the received YAML, rewrites
	/// the local file in the commented format and raises OnConfigReloaded. An empty value is
	/// ignored, so clearing the synced value never wipes a table.
	/// </summary>
	private static void OnYamlDataChanged()
	{
		if (_syncedYamlData == null || string.IsNullOrEmpty(_syncedYamlData.Value))
			return;

		try
		{
			// The flag is set before anything else and cleared in finally, even on an exception,
			// so a load or save started by an OnConfigReloaded handler during this update does not
			// publish the received text back out.
			_isUpdatingFromSync = true;
			// Replaces the whole local table with the received one, so local entries absent from
			// the synced text are dropped.
			_creatureConfigs = _deserializer.Deserialize<Dictionary<string, CreatureConfig>>(_syncedYamlData.Value) ?? new Dictionary<string, CreatureConfig>();
			string formattedYaml = GenerateFormattedYaml();
			File.WriteAllText(ConfigFilePath, formattedYaml);
			OnConfigReloaded?.Invoke();
		}
		catch (Exception ex)
		{
			WildBearsPlugin.WildBearsLogger.LogError($"Error applying synced creature config: {ex}");
		}
		finally
		{
			_isUpdatingFromSync = false;
		}
	}
}
