/*
 * Loads the mod's sound and visual effect prefabs out of one asset bundle and exposes each one as
 * a static GameObject property for other code to use. RegisterAll is the single entry point. It
 * passes the bundle name to five private group methods, and each of those calls ItemManager's
 * PrefabManager.RegisterPrefab once per prefab name and stores the returned object. Every property
 * holds null until RegisterAll has run, so anything that reads one must run after it. Sound
 * prefabs are named with an sfx_wb_ prefix and visual ones with fx_wb_, and each string must match
 * the bundle's asset name exactly.
 */
using ItemManager;
using UnityEngine;

namespace WildBears.Registration;

/// <summary>
/// Holds no state besides the properties below, and every setter is private, so only the Register
/// methods in this class can change them; a value stays put until RegisterAll runs again.
/// </summary>
public static class Effect
{
    #region Sound Effects
    
    // Bear Sound Effects
    public static GameObject BearIdleSFX { get; private set; } = null!;
    /// <summary>
    /// Like every property here, this is null at runtime until its Register method runs, because
    /// null! only silences the compiler's nullable warning and still stores null.
    /// </summary>
    public static GameObject BearAlertedSFX { get; private set; } = null!;
    public static GameObject BearRoarSFX { get; private set; } = null!;
    public static GameObject BearBirthSFX { get; private set; } = null!;
    public static GameObject BearPetSFX { get; private set; } = null!;
    public static GameObject BearTamedSFX { get; private set; } = null!;
    public static GameObject BearCritSFX { get; private set; } = null!;
    public static GameObject BearBackstabSFX { get; private set; } = null!;
    public static GameObject BearDeathSFX { get; private set; } = null!;
    public static GameObject BearCorpseDestructionSmallSFX { get; private set; } = null!;
    public static GameObject BearCorpseDestructionMediumSFX { get; private set; } = null!;
    public static GameObject BearCorpseDestructionLargeSFX { get; private set; } = null!;
    public static GameObject BearAttackHitSFX { get; private set; } = null!;

    // Pondnoodle Sound Effects
    public static GameObject PondNoodlePetSFX { get; private set; } = null!;
    public static GameObject PondNoodleTamedSFX { get; private set; } = null!;
    public static GameObject PondNoodleCritSFX { get; private set; } = null!;
    public static GameObject PondNoodleBackstabSFX { get; private set; } = null!;
    public static GameObject PondNoodleAttackTriggerSFX { get; private set; } = null!;
    public static GameObject PondNoodleAttackSFX { get; private set; } = null!;
    public static GameObject PondNoodleAttackHitSFX { get; private set; } = null!;
    public static GameObject PondNoodleLeechAttackHitSFX { get; private set; } = null!;
    public static GameObject PondNoodleLeechHitSFX { get; private set; } = null!;
    public static GameObject PondNoodleIdleSFX { get; private set; } = null!;
    public static GameObject PondNoodleLeechDeathSFX { get; private set; } = null!;
    public static GameObject PondNoodleTauntSFX { get; private set; } = null!;

    // Environment Sound Effects
    public static GameObject WoodPlaceSFX { get; private set; } = null!;
    public static GameObject WoodDestroyedSFX { get; private set; } = null!;
    public static GameObject StonePlaceSFX { get; private set; } = null!;
    public static GameObject StoneDestroyedSFX { get; private set; } = null!;
    public static GameObject PickablePickSFX { get; private set; } = null!;
    public static GameObject PickableBonusSFX { get; private set; } = null!;

    // Other Sound Effects
    public static GameObject PlayerWhistleSFX { get; private set; } = null!;

    #endregion

    #region VFX Effects

