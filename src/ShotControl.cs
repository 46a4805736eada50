/*
 * Turns pointer drags into a shot force, previews it through ShotSimulation, fires an impulse on
 * release and puts the player back afterwards. Lookups happen in Initialize from Awake; if they
 * throw, Update retries each frame until they succeed. PlayerObject reports deaths through
 * ResetShotOnDeath, and Update removes the death effect and resets the shot after 0.8 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShotControl : MonoBehaviour
{
	PlayerObject _player;
	ShotSimulation _shotSimulation;
	HintController _hints;
	XYLabel _xyLabel;
	
	Vector2 _forceVector;
	public int MaxForce = 10;
	public float MouseSpeed = 5;
	
	private float screenSizeFactor;
	private Vector3 initialPosition;
	
	private bool shotInProgress = false;
	private bool _simulateAfterRespawn = false;
	
	/// <summary>
	/// Set when Initialize threw; Start then skips its setup and Update keeps retrying Initialize.
	/// </summary>
	bool initializeLater = false;

	bool _dragDetected = false;
	bool _pointerIsDown = false;
	/// <summary>
	/// Pointer id of the press being tracked, or -1 when none is; other pointers are ignored while
	/// one is held.
	/// </summary>
	int activeId = -1;
	GameObject DeathAnimation;
	float DeathTime;
	
	Vector2 _accumulatedDelta = new Vector2(0, 0);

	void Start ()
	{
		if( !initializeLater )
		{
			// Converts screen pixels to force units; with MaxForce 10, MouseSpeed 5 and a width of
			// 1000, one pixel is worth 0.05.
			screenSizeFactor = MaxForce * MouseSpeed / Screen.width;
			initialPosition = _player.transform.position;
		}
	}
	
	void Awake()
	{
		Initialize();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Sometimes the objects are initialized after this, so this has to initialize later
		if( initializeLater )
		{
			Initialize();
			return;
		}
		else
		{
			// Cannot resimulate directly after respawn, because then the shot simulation will use previous
			// positions and will mess up the shot
			if(_simulateAfterRespawn && !_player.RespawnAnimationInProgress)
			{
				// Runs once after the respawn animation ends, as ResetShot requests.
				_shotSimulation.Resimulate();
				_simulateAfterRespawn = false;
			}

			if (_pointerIsDown && !shotInProgress && !ShouldIgnoreInputs())
			{
				Vector2 touchDelta;
				// Allow the least common denominator for development
				if (Application.platform == RuntimePlatform.WindowsEditor ||
				    Application.platform == RuntimePlatform.OSXEditor)
				{
					touchDelta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
				}
				else
				{
					// Touch builds read the delta of the first touch only.
					touchDelta = Input.GetTouch(0).deltaPosition;
				}

				UpdateShotPreview(touchDelta);
			}
		}
		// Death effects last 0.8 seconds before the shot is reset.
		if( DeathAnimation != null && Time.time - DeathTime >= 0.8f )
		{
			Destroy(DeathAnimation);
			DeathAnimation = null;
			ResetShot();
		}
	}

	private void Initialize()
	{
		try
		{
			_player = GameObject.Find("player").GetComponent<PlayerObject>();
			_shotSimulation = _player.GetComponentInChildren<ShotSimulation>();
			_hints = GameObject.Find("Text Stuff").GetComponent<HintController>();
			
			_forceVector = _shotSimulation.StartingDirection;
			_xyLabel = _player.GetComponentInChildren<XYLabel>();
			_xyLabel.SetLabel(_shotSimulation.StartingDirection);
		
			// Sometimes the player object initialized later. Initialize here too
			if( initializeLater )
			{
				// Start has already run by now, so the screen factor and start position are set
				// here instead.
				screenSizeFactor = MaxForce * MouseSpeed / Screen.width;
				initialPosition = _player.transform.position;
			}
			// normally initialized in start, but values are not yet set because of a timing issue
			initializeLater = false;
		}
		catch( System.Exception e )
		{
			Debug.LogError("Exception during ShotControl initialization: ");
			Debug.LogError(e);
			initializeLater = true;
		}
	}

	// This is here for touch screen coordinate calculations.
	public void OnPointerDown(BaseEventData data)
	{
		var pointerEventData = data as PointerEventData;
		// Ignores a second press while one is active.
		if (activeId != -1)
		{
			return;
		}
		_pointerIsDown = true;
		activeId = pointerEventData.pointerId;
	}

	public void OnPointerUp(BaseEventData data)
	{
		var pointerEventData = data as PointerEventData;
		if(pointerEventData.pointerId != activeId)
		{
			return;
		}

		_pointerIsDown = false;
		activeId = -1;

		// checks if shot inputs are being ignored
		if (ShouldIgnoreInputs())
		{
			return;
		}
		
		// Releasing while the ball is moving cancels the shot; otherwise it fires the current
		// force.
		if( shotInProgress )
		{
			ResetShot();
		}
		else
		{
			_shotSimulation.StopSimulation();
			_shotSimulation.SetShotInProgress(true);
		
			StartShot();
		}
	}

	private void UpdateShotPreview(Vector2 delta)
	{
		_accumulatedDelta += delta * screenSizeFactor;
		// Small moves build up until either axis reaches 0.05 force units.
		if (Mathf.Abs(_accumulatedDelta.x) < 0.05f && Mathf.Abs(_accumulatedDelta.y) < 0.05f)
		{
			return;
		}

		// Each axis is rounded to tenths and the accumulator is then cleared, so an x of 0.04 next
		// to a y of 0.06 adds 0 to x and 0.1 to y, losing the x part.
		_forceVector.x += Mathf.Round(_accumulatedDelta.x * 10.0f) / 10.0f;
		_forceVector.y += Mathf.Round(_accumulatedDelta.y * 10.0f) / 10.0f;
		_accumulatedDelta.x = 0;
		_accumulatedDelta.y = 0;
		
		// Keeps direction but caps the length, so (9, 6) becomes about (8.32, 5.55) with MaxForce
		// 10.
		if( _forceVector.magnitude > MaxForce )
		{
			_forceVector.Normalize();
			_forceVector *= MaxForce;
		}
		
		_shotSimulation.StartSimulation(_forceVector);
		_xyLabel.SetLabel(_forceVector);
	}
	
	private void StartShot()
	{
		_shotSimulation.ClearLine();
		shotInProgress = true;
		// Physics must be turned on before the impulse, since the body is not simulated while
		// aiming.
		_player.GetComponent<Rigidbody2D>().simulated = true;
		_player.GetComponent<Rigidbody2D>().AddForce(_forceVector, ForceMode2D.Impulse);
		_player.SetAudio(true);
		// Clears the old particles, then turns the trail back on.
		_player.SetTrail(false, true);
		_player.SetTrail(true, false);
		_xyLabel.gameObject.SetActive(false);
		if (_hints != null)
		{
			_hints.SetShotStarted(true);
		}
	}

	public void ResetShot()
	{
		Destroy(DeathAnimation);
		_xyLabel.gameObject.SetActive(true);
		DeathAnimation = null;
		_shotSimulation.SetShotInProgress(false);
		_player.ResetObject();

		// Puts the ball back where it stood at initialization, fully opaque and at rest, with
		// physics off until the next shot.
		_player.transform.position = initialPosition;
		_player.transform.rotation = Quaternion.identity;
		Color col = _player.GetComponent<SpriteRenderer>().color;
		col.a = 1.0f;
		_player.GetComponent<SpriteRenderer>().color = col;
		Rigidbody2D rigidbody = _player.GetComponent<Rigidbody2D>();
		rigidbody.angularVelocity = 0;
		rigidbody.velocity = new Vector2(0, 0);
		rigidbody.simulated = false;
		// Resimulation is deferred to Update until the respawn animation finishes.
		_simulateAfterRespawn = true;
		
		shotInProgress = false;
		if (_hints != null)
		{
			_hints.SetShotStarted(false);
		}
	}
	
	public void ResetShotOnDeath(GameObject deathAnimation, float deathTime)
	{
		if( GameControl.Instance != null && !GameControl.Instance.SoundEnabled )
		{
			// Death effects carry their own sound, which is silenced here when game sound is off.
			deathAnimation.GetComponent<AudioSource>().Stop();
		}
		_player.SetTrail(false, false);
		
		_player.SetAudio(false);
		
		_player.GetComponent<Rigidbody2D>().simulated = false;
		
		DeathAnimation = deathAnimation;
		DeathTime = deathTime;
	}
	
	private bool ShouldIgnoreInputs()
	{
		// Input is blocked during a screen transition, a respawn animation or level generation.
		return (ScreenTransition.Instance != null && ScreenTransition.Instance.Transitioning) ||
			_player.RespawnAnimationInProgress || 
			(GameControl.Instance != null && GameControl.Instance.LevelIsGenerating());
	}

	/*
    * Sets the current shot direction vector to the specified shot direction vector.
    */
	public void SetShotDirection(Vector2 shotDirection)
	{
        // UpdateShotPreview scales its delta by screenSizeFactor, so the difference is unscaled first
        UpdateShotPreview((shotDirection - _forceVector) / screenSizeFactor);
    }
}
