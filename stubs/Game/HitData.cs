// Stand-in for the game's HitData damage types and modifiers and Heightmap's biome flags (the game is a host: not
// rebuilt). Plain enums and structs.
using System;
using UnityEngine;

public partial class HitData
{
    public enum DamageModifier
    {
        Normal,
        Resistant,
        Weak,
        Immune,
        Ignore,
        VeryResistant,
        VeryWeak,
        SlightlyResistant,
        SlightlyWeak
    }

    [Flags]
    public enum DamageType
    {
        Damage = 1,
        Blunt = 2,
        Slash = 4,
        Pierce = 8,
        Chop = 16,
        Pickaxe = 32,
        Fire = 64,
        Frost = 128,
        Lightning = 256,
        Poison = 512,
        Spirit = 1024
    }

    public struct DamageModifiers
    {
        public DamageModifier m_blunt;
        public DamageModifier m_slash;
        public DamageModifier m_pierce;
        public DamageModifier m_chop;
        public DamageModifier m_pickaxe;
        public DamageModifier m_fire;
        public DamageModifier m_frost;
        public DamageModifier m_lightning;
        public DamageModifier m_poison;
        public DamageModifier m_spirit;
    }

    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    /// <summary>
    /// This stub holds fields only; the game's DamageTypes also has methods that total, modify and
    /// scale these amounts.
    /// </summary>
    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;
    }
}

public partial class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome
    {
        None = 0,
        Meadows = 1,
        Swamp = 2,
        Mountain = 4,
        BlackForest = 8,
        Plains = 16,
        AshLands = 32,
        DeepNorth = 64,
        Ocean = 256,
        Mistlands = 512,
        All = 895
    }

    [Flags]
    public enum BiomeArea
    {
        Edge = 1,
        Median = 2,
        Everything = 3
    }
}
