/*
 * Binds the plug-in's settings into its BepInEx config file and registers each with a ConfigSync,
 * so Bind must run before any property is read, since each holds null until then.
 */
using BepInEx.Configuration;
using ServerSync;
using UnityEngine;

namespace WildBears.Registration;

/// <summary>
/// The plug-in's own config entries. Each is bound in the plug-in's config file and synced from the
/// server, so a client plays by the server's values.
/// </summary>
public static class Config
{
    public static ConfigEntry<bool> AttackStaminaDrain { get; private set; } = null!;
    public static ConfigEntry<float> AttackStaminaCost { get; private set; } = null!;
    public static ConfigEntry<float> AttackCooldown { get; private set; } = null!;
    public static ConfigEntry<bool> UsePerAttackValues { get; private set; } = null!;
    public static ConfigEntry<bool> JumpStaminaDrain { get; private set; } = null!;
    public static ConfigEntry<float> JumpStaminaCost { get; private set; } = null!;
    public static ConfigEntry<KeyboardShortcut> InventoryKey { get; private set; } = null!;

    public static void Bind(ConfigFile config, ConfigSync configSync)
    {
        // A client matches a received value to its entry by section and key, so renaming either on
        // only one side leaves the client on its local value.
        AttackStaminaDrain = Synced(configSync, config.Bind("Mount Stamina", "AttackStaminaDrain", true, "Mounted attacks need and spend the mount's stamina"));
        AttackStaminaCost = Synced(configSync, config.Bind("Mount Stamina", "AttackStaminaCost", 10f, "Stamina each mounted attack costs"));
        AttackCooldown = Synced(configSync, config.Bind("Mount Stamina", "AttackCooldown", 1f, "Seconds between mounted attacks"));
        // Per Attacks.yml, an attack whose stamina or cooldown is 0 or less keeps using
        // AttackStaminaCost or AttackCooldown.
        UsePerAttackValues = Synced(configSync, config.Bind("Mount Stamina", "UsePerAttackValues", false, "Use each attack's stamina and cooldown from Attacks.yml where set above 0"));
        JumpStaminaDrain = Synced(configSync, config.Bind("Mount Stamina", "JumpStaminaDrain", true, "Mounted jumps need and spend the mount's stamina"));
        JumpStaminaCost = Synced(configSync, config.Bind("Mount Stamina", "JumpStaminaCost", 10f, "Stamina each mounted jump costs"));
        InventoryKey = Synced(configSync, config.Bind("Inventory", "InventoryKey", new KeyboardShortcut(KeyCode.LeftAlt), "Hold this key and use a tamed bear to open its inventory"));
    }

    /// <summary>
    /// Returns the entry itself, not AddConfigEntry's wrapper; the ConfigSync keeps the wrapper in
    /// its own list and sends each change made on the source of truth.
    /// </summary>
    private static ConfigEntry<T> Synced<T>(ConfigSync configSync, ConfigEntry<T> entry)
    {
        configSync.AddConfigEntry(entry);
        return entry;
    }
}
