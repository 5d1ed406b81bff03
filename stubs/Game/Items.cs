// Stand-in for the game's ItemDrop (with ItemData/SharedData), Attack, Inventory, Container, CharacterDrop,
// Projectile and Aoe (the game is a host: not rebuilt). Plain fields; an inventory is a list with a size.
using System.Collections.Generic;
using UnityEngine;

public partial class ItemDrop : MonoBehaviour
{
    // The item objects lying in the world (the game keeps the same list).
    public static readonly List<ItemDrop> s_instances = new();

    public ItemData m_itemData = new();

    /// <summary>
    /// Only fills a missing drop prefab from ObjectDB by the object's prefab name and joins
    /// s_instances; the game's Awake also sets up the item's rigidbody and loads its item data from
    /// the ZDO of its network view.
    /// </summary>
    private void Awake()
    {
        if (m_itemData.m_dropPrefab == null && ObjectDB.instance != null)
            m_itemData.m_dropPrefab = ObjectDB.instance.GetItemPrefab(global::Utils.GetPrefabName(gameObject));
        s_instances.Add(this);
    }

    private void OnDestroy()
    {
        s_instances.Remove(this);
    }

    public partial class ItemData
    {
        public enum ItemType
        {
            None = 0,
            Material = 1,
            Consumable = 2,
            OneHandedWeapon = 3,
            Bow = 4,
            Shield = 5,
            Helmet = 6,
            Chest = 7,
            Ammo = 9,
            Customization = 10,
            Legs = 11,
            Hands = 12,
            Trophy = 13,
            TwoHandedWeapon = 14,
            Torch = 15,
            Misc = 16,
            Shoulder = 17,
            Utility = 18,
            Tool = 19,
            Attach_Atgeir = 20,
            Fish = 21,
            TwoHandedWeaponLeft = 22,
            AmmoNonEquipable = 23
        }

        public SharedData m_shared = new();
        public int m_stack = 1;
        public GameObject m_dropPrefab;

        // A copy of this stack that shares the item's SharedData, as in the game.
        public ItemData Clone() => (ItemData)MemberwiseClone();

        public partial class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Misc;
            public int m_maxStackSize = 1;
            public float m_weight = 1f;
            public int m_maxQuality = 1;
            public int m_value;
            public bool m_teleportable = true;

            public float m_maxDurability = 100f;
            public float m_durabilityPerLevel = 50f;
            public float m_movementModifier;
            public float m_blockPower = 10f;
            public float m_blockPowerPerLevel;
            public float m_deflectionForce;
            public float m_deflectionForcePerLevel;
            public float m_timedBlockBonus = 1.5f;
            public float m_armor = 10f;
            public float m_armorPerLevel = 1f;
            public List<HitData.DamageModPair> m_damageModifiers = new();

            public HitData.DamageTypes m_damages;
            public HitData.DamageTypes m_damagesPerLevel;
            public float m_attackForce = 30f;
            public float m_backstabBonus = 4f;
            public int m_toolTier;
            public Attack m_attack = new();
            public float m_aiAttackRange = 2f;
            public float m_aiAttackRangeMin;
            public float m_aiAttackInterval = 2f;
            public float m_aiAttackMaxAngle = 5f;

            public StatusEffect m_consumeStatusEffect;
            public StatusEffect m_equipStatusEffect;
            public StatusEffect m_attackStatusEffect;
            public float m_attackStatusEffectChance = 1f;

            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime;
            public float m_foodRegen;

            public float m_eitrRegenModifier;
            public float m_homeItemsStaminaModifier;
            public float m_heatResistanceModifier;
            public float m_jumpStaminaModifier;
            public float m_attackStaminaModifier;
            public float m_blockStaminaModifier;
            public float m_dodgeStaminaModifier;
            public float m_swimStaminaModifier;
            public float m_sneakStaminaModifier;
            public float m_runStaminaModifier;

