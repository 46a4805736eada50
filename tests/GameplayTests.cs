/*
 * Each test starts a scene with Host.Start and drives it through Run with text commands: clicks,
 * drags, touches, key presses, and frame counts that let time pass. It then checks the active
 * scene, objects found by name, the camera or the save file. A frame count often serves as a time
 * bound: one check after n frames and the opposite check some frames later pin down when a change
 * happens. Saved state is checked by reading the save file back, often through SavedOnQuit, which
 * quits first. GameTest gives every test an empty engine and no save file beforehand.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each thing the game does, each from the start, as a player would run it in the example.
public class GameplayTests : GameTest
{
    [Fact]
    public void NewStartWritesTheMapToTheSaveAndTheNextStartLoadsIt()
    {
        // The constructor has deleted the save, so this start builds a fresh map state, and the
        // load right after pause shows that it had been written by then.
        Host.Start("Constellations");
        Run("touch 900 500 -5000 0", "pause");
        GameState state = SaveLoadManager.LoadGameState(false);
        Assert.Equal(5, state.CameraX);
        Assert.Equal(new[] { "Constellation 1", "Constellation 2" }, state.Constellations.Select(c => c.ConstellationName));
        Assert.Equal(new[] { "Star 1", "Star 2", "Star 3" }, state.Constellations[0].Stars.Select(s => s.StarName));
        Assert.True(state.Constellations[0].Unlocked);
        Assert.False(state.Constellations[1].Unlocked);

        // These fields are read back after the restart: the camera from CameraX, CameraY and
        // CameraSize, the German credits label from LanguageIndex 1, and the silent music from
        // MusicEnabled.
        state.CameraX = 1;
        state.CameraY = 2;
        state.CameraSize = 3;
        state.LanguageIndex = 1;
        state.MusicEnabled = false;
        SaveLoadManager.SaveGameState(state, false);
        Engine.Reset();
        Host.Start("Constellations");

        // Only x and y came from the save; z stays at -10.
        Assert.True(Camera.main.transform.position == new Vector3(1, 2, -10));
        Assert.Equal(3, Camera.main.orthographicSize);
        Assert.Equal("Mitwirkende", GameObject.Find("Credits Button").GetComponentInChildren<TMP_Text>().text);
        Assert.DoesNotContain(GameObject.Find("Background Music").GetComponentsInChildren<AudioSource>(), t => t.isPlaying);
    }

    [Fact]
    public void MapPansAndZoomsWithinTheUnlockedBoundsWithParallaxAndKeepsTheCamera()
    {
        Host.Start("Constellations");
        Run("touch 900 500 -5000 0");
        // Even a swipe this long leaves the camera at x 5, so the pan stops at the bound of the
        // unlocked area.
        Assert.Equal(5, Camera.main.transform.position.x);
        // At the default size the background moves half as far as the camera.
        Assert.Equal(2.5f, GameObject.Find("Background").transform.position.x, 3);

        // Two touches moving apart make a pinch, and the size of 10 it leaves is what quitting
        // saves below, together with x 5.
        Run("touch 800 500 -1000 0 1100 500 1000 0");
        Assert.Equal(10, Camera.main.orthographicSize);

        GameState saved = SavedOnQuit();
        Assert.Equal(5, saved.CameraX);
        Assert.Equal(10, saved.CameraSize);
    }

    [Fact]
    public void PlayableStarOpensItsLevel()
    {
        Host.Start("Constellations");
        // Star 2 is not yet playable on a fresh map, so clicking it keeps the map; 70 frames cover
        // the scene change that Star 1 then starts.
        Run("click Star 2", "frames 70");
        Assert.Equal("Constellations", ActiveScene);

        Run("click Star 1", "frames 70");
        Assert.Equal("Level 1", ActiveScene);
    }

    [Fact]
    public void DragAimsInTenthsUpToMaxForceDrawsThePathAndTheHintFollowsTheShot()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        Assert.Equal("(5.0, 0.0)", Label);

        // A 4-pixel drag already moves the aim by one tenth, and a 2000-pixel drag is held at
        // 10.0, the maximum force.
        Run("drag 4 0");
        Assert.Equal("(5.1, 0.0)", Label);
        Run("drag 2000 0", "frames 1");
        Assert.Equal("(10.0, 0.0)", Label);
        // The path is drawn last point first; at full force it reaches past the right goal.
        Assert.True(GameObject.Find("Path Line(Clone)").GetComponent<LineRenderer>().GetPosition(0).x > 11);

        Run("drag -365 0");
        Assert.Equal("(0.5, 0.0)", Label);
        // The hint appears between 175 and 185 frames after the release.
        Run("release", "frames 175");
        Assert.Null(GameObject.Find("Reset Hint"));
        Run("frames 10");
        Assert.NotNull(GameObject.Find("Reset Hint"));

        // The language changes while the hint is hidden; it shows again in the new language.
        Run("drag 0 0", "release", "frames 40", "click Settings Button", "click Language Switch", "drag 0 0", "release", "frames 185");
        // The last release is followed by 185 frames, past the 175-to-185 window above, so the
        // hint is showing when its text is read.
        Assert.Equal("Tippen, um den Schuss zurückzusetzen", Get<TMP_Text>("Reset Hint").text);
    }

    [Fact]
    public void FirstGoalTicksAndResetsAndTheLastCompletesTheStarOnTheMap()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // Reaching one goal of two does not finish the level; the ball goes back to the origin so
        // that the other goal is aimed at from the same start.
        Run("drag -192 192", "release", "frames 140");
        Assert.Equal("Level 1", ActiveScene);
        Assert.True(GameObject.Find("goal 1").GetComponent<Goal>().TickMark.activeSelf);
        Assert.False(GameObject.Find("goal 0").GetComponent<Goal>().TickMark.activeSelf);
        Assert.True(Ball == Vector3.zero);

        Run("drag 192 -192", "release", "frames 200");
        Assert.Equal("Constellations", ActiveScene);
        // Finishing the level marks the star completed on the map, activates its outgoing
        // connections, makes Star 2 and Star 3 playable and records the completion in the save.
        var star = Get<ConstellationStar>("Star 1");
        Assert.True(star.completed);
        Assert.All(star.OutgoingConnections, c => Assert.True(c.Activated));
        Assert.True(Get<ConstellationStar>("Star 2").playable);
        Assert.True(Get<ConstellationStar>("Star 3").playable);
        Assert.True(SaveLoadManager.LoadGameState(false).GetCompletionStatus("Constellation 1", "Star 1"));
    }

    [Fact]
    public void ShotIntoTheStarBurnsTheBallAndItRespawns()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // The burn lasts between 80 and 160 frames after the release: the effect is gone by then,
        // and the ball is back at the origin with its respawn animation over.
        Run("drag -384 0", "release", "frames 80");
        Assert.NotNull(GameObject.Find("Burned Death(Clone)"));
        Assert.True(Get<PlayerObject>("player").IsDead);

        Run("frames 80");
        Assert.Null(GameObject.Find("Burned Death(Clone)"));
        Assert.True(Ball == Vector3.zero);
        Assert.False(Get<PlayerObject>("player").RespawnAnimationInProgress);
    }

    [Fact]
    public void TeleporterMovesTheBallToItsPartnerAndSplitsThePath()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        // One frame is run so that the preview path is drawn before its lines are read.
        Run("drag 0 192", "frames 1");
        LineRenderer[] lines = GameObject.Find("Path").GetComponentsInChildren<LineRenderer>().Where(l => l.enabled).ToArray();
        Assert.Equal(2, lines.Length);
        // The second line runs from the partner teleporter (drawn last point first), and the preview has ended.
        Vector3 from = lines[1].GetPosition(lines[1].positionCount - 1), to = lines[1].GetPosition(0);
        Assert.Equal(3.1f, from.x, 1);
        Assert.Equal(-1.4f, from.y, 1);
        Assert.Equal(6.4f, to.x, 1);
        Assert.Equal(1.9f, to.y, 1);
        Assert.Equal(1, Time.timeScale);

        // The expected range surrounds (3.1, -1.4), where the second path line starts, so the ball
        // has come out of the partner teleporter.
        Run("release", "frames 35");
        // Without the teleporter the ball would be up and to the right of its start.
        Assert.InRange(Ball.x, 3, 4);
        Assert.InRange(Ball.y, -1.5f, -0.5f);
        // Both teleporters of the pair take the first colour in the manager's list.
        Color pairColor = Get<PortalManager>("Portals").colors[0];
        Assert.All(GameObject.Find("Portal Pair").GetComponentsInChildren<Teleporter>(), t => Assert.Equal(pairColor, t.BackgroundRenderer.color));
    }

    [Fact]
    public void CompletedConstellationUnlocksTheNextAndTheLastOneInTheDemoEndsInTheCredits()
    {
        Host.Start("Demo Constellations");
        CompleteStar1();
        CompleteSingleGoalStar("Star 2");
        CompleteSingleGoalStar("Star 3");
        Assert.True(GameControl.Instance.UnlockingConstellation);

        // The unlock takes between 200 and 350 frames: at 200 the camera is at x 6 with size 8,
        // and it ends at x 12.
        Run("frames 200");
        Assert.True(Camera.main.transform.position == new Vector3(6, 0, -10));
        Assert.Equal(8, Camera.main.orthographicSize);
        Assert.Equal(1, Get<TMP_Text>("Constellation 2 Text").color.a);

        Run("frames 150");
        Assert.False(GameControl.Instance.UnlockingConstellation);
        Assert.True(Camera.main.transform.position == new Vector3(12, 0, -10));
        Assert.True(Get<ConstellationStar>("Star 4").playable);
        Assert.False(Get<Constellation>("Constellation 2").IsCompleted);
        // The pan limit now lies at x 16, beyond where the unlock left the camera.
        Run("touch 900 500 -5000 0");
        Assert.Equal(16, Camera.main.transform.position.x);

        CompleteSingleGoalStar("Star 4");
        // Star 4, the demo's last, opens the end panel within 40 frames, and closing the panel
        // leads to the credits.
        Run("frames 40");
        Assert.NotNull(GameObject.Find("Demo End Info Panel"));
        Run("click Close Button", "frames 100");
        Assert.Equal("credits", ActiveScene);
    }

    [Fact]
    public void RandomLevelIsGeneratedStoredShowsItsSolutionAndIsReplayedByTheArrows()
    {
        Host.Start("Constellations");
        // Seeding gives UnityEngine.Random the same sequence on every run.
        UnityEngine.Random.InitState(1);
        Run("click Random Level Button", "frames 200");
        Assert.Equal("Generated Level", ActiveScene);
        Vector3 firstStart = Ball;

        // The same button shows the solution line and then hides it again.
        Run("click Solution Button");
        LineRenderer solution = GameObject.Find("Solution").GetComponentInChildren<LineRenderer>();
        Assert.True(solution.enabled && solution.positionCount > 0);
        Run("click Solution Button");
        Assert.False(solution.enabled);

        // The proposed shot reaches the goal, and the next level is made.
        Run("drag 0 0", "release", "frames 400");
        Assert.False(Ball == firstStart);
        // The left arrow goes back to the first generated level and puts the ball at that level's
        // start again.
        Run("click Left Arrow", "frames 5");
        Assert.True(Ball == firstStart);

        GameState saved = SavedOnQuit();
        // The save holds two levels, the first and the one made after the shot, and the seed list
        // matches the dictionary's keys in order.
        Assert.Equal(2, saved.GeneratedLevels.Count);
        Assert.Equal(saved.RandomSeeds, saved.GeneratedLevels.Keys);
    }

    [Fact]
    public void BackAndEscapeReturnToTheMapAndCreditsOpenTheCredits()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");
        Run("click Back Button", "frames 70");
        Assert.Equal("Constellations", ActiveScene);

        EnterLevel("Star 1");
        Run("key Escape", "frames 70");
        Assert.Equal("Constellations", ActiveScene);

        Run("click Credits Button", "frames 70");
        Assert.Equal("credits", ActiveScene);
        Run("click Back Button", "frames 70");
        Assert.Equal("Constellations", ActiveScene);
    }

    [Fact]
    public void SettingsPanelTogglesMusicSoundAndLanguage()
    {
        Host.Start("Constellations");
        // GameObject.Find returns null for inactive objects, so the container is hidden or absent
        // until the button is pressed.
        Assert.Null(GameObject.Find("Settings Container"));
        Run("click Settings Button");
        Assert.NotNull(GameObject.Find("Settings Container"));

        // One click on each control turns music and sound off and switches to German with its
        // flag; the extra frame lets the changes take effect.
        Run("click Music Toggle", "click Sound Toggle", "click Language Switch", "frames 1");
        Assert.DoesNotContain(GameObject.Find("Background Music").GetComponentsInChildren<AudioSource>(), t => t.isPlaying);
        Assert.False(GameControl.Instance.SoundEnabled);
        Assert.Equal("Mitwirkende", GameObject.Find("Credits Button").GetComponentInChildren<TMP_Text>().text);
        Assert.Equal("flag de", Get<Image>("Language Switch").sprite.name);
        Run("click Settings Button");
        Assert.Null(GameObject.Find("Settings Container"));

        GameState saved = SavedOnQuit();
        Assert.False(saved.MusicEnabled);
        Assert.False(saved.SoundsEnabled);
        Assert.Equal(1, saved.LanguageIndex);
    }

    [Fact]
    public void MusicFadesIntoTheNextTrack()
    {
        Host.Start("Constellations");
        AudioSource[] tracks = GameObject.Find("Background Music").GetComponentsInChildren<AudioSource>();
        // Single fails unless exactly one track is playing at the start.
        AudioSource first = tracks.Single(t => t.isPlaying);

        // Longer than the shorter track, shorter than both together.
        Run("frames 1860");
        // At 60 frames a second, 1860 frames are 31 seconds.
        AudioSource next = tracks.Single(t => t.isPlaying);
        Assert.NotSame(first, next);
        Assert.Equal(0.4f, next.volume);

        // Paused mid-fade, the switch comes while paused; turned on again, the new track plays.
        Run("frames " + (int)((next.clip.length - next.time - 3) * 60), "click Settings Button", "click Music Toggle", "frames 240", "click Music Toggle");
        Assert.False(next.isPlaying);
        Assert.Single(tracks, t => t.isPlaying);
    }

    [Fact]
    public void ArrowsPointAtTheStarAndTheBallOutOfView()
    {
        Host.Start("Constellations");
        Transform arrow = GameObject.Find("Arrow(Clone)").transform;
        Assert.True(arrow.position == new Vector3(-2, 0.4f, 0));
        // Zoomed in and panned away, the arrow waits at the left edge of the view.
        Run("touch 500 500 -200 0 1400 500 200 0", "touch 900 500 -1000 0", "frames 1");
        // Viewport x 0.05 lies five percent of the view's width from its left edge.
        Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(0.05f, 0, 0)).x, arrow.position.x, 3);

        // A slow shot up and to the right leaves the view before it reaches the kill box.
        EnterLevel("Star 1");
        Run("drag -115.2 38.4", "release", "frames 280");
        // Viewport coordinates run from 0 to 1 across the view, so x above 1 is past the right
        // edge, and a window at 0.9 to 1 on both axes sits in the top-right corner.
        Assert.True(Camera.main.WorldToViewportPoint(Ball).x > 1);
        Vector3 window = Camera.main.WorldToViewportPoint(GameObject.Find("Offscreen Window").transform.position);
        Assert.InRange(window.x, 0.9f, 1);
        Assert.InRange(window.y, 0.9f, 1);
    }

    [Fact]
    public void LevelDrawsItsGridSpaceLinesForceFieldAndFrameRate()
    {
        Host.Start("Constellations");
        EnterLevel("Star 1");

        // The counter's second word, parsed with the invariant culture, must round to 60 at two
        // decimals.
        Assert.Equal(60, float.Parse(Get<Text>("Frame Counter").text.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture), 2);
        LineRenderer[] grid = GameObject.Find("Grid").GetComponentsInChildren<LineRenderer>();
        Assert.Equal(22, grid.Length);
        Assert.All(grid, l => Assert.Equal(20, l.positionCount));
        Assert.Equal(22, GameObject.Find("star").GetComponentsInChildren<SpaceLine>().Length);
        Assert.Equal(26, GameObject.Find("antistar").GetComponentsInChildren<SpaceLine>().Length);
        var field = Get<ForceFieldParticles>("Force Field");
        Assert.Equal(5, field.ParticleSystem1.emission.GetBurst(0).count);
        Assert.Equal(4, field.ParticleSystem2.emission.GetBurst(0).count);
    }

    [Fact]
    public void DrawDemoDrawsWhereTheMouseIsAndClearsAfterR()
    {
        Host.Start("Draw Demo");
        // 960, 540 is the centre of a 1920 by 1080 screen, and 1152 lies 192 pixels, a fifth of
        // 960, to its right.
        Run("mouse 960 540", "mouse 1152 540");
        var line = Get<LineRenderer>("Line");
        Assert.Equal(2, line.positionCount);
        // The expected x is a fifth of 5 · 16 / 9 ≈ 8.89, the half-width of a size-5 view at 16:9,
        // which gives about 1.78.
        Assert.Equal(2 * 5 * 16 / 9f * 0.1f, line.GetPosition(1).x, 3);

        // After R the line still holds both points at 20 frames and is empty at 40, so it clears
        // somewhere in between.
        Run("key R", "frames 20");
        Assert.Equal(2, line.positionCount);
        Run("frames 20");
        Assert.Equal(0, line.positionCount);
    }
}
