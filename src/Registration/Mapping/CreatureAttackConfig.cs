/*
 * Attack bindings for one creature, mapping input keys to attack names for ground and air; both
 * dictionaries start empty, so lookups need no null check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildBears.Registration.Mapping
{
    /// <summary>
    /// Attack keybindings for a single creature
    /// </summary>
    public class CreatureAttackConfig
    {
        public Dictionary<KeyCode, string> AirAttacks = new Dictionary<KeyCode, string>();
        public string CreaturePrefabName = "";
        public Dictionary<KeyCode, string> GroundAttacks = new Dictionary<KeyCode, string>();
    }
}
