/*
 * Holds a set of settings as plain settable properties with no behavior of their own. Every
 * value-type property is nullable, so null can mark a setting that was never given, as distinct
 * from zero or false.
 */
using System.Collections.Generic;

namespace WildBears.YAML
{
    public class PieceConfig
    {
        /// <summary>
        /// The null! initializer only silences the nullable warning, so this stays null until
        /// something assigns it.
        /// </summary>
        public string Name { get; set; } = null!;
        public string Description { get; set; } = null!;
        public bool? AdminOnly { get; set; }
        public int? Comfort { get; set; }
        public float? Health { get; set; }
        public Dictionary<string, string>? DamageModifiers { get; set; }
        public string? MaterialType { get; set; }
        public bool? NoRoofWear { get; set; }
        public bool? NoSupportWear { get; set; }
        public bool? AshDamageImmune { get; set; }
        public bool? AshDamageResist { get; set; }
        public bool? Burnable { get; set; }
        public bool? Supports { get; set; }
        public int? MinToolTier { get; set; }
        public string? Tools { get; set; }
        public string? Category { get; set; }
        public string? CustomCategory { get; set; }
        public string? CraftingStation { get; set; }
        public string? CustomCraftingStation { get; set; }
        /// <summary>
        /// Maps string keys to int values; null and an empty dictionary are separate states.
        /// </summary>
        public Dictionary<string, int>? RequiredItems { get; set; }
        public string? ExtendsStation { get; set; }
        public string? CustomExtendStation { get; set; }
        public float? MaxStationDistance { get; set; }
    }
}
