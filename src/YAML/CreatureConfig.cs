using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace WildBears.YAML;

/// <summary>
/// One creature entry of Creatures.yml, keyed by prefab name. Every value is nullable: null means
/// "not set", so applying leaves the prefab's own value in place and a refresh fills it from the
/// prefab. Under the underscored naming convention a property such as WalkSpeed reads the key
/// walk_speed. Names with a run of capitals (SFX, VFX) would become s_f_x there, so those carry
/// the key the file is written with.
/// </summary>
public class CreatureConfig
{
	// Display
	public string? Name { get; set; }

	// Creature stats; the stamina values belong to the saddle
	public float? Health { get; set; }
	public float? Stamina { get; set; }
	public float? StaminaRegen { get; set; }
	public float? StaminaRegenHungry { get; set; }

	/// <summary>
	/// Damage type name (Blunt, Slash, ...) to modifier name (Normal, Resistant, ...).
	/// </summary>
	public Dictionary<string, string>? DamageModifiers { get; set; }

	// Movement - ground
	public float? CrouchSpeed { get; set; }
	public float? WalkSpeed { get; set; }
	public float? Speed { get; set; }
	public float? RunSpeed { get; set; }
	public float? TurnSpeed { get; set; }
	public float? RunTurnSpeed { get; set; }
	public float? Acceleration { get; set; }

	// Movement - jumping
	public float? JumpForce { get; set; }
	public float? JumpForceForward { get; set; }
	public float? JumpForceTiredFactor { get; set; }
	public float? JumpStaminaUsage { get; set; }
	public float? AirControl { get; set; }

	// Movement - swimming
	public bool? CanSwim { get; set; }
	public float? SwimDepth { get; set; }
	public float? SwimSpeed { get; set; }
	public float? SwimTurnSpeed { get; set; }
	public float? SwimAcceleration { get; set; }

	// AI - detection
	public float? ViewRange { get; set; }
	public float? ViewAngle { get; set; }
	public float? HearRange { get; set; }
	/// <summary>
	/// Written as a number; any value above 0 turns mist vision on.
	/// </summary>
	public float? MistVision { get; set; }

	// AI - aggression
	public float? AlertRange { get; set; }
	public float? MaxChaseDistance { get; set; }
	public bool? AttackPlayerObjects { get; set; }
	public bool? EnableHuntPlayer { get; set; }
	public bool? CirculateWhileCharging { get; set; }
	public bool? Aggravatable { get; set; }

	// Environmental tolerances
	public bool? TolerateFire { get; set; }
	public bool? TolerateWater { get; set; }
	public bool? TolerateSmoke { get; set; }
	public bool? TolerateTar { get; set; }

	// Environmental avoidance
	public bool? AvoidFire { get; set; }
	public bool? AfraidOfFire { get; set; }
	public bool? AvoidWater { get; set; }

	// Taming
	public bool? CanBeTamed { get; set; }
	/// <summary>
	/// A Character.Faction member name.
	/// </summary>
	public string? Faction { get; set; }
	/// <summary>
	/// Comma-separated item prefab names.
	/// </summary>
	public string? FoodItems { get; set; }
	public float? FedDuration { get; set; }
	public float? TamingTime { get; set; }

	// Food healing
	public List<string>? FoodWhitelist { get; set; }
	public List<string>? FoodBlacklist { get; set; }
	public Dictionary<string, float>? FlatHealItems { get; set; }
	public float? FoodHealMultiplier { get; set; }
	public float? FoodHealCooldown { get; set; }

	// Armor buffer
	public float? ArmorBufferAmount { get; set; }
	public float? ArmorRegenRate { get; set; }
	public float? ArmorRegenDelay { get; set; }

	// Rest system
	public bool? RestEnabled { get; set; }
	/// <summary>
	/// HH:MM or a 0-1 fraction of the day, kept as text.
	/// </summary>
	public string? RestStartTime { get; set; }
	public string? RestEndTime { get; set; }
	public string? RestPiecePrefab { get; set; }
	public float? RestRadius { get; set; }
	public float? RestHealthRegen { get; set; }
	public float? RestStaminaRegen { get; set; }
	public float? RestArmorRegen { get; set; }
	[YamlMember(Alias = "rest_start_sfx")]
	public string? RestStartSFX { get; set; }
	[YamlMember(Alias = "rest_start_vfx")]
	public string? RestStartVFX { get; set; }
	[YamlMember(Alias = "rest_end_sfx")]
	public string? RestEndSFX { get; set; }
	[YamlMember(Alias = "rest_end_vfx")]
	public string? RestEndVFX { get; set; }

	// Respawn
	public bool? RespawnEnabled { get; set; }
	public float? RespawnCooldown { get; set; }
	public string? RespawnPiecePrefab { get; set; }
	public bool? RespawnSaveInventory { get; set; }
	public bool? RespawnDropTombstone { get; set; }
	public string? RespawnTombstonePrefab { get; set; }
	[YamlMember(Alias = "respawn_sfx")]
	public string? RespawnSFX { get; set; }
	[YamlMember(Alias = "respawn_vfx")]
	public string? RespawnVFX { get; set; }

	// Spawning; the enum-like values hold member names of the CreatureManager enums
	public bool? CanSpawn { get; set; }
	public bool? SpawnsTamed { get; set; }
	public string? Biome { get; set; }
	public string? SpecificSpawnArea { get; set; }
	public string? ForestSpawn { get; set; }
	public float? SpawnAltitude { get; set; }
	public RangeConfig? RequiredAltitude { get; set; }
	public RangeConfig? RequiredOceanDepth { get; set; }
	public string? SpecificSpawnTime { get; set; }
	public string? RequiredGlobalKey { get; set; }
	public string? RequiredWeather { get; set; }
	/// <summary>
	/// Percent.
	/// </summary>
	public float? SpawnChance { get; set; }
	public int? Maximum { get; set; }
	public int? CheckSpawnInterval { get; set; }
	public RangeConfig? GroupSize { get; set; }
	public bool? CanHaveStars { get; set; }
	public bool? AttackImmediately { get; set; }

	// Drops, keyed by item prefab name
	public Dictionary<string, DropConfig>? Drops { get; set; }
}
