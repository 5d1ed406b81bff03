using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using WildBears.Core.MountController;
using WildBears.Registration;
using Xunit;
using Object = UnityEngine.Object;

namespace WildBears.Tests;

public class GameplayTests
{
    private const string Brown = "wb_bear_brown_wild";
    private const string Bite = "wb_bear_brown_bite_left";
    /// <summary>
    /// Private static field of Stamina, read by reflection; it is not tied to any bear, so the
    /// attack tests save it and set it back in finally.
    /// </summary>
    private static readonly FieldInfo LastAttack = typeof(Stamina).GetField("s_lastAttackTime", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// Clones the registered prefab at x = 5 and the given height; the player stands at y = 0, so y
    /// = -1.5 puts the bear 1.5 m below the player.
    /// </summary>
    private static GameObject Spawn(string prefab, float y = 0f) =>
        Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), new Vector3(5f, y, 0f), Quaternion.identity);

    private static void Destroy(params GameObject[] objects)
    {
        // `if (go)` uses the Unity null rule, so null entries (such as a `second` never created)
        // and objects already destroyed are skipped.
        foreach (GameObject go in objects) if (go) ZNetScene.instance.Destroy(go);
    }

    // Replaces the first `from` after the entry `key:` of a YAML file's text.
    private static string Edit(string text, string key, string from, string to)
    {
        // The search is for a newline followed by `key:`, so the key must open a line after the
        // first; the match is the first `from` anywhere after that point, which may lie in a later
        // entry if the key's own block lacks it. A missing key or `from` gives -1, and the search
        // or the slicing throws, failing the test.
        int at = text.IndexOf(from, text.IndexOf("\n" + key + ":", StringComparison.Ordinal), StringComparison.Ordinal);
        return text[..at] + to + text[(at + from.Length)..];
    }

    // Saves an edited YAML file, waits until it is applied, runs the body, then restores the file and waits again.
    private static void WithYaml(string file, Func<string, string> edit, Func<bool> applied, Func<bool> restored, Action body)
    {
        // The original text is read before anything is written, so the finally block can put it
        // back even when the edit, the wait or the body fails.
        string path = Game.Yaml(file), original = File.ReadAllText(path);
        try
        {
            File.WriteAllText(path, edit(original));
            Assert.True(Game.WaitFor(applied), file + " edit not applied");
            body();
        }
        finally
        {
            // `restored` should check a value the edit changed; a predicate already true in the
            // edited state would pass before the watcher reloads the original.
            File.WriteAllText(path, original);
            Assert.True(Game.WaitFor(restored), file + " not restored");
        }
    }

    // Seats the local player on the saddle for the body, then dismounts as the game does.
    private static void Ride(Sadle sadle, Action body)
    {
        // While riding, the player's attach animation reads wb_riding (see the registered-bear
        // test), so the value from before is put back after dismounting.
        string animation = Game.Player.m_attachAnimation;
        try
        {
            // Interact returns whether the player got seated; a refused mount fails here, before
            // the body runs.
            Assert.True(sadle.Interact(Game.Player, false, false));
            body();
        }
        finally
        {
            Game.Player.StopDoodadControl();
            Game.Player.m_attachAnimation = animation;
        }
    }

    [Fact]
    public void AdultBearGetsA3x1ContainerCubNoneAndASavedSizeWins()
    {
        Game.Ensure();
        GameObject bear = Spawn(Brown), cub = Spawn("wb_bear_cub_brown_wild");
        var zdo = new ZDO();
        zdo.Set("InventoryWidth", 5);
        zdo.Set("InventoryHeight", 2);
        // Set after the first two spawns, so only `saved` starts from this ZDO, whose stored 5x2
        // size must win over the 3x1 the plain adult gets.
        ZNetView.m_initZDO = zdo;
        GameObject saved = Spawn(Brown);
        try
        {
            Inventory inventory = bear.GetComponentInChildren<Container>().GetInventory();
            Assert.Equal((3, 1), (inventory.GetWidth(), inventory.GetHeight()));
            Assert.Null(cub.GetComponentInChildren<Container>());
            inventory = saved.GetComponentInChildren<Container>().GetInventory();
            Assert.Equal((5, 2), (inventory.GetWidth(), inventory.GetHeight()));
        }
        finally
        {
            ZNetView.m_initZDO = null;
            Destroy(bear, cub, saved);
        }
    }

    [Fact]
    public void InventoryKeyAndUseOpensOnlyATamedBearsContainerWithHoverLine()
    {
        Game.Ensure();
        GameObject bear = Spawn(Brown);
        var tameable = bear.GetComponent<Tameable>();
        var container = bear.GetComponentInChildren<Container>();
        KeyCode key = Config.InventoryKey.Value.MainKey;
        try
        {
            Assert.Equal(KeyCode.LeftAlt, key);
            // ZInput.s_heldKeys is static: the key counts as held until it is removed, which the
            // finally block always does.
            ZInput.s_heldKeys.Add(key);
            tameable.Interact(Game.Player, false, false); // wild: the normal use
            // m_petCount counts the plain use; it reaches 2 below and must stay at 2 when the held
            // key opens the tamed bear's container, so that path replaces petting rather than
            // adding to it.
            Assert.Equal(1, tameable.m_petCount);
            Assert.False(container.IsInUse());
            Assert.DoesNotContain("Open Inventory", tameable.GetHoverText());

            bear.GetComponent<Character>().SetTamed(true);
            ZInput.s_heldKeys.Remove(key);
            tameable.Interact(Game.Player, false, false); // tamed, no key: the normal use
            Assert.Equal(2, tameable.m_petCount);
            Assert.False(container.IsInUse());

            ZInput.s_heldKeys.Add(key);
            tameable.Interact(Game.Player, false, false);
            Assert.True(container.IsInUse());
            Assert.Equal(2, tameable.m_petCount);
            Assert.Contains("Open Inventory", tameable.GetHoverText());
        }
        finally
        {
            ZInput.s_heldKeys.Remove(key);
            Destroy(bear);
        }
    }

    // Kills a tamed brown bear carrying 3 Honey; returns what it left in the world (removed again).
    private static List<string> KillLoadedBear()
    {
        GameObject bear = Spawn(Brown);
        var character = bear.GetComponent<Character>();
        character.SetTamed(true);
        Assert.NotNull(bear.GetComponentInChildren<Container>().GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("Honey"), 3));
        // Items already in ItemDrop.s_instances are set aside, so only what OnDeath drops is
        // counted; names keep the (Clone) suffix Instantiate adds, giving entries such as
        // Honey(Clone) x3. The drops and the bear are destroyed so they do not appear in the next
        // call's difference.
        var before = ItemDrop.s_instances.ToList();
        character.OnDeath();
        var dropped = ItemDrop.s_instances.Except(before).ToList();
        var result = dropped.Select(d => $"{d.name} x{d.m_itemData.m_stack}").ToList();
        Destroy(dropped.Select(d => d.gameObject).Append(bear).ToArray());
        return result;
    }

    [Fact]
    public void BearInventoryDropsOnDeathUnlessRespawnKeepsIt()
    {
        Game.Ensure();
        var config = YAML.Creature.GetConfig(Brown);
        // The default file: respawn off with respawn_save_inventory on (the mended skip).
        Assert.True(config.RespawnEnabled == false && config.RespawnSaveInventory == true);
        // With respawn off, the 3 Honey drop on death as a single stack.
        Assert.Equal(new[] { "Honey(Clone) x3" }, KillLoadedBear());

        // Only the brown bear's entry is switched on; with respawn enabled and save-inventory
        // still on, the dead bear leaves nothing behind.
        WithYaml("Creatures.yml", t => Edit(t, Brown, "respawn_enabled: false", "respawn_enabled: true "),
            () => YAML.Creature.GetConfig(Brown)?.RespawnEnabled == true,
            () => YAML.Creature.GetConfig(Brown)?.RespawnEnabled == false,
            () => Assert.Empty(KillLoadedBear()));
    }

    [Fact]
    public void MountedJumpSpendsSaddleStaminaAndIsRefusedBelowCost()
    {
        Game.Ensure();
        GameObject bear = Spawn(Brown);
        var sadle = bear.GetComponent<Sadle>();
        var character = bear.GetComponent<Character>();
        // Example with a cost of 10: 50 falls to 40 and m_jumpCount to 1; then 9 stamina, one
        // below the cost, refuses the jump, leaving the count at 1 and all 9 unspent.
        float cost = Config.JumpStaminaCost.Value;
        try
        {
            Assert.NotNull(bear.GetComponent<Stamina>());
            sadle.SetStamina(50f);
            character.Jump();
            Assert.Equal((1, 50f - cost), (character.m_jumpCount, sadle.GetStamina()));
            sadle.SetStamina(cost - 1f);
            character.Jump();
            Assert.Equal((1, cost - 1f), (character.m_jumpCount, sadle.GetStamina()));
        }
        finally
        {
            Destroy(bear);
        }
    }

    [Fact]
    public void MountedAttackSpendsStaminaKeepsCooldownAndUsesPerAttackValues()
    {
        Game.Ensure();
        GameObject bear = Spawn(Brown);
        var sadle = bear.GetComponent<Sadle>();
        var humanoid = bear.GetComponent<Humanoid>();
        float cost = Config.AttackStaminaCost.Value, cooldown = Config.AttackCooldown.Value;
        object lastAttack = LastAttack.GetValue(null);
        try
        {
            sadle.SetStamina(50f);
            // A fixed clock makes the steps exact: an attack at 1000, a refusal at 1000 +
            // cooldown/2, then at 1000 + 1.5 cooldown, past the cooldown, only the stamina of cost
            // - 1 refuses it and the attack count stays 1.
            Time.time = 1000f;
            Assert.True(humanoid.StartAttack(null, false));
            Assert.Equal((1, 50f - cost), (humanoid.m_attackCount, sadle.GetStamina()));
            Time.time += cooldown / 2f;
            Assert.False(humanoid.StartAttack(null, false)); // within the cooldown
            Time.time += cooldown;
            sadle.SetStamina(cost - 1f);
            Assert.False(humanoid.StartAttack(null, false)); // too little stamina
            Assert.Equal((1, cost - 1f), (humanoid.m_attackCount, sadle.GetStamina()));

            // With per-attack values on, the cost and cooldown follow the Attacks.yml entry of the
            // weapon's drop prefab, so the weapon is given the bite item whose stamina the edit
            // raises from 0 to 30 and cooldown from 0 to 5.
            Config.UsePerAttackValues.Value = true;
            humanoid.m_currentWeapon = new ItemDrop.ItemData { m_dropPrefab = ObjectDB.instance.GetItemPrefab(Bite) };
            // The leading newline and two-space indent match only a line that starts with that
            // indented key, not a key that merely ends in stamina or cooldown.
            WithYaml("Attacks.yml", t => Edit(Edit(t, Bite, "\n  stamina: 0", "\n  stamina: 30"), Bite, "\n  cooldown: 0", "\n  cooldown: 5"),
                () => YAML.Attack.GetAttackCooldown(Bite) == 5f && YAML.Attack.GetAttackStaminaCost(Bite) == 30f,
                () => YAML.Attack.GetAttackCooldown(Bite) == 0f,
                () =>
                {
                    sadle.SetStamina(50f);
                    // Ten seconds on is past the bite's 5 s cooldown; 50 - 30 leaves 20, and two
                    // seconds after that attack the bite's own 5 s still refuses the next one.
                    Time.time += 10f;
                    Assert.True(humanoid.StartAttack(null, false));
                    Assert.Equal(20f, sadle.GetStamina());
                    Time.time += 2f; // past the global cooldown, within the attack's own
                    Assert.False(humanoid.StartAttack(null, false));
                });
        }
        finally
        {
            Config.UsePerAttackValues.Value = false;
            Time.time = 0f;
            LastAttack.SetValue(null, lastAttack);
            Destroy(bear);
        }
    }

    [Fact]
    public void RiderAttackSpendsTheMountsStaminaWithCooldown()
    {
        Game.Ensure();
        GameObject bear = Spawn(Brown);
        var sadle = bear.GetComponent<Sadle>();
        Player player = Game.Player;
        float cost = Config.AttackStaminaCost.Value, cooldown = Config.AttackCooldown.Value;
        object lastAttack = LastAttack.GetValue(null);
        try
        {
            Ride(sadle, () =>
            {
                sadle.SetStamina(50f);
                Time.time = 2000f;
                // While riding, the player's own StartAttack is charged to the saddle's stamina,
                // with the same cost and cooldown steps as the mounted bear's attack.
                Assert.True(player.StartAttack(null, false));
                Assert.Equal(50f - cost, sadle.GetStamina());
                Time.time += cooldown / 2f;
                Assert.False(player.StartAttack(null, false));
                Time.time += cooldown;
                sadle.SetStamina(cost - 1f);
                Assert.False(player.StartAttack(null, false));
                Assert.Equal(cost - 1f, sadle.GetStamina());
            });
        }
        finally
        {
            Time.time = 0f;
            LastAttack.SetValue(null, lastAttack);
            Destroy(bear);
        }
    }

    [Fact]
    public void PlayerMoreThan1_5mAboveTheBearCannotMount()
    {
        Game.Ensure();
        // The bears stand 1.6 and 1.5 below the player at y = 0: 1.6 is refused and exactly 1.5 is
        // allowed, so only a drop strictly over 1.5 blocks the mount.
        GameObject high = Spawn(Brown, -1.6f), low = Spawn(Brown, -1.5f);
        try
        {
            Assert.Equal(0f, Game.Player.transform.position.y);
            Assert.False(high.GetComponent<Sadle>().Interact(Game.Player, false, false));
            // A refused mount leaves no doodad controller on the player, shows the message and
            // makes the bear play ClawAttackCombo.
            Assert.Null(Game.Player.m_doodadController);
            Assert.Equal("You can't mount from on top! Get down first!", MessageHud.instance.m_lastMessage);
            Assert.Contains("ClawAttackCombo", high.GetComponentInChildren<Animator>().m_triggers);
            Ride(low.GetComponent<Sadle>(), () => Assert.True(Game.Player.IsRiding()));
        }
        finally
        {
            Destroy(high, low);
        }
    }

    [Fact]
    public void ConsoleAddsAndRemovesBearsWithUsageLines()
    {
        Game.Ensure();
        // Counts live characters whose object name starts with wb_, the prefix of the plug-in's
        // prefabs used here.
        static int Bears() => Character.GetAllCharacters().Count(c => c.gameObject.name.StartsWith("wb_"));
        int before = Bears();
        try
        {
            Assert.Equal(new[] { "Spawned 2 bear creatures" }, Game.Run("wb.add bear"));
            Assert.Equal(before + 2, Bears());
            Assert.Equal(new[] { "Removed 2 bear creatures" }, Game.Run("wb.remove bear"));
            Assert.Equal(before, Bears());
            Assert.Equal(new[] { "Spawned 2 creatures" }, Game.Run("wb.add all"));
            // wb.remove all removes every wb_ creature, including any alive before the test, so
            // the count is before + 2 and none remain.
            Assert.Equal(new[] { $"Removed {before + 2} WildBears creatures" }, Game.Run("wb.remove all"));
            Assert.Equal(0, Bears());
            // The unknown type is echoed lower-cased: Wolf is reported as wolf.
            Assert.Equal(new[] { "Unknown type: wolf", "Types: bear, all" }, Game.Run("wb.add Wolf"));
            Assert.Equal(new[] { "Unknown type: wolf", "Types: bear, all" }, Game.Run("wb.remove wolf"));
            Assert.Equal(new[] { "Usage: wb.add <type|all>", "Types: bear, all" }, Game.Run("wb.add"));
            Assert.Equal(new[] { "Usage: wb.remove <type|all>", "Types: bear, all" }, Game.Run("wb.remove"));
        }
        finally
        {
            // Clears bears left behind when an assertion failed midway.
            Game.Run("wb.remove bear");
        }
    }

    [Fact]
    public void RidingARegisteredBearSetsItsAnimationAndCombatLayer()
    {
        Game.Ensure();
        GameObject brown = Spawn(Brown), panda = Spawn("wb_bear_panda_wild");
        Animator brownAnimator = brown.GetComponentInChildren<Animator>(), pandaAnimator = panda.GetComponentInChildren<Animator>();
        foreach (Animator animator in new[] { brownAnimator, pandaAnimator })
        {
            // Two named layers are added and layer 1 given full weight; riding the brown bear must
            // swap the weight to layer 2 and dismounting swap it back, while the panda keeps its
            // default attach animation and its weights.
            animator.m_layerNames.AddRange(new[] { "Bear", "Bear_Combat" });
            animator.SetLayerWeight(1, 1f);
        }
        string pandaDefault = panda.GetComponent<Sadle>().m_attachAnimation;
        try
        {
            Ride(brown.GetComponent<Sadle>(), () =>
            {
                Assert.Equal("wb_riding", Game.Player.m_attachAnimation);
                Assert.Equal((0f, 1f), (brownAnimator.GetLayerWeight(1), brownAnimator.GetLayerWeight(2)));
            });
            Assert.Equal((1f, 0f), (brownAnimator.GetLayerWeight(1), brownAnimator.GetLayerWeight(2)));
            Ride(panda.GetComponent<Sadle>(), () =>
            {
                Assert.Equal(pandaDefault, Game.Player.m_attachAnimation);
                Assert.Equal((1f, 0f), (pandaAnimator.GetLayerWeight(1), pandaAnimator.GetLayerWeight(2)));
            });
        }
        finally
        {
            Destroy(brown, panda);
        }
    }

    [Fact]
    public void RegisteredContentReachesTheStartedGame()
    {
        Game.Ensure();
        // Assert.Single fails on a second honeycake recipe as well as on none, so the recipe must
        // be registered exactly once; its resources must also keep this order.
        Recipe recipe = Assert.Single(ObjectDB.instance.m_recipes, r => r.m_item != null && r.m_item.name == "wb_honeycake");
        Assert.Equal("piece_workbench", recipe.m_craftingStation.name);
        Assert.Equal(new[] { "Honey 5", "Raspberry 5", "Blueberries 5" }, recipe.m_resources.Select(r => $"{r.m_resItem.name} {r.m_amount}"));
        Assert.Contains(ZNetScene.instance.GetPrefab("Neck").GetComponent<CharacterDrop>().m_drops, d => d.m_prefab.name == "wb_sockeye_roe");
        // Spawner names are gathered across every SpawnSystem; the adult brown bear is a world
        // spawn and its cub is not.
        var spawns = SpawnSystem.m_instances.SelectMany(s => s.m_spawnLists).SelectMany(l => l.m_spawners).Select(s => s.m_name).ToList();
        Assert.Contains(Brown, spawns);
        Assert.DoesNotContain("wb_bear_cub_brown_wild", spawns);
        PieceTable hammer = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        Assert.Contains(hammer.m_pieces, p => p.name == "wb_pond_plant");
        Assert.NotNull(ZNetScene.instance.GetPrefab("sfx_wb_bear_alerted"));
    }

    // Drops the entry `key:` (its indented and blank lines) from a YAML file's text.
    private static string Remove(string text, string key) => Regex.Replace(text, $@"(?m)^{key}:\r?\n((?: .*)?\r?\n)*", "");

    [Fact]
    public void GameStartRefreshKeepsEditedValuesAndRefillsMissingEntries()
    {
        Game.Ensure();
        const string Cub = "wb_bear_cub_polar_wild", Right = "wb_bear_brown_bite_right";
        string creaturesPath = Game.Yaml("Creatures.yml"), attacksPath = Game.Yaml("Attacks.yml");
        string creatures = File.ReadAllText(creaturesPath), attacks = File.ReadAllText(attacksPath);
        ObjectDB db = ObjectDB.instance;
        GameObject second = null;
        try
        {
            // Edited values the prefabs do not carry, so a refresh from the prefabs would lose them.
            File.WriteAllText(creaturesPath, Remove(Edit(creatures, Brown, "respawn_cooldown: 600", "respawn_cooldown: 123"), Cub));
            File.WriteAllText(attacksPath, Remove(Edit(attacks, Right, "\n  cooldown: 0", "\n  cooldown: 7"), Bite));
            // The watcher must have loaded both edited files, with the bite entry gone, before the
            // refresh runs, so the refresh starts from the edited state.
            Assert.True(Game.WaitFor(() => YAML.Creature.GetConfig(Brown)?.RespawnCooldown == 123f &&
                                           YAML.Attack.GetAttackCooldown(Right) == 7f && YAML.Attack.GetConfig(Bite) == null));

            // A second ObjectDB acts as a game start whose refresh rewrites both files: the edited
            // values must stay and the removed cub and bite entries must be written back. It takes
            // over ObjectDB.instance, which finally puts back.
            second = new GameObject("_ObjectDB2");
            second.AddComponent<ObjectDB>();
            string newCreatures = File.ReadAllText(creaturesPath), newAttacks = File.ReadAllText(attacksPath);
            Assert.Contains("respawn_cooldown: 123", newCreatures);
            Assert.Contains("\n" + Cub + ":", newCreatures);
            Assert.Contains("cooldown: 7", newAttacks);
            Assert.Contains("\n" + Bite + ":", newAttacks);
        }
        finally
        {
            ObjectDB.instance = db;
            Destroy(second);
            File.WriteAllText(creaturesPath, creatures);
            File.WriteAllText(attacksPath, attacks);
            // Both files were written directly rather than through WithYaml, so this wait is the
            // only check that the restored defaults have been loaded before the next test.
            Assert.True(Game.WaitFor(() => YAML.Creature.GetConfig(Brown)?.RespawnCooldown == 600f && YAML.Attack.GetAttackCooldown(Right) == 0f));
        }
    }
}