            public PieceTable m_buildPieces;
        }
    }
}

public partial class Attack
{
    public float m_attackStamina = 20f;
    public float m_attackHealth;
    public float m_attackHealthPercentage;
    public float m_attackEitr;
    public float m_speedFactor = 0.2f;
    public float m_damageMultiplier = 1f;
    public float m_forceMultiplier = 1f;
    public float m_staggerMultiplier = 1f;
    public float m_attackRange = 1.5f;
    public float m_attackHeight = 0.6f;
    public float m_attackAngle = 90f;
    public float m_attackRayWidth;
    public GameObject m_attackProjectile;
    public int m_projectiles = 1;
}

public partial class Inventory
{
    public string m_name;
    private readonly int m_width;
    private readonly int m_height;
    public List<ItemDrop.ItemData> m_inventory = new();

    public Inventory(string name, Sprite bkg, int w, int h)
    {
        m_name = name;
        m_width = w;
        m_height = h;
    }

    public int GetWidth() => m_width;

    public int GetHeight() => m_height;

    // One stack of the prefab's item into a free slot; null when the inventory is full.
    public ItemDrop.ItemData AddItem(GameObject prefab, int amount)
    {
        ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
        if (itemDrop == null) return null;
        ItemDrop.ItemData item = itemDrop.m_itemData.Clone();
        item.m_dropPrefab = prefab;
        // The stack keeps the whole amount asked for; the game caps it at the item's
        // m_shared.m_maxStackSize, so in the game asking for 50 of an item that stacks to 20 adds
        // a stack of 20.
        item.m_stack = amount;
        return AddItem(item) ? item : null;
    }

    public bool AddItem(ItemDrop.ItemData item)
    {
        // Appends a new stack while fewer than width × height stacks are held; unlike the game, it
        // never merges into a matching stack or gives the item a grid position, so a 3 × 2
        // inventory takes six stacks of anything and no more.
        if (m_inventory.Count >= m_width * m_height) return false;
        m_inventory.Add(item);
        return true;
    }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public void RemoveAll() => m_inventory.Clear();
}

public partial class Container : MonoBehaviour
{
    public string m_name = "Container";
    public int m_width = 3;
    public int m_height = 2;
    public ZNetView m_rootObjectOverride;
    public bool m_inUse;

    private Inventory m_inventory;

    private void Awake()
    {
        m_inventory = new Inventory(m_name, null, m_width, m_height);
    }

    public Inventory GetInventory() => m_inventory;

    // Opens the container.
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold) return false;
        // Any press that is not a hold opens it here; the game's Interact also checks whether the
        // player may open the container before showing its inventory window.
        m_inUse = true;
        return true;
    }

    public bool IsInUse() => m_inUse;

    // Each item becomes an item object in the world at the container's position; the inventory is emptied.
    public void DropAllItems()
    {
        if (m_inventory == null) return;
        foreach (ItemDrop.ItemData item in m_inventory.GetAllItems())
        {
            if (item.m_dropPrefab == null) continue;
            GameObject drop = UnityEngine.Object.Instantiate(item.m_dropPrefab, transform.position, Quaternion.identity);
            ItemDrop itemDrop = drop.GetComponent<ItemDrop>();
            if (itemDrop != null) itemDrop.m_itemData = item.Clone();
        }
        m_inventory.RemoveAll();
    }
}

public partial class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new();

    public partial class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
    }
}

public partial class Projectile : MonoBehaviour
{
    public float m_aoe;
    public GameObject m_spawnOnHit;
    public int m_spawnCount = 1;
}

public partial class Aoe : MonoBehaviour
{
    public float m_radius = 4f;
    public bool m_scaleDamageByDistance;
    public string m_statusEffect = "";
    public bool m_hitOwner;
    public bool m_hitFriendly = true;
    public bool m_hitEnemy = true;
    public bool m_hitCharacters = true;
    public bool m_hitProps = true;
}
