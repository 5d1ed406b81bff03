/*
 * Loads bamboo and two roe pickable prefabs from the named bundle into static properties, which
 * stay null until RegisterAll runs.
 */
using UnityEngine;

namespace WildBears.Registration;

/// <summary>
/// Inside this namespace the name Object resolves to this class before UnityEngine.Object, so code
/// here that means Unity's type must qualify it.
/// </summary>
public static class Object
{
    #region Environment Objects
    
    public static GameObject Bamboo { get; private set; } = null!;
    public static GameObject SockeyeRoePickable { get; private set; } = null!;
    public static GameObject ChinookRoePickable { get; private set; } = null!;

    
    #endregion
    
    public static void RegisterAll(string bundleName) {
        RegisterEnvironmentObjects(bundleName);
    }

    private static void RegisterEnvironmentObjects(string bundleName) {
        Bamboo = ItemManager.PrefabManager.RegisterPrefab(bundleName, "wb_bamboo");
        SockeyeRoePickable = ItemManager.PrefabManager.RegisterPrefab(bundleName, "wb_sockeye_roe_pickable");
        ChinookRoePickable = ItemManager.PrefabManager.RegisterPrefab(bundleName, "wb_chinook_roe_pickable");
    }
}
