// A small working replacement for the third-party animated line asset that DemoScriptDraw
// drives, written from its callers: points are added to the line of this object's LineRenderer,
// and the line can be cleared after a delay. Not the asset's own code.
using UnityEngine;

namespace DigitalRuby.AnimatedLineRenderer
{
    public class AnimatedLineRenderer : MonoBehaviour
    {
        private LineRenderer _lineRenderer;

        private void Awake()
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }

        // Adds the point to the end of the line.
        public void Enqueue(Vector3 point)
        {
            _lineRenderer.positionCount++;
            _lineRenderer.SetPosition(_lineRenderer.positionCount - 1, point);
        }

        // Clears the line after the given seconds.
        public void ResetAfterSeconds(float seconds)
        {
            Invoke("ClearLine", seconds);
        }

        private void ClearLine()
        {
            _lineRenderer.positionCount = 0;
        }
    }
}
