/*
 * Tests the mod's config sync in the running game. Edits to Creatures.yml and changes to
 * AttackStaminaCost are made with ZNet in server or client mode. The packages routed to the sync
 * RPC are captured, decoded and replayed through the real handler. A static counter, bumped by
 * YAML.Creature.OnConfigReloaded, shows how many reloads each step caused. Each test first saves
 * the handler, the health, the setting and the file text, then puts them back through Restore in
 * finally, so later tests start in server mode with the file as it was.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using Config = WildBears.Registration.Config;

namespace WildBears.Tests;

public class SyncTests
{
    /// <summary>
    /// Key of the sync's handler in ZRoutedRpc.instance.m_functions. The tests swap this entry to
    /// capture or replay packages.
    /// </summary>
    private const string Rpc = "WelriDor.WildBears ConfigSync";
    /// <summary>
    /// Milliseconds to wait after a file write, so any further reload by the watcher has already
    /// happened before a count is checked.
    /// </summary>
    private const int Settle = 1500;
    /// <summary>
    /// Reloads seen so far across all tests. A test reads it before a step and compares the
    /// difference afterwards. It is updated with Interlocked because the event may fire off the
    /// test thread.
    /// </summary>
    private static int _applied;

    static SyncTests()
    {
        // Runs once, before the counter is hooked to the reload event, so every later file write
        // is counted.
        Game.Ensure();
        YAML.Creature.OnConfigReloaded += () => Interlocked.Increment(ref _applied);
    }

    private static string CreaturesPath => Game.Yaml("Creatures.yml");
    /// <summary>
    /// The brown bear prefab: applied configs land on it, and the tests read and reset its values.
    /// </summary>
    private static GameObject Bear => ZNetScene.instance.GetPrefab("wb_bear_brown_wild");
    private static float Health => Bear.GetComponent<Humanoid>().m_health;

    /// <summary>The file with the brown bear's health line set to the given text.</summary>
    private static string WithHealth(string text, string health)
    {
        // The search starts at the brown bear's header, so the first health line found is its own
        // and not that of an earlier entry. The regex takes the rest of the line: "\n  health: 300
        // # Default: 300 | ..." becomes "\n  health: 777", which drops any trailing comment.
        var line = new Regex(@"\n  health: [^\n]*").Match(text, text.IndexOf("\nwb_bear_brown_wild:", StringComparison.Ordinal));
        return text[..line.Index] + "\n  health: " + health + text[(line.Index + line.Length)..];
    }

    /// <summary>Swaps the sync's handler for one that keeps every package sent.</summary>
    private static List<byte[]> Capture()
    {
        var sent = new List<byte[]>();
        // Routed calls under the sync's name now reach this lambda instead of the real handler.
        // The lock keeps Taken from copying the list while an add is in progress.
        ZRoutedRpc.instance.m_functions[Rpc] = (_, package) => { lock (sent) sent.Add(package.GetArray()); };
        return sent;
    }

    private static byte[][] Taken(List<byte[]> sent)
    {
        // Returns a copy, so the asserts work on a snapshot that later packages do not change.
        lock (sent) return sent.ToArray();
    }

    /// <summary>Server mode, the sync's handler, the config value, the prefab and the file as they were.</summary>
    private static void Restore(string original, Action<long, ZPackage> handler, float health, float cost)
    {
        // Server mode goes back first so the file write below is reloaded as the server's own
        // edit; a client's edit is not reloaded.
        ZNet.instance.m_isServer = true;
        ZRoutedRpc.instance.m_functions[Rpc] = handler;
        Config.AttackStaminaCost.Value = cost;
        // Saves the cfg file so it matches the restored value.
        Config.AttackStaminaCost.ConfigFile.Save();
        Bear.GetComponent<Humanoid>().m_health = health;
        // Writing unchanged text causes no reload, so waiting for one would time out; the method
        // returns early instead.
        if (File.ReadAllText(CreaturesPath) == original) return;
        int seen = _applied;
        File.WriteAllText(CreaturesPath, original);
        // The counter shows the restored text was reloaded, and the health shows its values
        // reached the prefab.
        Assert.True(Game.WaitFor(() => _applied > seen && Health == health), "the restored Creatures.yml is applied");
    }

    [Fact]
    public void SavedEditIsAppliedOnce()
    {
        Game.Ensure();
        string original = File.ReadAllText(CreaturesPath), edited = WithHealth(original, "777");
        float before = Health;
        int seen = _applied;
        try
        {
            File.WriteAllText(CreaturesPath, edited);
            Assert.True(Game.WaitFor(() => Health == 777));
            // Gives any duplicate watcher events time to arrive, so the count below would catch a
            // second reload.
            Thread.Sleep(Settle);
            Assert.Equal(1, _applied - seen);
            // The server keeps the file exactly as saved and does not rewrite it after applying.
            Assert.Equal(edited, File.ReadAllText(CreaturesPath));
        }
        finally { Restore(original, ZRoutedRpc.instance.m_functions[Rpc], before, Config.AttackStaminaCost.Value); }
    }

    [Fact]
    public void ServerChangesReachAClient()
    {
        Game.Ensure();
        string original = File.ReadAllText(CreaturesPath);
        float before = Health, cost = Config.AttackStaminaCost.Value;
        // Kept so the real handler can be put back for the client step and in Restore.
        var handler = ZRoutedRpc.instance.m_functions[Rpc];
        var sent = Capture();
        try
        {
            // As the server: a saved edit and a config change are sent.
            File.WriteAllText(CreaturesPath, WithHealth(original, "777"));
            // The captured packages show that the server sent the saved file as well as applying
            // it.
            Assert.True(Game.WaitFor(() => Health == 777 && Taken(sent).Length > 0), "the server applies and sends the saved file");
            // Changing a synced setting on the server sends a package too, and the snapshot taken
            // just below includes it.
            Config.AttackStaminaCost.Value = cost + 23;
            var packages = Taken(sent);

            // As a client with its own values: what arrived replaces them.
            ZNet.instance.m_isServer = false;
            ZRoutedRpc.instance.m_functions[Rpc] = handler;
            // The local values are set to differ from the server's, so the asserts below pass only
            // if the packages replaced them.
            Bear.GetComponent<Humanoid>().m_health = 1;
            Config.AttackStaminaCost.Value = 44;
            int seen = _applied;
            // Replays each captured package, in the order it was sent, through the real handler.
            foreach (var bytes in packages) handler(1, new ZPackage(bytes));
            Assert.Equal(777, Health);
            Assert.Equal(cost + 23, Config.AttackStaminaCost.Value);
            // The client rewrote its Creatures.yml from the received YAML, with the received
            // health written as the line's default.
            Assert.Contains("# Default: 777 |", File.ReadAllText(CreaturesPath));
            // The received setting is not saved to the client's cfg file, which keeps the 44 set
            // locally.
            Assert.Contains("AttackStaminaCost = 44", File.ReadAllText(Config.AttackStaminaCost.ConfigFile.ConfigFilePath));
            // The client's own write of the file is not applied again.
            Thread.Sleep(Settle);
            // One reload comes from the replayed packages; the client's own write of the file did
            // not trigger a second one.
            Assert.Equal(1, _applied - seen);
        }
        finally { Restore(original, handler, before, cost); }
    }

    [Fact]
    public void ClientEditIsNotApplied()
    {
        Game.Ensure();
        string original = File.ReadAllText(CreaturesPath);
        float before = Health;
        var handler = ZRoutedRpc.instance.m_functions[Rpc];
        var sent = Capture();
        int seen = _applied;
        try
        {
            // In client mode a saved edit is ignored: it is not applied, not counted as a reload
            // and not sent.
            ZNet.instance.m_isServer = false;
            File.WriteAllText(CreaturesPath, WithHealth(original, "555"));
            Thread.Sleep(Settle);
            Assert.Equal(before, Health);
            Assert.Equal(seen, _applied);
            Assert.Empty(Taken(sent));
        }
        finally { Restore(original, handler, before, Config.AttackStaminaCost.Value); }
    }

    [Fact]
    public void JoiningClientGetsCurrentValues()
    {
        Game.Ensure();
        string original = File.ReadAllText(CreaturesPath);
        float before = Health, cost = Config.AttackStaminaCost.Value;
        var handler = ZRoutedRpc.instance.m_functions[Rpc];
        var sent = Capture();
        // A peer with a fresh ZRpc is added to ZNet's peers, so RPC_PeerInfo handles it as a
        // joining client and the server sends it the current values.
        var peer = new ZNetPeer { m_rpc = new ZRpc() };
        var info = new ZPackage();
        info.Write(2L);
        // The client rewrites every holder's file from what arrived.
        var others = new[] { "Attacks.yml", "Items.yml", "Pieces.yml", "Inventory.yml", "Saddles.yml" }.Select(Game.Yaml).ToDictionary(file => file, File.ReadAllText);
        try
        {
            ZNet.instance.m_peers.Add(peer);
            ZNet.instance.RPC_PeerInfo(peer.m_rpc, new ZPackage(info.GetArray()));
            // Exactly one package goes out when the peer joins.
            byte[] join = Assert.Single(Taken(sent));
            var package = new ZPackage(join);
            var values = new Dictionary<string, string>();
            // Package layout: an int count of setting triples (section, key, value), then an int
            // count of name and YAML pairs.
            for (int n = package.ReadInt(); n > 0; n--)
            {
                string section = package.ReadString(), key = package.ReadString();
                values[section + "/" + key] = package.ReadString();
            }
            // Seven settings are sent, and the stamina cost is written in invariant culture.
            Assert.Equal(7, values.Count);
            Assert.Equal(cost.ToString(CultureInfo.InvariantCulture), values["Mount Stamina/AttackStaminaCost"]);
            for (int n = package.ReadInt(); n > 0; n--) values[package.ReadString()] = package.ReadString();
            // Each of the six holders sends non-empty YAML under its name followed by ConfigYaml.
            foreach (var yaml in new[] { "Creature", "Attack", "Item", "Piece", "Inventory", "Saddle" })
                Assert.False(string.IsNullOrWhiteSpace(values.GetValueOrDefault(yaml + "ConfigYaml")), yaml);
            Assert.Contains("wb_bear_brown_wild:", values["CreatureConfigYaml"]);

            ZNet.instance.m_isServer = false;
            ZRoutedRpc.instance.m_functions[Rpc] = handler;
            Bear.GetComponent<Humanoid>().m_health = 1;
            Config.AttackStaminaCost.Value = 44;
            // Applying the join package as a client puts the server's current values back over the
            // local ones.
            handler(1, new ZPackage(join));
            Assert.Equal(before, Health);
            Assert.Equal(cost, Config.AttackStaminaCost.Value);
            Thread.Sleep(Settle); // the client's file writes reach the watcher while still a client
        }
        finally
        {
            // The peer is removed before Restore switches back to server mode.
            ZNet.instance.m_peers.Remove(peer);
            Restore(original, handler, before, cost);
            foreach (var (file, text) in others)
            {
                // Only the files the client rewrote are written back. Each write is followed by a
                // settle wait, so the watcher handles one write before the next.
                if (File.ReadAllText(file) == text) continue;
                File.WriteAllText(file, text);
                Thread.Sleep(Settle);
            }
        }
    }

    [Fact]
    public void UnchangedOrBrokenSaveIsNeitherAppliedNorSent()
    {
        Game.Ensure();
        string original = File.ReadAllText(CreaturesPath);
        float before = Health;
        var handler = ZRoutedRpc.instance.m_functions[Rpc];
        var sent = Capture();
        // The log length marks where this test's output starts, so errors from earlier tests are
        // not matched.
        int seen = _applied, logged = Game.Log.Length;
        try
        {
            // Saving the text unchanged triggers no reload.
            File.WriteAllText(CreaturesPath, original);
            Thread.Sleep(Settle);
            Assert.Equal(seen, _applied);

            // The unclosed bracket makes the YAML fail to parse.
            File.WriteAllText(CreaturesPath, WithHealth(original, "[777"));
            // A broken file still fires the reload event, but it logs an error, leaves the health
            // as it was and sends nothing.
            Assert.True(Game.WaitFor(() => _applied > seen), "the broken file is reloaded");
            Assert.Contains("Error loading creature config", Game.Log[logged..]);
            Assert.Equal(before, Health);
            Assert.Empty(Taken(sent));
        }
        finally { Restore(original, handler, before, Config.AttackStaminaCost.Value); }
    }

    [Fact]
    public void OnlyAClientTakesValuesAndOnlyTheServerSends()
    {
        Game.Ensure();
        float cost = Config.AttackStaminaCost.Value;
        var handler = ZRoutedRpc.instance.m_functions[Rpc];
        // Hand-built package in the sync layout: two Mount Stamina settings, an unknown key and
        // AttackStaminaCost, both set to 55, then one unknown YAML entry.
        var package = new ZPackage();
        package.Write(2);
        foreach (var key in new[] { "Nope", "AttackStaminaCost" })
        {
            package.Write("Mount Stamina");
            package.Write(key);
            package.Write("55");
        }
        package.Write(1);
        package.Write("NopeYaml");
        package.Write("x");
        byte[] bytes = package.GetArray();
        var sent = Capture();
        try
        {
            // As the server, the handler ignores incoming values.
            handler(1, new ZPackage(bytes));
            Assert.Equal(cost, Config.AttackStaminaCost.Value);

            ZNet.instance.m_isServer = false;
            // As a client, a setting change sends nothing.
            Config.AttackStaminaCost.Value = cost + 11;
            Assert.Empty(Taken(sent));
            handler(1, new ZPackage(bytes));
            // The client takes the known setting even with unknown ones beside it.
            Assert.Equal(55f, Config.AttackStaminaCost.Value);
        }
        finally { Restore(File.ReadAllText(CreaturesPath), handler, Health, cost); }
    }
}
