/*
 * Starts the shared game, then checks that the mod logged its load and wrote all six YAML files
 * and its .cfg config file.
 */
using System.IO;
using Xunit;

namespace WildBears.Tests;

public class StartTests
{
    [Fact]
    public void StartRegistersContentAndWritesEveryFile()
    {
        Game.Ensure();
        Assert.Contains("WildBears 1.0.0 loaded", Game.Log);
        foreach (var file in new[] { "Creatures.yml", "Attacks.yml", "Items.yml", "Pieces.yml", "Inventory.yml", "Saddles.yml" })
            Assert.True(File.Exists(Game.Yaml(file)), file);
        Assert.True(File.Exists(Path.Combine(Game.ConfigPath, "WelriDor.WildBears.cfg")));
    }
}
