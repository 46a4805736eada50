/*
 * Wall behaviour for player and simulation bodies. In the editor it can keep the box collider
 * sized to the sprite. Sticky walls damp the velocity of bodies touching them, and only player
 * hits play a sound. Its triggers kill the player when deadly and end a simulation's goal search.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Wall : MonoBehaviour
{
    public bool CanCrushPlayer;
    public bool IsDeadly;
    public bool IsSticky;

    public bool AutoUpdateCollider;

    private AudioSource _audioSource;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        // Application.isEditor is true in edit mode and in editor play mode, but false in builds,
        // so builds never resize the collider.
        if (!AutoUpdateCollider || !Application.isEditor)
            return;
        
        var size = GetComponent<SpriteRenderer>().size;
        GetComponent<BoxCollider2D>().size = size;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.GetComponent<PlayerObject>() == null && other.gameObject.GetComponent<ShotSimulation>() == null)
        {
            return;
        }

        if (IsSticky)
        {
            // Divides speed by 20, e.g. 5 becomes 0.25; under 2, the result falls below 0.1 and
            // the body is stopped and its spin cleared.
            var r = other.rigidbody.velocity / 20;
            print(r.magnitude);
            if (r.magnitude < 0.1)
            {
                r = Vector2.zero;
                other.rigidbody.angularVelocity = 0f;
            }

            other.rigidbody.velocity = r;
        }

        // Simulation bodies stop here, so previews make no sound.
        if (other.gameObject.GetComponent<PlayerObject>() == null)
            return;

        // Also plays when no GameControl instance exists. Volume scales with impact speed, full at
        // 10 or more, e.g. 4 gives 0.4.
        if (GameControl.Instance == null || GameControl.Instance.SoundEnabled)
        {
            var magnitude = other.relativeVelocity.magnitude;
            _audioSource.pitch = Random.Range(0.9f, 1.5f);
            _audioSource.volume = Mathf.Min(1f, magnitude / 10f);
            _audioSource.Play();
        }

    }

    private void OnTriggerEnter2D(Collider2D other)
    {

        if (other.GetComponent<PlayerObject>() != null && IsDeadly)
        {
            other.gameObject.GetComponent<PlayerObject>().Die(PlayerObject.StarDeath);
            return;
        }

        if (other.GetComponent<ShotSimulation>() != null)
        {
            other.GetComponent<ShotSimulation>().GoalPositionFound();
        }
    }

    /// <summary>
    /// Repeats the damping on every physics step of contact, so a sticky wall divides speed by 20
    /// each time until the body stops.
    /// </summary>
    private void OnCollisionStay2D(Collision2D other)
    {
        if (!IsSticky) return;
        var r = other.rigidbody.velocity / 20;
        if (r.magnitude < 0.1)
        {
            r = Vector2.zero;
            other.rigidbody.angularVelocity = 0f;
        }

        other.rigidbody.velocity = r;
    }
}
