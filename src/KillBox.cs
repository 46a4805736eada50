using UnityEngine;

public class KillBox : MonoBehaviour
{
    /// <summary>
    /// Any player entering the box dies at the level edge.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        PlayerObject player = other.GetComponent<PlayerObject>();
        if (player != null)
        {
            player.Die(PlayerObject.LevelEdgeDeath);
        }
    }
}
