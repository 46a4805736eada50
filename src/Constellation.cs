/*
 * Represents one constellation. At startup it collects its stars from its children and builds one
 * connection object per star-to-star link, registering each connection on both of its stars.
 * Unlock and completion state come from saved ConstellationData through UpdateStatus, and a locked
 * constellation is hidden with its animators stopped. FadeIn starts a one-second fade, driven by
 * Update, that raises sprite alpha and re-enables animators when it ends. ConstellationData is the
 * serializable snapshot of the constellation, its stars and its connections, used for saving and
 * for copying state back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Constellation : MonoBehaviour {
    public bool Unlocked;
    // Defines the bounds for camera movement
    public Vector2 TopRight;
    public Vector2 BottomLeft;
    /// <summary>
    /// Constellations unlocked when this one is completed; an empty array makes
    /// ConstellationManager call AllLevelsDone instead.
    /// </summary>
    public Constellation[] UnlocksConstellations;
    [Tooltip("X and Y are used for camera position, Z is used for orthographic size")]
    public Vector3 UnlockCameraPosition;

    // Used for fade-in animation
    private SpriteRenderer[] childRenderers;
    public TMP_Text ConstellationText;
    private float fadeInDuration = 1.0f;
    /// <summary>
    /// Negative means no fade is running; FadeIn sets it to the current time.
    /// </summary>
    private float fadeInStartTime = -1;

    [HideInInspector]
    public List<ConstellationConnection> Connections;
    [HideInInspector]
    public List<ConstellationStar> ConstellationStars;
    [HideInInspector]
    public bool IsCompleted = false;
    [HideInInspector]
    public string ConstellationName;

    #region Unity Methods

    void Awake()
    {
        Connections = new List<ConstellationConnection>();
        ConstellationName = gameObject.name;
        childRenderers = Array.ConvertAll(
            GetComponentsInChildren(typeof(SpriteRenderer), true),
            delegate (Component item)
            {
                return (SpriteRenderer)item;
            });

        foreach (Transform child in transform)
        {
            // Each child must hold the star component on its second child (index 1).
            ConstellationStar star = child.GetChild(1).GetComponent<ConstellationStar>();
            ConstellationStars.Add(star);
            star.ConstellationName = ConstellationName;

            foreach (ConstellationStar starNext in star.connectedStars)
            {
                // Every link listed on a star becomes one inactive connection, added to the
                // target's incoming and the source's outgoing lists so either end can reach it.
                ConstellationConnection connection = new ConstellationConnection(star, starNext, false);
                Connections.Add(connection);
                connection.To.IncomingConnections.Add(connection);
                connection.From.OutgoingConnections.Add(connection);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (fadeInStartTime < 0)
            return;

        // Animate fade in by updating the alpha for all child sprites
        float alpha = (Time.time - fadeInStartTime) / fadeInDuration;
        // For example 0.25 s into the 1 s fade gives alpha 0.25; past the end it is capped at 1,
        // the fade is marked finished and animators come back on.
        if (alpha > 1)
        {
            alpha = 1;
            fadeInStartTime = -1;
            EnableAnimators(true);
        }

        SetRendererAlphas(alpha);
    }

    #endregion

    #region Public Methods

    public void FadeIn()
    {
        fadeInStartTime = Time.time;
        // The label fades over the same second, independent of time scale.
        ConstellationText.CrossFadeAlpha(1, fadeInDuration, true);
        GetComponent<AudioSource>().Play();

        // Disable animation until fade in is complete
        EnableAnimators(false);
    }

    public void SetAlpha(float alpha)
    {
        SetRendererAlphas(alpha);
        // A zero-duration cross-fade hides the label immediately.
        ConstellationText.CrossFadeAlpha(0, 0, true);
    }

    public void EnableAnimators(bool enable)
    {
        // Disable animators until unlock animation is over
        Array.ForEach(childRenderers, delegate (SpriteRenderer spriteRenderer)
        {
            Animator animator = spriteRenderer.GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = enable;
            }
        });
    }

    /// <summary>
    /// Returns true only on the change to complete: an already completed constellation, or any star
    /// not yet completed, gives false. It does not set IsCompleted itself.
    /// </summary>
    public bool UpdateCompletionStatus()
    {
        if (IsCompleted)
            return false;

        foreach (ConstellationStar star in ConstellationStars)
        {
            if (!star.completed)
            {
                return false;
            }
        }

        return true;
    }

    public void UpdateStatus(ConstellationData data)
    {
        this.IsCompleted = data.IsCompleted;
        this.Unlocked = data.Unlocked;

        // Locked constellations are made invisible and their animations stopped.
        if (!Unlocked)
        {
            EnableAnimators(false);
            SetAlpha(0);
        }
    }

    #endregion

    #region Helper Methods

    private void SetRendererAlphas(float alpha)
    {
        Array.ForEach(childRenderers, delegate (SpriteRenderer spriteRenderer)
        {
            Color color = spriteRenderer.color;
            color.a = alpha;
            spriteRenderer.color = color;
        });
    }

    /// <summary>
    /// Builds a fresh snapshot, converting the lists to arrays in their current order.
    /// </summary>
    public ConstellationData GetConstellationData()
    {
        return new ConstellationData(Connections, ConstellationStars, ConstellationName, IsCompleted, Unlocked);
    }

    #endregion

    [Serializable]
    public class ConstellationData
    {
        public ConstellationConnection.ConnectionData[] Connections;
        public ConstellationStar.StarData[] Stars;
        public string ConstellationName;
        public bool IsCompleted;
        public bool Unlocked;

        public ConstellationData(List<ConstellationConnection> connections, List<ConstellationStar> stars, string constellationName, bool isCompleted, bool unlocked)
        {
            this.ConstellationName = constellationName;
            this.IsCompleted = isCompleted;
            this.Unlocked = unlocked;
            this.Connections = new ConstellationConnection.ConnectionData[connections.Count];
            this.Stars = new ConstellationStar.StarData[stars.Count];

            int i = 0;
            foreach (ConstellationConnection connection in connections)
            {
                this.Connections[i++] = connection.GetConnectionData();
            }

            i = 0;
            foreach (ConstellationStar star in stars)
            {
                this.Stars[i++] = star.GetStarData();
            }
        }

        public ConstellationData() { }

        /// <summary>
        /// Copies another snapshot into this one in place, pairing connections and stars by
        /// position, so the other's arrays must be at least as long as these.
        /// </summary>
        public void Match(ConstellationData other)
        {
            for (int i = 0; i < Connections.Length; i++)
            {
                Connections[i].Match(other.Connections[i]);
            }
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].Match(other.Stars[i]);
            }
            ConstellationName = other.ConstellationName;
            IsCompleted = other.IsCompleted;
            Unlocked = other.Unlocked;
        }
    }
}
