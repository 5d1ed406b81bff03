/*
 * Creates item entries for the bear and serpent attack prefabs from an asset bundle and mirrors
 * each prefab's combat stats into the YAML attack config, keyed by prefab name. RegisterAll builds
 * the items, then extracts and registers their stats, then saves once and calls ReloadAndApply.
 * RefreshConfigsFromPrefabs later rescans ObjectDB for matching prefabs. It fills only the fields
 * that existing YAML entries lack and adds entries for prefabs it does not know. Extracted stats
 * leave Stamina and Cooldown at 0, which the stamina code treats as a request for the global
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WildBears.Core;
using WildBears.YAML;

namespace WildBears.Registration;

public static class Attack
{
    // --- Bear Attacks: 5 types × 5 variants = 25 attacks ---
    
    // Black Bear (wb_bear_black)
    public static ItemManager.Item BlackBearBiteAttackLeft { get; private set; }
    /// <summary>
    /// Each property is assigned once by RegisterBearAttacks or RegisterPondNoodleAttacks and is
    /// null until RegisterAll runs.
    /// </summary>
    public static ItemManager.Item BlackBearBiteAttackRight { get; private set; }
    public static ItemManager.Item BlackBearClawAttackLeft { get; private set; }
    public static ItemManager.Item BlackBearClawAttackRight { get; private set; }
    public static ItemManager.Item BlackBearClawAttackCombo { get; private set; }

    // Brown Bear (wb_bear_brown)
    public static ItemManager.Item BrownBearBiteAttackLeft { get; private set; }
    public static ItemManager.Item BrownBearBiteAttackRight { get; private set; }
    public static ItemManager.Item BrownBearClawAttackLeft { get; private set; }
    public static ItemManager.Item BrownBearClawAttackRight { get; private set; }
    public static ItemManager.Item BrownBearClawAttackCombo { get; private set; }

    // Grizzly Bear (wb_bear_grizzly)
    public static ItemManager.Item GrizzlyBearBiteAttackLeft { get; private set; }
    public static ItemManager.Item GrizzlyBearBiteAttackRight { get; private set; }
    public static ItemManager.Item GrizzlyBearClawAttackLeft { get; private set; }
    public static ItemManager.Item GrizzlyBearClawAttackRight { get; private set; }
    public static ItemManager.Item GrizzlyBearClawAttackCombo { get; private set; }

    // Cosmic Bear (wb_bear_cosmic)
    public static ItemManager.Item CosmicBearBiteAttackLeft { get; private set; }
    public static ItemManager.Item CosmicBearBiteAttackRight { get; private set; }
    public static ItemManager.Item CosmicBearClawAttackLeft { get; private set; }
    public static ItemManager.Item CosmicBearClawAttackRight { get; private set; }
    public static ItemManager.Item CosmicBearClawAttackCombo { get; private set; }

    // Polar Bear (wb_bear_polar)
    public static ItemManager.Item PolarBearBiteAttackLeft { get; private set; }
    public static ItemManager.Item PolarBearBiteAttackRight { get; private set; }
    public static ItemManager.Item PolarBearClawAttackLeft { get; private set; }
    public static ItemManager.Item PolarBearClawAttackRight { get; private set; }
    public static ItemManager.Item PolarBearClawAttackCombo { get; private set; }

    // --- Pond Noodle Serpent Attacks ---
    public static ItemManager.Item PondNoodleBite { get; private set; }
    public static ItemManager.Item PondNoodleAttackTaunt { get; private set; }

    /// <summary>
    /// Order matters: the YAML step reads item.Prefab, so every item must exist first, and the save
    /// at its end must follow all registrations.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
        RegisterBearAttacks(bundleName);
        RegisterPondNoodleAttacks(bundleName);
        RegisterAllAttacksWithYaml();
    }

    /// <summary>
    /// Each call loads the named prefab from the bundle. The names follow
    /// wb_bear_&lt;type&gt;_&lt;attack&gt;, which is also the YAML key and the pattern
    /// RefreshConfigsFromPrefabs filters on, so renaming a prefab changes which config entry it
    /// uses.
    /// </summary>
    private static void RegisterBearAttacks(string bundleName)
    {
        // Black Bear
        BlackBearBiteAttackLeft = new ItemManager.Item(bundleName, "wb_bear_black_bite_left", "assets");
        BlackBearBiteAttackRight = new ItemManager.Item(bundleName, "wb_bear_black_bite_right", "assets");
        BlackBearClawAttackLeft = new ItemManager.Item(bundleName, "wb_bear_black_claw_left", "assets");
        BlackBearClawAttackRight = new ItemManager.Item(bundleName, "wb_bear_black_claw_right", "assets");
        BlackBearClawAttackCombo = new ItemManager.Item(bundleName, "wb_bear_black_claw_combo", "assets");

        // Brown Bear
        BrownBearBiteAttackLeft = new ItemManager.Item(bundleName, "wb_bear_brown_bite_left", "assets");
        BrownBearBiteAttackRight = new ItemManager.Item(bundleName, "wb_bear_brown_bite_right", "assets");
        BrownBearClawAttackLeft = new ItemManager.Item(bundleName, "wb_bear_brown_claw_left", "assets");
        BrownBearClawAttackRight = new ItemManager.Item(bundleName, "wb_bear_brown_claw_right", "assets");
        BrownBearClawAttackCombo = new ItemManager.Item(bundleName, "wb_bear_brown_claw_combo", "assets");

        // Grizzly Bear
        GrizzlyBearBiteAttackLeft = new ItemManager.Item(bundleName, "wb_bear_grizzly_bite_left", "assets");
        GrizzlyBearBiteAttackRight = new ItemManager.Item(bundleName, "wb_bear_grizzly_bite_right", "assets");
        GrizzlyBearClawAttackLeft = new ItemManager.Item(bundleName, "wb_bear_grizzly_claw_left", "assets");
        GrizzlyBearClawAttackRight = new ItemManager.Item(bundleName, "wb_bear_grizzly_claw_right", "assets");
        GrizzlyBearClawAttackCombo = new ItemManager.Item(bundleName, "wb_bear_grizzly_claw_combo", "assets");

        // Cosmic Bear
        CosmicBearBiteAttackLeft = new ItemManager.Item(bundleName, "wb_bear_cosmic_bite_left", "assets");
        CosmicBearBiteAttackRight = new ItemManager.Item(bundleName, "wb_bear_cosmic_bite_right", "assets");
        CosmicBearClawAttackLeft = new ItemManager.Item(bundleName, "wb_bear_cosmic_claw_left", "assets");
        CosmicBearClawAttackRight = new ItemManager.Item(bundleName, "wb_bear_cosmic_claw_right", "assets");
        CosmicBearClawAttackCombo = new ItemManager.Item(bundleName, "wb_bear_cosmic_claw_combo", "assets");

        // Polar Bear
        PolarBearBiteAttackLeft = new ItemManager.Item(bundleName, "wb_bear_polar_bite_left", "assets");
        PolarBearBiteAttackRight = new ItemManager.Item(bundleName, "wb_bear_polar_bite_right", "assets");
        PolarBearClawAttackLeft = new ItemManager.Item(bundleName, "wb_bear_polar_claw_left", "assets");
        PolarBearClawAttackRight = new ItemManager.Item(bundleName, "wb_bear_polar_claw_right", "assets");
        PolarBearClawAttackCombo = new ItemManager.Item(bundleName, "wb_bear_polar_claw_combo", "assets");
    }

    /// <summary>
    /// Both names contain _serpent_, which keeps them inside the refresh filter.
    /// </summary>
    private static void RegisterPondNoodleAttacks(string bundleName)
    {
        PondNoodleBite = new ItemManager.Item(bundleName, "wb_serpent_bite", "assets");
        PondNoodleAttackTaunt = new ItemManager.Item(bundleName, "wb_serpent_taunt", "assets");
    }

    private static void RegisterAllAttacksWithYaml()
    {
        // Every property is listed here. A new attack left out of this call gets no YAML entry at
        // startup, though a later refresh adds one if its name passes the filter and the prefab is
        // in ObjectDB.
        RegisterAttacksWithYaml(
            // Black Bear
            BlackBearBiteAttackLeft, BlackBearBiteAttackRight,
            BlackBearClawAttackLeft, BlackBearClawAttackRight, BlackBearClawAttackCombo,
            
            // Brown Bear
            BrownBearBiteAttackLeft, BrownBearBiteAttackRight,
            BrownBearClawAttackLeft, BrownBearClawAttackRight, BrownBearClawAttackCombo,
            
            // Grizzly Bear
            GrizzlyBearBiteAttackLeft, GrizzlyBearBiteAttackRight,
            GrizzlyBearClawAttackLeft, GrizzlyBearClawAttackRight, GrizzlyBearClawAttackCombo,
            
            // Cosmic Bear
            CosmicBearBiteAttackLeft, CosmicBearBiteAttackRight,
            CosmicBearClawAttackLeft, CosmicBearClawAttackRight, CosmicBearClawAttackCombo,
            
            // Polar Bear
            PolarBearBiteAttackLeft, PolarBearBiteAttackRight,
            PolarBearClawAttackLeft, PolarBearClawAttackRight, PolarBearClawAttackCombo,
            
            // Pond Noodle
            PondNoodleBite, PondNoodleAttackTaunt
        );

        // Saving runs once, after all 27 registrations, and ReloadAndApply follows it.
        YAML.Attack.FinalizeAndSave();
        YAML.Attack.ReloadAndApply();
    }

    private static void RegisterAttacksWithYaml(params ItemManager.Item[] items)
    {
        // A null array or null entries are skipped rather than thrown on.
        if (items == null) return;

        foreach (var item in items)
        {
            if (item == null) continue;
            // Turns off ItemManager's own configurability for the item, leaving the YAML attack
            // config as the place its stats are kept.
            item.Configurable = ItemManager.Configurability.Disabled;
            
            // Extract attack stats from prefab
            var attackStats = ExtractAttackStats(item);
            // Keyed by the prefab name; item.Prefab must be loaded, since its name and components
            // are read here.
            YAML.Attack.RegisterAttack(item.Prefab.name, attackStats);
        }
    }

    private static AttackStats ExtractAttackStats(ItemManager.Item item)
    {
        // Reads the shared item data, so the prefab must carry an ItemDrop; without one this
        // member access throws.
        var itemData = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        
        // Copies each damage type, force, multipliers, hit shape, AI ranges, speed and tool tier
        // into set values, with the flat damage value going into True. Stamina and Cooldown start
        // at 0 because Stamina's cost and cooldown lookups ignore values that are not positive, so
        // an unedited entry uses the global config.
        return new AttackStats
        {
            // Damage
            Damage = new DamageValues
            {
                True = itemData.m_damages.m_damage,
                Slash = itemData.m_damages.m_slash,
                Pierce = itemData.m_damages.m_pierce,
                Blunt = itemData.m_damages.m_blunt,
                Chop = itemData.m_damages.m_chop,
                Pickaxe = itemData.m_damages.m_pickaxe,
                Fire = itemData.m_damages.m_fire,
                Poison = itemData.m_damages.m_poison,
                Frost = itemData.m_damages.m_frost,
                Lightning = itemData.m_damages.m_lightning,
                Spirit = itemData.m_damages.m_spirit,
            },
            
            // Knockback and physics
            Knockback = itemData.m_attackForce,
            BackstabBonus = itemData.m_backstabBonus,
            AttackStamina = itemData.m_attack.m_attackStamina,
            
            // Multipliers
            DamageMultiplier = itemData.m_attack.m_damageMultiplier,
            ForceMultiplier = itemData.m_attack.m_forceMultiplier,
            StaggerMultiplier = itemData.m_attack.m_staggerMultiplier,
            
            // Status effect on hit
            AttackStatusEffect = itemData.m_attackStatusEffect != null ? itemData.m_attackStatusEffect.name : null,
            AttackStatusEffectChance = itemData.m_attackStatusEffectChance,
            
            // Hit detection
            AttackRange = itemData.m_attack.m_attackRange,
            AttackAngle = itemData.m_attack.m_attackAngle,
            AttackHeight = itemData.m_attack.m_attackHeight,
            AttackRayWidth = itemData.m_attack.m_attackRayWidth,
            
            // AI behavior
            AIAttackRange = itemData.m_aiAttackRange,
            AIAttackRangeMin = itemData.m_aiAttackRangeMin,
            AIAttackInterval = itemData.m_aiAttackInterval,
            AIAttackMaxAngle = itemData.m_aiAttackMaxAngle,
            
            // Animation
            SpeedFactor = itemData.m_attack.m_speedFactor,
            
            // Tool tier
            ToolTier = itemData.m_toolTier,
            
            // Our custom stamina cost (default to 0, will be set from YAML)
            Stamina = 0f, // Only needed if per attack values are desired
            Cooldown = 0f
        };
    }
    
    public static void RefreshConfigsFromPrefabs()
    {
        // ObjectDB is null before the game's item database exists, so the refresh does nothing
        // then.
        if (ObjectDB.instance == null) return;
        
        var prefabsToRefresh = new List<ItemManager.Item>();
        
        // Scan for all WildBears attacks
        foreach (var prefab in ObjectDB.instance.m_items)
        {
            // A prefab is kept only if its name starts with wb_ and contains _bear_ or _serpent_.
            // Example: wb_bear_polar_claw_combo and wb_serpent_taunt pass, while a wb_ name with
            // neither fragment is skipped.
            if (prefab == null || !prefab.name.StartsWith("wb_")) continue;
            if (!prefab.name.Contains("_bear_") && !prefab.name.Contains("_serpent_")) continue;
            
            // Wrapped because RefreshAttackConfigs and ExtractAttackStats take ItemManager.Item.
            var item = new ItemManager.Item(prefab, true);
            prefabsToRefresh.Add(item);
        }
        
        RefreshAttackConfigs(prefabsToRefresh.ToArray());
    }
    
    /// <summary>
    /// Existing entries are merged so that values already in the YAML survive, and unknown prefabs
    /// are registered with their full prefab stats. It saves once at the end and, unlike
    /// RegisterAll, does not call ReloadAndApply.
    /// </summary>
    private static void RefreshAttackConfigs(params ItemManager.Item[] items)
    {
        foreach (var item in items)
        {
            if (item == null) continue;
            
            var existing = YAML.Attack.GetConfig(item.Prefab.name);
            // Extracted for every item even when merging, since MergeConfigs draws the missing
            // fields from it.
            var prefabValues = ExtractAttackStats(item);
            
            if (existing != null)
            {
                MergeConfigs(existing, prefabValues);
            }
            else
            {
                YAML.Attack.RegisterAttack(item.Prefab.name, prefabValues);
            }
        }
        
        YAML.Attack.FinalizeAndSave();
    }
    
    /// <summary>
    /// Fills only the fields the existing entry leaves null and never overwrites a set value.
    /// Example: an entry with Slash 40 and no Blunt, against a prefab with Slash 25 and Blunt 10,
    /// ends with Slash 40 and Blunt 10. Stamina and Cooldown are not touched, so they stay as the
    /// YAML has them.
    /// </summary>
    private static void MergeConfigs(AttackStats existing, AttackStats prefab)
    {
        // Fill in missing values from prefab
        if (existing.Damage == null && prefab.Damage != null)
        {
            // With no damage block at all, the entry takes the prefab's DamageValues object whole;
            // when the prefab side is null, nothing changes.
            existing.Damage = prefab.Damage;
        }
        else if (existing.Damage != null && prefab.Damage != null)
        {
            // Each damage type is filled on its own, so a partly written damage block keeps the
            // types it already sets.
            if (!existing.Damage.True.HasValue) existing.Damage.True = prefab.Damage.True;
            if (!existing.Damage.Slash.HasValue) existing.Damage.Slash = prefab.Damage.Slash;
            if (!existing.Damage.Pierce.HasValue) existing.Damage.Pierce = prefab.Damage.Pierce;
            if (!existing.Damage.Blunt.HasValue) existing.Damage.Blunt = prefab.Damage.Blunt;
            if (!existing.Damage.Chop.HasValue) existing.Damage.Chop = prefab.Damage.Chop;
            if (!existing.Damage.Pickaxe.HasValue) existing.Damage.Pickaxe = prefab.Damage.Pickaxe;
            if (!existing.Damage.Fire.HasValue) existing.Damage.Fire = prefab.Damage.Fire;
            if (!existing.Damage.Poison.HasValue) existing.Damage.Poison = prefab.Damage.Poison;
            if (!existing.Damage.Frost.HasValue) existing.Damage.Frost = prefab.Damage.Frost;
            if (!existing.Damage.Lightning.HasValue) existing.Damage.Lightning = prefab.Damage.Lightning;
            if (!existing.Damage.Spirit.HasValue) existing.Damage.Spirit = prefab.Damage.Spirit;
        }
        
        // Scalar stats follow the same rule: a value already present in the YAML wins over the
        // prefab.
        if (!existing.Knockback.HasValue) existing.Knockback = prefab.Knockback;
        if (!existing.BackstabBonus.HasValue) existing.BackstabBonus = prefab.BackstabBonus;
        if (!existing.AttackStamina.HasValue) existing.AttackStamina = prefab.AttackStamina;
        if (!existing.ToolTier.HasValue) existing.ToolTier = prefab.ToolTier;
        if (!existing.DamageMultiplier.HasValue) existing.DamageMultiplier = prefab.DamageMultiplier;
        if (!existing.ForceMultiplier.HasValue) existing.ForceMultiplier = prefab.ForceMultiplier;
        if (!existing.StaggerMultiplier.HasValue) existing.StaggerMultiplier = prefab.StaggerMultiplier;
        // The status effect is a string, so it is tested against null; an empty string counts as
        // set and is kept.
        if (existing.AttackStatusEffect == null) existing.AttackStatusEffect = prefab.AttackStatusEffect;
        if (!existing.AttackStatusEffectChance.HasValue) existing.AttackStatusEffectChance = prefab.AttackStatusEffectChance;
        if (!existing.AttackRange.HasValue) existing.AttackRange = prefab.AttackRange;
        if (!existing.AttackAngle.HasValue) existing.AttackAngle = prefab.AttackAngle;
        if (!existing.AttackHeight.HasValue) existing.AttackHeight = prefab.AttackHeight;
        if (!existing.AttackRayWidth.HasValue) existing.AttackRayWidth = prefab.AttackRayWidth;
        if (!existing.AIAttackRange.HasValue) existing.AIAttackRange = prefab.AIAttackRange;
        if (!existing.AIAttackRangeMin.HasValue) existing.AIAttackRangeMin = prefab.AIAttackRangeMin;
        if (!existing.AIAttackInterval.HasValue) existing.AIAttackInterval = prefab.AIAttackInterval;
        if (!existing.AIAttackMaxAngle.HasValue) existing.AIAttackMaxAngle = prefab.AIAttackMaxAngle;
        if (!existing.SpeedFactor.HasValue) existing.SpeedFactor = prefab.SpeedFactor;
    }
}
