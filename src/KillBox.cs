using UnityEngine;

public class KillBox : MonoBehaviour
{
    /// <summary>
    /// Any player entering the box dies; the meaning of the argument 3 is set by PlayerObject.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        PlayerObject player = other.GetComponent<PlayerObject>();
        if (player != null)
        {
            player.Die(3);
        }
    }
}
