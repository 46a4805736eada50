/*
 * After each frame's movement, checks whether the player's viewport position lies outside the 0 to
 * 1 range, showing the offscreen window once on leaving and hiding it once on return; windowActive
 * prevents repeated calls.
 */
using UnityEngine;

public class OffscreenDetector : MonoBehaviour
{
    public Transform playerTransform;
    public OffscreenWindow offscreenWindow;

    private bool windowActive;

    private void LateUpdate()
    {
        Vector3 posInViewport = Camera.main.WorldToViewportPoint(playerTransform.position);

        if (!windowActive
            && (posInViewport.x < 0 || posInViewport.x > 1 || posInViewport.y < 0 || posInViewport.y > 1))
        {
            offscreenWindow.SetActive(true);
            windowActive = true;
        }

        if (windowActive && posInViewport.x > 0 && posInViewport.x < 1 && posInViewport.y > 0 && posInViewport.y < 1)
        {
            offscreenWindow.SetActive(false);
            windowActive = false;
        }
    }
}
