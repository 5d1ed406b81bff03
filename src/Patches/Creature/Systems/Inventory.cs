using HarmonyLib;
using UnityEngine;

using YMLInventory=WildBears.YAML.Inventory;

namespace WildBears.Patches.Creature.Systems
{
    /// <summary>
    /// Creature inventory system - provides inventory storage for creatures
    /// </summary>
    public static class Inventory
    {
        /// <summary>
        /// Set before a spawn to carry a saved size. The next Tameable Awake with an inventory
        /// config uses it and then clears it, so it applies to exactly one creature.
        /// </summary>
        public static (int Width, int Height)? NextSpawnInventorySize = null;
        
        
        
        internal static void AddInventoryToGameObject(string goName)
        {
        }

        /// <summary>
        /// Patch to add inventory storage to Tameable creatures
        /// </summary>
        [HarmonyPatch(typeof(Tameable), nameof(Tameable.Awake))]
        private static class Tameable_Awake_Patch
        {
            /// <summary>
            /// Runs for every Tameable. Only prefabs with an inventory YAML config get a container.
            /// </summary>
            private static void Postfix(Tameable __instance)
            {
                var creaturePrefabName = global::Utils.GetPrefabName(__instance.gameObject);

                var invConfig = YMLInventory.GetConfig(creaturePrefabName);
                if (invConfig == null)
                    return;

                
                // Created inactive so the Container's Awake waits until width, height, name and
                // root override are set. SetActive(true) at the end starts it with those values.
                var inventoryGO = new GameObject("inactiveInven");
                // Parented with an identity local transform so the container follows the creature
                // and is found by GetComponentInChildren.
                inventoryGO.transform.SetParent(__instance.transform);
                inventoryGO.transform.localPosition = Vector3.zero;
                inventoryGO.transform.localRotation = Quaternion.identity;
                inventoryGO.transform.localScale = Vector3.one;
                inventoryGO.SetActive(false);

                var container = inventoryGO.AddComponent<Container>();

                // Check if we have a saved inventory size (only used once per creature)
                if (NextSpawnInventorySize.HasValue)
                {
                    container.m_width = NextSpawnInventorySize.Value.Width;
                    container.m_height = NextSpawnInventorySize.Value.Height;
                    // Clear the saved size after using it once
                    NextSpawnInventorySize = null;
                }
                else
                {
                    // Check for existing inventory size on this creature (for migration/existing creatures)
                    var existingZDO = __instance.m_nview?.GetZDO();
                    // A missing ZView, a missing ZDO or an unset key all give 0, which falls
                    // through to the configured size.
                    int existingWidth = existingZDO?.GetInt("InventoryWidth", 0) ?? 0;
                    int existingHeight = existingZDO?.GetInt("InventoryHeight", 0) ?? 0;

                    // Both sides must be positive. If either is zero, the configured size is used
                    // for both.
                    if (existingWidth > 0 && existingHeight > 0)
                    {
                        // Use existing size (for migration or if creature already has inventory)
                        container.m_width = existingWidth;
                        container.m_height = existingHeight;
                    }
                    else
                    {
                        // Use configured size for newly spawned creatures
                        container.m_width = invConfig.Width;
                        container.m_height = invConfig.Height;
                    }
                }

                container.m_name = Localization.instance.Localize(__instance.m_character.m_name) + " Inventory";
                // The container uses the creature's ZNetView as its root instead of its own.
                container.m_rootObjectOverride = __instance.m_nview;

                inventoryGO.SetActive(true);
            }
        }

        /// <summary>
        /// Patch to handle inventory interaction on tamed creatures
        /// </summary>
        [HarmonyPatch(typeof(Tameable), nameof(Tameable.Interact))]
        private static class Tameable_Interact_Patch
        {
            /// <summary>
            /// Returning true lets the original Interact run. Returning false skips it.
            /// </summary>
            private static bool Prefix(Tameable __instance)
            {
                // Only allow inventory access for tamed creatures
                if (__instance.m_character == null)
                    return true;

                if (!__instance.m_character.IsTamed())
                    return true;

                // Check for inventory key + click
                if (ZInput.GetKey(WildBears.Registration.Config.InventoryKey.Value.MainKey, true) && 
                    __instance.GetComponentInChildren<Container>() is { } container)
                {
                    // Opens for the local player, since the prefix has no access to the
                    // interacting user.
                    container.Interact(Player.m_localPlayer, false, false);
                    return false; // Prevent default interaction
                }

                return true; // Allow default interaction
            }
        }

        /// <summary>
        /// Patch to drop inventory contents when creature dies
        /// </summary>
        [HarmonyPatch(typeof(Character), nameof(Character.OnDeath))]
        private static class Character_OnDeath_Patch
        {
            /// <summary>
            /// Runs before the original OnDeath logic.
            /// </summary>
            private static void Prefix(Character __instance)
            {
                string creaturePrefabName = global::Utils.GetPrefabName(__instance.gameObject);
                
                // Check if this creature has inventory defined in YAML
                var invConfig = YMLInventory.GetConfig(creaturePrefabName);
                if (invConfig == null)
                    return;

                // Check if respawn is enabled - if so, inventory might be handled elsewhere
                var creatureConfig = YAML.Creature.GetConfig(creaturePrefabName);
                // With respawn enabled, either respawn flag skips the drop. Respawn off, a missing
                // creature config or null flags still drop the items.
                if (creatureConfig != null && creatureConfig.RespawnEnabled == true &&
                    (creatureConfig.RespawnSaveInventory == true || 
                     creatureConfig.RespawnDropTombstone == true))
                {
                    // Let other systems handle the inventory (respawn system will handle it)
                    return;
                }

                // Drop all inventory contents when creature dies (normal death behavior)
                var container = __instance.GetComponentInChildren<Container>();
                if (container != null)
        {
                    container.DropAllItems();
                }
            }
        }

        /// <summary>
        /// Patch to add inventory access hover text to tamed creatures
        /// </summary>
        [HarmonyPatch(typeof(Tameable), nameof(Tameable.GetHoverText))]
        private static class Tameable_GetHoverText_Patch
        {
            private static void Postfix(Tameable __instance, ref string __result)
            {
                string creaturePrefabName = global::Utils.GetPrefabName(__instance.gameObject);
                
                // Check if this creature has inventory defined in YAML
                var invConfig = YMLInventory.GetConfig(creaturePrefabName);
                if (invConfig == null)
                    return;
                
                // Only add inventory access for tamed creatures
                if (__instance.m_character != null && __instance.m_character.IsTamed())
                {
                    // Get configured inventory key for hover text
                    string inventoryKeyText = WildBears.Registration.Config.InventoryKey != null 
                        ? WildBears.Registration.Config.InventoryKey.Value.MainKey.ToString()
                        : "L-Alt";
                    
                    // Always add inventory access hover text for tamed creatures with inventory
                    __result += Localization.instance.Localize($"\n[<color=yellow><b>{inventoryKeyText} + $KEY_Use</b></color>] Open Inventory");
                }
            }
        }
    }
}
