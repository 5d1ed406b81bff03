// Stand-in for BepInEx's configuration (the mod loader is a host: not rebuilt): ConfigFile with Bind/Save, the entry
// classes, descriptions and the plain text value conversion of a BepInEx .cfg file ("[Section]", "Key = value").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly object m_ioLock = new();
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> m_entries = new();
        // Values in the file that no Bind has claimed yet; kept and written back on Save.
        private readonly Dictionary<ConfigDefinition, string> m_orphans = new();

        public string ConfigFilePath { get; }

        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            if (File.Exists(ConfigFilePath)) Load();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>
        /// Any type is accepted here and converted through Convert.ChangeType, whereas BepInEx
        /// throws an ArgumentException from Bind for a type its converter does not support.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var definition = new ConfigDefinition(section, key);
            lock (m_ioLock)
            {
                if (m_entries.TryGetValue(definition, out ConfigEntryBase existing))
                    return existing as ConfigEntry<T>
                           ?? throw new ArgumentException($"The setting {definition} already exists with a different setting type");
                var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
                m_entries[definition] = entry;
                if (m_orphans.TryGetValue(definition, out string serialized))
                {
                    m_orphans.Remove(definition);
                    entry.LoadSerializedValue(serialized);
                    // A value taken from the file returns here without saving, whereas BepInEx
                    // saves the file after every Bind while SaveOnConfigSet is on.
                    return entry;
                }
                if (SaveOnConfigSet) Save();
                return entry;
            }
        }

        private void Load()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                m_orphans[new ConfigDefinition(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public void Save()
        {
            lock (m_ioLock)
            {
                // The file written here has no plug-in name and GUID header and no
                // acceptable-values lines, both of which a BepInEx .cfg carries.
                var sb = new StringBuilder();
                var all = m_entries.Select(kv => (def: kv.Key, entry: kv.Value, value: kv.Value.GetSerializedValue()))
                    .Concat(m_orphans.Select(kv => (def: kv.Key, entry: (ConfigEntryBase)null, value: kv.Value)));
                foreach (var section in all.GroupBy(e => e.def.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
                {
                    sb.Append('[').Append(section.Key).Append("]\n\n");
                    foreach (var (def, entry, value) in section)
                    {
                        if (entry != null)
                        {
                            if (!string.IsNullOrEmpty(entry.Description?.Description))
                                foreach (string line in entry.Description.Description.Split('\n'))
                                    sb.Append("## ").Append(line.TrimEnd('\r')).Append('\n');
                            sb.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
                            sb.Append("# Default value: ").Append(TomlTypeConverter.ConvertToString(entry.DefaultValue, entry.SettingType)).Append('\n');
                        }
                        sb.Append(def.Key).Append(" = ").Append(value).Append("\n\n");
                    }
                }
                string directory = Path.GetDirectoryName(ConfigFilePath);
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                File.WriteAllText(ConfigFilePath, sb.ToString(), new UTF8Encoding(false));
            }
        }
    }

    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key)
        {
            // Only null is refused here; BepInEx also throws for a section or key that holds
            // characters such as =, brackets, quotes or newlines.
            Section = section ?? throw new ArgumentNullException(nameof(section));
            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public override string ToString() => Section + "." + Key;
    }

    public abstract class AcceptableValueBase
    {
        public Type ValueType { get; }

        protected AcceptableValueBase(Type valueType) => ValueType = valueType;

        public abstract object Clamp(object value);
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
            Tags = tags ?? Array.Empty<object>();
        }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }

        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue,
            ConfigDescription configDescription)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = configDescription ?? new ConfigDescription("");
        }

        public abstract object BoxedValue { get; set; }

        public string GetSerializedValue() => TomlTypeConverter.ConvertToString(BoxedValue, SettingType);

        /// <summary>
        /// A value that does not parse throws from here, while BepInEx catches it, logs a warning
        /// and keeps the old value.
        /// </summary>
        public void SetSerializedValue(string value) => BoxedValue = TomlTypeConverter.ConvertToValue(value, SettingType);

        // Takes the file's value when the entry is bound: no event, no save.
        internal abstract void LoadSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription configDescription)
            : base(configFile, definition, typeof(T), defaultValue, configDescription)
        {
            m_value = defaultValue;
        }

        public T Value
        {
            get => m_value;
            set
            {
                if (Description.AcceptableValues != null) value = (T)Description.AcceptableValues.Clamp(value);
                if (EqualityComparer<T>.Default.Equals(m_value, value)) return;
                m_value = value;
                if (ConfigFile.SaveOnConfigSet) ConfigFile.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        internal override void LoadSerializedValue(string value)
        {
            try
            {
                m_value = (T)TomlTypeConverter.ConvertToValue(value, typeof(T));
            }
            catch (Exception e) when (e is FormatException or ArgumentException or OverflowException)
            {
                // An unreadable value leaves the default, as BepInEx does.
            }
        }
    }

    // The text form of each setting type in the .cfg file.
    internal static class TomlTypeConverter
    {
        public static string ConvertToString(object value, Type type)
        {
            if (value == null) return "";
            if (type == typeof(bool)) return (bool)value ? "true" : "false";
            // Strings are written and read raw here; BepInEx escapes them, so a value with a
            // newline or backslash reads back differently in this stub.
            if (type == typeof(string)) return (string)value;
            if (type.IsEnum) return value.ToString();
            if (type == typeof(KeyboardShortcut)) return ((KeyboardShortcut)value).Serialize();
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object ConvertToValue(string value, Type type)
        {
            value ??= "";
            if (type == typeof(string)) return value;
            if (type == typeof(bool)) return bool.Parse(value.Trim());
            if (type.IsEnum) return Enum.Parse(type, value.Trim(), true);
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(value);
            return Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
