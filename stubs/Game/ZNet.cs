// Stand-in for the game's network classes ZNet, ZNetPeer, ZRpc, ZRoutedRpc and ZPackage (the game is a host: not rebuilt).
// No sockets: a routed RPC hands its package to the handler registered under that name, nothing more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class ZNet : MonoBehaviour
{
    public static ZNet instance;

    private static long s_nextUid;

    public bool m_isServer = true;
    public List<ZNetPeer> m_peers = new();
    private long m_uid;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        m_uid = ++s_nextUid;
        new ZRoutedRpc(m_isServer) { m_id = m_uid };
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public bool IsServer() => m_isServer;

    // The host adds a connecting client's peer to m_peers, then calls this with the info the client
    // sends over that peer's connection: its uid.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_PeerInfo(ZRpc rpc, ZPackage pkg)
    {
        GetPeer(rpc).m_uid = pkg.ReadLong();
    }

    public ZNetPeer GetPeer(ZRpc rpc) => m_peers.Find(peer => peer.m_rpc == rpc);
}

public partial class ZNetPeer
{
    public ZRpc m_rpc;
    public long m_uid;
}

// A peer's connection.
public partial class ZRpc
{
}

public partial class ZRoutedRpc
{
    public static ZRoutedRpc instance;

    public const long Everybody = 0L;

    public long m_id;
    public bool m_server;
    public Dictionary<string, Action<long, ZPackage>> m_functions = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZRoutedRpc(bool server)
    {
        m_server = server;
        instance = this;
    }

    public void Register<T>(string name, Action<long, T> f) => m_functions[name] = (sender, package) => f(sender, (T)(object)package);

    // The package arrives as a receiver would read it off the wire: a fresh package of the same bytes.
    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        if (!m_functions.TryGetValue(methodName, out var handler)) return;
        ZPackage package = parameters.Length > 0 && parameters[0] is ZPackage sent ? new ZPackage(sent.GetArray()) : new ZPackage();
        handler(m_id, package);
    }
}

public partial class ZPackage
{
    private readonly MemoryStream m_stream = new();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public void Write(string data) => m_writer.Write(data ?? "");
    public void Write(int data) => m_writer.Write(data);
    public void Write(long data) => m_writer.Write(data);

    public string ReadString() => m_reader.ReadString();
    public int ReadInt() => m_reader.ReadInt32();
    public long ReadLong() => m_reader.ReadInt64();

    public byte[] GetArray()
    {
        m_writer.Flush();
        return m_stream.ToArray();
    }

    public int Size() => (int)m_stream.Length;
}
