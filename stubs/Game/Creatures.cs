// Stand-in for the game's Sadle, Tameable, BaseAI and MonsterAI (the game is a host: not rebuilt). Plain fields; the
// saddle seats a player and keeps stamina in the ridden character's ZDO.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Sadle : MonoBehaviour, IDoodadController
{
    public float m_maxStamina = 100f;
    public float m_staminaRegen = 10f;
    public float m_staminaRegenHungry = 10f;
    public string m_attachAnimation = "attach_lox";

    public Character m_character;
    public ZNetView m_nview;
    private Player m_user;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        m_character = GetComponentInParent<Character>();
        m_nview = m_character != null ? m_character.GetComponent<ZNetView>() : null;
    }

    public Character GetCharacter() => m_character;

    public float GetStamina()
    {
        if (m_character == null || m_nview == null || !m_nview.IsValid()) return 0f;
        return m_nview.GetZDO().GetFloat(ZDOVars.s_stamina, m_maxStamina);
    }

    public void SetStamina(float stamina)
    {
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_stamina, stamina);
    }

    // Seats a player: it takes this saddle as its controller and the saddle's attach animation.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        // This stub seats any Player; the game's Interact also refuses when the ridden creature is
        // not tamed.
        if (character is not Player player) return false;
        player.m_doodadController = this;
        player.m_attached = true;
        player.m_attachAnimation = m_attachAnimation;
        m_user = player;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnUseStop(Player player)
    {
        player.m_attached = false;
        player.m_doodadController = null;
        if (m_user == player) m_user = null;
    }
}

public partial class Tameable : MonoBehaviour
{
    public float m_fedDuration = 30f;
    public float m_tamingTime = 1800f;
    public bool m_startsTamed;

    public Character m_character;
    public ZNetView m_nview;
    public MonsterAI m_monsterAI;
    // How many times it was petted (a stand-in counter).
    public int m_petCount;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_character = GetComponent<Character>();
        m_monsterAI = GetComponent<MonsterAI>();
        if (m_startsTamed && m_character != null) m_character.SetTamed(true);
    }

    // Pets the creature.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        // This stub counts and returns true on every call; in the game petting needs a tamed
        // creature, and an untamed one gives false.
        m_petCount++;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        if (m_character == null) return "";
        string text = Localization.instance.Localize(m_character.m_name);
        return m_character.IsTamed() ? text + " ( Tame )" : text;
    }
}

public partial class BaseAI : MonoBehaviour
{
    public float m_viewRange = 50f;
    public float m_viewAngle = 90f;
    public float m_hearRange = 9999f;
    public bool m_mistVision;
    public bool m_aggravatable;
    public bool m_avoidFire;
    public bool m_afraidOfFire;
    public bool m_avoidWater = true;
}

public partial class MonsterAI : BaseAI
{
    public float m_alertRange = 9999f;
    public float m_maxChaseDistance;
    public bool m_attackPlayerObjects = true;
    public bool m_enableHuntPlayer;
    public bool m_circulateWhileCharging = true;
    public List<ItemDrop> m_consumeItems = new();
}
