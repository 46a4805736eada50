/*
 * Holds the scene's constellations and applies game-state changes to them. UpdateConstellations
 * reloads each constellation's saved status, writes the completed goals into the finished star's
 * saved connections, draws or animates every unlocked star's lines, then records newly completed
 * constellations and unlocks their successors. ProcessUpdate only catches up on unlocks for
 * constellations already completed, and GetCameraBounds merges the areas of unlocked
 * constellations for the camera.
 */
using System;
using UnityEngine;

public class ConstellationManager : MonoBehaviour {

    public Constellation[] Constellations;

    /// <summary>
    /// One snapshot per constellation, in the order of the Constellations array.
    /// </summary>
    public Constellation.ConstellationData[] GetConstellationData()
    {
        Constellation.ConstellationData[] data = new Constellation.ConstellationData[Constellations.Length];
        for (int i = 0; i < Constellations.Length; i++)
        {
            data[i] = Constellations[i].GetConstellationData();
        }
        return data;
    }

    /// <summary>
    /// completedGoals is indexed like the finished star's saved outgoing connections, so it needs
    /// at least one entry per such connection.
    /// </summary>
    public void UpdateConstellations(GameState gameState, bool levelCompleted, string completedStarName, string constellationName, bool[] completedGoals)
    {
        // Update constellation/star/connection statuses
        foreach (Constellation constellation in Constellations)
        {
            constellation.UpdateStatus(gameState.GetConstellationData(constellation.gameObject.name));

            // Skip constellations that are locked
            if (!constellation.Unlocked)
                continue;

            Constellation.ConstellationData currentData = gameState.GetConstellationData(constellation.name);
            bool[] activatedConnections = new bool[0];

            bool allConnectionsActivated = false;

            // Only the constellation holding the finished star has its saved connection flags
            // changed.
            if (levelCompleted && constellationName == constellation.name)
            {
                // Make any connections involving this star, when completed, as activated
                foreach (ConstellationStar star in constellation.ConstellationStars)
                {
                    if (star.gameObject.name != completedStarName)
                        continue;

                    // Found completed star
                    if (star.OutgoingConnections.Count > 0)
                    {
                        // Get all connections for that star
                        ConstellationConnection.ConnectionData[] connections = Array.FindAll(
                            currentData.Connections,
                            delegate (ConstellationConnection.ConnectionData c) {
                                // A saved connection counts if it starts at the finished star and
                                // ends at a star this star links to at runtime.
                                return c.From == completedStarName && star.OutgoingConnections.Exists(con => c.To == con.To.gameObject.name);
                            });

                        // Get the 'activated' state of connections for use in animation steps
                        activatedConnections = Array.ConvertAll(
                            connections,
                            delegate (ConstellationConnection.ConnectionData d) {
                                return d.Activated;
                            });

                        // Update all previously activated connections and then the ones newly activated by goal completion
                        int i = 0;
                        foreach (ConstellationConnection.ConnectionData connection in connections)
                        {
                            // Saved flags are overwritten by goal results in order; for example
                            // flags [true,false] with goals [true,true] leave activatedConnections
                            // [true,false] and the saved data [true,true].
                            connection.Activated = completedGoals[i++];
                        }
                    }

                    break;
                }
            }

            // Update all stars using latest connection information
            foreach (ConstellationStar star in constellation.ConstellationStars)
            {
                // Check if contained connections for this star are all complete
                allConnectionsActivated = star.OutgoingConnections.Count > 0 && Array.TrueForAll(activatedConnections, b => b);
                // Check if this star is complete
                bool isComplete = (star.OutgoingConnections.Count > 0 && !allConnectionsActivated)
                    || (star.OutgoingConnections.Count == 0
                    && levelCompleted
                    && !gameState.GetCompletionStatus(constellation, star));

                // For a star with links, isComplete is true unless every previous flag was already
                // set: with the flags above it is true, and when no star was finished the flag
                // array is empty and it is false. A star without links counts only on a finished
                // level and if not yet recorded.
                if (levelCompleted && star.gameObject.name == completedStarName)
                {
                    star.UpdateStatus(currentData.Connections, levelCompleted && isComplete);

                    if (levelCompleted && star.OutgoingConnections.Count == 0)
                    {
                        star.SetCompleted(isComplete);
                    }

                    // Mark the star completed once all its connections are activated
                    if (levelCompleted && star.OutgoingConnections.TrueForAll(c => c.Activated))
                    {
                        // An empty outgoing list also passes this check, so a finished star
                        // without links is always recorded here.
                        gameState.SetCompleted(constellation, star);
                    }
                }
                else
                {
                    // Other stars refresh from saved data without the completion flag.
                    star.UpdateStatus(currentData.Connections, false);

                    if (star.OutgoingConnections.Count == 0 && gameState.GetCompletionStatus(constellation, star))
                    {
                        star.SetCompleted(false);
                    }
                }

                // if this star is the one just completed, animate its lines
                if (star.gameObject.name == completedStarName && levelCompleted && isComplete)
                {
                    if (star.OutgoingConnections.Count == 0)
                    {
                        star.SetCompleted(true);
                        gameState.SetCompleted(constellation, star);
                    }
                    else
                    {
                        // Goal i maps to line i: a goal now met that was not active before
                        // animates, and every other line is drawn at once. activatedConnections
                        // must be at least as long as completedGoals.
                        int i = 0;
                        foreach (bool activated in completedGoals)
                        {
                            // If there are no goals then no animation will occur for this star, so break out now
                            if (completedGoals.Length == 0)
                                break;

                            if (activated && !activatedConnections[i])
                            {
                                star.AnimateLine(i);
                            }
                            else
                            {
                                star.ShowLine(i);
                            }
                            i++;
                        }
                    }
                }
                else
                {
                    // For any non-animated items, show the lines
                    for (int i = 0; i < star.OutgoingConnections.Count; i++)
                    {
                        star.ShowLine(i);
                    }
                }
            }
        }

        // Update any newly completed constellations or constellations that have been unlocked
        foreach (Constellation constellation in Constellations)
        {
            // True only for constellations whose stars are all completed but which are not yet
            // marked complete.
            if (!constellation.UpdateCompletionStatus())
                continue;

            gameState.SetCompleted(constellation);
            if (constellation.UnlocksConstellations.Length == 0)
            {
                // A completed constellation that unlocks nothing is treated as the end, and the
                // loop stops so later constellations are not checked.
                GameControl.Instance.AllLevelsDone();
                break;
            }

            gameState.UnlockConstellations(constellation.UnlocksConstellations);

            foreach (Constellation unlockConstellation in constellation.UnlocksConstellations)
            {
                // The status is reloaded only after UnlockConstellations has run on the game
                // state.
                unlockConstellation.UpdateStatus(gameState.GetConstellationData(unlockConstellation.gameObject.name));

                // unlock first star in the constellation
                unlockConstellation.ConstellationStars[0].SetPlayable();
            }

            GameControl.Instance.AnimateConstellationUnlock(constellation);
        }
    }

