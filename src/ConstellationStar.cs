/*
 * Tracks one clickable map star, works out from its activated connections whether it is completed,
 * partially completed or playable, and drives its sprite, animator, particles and pointing arrow
 * to match. UpdateStatus takes saved connection entries, copies their activation onto this star's
 * connection objects, recomputes the three flags, and then either animates the change or jumps
 * straight to the final look. A click on a playable star with a scene starts a level through
 * GameControl. Awake collects line objects that ShowLine indexes the same way as connectedStars,
 * so the two orderings must correspond.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

using Random = UnityEngine.Random;

public class ConstellationStar : MonoBehaviour, IPointerClickHandler
{
    [Serializable]
    public class StarData
    {
        public string StarName;
        public bool completed;
        public bool partiallyCompleted;
        public bool playable;

        public StarData () {}

        /// <summary>
        /// Copies the three flags and uses the GameObject name as the star's key.
        /// </summary>
        public StarData (ConstellationStar cs)
        {
            completed = cs.completed;
            partiallyCompleted = cs.partiallyCompleted;
            playable = cs.playable;
            StarName = cs.gameObject.name;
        }

        /// <summary>
        /// Overwrites all four fields, the name included, with the other instance's values.
        /// </summary>
        public void Match(StarData otherStar)
        {
            StarName = otherStar.StarName;
            completed = otherStar.completed;
            partiallyCompleted = otherStar.partiallyCompleted;
            playable = otherStar.playable;
        }
    }

    [HideInInspector]
    public string ConstellationName;

    [HideInInspector]
    public List<ConstellationConnection> IncomingConnections = new List<ConstellationConnection>();
    [HideInInspector]
    public List<ConstellationConnection> OutgoingConnections = new List<ConstellationConnection>();

    public string connectedScene = string.Empty;
    public ConstellationStar[] connectedStars;

    public bool completed;
    public bool partiallyCompleted;
    public bool playable;

    private bool shouldAnimateLines;

    public GameObject ArrowPrefab;
    public GameObject Arrow;

    private List<GameObject> ConnectionLines;

    /// <summary>
    /// Lines are the children of the parent's first child, in hierarchy order, so the parent must
    /// have at least one child.
    /// </summary>
    private void Awake () {
        ConnectionLines = new List<GameObject>();
        foreach (Transform child in transform.parent.GetChild(0))
            ConnectionLines.Add(child.gameObject);
    }

    [UsedImplicitly]
    public void OnPointerClick(PointerEventData pointerEventData)
    {
        // Clicks are ignored while there is no scene, the star isn't playable, a screen transition
        // is running or a constellation is being unlocked.
        if (connectedScene == string.Empty || !playable || ScreenTransition.Instance.Transitioning ||
             GameControl.Instance.UnlockingConstellation)
            return;

        // Array order follows OutgoingConnections, e.g. two connections with only the second
        // activated give [false, true].
        var connectedArray = new bool[OutgoingConnections.Count];
        var currentIdx = 0;
        foreach (var connection in OutgoingConnections)
            connectedArray[currentIdx++] = connection.Activated;

        GameControl.Instance.StartLevel(gameObject.name, ConstellationName, connectedScene, connectedArray);
    }

    public void AnimateLine(int connectedStarIdx)
    {
        // A star that is inactive in the hierarchy shows no line at all.
        if (gameObject.activeInHierarchy)
            ShowLine(true, connectedStarIdx);
    }

    public void ShowLine(int connectedStarIdx)
    {
        ShowLine(false, connectedStarIdx);
    }

    private void ShowLine(bool shouldAnimate, int connectedStarIdx)
    {
        var connectionLineAnimator = ConnectionLines[connectedStarIdx].GetComponent<Animator>();
        var connectedStar = connectedStars[connectedStarIdx];
        // The connection is found by the target star's GameObject name, and nothing is shown
        // unless it is activated.
        var connection = OutgoingConnections.Find
            (c => c.To.gameObject.name == connectedStar.gameObject.name);

        if (!connection.Activated)
            return;

        connectionLineAnimator.enabled = true;
        // State 1 plays the drawing animation with particles, and state 2 shows the line already
        // drawn.
        connectionLineAnimator.SetInteger("Animation State", shouldAnimate ? 1 : 2);
        if (shouldAnimate)
            ConnectionLines[connectedStarIdx].GetComponent<ParticleSystem>().Play();
    }

    public void UpdateStatus(IEnumerable<ConstellationConnection.ConnectionData> data, bool animate)
    {
        foreach (var connection in data)
        {
            // Entries that don't involve this star are skipped, and the outgoing side is checked
            // first.
            if (connection.From == gameObject.name)
            {
                var outGoingConnection = OutgoingConnections.Find(c => gameObject.name == connection.From && c.To.gameObject.name == connection.To);
                outGoingConnection.Activated = connection.Activated;
            }
            else if (connection.To == gameObject.name)
            {
                var incomingConnection =
                    IncomingConnections.Find(c => c.From.gameObject.name == connection.From && c.To.gameObject.name == connection.To);
                incomingConnection.Activated = connection.Activated;
            }
        }

        var numCompleted = OutgoingConnections.Count(connection => connection.Activated);
        var numIncomingConnected = IncomingConnections.Count(connection => connection.Activated);

        // Completion needs at least one outgoing connection, e.g. 3 outgoing with 2 activated
        // gives completed false and partiallyCompleted true, while 0 outgoing gives both false.
        this.completed = numCompleted == OutgoingConnections.Count && OutgoingConnections.Count > 0;
        this.partiallyCompleted = numCompleted > 0 && numCompleted < OutgoingConnections.Count;
        // With no incoming connections this is 0 == 0, so such a star is always playable.
        this.playable = numIncomingConnected == IncomingConnections.Count;


        // Non-playable stars keep their sprite colour and get no arrow.
        if (!playable)
            return;

        GetComponent<SpriteRenderer>().color = Color.white;

        if (animate)
        {
            var audioSource = GetComponent<AudioSource>();
            audioSource.Play();

            // Index 1 is used when completion covers more than one connection, 2 for exactly one,
            // 3 for partial, and a playable star with nothing activated gets none.
            if (completed && numCompleted > 1)
                GetComponent<Animator>().SetInteger("AnimationIdx", 1);
            else if (completed)
                GetComponent<Animator>().SetInteger("AnimationIdx", 2);
            else if (partiallyCompleted)
                GetComponent<Animator>().SetInteger("AnimationIdx", 3);
        }
        else
        {
            // Without animation the Animator is switched off and child 0 (completed) or child 1
            // (partial) is shown directly.
            GetComponent<Animator>().enabled = false;
            if (completed)
                transform.GetChild(0).gameObject.SetActive(true);
            else if (partiallyCompleted)
                transform.GetChild(1).gameObject.SetActive(true);
        }

        if (playable && !completed)
        {
            GetComponent<ParticleSystem>().Play();
            // The arrow is kept in Arrow so SetCompleted can destroy it.
            Arrow = Instantiate(ArrowPrefab);
            Arrow.GetComponent<PointAt>().PointAtTransform = transform;
        }
    }

    /// <summary>
    /// Uses the same visuals as UpdateStatus's completed branch, but leaves partiallyCompleted
    /// unchanged and also removes the arrow and particles.
    /// </summary>
    public void SetCompleted(bool shouldAnimate)
    {
        completed = true;
        Destroy(Arrow);
        gameObject.SetActive(true);
        GetComponent<SpriteRenderer>().color = Color.white;
        GetComponent<ParticleSystem>().Stop();
        GetComponent<ParticleSystem>().Clear();

        if (shouldAnimate)
        {
            GetComponent<Animator>().SetInteger("AnimationIdx", 2);
        }
        else
        {
            GetComponent<Animator>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Gives the same particles and arrow that UpdateStatus gives a playable, unfinished star.
    /// </summary>
    public void SetPlayable()
    {
        playable = true;
        GetComponent<SpriteRenderer>().color = Color.white;
        GetComponent<ParticleSystem>().Play();
        Arrow = Instantiate(ArrowPrefab);
        Arrow.GetComponent<PointAt>().PointAtTransform = transform;
    }

    public StarData GetStarData ()
    {
        return new StarData(this);
    }
}
