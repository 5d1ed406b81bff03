using JetBrains.Annotations;
using ServerSync;
using UnityEngine;
using WildBears.YAML.Utils;
using YamlDotNet.Serialization;

namespace WildBears.YAML;

/// <summary>
/// One attack item entry of Attacks.yml, keyed by the attack item's prefab name. Null means "not
/// set": applying leaves the prefab's value and a refresh fills it from the prefab.
/// </summary>
public class AttackStats
{
	public DamageValues? Damage { get; set; }

	// Knockback and physics
	public float? Knockback { get; set; }
	public float? BackstabBonus { get; set; }
	public float? AttackStamina { get; set; }

	// Multipliers
	public float? DamageMultiplier { get; set; }
	public float? ForceMultiplier { get; set; }
	public float? StaggerMultiplier { get; set; }

	/// <summary>
	/// The status effect's name in ObjectDB. An empty name removes the effect.
	/// </summary>
	public string? AttackStatusEffect { get; set; }
	public float? AttackStatusEffectChance { get; set; }

	// Hit detection
	public float? AttackRange { get; set; }
	public float? AttackAngle { get; set; }
	public float? AttackHeight { get; set; }
	public float? AttackRayWidth { get; set; }

	// AI behaviour; the keys are spelled ai_ rather than the convention's a_i_
	[YamlMember(Alias = "ai_attack_range")]
	public float? AIAttackRange { get; set; }
	[YamlMember(Alias = "ai_attack_range_min")]
	public float? AIAttackRangeMin { get; set; }
	[YamlMember(Alias = "ai_attack_interval")]
	public float? AIAttackInterval { get; set; }
	[YamlMember(Alias = "ai_attack_max_angle")]
	public float? AIAttackMaxAngle { get; set; }

	// Animation
	public float? SpeedFactor { get; set; }

	public int? ToolTier { get; set; }

	/// <summary>
	/// The mount's stamina cost for this attack when per-attack values are on. 0 or less means the
	/// global cost. It is not a game field, so applying leaves the item alone.
	/// </summary>
	public float? Stamina { get; set; }
	/// <summary>
	/// The mount's cooldown in seconds after this attack when per-attack values are on. 0 or less
	/// means the global cooldown.
	/// </summary>
	public float? Cooldown { get; set; }
}

/// <summary>
/// The damage of an attack item per damage type. True is the game's untyped damage.
/// </summary>
public class DamageValues
{
	public float? True { get; set; }
	public float? Slash { get; set; }
	public float? Pierce { get; set; }
	public float? Blunt { get; set; }
	public float? Chop { get; set; }
	public float? Pickaxe { get; set; }
	public float? Fire { get; set; }
	public float? Poison { get; set; }
	public float? Frost { get; set; }
	public float? Lightning { get; set; }
	public float? Spirit { get; set; }
}

/// <summary>
/// Static holder for the attack item configs, keyed by prefab name. It reads and writes
/// Attacks.yml, keeps the host's copy in the synced value and applies the entries to the attack
/// items' shared item data.
/// </summary>
[PublicAPI]
public static class Attack
{
	private static readonly YamlFile<AttackStats> _file = new("Attacks.yml", "AttackConfigYaml", "attack", "Attack", new[]
	{
		"# Damage, hit detection and AI values of the mount attack items, keyed by prefab name",
		"# stamina / cooldown: per-attack mount values, used when UsePerAttackValues is on (0 = global value)",
	}, ApplyConfigs);

	public static void Initialize(ConfigSync configSync) => _file.Initialize(configSync);

	/// <summary>
	/// The first registration for a prefab wins; later ones with the same name are ignored.
	/// </summary>
	public static void RegisterAttack(string prefabName, AttackStats stats)
	{
		if (string.IsNullOrEmpty(prefabName) || stats == null)
			return;
		_file.Configs.TryAdd(prefabName, stats);
	}

	public static AttackStats? GetConfig(string prefabName) => _file.GetConfig(prefabName);

	/// <summary>
	/// The per-attack stamina cost, or null when the attack has no entry.
	/// </summary>
	public static float? GetAttackStaminaCost(string prefabName) => GetConfig(prefabName)?.Stamina;

	/// <summary>
	/// The per-attack cooldown, or null when the attack has no entry.
	/// </summary>
	public static float? GetAttackCooldown(string prefabName) => GetConfig(prefabName)?.Cooldown;

	/// <summary>
	/// Merges the registered defaults with the file (file entries win), writes the file and applies
	/// the entries. A file that does not parse is logged and left as it is.
	/// </summary>
	public static void FinalizeAndSave() => _file.FinalizeAndSave();

	/// <summary>
	/// Reloads the file and applies it, on the server or a game with no network instance only.
	/// </summary>
	public static void ReloadAndApply() => _file.ReloadAndApply();

