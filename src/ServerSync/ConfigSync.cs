using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;

namespace ServerSync;

/// <summary>
/// Carries the server's config entries and custom values to the clients through the game's routed
/// RPC: when a value changes on the source of truth, and to each client that joins. A client sets
/// what it receives.
/// </summary>
[PublicAPI]
public class ConfigSync
{
    private static readonly List<ConfigSync> configSyncs = new();

    public readonly string Name;
    private readonly List<OwnConfigEntryBase> allConfigs = new();
    private readonly List<CustomSyncedValueBase> allCustomValues = new();

    /// <summary>
    /// The server, or a game with no network, owns the values.
    /// </summary>
    public bool IsSourceOfTruth => ZNet.instance == null || ZNet.instance.IsServer();

    private string RpcName => Name + " ConfigSync";

    public ConfigSync(string name)
    {
        Name = name;
        configSyncs.Add(this);
        if (ZRoutedRpc.instance != null)
        {
            RegisterRpc(ZRoutedRpc.instance);
        }
    }

    public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
    {
        var syncedEntry = new SyncedConfigEntry<T>(configEntry);
        allConfigs.Add(syncedEntry);
        configEntry.SettingChanged += (_, _) =>
        {
            if (IsSourceOfTruth && syncedEntry.SynchronizedConfig)
            {
                Send(ZRoutedRpc.Everybody, new[] { syncedEntry }, Array.Empty<CustomSyncedValueBase>());
            }
        };
        return syncedEntry;
    }

    internal void AddCustomValue(CustomSyncedValueBase customValue) => allCustomValues.Add(customValue);

    internal void SendCustomValue(CustomSyncedValueBase customValue)
    {
        Send(ZRoutedRpc.Everybody, Array.Empty<OwnConfigEntryBase>(), new[] { customValue });
    }

    private void RegisterRpc(ZRoutedRpc rpc) => rpc.Register<ZPackage>(RpcName, RPC_ReceiveValues);

    private void Send(long target, IReadOnlyCollection<OwnConfigEntryBase> configs, IReadOnlyCollection<CustomSyncedValueBase> customValues)
    {
        if (ZRoutedRpc.instance == null) return;

        var package = new ZPackage();
        var syncedConfigs = configs.Where(c => c.SynchronizedConfig).ToList();
        package.Write(syncedConfigs.Count);
        foreach (var config in syncedConfigs)
        {
            package.Write(config.BaseConfig.Definition.Section);
            package.Write(config.BaseConfig.Definition.Key);
            package.Write(config.BaseConfig.GetSerializedValue());
        }
        package.Write(customValues.Count);
        foreach (var customValue in customValues)
        {
            package.Write(customValue.Identifier);
            package.Write(Convert.ToString(customValue.BoxedValue, CultureInfo.InvariantCulture) ?? "");
        }
        ZRoutedRpc.instance.InvokeRoutedRPC(target, RpcName, package);
    }

    /// <summary>
    /// The source of truth ignores what it receives; a client takes every value in the package.
    /// </summary>
    private void RPC_ReceiveValues(long sender, ZPackage package)
    {
        if (IsSourceOfTruth) return;

        int configCount = package.ReadInt();
        for (int i = 0; i < configCount; i++)
        {
            string section = package.ReadString();
            string key = package.ReadString();
            string value = package.ReadString();
            var config = allConfigs.FirstOrDefault(c => c.BaseConfig.Definition.Section == section && c.BaseConfig.Definition.Key == key);
            if (config == null) continue;

            // The client's own value is kept aside the first time the server's replaces it, and
            // the client's file is not rewritten with the server's value.
            config.LocalBaseValue ??= config.BaseConfig.BoxedValue;
            ConfigFile file = config.BaseConfig.ConfigFile;
            bool saveOnSet = file.SaveOnConfigSet;
            file.SaveOnConfigSet = false;
            config.BaseConfig.SetSerializedValue(value);
            file.SaveOnConfigSet = saveOnSet;
        }

        int customCount = package.ReadInt();
        for (int i = 0; i < customCount; i++)
        {
            string identifier = package.ReadString();
            string value = package.ReadString();
            var customValue = allCustomValues.FirstOrDefault(c => c.Identifier == identifier);
            customValue?.ReceiveValue(customValue.Type == typeof(string) ? value : Convert.ChangeType(value, customValue.Type, CultureInfo.InvariantCulture));
        }
    }

    [HarmonyPatch(typeof(ZRoutedRpc), MethodType.Constructor, typeof(bool))]
    private static class RegisterRpcPatch
    {
        private static void Postfix(ZRoutedRpc __instance)
        {
            foreach (var configSync in configSyncs)
            {
                configSync.RegisterRpc(__instance);
            }
        }
    }

    /// <summary>
    /// A client that joins gets every current value from the server.
    /// </summary>
    [HarmonyPatch(typeof(ZNet), nameof(ZNet.RPC_PeerInfo))]
    private static class SendOnPeerJoinPatch
    {
        private static void Postfix(ZNet __instance, ZRpc rpc)
        {
            if (!__instance.IsServer()) return;
            ZNetPeer peer = __instance.GetPeer(rpc);
            foreach (var configSync in configSyncs)
            {
                configSync.Send(peer.m_uid, configSync.allConfigs, configSync.allCustomValues);
            }
        }
    }
}

/// <summary>
/// A value beside the config entries that the source of truth sends to the clients when it sets it.
/// ValueChanged fires when a client receives a value.
/// </summary>
[PublicAPI]
public abstract class CustomSyncedValueBase
{
    public object LocalBaseValue;
    public readonly string Identifier;
    public readonly Type Type;
    private readonly ConfigSync configSync;
    private object boxedValue;

    public event Action ValueChanged;

    protected bool localIsOwner => configSync.IsSourceOfTruth;

    public object BoxedValue
    {
        get => boxedValue;
        set
        {
            if (Equals(boxedValue, value)) return;
            boxedValue = value;
            if (localIsOwner)
            {
                configSync.SendCustomValue(this);
            }
        }
    }

    protected CustomSyncedValueBase(ConfigSync configSync, string identifier, Type type, int priority)
    {
        this.configSync = configSync;
        Identifier = identifier;
        Type = type;
        configSync.AddCustomValue(this);
    }

    internal void ReceiveValue(object value)
    {
        boxedValue = value;
        ValueChanged?.Invoke();
    }
}
