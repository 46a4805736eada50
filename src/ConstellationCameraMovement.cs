/*
 * Drives the orthographic map camera: one- or two-finger drags pan it within a bounds rectangle,
 * two-finger pinches zoom it between limits, and MoveToPosition runs a timed glide to a target
 * position and size that suspends touch input until it ends. Whenever position or size changed
 * since the last frame, the first child is rescaled and offset for parallax, and a text canvas is
 * moved by a separate factor. Because the script also runs in the editor, the camera is saved
 * through GameControl only in play mode.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ConstellationCameraMovement : MonoBehaviour {

    // How fast to move the camera
    public float MoveSpeed;
    public float ZoomSpeed;
    public float ParallaxMoveSpeed;
    public float ParallaxZoomSpeed;
    public float DefaultCameraSize;
    public float MinCameraSize;
    public float MaxCameraSize;
    public Transform TextCanvas;

    /// <summary>
    /// The first child of this object; Start requires it to exist.
    /// </summary>
    private Transform _backgroundTransform;
    private Camera _camera;

    /// <summary>
    /// Last frame's camera state, compared each frame to skip parallax updates when nothing
    /// changed.
    /// </summary>
    private Vector3 _prevCamPosition;
    private float _prevCamSize;

    private bool _animating;
    private Vector3 _sourcePosition;
    private Vector3 _targetPosition;
    private float _sourceSize;
    private float _targetSize;
    private float _animationDuration;
    private float _animationStartTime;

    /// <summary>
    /// Pan limits set through SetBounds; until then they are zero-sized and clamp panning to the
    /// origin.
    /// </summary>
    private Rect _bounds;

    // Use this for initialization
    void Start() {
        _backgroundTransform = transform.GetChild(0);
        _camera = GetComponent<Camera>();
        UpdateBackgroundPosition();
    }

    // Update is called once per frame
    void Update() {      
        if (_animating)
        {
            // Linear progress through the glide, e.g. 0.5 s into a 2 s move gives 0.5; it is
            // capped at 1 on the final frame so the camera lands exactly on the target.
            float alpha = (Time.time - _animationStartTime) / _animationDuration;
            if (alpha > 1)
            {
                alpha = 1;
                _animating = false;
            }

            _camera.transform.position = Vector3.Lerp(_sourcePosition, _targetPosition, alpha);
            _camera.orthographicSize = Mathf.Lerp(_sourceSize, _targetSize, alpha);
        }
        else  // Handle touch input
        {
            // Check for touch input
            if (Input.touchCount > 0 && Input.touchCount < 3)
            {
                // At least 1 finger is touching the screen, so check if anything has moved this frame
                bool hasMoved = false;
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    if (Input.GetTouch(i).phase != TouchPhase.Moved)
                        continue;

                    hasMoved = true;
                    break;
                }

                if (hasMoved)
                {
                    // Get average delta across all touches
                    Vector2 deltaPosition = new Vector2();
                    for (int i = 0; i < Input.touchCount; ++i)
                    {
                        deltaPosition += Input.GetTouch(i).deltaPosition;
                    }
                    // Averaging means two fingers dragging together pan as far as one finger
                    // would.
                    deltaPosition /= Input.touchCount;

                    // Slow down the camera movement a bit when zoomed in
                    transform.Translate(
                        -deltaPosition.x * MoveSpeed * (_camera.orthographicSize / DefaultCameraSize),
                        -deltaPosition.y * MoveSpeed * (_camera.orthographicSize / DefaultCameraSize),
                        0);

                    // Keep camera within bounds
                    Vector3 position = transform.position;
                    // Clamping is applied only after a touch pan; animated glides are not clamped.
                    position.x = Math.Min(_bounds.xMax, Math.Max(_bounds.xMin, position.x));
                    position.y = Math.Min(_bounds.yMax, Math.Max(_bounds.yMin, position.y));
                    transform.position = position;
                }

                // Zoom if two fingers are touching the screen
                if (Input.touchCount == 2)
                {
                    // If either finger has moved
                    if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                    {
                        Touch t1 = Input.GetTouch(0);
                        Touch t2 = Input.GetTouch(1);

                        // Get the positions of the touches in the previous frame
                        Vector2 t1prev = t1.position - t1.deltaPosition;
                        Vector2 t2prev = t2.position - t2.deltaPosition;

                        // Calculate distance between the touches in the previous and current frame
                        float pinchDistancePrev = (t1prev - t2prev).magnitude;
                        float pinchDistance = (t1.position - t2.position).magnitude;

                        // Get how much the distance has changed
                        float pinchDelta = pinchDistancePrev - pinchDistance;

                        // Do some zoomin' (clamped by min/max values)
                        _camera.orthographicSize += pinchDelta * ZoomSpeed;
                        // Fingers moving closer give a positive delta and a larger orthographic
                        // size, which zooms out; for example 40 px closer with ZoomSpeed 0.01 adds
                        // 0.4, and the result is then clamped to MinCameraSize..MaxCameraSize.
                        _camera.orthographicSize = Mathf.Min(Mathf.Max(GetComponent<Camera>().orthographicSize, MinCameraSize), MaxCameraSize);
                    }
                }
            }
        }

        // Size is compared with a small tolerance, so tiny float differences do not count as a
        // change.
        if (transform.position != _prevCamPosition || Math.Abs(_camera.orthographicSize - _prevCamSize) > 0.00001f)
        {
            UpdateBackgroundPosition();
            UpdateTextPosition();
        }

        if (Application.isPlaying)
        {
            // Runs every frame in play mode, whether or not the camera moved.
            GameControl.Instance.SaveCameraPosition(_camera);
        }

        _prevCamPosition = transform.position;
        _prevCamSize = _camera.orthographicSize;
    }

    void UpdateBackgroundPosition()
    {
        // Background scale grows with zoom at a rate set by ParallaxZoomSpeed: with
        // DefaultCameraSize 5, size 10 and speed 0.5, alpha 2 gives scale 1.5.
        float alpha = _camera.orthographicSize/ DefaultCameraSize;
        float backgroundScale = ((alpha - 1) * ParallaxZoomSpeed) + 1;
        Vector3 scale = _backgroundTransform.localScale;
        scale.x = backgroundScale;
        scale.y = backgroundScale;
        _backgroundTransform.localScale = scale;

        Vector3 position = _backgroundTransform.position;
        // The background follows the camera by a factor of 1 - scale + scale * ParallaxZoomSpeed;
        // in the example above that is 0.25, so a camera at x 8 puts it at x 2.
        position.x = _camera.transform.position.x * (1 - backgroundScale + (backgroundScale * ParallaxZoomSpeed));
        position.y = _camera.transform.position.y * (1 - backgroundScale + (backgroundScale * ParallaxZoomSpeed));
        _backgroundTransform.position = position;
    }

    void UpdateTextPosition()
    {
        Vector3 textCanvasPositionData = _camera.transform.position;
        // The canvas follows the camera at ParallaxMoveSpeed times its x and y while keeping its
        // own depth.
        textCanvasPositionData.x *= ParallaxMoveSpeed;
        textCanvasPositionData.y *= ParallaxMoveSpeed;
        textCanvasPositionData.z = TextCanvas.position.z;
        TextCanvas.position = textCanvasPositionData;
    }

    /// <summary>
    /// Starts a glide from the current view: positionData x and y are the target position, z the
    /// target orthographic size, and the camera keeps its depth. The camera is fetched here if
    /// Start has not run yet.
    /// </summary>
    public void MoveToPosition(Vector3 positionData, float duration)
    {
        if (_camera == null)
        {
            _camera = GetComponent<Camera>();
        }

        _animating = true;
        _sourcePosition = _camera.transform.position;
        _targetPosition = new Vector3(positionData.x, positionData.y, _camera.transform.position.z);
        _sourceSize = _camera.orthographicSize;
        _targetSize = positionData.z;
        _animationDuration = duration;
        _animationStartTime = Time.time;
    }

    public bool IsAnimating()
    {
        return _animating;
    }

    public void SetBounds(Rect bounds)
    {
        _bounds = bounds;
 
        // triggered by in editor function call
        if (_camera == null)
        {
            _camera = GetComponent<Camera>();
        }

        // A camera outside new bounds jumps to their centre at depth -10 rather than being clamped
        // to the nearest edge.
        if (!_bounds.Contains(_camera.transform.position))
        {
            Vector3 position = _bounds.center;
            position.z = -10;
            _camera.transform.position = position;
        }
    }
}
