/*
 * Round-trips a GameState through SaveLoadManager without a running scene. One constellation with
 * a completed star and one generated level under seed 42 are saved and loaded back, and the test
 * checks completion, the seed list and the first solution's x.
 */
using Xunit;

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
        // The level is stored under seed 42; it comes back as RandomSeeds {42} and at index 0 with
        // solution x of 3.
        state.AddLevel(42, level);

        SaveLoadManager.SaveGameState(state, false);
        GameState loaded = SaveLoadManager.LoadGameState(false);

        Assert.True(loaded.GetCompletionStatus("First", "Star A"));
        Assert.Equal(new[] { 42 }, loaded.RandomSeeds);
        Assert.Equal(3, loaded.GetLevelAtIndex(0).SolutionsX[0]);
    }
}
