using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ServerSync;
using UnityEngine;
using WildBears.YAML.Utils;
using YamlDotNet.Serialization;

namespace WildBears.YAML;

/// <summary>
/// One item entry of Items.yml, keyed by the item's prefab name. Null means "not set": applying
/// leaves the item's value and a refresh fills it from the prefab. Names with a run of capitals
/// (AOE) carry a readable key instead of the convention's a_o_e.
/// </summary>
public class ItemConfig
{
	// Basic
	/// <summary>
	/// A $token keeps the token; any other text becomes the English text of the item's token.
	/// </summary>
	public string? Name { get; set; }
	public string? Description { get; set; }
	/// <summary>
	/// Weapon, Armor, Shield, Bow, Tool, Utility, Material, Ammo, Consumable, Misc or Generic, or
	/// a game item type name.
	/// </summary>
	public string? ItemType { get; set; }
	public int? MaxStackSize { get; set; }
	public float? Weight { get; set; }
	public int? MaxQuality { get; set; }
	public int? Value { get; set; }
	public bool? Teleportable { get; set; }
	public float? Durability { get; set; }
	public float? DurabilityPerLevel { get; set; }
	public float? MovementSpeedModifier { get; set; }

	// Block and armor
	public float? BlockArmor { get; set; }
	public float? BlockArmorPerLevel { get; set; }
	public float? BlockForce { get; set; }
	public float? BlockForcePerLevel { get; set; }
	public float? ParryBonus { get; set; }
	public float? Armor { get; set; }
	public float? ArmorPerLevel { get; set; }

	// Resistances: HitData.DamageModifier names
	public string? BluntResistance { get; set; }
	public string? SlashResistance { get; set; }
	public string? PierceResistance { get; set; }
	public string? FireResistance { get; set; }
	public string? FrostResistance { get; set; }
	public string? LightningResistance { get; set; }
	public string? PoisonResistance { get; set; }

	// Tools
	public int? ToolTier { get; set; }

	// Food
	public float? FoodHealth { get; set; }
	public float? FoodStamina { get; set; }
	public float? FoodEitr { get; set; }
	public float? FoodDuration { get; set; }
	public float? FoodHealthRegen { get; set; }

	// Modifiers
	public float? EitrRegenModifier { get; set; }
	public float? HomeItemsStaminaModifier { get; set; }
	public float? HeatResistanceModifier { get; set; }
	public float? JumpStaminaModifier { get; set; }
	public float? AttackStaminaModifier { get; set; }
	public float? BlockStaminaModifier { get; set; }
	public float? DodgeStaminaModifier { get; set; }
	public float? SwimStaminaModifier { get; set; }
	public float? SneakStaminaModifier { get; set; }
	public float? RunStaminaModifier { get; set; }

	// Status effects: names in ObjectDB; an empty name removes the effect
	public string? ConsumeStatusEffect { get; set; }
	public string? EquipStatusEffect { get; set; }
	public string? AttackStatusEffect { get; set; }
	public float? AttackStatusEffectChance { get; set; }

	// Attack
	public float? Knockback { get; set; }
	public float? BackstabBonus { get; set; }
	public float? AttackStamina { get; set; }
	public float? HealthCost { get; set; }
	public float? HealthCostPercentage { get; set; }
	public float? EitrCost { get; set; }

	// Projectile
	[YamlMember(Alias = "projectile_aoe")]
	public float? ProjectileAOE { get; set; }
	/// <summary>
	/// A prefab name in ZNetScene.
	/// </summary>
	public string? ProjectileSpawnOnHit { get; set; }
	public int? ProjectileSpawnCount { get; set; }
	public int? ProjectileCount { get; set; }