    // Bear VFX Effects
    public static GameObject BearPetVFX { get; private set; } = null!;
    /// <summary>
    /// It is declared between Pet and Tamed but assigned after Tamed in RegisterBearEffects;
    /// declaration order carries no meaning, and only the prefab string decides what is loaded.
    /// </summary>
    public static GameObject BearSoothedVFX { get; private set; } = null!;
    public static GameObject BearTamedVFX { get; private set; } = null!;
    public static GameObject BearLoveVFX { get; private set; } = null!;
    public static GameObject BearBirthVFX { get; private set; } = null!;
    public static GameObject BearHitVFX { get; private set; } = null!;
    public static GameObject BearCritVFX { get; private set; } = null!;
    public static GameObject BearHitsparksVFX { get; private set; } = null!;
    public static GameObject BearBackstabVFX { get; private set; } = null!;
    public static GameObject BearDeathVFX { get; private set; } = null!;
    public static GameObject BearCorpseDestructionSmallVFX { get; private set; } = null!;
    public static GameObject BearCorpseDestructionMediumVFX { get; private set; } = null!;
    public static GameObject BearCorpseDestructionLargeVFX { get; private set; } = null!;
    public static GameObject BearWaterSurfaceVFX { get; private set; } = null!;

    // Pondnoodle VFX Effects
    public static GameObject PondNoodleAttackTriggerVFX { get; private set; } = null!;
    public static GameObject PondNoodleCritVFX { get; private set; } = null!;
    public static GameObject PondNoodleHitsparksVFX { get; private set; } = null!;
    public static GameObject PondNoodleBackstabVFX { get; private set; } = null!;
    public static GameObject PondNoodleHurtVFX { get; private set; } = null!;
    public static GameObject PondNoodleDeathVFX { get; private set; } = null!;
    public static GameObject PondNoodleWatersurfaceVFX { get; private set; } = null!;

    // Environment VFX Effects
    public static GameObject WoodDestroyedVFX { get; private set; } = null!;
    /// <summary>
    /// It has no matching sound property: wood and stone get place and destroyed sounds, while
    /// bamboo gets only this visual.
    /// </summary>
    public static GameObject BambooDestroyedVFX { get; private set; } = null!;
    public static GameObject StoneHitVFX { get; private set; } = null!;
    public static GameObject StoneDestroyedVFX { get; private set; } = null!;
    public static GameObject PickablePickVFX { get; private set; } = null!;
    public static GameObject PickableBonusVFX { get; private set; } = null!;
    
    // Footstep Sound Effects
    public static GameObject CreatureFootstepSwimSFX { get; private set; } = null!;
    
    // Footstep VFX Effects
    public static GameObject CreatureFootstepJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepRunVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepClimbVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepGroundClimbVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepWaterVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepTarVFX { get; private set; } = null!;

    /// <summary>
    /// The three landing visuals load from prefabs named fx_wb_creature_land..., without the
    /// footstep_ segment the other footstep names carry, so the strings must stay exactly as
    /// written.
    /// </summary>
    public static GameObject CreatureFootstepLandVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepLandWaterVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepLandTarVFX { get; private set; } = null!;

    public static GameObject CreatureFootstepGrassLandVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepGrassJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepGrassRunVFX { get; private set; } = null!;

    public static GameObject CreatureFootstepWoodLandVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepWoodJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepWoodRunVFX { get; private set; } = null!;

    public static GameObject CreatureFootstepStoneLandVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepStoneJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepStoneRunVFX { get; private set; } = null!;

    public static GameObject CreatureFootstepMudJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepMudRunVFX { get; private set; } = null!;

    public static GameObject CreatureFootstepSnowLandVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepSnowWalkVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepSnowJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepSnowRunVFX { get; private set; } = null!;

    public static GameObject CreatureFootstepAshLandVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepAshWalkVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepAshJogVFX { get; private set; } = null!;
    public static GameObject CreatureFootstepAshRunVFX { get; private set; } = null!;
    
    /// <summary>
    /// The lava splash visuals sit with the footstep set and are loaded by RegisterFootstepEffects,
    /// not by the environment group.
    /// </summary>
    public static GameObject CreatureLavasplashMediumVFX { get; private set; } = null!;
    public static GameObject CreatureLavasplashLargeVFX { get; private set; } = null!;
    
    #endregion
    
