using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestSetup
{
    // The save paths are read once, so the folder is set before anything touches them.
    [ModuleInitializer]
    internal static void PointSavesAtTemporaryFolder() => Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH",
        Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
}

// Each test starts with an empty engine and no save, and drives the game with the example's commands.
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        File.Delete(Path.Combine(Application.persistentDataPath, "save.dat"));
        File.Delete(Path.Combine(Application.persistentDataPath, "demosave.dat"));
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Host.Run(command);
    }

    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string ActiveScene => SceneManager.GetActiveScene().name;
    protected static Vector3 Ball => GameObject.Find("player").transform.position;
    protected static string Label => Get<TMPro.TMP_Text>("XYLabel").text;

    // Reads what the game saved when it was told to quit.
    protected static GameState SavedOnQuit(bool demo = false)
    {
        Run("quit");
        return SaveLoadManager.LoadGameState(demo);
    }

    protected static void EnterLevel(string star)
    {
        Run("click " + star, "frames 70");
        Assert.StartsWith("Level", ActiveScene);
    }

    // Star 1's level: goal 1 is straight up, goal 0 straight ahead.
    protected static void CompleteStar1()
    {
        EnterLevel("Star 1");
        Run("drag -192 192", "release", "frames 140", "drag 192 -192", "release", "frames 200");
    }

    // A level with one goal straight ahead of the ball's starting direction.
    protected static void CompleteSingleGoalStar(string star)
    {
        EnterLevel(star);
        Run("drag 0 0", "release", "frames 160");
    }
}
