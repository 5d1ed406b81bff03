// Stand-in for the game's Terminal (console commands), ZInput, Localization, MessageHud and Utils (the game is a
// host: not rebuilt). Nothing is drawn: lines and messages are kept in lists, held keys in a set the host fills.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class Terminal : MonoBehaviour
{
    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public static Dictionary<string, ConsoleCommand> commands = new();

    public List<string> m_chatBuffer = new();

    public partial class ConsoleCommand
    {
        public string Command;
        public string Description;
        private readonly ConsoleEvent action;

        public ConsoleCommand(string command, string description, ConsoleEvent action)
        {
            Command = command;
            Description = description;
            this.action = action;
            commands[command.ToLower()] = this;
        }

        public object RunAction(ConsoleEventArgs args)
        {
            action?.Invoke(args);
            return true;
        }
    }

    public partial class ConsoleEventArgs
    {
        public string[] Args;
        public string FullLine;
        public Terminal Context;

        public ConsoleEventArgs(string line, Terminal context)
        {
            FullLine = line;
            Context = context;
            Args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }

        public int Length => Args.Length;

        public string this[int i] => Args[i];
    }

    public void AddString(string text) => m_chatBuffer.Add(text);

    // Runs a typed line: the first word names the command.
    public void TryRunCommand(string text, bool silentFail = false, bool skipAllowedCheck = false)
    {
        var args = new ConsoleEventArgs(text ?? "", this);
        if (args.Length == 0) return;
        if (commands.TryGetValue(args[0].ToLower(), out ConsoleCommand command))
            command.RunAction(args);
        else if (!silentFail)
            AddString("Unknown command: " + args[0]);
    }
}

public partial class ZInput
{
    // The keys the host holds down.
    public static HashSet<KeyCode> s_heldKeys = new();

    public static bool GetKey(KeyCode key, bool logWarning = true) => s_heldKeys.Contains(key);
}

public partial class Localization
{
    private static Localization s_instance;

    private readonly Dictionary<string, string> m_translations = new();

    public static Localization instance => s_instance ??= new Localization();

    // The key is given without '$'.
    public void AddWord(string key, string value) => m_translations[key] = value;

    // Replaces each $word token found in the table; unknown tokens are kept.
    public string Localize(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        return Regex.Replace(text, @"\$([A-Za-z0-9_]+)",
            m => m_translations.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
    }
}

public partial class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }

    public static MessageHud instance;

    public List<string> m_messages = new();
    public string m_lastMessage;

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_messages.Add(text);
        m_lastMessage = text;
    }
}

public static partial class Utils
{
    public static string GetPrefabName(GameObject gameObject) => GetPrefabName(gameObject.name);

    // The name up to "(Clone)", trimmed.
    public static string GetPrefabName(string name)
    {
        int clone = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return (clone >= 0 ? name.Substring(0, clone) : name).Trim();
    }
}