    /// <summary>
    /// Loads every effect from the bundle named by bundleName. Each of the five group methods
    /// writes its own separate set of properties, and together they assign every property declared
    /// above exactly once. A new property therefore needs its RegisterPrefab line in one of them,
    /// or it stays null.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
        // All five calls get the same bundle name, and none reads a property that another writes,
        // so their order only sets the order in which prefabs reach PrefabManager.
        RegisterBearEffects(bundleName);
        RegisterPondNoodleEffects(bundleName);
        RegisterEnvironmentEffects(bundleName);
        RegisterMiscEffects(bundleName);
        RegisterFootstepEffects(bundleName);
    }

    #region Effect Registration Method

    /// <summary>
    /// The string passed to RegisterPrefab is the lookup key, so a property name can differ from
    /// it, but the string has to match the asset.
    /// </summary>
    private static void RegisterBearEffects(string bundleName)
    {
        #region Sound Effects

        // For example, BearIdleSFX receives whatever RegisterPrefab returns for bundleName and
        // sfx_wb_bear_idle; every bear sound name here is sfx_wb_bear_ followed by the event in
        // snake case.
        BearIdleSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_idle");
        BearAlertedSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_alerted");
        BearRoarSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_roar");
        BearBirthSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_birth");
        BearPetSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_pet");
        BearTamedSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_tamed");
        BearCritSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_crit");
        BearBackstabSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_backstab");
        BearDeathSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_death");
        // The corpse destruction sizes small, medium and large each have a sound here and a visual
        // below with the same suffix.
        BearCorpseDestructionSmallSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_corpse_destruction_small");
        BearCorpseDestructionMediumSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_corpse_destruction_medium");
        BearCorpseDestructionLargeSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_corpse_destruction_large");
        BearAttackHitSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_bear_attack_hit");

        #endregion

        #region VFX Effects

        // Visual names mirror the sound names with fx_ in place of sfx_, as fx_wb_bear_pet does
        // sfx_wb_bear_pet. Soothed, love, hit, hitsparks and water_surface have a visual only, and
        // idle, alerted, roar and attack_hit have a sound only.
        BearPetVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_pet");
        BearTamedVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_tamed");
        BearSoothedVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_soothed");
        BearLoveVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_love");
        BearBirthVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_birth");
        BearHitVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_hit");
        BearCritVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_crit");
        BearHitsparksVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_hitsparks");
        BearBackstabVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_backstab");
        BearDeathVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_death");
        BearCorpseDestructionSmallVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_corpse_destruction_small");
        BearCorpseDestructionMediumVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_corpse_destruction_medium");
        BearCorpseDestructionLargeVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_corpse_destruction_large");
        // The bear name uses water_surface with an underscore, while the pondnoodle one below uses
        // watersurface; each must match its own asset.
        BearWaterSurfaceVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bear_water_surface");

        #endregion
    }

    /// <summary>
    /// Follows the same pattern for the pondnoodle, with the prefixes sfx_wb_pondnoodle_ and
    /// fx_wb_pondnoodle_.
    /// </summary>
    private static void RegisterPondNoodleEffects(string bundleName)
    {
        #region Sound Effects

        PondNoodlePetSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_pet");
        PondNoodleTamedSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_tamed");
        PondNoodleCritSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_crit");
        PondNoodleBackstabSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_backstab");
        // Attack trigger, attack and attack hit are three separate sound prefabs; of these, only
        // the trigger also has a visual in the block below.
        PondNoodleAttackTriggerSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_attack_trigger");
        PondNoodleAttackSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_attack");
        PondNoodleAttackHitSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_attack_hit");
        // The three leech sounds use this creature's prefix, and nothing in this class loads a
        // leech visual.
        PondNoodleLeechAttackHitSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_leech_attack_hit");
        PondNoodleLeechHitSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_leech_hit");
        PondNoodleIdleSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_idle");
        PondNoodleLeechDeathSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_leech_death");
        PondNoodleTauntSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pondnoodle_taunt");

        #endregion

        #region VFX Effects

        // Attack trigger, crit and backstab have both a sound and a visual; hitsparks, hurt, death
        // and watersurface are visual only here.
        PondNoodleAttackTriggerVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_attack_trigger");
        PondNoodleCritVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_crit");
        PondNoodleHitsparksVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_hitsparks");
        PondNoodleBackstabVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_backstab");
        PondNoodleHurtVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_hurt");
        PondNoodleDeathVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_death");
        PondNoodleWatersurfaceVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pondnoodle_watersurface");

        #endregion
    }

    /// <summary>
    /// Loads effects for wood, stone, bamboo and pickables, under the sfx_wb_ and fx_wb_ prefixes
    /// with no creature segment.
    /// </summary>
    private static void RegisterEnvironmentEffects(string bundleName)
    {
        #region Sound Effects

        // Environment sound effects
        WoodPlaceSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_wood_place");
        WoodDestroyedSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_wood_destroyed");
        StonePlaceSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_stone_place");
        StoneDestroyedSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_stone_destroyed");
        // Pickable pick and bonus each have a sound here and a visual with the same suffix below.
        PickablePickSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pickable_pick");
        PickableBonusSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_pickable_bonus");
        
        #endregion
        
        #region VFX Effects

        // Environment VFX effects
        WoodDestroyedVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_wood_destroyed");
        // Bamboo appears only in the visual set. The wood and stone place sounds have no visual,
        // and stone gets a hit visual with no sound.
        BambooDestroyedVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_bamboo_destroyed");
        StoneHitVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_stone_hit");
        StoneDestroyedVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_stone_destroyed");
        PickablePickVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pickable_pick");
        PickableBonusVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_pickable_bonus");
        
        #endregion
    }

    /// <summary>
    /// Loads the single player whistle sound, which fits none of the other groups.
    /// </summary>
    private static void RegisterMiscEffects(string bundleName)
    {
        #region Sound Effects 
        
        // Misc sound effects
        PlayerWhistleSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_player_whistle");
    
        #endregion
    }
    
    /// <summary>
    /// Loads the creature_ movement prefabs: one swim sound, then footstep, landing and lava splash
    /// visuals.
    /// </summary>
    private static void RegisterFootstepEffects(string bundleName)
    {
        #region Sound Effects

        CreatureFootstepSwimSFX = PrefabManager.RegisterPrefab(bundleName, "sfx_wb_creature_footstep_swim");
        
        #endregion

        #region VFX Effects

        // These generic jog, run, climb, ground climb, water and tar visuals carry no surface
        // name; the landing set follows them.
        CreatureFootstepJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_jog");
        CreatureFootstepRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_run");
        CreatureFootstepClimbVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_climb");
        CreatureFootstepGroundClimbVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_ground_climb");
        CreatureFootstepWaterVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_water");
        CreatureFootstepTarVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_tar");

        CreatureFootstepLandVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_land");
        CreatureFootstepLandWaterVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_land_water");
        CreatureFootstepLandTarVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_land_tar");

        // From here each surface has its own gait variants, and the sets differ: grass, wood and
        // stone have land, jog and run, mud has only jog and run, and snow and ash add walk.
        CreatureFootstepGrassLandVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_grass_land");
        CreatureFootstepGrassJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_grass_jog");
        CreatureFootstepGrassRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_grass_run");

        CreatureFootstepWoodLandVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_wood_land");
        CreatureFootstepWoodJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_wood_jog");
        CreatureFootstepWoodRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_wood_run");

        CreatureFootstepStoneLandVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_stone_land");
        CreatureFootstepStoneJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_stone_jog");
        CreatureFootstepStoneRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_stone_run");

        CreatureFootstepMudJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_mud_jog");
        CreatureFootstepMudRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_mud_run");

        CreatureFootstepSnowLandVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_snow_land");
        CreatureFootstepSnowWalkVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_snow_walk");
        CreatureFootstepSnowJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_snow_jog");
        CreatureFootstepSnowRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_snow_run");

        CreatureFootstepAshLandVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_ash_land");
        CreatureFootstepAshWalkVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_ash_walk");
        CreatureFootstepAshJogVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_ash_jog");
        CreatureFootstepAshRunVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_footstep_ash_run");

        // There are two lava splash sizes, medium and large, and no small one.
        CreatureLavasplashMediumVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_lavasplash_medium");
        CreatureLavasplashLargeVFX = PrefabManager.RegisterPrefab(bundleName, "fx_wb_creature_lavasplash_large");
        
        #endregion
    }

    #endregion
}
