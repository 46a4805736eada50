using UnityEngine;

namespace DigitalRuby.AnimatedLineRenderer
{
    /// <summary>
    /// This follows the mouse pointer across the screen and leaves a trail
    /// </summary>
    public class DemoScriptDraw : MonoBehaviour
    {
        public AnimatedLineRenderer AnimatedLine;

        private void Start()
        {
        }

        private void Update()
        {
            // With no line assigned, all input is ignored. Holding the mouse button takes
            // precedence over R in the same frame.
            if (AnimatedLine == null)
            {
                return;
            }
            else if (Input.GetMouseButton(0))
            {
                // draw a segment where the mouse pointer is
                Vector3 pt = Input.mousePosition;
                // The line's z is passed as the projection distance from the camera.
                pt = Camera.main.ScreenToWorldPoint(new Vector3(pt.x, pt.y, AnimatedLine.transform.position.z));
                AnimatedLine.Enqueue(pt);
            }
            else if (Input.GetKey(KeyCode.R))
            {
                // after half a second, clear the lines
                AnimatedLine.ResetAfterSeconds(0.5f);
            }
        }
    }
}