	// Area of effect of the projectile
	[YamlMember(Alias = "aoe_radius")]
	public float? AOERadius { get; set; }
	[YamlMember(Alias = "aoe_scale_damage_by_distance")]
	public bool? AOEScaleDamageByDistance { get; set; }
	[YamlMember(Alias = "aoe_status_effect")]
	public string? AOEStatusEffect { get; set; }
	[YamlMember(Alias = "aoe_hit_owner")]
	public bool? AOEHitOwner { get; set; }
	[YamlMember(Alias = "aoe_hit_friendly")]
	public bool? AOEHitFriendly { get; set; }
	[YamlMember(Alias = "aoe_hit_enemy")]
	public bool? AOEHitEnemy { get; set; }
	[YamlMember(Alias = "aoe_hit_characters")]
	public bool? AOEHitCharacters { get; set; }
	[YamlMember(Alias = "aoe_hit_props")]
	public bool? AOEHitProps { get; set; }

	// Damage
	public float? DamageTrue { get; set; }
	public float? DamageTruePerLevel { get; set; }
	public float? DamageSlash { get; set; }
	public float? DamageSlashPerLevel { get; set; }
	public float? DamagePierce { get; set; }
	public float? DamagePiercePerLevel { get; set; }
	public float? DamageBlunt { get; set; }
	public float? DamageBluntPerLevel { get; set; }
	public float? DamageChop { get; set; }
	public float? DamageChopPerLevel { get; set; }
	public float? DamagePickaxe { get; set; }
	public float? DamagePickaxePerLevel { get; set; }
	public float? DamageFire { get; set; }
	public float? DamageFirePerLevel { get; set; }
	public float? DamagePoison { get; set; }
	public float? DamagePoisonPerLevel { get; set; }
	public float? DamageFrost { get; set; }
	public float? DamageFrostPerLevel { get; set; }
	public float? DamageLightning { get; set; }
	public float? DamageLightningPerLevel { get; set; }
	public float? DamageSpirit { get; set; }
	public float? DamageSpiritPerLevel { get; set; }

	// Recipe
	/// <summary>
	/// An ItemManager.CraftingTable name (Disabled for no recipe), or a station prefab name.
	/// </summary>
	public string? CraftingStation { get; set; }
	public int? StationLevel { get; set; }
	public int? MaximumStationLevel { get; set; }
	/// <summary>
	/// Ingredient prefab name to amount.
	/// </summary>
	public Dictionary<string, int>? RequiredItems { get; set; }
	/// <summary>
	/// Ingredient prefab name to amount per upgrade level.
	/// </summary>
	public Dictionary<string, int>? RequiredUpgradeItems { get; set; }
	public int? CraftAmount { get; set; }
	public bool? RequireOneIngredient { get; set; }
	public float? QualityMultiplier { get; set; }

	/// <summary>
	/// Creature prefab name to drop chance (0-1).
	/// </summary>
	public Dictionary<string, float>? Drops { get; set; }
}

/// <summary>
/// Holder for the item configs, keyed by prefab name; the plug-in keeps its one instance in
/// WildBearsPlugin.ItemYaml. It reads and writes Items.yml, keeps the host's copy in the synced
/// value and applies each entry to its item's prefab and to the ItemManager settings of its
/// recipe and drops.
/// </summary>
[PublicAPI]
public class Item
{
	private readonly YamlFile<ItemConfig> _file;
	/// <summary>
	/// The registered items by prefab name, so that an entry can reach its recipe and drops.
	/// </summary>
	private readonly Dictionary<string, ItemManager.Item> _items = new();

	public Item()
	{
		_file = new YamlFile<ItemConfig>("Items.yml", "ItemConfigYaml", "item", "Item", new[]
		{
			"# Name, stats, recipe and drops of each item, keyed by prefab name",
			"# crafting_station: Disabled, Inventory, Workbench, Cauldron, Forge, ArtisanTable, StoneCutter, MageTable, BlackForge, FoodPreparationTable, MeadKetill or a station prefab name",
			"# drops: creature prefab name -> drop chance (0-1)",
		}, ApplyConfigs);
	}

