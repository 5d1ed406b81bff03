// Stand-in for BepInEx's KeyboardShortcut (the mod loader is a host: not rebuilt): a main key and modifier keys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut : IEquatable<KeyboardShortcut>
    {
        public static readonly KeyboardShortcut Empty = new();

        // The main key first, then the modifiers.
        private readonly KeyCode[] m_allKeys;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            m_allKeys = new[] { mainKey }.Concat((modifiers ?? Array.Empty<KeyCode>()).Where(k => k != KeyCode.None && k != mainKey).Distinct()).ToArray();
        }

        public KeyCode MainKey => m_allKeys != null && m_allKeys.Length > 0 ? m_allKeys[0] : KeyCode.None;

        public IEnumerable<KeyCode> Modifiers => (m_allKeys ?? Array.Empty<KeyCode>()).Skip(1);

        // The file form: the main key first, "E + LeftAlt".
        internal string Serialize() => MainKey == KeyCode.None ? "" : string.Join(" + ", m_allKeys);

        public static KeyboardShortcut Deserialize(string str)
        {
            var keys = (str ?? "").Split(new[] { ' ', '+', ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
            return keys.Length == 0 ? Empty : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }

        // The display form: modifiers first, "LeftAlt + E".
        public override string ToString() =>
            MainKey == KeyCode.None ? "Not set" : string.Join(" + ", Modifiers.Concat(new[] { MainKey }));

        public bool Equals(KeyboardShortcut other) => MainKey == other.MainKey && Modifiers.OrderBy(k => k).SequenceEqual(other.Modifiers.OrderBy(k => k));
        public override bool Equals(object obj) => obj is KeyboardShortcut other && Equals(other);
        public override int GetHashCode() => MainKey.GetHashCode();
    }
}
