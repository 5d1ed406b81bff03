/*
 * Static table from wild bear prefab names to their attack bindings, read through GetAttackConfig.
 * Each of the six adult bear entries binds Mouse0 to a claw attack and Mouse1 to a bite attack in
 * GroundAttacks only, leaving AirAttacks empty and CreaturePrefabName at its default. The field is
 * readonly, but the dictionary and its configs stay mutable, so every caller shares and can change
 * one set of instances.
 */
using System.Collections.Generic;
using UnityEngine;
using WildBears;
using WildBears.YAML;

namespace WildBears.Registration.Mapping
{
    /// <summary>
    /// Attack mapping system for creature-specific attack keybindings
    /// Handles both ground and air attack mappings for wild bear creatures
    /// </summary>
    public static class Attack
    {
        /// <summary>
        /// Dictionary of creature attack configurations
        /// </summary>
        public static readonly Dictionary<string, CreatureAttackConfig> AttackConfigs = new()
        {
            { "wb_bear_panda_wild", new CreatureAttackConfig { GroundAttacks = new Dictionary<KeyCode, string> {
                { KeyCode.Mouse0, "wb_bear_panda_claw" },
                { KeyCode.Mouse1, "wb_bear_panda_bite" },
            }}},
            { "wb_bear_black_wild", new CreatureAttackConfig { GroundAttacks = new Dictionary<KeyCode, string> {
                { KeyCode.Mouse0, "wb_bear_black_claw" },
                { KeyCode.Mouse1, "wb_bear_black_bite" },
            }}},
            { "wb_bear_brown_wild", new CreatureAttackConfig { GroundAttacks = new Dictionary<KeyCode, string> { 
                { KeyCode.Mouse0, "wb_bear_brown_claw" },
                { KeyCode.Mouse1, "wb_bear_brown_bite" },
            }}},
            { "wb_bear_grizzly_wild", new CreatureAttackConfig { GroundAttacks = new Dictionary<KeyCode, string> { 
                { KeyCode.Mouse0, "wb_bear_grizzly_claw" },
                { KeyCode.Mouse1, "wb_bear_grizzly_bite" },
            }}},
            { "wb_bear_cosmic_wild", new CreatureAttackConfig { GroundAttacks = new Dictionary<KeyCode, string> {
                { KeyCode.Mouse0, "wb_bear_cosmic_claw" },
                { KeyCode.Mouse1, "wb_bear_cosmic_bite" },
            }}},
            { "wb_bear_polar_wild", new CreatureAttackConfig { GroundAttacks = new Dictionary<KeyCode, string> {
                { KeyCode.Mouse0, "wb_bear_polar_claw" },
                { KeyCode.Mouse1, "wb_bear_polar_bite" },
            }}},
        };

        public static CreatureAttackConfig? GetAttackConfig(string prefabName)
        {
            // Exact, case-sensitive key lookup; a name with no entry, such as the cub prefab
            // wb_bear_cub_panda_wild, returns null, and a null name throws as Dictionary does.
            return AttackConfigs.TryGetValue(prefabName, out var config) ? config : null;
        }
        
    }
}