	public void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

	/// <summary>
	/// The first registration for a prefab wins; later ones with the same name are ignored.
	/// </summary>
	public void RegisterItem(ItemManager.Item item, ItemConfig config)
	{
		if (item?.Prefab == null || config == null)
			return;
		string prefabName = item.Prefab.name;
		_items.TryAdd(prefabName, item);
		_file.Configs.TryAdd(prefabName, config);
	}

	public ItemConfig? GetConfig(string prefabName) => _file.GetConfig(prefabName);

	/// <summary>
	/// Merges the registered defaults with the file (file entries win), writes the file and applies
	/// the entries. A file that does not parse is logged and left as it is.
	/// </summary>
	public void FinalizeAndSave() => _file.FinalizeAndSave();

	/// <summary>
	/// Reloads the file and applies it, on the server or a game with no network instance only.
	/// </summary>
	public void ReloadAndApply() => _file.ReloadAndApply();

	/// <summary>
	/// Applies every entry whose item was registered. Entries for unknown names stay in the file
	/// and are not applied.
	/// </summary>
	private void ApplyConfigs()
	{
		foreach (var kvp in _file.Configs)
		{
			if (kvp.Value != null && _items.TryGetValue(kvp.Key, out var item))
			{
				ApplyConfig(item, kvp.Value);
			}
		}
	}

	/// <summary>
	/// The reverse of the registration's extraction. Name, description and stats change the
	/// prefab's shared item data at once; recipe and drops are ItemManager settings, which
	/// ApplyChanges pushes into a running game (before the game runs, ItemManager uses them when
	/// it starts). A null field leaves the item's value as it is.
	/// </summary>
	private void ApplyConfig(ItemManager.Item item, ItemConfig config)
	{
		var itemDrop = item.Prefab != null ? item.Prefab.GetComponent<ItemDrop>() : null;
		var shared = itemDrop != null ? itemDrop.m_itemData?.m_shared : null;
		if (shared != null)
		{
			// A $token names the text; anything else is the English text for the item's token.
			if (!string.IsNullOrEmpty(config.Name))
			{
				if (config.Name.StartsWith("$"))
					shared.m_name = config.Name;
				else
					item.Name.English(config.Name);
			}
			if (!string.IsNullOrEmpty(config.Description))
			{
				if (config.Description.StartsWith("$"))
					shared.m_description = config.Description;
				else
					item.Description.English(config.Description);
			}

			ApplyStats(shared, config);
		}

		ApplyRecipe(item, config);
		ApplyDrops(item, config);
		item.ApplyChanges();
	}

