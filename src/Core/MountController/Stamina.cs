/*
 * Gates and charges mounted jumps and attacks against the mount's stamina, which is read through
 * its Sadle and written into the mount character's networked ZDO. A postfix on Sadle.Awake
 * attaches a Stamina component to each managed saddle that has a character. Prefixes on
 * Character.Jump and Humanoid.StartAttack find that component and return false to cancel the
 * action when stamina or cooldown falls short. Attack cost and cooldown use positive per-attack
 * YAML values when enabled and global config otherwise, and one static timestamp holds the attack
 * cooldown for every mount.
 */
using HarmonyLib;
using UnityEngine;
using WildBears.Registration;
using WildBears.YAML;

namespace WildBears.Core.MountController;

public class Stamina : MonoBehaviour
{

    /// <summary>
    /// Shared by all instances; Update sets it once any saddle's stamina drops below the global
    /// attack cost, and this class never sets it back to false.
    /// </summary>
    internal static bool s_wasStaminaDrained = false;
    /// <summary>
    /// View of the saddle's character rather than of the saddle object, used for the validity and
    /// ownership checks and for writing stamina.
    /// </summary>
    private ZNetView m_nview = null;
    private Sadle m_saddle = null;
    
    // Attack cooldown tracking
    internal static float s_lastAttackTime = 0f;

    /// <summary>
    /// Runs when the saddle postfix adds this component, so the Sadle is already present; without a
    /// Sadle or character both fields stay null, which makes UseStamina do nothing and CanAttack
    /// return false.
    /// </summary>
    private void Awake()
    {
        m_saddle = GetComponent<Sadle>();
        m_nview = m_saddle?.GetCharacter()?.GetComponent<ZNetView>();
    }

    private void Update()
    {
        if (m_saddle != null)
        {
            // Compares against the global attack cost only, not a per-attack cost.
            float stamina = m_saddle.GetStamina();
            if (stamina < Config.AttackStaminaCost.Value)
                s_wasStaminaDrained = true;
        }
    }

    /// <summary>
    /// Charges stamina only when the whole amount is available; a short balance leaves it
    /// unchanged. Example: stamina 30 and amount 10 writes 20 to the s_stamina ZDO value.
    /// </summary>
    private void UseStamina(float amount)
    {
        if (!m_saddle || !m_nview || !m_nview.IsValid()) return;
        // Only the owning client writes; on other clients the call returns without charging.
        if (!m_nview.IsOwner()) return;

        float stamina = m_saddle.GetStamina();
        if (stamina < amount) return;

        float newStamina = Mathf.Max(0f, stamina - amount);
        m_nview.GetZDO()?.Set(ZDOVars.s_stamina, newStamina);
    }
    
    /// <summary>
    /// Stamina validation for an attack - for mount control
    /// </summary>
    public bool CanAttack(string attackPrefabName = null)
    {
        // With drain disabled every attack passes the stamina check; otherwise a missing saddle or
        // invalid view blocks it. Example: stamina 12 against a cost of 15 returns false.
        if (!Config.AttackStaminaDrain.Value) return true;
        if (!m_saddle || !m_nview || !m_nview.IsValid()) return false;
        
        float stamina = m_saddle.GetStamina();
        float attackCost = GetAttackStaminaCost(attackPrefabName);
        
        return stamina >= attackCost;
    }
    
    /// <summary>
    /// Unlike CanAttack it does not check the network view, and a missing saddle reads as 0
    /// stamina, so any positive cost refuses the jump.
    /// </summary>
    public bool CanJump()
    {
        if (!Config.JumpStaminaDrain.Value) return true;
        
        float stamina = m_saddle ? m_saddle.GetStamina() : 0f;
        float cost = Config.JumpStaminaCost.Value;
        
        return stamina >= cost;
    }

    public void OnAttackStart(string attackPrefabName = null)
    {
        if (!Config.AttackStaminaDrain.Value) return;
        // Resolved the same way as in CanAttack, so the amount checked and the amount charged
        // agree.
        float cost = GetAttackStaminaCost(attackPrefabName);
        UseStamina(cost);
    }
    
    public void OnJumpStart()
    {
        if (!Config.JumpStaminaDrain.Value) return;
        UseStamina(Config.JumpStaminaCost.Value);
    }
    
    private float GetAttackStaminaCost(string attackPrefabName)
    {
        // Example: with per-attack values on and a YAML stamina of 0, which is what extracted
        // stats start with, the global cost is used; null or empty names also fall back.
        if (Config.UsePerAttackValues.Value && !string.IsNullOrEmpty(attackPrefabName))
        {
            var perAttack = YAML.Attack.GetAttackStaminaCost(attackPrefabName);
            if (perAttack.HasValue && perAttack.Value > 0) return perAttack.Value;
        }
        return Config.AttackStaminaCost.Value; // Fallback to global
    }
    
    private static float GetAttackCooldown(string attackPrefabName)
    {
        // Same fallback rules as the stamina cost; static because the static HandleMountedAttack
        // calls it.
        if (Config.UsePerAttackValues.Value && !string.IsNullOrEmpty(attackPrefabName))
        {
            var perAttack = YAML.Attack.GetAttackCooldown(attackPrefabName);
            if (perAttack.HasValue && perAttack.Value > 0) return perAttack.Value;
        }
        return Config.AttackCooldown.Value; // Fallback to global
    }
    
