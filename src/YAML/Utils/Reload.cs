using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BepInEx;
using HarmonyLib;

namespace WildBears.YAML.Utils;

/// <summary>
/// Load state shared by the YAML holders, and the watcher that applies a YAML file when it is saved
/// while the game runs.
/// </summary>
public static class Reload
{
	/// <summary>
	/// Set once the local player has spawned.
	/// </summary>
	public static bool PlayerHasSpawned { get; private set; }

	/// <summary>
	/// True until the plug-in's start has ended.
	/// </summary>
	public static bool IsInitialLoad { get; set; } = true;

	private static readonly string ConfigFolderPath = Path.Combine(Paths.ConfigPath, "WelriDor", "WildBears");

	/// <summary>
	/// Each watched file and the holder that reloads it.
	/// </summary>
	private static readonly Dictionary<string, Action> Reloaders = new(StringComparer.OrdinalIgnoreCase)
	{
		["Creatures.yml"] = Creature.ReloadAndApply,
		["Attacks.yml"] = Attack.ReloadAndApply,
		["Items.yml"] = () => WildBearsPlugin.ItemYaml?.ReloadAndApply(),
		["Pieces.yml"] = Piece.ReloadAndApply,
		["Inventory.yml"] = Inventory.ReloadAndApply,
		["Saddles.yml"] = Saddle.ReloadAndApply,
	};

	/// <summary>
	/// The text each file had when it was last applied. One save raises several events, and a reload
	/// that writes nothing must not run again, so only text that differs from this runs a reload.
	/// </summary>
	private static readonly Dictionary<string, string?> LastText = new(StringComparer.OrdinalIgnoreCase);
	private static readonly object ReloadLock = new();
	private static FileSystemWatcher? _watcher;

	public static void Initialize()
	{
		Directory.CreateDirectory(ConfigFolderPath);
		lock (ReloadLock)
		{
			foreach (var fileName in Reloaders.Keys)
			{
				LastText[fileName] = ReadText(Path.Combine(ConfigFolderPath, fileName));
			}
		}

		_watcher?.Dispose();
		_watcher = new FileSystemWatcher(ConfigFolderPath, "*.yml")
		{
			NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size,
			// The reload touches the game's objects, which only the main thread may do.
			SynchronizingObject = ThreadingHelper.SynchronizingObject
		};
		_watcher.Changed += OnFileChanged;
		_watcher.Created += OnFileChanged;
		_watcher.Renamed += OnFileChanged;
		_watcher.EnableRaisingEvents = true;
	}

	private static void OnFileChanged(object sender, FileSystemEventArgs e)
	{
		if (e.Name == null || !Reloaders.TryGetValue(e.Name, out var reload))
			return;

		lock (ReloadLock)
		{
			// A save may still be writing the file (an emptied or half-written file reads differently):
			// read until two reads 50 ms apart agree, so one save runs one reload of the saved text.
			string? text = ReadText(e.FullPath), saving;
			do
			{
				saving = text;
				Thread.Sleep(50);
				text = ReadText(e.FullPath);
			} while (text != saving);
			if (text == null || (LastText.TryGetValue(e.Name, out var lastText) && lastText == text))
				return;

			LastText[e.Name] = text;
			try
			{
				reload();
			}
			catch (Exception ex)
			{
				WildBearsPlugin.WildBearsLogger.LogError($"[{e.Name}] Error reloading config: {ex}");
			}
		}
	}

	/// <summary>
	/// An editor may still hold the file while it saves, so a failed read is tried again a few times.
	/// </summary>
	private static string? ReadText(string path)
	{
		for (int attempt = 0; attempt < 5; attempt++)
		{
			try
			{
				return File.Exists(path) ? File.ReadAllText(path) : null;
			}
			catch (IOException)
			{
				Thread.Sleep(50);
			}
		}
		return null;
	}

	[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
	private static class PlayerSpawnedPatch
	{
		private static void Postfix(Player __instance)
		{
			if (__instance == Player.m_localPlayer)
				PlayerHasSpawned = true;
		}
	}
}
