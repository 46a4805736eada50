/*
 * Previews a shot by physics simulation at high speed. StartSimulation applies the force as an
 * impulse and raises Time.timeScale, FixedUpdate records one position per physics step into a
 * path, and StopSimulation resets the body and time scale after simulationLength steps. In
 * goal-search mode, started by GetFinalPosition, each step also records visited positions with an
 * on-screen flag. Wall collisions and corner hits go into the shot statistics, and Star or Wall
 * triggers can end the run early through GoalPositionFound. The statistics, with the path, are
 * then passed to the callback. Otherwise the finished path is drawn in white, and Update restarts
 * the preview every frame when simulateEveryFrame is set and no shot is in progress.
 */
using System;
using TMPro;
using UnityEngine;

public class ShotSimulation : MonoBehaviour
{
    public delegate void FinalPositionGetter(LevelGenerator.ShotStatistics shotStatistics);

    public int simulationLength = 5;

    public float speedUp = 100;

    public bool simulateEveryFrame;
    public Vector2 StartingDirection;
    public PlayerPathRenderer PathRenderer;

    /// <summary>
    /// Starts as an empty delegate so StopSimulation can invoke it without a null check;
    /// ClearFinalPosListener puts this default back.
    /// </summary>
    public FinalPositionGetter FinalPosListener = delegate { };

    /// <summary>
    /// This flag and _currentFrame let a goal search read the body's velocity once, on its second
    /// recorded step.
    /// </summary>
    private bool _firstUpdate = false;

    private int _currentFrame = 0;

    private Vector2 _currentForceVector;

    private int _currentStep;

    private Rigidbody2D _rigBody2D;

    private LevelGenerator.ShotStatistics _shotStatistics;

    private bool _shotInProgress;

    private bool _simulating;

    private PlayerPathRenderer.PlayerPath _playerPath;

    private bool _lookingForGoalPos;

    private void Awake()
    {
        _rigBody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        // Skips the initial preview when GetFinalPosition has already started a goal search before
        // Start ran.
        if (_lookingForGoalPos == false)
            StartSimulation(StartingDirection);
    }

    private void Update()
    {
        if (_shotInProgress == false)
        {
            // StartSimulation returns early while a run is active, so this only launches a new run
            // once the previous one has stopped.
            if (simulateEveryFrame) StartSimulation(_currentForceVector);
        }
    }

    private void FixedUpdate()
    {
        if (_simulating == false)
            return;

        var position = transform.position;
        if (_lookingForGoalPos)
        {
            _shotStatistics.AddVisitedPosition(position, IsElligiblePosition());
            if (_firstUpdate)
            {
                // Post-increment means the first step compares 0 and fails, and the second
                // compares 1 and succeeds. A velocity that then differs from the force vector by
                // more than 1 replaces the recorded shot direction.
                if (_currentFrame++ == 1)
                {
                    _firstUpdate = false;
                    if ((_rigBody2D.velocity - _currentForceVector).magnitude > 1f)
                    {
                        _shotStatistics.ShotDirection = _rigBody2D.velocity;
                    }
                }
            }
        }

        _playerPath.AddPosition(new Vector3(position.x, position.y, position.z - 1));
        // Pre-increment stops the run once simulationLength positions are recorded, e.g. 5 steps
        // for length 5. A length of zero or less never matches, so only GoalPositionFound can end
        // such a run.
        if (++_currentStep == simulationLength)
        {
            if (_lookingForGoalPos == false)
                PathRenderer.RenderPath(_playerPath, Color.white);

            StopSimulation();
        }
    }

    public void Resimulate() {
        StartSimulation(_currentForceVector);
    }

