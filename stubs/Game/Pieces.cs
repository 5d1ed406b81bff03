// Stand-in for the game's Piece, PieceTable, CraftingStation, StationExtension and WearNTear (the game is a host: not
// rebuilt). Plain fields.
using System.Collections.Generic;
using UnityEngine;

public partial class Piece : MonoBehaviour
{
    public enum PieceCategory
    {
        Misc = 0,
        Crafting = 1,
        BuildingWorkbench = 2,
        BuildingStonecutter = 3,
        Furniture = 4,
        Feasts = 5,
        Food = 6,
        Meads = 7,
        Max = 8,
        All = 100
    }

    public partial class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
    }

    public string m_name = "";
    public string m_description = "";
    public int m_comfort;
    public PieceCategory m_category;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];
    public bool m_enabled = true;
}

public partial class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new();
    public List<Piece.PieceCategory> m_categories = new();
}

public partial class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public partial class StationExtension : MonoBehaviour
{
    public CraftingStation m_craftingStation;
    public float m_maxStationDistance = 5f;
}

public partial class WearNTear : MonoBehaviour
{
    public enum MaterialType
    {
        Wood,
        Stone,
        Iron,
        HardWood,
        Marble,
        Ashstone,
        Ancient
    }

    public float m_health = 100f;
    public MaterialType m_materialType;
    public bool m_noRoofWear;
    public bool m_noSupportWear;
    public bool m_ashDamageImmune;
    public bool m_ashDamageResist;
    public bool m_burnable = true;
    public bool m_supports = true;
    public int m_minToolTier;
    public HitData.DamageModifiers m_damages;
}
