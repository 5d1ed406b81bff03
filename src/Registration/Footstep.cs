/*
 * Names the six adult and six cub wild bear prefabs, in the same variant order.
 */
using System.Linq;
using UnityEngine;
using WildBears.YAML;

namespace WildBears.Registration;

public static class Footstep
{
    public static readonly string[] WildBearPrefabs =
    [
        "wb_bear_panda_wild",
        "wb_bear_black_wild",
        "wb_bear_brown_wild",
        "wb_bear_grizzly_wild",
        "wb_bear_cosmic_wild",
        "wb_bear_polar_wild"
    ];

    public static readonly string[] WildBearCubPrefabs =
    [
        "wb_bear_cub_panda_wild",
        "wb_bear_cub_black_wild",
        "wb_bear_cub_brown_wild",
        "wb_bear_cub_grizzly_wild",
        "wb_bear_cub_cosmic_wild",
        "wb_bear_cub_polar_wild"
    ];

    /// <summary>
    /// Returns a new array on each call, adults first and then cubs, twelve names in all.
    /// </summary>
    public static string[] GetAllPrefabs() => WildBearPrefabs.Concat(WildBearCubPrefabs).ToArray();
}
