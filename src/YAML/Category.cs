using System.Collections.Generic;

namespace WildBears.YAML;

/// <summary>
/// Groups the creature entries of Creatures.yml under headings.
/// </summary>
public static class Category
{
	public const string Bears = "Bears";
	public const string BearCubs = "Bear Cubs";
	public const string Serpents = "Serpents";
	public const string Fish = "Fish";
	public const string Other = "Other";

	/// <summary>
	/// The order the groups are written in. Every name GetCategory can return is listed, so no
	/// entry is left out of the file.
	/// </summary>
	public static readonly IReadOnlyList<string> CategoryOrder = new[] { Bears, BearCubs, Serpents, Fish, Other };

	/// <summary>
	/// Cubs are checked before bears, because a cub name also starts with wb_bear_. A name that
	/// matches no rule, or a null name, falls into Other.
	/// </summary>
	public static string GetCategory(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
			return Other;

		string name = prefabName.ToLowerInvariant();
		if (name.StartsWith("wb_bear_cub_"))
			return BearCubs;
		if (name.StartsWith("wb_bear_"))
			return Bears;
		if (name.StartsWith("wb_pondnoodle") || name.StartsWith("wb_serpent"))
			return Serpents;
		if (name.Contains("salmon"))
			return Fish;
		return Other;
	}
}