	/// <summary>
	/// Applies every entry to its attack item. The prefab is looked up in ObjectDB, then in
	/// ZNetScene; while neither runs nothing is found, and the next apply (the refresh at game
	/// start saves and applies again) catches up.
	/// </summary>
	private static void ApplyConfigs()
	{
		foreach (var kvp in _file.Configs)
		{
			if (kvp.Value == null)
				continue;
			var prefab = FindPrefab(kvp.Key);
			if (prefab != null)
			{
				ApplyConfig(prefab, kvp.Value);
			}
		}
	}

	private static GameObject? FindPrefab(string prefabName)
	{
		GameObject? prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(prefabName) : null;
		if (prefab == null && ZNetScene.instance != null)
			prefab = ZNetScene.instance.GetPrefab(prefabName);
		return prefab;
	}

	/// <summary>
	/// The reverse of the registration's extraction: each set value goes into the item's shared
	/// data, its damages or its primary attack.
	/// </summary>
	private static void ApplyConfig(GameObject prefab, AttackStats config)
	{
		var itemDrop = prefab.GetComponent<ItemDrop>();
		if (itemDrop == null || itemDrop.m_itemData?.m_shared == null)
			return;
		var shared = itemDrop.m_itemData.m_shared;

		if (config.Damage != null)
		{
			if (config.Damage.True.HasValue)
				shared.m_damages.m_damage = config.Damage.True.Value;
			if (config.Damage.Slash.HasValue)
				shared.m_damages.m_slash = config.Damage.Slash.Value;
			if (config.Damage.Pierce.HasValue)
				shared.m_damages.m_pierce = config.Damage.Pierce.Value;
			if (config.Damage.Blunt.HasValue)
				shared.m_damages.m_blunt = config.Damage.Blunt.Value;
			if (config.Damage.Chop.HasValue)
				shared.m_damages.m_chop = config.Damage.Chop.Value;
			if (config.Damage.Pickaxe.HasValue)
				shared.m_damages.m_pickaxe = config.Damage.Pickaxe.Value;
			if (config.Damage.Fire.HasValue)
				shared.m_damages.m_fire = config.Damage.Fire.Value;
			if (config.Damage.Poison.HasValue)
				shared.m_damages.m_poison = config.Damage.Poison.Value;
			if (config.Damage.Frost.HasValue)
				shared.m_damages.m_frost = config.Damage.Frost.Value;
			if (config.Damage.Lightning.HasValue)
				shared.m_damages.m_lightning = config.Damage.Lightning.Value;
			if (config.Damage.Spirit.HasValue)
				shared.m_damages.m_spirit = config.Damage.Spirit.Value;
		}

		if (config.Knockback.HasValue)
			shared.m_attackForce = config.Knockback.Value;
		if (config.BackstabBonus.HasValue)
			shared.m_backstabBonus = config.BackstabBonus.Value;

		// An empty name clears the effect. A name ObjectDB does not know is skipped.
		if (config.AttackStatusEffect != null)
			shared.m_attackStatusEffect = Item.StatusEffectOrCurrent(config.AttackStatusEffect, shared.m_attackStatusEffect);
		if (config.AttackStatusEffectChance.HasValue)
			shared.m_attackStatusEffectChance = config.AttackStatusEffectChance.Value;

		if (config.AIAttackRange.HasValue)
			shared.m_aiAttackRange = config.AIAttackRange.Value;
		if (config.AIAttackRangeMin.HasValue)
			shared.m_aiAttackRangeMin = config.AIAttackRangeMin.Value;
		if (config.AIAttackInterval.HasValue)
			shared.m_aiAttackInterval = config.AIAttackInterval.Value;
		if (config.AIAttackMaxAngle.HasValue)
			shared.m_aiAttackMaxAngle = config.AIAttackMaxAngle.Value;

		if (config.ToolTier.HasValue)
			shared.m_toolTier = config.ToolTier.Value;

		var attack = shared.m_attack;
		if (attack != null)
		{
			if (config.AttackStamina.HasValue)
				attack.m_attackStamina = config.AttackStamina.Value;
			if (config.DamageMultiplier.HasValue)
				attack.m_damageMultiplier = config.DamageMultiplier.Value;
			if (config.ForceMultiplier.HasValue)
				attack.m_forceMultiplier = config.ForceMultiplier.Value;
			if (config.StaggerMultiplier.HasValue)
				attack.m_staggerMultiplier = config.StaggerMultiplier.Value;
			if (config.AttackRange.HasValue)
				attack.m_attackRange = config.AttackRange.Value;
			if (config.AttackAngle.HasValue)
				attack.m_attackAngle = config.AttackAngle.Value;
			if (config.AttackHeight.HasValue)
				attack.m_attackHeight = config.AttackHeight.Value;
			if (config.AttackRayWidth.HasValue)
				attack.m_attackRayWidth = config.AttackRayWidth.Value;
			if (config.SpeedFactor.HasValue)
				attack.m_speedFactor = config.SpeedFactor.Value;
		}
	}
}