    // Static helper for mounted attacks (called from Humanoid.StartAttack patch)
    public static bool HandleMountedAttack(Humanoid instance)
    {
        // The return value becomes the StartAttack prefix result, so false cancels the attack and
        // true lets it run. A missing weapon or drop prefab gives a null name, which sends cost
        // and cooldown to the global values.
        string attackPrefab = instance.GetCurrentWeapon()?.m_dropPrefab?.name;
        
        // Case 1: The character has a Sadle child (the creature itself uses attack states)
        Sadle sadle = instance.GetComponentInChildren<Sadle>();
        if (sadle != null)
        {
            // Creatures outside management keep their normal attack behaviour.
            if (!Core.ShouldManageCreature(sadle)) return true;
            Stamina mountStamina = sadle.GetComponent<Stamina>();
            if (mountStamina != null)
            {
                bool canAttack = mountStamina.CanAttack(attackPrefab);
                if (!canAttack) return false;
                
                // Check cooldown BEFORE spending stamina
                float cooldown = GetAttackCooldown(attackPrefab);
                // Example: cooldown 2, last attack at 10.0 and now 11.5 gives 1.5, so the attack
                // is refused. The timestamp is shared by all mounts, so one mount's attack delays
                // every other.
                bool cooldownReady = Time.time - s_lastAttackTime >= cooldown;
                if (!cooldownReady) return false;
                
                // Stamina is charged and the timestamp moved only after both checks pass.
                mountStamina.OnAttackStart(attackPrefab);
                
                // Update cooldown timer
                s_lastAttackTime = Time.time;
                
                return true;
            }
        }
        
        // Case 2: The character is the Player doing the attack (riding pack creature uses player animations)
        Player player = instance as Player;
        if (player != null && player.IsRiding())
        {
            // When the player rides something that is not a Sadle, the cast yields null and the
            // attack proceeds unchecked.
            Sadle playerSadle = player.m_doodadController as Sadle;
            if (playerSadle != null)
            {
                if (!Core.ShouldManageCreature(playerSadle)) return true;
                Stamina mountStamina = playerSadle.GetComponent<Stamina>();
                if (mountStamina != null)
                {
                    // Check cooldown BEFORE any stamina checks
                    float cooldown = GetAttackCooldown(attackPrefab);
                    bool cooldownReady = Time.time - s_lastAttackTime >= cooldown;
                    // The checks run in the reverse order of the first case; both must pass either
                    // way, so the outcome is the same.
                    if (!cooldownReady) return false;
                    
                    // Check stamina
                    bool canAttack = mountStamina.CanAttack(attackPrefab);
                    if (!canAttack) return false;
                    
                    mountStamina.OnAttackStart(attackPrefab);
                    
                    // Update cooldown timer
                    s_lastAttackTime = Time.time;
                    
                    return true;
                }
            }
        }
        
        // Any attack not tied to a managed mount with a Stamina component proceeds normally.
        return true;
    }
}

// ============== HARMONY PATCHES ==============

/// <summary>
/// Adds stamina component to all managed creatures when Sadle awakes
/// </summary>
[HarmonyPatch(typeof(Sadle))]
public static class SaddleStaminaPatch
{
    /// <summary>
    /// The existing-component check keeps repeated Awake calls from stacking components; saddles
    /// without a character are skipped because the component needs that character's ZNetView.
    /// </summary>
    [HarmonyPatch("Awake")]
    [HarmonyPostfix]
    private static void AwakePostfix(Sadle __instance)
    {
        if (__instance == null) return;

        // Only add stamina management to managed creatures
        if (!Core.ShouldManageCreature(__instance)) return;

        // Get the character if it has one
        Character character = __instance.GetCharacter();
        if (character == null) return;

        if (__instance.GetComponent<Stamina>() != null) return;

        // Add stamina component directly to the sadle object
        __instance.gameObject.AddComponent<Stamina>();
    }
}

/// <summary>
/// Allows mounted jumps only with enough stamina and drains it
/// </summary>
[HarmonyPatch(typeof(Character))]
public static class CharacterStaminaPatch
{
    [HarmonyPatch(nameof(Character.Jump))]
    [HarmonyPrefix]
    private static bool JumpPrefix(Character __instance)
    {
        // Looks for a saddle below the jumping character, so only mounts are gated; the check and
        // the charge happen in the same call, and false cancels the jump.
        Sadle saddle = __instance.GetComponentInChildren<Sadle>();
        if (saddle != null)
        {
            if (!Core.ShouldManageCreature(saddle)) return true;
            Stamina mountStamina = saddle.GetComponent<Stamina>();
            if (mountStamina != null)
            {
                bool canJump = mountStamina.CanJump();
                if (!canJump) return false;
                mountStamina.OnJumpStart();
            }
        }
        return true;
    }
}

/// <summary>
/// Intercepts attack initiation for mounted creatures and players
/// </summary>
[HarmonyPatch(typeof(Humanoid))]
public static class HumanoidStaminaPatch
{
    [HarmonyPatch(nameof(Humanoid.StartAttack))]
    [HarmonyPrefix]
    private static bool StartAttackPrefix(Humanoid __instance)
    {
        // Runs for every Humanoid attack, mounted or not; HandleMountedAttack returns true for the
        // unrelated ones.
        return Stamina.HandleMountedAttack(__instance);
    }
}
