/*
 * Runs gameplay scenarios through a scripted host. Each test starts the "Constellations" scene
 * with Host.Start, drives input through Run commands (clicks, drags, releases, touches and frame
 * counts), then checks components looked up by name with Get and the saved state read back through
 * SaveLoadManager or SavedOnQuit. A few tests build bare GameObjects instead and exercise shot
 * scoring and waypoint following directly. Tests that change the save version or move the language
 * file put them back in finally blocks so later tests see the usual setup.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the gameplay rests on.
public class RuleTests : GameTest
{
    /// <summary>
    /// The corrupted-save test writes straight to this path before the scene loads it.
    /// </summary>
    private static string SavePath => Path.Combine(Application.persistentDataPath, "save.dat");

    [Fact]
    public void CorruptedSaveStartsFresh()
    {
        // The file is overwritten before Host.Start, so the load on start meets unreadable data
        // and must fall back to a new game: Star 1 playable and two constellations.
        File.WriteAllText(SavePath, "not a save");
        Host.Start("Constellations");

        Assert.True(Get<ConstellationStar>("Star 1").playable);
        Assert.Equal(2, SaveLoadManager.LoadGameState(false).Constellations.Length);
    }

    [Fact]
    public void OlderSaveKeepsProgressByNameAndReplaysUnlocks()
    {
        Host.Start("Constellations");
        // The state saved on quit serves as a template for a hand-built older save.
        GameState old = SavedOnQuit();
        // The older save lists the constellations in another order, with one that is gone.
        Constellation.ConstellationData first = old.Constellations[0];
        first.IsCompleted = true;
        first.Stars[0].completed = true;
        foreach (var connection in first.Connections)
            connection.Activated = true;
        // The entries are reordered and an empty "Gone" entry is inserted, so loading must match
        // constellations by name rather than by position and drop the unknown one, as the order
        // check on 55 confirms.
        old.Constellations = new[] { old.Constellations[1], new Constellation.ConstellationData { ConstellationName = "Gone" }, first };
        // Writing with version 4 marks the save as older; the finally block restores 5 so the save
        // on 53 is expected to carry 5.
        SaveLoadManager.VersionNumber = 4;
        try
        {
            SaveLoadManager.SaveGameState(old, false);
        }
        finally
        {
            SaveLoadManager.VersionNumber = 5;
        }

        // Reset before restarting so the scene is rebuilt from the file just written.
        Engine.Reset();
        Host.Start("Constellations");
        // Completed stars and activated connections replay their unlocks: Star 2 becomes playable
        // and Constellation 2 is unlocked but not completed.
        Assert.True(Get<ConstellationStar>("Star 1").completed);
        Assert.True(Get<ConstellationStar>("Star 2").playable);
        Assert.True(Get<Constellation>("Constellation 2").Unlocked);
        Assert.False(Get<Constellation>("Constellation 2").IsCompleted);
        Assert.True(GameControl.Instance.UnlockingConstellation);

        GameState updated = SavedOnQuit();
        Assert.Equal(5, updated.VersionNumber);
        Assert.Equal(new[] { "Constellation 1", "Constellation 2" }, updated.Constellations.Select(c => c.ConstellationName));
        Assert.True(updated.GetCompletionStatus("Constellation 1", "Star 1"));
        Assert.True(updated.Constellations[1].Unlocked);
    }

    [Fact]
    public void StarWhoseSceneIsMissingStaysOnTheMap()
    {
        Host.Start("Constellations");
        // The star points at a scene name that does not exist, so after 70 frames the map must
        // still be active with no transition running.
        Get<ConstellationStar>("Star 1").connectedScene = "Level 9";
        Run("click Star 1", "frames 70");

        Assert.Equal("Constellations", ActiveScene);
        Assert.False(ScreenTransition.Instance.Transitioning);
    }

    [Fact]
    public void PinchZoomsTheLevelCamera()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // The fingers move 100 pixels further apart.
        Run("touch 800 500 -50 0 1100 500 50 0");
        // The third argument compares to three decimal places.
        Assert.Equal(4, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void LeavingAfterOneOfTwoGoalsLeavesTheStarPartlyCompleted()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // Goal 1 stands for the connection to Star 3.
        Run("drag -192 192", "release", "frames 140", "click Back Button", "frames 70");

        // After the shot reaches goal 1 and the player leaves by the back button, only the
        // connection to Star 3 opens. The save still reports Star 1 as not completed.
        Assert.Equal("Constellations", ActiveScene);
        var star = Get<ConstellationStar>("Star 1");
        Assert.True(star.partiallyCompleted);
        Assert.False(star.completed);
        Assert.False(Get<ConstellationStar>("Star 2").playable);
        Assert.True(Get<ConstellationStar>("Star 3").playable);
        Assert.False(SaveLoadManager.LoadGameState(false).GetCompletionStatus("Constellation 1", "Star 1"));
    }

    [Fact]
    public void ShotScoreDiscardsBadShotsRewardsDetoursAroundWallsAndPeaksAtThreeWallHits()
    {
        // Player radius 0.25 and goal radius 0.5 are the colliders passed to GetShotScore.
        var player = new GameObject("player");
        player.AddComponent<CircleCollider2D>().radius = 0.25f;
        var goal = new GameObject("goal");
        goal.AddComponent<CircleCollider2D>().radius = 0.5f;
        // Each shot heads along (1,0) and visits x = 0..10, so its straight distance is 10. Wall
        // hits alternate between two names, "wall 0" and "wall 1".
        float Score(int wallHits, bool eligible = true, bool corner = false)
        {
            var shot = new LevelGenerator.ShotStatistics(new Vector2(1, 0)) { CornerWasHit = corner };
            for (int i = 0; i <= 10; i++)
                shot.AddVisitedPosition(new Vector3(i, 0), eligible);
            for (int i = 0; i < wallHits; i++)
                shot.AddWallCollision("wall " + i % 2);
            return shot.GetShotScore(player, goal);
        }

        // Ineligible positions or a corner hit give the fixed -10000 whatever else happened.
        Assert.Equal(-10000, Score(0, eligible: false));
        Assert.Equal(-10000, Score(3, corner: true));
        // With nothing in the way only the straight distance counts.
        Assert.Equal(10, Score(0), 3);
        // The wall bonus rises to a peak and falls symmetrically: 0 at none, 20/3 at two, 10 at
        // three, 20/3 at four, 0 at six.
        Assert.Equal(10 + 20 / 3f, Score(2), 3);
        Assert.Equal(20, Score(3), 3);
        Assert.Equal(10 + 20 / 3f, Score(4), 3);
        Assert.Equal(10, Score(6), 3);

        // A wall across the straight line adds the distance travelled.
        GameObject wall = new GameObject("wall");
        // The box sits at x = 5, across the path from 0 to 10. Straight distance 10 plus travelled
        // distance 10 gives 20 with no wall hits.
        wall.layer = 11;
        wall.AddComponent<BoxCollider2D>();
        wall.transform.position = new Vector3(5, 0);
        Assert.Equal(20, Score(0), 3);
    }

    [Theory]
    [InlineData(FollowWaypoints.PathMode.Looped, 0.646f, 0.646f, true)]
    [InlineData(FollowWaypoints.PathMode.BackAndForth, 1, 0.5f, true)]
    [InlineData(FollowWaypoints.PathMode.Once, 1, 1, false)]
    public void MovingWallFollowsItsWaypoints(FollowWaypoints.PathMode mode, float x, float y, bool stillMoving)
    {
        // Three child waypoints tagged "waypoint" at (0,0), (1,0) and (1,1) give two units of
        // path.
        var mover = new GameObject("mover");
        foreach (var point in new[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(1, 1) })
        {
            var waypoint = new GameObject("waypoint") { tag = "waypoint" };
            waypoint.transform.SetParent(mover.transform, false);
            waypoint.transform.localPosition = point;
        }
        var follow = mover.AddComponent<FollowWaypoints>();
        follow.speed = 1;
        follow.PathStyle = mode;

        // Two and a half units of path: past the last waypoint by half a unit.
        Run("frames 150");
        Assert.Equal(x, mover.transform.position.x, 1);
        Assert.Equal(y, mover.transform.position.y, 1);
        Assert.Equal(stillMoving, follow.enabled);

        // Enabled again, a finished path ends again at its last waypoint.
        follow.enabled = true;
        Run("frames 150");
        Assert.Equal(stillMoving, follow.enabled);
    }

    [Fact]
    public void MissingTextsAndLanguageFilesGiveEmptyTexts()
    {
        Host.Start("Constellations");
        // The object stays inactive until both components are added, so the localized element sees
        // its key only on activation. An unknown key clears the old text to "".
        var missing = new GameObject("missing");
        missing.SetActive(false);
        missing.AddComponent<TMP_Text>().text = "old";
        missing.AddComponent<Localization.LocalizedTextElement>().key = "no_such_key";
        missing.SetActive(true);
        Assert.Equal("", missing.GetComponent<TMP_Text>().text);

        // The German file is moved aside and always moved back in the finally block, so the
        // language switch finds no file and other tests still have it.
        string german = Path.Combine(System.AppContext.BaseDirectory, "Resources", "de", "localized_text_de.json");
        File.Move(german, german + ".away");
        try
        {
            Run("click Settings Button", "click Language Switch");
        }
        finally
        {
            File.Move(german + ".away", german);
        }
        Assert.Equal("", GameObject.Find("Credits Button").GetComponentInChildren<TMP_Text>().text);
    }

    [Fact]
    public void LeftOfTheFirstRandomLevelStaysAndRightThenMakesANewOne()
    {
        Host.Start("Constellations");
        Run("click Random Level Button", "frames 200");
        GameObject player = GameObject.Find("player");
        // At the first random level, the left arrow must keep the very same player object
        // (Assert.Same checks the reference).
        Run("click Left Arrow", "frames 5");
        Assert.Same(player, GameObject.Find("player"));

        // The right arrow generates a second level, so two are saved.
        Run("click Right Arrow", "frames 200");
        Assert.Equal(2, SavedOnQuit().GeneratedLevels.Count);
    }

    [Fact]
    public void WallBouncesTheBallAndSounds()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        Run("drag -384 192", "release");
        var sound = Get<AudioSource>("wall");
        // Waits at most 100 frames for the wall sound to start.
        for (int i = 0; i < 100 && !sound.isPlaying; i++)
            Run("frames 1");

        Assert.True(sound.isPlaying);
        // 0.707 is the volume the hit against the wall is expected to give.
        Assert.Equal(0.707f, sound.volume, 3);
        Assert.True(Get<Rigidbody2D>("player").velocity == new Vector2(5, 5));
    }

    [Fact]
    public void StickyWallHoldsTheBallUntilTheMovingWallCrushesIt()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // Copies of one prefab share a name, and each still counts.
        GameObject.Find("sticky wall").name = "moving wall";
        // The ball is shot straight down onto the sticky wall and must rest there with zero
        // velocity.
        Run("drag 0 -192", "release", "frames 60");
        Assert.True(Get<Rigidbody2D>("player").velocity == Vector2.zero);
        // On the wall: its top face is at -3.75, the ball's radius 0.25.
        Assert.InRange(Ball.y, -3.75f, -3.5f);

        // Waits at most 400 frames for the crush effect, then one more frame before checking that
        // every piece spins.
        for (int i = 0; i < 400 && GameObject.Find("Crushed Death(Clone)") == null; i++)
            Run("frames 1");
        Run("frames 1");
        var pieces = GameObject.Find("Crushed Death(Clone)").GetComponentsInChildren<Rigidbody2D>();
        Assert.All(pieces, p => Assert.NotEqual(0, p.angularVelocity));
    }

    [Theory]
    [InlineData("drag -192 -192", 1, "Frozen Death(Clone)")]
    [InlineData("drag -384 -192", 1, "Burned Death(Clone)")]
    [InlineData("drag -384 96", 1, "Lost Death(Clone)")]
    [InlineData("drag -464 272", 1 / 6f, "Burned Death(Clone)")]
    public void AntistarDeadlyWallKillBoxAndHardHitKillTheBall(string aim, float mass, string effect)
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // Each case sets the ball's mass; the lighter 1/6 case expects the same burned effect as
        // the second case.
        Get<Rigidbody2D>("player").mass = mass;
        Run(aim, "release");
        // Waits at most 200 frames for the named death effect.
        for (int i = 0; i < 200 && GameObject.Find(effect) == null; i++)
            Run("frames 1");

        Assert.NotNull(GameObject.Find(effect));
    }
}
