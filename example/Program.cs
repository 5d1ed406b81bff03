// The host's part, and no more: loads the WildBears plug-in the way BepInEx does, starts a
// single-player world on the game's stand-ins, then runs each line typed on standard input through the
// game's console and prints what the console answers.
// Usage: dotnet run --project example -- <config folder>
using System;
using System.IO;
using BepInEx;
using UnityEngine;
using Object = UnityEngine.Object;

if (args.Length < 1)
{
    System.Console.Error.WriteLine("Usage: dotnet run --project example -- <config folder>");
    return 1;
}

Paths.ConfigPath = Path.GetFullPath(args[0]);
Directory.CreateDirectory(Paths.ConfigPath);

// BepInEx: the plug-in's Awake runs as its component is added.
Object.DontDestroyOnLoad(new GameObject("BepInEx_Manager").AddComponent<WildBears.WildBearsPlugin>());

// A single-player world: this game is the server.
new GameObject("_ZNet").AddComponent<ZNet>();
new GameObject("_ZNetScene").AddComponent<ZNetScene>();
new GameObject("_ObjectDB").AddComponent<ObjectDB>();
new GameObject("_SpawnSystem").AddComponent<SpawnSystem>();
new GameObject("_MessageHud").AddComponent<MessageHud>();
Player player = new GameObject("Player").AddComponent<Player>();
player.transform.position = Vector3.zero;
player.OnSpawned(false);

Terminal console = new GameObject("_Console").AddComponent<Terminal>();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    int shown = console.m_chatBuffer.Count;
    console.TryRunCommand(line);
    for (int i = shown; i < console.m_chatBuffer.Count; i++)
        System.Console.WriteLine(console.m_chatBuffer[i]);
}
return 0;
