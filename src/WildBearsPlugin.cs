/*
 * Awake wires the plug-in together in a fixed order. It binds the config entries and initializes
 * each YAML holder against one shared ConfigSync, so file contents reach clients. It then
 * registers the bundle's content and the console commands, applies the Harmony patches and starts
 * the reload handling. The ObjectDB patch later refreshes the YAML files from the prefabs once the
 * game's item database exists.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using ServerSync;
using WildBears.YAML.Utils;

namespace WildBears;

/// <summary>
/// The plug-in BepInEx starts. Awake registers the content from the bundle, loads the YAML files and
/// patches the game.
/// </summary>
[BepInPlugin(ModGUID, ModName, ModVersion)]
public class WildBearsPlugin : BaseUnityPlugin
{
    public const string ModName = "WildBears";
    public const string ModVersion = "1.0.0";
    public const string ModGUID = "WelriDor.WildBears";
    private const string BundleName = "wildbears";

    public static WildBearsPlugin context = null!;
    public static ManualLogSource WildBearsLogger = null!;
    public static YAML.Item ItemYaml = null!;

    /// <summary>
    /// Built when the type is first used, before Awake; its RPC name is the GUID plus "
    /// ConfigSync". It registers at once if ZRoutedRpc already exists, and otherwise when one is
    /// constructed.
    /// </summary>
    private static readonly ConfigSync ConfigSync = new(ModGUID);

    private void Awake()
    {
        context = this;
        WildBearsLogger = Logger;

        Registration.Config.Bind(Config, ConfigSync);

        YAML.Creature.Initialize(ConfigSync);
        YAML.Attack.Initialize(ConfigSync);
        // Item is the one YAML holder kept as an instance, so it is also reachable through
        // ItemYaml.
        ItemYaml = new YAML.Item();
        ItemYaml.Initialize(ConfigSync);
        YAML.Piece.Initialize(ConfigSync);
        YAML.Inventory.Initialize(ConfigSync);
        YAML.Saddle.Initialize(ConfigSync);

        Registration.Effect.RegisterAll(BundleName);
        Registration.Object.RegisterAll(BundleName);
        Registration.Item.RegisterAll(BundleName);
        Registration.Attack.RegisterAll(BundleName);
        Registration.Creature.RegisterAll(BundleName);
        Registration.Creature.SubscribeToYamlReload();
        Registration.Piece.RegisterAll(BundleName);
        Registration.Saddle.RegisterAll(BundleName);
        Registration.Inventory.RegisterAll();

        Registration.Commands.RegisterCommands();

        // Applies every HarmonyPatch class in this assembly, this file's ObjectDB_Awake_Patch
        // among them.
        new Harmony(ModGUID).PatchAll();

        Reload.Initialize();
        Reload.IsInitialLoad = false;
        WildBearsLogger.LogInfo($"{ModName} {ModVersion} loaded");
    }

    /// <summary>
    /// Once the game's ObjectDB holds the plug-in's items, the YAML files are refreshed from the
    /// prefabs: missing entries are filled and edited ones kept.
    /// </summary>
    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
    private static class ObjectDB_Awake_Patch
    {
        /// <summary>
        /// Harmony runs this postfix after higher-priority ObjectDB.Awake postfixes.
        /// </summary>
        [HarmonyPriority(Priority.Last)]
        private static void Postfix()
        {
            Registration.Attack.RefreshConfigsFromPrefabs();
            Registration.Creature.RefreshConfigsFromPrefabs();
            Registration.Item.RefreshConfigsFromPrefabs();
            Registration.Piece.RefreshConfigsFromPrefabs();
        }
    }
}