	private static void ApplyStats(ItemDrop.ItemData.SharedData shared, ItemConfig config)
	{
		// Basic
		if (!string.IsNullOrEmpty(config.ItemType) && Registration.Item.MapValheimItemType(shared.m_itemType) != config.ItemType)
		{
			// The file names a group (Weapon, Armor, ...) or a game item type. A group that already
			// holds the item's type leaves it as it is; another group sets that group's usual type.
			if (Enum.TryParse<ItemDrop.ItemData.ItemType>(config.ItemType, out var itemType))
				shared.m_itemType = itemType;
			else if (GroupItemTypes.TryGetValue(config.ItemType, out var groupType))
				shared.m_itemType = groupType;
		}
		if (config.MaxStackSize.HasValue)
			shared.m_maxStackSize = config.MaxStackSize.Value;
		if (config.Weight.HasValue)
			shared.m_weight = config.Weight.Value;
		if (config.MaxQuality.HasValue)
			shared.m_maxQuality = config.MaxQuality.Value;
		if (config.Value.HasValue)
			shared.m_value = config.Value.Value;
		if (config.Teleportable.HasValue)
			shared.m_teleportable = config.Teleportable.Value;
		if (config.Durability.HasValue)
			shared.m_maxDurability = config.Durability.Value;
		if (config.DurabilityPerLevel.HasValue)
			shared.m_durabilityPerLevel = config.DurabilityPerLevel.Value;
		if (config.MovementSpeedModifier.HasValue)
			shared.m_movementModifier = config.MovementSpeedModifier.Value;

		// Block and armor
		if (config.BlockArmor.HasValue)
			shared.m_blockPower = config.BlockArmor.Value;
		if (config.BlockArmorPerLevel.HasValue)
			shared.m_blockPowerPerLevel = config.BlockArmorPerLevel.Value;
		if (config.BlockForce.HasValue)
			shared.m_deflectionForce = config.BlockForce.Value;
		if (config.BlockForcePerLevel.HasValue)
			shared.m_deflectionForcePerLevel = config.BlockForcePerLevel.Value;
		if (config.ParryBonus.HasValue)
			shared.m_timedBlockBonus = config.ParryBonus.Value;
		if (config.Armor.HasValue)
			shared.m_armor = config.Armor.Value;
		if (config.ArmorPerLevel.HasValue)
			shared.m_armorPerLevel = config.ArmorPerLevel.Value;

		// Resistances
		SetDamageModifier(shared, HitData.DamageType.Blunt, config.BluntResistance);
		SetDamageModifier(shared, HitData.DamageType.Slash, config.SlashResistance);
		SetDamageModifier(shared, HitData.DamageType.Pierce, config.PierceResistance);
		SetDamageModifier(shared, HitData.DamageType.Fire, config.FireResistance);
		SetDamageModifier(shared, HitData.DamageType.Frost, config.FrostResistance);
		SetDamageModifier(shared, HitData.DamageType.Lightning, config.LightningResistance);
		SetDamageModifier(shared, HitData.DamageType.Poison, config.PoisonResistance);

		// Tools
		if (config.ToolTier.HasValue)
			shared.m_toolTier = config.ToolTier.Value;

		// Food
		if (config.FoodHealth.HasValue)
			shared.m_food = config.FoodHealth.Value;
		if (config.FoodStamina.HasValue)
			shared.m_foodStamina = config.FoodStamina.Value;
		if (config.FoodEitr.HasValue)
			shared.m_foodEitr = config.FoodEitr.Value;
		if (config.FoodDuration.HasValue)
			shared.m_foodBurnTime = config.FoodDuration.Value;
		if (config.FoodHealthRegen.HasValue)
			shared.m_foodRegen = config.FoodHealthRegen.Value;

		// Modifiers
		if (config.EitrRegenModifier.HasValue)
			shared.m_eitrRegenModifier = config.EitrRegenModifier.Value;
		if (config.HomeItemsStaminaModifier.HasValue)
			shared.m_homeItemsStaminaModifier = config.HomeItemsStaminaModifier.Value;
		if (config.HeatResistanceModifier.HasValue)
			shared.m_heatResistanceModifier = config.HeatResistanceModifier.Value;
		if (config.JumpStaminaModifier.HasValue)
			shared.m_jumpStaminaModifier = config.JumpStaminaModifier.Value;
		if (config.AttackStaminaModifier.HasValue)
			shared.m_attackStaminaModifier = config.AttackStaminaModifier.Value;
		if (config.BlockStaminaModifier.HasValue)
			shared.m_blockStaminaModifier = config.BlockStaminaModifier.Value;
		if (config.DodgeStaminaModifier.HasValue)
			shared.m_dodgeStaminaModifier = config.DodgeStaminaModifier.Value;
		if (config.SwimStaminaModifier.HasValue)
			shared.m_swimStaminaModifier = config.SwimStaminaModifier.Value;
		if (config.SneakStaminaModifier.HasValue)
			shared.m_sneakStaminaModifier = config.SneakStaminaModifier.Value;
		if (config.RunStaminaModifier.HasValue)
			shared.m_runStaminaModifier = config.RunStaminaModifier.Value;

		// Status effects: an empty name clears the effect, a name ObjectDB does not know is skipped
		if (config.ConsumeStatusEffect != null)
			shared.m_consumeStatusEffect = StatusEffectOrCurrent(config.ConsumeStatusEffect, shared.m_consumeStatusEffect);
		if (config.EquipStatusEffect != null)
			shared.m_equipStatusEffect = StatusEffectOrCurrent(config.EquipStatusEffect, shared.m_equipStatusEffect);
		if (config.AttackStatusEffect != null)
			shared.m_attackStatusEffect = StatusEffectOrCurrent(config.AttackStatusEffect, shared.m_attackStatusEffect);
		if (config.AttackStatusEffectChance.HasValue)
			shared.m_attackStatusEffectChance = config.AttackStatusEffectChance.Value;

		// Attack
		if (config.Knockback.HasValue)
			shared.m_attackForce = config.Knockback.Value;
		if (config.BackstabBonus.HasValue)
			shared.m_backstabBonus = config.BackstabBonus.Value;

		var attack = shared.m_attack;
		if (attack != null)
		{
			if (config.AttackStamina.HasValue)
				attack.m_attackStamina = config.AttackStamina.Value;
			if (config.HealthCost.HasValue)
				attack.m_attackHealth = config.HealthCost.Value;
			if (config.HealthCostPercentage.HasValue)
				attack.m_attackHealthPercentage = config.HealthCostPercentage.Value;
			if (config.EitrCost.HasValue)
				attack.m_attackEitr = config.EitrCost.Value;
			if (config.ProjectileCount.HasValue)
				attack.m_projectiles = config.ProjectileCount.Value;

			// Projectile and its area of effect, on the attack's projectile prefab
			var projectilePrefab = attack.m_attackProjectile;
			var projectile = projectilePrefab != null ? projectilePrefab.GetComponent<Projectile>() : null;
			if (projectile != null)
			{
				if (config.ProjectileAOE.HasValue)
					projectile.m_aoe = config.ProjectileAOE.Value;
				if (!string.IsNullOrEmpty(config.ProjectileSpawnOnHit) && FindPrefab(config.ProjectileSpawnOnHit) is { } spawnOnHit)
					projectile.m_spawnOnHit = spawnOnHit;
				if (config.ProjectileSpawnCount.HasValue)
					projectile.m_spawnCount = config.ProjectileSpawnCount.Value;

				var aoe = projectilePrefab.GetComponent<Aoe>();
				if (aoe != null)
				{
					if (config.AOERadius.HasValue)
						aoe.m_radius = config.AOERadius.Value;
					if (config.AOEScaleDamageByDistance.HasValue)
						aoe.m_scaleDamageByDistance = config.AOEScaleDamageByDistance.Value;
					if (config.AOEStatusEffect != null)
						aoe.m_statusEffect = config.AOEStatusEffect;
					if (config.AOEHitOwner.HasValue)
						aoe.m_hitOwner = config.AOEHitOwner.Value;
					if (config.AOEHitFriendly.HasValue)
						aoe.m_hitFriendly = config.AOEHitFriendly.Value;
					if (config.AOEHitEnemy.HasValue)
						aoe.m_hitEnemy = config.AOEHitEnemy.Value;
					if (config.AOEHitCharacters.HasValue)
						aoe.m_hitCharacters = config.AOEHitCharacters.Value;
					if (config.AOEHitProps.HasValue)
						aoe.m_hitProps = config.AOEHitProps.Value;
				}
			}
		}

		// Damage
		if (config.DamageTrue.HasValue)
			shared.m_damages.m_damage = config.DamageTrue.Value;
		if (config.DamageTruePerLevel.HasValue)
			shared.m_damagesPerLevel.m_damage = config.DamageTruePerLevel.Value;
		if (config.DamageSlash.HasValue)
			shared.m_damages.m_slash = config.DamageSlash.Value;
		if (config.DamageSlashPerLevel.HasValue)
			shared.m_damagesPerLevel.m_slash = config.DamageSlashPerLevel.Value;
		if (config.DamagePierce.HasValue)
			shared.m_damages.m_pierce = config.DamagePierce.Value;
		if (config.DamagePiercePerLevel.HasValue)
			shared.m_damagesPerLevel.m_pierce = config.DamagePiercePerLevel.Value;
		if (config.DamageBlunt.HasValue)
			shared.m_damages.m_blunt = config.DamageBlunt.Value;
		if (config.DamageBluntPerLevel.HasValue)
			shared.m_damagesPerLevel.m_blunt = config.DamageBluntPerLevel.Value;
		if (config.DamageChop.HasValue)
			shared.m_damages.m_chop = config.DamageChop.Value;
		if (config.DamageChopPerLevel.HasValue)
			shared.m_damagesPerLevel.m_chop = config.DamageChopPerLevel.Value;
		if (config.DamagePickaxe.HasValue)
			shared.m_damages.m_pickaxe = config.DamagePickaxe.Value;
		if (config.DamagePickaxePerLevel.HasValue)
			shared.m_damagesPerLevel.m_pickaxe = config.DamagePickaxePerLevel.Value;
		if (config.DamageFire.HasValue)
			shared.m_damages.m_fire = config.DamageFire.Value;
		if (config.DamageFirePerLevel.HasValue)
			shared.m_damagesPerLevel.m_fire = config.DamageFirePerLevel.Value;
		if (config.DamagePoison.HasValue)
			shared.m_damages.m_poison = config.DamagePoison.Value;
		if (config.DamagePoisonPerLevel.HasValue)
			shared.m_damagesPerLevel.m_poison = config.DamagePoisonPerLevel.Value;
		if (config.DamageFrost.HasValue)
			shared.m_damages.m_frost = config.DamageFrost.Value;
		if (config.DamageFrostPerLevel.HasValue)
			shared.m_damagesPerLevel.m_frost = config.DamageFrostPerLevel.Value;
		if (config.DamageLightning.HasValue)
			shared.m_damages.m_lightning = config.DamageLightning.Value;
		if (config.DamageLightningPerLevel.HasValue)
			shared.m_damagesPerLevel.m_lightning = config.DamageLightningPerLevel.Value;
		if (config.DamageSpirit.HasValue)
			shared.m_damages.m_spirit = config.DamageSpirit.Value;
		if (config.DamageSpiritPerLevel.HasValue)
			shared.m_damagesPerLevel.m_spirit = config.DamageSpiritPerLevel.Value;
	}