    public void StartSimulation(Vector2 forceVector)
    {
        // Stored before the early return, so a call during a running pass still changes what
        // Resimulate and Update launch next.
        _currentForceVector = forceVector;
        if (_simulating) return;

        // With speedUp 100, physics advances 100 times faster than real time, so the preview
        // finishes almost at once; StopSimulation restores 1.
        Time.timeScale = speedUp;

        _playerPath = new PlayerPathRenderer.PlayerPath(simulationLength);
        _currentStep = 0;
        _rigBody2D.simulated = true;
        _rigBody2D.AddForce(forceVector, ForceMode2D.Impulse);
        _simulating = true;
    }

    public void StopSimulation()
    {
        Time.timeScale = 1;
        // Returning the body to its parent's origin and zeroing velocity makes every run start
        // from the same point at rest.
        transform.localPosition = new Vector3();
        _rigBody2D.velocity = Vector2.zero;
        _rigBody2D.simulated = false;
        _simulating = false;
        // The mode is cleared before the listener runs, and _simulating is already false, so a
        // callback can start another GetFinalPosition without it being undone.
        if (_lookingForGoalPos)
        {
            _shotStatistics.SetPath(_playerPath);
            _lookingForGoalPos = false;
            FinalPosListener(_shotStatistics);
        }
        
    }

    public void ClearLine()
    {
        PathRenderer.HideLines();
    }

    public void SetShotInProgress(bool b)
    {
        _shotInProgress = b;
    }
    
    public void ClearFinalPosListener() {
        FinalPosListener = delegate { };
    }

    /// <summary>
    /// Sets goal mode, fresh statistics and first-step tracking before starting. If a pass is
    /// already running, StartSimulation only stores the vector, and that pass continues in goal
    /// mode.
    /// </summary>
    public void GetFinalPosition(Vector2 forceVector, FinalPositionGetter callback)
    {

        _lookingForGoalPos = true;
        FinalPosListener = callback;
        _shotStatistics = new LevelGenerator.ShotStatistics(forceVector);
        _firstUpdate = true;
        _currentFrame = 0;
        StartSimulation(forceVector);
    }

    public void GoalPositionFound()
    {
        // Ignored outside goal mode, so ordinary previews always run their full length.
        if (_lookingForGoalPos) StopSimulation();
    }

    public void InitialSimulation()
    {
        StartSimulation(StartingDirection);
    }
    
    

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (_lookingForGoalPos == false || other.gameObject.GetComponent<Wall>() == null)
        {
            return;
        }

        if (other.gameObject.GetComponent<Wall>() != null)
        {
            _shotStatistics.AddWallCollision(other.gameObject.name);
        }

        var contacts = other.contacts;
        // For a unit normal, the distance to the wall's up or right axis is 0 when they match and
        // 2 when opposite. A hit on any face makes one of the four checks equal 0 or 2. A normal
        // aligned with no face, e.g. a diagonal one, is counted as a corner hit.
        var len1 = (contacts[0].normal - (Vector2) other.transform.up).magnitude;
        var len2 = (contacts[0].normal - (Vector2) other.transform.right).magnitude;
        if ((Math.Abs(len1) > 1e-5) && (Math.Abs(len1 - 2.0f) > 1e-5) && (Math.Abs(len2) > 1e-5) && (Math.Abs(len2 - 2.0f) > 1e-5))
        {
            print("cornerhit!! " + len1 + " " + len2);
            _shotStatistics.CornerWasHit = true;
        }
    }
    
    private bool IsElligiblePosition()
    {
        // Viewport coordinates are 0 to 1 across the main camera's view; the strict comparisons
        // treat points on the edge as off screen.
        var viewport = Camera.main.WorldToViewportPoint(transform.position);
        return (viewport.x > 0 && viewport.x < 1 && viewport.y > 0 && viewport.y < 1);
    }

    public void SetSimulationLength(int length)
    {
        simulationLength = length;
    }

    public void OnTeleporterHit()
    {
        _playerPath.AddTeleporterHit();
    }

    public Vector2 GetCurrentVector()
    {
        return _currentForceVector;
    }

    
}
