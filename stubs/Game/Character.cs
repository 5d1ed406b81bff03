// Stand-in for the game's Character, Humanoid and Player (the game is a host: not rebuilt). Plain fields and one
// obvious step per method; nothing moves, fights or animates.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Character : MonoBehaviour
{
    public enum Faction
    {
        Players,
        AnimalsVeg,
        ForestMonsters,
        Undead,
        Demon,
        MountainMonsters,
        SeaMonsters,
        PlainsMonsters,
        Boss,
        MistlandsMonsters,
        Dverger,
        PlayerSpawned,
        TrainingDummy
    }

    private static readonly List<Character> s_characters = new();

    public string m_name = "";
    public Faction m_faction = Faction.AnimalsVeg;
    public float m_health = 10f;
    public HitData.DamageModifiers m_damageModifiers;

    public float m_crouchSpeed = 2f;
    public float m_walkSpeed = 5f;
    public float m_speed = 10f;
    public float m_turnSpeed = 300f;
    public float m_runSpeed = 20f;
    public float m_runTurnSpeed = 300f;
    public float m_acceleration = 1f;
    public float m_jumpForce = 10f;
    public float m_jumpForceForward;
    public float m_jumpForceTiredFactor = 0.7f;
    public float m_jumpStaminaUsage = 10f;
    public float m_airControl = 0.1f;
    public bool m_canSwim = true;
    public float m_swimDepth = 2f;
    public float m_swimSpeed = 2f;
    public float m_swimTurnSpeed = 100f;
    public float m_swimAcceleration = 0.05f;
    public bool m_tolerateWater = true;
    public bool m_tolerateFire;
    public bool m_tolerateSmoke = true;
    public bool m_tolerateTar;

    public ZNetView m_nview;
    public bool m_tamed;
    // How many times Jump ran to its end (a stand-in counter: nothing jumps).
    public int m_jumpCount;

    protected virtual void Awake()
    {
        s_characters.Add(this);
        m_nview = GetComponent<ZNetView>();
    }

    protected virtual void OnDestroy()
    {
        s_characters.Remove(this);
    }

    public static List<Character> GetAllCharacters() => s_characters;

    public bool IsTamed() =>
        m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetBool(ZDOVars.s_tamed, m_tamed) : m_tamed;

    public void SetTamed(bool tamed)
    {
        m_tamed = tamed;
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_tamed, tamed);
    }

    /// <summary>
    /// The game's GetCenterPoint returns the centre of the character's collider bounds; this stub
    /// returns the transform position.
    /// </summary>
    public Vector3 GetCenterPoint() => transform.position;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Jump(bool force = false)
    {
        m_jumpCount++;
    }

    /// <summary>
    /// Here this only removes the object, through ZNetScene when one exists; the game's OnDeath
    /// also creates the character's death effects first.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnDeath()
    {
        if (ZNetScene.instance != null) ZNetScene.instance.Destroy(gameObject);
        else UnityEngine.Object.Destroy(gameObject);
    }
}

public partial class Humanoid : Character
{
    public Inventory m_inventory;
    public ItemDrop.ItemData m_currentWeapon;
    // How many attacks StartAttack started (a stand-in counter: nothing attacks).
    public int m_attackCount;

    protected override void Awake()
    {
        base.Awake();
        m_inventory = new Inventory("Inventory", null, 8, 4);
    }

    /// <summary>
    /// This stub counts and returns true on every call, even with no weapon; the game's StartAttack
    /// returns false when there is no current weapon or the character is busy, such as when it is
    /// already attacking.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool StartAttack(Character target, bool secondaryAttack)
    {
        m_attackCount++;
        return true;
    }

    public ItemDrop.ItemData GetCurrentWeapon() => m_currentWeapon;
}

public partial class Player : Humanoid
{
    public static Player m_localPlayer;

    public IDoodadController m_doodadController;
    public bool m_attached;
    public string m_attachAnimation = "";
    // How many times OnSpawned ran (a stand-in counter).
    public int m_spawnCount;

    protected override void Awake()
    {
        base.Awake();
        m_localPlayer = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_localPlayer == this) m_localPlayer = null;
    }

    // The host calls it once the player has spawned into the world.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned(bool spawnValkyrie)
    {
        m_spawnCount++;
    }

    public bool IsRiding() => m_doodadController is Sadle && m_attached;

    public void StopDoodadControl()
    {
        IDoodadController controller = m_doodadController;
        controller?.OnUseStop(this);
        m_doodadController = null;
    }
}

public partial interface IDoodadController
{
    void OnUseStop(Player player);
}
