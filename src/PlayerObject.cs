using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Player ball. It handles death effects, the goal-entry animation, movement noise and crush
/// detection from wall contacts.
/// </summary>
public class PlayerObject : MonoBehaviour
{	
	// Death behaviors
	public ShotControl ShotControl;
	public GameObject[] DeathEffects;
	[HideInInspector]
	public bool IsDead;
	[HideInInspector]
	public bool RespawnAnimationInProgress;
	/// <summary>
	/// Death causes 1 to 4 index DeathEffects[cause - 1] in Die, so that array must list its
	/// effects in this order.
	/// </summary>
	public const int NoAnimation = 0;
	public const int StarDeath = 1;
	public const int AntistarDeath = 2;
	public const int LevelEdgeDeath = 3;
	public const int CrushedDeath = 4;
	public const int LevelCompleted = 40;
	public const int Respawn = 50;
	
	// Movement noise constants
	public const float NoiseMinSpeed = 10.0f;
	public const float NoiseMaxSpeed = 15.0f;
	public const float NoiseMinPitch = 0.5f;
	public const float NoiseMaxPitch = 2.0f;
	public const float NoiseMinVolume = 0.0f;
	public const float NoiseMaxVolume = 0.5f;

	private LineRenderer _lineRenderer;
	private List<Vector3> _trailPositions;
	private ParticleSystem _trailParticles;

	private bool _trailEnabled = false;
	private bool _audioEnabled = false;
	private bool _goalAnimationInProgress = false;
	private bool _collisionWithCrusher = false;
	private Vector3 _targetGoalPosition;
	private float _goalAnimationStepSize;
	private int _goalExitNumber;
	private AudioSource _audioSourceMovement;
	private AudioSource _audioSourceRespawn;
	private Rigidbody2D _rigidBody;
	private int _collisionCount = 0;
	private HashSet<GameObject> _collisionSet = new HashSet<GameObject>();

	// Use this for initialization
	void Start()
	{
		// Needs at least two AudioSource components. The first drives movement noise and the
		// second plays the respawn sound.
		AudioSource[] audios = GetComponents<AudioSource>();
		_trailParticles = GetComponent<ParticleSystem>();
		_audioSourceMovement = audios[0];
		_audioSourceRespawn = audios[1];
		_rigidBody = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (_trailEnabled)
		{
			// Unscaled time keeps the trail moving when the game speed changes.
			_trailParticles.Simulate(Time.unscaledDeltaTime, true, false);
		}
		
		// Simulation has to be independent from game speed changes
		if( _goalAnimationInProgress )
		{
			Vector3 lastPosition = transform.position;
			// Each frame moves a fixed step, not a timed one. The animation ends on the first
			// frame where the position no longer changes.
			transform.position = Vector3.MoveTowards(transform.position, _targetGoalPosition,
													 _goalAnimationStepSize);
			
			// To avoid precision issues, check for identical last position and new position
			if( lastPosition.Equals(transform.position) )
			{
				_goalAnimationInProgress = false;

				if (GameControl.Instance != null)
				{
					GameControl.Instance.LevelCompleted(_goalExitNumber);
				}
				else
				{
					// Without a GameControl there is no level to complete, so the player respawns
					// instead.
					ResetObject();
				}
			}
		}
		
		// Physics callbacks run before Update, so these counts gather contacts from every physics
		// step since the last frame.
		_collisionCount = 0;
		_collisionWithCrusher = false;
		_collisionSet.Clear();
	}

	void LateUpdate()
	{
		// Scale movement noise speed depending on the player position speed
		if( _audioEnabled )
		{
			// Example: speed 12.5 gives fraction 0.5, so pitch 1.0 and volume 0.25. At speed 10 or
			// below, pitch clamps to 0.5 and volume to 0.
			float fraction = (_rigidBody.velocity.magnitude - NoiseMinSpeed) / ( NoiseMaxSpeed - NoiseMinSpeed );
			
			float pitch = 2 * fraction;
			pitch = Mathf.Clamp(pitch, NoiseMinPitch, NoiseMaxPitch);

			float volume = 0.5f * fraction;
			volume = Mathf.Clamp(volume, NoiseMinVolume, NoiseMaxVolume);
			
			_audioSourceMovement.volume = volume;
			_audioSourceMovement.pitch = pitch;
		}
	}
	
	public void SetTrail(bool enableTrail, bool clearParticles)
	{
		_trailEnabled = enableTrail;
		
		if( clearParticles )
		{
			_trailParticles.Clear();
		}
	}
	
