using YamlDotNet.Serialization;

namespace WildBears.YAML.Utils;

/// <summary>
/// Shared starting points for every YAML file of the plug-in. Callers add the naming convention
/// and their other options, then build.
/// </summary>
public static class YamlHelper
{
	/// <summary>
	/// Null values are left out, so an unset field is simply absent from the file and reads back
	/// as null. Aliases are off: a map shared by two entries is written out twice instead of as
	/// an anchor and a reference.
	/// </summary>
	public static SerializerBuilder CreateSerializerBuilder()
	{
		return new SerializerBuilder()
			.DisableAliases()
			.ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitNull);
	}

	public static DeserializerBuilder CreateDeserializerBuilder()
	{
		return new DeserializerBuilder();
	}
}