	/// <summary>
	/// The recipe settings of the default recipe. A station replaces the item's stations: a
	/// CraftingTable name, or any other name as a custom station prefab. Listed ingredients replace
	/// the item's; an upgrade ingredient listed before keeps its quality.
	/// </summary>
	private static void ApplyRecipe(ItemManager.Item item, ItemConfig config)
	{
		if (config.CraftingStation != null)
		{
			int level = config.StationLevel ?? item.Crafting.Stations.FirstOrDefault()?.level ?? 1;
			item.Crafting.Stations.Clear();
			if (Enum.TryParse<ItemManager.CraftingTable>(config.CraftingStation, out var table))
				item.Crafting.Add(table, level);
			else if (config.CraftingStation.Length > 0)
				item.Crafting.Add(config.CraftingStation, level);
		}
		else if (config.StationLevel.HasValue)
		{
			foreach (var station in item.Crafting.Stations)
				station.level = config.StationLevel.Value;
		}

		if (config.MaximumStationLevel.HasValue)
			item.MaximumRequiredStationLevel = config.MaximumStationLevel.Value;

		if (config.RequiredItems != null)
		{
			item.RequiredItems.Requirements.Clear();
			foreach (var requiredItem in config.RequiredItems)
				item.RequiredItems.Add(requiredItem.Key, requiredItem.Value);
		}

		if (config.RequiredUpgradeItems != null)
		{
			var qualityByItem = new Dictionary<string, int>();
			foreach (var requirement in item.RequiredUpgradeItems.Requirements)
				qualityByItem[requirement.itemName] = requirement.quality;
			item.RequiredUpgradeItems.Requirements.Clear();
			foreach (var upgradeItem in config.RequiredUpgradeItems)
			{
				qualityByItem.TryGetValue(upgradeItem.Key, out var quality);
				item.RequiredUpgradeItems.Add(upgradeItem.Key, upgradeItem.Value, quality);
			}
		}

		if (config.CraftAmount.HasValue)
			item.CraftAmount = config.CraftAmount.Value;

		if (item.Recipes.TryGetValue("", out var recipe) && recipe != null)
		{
			if (config.RequireOneIngredient.HasValue)
				recipe.RequireOnlyOneIngredient = config.RequireOneIngredient.Value;
			if (config.QualityMultiplier.HasValue)
				recipe.QualityResultAmountMultiplier = config.QualityMultiplier.Value;
		}
	}

