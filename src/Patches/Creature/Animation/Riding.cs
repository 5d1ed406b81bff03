using HarmonyLib;

namespace WildBears.Patches.Creature.Animation;

/// <summary>
/// Custom riding animations: a player seated on a registered creature plays its attach animation.
/// </summary>
public static class Riding
{
    /// <summary>
    /// Registrations go into Saddles.yml under the creature's prefab name, where the file may change
    /// them.
    /// </summary>
    public static void RegisterCustomRidingAnimation(string prefabName, string animationName)
    {
        YAML.Saddle.RegisterRidingAnimation(prefabName, animationName);
    }

    [HarmonyPatch(typeof(Sadle), nameof(Sadle.Interact))]
    private static class Sadle_Interact_Patch
    {
        /// <summary>
        /// Runs before the saddle seats the player, so the seat takes the registered animation.
        /// </summary>
        private static void Prefix(Sadle __instance)
        {
            Character character = __instance.GetCharacter();
            if (character == null) return;

            var config = YAML.Saddle.GetConfig(global::Utils.GetPrefabName(character.gameObject));
            if (!string.IsNullOrEmpty(config?.RidingAnimation))
                __instance.m_attachAnimation = config.RidingAnimation;
        }
    }
}
