/*
 * Creates the mod's custom items through the ItemManager library, then mirrors each item's recipe,
 * drop and prefab stats into the YAML configuration held by WildBearsPlugin.ItemYaml. RegisterAll
 * builds the items and at once extracts their data for registration. RefreshConfigsFromPrefabs
 * later finds the same static properties by reflection, extracts again, and merges into any config
 * that already exists, filling only fields that are still null. ExtractItemConfig is the one place
 * that turns an item into an ItemConfig, and both paths use it. MapValheimItemType collapses the
 * game's item types into coarser category strings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;
using ItemManager;
using WildBears.YAML;

namespace WildBears.Registration;

[SuppressMessage("ReSharper", "ConvertToConstant.Global")]
public static class Item
{
  /// <summary>
  /// Each property stays null until RegisterItems assigns it. RefreshConfigsFromPrefabs finds these
  /// by reflection, so it picks up any public static property of this type declared here.
  /// </summary>
  public static ItemManager.Item HoneyCake { get; private set; }
  public static ItemManager.Item SockeyeSalmonItem { get; private set; }
  public static ItemManager.Item ChinookSalmonItem { get; private set; }
  public static ItemManager.Item SockeyeRoe { get; private set; }
  public static ItemManager.Item ChinookRoe { get; private set; }
  public static ItemManager.Item PondNoodleEgg { get; private set; }
  public static ItemManager.Item BambooBundle { get; private set; }
  public static ItemManager.Item Pusheen { get; private set; }

  /// <summary>
  /// Order matters here. RegisterItemsWithYaml reads the static properties, so running it before
  /// RegisterItems would find every one null and register nothing.
  /// </summary>
  public static void RegisterAll(string bundleName)
  {
    RegisterItems(bundleName);
    RegisterAllItemsWithYaml();
  }

  private static void RegisterItems(string bundleName)
  {
    // The arguments are the bundle name, the prefab name inside it and the folder "assets". This
    // item needs a Workbench at level 1 and three ingredients at 5 each. ExtractItemConfig later
    // turns that into CraftingStation "Workbench", StationLevel 1 and RequiredItems {Honey: 5,
    // Raspberry: 5, Blueberries: 5}.
    HoneyCake = new ItemManager.Item(bundleName, "wb_honeycake", "assets");
    HoneyCake.Name.English("Honey Cake");
    HoneyCake.Description.English("An irresistible treat for a bear and even you");
    HoneyCake.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
    HoneyCake.RequiredItems.Add("Honey", 5);
    HoneyCake.RequiredItems.Add("Raspberry", 5);
    HoneyCake.RequiredItems.Add("Blueberries", 5);

    // The salmon items get no crafting and no drops, so their extracted configs carry no
    // CraftingStation, RequiredItems or Drops entries.
    SockeyeSalmonItem = new ItemManager.Item(bundleName, "wb_sockeye_salmon_raw", "assets");
    SockeyeSalmonItem.Name.English("Sockeye Salmon");
    SockeyeSalmonItem.Description.English("An irresistible treat for a bear");

    ChinookSalmonItem = new ItemManager.Item(bundleName, "wb_chinook_salmon_raw", "assets");
    ChinookSalmonItem.Name.English("Chinook Salmon");
    ChinookSalmonItem.Description.English("An irresistible treat for a bear");
    
    SockeyeRoe = new ItemManager.Item(bundleName, "wb_sockeye_roe", "assets");
    SockeyeRoe.Name.English("Sockeye Roe");
    SockeyeRoe.Description.English("Put this in your fish pond and it might hatch");
    // The drop chance is 0.5f and both amount arguments are 1. Only the creature name and the
    // chance are copied into the YAML Drops map, so the amounts do not appear there.
    SockeyeRoe.DropsFrom.Add("Neck", 0.5f, 1, 1);
    
    ChinookRoe = new ItemManager.Item(bundleName, "wb_chinook_roe", "assets");
    ChinookRoe.Name.English("Chinook Roe");
    ChinookRoe.Description.English("Put this in your fish pond and it might hatch");
    ChinookRoe.DropsFrom.Add("Neck", 0.5f, 1, 1);
    
    PondNoodleEgg = new ItemManager.Item(bundleName, "wb_pondnoodle_egg", "assets");
    PondNoodleEgg.Name.English("?????");
    PondNoodleEgg.Description.English("Put this in your fish pond and it might hatch");
    // Chance 1f on a different creature than the roes. As with the roes, the YAML keeps only
    // creature and chance.
    PondNoodleEgg.DropsFrom.Add("Serpent", 1f, 1, 1);

    BambooBundle = new ItemManager.Item(bundleName, "wb_bamboo_bundle", "assets");
    BambooBundle.Name.English("Bamboo Bundle");
    BambooBundle.Description.English("A bundle of bamboo for your panda bear");

    // This is the second craftable item: Workbench at level 1 with a single ingredient.
    Pusheen = new ItemManager.Item(bundleName, "wb_pusheen", "assets");
    Pusheen.Name.English("Pusheen");
    Pusheen.Description.English("Give this to a tamed bear to ride it");
    Pusheen.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
    Pusheen.RequiredItems.Add("LeatherScraps", 5);
  }

  private static void RegisterAllItemsWithYaml()
  {
    // This explicit list has to match the properties above. An item added to RegisterItems but not
    // here is skipped on first registration, yet it is still included by
    // RefreshConfigsFromPrefabs, which uses reflection.
    RegisterItemsWithYaml(
      HoneyCake,
      SockeyeSalmonItem,
      ChinookSalmonItem,
      SockeyeRoe,
      ChinookRoe,
      PondNoodleEgg,
      BambooBundle,
      Pusheen
    );

    // When ItemYaml is null, the null-conditional calls here and in RegisterItemsWithYaml do
    // nothing, so no config is registered or saved and no error is raised.
    WildBearsPlugin.ItemYaml?.FinalizeAndSave();
  }

  private static void RegisterItemsWithYaml(params ItemManager.Item[] items)
  {
    if (items == null) return;

    // Every item is set to ItemManager's Disabled configurability before its data is extracted and
    // handed to the YAML registry.
    const ItemManager.Configurability config = ItemManager.Configurability.Disabled;

    foreach (var item in items)
    {
      // Null entries are skipped, which covers properties that have not been assigned yet.
      if (item == null) continue;

      item.Configurable = config;
      // ExtractItemConfig calls methods on item.Prefab without a null check, so the prefab has to
      // exist at this point; RefreshItemConfigs checks it first.
      var yamlData = ExtractItemConfig(item);

      // Register with the item YAML file
      WildBearsPlugin.ItemYaml?.RegisterItem(item, yamlData);
    }
  }

  /// <summary>
  /// Extracts all relevant configuration data from an item for YAML registration
  /// </summary>
  private static ItemConfig ExtractItemConfig(ItemManager.Item item)
  {
    // Fields are assigned only when the item or its prefab has data for them. Anything not set
    // keeps the ItemConfig default, and MergeConfigs treats a null field as empty.
    var config = new ItemConfig();

    // Crafting station
    if (item.Crafting.Stations.Count > 0)
    {
      // Only the first crafting station is recorded; any further stations added through
      // Crafting.Add do not reach the config.
      var station = item.Crafting.Stations.First();
      config.CraftingStation = station.Table.ToString();
      config.StationLevel = station.level;
    }

    // Required items (only add if there are actual requirements)
    if (item.RequiredItems.Requirements.Count > 0)
    {
      config.RequiredItems = new System.Collections.Generic.Dictionary<string, int>();
      foreach (var req in item.RequiredItems.Requirements)
      {
        // Indexer assignment means a repeated ingredient name keeps the amount of its last entry
        // instead of throwing.
        config.RequiredItems[req.itemName] = req.amount;
      }
    }

    // Required upgrade items (only add if there are actual requirements)
    if (item.RequiredUpgradeItems.Requirements.Count > 0)
    {
      config.RequiredUpgradeItems = new System.Collections.Generic.Dictionary<string, int>();
      foreach (var req in item.RequiredUpgradeItems.Requirements)
      {
        config.RequiredUpgradeItems[req.itemName] = req.amount;
      }
    }

    // Craft amount
    if (item.CraftAmount > 0)
    {
      // A CraftAmount of zero or less is not written.
      config.CraftAmount = item.CraftAmount;
    }

    // Maximum required station level
    if (item.MaximumRequiredStationLevel != int.MaxValue)
    {
      // int.MaxValue is treated as not set. Any other value is copied as it is; otherwise the else
      // branch derives one.
      config.MaximumStationLevel = item.MaximumRequiredStationLevel;
    }
    else if (item.Crafting.Stations.Count > 0 &&
             item.Prefab.GetComponent<ItemDrop>()?.m_itemData?.m_shared.m_maxQuality > 1)
    {
      // Auto-calculate maximum station level based on quality
      var station = item.Crafting.Stations.First();
      // Derived as the first station's level plus max quality minus one, e.g. a level 1 station
      // and max quality 4 give 1 + 4 - 1 = 4. The branch requires max quality above 1. In its
      // condition, the null-conditional chain yields null for a missing ItemDrop and a comparison
      // with null is false, so this dereference is reached only when the data is present.
      var maxQuality = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_maxQuality;
      config.MaximumStationLevel = station.level + maxQuality - 1;
    }

    // Recipe settings - handle multiple recipes
    if (item.Recipes.Count > 0)
    {
      // Runs only when at least one recipe exists. The two flags are copied from a single entry of
      // Recipes, so flags set on other recipes are not captured.
      var recipe = item.Recipes[""]; // Get the default/first recipe
      config.RequireOneIngredient = recipe.RequireOnlyOneIngredient;
      config.QualityMultiplier = recipe.QualityResultAmountMultiplier;
    }

    // Drop sources
    if (item.DropsFrom.Drops.Count > 0)
    {
      config.Drops = new System.Collections.Generic.Dictionary<string, float>();
      foreach (var drop in item.DropsFrom.Drops)
      {
        // Keyed by creature, so for the roes this yields Drops {Neck: 0.5}. A second drop from the
        // same creature would overwrite the first.
        config.Drops[drop.creature] = drop.chance;
      }
    }

    // Everything below comes from the prefab's ItemDrop shared data and is skipped entirely when
    // that component or its item data is missing.
    var dropComponent = item.Prefab.GetComponent<ItemDrop>();
    if (dropComponent != null && dropComponent.m_itemData != null)
    {
      var shared = dropComponent.m_itemData.m_shared;

      // Basic
      config.Name = shared.m_name;
      config.Description = shared.m_description;
      // Stored as the coarse category string from MapValheimItemType, not the raw enum name.
      config.ItemType = MapValheimItemType(shared.m_itemType);
      config.MaxStackSize = shared.m_maxStackSize;
      config.Weight = shared.m_weight;
      config.MaxQuality = shared.m_maxQuality;
      config.Value = shared.m_value;
      config.Teleportable = shared.m_teleportable;
      config.Durability = shared.m_maxDurability;
      config.DurabilityPerLevel = shared.m_durabilityPerLevel;
      config.MovementSpeedModifier = shared.m_movementModifier;

      // Block and Armor
      config.BlockArmor = shared.m_blockPower;
      config.BlockArmorPerLevel = shared.m_blockPowerPerLevel;
      config.BlockForce = shared.m_deflectionForce;
      config.BlockForcePerLevel = shared.m_deflectionForcePerLevel;
      config.ParryBonus = shared.m_timedBlockBonus;
      config.Armor = shared.m_armor;
      config.ArmorPerLevel = shared.m_armorPerLevel;

      // Resistances
      if (shared.m_damageModifiers != null && shared.m_damageModifiers.Count > 0)
      {
        foreach (var damageMod in shared.m_damageModifiers)
        {
          // The modifier enum is stored by its name. Only the seven listed damage types have
          // config fields, so other types are ignored, and a type listed twice keeps its last
          // modifier.
          string modifier = damageMod.m_modifier.ToString();
          switch (damageMod.m_type)
          {
            case HitData.DamageType.Blunt:
              config.BluntResistance = modifier;
              break;
            case HitData.DamageType.Slash:
              config.SlashResistance = modifier;
              break;
            case HitData.DamageType.Pierce:
              config.PierceResistance = modifier;
              break;
            case HitData.DamageType.Fire:
              config.FireResistance = modifier;
              break;
            case HitData.DamageType.Frost:
              config.FrostResistance = modifier;
              break;
            case HitData.DamageType.Lightning:
              config.LightningResistance = modifier;
              break;
            case HitData.DamageType.Poison:
              config.PoisonResistance = modifier;
              break;
          }
        }
      }

      // Tools
      config.ToolTier = shared.m_toolTier;

      // Consumables
      if (shared.m_food > 0) // Only add food stats if it's actually food
      {
        // Items with zero food value leave all five food fields unset, so non-food items carry
        // none of them.
        config.FoodHealth = shared.m_food;
        config.FoodStamina = shared.m_foodStamina;
        config.FoodEitr = shared.m_foodEitr;
        config.FoodDuration = shared.m_foodBurnTime;
        config.FoodHealthRegen = shared.m_foodRegen;
      }

      // Modifiers
      config.EitrRegenModifier = shared.m_eitrRegenModifier;
      config.HomeItemsStaminaModifier = shared.m_homeItemsStaminaModifier;
      config.HeatResistanceModifier = shared.m_heatResistanceModifier;
      config.JumpStaminaModifier = shared.m_jumpStaminaModifier;
      config.AttackStaminaModifier = shared.m_attackStaminaModifier;
      config.BlockStaminaModifier = shared.m_blockStaminaModifier;
      config.DodgeStaminaModifier = shared.m_dodgeStaminaModifier;
      config.SwimStaminaModifier = shared.m_swimStaminaModifier;
      config.SneakStaminaModifier = shared.m_sneakStaminaModifier;
      config.RunStaminaModifier = shared.m_runStaminaModifier;

      // Status Effects
      if (shared.m_consumeStatusEffect != null)
        config.ConsumeStatusEffect = shared.m_consumeStatusEffect.name;

      if (shared.m_equipStatusEffect != null)
        config.EquipStatusEffect = shared.m_equipStatusEffect.name;

      if (shared.m_attackStatusEffect != null)
      {
        // Status effects are stored by object name, and the attack effect's chance is written only
        // together with the effect itself.
        config.AttackStatusEffect = shared.m_attackStatusEffect.name;
        config.AttackStatusEffectChance = shared.m_attackStatusEffectChance;
      }

      // Attack
      config.Knockback = shared.m_attackForce;
      config.BackstabBonus = shared.m_backstabBonus;

      // Attack Stats
      if (shared.m_attack != null)
      {
        // The cost fields are read from the primary attack only.
        config.AttackStamina = shared.m_attack.m_attackStamina;
        config.HealthCost = shared.m_attack.m_attackHealth;
        config.HealthCostPercentage = shared.m_attack.m_attackHealthPercentage;
        config.EitrCost = shared.m_attack.m_attackEitr;
      }

      // Projectile data
      if (shared.m_attack?.m_attackProjectile != null)
      {
        // The projectile prefab may lack a Projectile component; in that case only ProjectileCount
        // below is written.
        var projectile = shared.m_attack.m_attackProjectile.GetComponent<Projectile>();
        if (projectile != null)
        {
          // Basic projectile info
          config.ProjectileAOE = projectile.m_aoe;

          // Projectile hit effects
          if (projectile.m_spawnOnHit != null)
          {
            // The spawn count is recorded only alongside a spawn-on-hit object.
            config.ProjectileSpawnOnHit = projectile.m_spawnOnHit.name;
            config.ProjectileSpawnCount = projectile.m_spawnCount;
          }

          // AOE data from the projectile's AOE component
          var aoe = shared.m_attack.m_attackProjectile.GetComponent<Aoe>();
          // Looked up on the same projectile prefab, and only when that prefab also has a
          // Projectile component.
          if (aoe != null)
          {
            config.AOERadius = aoe.m_radius;
            config.AOEScaleDamageByDistance = aoe.m_scaleDamageByDistance;

            // A null or empty status effect name is left unset rather than written as an empty
            // string.
            if (!string.IsNullOrEmpty(aoe.m_statusEffect))
              config.AOEStatusEffect = aoe.m_statusEffect;

            config.AOEHitOwner = aoe.m_hitOwner;
            config.AOEHitFriendly = aoe.m_hitFriendly;
            config.AOEHitEnemy = aoe.m_hitEnemy;
            config.AOEHitCharacters = aoe.m_hitCharacters;
            config.AOEHitProps = aoe.m_hitProps;
          }
        }

        // Written whenever the attack has a projectile prefab, even if that prefab has no
        // Projectile component.
        config.ProjectileCount = shared.m_attack.m_projectiles;
      }

      // Damage
      config.DamageTrue = shared.m_damages.m_damage;
      config.DamageTruePerLevel = shared.m_damagesPerLevel.m_damage;
      config.DamageSlash = shared.m_damages.m_slash;
      config.DamageSlashPerLevel = shared.m_damagesPerLevel.m_slash;
      config.DamagePierce = shared.m_damages.m_pierce;
      config.DamagePiercePerLevel = shared.m_damagesPerLevel.m_pierce;
      config.DamageBlunt = shared.m_damages.m_blunt;
      config.DamageBluntPerLevel = shared.m_damagesPerLevel.m_blunt;
      config.DamageChop = shared.m_damages.m_chop;
      config.DamageChopPerLevel = shared.m_damagesPerLevel.m_chop;
      config.DamagePickaxe = shared.m_damages.m_pickaxe;
      config.DamagePickaxePerLevel = shared.m_damagesPerLevel.m_pickaxe;
      config.DamageFire = shared.m_damages.m_fire;
      config.DamageFirePerLevel = shared.m_damagesPerLevel.m_fire;
      config.DamagePoison = shared.m_damages.m_poison;
      config.DamagePoisonPerLevel = shared.m_damagesPerLevel.m_poison;
      config.DamageFrost = shared.m_damages.m_frost;
      config.DamageFrostPerLevel = shared.m_damagesPerLevel.m_frost;
      config.DamageLightning = shared.m_damages.m_lightning;
      config.DamageLightningPerLevel = shared.m_damagesPerLevel.m_lightning;
      config.DamageSpirit = shared.m_damages.m_spirit;
      config.DamageSpiritPerLevel = shared.m_damagesPerLevel.m_spirit;
    }

    // An item with no ItemDrop still returns a config holding whatever crafting, recipe and drop
    // data was found above.
    return config;
  }

  /// <summary>
  /// Refreshes all item configs after prefabs are loaded from asset bundles
  /// </summary>
  public static void RefreshConfigsFromPrefabs()
  {
    // Get all registered items
    var allItems = new System.Collections.Generic.List<ItemManager.Item>();
    // Only public static properties are scanned. The type check below keeps those holding
    // ItemManager.Item, and unassigned ones (null before RegisterAll) are dropped.
    var propertyInfos = typeof(Item).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
    foreach (var property in propertyInfos)
    {
      if (property.PropertyType == typeof(ItemManager.Item))
      {
        var item = property.GetValue(null) as ItemManager.Item;
        if (item != null) allItems.Add(item);
      }
    }

    // If ItemYaml is null, the call returns at once and nothing is saved.
    RefreshItemConfigs(WildBearsPlugin.ItemYaml, allItems.ToArray());
  }

  private static void RefreshItemConfigs(WildBears.YAML.Item yamlInstance, params ItemManager.Item[] items)
  {
    if (yamlInstance == null) return;

    foreach (var item in items)
    {
      // Items without a prefab are skipped, because both the name lookup and the extraction need
      // it.
      if (item == null || item.Prefab == null) continue;

      // When GetConfig returns null for the prefab name, the item is registered with freshly
      // extracted data. Otherwise the prefab values only fill gaps in the loaded config.
      var existingConfig = yamlInstance.GetConfig(item.Prefab.name);
      var prefabConfig = ExtractItemConfig(item);

      if (existingConfig != null)
      {
        // Compare and merge configs
        MergeConfigs(existingConfig, prefabConfig);
      }
      else
      {
        // Add new config
        yamlInstance.RegisterItem(item, prefabConfig);
      }
    }

    // Save updated configuration
    yamlInstance.FinalizeAndSave();
  }

  /// <summary>
  /// Fills the loaded config from the prefab without overwriting anything already set. Each ??=
  /// assigns only when the existing field is null, so a YAML Weight of 3 survives a prefab weight
  /// of 1, while a missing Weight takes 1. Name and Description are not among the merged fields, so
  /// they stay as loaded.
  /// </summary>
  private static void MergeConfigs(ItemConfig existing, ItemConfig prefab)
  {
    // Use null-coalescing assignment to only fill empty fields
    existing.ItemType ??= prefab.ItemType;
    existing.MaxStackSize ??= prefab.MaxStackSize;
    existing.Weight ??= prefab.Weight;
    existing.MaxQuality ??= prefab.MaxQuality;
    existing.Value ??= prefab.Value;
    existing.Teleportable ??= prefab.Teleportable;

    // Defense & Durability
    existing.Durability ??= prefab.Durability;
    existing.DurabilityPerLevel ??= prefab.DurabilityPerLevel;
    existing.MovementSpeedModifier ??= prefab.MovementSpeedModifier;
    existing.BlockArmor ??= prefab.BlockArmor;
    existing.BlockArmorPerLevel ??= prefab.BlockArmorPerLevel;
    existing.BlockForce ??= prefab.BlockForce;
    existing.BlockForcePerLevel ??= prefab.BlockForcePerLevel;
    existing.ParryBonus ??= prefab.ParryBonus;
    existing.Armor ??= prefab.Armor;
    existing.ArmorPerLevel ??= prefab.ArmorPerLevel;

    // Damage Resistances
    existing.BluntResistance ??= prefab.BluntResistance;
    existing.SlashResistance ??= prefab.SlashResistance;
    existing.PierceResistance ??= prefab.PierceResistance;
    existing.FireResistance ??= prefab.FireResistance;
    existing.FrostResistance ??= prefab.FrostResistance;
    existing.LightningResistance ??= prefab.LightningResistance;
    existing.PoisonResistance ??= prefab.PoisonResistance;

    // Tools
    existing.ToolTier ??= prefab.ToolTier;

    // Food/Consumables
    existing.FoodHealth ??= prefab.FoodHealth;
    existing.FoodStamina ??= prefab.FoodStamina;
    existing.FoodEitr ??= prefab.FoodEitr;
    existing.FoodDuration ??= prefab.FoodDuration;
    existing.FoodHealthRegen ??= prefab.FoodHealthRegen;

    // Modifiers
    existing.EitrRegenModifier ??= prefab.EitrRegenModifier;
    existing.HomeItemsStaminaModifier ??= prefab.HomeItemsStaminaModifier;
    existing.HeatResistanceModifier ??= prefab.HeatResistanceModifier;
    existing.JumpStaminaModifier ??= prefab.JumpStaminaModifier;
    existing.AttackStaminaModifier ??= prefab.AttackStaminaModifier;
    existing.BlockStaminaModifier ??= prefab.BlockStaminaModifier;
    existing.DodgeStaminaModifier ??= prefab.DodgeStaminaModifier;
    existing.SwimStaminaModifier ??= prefab.SwimStaminaModifier;
    existing.SneakStaminaModifier ??= prefab.SneakStaminaModifier;
    existing.RunStaminaModifier ??= prefab.RunStaminaModifier;

    // Status Effects
    existing.ConsumeStatusEffect ??= prefab.ConsumeStatusEffect;
    existing.EquipStatusEffect ??= prefab.EquipStatusEffect;
    existing.AttackStatusEffect ??= prefab.AttackStatusEffect;
    existing.AttackStatusEffectChance ??= prefab.AttackStatusEffectChance;

    // Attack stats
    existing.HealthCost ??= prefab.HealthCost;
    existing.HealthCostPercentage ??= prefab.HealthCostPercentage;
    existing.EitrCost ??= prefab.EitrCost;
    existing.Knockback ??= prefab.Knockback;
    existing.BackstabBonus ??= prefab.BackstabBonus;
    existing.AttackStamina ??= prefab.AttackStamina;

    // Projectile data
    existing.ProjectileAOE ??= prefab.ProjectileAOE;
    existing.ProjectileSpawnOnHit ??= prefab.ProjectileSpawnOnHit;
    existing.ProjectileSpawnCount ??= prefab.ProjectileSpawnCount;
    existing.ProjectileCount ??= prefab.ProjectileCount;

    // AOE data
    existing.AOERadius ??= prefab.AOERadius;
    existing.AOEScaleDamageByDistance ??= prefab.AOEScaleDamageByDistance;
    existing.AOEStatusEffect ??= prefab.AOEStatusEffect;
    existing.AOEHitOwner ??= prefab.AOEHitOwner;
    existing.AOEHitFriendly ??= prefab.AOEHitFriendly;
    existing.AOEHitEnemy ??= prefab.AOEHitEnemy;
    existing.AOEHitCharacters ??= prefab.AOEHitCharacters;
    existing.AOEHitProps ??= prefab.AOEHitProps;

    // Damage types
    existing.DamageTrue ??= prefab.DamageTrue;
    existing.DamageTruePerLevel ??= prefab.DamageTruePerLevel;
    existing.DamageSlash ??= prefab.DamageSlash;
    existing.DamageSlashPerLevel ??= prefab.DamageSlashPerLevel;
    existing.DamagePierce ??= prefab.DamagePierce;
    existing.DamagePiercePerLevel ??= prefab.DamagePiercePerLevel;
    existing.DamageBlunt ??= prefab.DamageBlunt;
    existing.DamageBluntPerLevel ??= prefab.DamageBluntPerLevel;
    existing.DamageChop ??= prefab.DamageChop;
    existing.DamageChopPerLevel ??= prefab.DamageChopPerLevel;
    existing.DamagePickaxe ??= prefab.DamagePickaxe;
    existing.DamagePickaxePerLevel ??= prefab.DamagePickaxePerLevel;
    existing.DamageFire ??= prefab.DamageFire;
    existing.DamageFirePerLevel ??= prefab.DamageFirePerLevel;
    existing.DamagePoison ??= prefab.DamagePoison;
    existing.DamagePoisonPerLevel ??= prefab.DamagePoisonPerLevel;
    existing.DamageFrost ??= prefab.DamageFrost;
    existing.DamageFrostPerLevel ??= prefab.DamageFrostPerLevel;
    existing.DamageLightning ??= prefab.DamageLightning;
    existing.DamageLightningPerLevel ??= prefab.DamageLightningPerLevel;
    existing.DamageSpirit ??= prefab.DamageSpirit;
    existing.DamageSpiritPerLevel ??= prefab.DamageSpiritPerLevel;

    // Crafting
    existing.CraftingStation ??= prefab.CraftingStation;
    existing.StationLevel ??= prefab.StationLevel;
    existing.MaximumStationLevel ??= prefab.MaximumStationLevel;

    // Required Items - preserve existing completely if it exists, don't merge
    // This prevents old configs from appearing in updated YAML files
    if (existing.RequiredItems == null && prefab.RequiredItems != null)
      existing.RequiredItems = prefab.RequiredItems;

    // Upgrade items follow the same all-or-nothing rule as RequiredItems above. An existing map
    // such as {Honey: 2} stays as it is even if the prefab lists more entries; only a null map is
    // replaced.
    if (existing.RequiredUpgradeItems == null && prefab.RequiredUpgradeItems != null)
      existing.RequiredUpgradeItems = prefab.RequiredUpgradeItems;

    // Scalars go back to per-field filling, so a configured CraftAmount is kept even when the
    // prefab's differs.
    existing.CraftAmount ??= prefab.CraftAmount;
    existing.RequireOneIngredient ??= prefab.RequireOneIngredient;
    existing.QualityMultiplier ??= prefab.QualityMultiplier;

    // Drops - preserve existing completely if it exists, don't merge
    if (existing.Drops == null && prefab.Drops != null)
      existing.Drops = prefab.Drops;
  }
  
  /// <summary>
  /// Maps Valheim ItemType enum to config strings
  /// </summary>
  internal static string MapValheimItemType(ItemDrop.ItemData.ItemType valheimType)
  {
    // Several game types collapse onto one string, e.g. TwoHandedWeaponLeft and Torch both give
    // "Weapon" and Trophy gives "Material". Any type not listed falls through to "Generic".
    return valheimType switch
    {
      ItemDrop.ItemData.ItemType.Consumable => "Consumable",
      ItemDrop.ItemData.ItemType.Bow => "Bow",
      ItemDrop.ItemData.ItemType.OneHandedWeapon => "Weapon",
      ItemDrop.ItemData.ItemType.TwoHandedWeapon => "Weapon",
      ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft => "Weapon",
      ItemDrop.ItemData.ItemType.Torch => "Weapon",
      ItemDrop.ItemData.ItemType.Shield => "Shield",
      ItemDrop.ItemData.ItemType.Helmet => "Armor",
      ItemDrop.ItemData.ItemType.Chest => "Armor",
      ItemDrop.ItemData.ItemType.Legs => "Armor",
      ItemDrop.ItemData.ItemType.Hands => "Armor",
      ItemDrop.ItemData.ItemType.Shoulder => "Armor",
      ItemDrop.ItemData.ItemType.Tool => "Tool",
      ItemDrop.ItemData.ItemType.Utility => "Utility",
      ItemDrop.ItemData.ItemType.Attach_Atgeir => "Utility",
      ItemDrop.ItemData.ItemType.Material => "Material",
      ItemDrop.ItemData.ItemType.Trophy => "Material",
      ItemDrop.ItemData.ItemType.Ammo => "Ammo",
      ItemDrop.ItemData.ItemType.AmmoNonEquipable => "Ammo",
      ItemDrop.ItemData.ItemType.Misc => "Misc",
      ItemDrop.ItemData.ItemType.Customization => "Misc",
      ItemDrop.ItemData.ItemType.Fish => "Misc",
      _ => "Generic"
    };
  }
}