	/// <summary>
	/// The listed creatures replace the item's drop sources. A creature listed before keeps its
	/// amounts and level multiplier; a new one drops one item.
	/// </summary>
	private static void ApplyDrops(ItemManager.Item item, ItemConfig config)
	{
		if (config.Drops == null)
			return;

		var previousDrops = item.DropsFrom.Drops.Where(drop => drop != null).ToList();
		item.DropsFrom.Drops.Clear();
		foreach (var drop in config.Drops)
		{
			var previous = previousDrops.FirstOrDefault(target => target.creature == drop.Key);
			if (previous != null)
				item.DropsFrom.Add(drop.Key, drop.Value, previous.min, previous.max, previous.levelMultiplier);
			else
				item.DropsFrom.Add(drop.Key, drop.Value);
		}
	}

	/// <summary>
	/// The usual game type of each group that the file's item_type can name.
	/// </summary>
	private static readonly Dictionary<string, ItemDrop.ItemData.ItemType> GroupItemTypes = new()
	{
		["Weapon"] = ItemDrop.ItemData.ItemType.OneHandedWeapon,
		["Armor"] = ItemDrop.ItemData.ItemType.Chest,
		["Generic"] = ItemDrop.ItemData.ItemType.None,
	};

	/// <summary>
	/// Replaces the item's modifier for one damage type. A value that does not parse is skipped.
	/// </summary>
	private static void SetDamageModifier(ItemDrop.ItemData.SharedData shared, HitData.DamageType damageType, string? value)
	{
		if (string.IsNullOrEmpty(value) || !Enum.TryParse<HitData.DamageModifier>(value, out var modifier))
			return;
		shared.m_damageModifiers ??= new List<HitData.DamageModPair>();
		shared.m_damageModifiers.RemoveAll(pair => pair.m_type == damageType);
		shared.m_damageModifiers.Add(new HitData.DamageModPair { m_type = damageType, m_modifier = modifier });
	}

	/// <summary>
	/// The status effect a name in the file stands for: none for an empty name, the current one
	/// for a name ObjectDB does not know. Attack uses it too.
	/// </summary>
	internal static StatusEffect? StatusEffectOrCurrent(string name, StatusEffect? current)
	{
		if (name.Length == 0)
			return null;
		var statusEffects = ObjectDB.instance != null ? ObjectDB.instance.m_StatusEffects : null;
		var statusEffect = statusEffects?.FirstOrDefault(effect => effect != null && effect.name == name);
		return statusEffect != null ? statusEffect : current;
	}

	private static GameObject? FindPrefab(string prefabName)
	{
		GameObject? prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(prefabName) : null;
		if (prefab == null && ObjectDB.instance != null)
			prefab = ObjectDB.instance.GetItemPrefab(prefabName);
		return prefab;
	}
}