    /// <summary>
    /// Replays unlocks for every already completed constellation, e.g. when saved state marks a
    /// constellation complete while its successors are still locked in the scene; the unlock
    /// animation plays at most once per source constellation.
    /// </summary>
    public void ProcessUpdate(GameState gameState)
    {
        foreach (Constellation constellation in Constellations)
        {
            bool showAnimation = false;
            // Skip if not completed
            if (!constellation.IsCompleted)
                continue;

            gameState.UnlockConstellations(constellation.UnlocksConstellations);

            foreach (Constellation unlockConstellation in constellation.UnlocksConstellations)
            {
                // Successors already unlocked on their component are skipped, so nothing animates
                // for them.
                if (unlockConstellation.Unlocked)
                {
                    continue;
                }

                unlockConstellation.UpdateStatus(gameState.GetConstellationData(unlockConstellation.gameObject.name));

                // unlock first star in the constellation
                unlockConstellation.ConstellationStars[0].SetPlayable();
                showAnimation = true;
            }

            // Show animation once if any constellation has newly unlocked
            if (showAnimation)
            {
                GameControl.Instance.AnimateConstellationUnlock(constellation);
            }
        }
    }

    /// <summary>
    /// Starts from an empty rectangle at the origin, so the result always contains (0,0): one
    /// unlocked constellation spanning (2,3) to (10,12) gives x 0..10 and y 0..12. With none
    /// unlocked the rectangle stays zero-sized.
    /// </summary>
    public Rect GetCameraBounds()
    {
        Rect bounds = new Rect();

        foreach (Constellation constellation in Constellations)
        {
            if (!constellation.Unlocked)
                continue;

            Vector2 topRight = constellation.TopRight;
            Vector2 bottomLeft = constellation.BottomLeft;
            bounds.xMin = Math.Min(bounds.xMin, bottomLeft.x);
            bounds.yMin = Math.Min(bounds.yMin, bottomLeft.y);
            bounds.xMax = Math.Max(bounds.xMax, topRight.x);
            bounds.yMax = Math.Max(bounds.yMax, topRight.y);
        }

        return bounds;
    }
}
