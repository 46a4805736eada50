using UnityEngine;

public class PinchZoom : MonoBehaviour
{
    public float ZoomSpeed = 0.5f;
    
    /// <summary>
    /// Does nothing; ZoomSpeed is never read.
    /// </summary>
    private void Update()
    {
    }
}
