/*
 * Config wrappers for server sync: OwnConfigEntryBase carries a sync flag and a boxed local value,
 * and SyncedConfigEntry wraps a BepInEx ConfigEntry, passing Value straight through to it.
 */
using BepInEx.Configuration;
using JetBrains.Annotations;

namespace ServerSync;

[PublicAPI]
public abstract class OwnConfigEntryBase
{
    public bool SynchronizedConfig = true;
    public object LocalBaseValue;

    protected OwnConfigEntryBase()
    {
    }

    public abstract ConfigEntryBase BaseConfig { get; }
}

[PublicAPI]
public class SyncedConfigEntry<T> : OwnConfigEntryBase
{
    public readonly ConfigEntry<T> SourceConfig;
    public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

    public override ConfigEntryBase BaseConfig => SourceConfig;

    public T Value
    {
        get => SourceConfig.Value;
        set => SourceConfig.Value = value;
    }

    public void AssignLocalValue(T value)
    {
        // With no stored local value the entry's own Value is written; otherwise the new value
        // replaces LocalBaseValue and Value stays as is.
        if (LocalBaseValue == null)
        {
            Value = value;
        }
        else
        {
            LocalBaseValue = value;
        }
    }
}

internal class ConfigurationManagerAttributes
{
    [UsedImplicitly] public bool? ReadOnly = false;
}
