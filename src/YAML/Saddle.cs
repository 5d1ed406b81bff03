using JetBrains.Annotations;
using ServerSync;
using WildBears.YAML.Utils;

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
	private static readonly YamlFile<SaddleConfig> _file = new("Saddles.yml", "SaddleConfigYaml", "saddle", "Saddle", new[]
	{
		"# Riding animations of each rideable creature, keyed by prefab name",
		"# riding_animation: the rider's attach animation | layer / combat_layer: Animator layer swapped while ridden",
	});

	public static void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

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
		if (!_file.Configs.TryGetValue(prefabName, out var config) || config == null)
		{
			config = new SaddleConfig();
			_file.Configs[prefabName] = config;
		}
		return config;
	}

	/// <summary>
	/// Null for a creature with no saddle entry, which keeps the game's animations.
	/// </summary>
	public static SaddleConfig? GetConfig(string prefabName) => _file.GetConfig(prefabName);

	/// <summary>
	/// Merges the registered defaults with the file (file entries win) and writes the file. A file
	/// that does not parse is logged and left as it is.
	/// </summary>
	public static void FinalizeAndSave() => _file.FinalizeAndSave();

	/// <summary>
	/// Reloads the file, on the server or a game with no network instance only; the loaded
	/// animations are what the next mount gets.
	/// </summary>
	public static void ReloadAndApply() => _file.ReloadAndApply();
}
