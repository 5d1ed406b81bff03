/*
 * Data shape for a drop: an amount range plus an optional chance.
 */
namespace WildBears.YAML
{
    public class DropConfig
    {
        public RangeConfig Amount { get; set; }
        /// <summary>
        /// Nullable, so it can hold no chance at all.
        /// </summary>
        public float? DropChance { get; set; }
    }
}
