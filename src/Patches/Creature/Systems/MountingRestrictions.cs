using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace WildBears.Patches.Creature.Systems;

  

/// <summary>
/// Mounting restrictions system - prevents mounting creatures from on top
/// </summary>
[HarmonyPatch]
public static class MountingRestrictions
{
    /// <summary>
    /// Gets the prefab name from a GameObject, removing "(Clone)" suffix
    /// </summary>
    private static string GetCreaturePrefabName(GameObject gameObject)
    {
        // Get the GameObject name (which should be the prefab name)
        string goName = gameObject.name;
        
        // Remove "(Clone)" suffix if present
        if (goName.EndsWith("(Clone)"))
        {
            // 7 is the length of "(Clone)", so "wb_bear_brown_wild(Clone)" becomes
            // "wb_bear_brown_wild".
            goName = goName.Substring(0, goName.Length - 7);
        }
        
        return goName;
    }

    /// <summary>
    /// Dictionary mapping creature types to their angry reactions when mounting is blocked
    /// </summary>
    private static readonly Dictionary<string, AngryReaction> s_angryReactions = new Dictionary<string, AngryReaction>
    {
        ["wb_bear_panda_wild"] = new AngryReaction { AnimationTrigger = "ClawAttackCombo", SoundEffect = "sfx_wb_bear_alerted", VisualEffect = "" },
        ["wb_bear_black_wild"] = new AngryReaction { AnimationTrigger = "ClawAttackCombo", SoundEffect = "sfx_wb_bear_alerted", VisualEffect = "" },
        ["wb_bear_brown_wild"] = new AngryReaction { AnimationTrigger = "ClawAttackCombo", SoundEffect = "sfx_wb_bear_alerted", VisualEffect = "" },
        ["wb_bear_grizzly_wild"] = new AngryReaction { AnimationTrigger = "ClawAttackCombo", SoundEffect = "sfx_wb_bear_alerted", VisualEffect = "" },
        ["wb_bear_cosmic_wild"] = new AngryReaction { AnimationTrigger = "ClawAttackCombo", SoundEffect = "sfx_wb_bear_alerted", VisualEffect = "" },
        ["wb_bear_polar_wild"] = new AngryReaction { AnimationTrigger = "ClawAttackCombo", SoundEffect = "sfx_wb_bear_alerted", VisualEffect = "" }
    };

    /// <summary>
    /// Represents an angry reaction for a creature type
    /// </summary>
    private class AngryReaction
    {
        public string AnimationTrigger { get; set; }
        public string SoundEffect { get; set; }
        public string VisualEffect { get; set; }
    }

    /// <summary>
    /// Triggers an angry reaction on the creature when mounting is blocked
    /// </summary>
    private static void TriggerAngryReaction(Character creature)
    {
        // Only prefab names in s_angryReactions react. Other creatures are blocked without any
        // reaction.
        string creaturePrefabName = GetCreaturePrefabName(creature.gameObject);
        
        if (!s_angryReactions.TryGetValue(creaturePrefabName, out var reaction))
            return;

        // Trigger animation if specified
        if (!string.IsNullOrEmpty(reaction.AnimationTrigger))
        {
            // The animator may sit on a child model. If there is none, the animation is skipped.
            var animator = creature.GetComponentInChildren<Animator>();
            animator?.SetTrigger(reaction.AnimationTrigger);
        }

        // Play sound effect if specified
        if (!string.IsNullOrEmpty(reaction.SoundEffect))
        {
            // Prefabs are looked up by name in ZNetScene. With no scene or an unknown name,
            // nothing plays.
            var soundPrefab = ZNetScene.instance?.GetPrefab(reaction.SoundEffect);
            if (soundPrefab != null)
            {
                Vector3 creaturePosition = creature.GetCenterPoint();
                // The sound is instantiated locally at the creature's center, not through the
                // network.
                UnityEngine.Object.Instantiate(soundPrefab, creaturePosition, Quaternion.identity);
            }
        }

        // Spawn visual effect if specified
        if (!string.IsNullOrEmpty(reaction.VisualEffect))
        {
            var effectPrefab = ZNetScene.instance?.GetPrefab(reaction.VisualEffect);
            if (effectPrefab != null)
            {
                Vector3 creaturePosition = creature.GetCenterPoint();
                UnityEngine.Object.Instantiate(effectPrefab, creaturePosition, Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// Prevents mounting creatures from on top by checking player height
    /// </summary>
    [HarmonyPatch(typeof(Sadle), nameof(Sadle.Interact))]
    [HarmonyPriority(Priority.High)] // Higher priority to run before other prefixes
    public static class PreventMountingFromOnTop
    {
        /// <summary>
        /// Priority.High is above Priority.Normal, so this prefix runs before normal-priority
        /// prefixes.
        /// </summary>
        private static bool Prefix(Sadle __instance, Humanoid character, bool repeat, bool alt)
        {
            // Only check on first interaction (not repeat or alt)
            if (repeat || alt)
                return true;

            // Get the character (should be player)
            var player = character as Player;
            // Non-player humanoids are never height-checked.
            if (player == null)
                return true;

            // Get the creature that owns this sadle
            var creature = __instance.GetComponentInParent<Character>();
            // A Sadle without a Character parent is never restricted.
            if (creature == null)
                return true;

            // Calculate height difference (player Y - creature Y)
            float heightDifference = player.transform.position.y - creature.transform.position.y;

            // If player is significantly higher (more than 1.5 meters), prevent mounting
            const float maxMountHeight = 1.5f;
            
            // Compares transform origins on Y. For a creature at y=10, a player at 11.6
            // (difference 1.6) is blocked, while 11.5 (exactly 1.5) is allowed.
            if (heightDifference > maxMountHeight)
            {
                // Show message to player
                if (player == Player.m_localPlayer)
                {
                    // Only the local player gets the message and reaction, but any player who is
                    // too high is blocked.
                    MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, 
                        "You can't mount from on top! Get down first!");
                    
                    // Trigger angry reaction on creature
                    TriggerAngryReaction(creature);
                }

                // Prevent mounting by returning false
                return false;
            }

            return true; // Allow normal mounting
        }
    }
}
