using UnityEngine;

public class PinchZoom : MonoBehaviour
{
    public float ZoomSpeed = 0.5f;
    
    private void Update()
    {
        // Zoom if two fingers are touching the screen and either has moved
        if (Input.touchCount == 2 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
        {
            Touch t1 = Input.GetTouch(0);
            Touch t2 = Input.GetTouch(1);

            // Distance between the touches in the previous and the current frame
            float pinchDistancePrev = ((t1.position - t1.deltaPosition) - (t2.position - t2.deltaPosition)).magnitude;
            float pinchDistance = (t1.position - t2.position).magnitude;

            GetComponent<Camera>().orthographicSize += (pinchDistancePrev - pinchDistance) * ZoomSpeed;
        }
    }
}
