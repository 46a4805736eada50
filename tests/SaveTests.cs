using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestSetup
{
    // The save paths are read once, so the folder is set before anything touches them.
    [ModuleInitializer]
    internal static void PointSavesAtTemporaryFolder() => Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH",
        Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
}

public class SaveTests
{
    [Fact]
    public void SavedStateKeepsCompletedStarAndGeneratedLevel()
    {
        var star = new ConstellationStar.StarData { StarName = "Star A", completed = true };
        var state = new GameState
        {
            Constellations = new[] { new Constellation.ConstellationData { ConstellationName = "First", Unlocked = true, Stars = new[] { star }, Connections = new ConstellationConnection.ConnectionData[0] } }
        };
        var level = new LevelGenerator.LevelData();
        level.AddSolution(new UnityEngine.Vector2(3, -2));
        state.AddLevel(42, level);

        SaveLoadManager.SaveGameState(state, false);
        GameState loaded = SaveLoadManager.LoadGameState(false);

        Assert.True(loaded.GetCompletionStatus("First", "Star A"));
        Assert.Equal(new[] { 42 }, loaded.RandomSeeds);
        Assert.Equal(3, loaded.GetLevelAtIndex(0).SolutionsX[0]);
    }
}
