using UnityEngine;

/// <summary>
/// Indicator that points at a target and stays inside a 5% viewport margin when the target is off
/// screen.
/// </summary>
public class PointAt : MonoBehaviour
{
    public Transform PointAtTransform;
	
	private Camera _camera;
	
	void Start()
	{
		_camera = Camera.main;
	}

	void Update()
	{
		// If the player is off screen, move this transform
		Vector3 screenPos = _camera.WorldToViewportPoint(PointAtTransform.position);
		Vector3 newPos;
		if( screenPos.x < 0.05f || screenPos.x > 0.95f ||
			screenPos.y < 0.05 || screenPos.y > 0.95f )
		{
			// Example: viewport x 1.3 clamps to 0.95. The z of 10 is the distance from the camera.
			newPos = new Vector3(System.Math.Min(0.95f, Mathf.Max(screenPos.x, 0.05f)),
			                     System.Math.Min(0.95f, Mathf.Max(screenPos.y, 0.05f)), 10);
			newPos = _camera.ViewportToWorldPoint(newPos);
		}
		// Otherwise, move it above the ball
		else
		{
			newPos = PointAtTransform.position;
			newPos.y += 0.4f;
			newPos.z = 0;
		}
		transform.position = newPos;
		
		// Angle from here to the point at object
		Vector2 shotVector = new Vector2(PointAtTransform.position.x, PointAtTransform.position.y)
			- 
			new Vector2(transform.position.x, transform.position.y);

		// Limit angle to within +-180
		if( shotVector.x <= 0 )
		{
			// Vector2.Angle is unsigned (0–180). The sign picks the turn direction, depending on
			// which side of the target this lies.
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, Vector2.Angle(new Vector2(0, 1), shotVector)));
		}
		else
		{
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, -Vector2.Angle(new Vector2(0, 1), shotVector)));		
		}

		// Point to ball closely
		float pointAtMagnitude = shotVector.magnitude;
		if( pointAtMagnitude < 0.4f )
		{
			// A negative distance moves away from the target. Example: magnitude 0.1 moves 0.3
			// away, leaving a gap of 0.4.
			transform.position = Vector2.MoveTowards(
				new Vector2(transform.position.x, transform.position.y),
				new Vector2(PointAtTransform.position.x, PointAtTransform.position.y),
				pointAtMagnitude - 0.4f);
		}
	}

}
