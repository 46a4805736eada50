/*
 * Marks the level done when a PlayerObject enters this trigger, and plays this object's sound.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    public GameObject TickMark;
    public int ExitNumber = 0;

    void OnTriggerEnter2D(Collider2D other)
    {
        PlayerObject player = other.gameObject.GetComponent<PlayerObject>();
        if (player != null)
        {
            player.LevelDone(this);
            // Sound also plays when no GameControl instance exists.
            if(GameControl.Instance == null || GameControl.Instance.SoundEnabled)
            GetComponent<AudioSource>().Play();
        }

    }

    public void ShowTickMark()
    {
        TickMark.SetActive(true);
    }
}
