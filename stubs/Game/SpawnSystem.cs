// Stand-in for the game's SpawnSystem and SpawnSystemList (the game is a host: not rebuilt). The spawn lists and
// their entries as plain data; nothing spawns on a timer.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class SpawnSystem : MonoBehaviour
{
    public static List<SpawnSystem> m_instances = new();

    public List<SpawnSystemList> m_spawnLists = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        m_instances.Add(this);
    }

    private void OnDestroy()
    {
        m_instances.Remove(this);
    }

    public partial class SpawnData
    {
        public string m_name = "";
        public bool m_enabled = true;
        public GameObject m_prefab;
        public Heightmap.Biome m_biome;
        public Heightmap.BiomeArea m_biomeArea = Heightmap.BiomeArea.Everything;
        public int m_maxSpawned = 1;
        public float m_spawnInterval = 4f;
        public float m_spawnChance = 100f;
        public string m_requiredGlobalKey = "";
        public List<string> m_requiredEnvironments = new();
        public int m_groupSizeMin = 1;
        public int m_groupSizeMax = 1;
        public bool m_spawnAtNight = true;
        public bool m_spawnAtDay = true;
        public float m_minAltitude = -1000f;
        public float m_maxAltitude = 1000f;
        public bool m_inForest = true;
        public bool m_outsideForest = true;
        public float m_minOceanDepth;
        public float m_maxOceanDepth;
        public bool m_huntPlayer;
        public float m_groundOffset = 0.5f;
        public int m_maxLevel = 1;
        public int m_minLevel = 1;
    }
}

public partial class SpawnSystemList : MonoBehaviour
{
    public List<SpawnSystem.SpawnData> m_spawners = new();
}
