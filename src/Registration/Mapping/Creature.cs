using System.Collections.Generic;
using UnityEngine;
using WildBears;
using WildBears.YAML;

namespace WildBears.Registration.Mapping
{
    /// <summary>
    /// Creature lists for managed wild bear creatures
    /// </summary>
    public static class Creature
    {
        /// <summary>
        /// All creature prefabs that receive the component
        /// </summary>
        public static readonly HashSet<string> ManagedCreatures = new()
        {
            // Base variants
            "wb_bear_panda_wild",
            "wb_bear_black_wild",
            "wb_bear_brown_wild",
            "wb_bear_grizzly_wild", 
            "wb_bear_cosmic_wild",
            "wb_bear_polar_wild",
            "wb_bear_cub_panda_wild",
            "wb_bear_cub_black_wild",
            "wb_bear_cub_brown_wild",
            "wb_bear_cub_grizzly_wild",
            "wb_bear_cub_cosmic_wild",
            "wb_bear_cub_polar_wild",
        };

        /// <summary>
        /// Creatures that can fly (handled differently from ground creatures)
        /// </summary>
        public static readonly HashSet<string> FlyingCreatures = new()
        {
            // No flying creatures in base bears mod
        };

    }
}