	/// <summary>
	/// The flag stays true even when sound is off in the settings, so LateUpdate still adjusts the
	/// stopped source.
	/// </summary>
	public void SetAudio(bool enableAudio)
	{
		_audioEnabled = enableAudio;
		
		if( enableAudio &&
			( GameControl.Instance == null || GameControl.Instance.SoundEnabled ) )
		{
			_audioSourceMovement.Play();
		}
		else
		{
			_audioSourceMovement.Stop();
		}
	}
	
	/// <summary>
	/// cause must be 1 or more. NoAnimation (0) would index DeathEffects at -1.
	/// </summary>
	public void Die(int cause)
	{			
		GameObject deathAnimation = Instantiate(DeathEffects[cause-1], transform);
		ShotControl.ResetShotOnDeath(deathAnimation, Time.time);
		
		GetComponent<Animator>().SetInteger("animationState", cause);
		
		IsDead = true;
	}
	
	/// <summary>
	/// Physics is switched off so the goal animation can move the transform directly. Example: a
	/// distance of 3 gives a step of 0.1, about 30 frames.
	/// </summary>
	public void LevelDone(Goal goal)
	{
		GetComponent<Rigidbody2D>().simulated = false;

		GetComponent<Animator>().SetInteger("animationState", LevelCompleted);
		SetTrail(false, false);
		SetAudio(false);
		
		_goalAnimationStepSize = Vector3.Distance(transform.position, goal.gameObject.GetComponent<Transform>().position) / 30.0f;
		_goalExitNumber = goal.ExitNumber;
		_targetGoalPosition = goal.gameObject.GetComponent<Transform>().position;
		_goalAnimationInProgress = true;
	}

	/// <summary>
	/// Input stays blocked until RespawnDone clears RespawnAnimationInProgress.
	/// </summary>
	public void ResetObject()
	{
		SetTrail(false, true);
		SetAudio(false);

		IsDead = false;
		_goalAnimationInProgress = false;

		RespawnAnimationInProgress = true;
		if( GameControl.Instance == null || GameControl.Instance.SoundEnabled )
		{
			_audioSourceRespawn.Play();
		}
		GetComponent<FollowWaypoints>().enabled = false;
		GetComponent<Animator>().SetInteger("animationState", Respawn);
	}
	
	void OnCollisionEnter2D(Collision2D other)
	{
		// Check for extreme collision velocity
		if( other.relativeVelocity.magnitude > 50 )
		{
			// A hard impact kills at once, without checking for walls.
			Die(StarDeath);
		}
		else
		{
			// Count number of walls affecting this collision to find out if
			// player is being crushed
			GameObject go = other.gameObject;
			if ( go.layer == LayerMask.NameToLayer("Walls") ||
			     go.layer == LayerMask.NameToLayer("Moving Walls"))
			{
				// make sure that the player isn't counting collisions with the same object more than once
				if( !_collisionSet.Contains(go) )
				{
					// Every object on these layers must carry a Wall component.
					_collisionWithCrusher = _collisionWithCrusher || go.GetComponent<Wall>().CanCrushPlayer;
					_collisionCount++;
					_collisionSet.Add(go);
				}
			}
		}
	}
	
	void OnCollisionStay2D(Collision2D other)
	{
		// Check for extreme collision velocity
		if( other.relativeVelocity.magnitude > 50 )
		{
			Die(CrushedDeath);
		}
		else
		{
			// Count number of walls affecting this collision to find out if
			// player is being crushed
			GameObject go = other.gameObject;
			if ( go.layer == LayerMask.NameToLayer("Walls") ||
				 go.layer == LayerMask.NameToLayer("Moving Walls"))
			{
				// make sure that the player isn't counting collisions with the same object more than once
				if( !_collisionSet.Contains(go) )
				{
					_collisionWithCrusher = _collisionWithCrusher || go.GetComponent<Wall>().CanCrushPlayer;
					_collisionCount++;
					_collisionSet.Add(go);
				}
			}

			// player is being crushed
			if( _collisionCount > 1 && _collisionWithCrusher )
			{
				// Crushing needs at least two distinct walls touching in this frame, and at least
				// one of them able to crush.
				Die(CrushedDeath);
			}
		}
	}
	
	public void RespawnDone()
	{
		RespawnAnimationInProgress = false;
		GetComponent<Animator>().SetInteger("animationState", NoAnimation);
	}
}
