/*
 * Moves the object every physics step along the positions of its children tagged "waypoint", at
 * speed units per unscaled second. Positions are captured when the object is enabled, so later
 * child movement doesn't change the path. Leftover movement carries past reached waypoints within
 * one step, and UpdateTargetWaypoint picks the next index by mode: wrap around, reverse at the
 * ends, or stop and notify.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowWaypoints : MonoBehaviour
{
    public enum PathMode
    {
        Looped,
        BackAndForth,
        Once
    }

    public delegate void OnAnimationDoneListener();

    /// <summary>
    /// Starts as an empty method so Once mode can invoke it without a listener being set.
    /// </summary>
    public OnAnimationDoneListener OnAnimationDone = DefaultListener;

    public float speed;
    public PathMode PathStyle;
    private List<Vector3> waypoints;
    private Vector3 targetWaypoint;
    private int currentWaypointIdx;

    private int idxStep = 1;
    private bool firstStep = true;

    private Rigidbody2D rb2d;

    private static void DefaultListener () {}

    private void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        waypoints = new List<Vector3>();
        foreach (Transform child in transform)
        {
            if (child.gameObject.CompareTag("waypoint"))
                waypoints.Add(child.position);
        }

        // Needs at least one waypoint child; the index is 0 on first start.
        targetWaypoint = waypoints[currentWaypointIdx];
    }

    private void OnEnable()
    {
        waypoints = new List<Vector3>();
        foreach (Transform child in transform)
        {
            if (child.gameObject.CompareTag("waypoint"))
                waypoints.Add(child.position);
        }

        // Re-enabling resumes toward the current index, using waypoint positions as they are at
        // that moment.
        targetWaypoint = waypoints[currentWaypointIdx];
    }

    private void FixedUpdate()
    {
        UpdateObjectPosition();
    }

    private void UpdateObjectPosition()
    {
        // The step length does not depend on Time.timeScale.
        var movement = speed * Time.fixedUnscaledDeltaTime;

        var distance = (targetWaypoint - transform.position).magnitude;
        // E.g. movement 3 with the target 1 away: snap to the target, then spend the remaining 2
        // toward the next waypoint.
        while (movement > distance)
        {
            transform.position = targetWaypoint;
            movement -= distance;
            if (!UpdateTargetWaypoint())
            {
                movement = 0;
                break;
            }

            distance = (targetWaypoint - transform.position).magnitude;
        }

        // Physics movement is used only with a Rigidbody2D at normal time scale; otherwise the
        // transform is set directly.
        if (rb2d != null && Time.timeScale == 1)
        {
            rb2d.MovePosition(Vector3.MoveTowards(transform.position, targetWaypoint, movement));
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, targetWaypoint, movement);
        }
    }

    private bool UpdateTargetWaypoint()
    {
        currentWaypointIdx += idxStep;

        if (PathStyle == PathMode.Looped)
        {
            // E.g. with 4 waypoints, 3 + 1 = 4 wraps to 0.
            currentWaypointIdx %= waypoints.Count;
        }
        else if (currentWaypointIdx == waypoints.Count || currentWaypointIdx == -1)
        {
            if (PathStyle == PathMode.BackAndForth)
            {
                idxStep *= -1;
                // E.g. with 4 waypoints, index 4 turns the step to -1 and becomes 4 - 2 = 2, the
                // one before the last; at -1 it becomes 1.
                currentWaypointIdx += idxStep + idxStep;
            }
            else
            {
                // Once mode stops after the last waypoint and notifies the listener a single time.
                // The index goes back to the last waypoint, which OnEnable targets again.
                currentWaypointIdx -= idxStep;
                enabled = false;
                OnAnimationDone();
                return false;
            }
        }

        targetWaypoint = waypoints[currentWaypointIdx];
        return true;
    }

    public void StopAnimating()
    {

    }
}
