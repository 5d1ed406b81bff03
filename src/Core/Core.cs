namespace WildBears.Core;

/// <summary>
/// Shared checks for the mount systems.
/// </summary>
public static class Core
{
    /// <summary>
    /// True when the saddle's character is one of the managed creature prefabs. A saddle with no
    /// character is not managed.
    /// </summary>
    public static bool ShouldManageCreature(Sadle sadle)
    {
        Character character = sadle != null ? sadle.GetCharacter() : null;
        if (character == null) return false;
        return Registration.Mapping.Creature.ManagedCreatures.Contains(global::Utils.GetPrefabName(character.gameObject));
    }
}
