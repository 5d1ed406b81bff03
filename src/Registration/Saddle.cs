namespace WildBears.Registration
{
    using WildBears.Registration.Mapping;
    using WildBears.YAML;
    using System;
    using Object = UnityEngine.Object;
    using HarmonyLib;
    using BepInEx;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using WildBears.Patches.Creature.Animation;

    /// <summary>
    /// Custom saddle registration system for wild bear variants
    /// </summary>
    public static class Saddle
    {
        /// <summary>
        /// Register all wild bear variants and finalize the saddle configuration
        /// </summary>
        public static void RegisterAll(string bundleName)
        {
            // Variants are registered before the save and reload, matching the order used for
            // pieces.
            RegisterAllWildVariants(); // Register all wild bear variants
            
            // Finalize YAML configurations
            WildBears.YAML.Saddle.FinalizeAndSave();
            WildBears.YAML.Saddle.ReloadAndApply();
        }

        /// <summary>
        /// Register all supported wild bear variants with custom animations
        /// </summary>
        public static void RegisterAllWildVariants()
        {
            // Register wild bear variants
            Riding.RegisterCustomRidingAnimation("wb_bear_brown_wild", "wb_riding");
            // All five variants share the same riding animation name.
            Riding.RegisterCustomRidingAnimation("wb_bear_black_wild", "wb_riding");
            Riding.RegisterCustomRidingAnimation("wb_bear_white_wild", "wb_riding");
            Riding.RegisterCustomRidingAnimation("wb_bear_red_wild", "wb_riding");
            Riding.RegisterCustomRidingAnimation("wb_bear_cosmic_wild", "wb_riding");
            
            // Register wild combat custom animations
            Combat.RegisterCustomCombatAnimation("wb_bear_brown_wild", "Bear", "Bear_Combat");
            // Only these five variants get combat animations, each with the same "Bear" and
            // "Bear_Combat" pair. Panda, grizzly and polar have attack mappings but no entry here.
            Combat.RegisterCustomCombatAnimation("wb_bear_black_wild", "Bear", "Bear_Combat");
            Combat.RegisterCustomCombatAnimation("wb_bear_white_wild", "Bear", "Bear_Combat");
            Combat.RegisterCustomCombatAnimation("wb_bear_red_wild", "Bear", "Bear_Combat");
            Combat.RegisterCustomCombatAnimation("wb_bear_cosmic_wild", "Bear", "Bear_Combat");
        }
    }
}
