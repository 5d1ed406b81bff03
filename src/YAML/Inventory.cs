using JetBrains.Annotations;
using ServerSync;
using WildBears.YAML.Utils;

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
	private static readonly YamlFile<InventoryConfig> _file = new("Inventory.yml", "InventoryConfigYaml", "inventory", "Creature Inventory", new[]
	{
		"# Inventory size (width x height slots) of each creature, keyed by prefab name",
		"# A new size applies to creatures spawned after the change; existing ones keep their saved size",
	});

	public static void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

	/// <summary>
	/// The first registration for a prefab wins; later ones with the same name are ignored.
	/// </summary>
	public static void RegisterInventory(string prefabName, int width, int height)
	{
		if (string.IsNullOrEmpty(prefabName))
			return;
		_file.Configs.TryAdd(prefabName, new InventoryConfig { Width = width, Height = height });
	}

	/// <summary>
	/// Null for a creature with no inventory entry, which then gets no container.
	/// </summary>
	public static InventoryConfig? GetConfig(string prefabName) => _file.GetConfig(prefabName);

	/// <summary>
	/// Merges the registered defaults with the file (file entries win) and writes the file. A file
	/// that does not parse is logged and left as it is.
	/// </summary>
	public static void FinalizeAndSave() => _file.FinalizeAndSave();

	/// <summary>
	/// Reloads the file, on the server or a game with no network instance only; the loaded sizes
	/// are what the next creature to wake gets.
	/// </summary>
	public static void ReloadAndApply() => _file.ReloadAndApply();
}
