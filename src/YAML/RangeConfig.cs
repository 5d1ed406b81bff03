namespace WildBears.YAML;

/// <summary>
/// A min-max pair, written as a nested map with min and max keys.
/// </summary>
public class RangeConfig
{
	public float Min { get; set; }
	public float Max { get; set; }
}
