/*
 * Passes a direction value to GameControl's random-level switch.
 */
using UnityEngine;

public class LeftRightArrow : MonoBehaviour
{
    public void SwitchLevel(int direction)
    {
        GameControl.Instance.SwitchRandomLevel(direction);
    }
}
