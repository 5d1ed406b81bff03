using WildBears.Patches.Creature.Systems;
using WildBears.YAML;
using UnityEngine;

namespace WildBears.Registration;

/// <summary>
/// The YAML and Patches types below are fully qualified because this class is itself named
/// Inventory, which hides theirs inside this namespace.
/// </summary>
public static class Inventory
{
    public static void RegisterAll()
    {
        // All six registrations must finish before the save, or the written file would be missing
        // entries.
        RegisterBearInventories();
        YAML.Inventory.FinalizeAndSave();   // write final YAML
        YAML.Inventory.ReloadAndApply();    // apply immediately
    }

    /// <summary>
    /// Only adult bears get a container and cubs are not listed. Each 3 by 1 grid gives 3 slots.
    /// </summary>
    private static void RegisterBearInventories()
    {
        // Each bear: width=3, height=1
        RegisterInventoryWithYaml("wb_bear_panda_wild", width: 3, height: 1);
        RegisterInventoryWithYaml("wb_bear_black_wild", width: 3, height: 1);
        RegisterInventoryWithYaml("wb_bear_brown_wild", width: 3, height: 1);
        RegisterInventoryWithYaml("wb_bear_grizzly_wild", width: 3, height: 1);
        RegisterInventoryWithYaml("wb_bear_cosmic_wild", width: 3, height: 1);
        RegisterInventoryWithYaml("wb_bear_polar_wild", width: 3, height: 1);
    }

    /// <summary>
    /// Both steps are keyed by prefabName, so it must match the bear prefab name exactly.
    /// </summary>
    private static void RegisterInventoryWithYaml(string prefabName, int width, int height)
    {
        // 1) Ensure the in-game container patch
        Patches.Creature.Systems.Inventory.AddInventoryToGameObject(prefabName);

        // 2) Also register in the YAML config so next game load picks up the final size
        YAML.Inventory.RegisterInventory(prefabName, width, height);
    }
}
