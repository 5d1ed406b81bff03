/*
 * Checks that the six YAML files hold an entry for everything the mod registers, and that saved
 * edits reach the live prefabs, items, recipes and hammer table of the shared game. Each edit goes
 * through Edit, which writes the changed text, runs the checks, writes the original back and then
 * waits in WaitApplied. WaitApplied finishes only once the file watcher has reloaded that text,
 * which it learns by reading YAML.Utils.Reload's private ReloadLock and LastText by reflection.
 * Set and Remove change entries as plain text, and a strict deserializer reads files back so that
 * stray keys fail. Changes a restored file does not undo, such as added drops or hammer
 * categories, are reset in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using WildBears.YAML;
using Xunit;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace WildBears.Tests;

public class YamlTests
{
    /// <summary>
    /// Prefab name of the brown bear, the entry most edits touch.
    /// </summary>
    private const string Brown = "wb_bear_brown_wild";
    /// <summary>
    /// A drops value in file form, indented to sit under a creature's drops key: one honey cake
    /// drop of 2 to 3 at a chance of 0.5.
    /// </summary>
    private const string HoneyCakeDrop = "\n    wb_honeycake:\n      amount:\n        min: 2\n        max: 3\n      drop_chance: 0.5";

    // No IgnoreUnmatchedProperties: a key that reads into no property throws.
    private static readonly IDeserializer Strict = new DeserializerBuilder().WithNamingConvention(UnderscoredNamingConvention.Instance).Build();

    [Fact]
    public void CreaturesFileGroupsEveryCreatureUnderItsCategoryWithDefaults()
    {
        Game.Ensure();
        var lines = File.ReadAllLines(Game.Yaml("Creatures.yml"));
        string header = null;
        var written = new Dictionary<string, string>();
        foreach (var line in lines)
        {
            // Tracks the latest category header; every top-level key after it is assigned to that
            // header.
            if (line.StartsWith("# ===== ")) header = line;
            else if (Regex.IsMatch(line, @"^\w+:$")) written[line.TrimEnd(':')] = header;
        }
        // Cubs are checked before bears because cub names also start with wb_bear_. Anything else
        // counts as fish if its name contains salmon, and as a serpent otherwise.
        var expected = Creatures().Select(c => c.Prefab.name).ToDictionary(n => n, n => "# ===== " + (
            n.StartsWith("wb_bear_cub_") ? "BEAR CUBS" : n.StartsWith("wb_bear_") ? "BEARS" : n.Contains("salmon") ? "FISH" : "SERPENTS") + " =====");
        Assert.Equal(expected.OrderBy(e => e.Key), written.OrderBy(e => e.Key));
        // Each header appears once, in this order.
        Assert.Equal(new[] { "BEARS", "BEAR CUBS", "SERPENTS", "FISH" }.Select(c => $"# ===== {c} ====="), lines.Where(l => l.StartsWith("# ===== ")));
        // The backreference requires the written health to equal the default noted in the same
        // line's comment, and 15 lines must match.
        Assert.Equal(15, lines.Count(l => Regex.IsMatch(l, @"^  health: (\S+) +# Default: \1 \| ")));
    }

    [Fact]
    public void CreaturesFileEditsReachTheCreatures()
    {
        Game.Ensure();
        var all = Creatures().ToList();
        var bear = Registration.Creature.BrownBear;
        var character = bear.Prefab.GetComponent<Character>();
        var ai = bear.Prefab.GetComponent<MonsterAI>();
        var drops = bear.Prefab.GetComponent<CharacterDrop>();
        var oldDrops = drops.m_drops.ToList();
        try
        {
            Edit("Creatures.yml", text =>
            {
                // Each creature gets its own health, 500 plus its position, so a value landing on
                // the wrong prefab fails the check: the third creature gets 502.
                for (int i = 0; i < all.Count; i++) text = Set(text, all[i].Prefab.name, "health", (500 + i).ToString());
                text = Set(text, Brown, "speed", "7.5");
                text = Set(text, Brown, "avoid_fire", "true");
                text = Set(text, Brown, "attack_player_objects", "false");
                text = Set(text, Brown, "faction", "Boss");
                text = Set(text, Brown, "taming_time", "900");
                text = Set(text, Brown, "spawn_chance", "33");
                text = Set(text, Brown, "biome", "Mountain");
                // Replaces the bear's drops line with the honey cake block.
                return Set(text, Brown, "drops", HoneyCakeDrop);
            }, () =>
            {
                // Waits until every creature shows its own health before the other checks run.
                Assert.True(Game.WaitFor(() => all.Select((c, i) => c.Prefab.GetComponent<Humanoid>().m_health == 500 + i).All(x => x)), "health");
                Assert.Equal(7.5f, character.m_speed);
                Assert.True(ai.m_avoidFire);
                Assert.False(ai.m_attackPlayerObjects);
                Assert.Equal(Character.Faction.Boss, character.m_faction);
                Assert.Equal(900f, bear.Prefab.GetComponent<Tameable>().m_tamingTime);
                Assert.Equal(33f, bear.SpawnChance);
                Assert.Equal(Heightmap.Biome.Mountain, bear.Biome);
                // The file's drops replace the bear's existing drops instead of being added to
                // them.
                var drop = Assert.Single(drops.m_drops);
                Assert.Equal(("wb_honeycake", 2, 3, 0.5f), (drop.m_prefab.name, drop.m_amountMin, drop.m_amountMax, drop.m_chance));
            });
        }
        finally
        {
            // drops: {} leaves a creature's drops alone, so the restored file does not take the added drop away.
            drops.m_drops.Clear();
            drops.m_drops.AddRange(oldDrops);
        }
    }

    [Fact]
    public void CreaturesFileReadsBackEveryWrittenField()
    {
        Game.Ensure();
        // Private method reached by reflection; it builds a CreatureConfig from a registered
        // creature.
        var extract = typeof(Registration.Creature).GetMethod("ExtractCreatureConfig", BindingFlags.NonPublic | BindingFlags.Static)!;
        var drops = Registration.Creature.BrownBear.Prefab.GetComponent<CharacterDrop>();
        var oldDrops = drops.m_drops.ToList();
        try
        {
            // A drop with no amount or chance gets one of each at a chance of 1.
            Edit("Creatures.yml", text => Set(text, Brown, "drops", HoneyCakeDrop + "\n    wb_sockeye_roe: {}"), () =>
            {
                // Waits for the edited file to be applied before RefreshConfigsFromPrefabs
                // rewrites the file.
                Assert.True(Game.WaitFor(() => drops.m_drops.Any(d => d.m_prefab.name == "wb_honeycake")));
                // Writes the file again from what was read, both drops included.
                Registration.Creature.RefreshConfigsFromPrefabs();
                // The strict parse fails on any written key that CreatureConfig does not map.
                var file = Strict.Deserialize<Dictionary<string, CreatureConfig>>(File.ReadAllText(Game.Yaml("Creatures.yml")));
                foreach (var creature in Creatures())
                {
                    // Each property is compared as text, via Show, between the config built from
                    // the prefab and the one read back from the file.
                    var registered = (CreatureConfig)extract.Invoke(null, new object[] { creature });
                    var written = file[creature.Prefab.name];
                    foreach (var property in typeof(CreatureConfig).GetProperties())
                    {
                        // drops: {} leaves the drops alone.
                        if (property.Name == "Drops" && written.Drops.Count == 0) continue;
                        string before = Show(property.GetValue(registered)), after = Show(property.GetValue(written));
                        // An unset number is written as 0.
                        Assert.True(before == after || before == "" && after == "0", $"{creature.Prefab.name}.{property.Name}: {before} read back as {after}");
                    }
                }
            });
        }
        finally
        {
            drops.m_drops.Clear();
            drops.m_drops.AddRange(oldDrops);
        }
    }

    [Fact]
    public void BrokenFileIsLoggedAndKeptOnReloadAndFinalize()
    {
        Game.Ensure();
        // An unclosed flow sequence, so every holder fails to parse this text.
        const string broken = "wb_bear_brown_wild:\n  health: [1, 2\n";
        var cases = new (string File, string ReloadError, string FinalizeError, Func<object> Entry, Action Finalize)[]
        {
            ("Creatures.yml", "Error loading creature config", "[Creature.yml] YAML PARSE ERROR", () => YAML.Creature.GetConfig(Brown), Registration.Creature.RefreshConfigsFromPrefabs),
            ("Attacks.yml", "[Attacks.yml] YAML PARSE ERROR", null, () => YAML.Attack.GetConfig("wb_bear_brown_bite_left"), YAML.Attack.FinalizeAndSave),
            ("Items.yml", "[Items.yml] YAML PARSE ERROR", null, () => WildBearsPlugin.ItemYaml.GetConfig("wb_honeycake"), WildBearsPlugin.ItemYaml.FinalizeAndSave),
            ("Pieces.yml", "[Pieces.yml] YAML PARSE ERROR", null, () => YAML.Piece.GetConfig("wb_pond_plant"), YAML.Piece.FinalizeAndSave),
            ("Inventory.yml", "[Inventory.yml] YAML PARSE ERROR", null, () => YAML.Inventory.GetConfig(Brown), YAML.Inventory.FinalizeAndSave),
            ("Saddles.yml", "[Saddles.yml] YAML PARSE ERROR", null, () => YAML.Saddle.GetConfig(Brown), YAML.Saddle.FinalizeAndSave),
        };
        foreach (var c in cases)
        {
            // The entry held before the break, compared by reference at the end.
            var entry = c.Entry();
            int mark = Game.Log.Length;
            // Counts an error only in the part of the log written after the mark.
            int Logged(string error) => Regex.Matches(Game.Log.Substring(mark), Regex.Escape(error)).Count;
            Edit(c.File, _ => broken, () =>
            {
                Assert.True(Game.WaitFor(() => Logged(c.ReloadError) > 0), c.File + " reload");
                // For Creatures.yml, finalizing logs a different message than reloading; the other
                // files repeat the reload message.
                int logged = Logged(c.FinalizeError ?? c.ReloadError);
                c.Finalize();
                // Finalizing a broken file logs the error exactly once more.
                Assert.Equal(logged + 1, Logged(c.FinalizeError ?? c.ReloadError));
                // The old entry stays in use, and the broken text is not overwritten.
                Assert.Same(entry, c.Entry());
                Assert.Equal(broken, File.ReadAllText(Game.Yaml(c.File)));
            });
        }
    }

    [Fact]
    public void AttacksFileHoldsEveryAttackAndItsDamageReachesTheItem()
    {
        Game.Ensure();
        // Every registered attack item must have an entry.
        AssertHolds<AttackStats>("Attacks.yml", Values<ItemManager.Item>(typeof(Registration.Attack)).Select(i => i.Prefab.name));
        var shared = ObjectDB.instance.GetItemPrefab("wb_bear_brown_bite_left").GetComponent<ItemDrop>().m_itemData.m_shared;
        float slash = shared.m_damages.m_slash;
        Edit("Attacks.yml", text => Set(text, "wb_bear_brown_bite_left", "slash", "42"),
            () => Assert.True(Game.WaitFor(() => shared.m_damages.m_slash == 42f)));
        // Once the original text is reloaded, the damage is back.
        Assert.Equal(slash, shared.m_damages.m_slash);
    }

    [Fact]
    public void ItemsFileHoldsEveryItemAndItsNameAndRecipeReachTheGame()
    {
        Game.Ensure();
        AssertHolds<ItemConfig>("Items.yml", Values<ItemManager.Item>(typeof(Registration.Item)).Select(i => i.Prefab.name));
        var cake = Registration.Item.HoneyCake;
        string name = Localization.instance.Localize("$item_wb_honeycake");
        // Honey amount in the honey cake's recipe, or null while there is no such recipe or
        // ingredient.
        int? Honey() => ObjectDB.instance.m_recipes.FirstOrDefault(r => r.m_item == cake.Prefab.GetComponent<ItemDrop>())
            ?.m_resources.FirstOrDefault(r => r.m_resItem.name == "Honey")?.m_amount;
        try
        {
            Edit("Items.yml", text => Set(Set(text, "wb_honeycake", "name", "Bee Cake"), "wb_honeycake", "Honey", "7"), () =>
            {
                Assert.True(Game.WaitFor(() => Honey() == 7));
                Assert.Equal("Bee Cake", Localization.instance.Localize("$item_wb_honeycake"));
            });
            // The restored file gives the recipe back its honey amount of 5.
            Assert.Equal(5, Honey());
        }
        finally
        {
            // The file holds the token, so restoring it keeps the English text given.
            cake.Name.English(name);
        }
    }

    [Fact]
    public void PiecesFileHoldsEveryPieceAndItsCostAndCategoryReachTheHammer()
    {
        Game.Ensure();
        AssertHolds<PieceConfig>("Pieces.yml", Values<PieceManager.BuildPiece>(typeof(Registration.Piece)).Select(p => p.Prefab.name));
        var prefab = Registration.Piece.Pond.Prefab;
        var piece = prefab.GetComponent<global::Piece>();
        var table = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        // The categories are copied so the hammer table can be reset afterwards.
        var categories = table.m_categories.ToList();
        try
        {
            Edit("Pieces.yml", text => Set(Set(text, "wb_pond_plant", "Wood", "3"), "wb_pond_plant", "category", "Furniture"), () =>
            {
                // The wood cost and the category are waited for together because both come from
                // one reload.
                Assert.True(Game.WaitFor(() => piece.m_resources.FirstOrDefault()?.m_amount == 3 && piece.m_category == global::Piece.PieceCategory.Furniture));
                Assert.Contains(prefab, table.m_pieces);
                Assert.Contains(global::Piece.PieceCategory.Furniture, table.m_categories);
            });
            // The restored file puts back the piece's own cost and category; only the hammer's
            // category list is reset by hand below.
            Assert.Equal((10, global::Piece.PieceCategory.Misc), (piece.m_resources.Single().m_amount, piece.m_category));
        }
        finally
        {
            table.m_categories.Clear();
            table.m_categories.AddRange(categories);
        }
    }

    [Fact]
    public void InventoryFileHoldsEveryAdultBearAndItsSizeReachesANewBear()
    {
        Game.Ensure();
        // Adult bears only: names starting with wb_bear_ but not wb_bear_cub_.
        AssertHolds<InventoryConfig>("Inventory.yml", Creatures().Select(c => c.Prefab.name).Where(n => !n.StartsWith("wb_bear_cub_") && n.StartsWith("wb_bear_")));
        Edit("Inventory.yml", text => Set(Set(text, Brown, "width", "5"), Brown, "height", "2"), () =>
        {
            // Waits on the loaded config, since only a bear spawned afterwards picks up the new
            // size.
            Assert.True(Game.WaitFor(() => YAML.Inventory.GetConfig(Brown)?.Height == 2));
            var bear = Spawn();
            try
            {
                // The spawned bear's Container, found among its children, holds the inventory
                // built from the config.
                var inventory = bear.GetComponentInChildren<Container>().GetInventory();
                Assert.Equal((5, 2), (inventory.GetWidth(), inventory.GetHeight()));
            }
            finally { ZNetScene.instance.Destroy(bear); }
        });
    }

    [Fact]
    public void SaddlesFileHoldsEveryRegisteredBearAndItsRidingAnimationReachesTheRider()
    {
        Game.Ensure();
        // Only the five wild bears listed here are checked for saddle entries.
        AssertHolds<SaddleConfig>("Saddles.yml", new[] { "brown", "black", "white", "red", "cosmic" }.Select(b => $"wb_bear_{b}_wild"));
        Edit("Saddles.yml", text => Set(text, Brown, "riding_animation", "wb_test_ride"), () =>
        {
            Assert.True(Game.WaitFor(() => YAML.Saddle.GetConfig(Brown)?.RidingAnimation == "wb_test_ride"));
            var bear = Spawn();
            // The player's attach animation is saved so it can be put back after riding.
            string animation = Game.Player.m_attachAnimation;
            try
            {
                var saddle = bear.GetComponentInChildren<Sadle>();
                // Interacting mounts the player, which sets the animation from the saddle config.
                Assert.True(saddle.Interact(Game.Player, false, false));
                Assert.Equal("wb_test_ride", Game.Player.m_attachAnimation);
                // Dismounts the player before the bear is destroyed.
                saddle.OnUseStop(Game.Player);
            }
            finally
            {
                Game.Player.m_attachAnimation = animation;
                ZNetScene.instance.Destroy(bear);
            }
        });
    }

    [Fact]
    public void FinalizeKeepsTheFilesEntriesAndAddsTheRegisteredOnesItLacks()
    {
        Game.Ensure();
        var cases = new (string File, string Edited, string Key, string Value, string Deleted, Action Finalize)[]
        {
            ("Creatures.yml", Brown, "speed", "7.5", "wb_bear_panda_wild", YAML.Creature.FinalizeAndSave),
            ("Attacks.yml", "wb_bear_brown_bite_left", "knockback", "77", "wb_bear_brown_bite_right", YAML.Attack.FinalizeAndSave),
            ("Items.yml", "wb_honeycake", "weight", "7", "wb_pusheen", WildBearsPlugin.ItemYaml.FinalizeAndSave),
            ("Pieces.yml", "wb_pond_plant", "health", "77", "wb_trap", YAML.Piece.FinalizeAndSave),
            ("Inventory.yml", Brown, "width", "7", "wb_bear_panda_wild", YAML.Inventory.FinalizeAndSave),
            ("Saddles.yml", Brown, "layer", "Bear_Test", "wb_bear_black_wild", YAML.Saddle.FinalizeAndSave),
        };
        foreach (var c in cases)
        {
            string path = Game.Yaml(c.File), original = File.ReadAllText(path), merged;
            // The watcher waits, as at the start, where the holders finalize before it runs.
            lock (ReloadLock)
            {
                // Edits one key and deletes another entry while the lock is held, so the watcher
                // cannot reload the edit before Finalize merges it.
                File.WriteAllText(path, Remove(Set(original, c.Edited, c.Key, c.Value), c.Deleted));
                // Finalize keeps the edited value, adds back the deleted registered entry and
                // writes the result.
                c.Finalize();
                merged = File.ReadAllText(path);
            }
            // Waits for the merged text, then for the original, so the next case starts from a
            // settled file.
            WaitApplied(c.File, merged);
            File.WriteAllText(path, original);
            WaitApplied(c.File, original);
            // Scalars deserialized to object come back as strings, so they compare directly with
            // c.Value.
            var file = Strict.Deserialize<Dictionary<string, Dictionary<string, object>>>(merged);
            Assert.Equal(c.Value, file[c.Edited][c.Key]);
            Assert.True(file.ContainsKey(c.Deleted), c.File + " lacks " + c.Deleted);
        }
    }

    private static IEnumerable<CreatureManager.Creature> Creatures() => Values<CreatureManager.Creature>(typeof(Registration.Creature));

    /// <summary>
    /// Public static properties of the given type on a registration class, each one a registered
    /// object.
    /// </summary>
    private static IEnumerable<T> Values<T>(Type holder) =>
        holder.GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(T)).Select(p => (T)p.GetValue(null));

    private static void AssertHolds<T>(string fileName, IEnumerable<string> names)
    {
        // The strict parse also fails the test if any entry has keys that T does not map.
        var file = Strict.Deserialize<Dictionary<string, T>>(File.ReadAllText(Game.Yaml(fileName)));
        Assert.All(names, name => Assert.Contains(name, file.Keys));
    }

    /// <summary>
    /// Places a new brown bear at the origin; callers destroy it.
    /// </summary>
    private static GameObject Spawn() => UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab(Brown), Vector3.zero, Quaternion.identity);

    /// <summary>
    /// Writes the changed file, runs the checks, then writes the file back and waits until the watcher applied it.
    /// </summary>
    private static void Edit(string fileName, Func<string, string> change, Action check)
    {
        string path = Game.Yaml(fileName), original = File.ReadAllText(path);
        try
        {
            File.WriteAllText(path, change(original));
            check();
        }
        finally
        {
            // The write-back runs even when a check fails, and the wait keeps the next step from
            // starting in the middle of a reload.
            File.WriteAllText(path, original);
            WaitApplied(fileName, original);
        }
    }

    /// <summary>
    /// The watcher's private lock, read by reflection; holding it stops reloads.
    /// </summary>
    private static readonly object ReloadLock = ReloadField("ReloadLock");

    private static object ReloadField(string name) =>
        typeof(YAML.Utils.Reload).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);

    /// <summary>
    /// The watcher notes a file's text before it reloads it under its lock: once noted, taking the lock waits out the reload.
    /// </summary>
    private static void WaitApplied(string fileName, string text)
    {
        // The last text the watcher noted for each file. Reading it under the lock means that,
        // once it matches, the reload of that text has finished.
        var lastText = (Dictionary<string, string>)ReloadField("LastText");
        Assert.True(Game.WaitFor(() => { lock (ReloadLock) return lastText[fileName] == text; }), fileName + " not reloaded");
    }

    /// <summary>
    /// Sets a key's value within one top-level entry of a YAML file.
    /// </summary>
    private static string Set(string text, string entry, string key, string value)
    {
        var lines = text.Split('\n');
        // If the entry is missing, FindIndex gives -1 and i++ makes it 0, so i > 0 skips the loop
        // and the method throws.
        int i = Array.FindIndex(lines, l => l.TrimEnd('\r') == entry + ":");
        // Scans only the entry's indented lines and stops at the next top-level key.
        for (i++; i > 0 && i < lines.Length && !Regex.IsMatch(lines[i], @"^\w"); i++)
        {
            // The first nested line starting with the key wins, whatever its depth.
            if (lines[i].TrimStart().StartsWith(key + ":"))
            {
                // Keeps the indentation but replaces the rest of the line, trailing comment
                // included: "  health: 300 # Default: 300 | ..." set to 500 becomes "  health:
                // 500".
                lines[i] = lines[i].Substring(0, lines[i].IndexOf(key + ":")) + key + ": " + value;
                return string.Join("\n", lines);
            }
        }
        throw new InvalidOperationException($"{entry}.{key} not found");
    }

    /// <summary>
    /// Takes a top-level entry out of a YAML file.
    /// </summary>
    private static string Remove(string text, string entry)
    {
        var lines = text.Split('\n').ToList();
        int start = lines.FindIndex(l => l.TrimEnd('\r') == entry + ":");
        // The entry runs to the next top-level line, or to the end of the file when it is the last
        // one.
        int end = lines.FindIndex(start + 1, l => Regex.IsMatch(l, @"^\w"));
        lines.RemoveRange(start, (end < 0 ? lines.Count : end) - start);
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Turns a config value into text that can be compared. Null becomes empty, ranges become
    /// min-max, drops become amount@chance, and maps and lists are comma-joined. Strings are
    /// excluded from the list case so they are not split into characters, and numbers use invariant
    /// culture, so 0.5 stays 0.5.
    /// </summary>
    private static string Show(object value) => value switch
    {
        null => "",
        RangeConfig r => $"{Show(r.Min)}-{Show(r.Max)}",
        DropConfig d => $"{Show(d.Amount)}@{Show(d.DropChance)}",
        IDictionary d => string.Join(",", d.Keys.Cast<object>().Select(k => $"{k}={Show(d[k])}")),
        IEnumerable e and not string => string.Join(",", e.Cast<object>().Select(Show)),
        _ => Convert.ToString(value, CultureInfo.InvariantCulture)
    };
}
