using HarmonyLib;
using UnityEngine;

namespace WildBears.Patches.Creature.Animation;

/// <summary>
/// Custom combat animations: while a player rides a registered creature, its animator plays the
/// combat layer in place of the base layer, and switches back when the rider leaves.
/// </summary>
public static class Combat
{
    /// <summary>
    /// Registrations go into Saddles.yml under the creature's prefab name, where the file may change
    /// them.
    /// </summary>
    public static void RegisterCustomCombatAnimation(string prefabName, string layerName, string combatLayerName)
    {
        YAML.Saddle.RegisterCombatAnimation(prefabName, layerName, combatLayerName);
    }

    /// <summary>
    /// Creatures without an entry, an animator or both named layers are left as they are.
    /// </summary>
    private static void SetCombatLayer(Sadle sadle, bool ridden)
    {
        Character character = sadle.GetCharacter();
        if (character == null) return;

        var config = YAML.Saddle.GetConfig(global::Utils.GetPrefabName(character.gameObject));
        if (string.IsNullOrEmpty(config?.Layer) || string.IsNullOrEmpty(config.CombatLayer)) return;

        Animator animator = character.GetComponentInChildren<Animator>();
        if (animator == null) return;

        int layer = animator.GetLayerIndex(config.Layer);
        int combatLayer = animator.GetLayerIndex(config.CombatLayer);
        if (layer < 0 || combatLayer < 0) return;

        animator.SetLayerWeight(layer, ridden ? 0f : 1f);
        animator.SetLayerWeight(combatLayer, ridden ? 1f : 0f);
    }

    [HarmonyPatch(typeof(Sadle), nameof(Sadle.Interact))]
    private static class Sadle_Interact_Patch
    {
        /// <summary>
        /// Only a mount that went through switches the layers; a refused one leaves them.
        /// </summary>
        private static void Postfix(Sadle __instance, Humanoid character, bool __result)
        {
            if (__result && character is Player player && player.m_doodadController as Sadle == __instance)
                SetCombatLayer(__instance, true);
        }
    }

    [HarmonyPatch(typeof(Sadle), nameof(Sadle.OnUseStop))]
    private static class Sadle_OnUseStop_Patch
    {
        private static void Postfix(Sadle __instance)
        {
            SetCombatLayer(__instance, false);
        }
    }
}
