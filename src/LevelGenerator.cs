/*
 * Builds a level either by rebuilding saved LevelData or by generating one from a seed. Generation
 * places the player near the centre and random objects kept clear of it, then asks the player's
 * ShotSimulation for one random direction at a time. Each result returns to OnShotSimulated, which
 * starts another until MaxGeneratingTime of unscaled time has passed. The best-scoring end point
 * becomes a goal and its direction a solution, repeating until the goal count is met, and the
 * finished data goes to the callback. Awake must run first, as it finds the parent transforms and
 * fills the prefab lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/**
 * Generates a Level containing Stars, Walls, the Player and Goals
 */
public class LevelGenerator : MonoBehaviour
{
    //prefabs
    public GameObject PlayerPrefab;
    /// <summary>
    /// Together with PlayerPrefab above, one prefab per object type; Awake copies the six
    /// non-player, non-goal prefabs into prefabArray by type index.
    /// </summary>
    public GameObject StarPrefab;
    public GameObject AntiStarPrefab;
    public GameObject WallPrefab;
    public GameObject DeadlyWallPrefab;
    public GameObject GoalPrefab;
    public GameObject LimitedStarPrefab;
    public GameObject LimitedAntistarPrefab;

    /// <summary>
    /// Bounds for random placement in world units; the player uses only half of each bound, e.g.
    /// MinX -10 and MaxX 10 give a player x between -5 and 5.
    /// </summary>
    public float MinX;
    public float MaxX;
    public float MinY;
    public float MaxY;

    /// <summary>
    /// Range for the random width (sprite x size) of walls and deadly walls; their height keeps the
    /// prefab's value.
    /// </summary>
    public float WallMinWidth;
    public float WallMaxWidth;

    /// <summary>
    /// Stars and antistars of either kind are accepted only when their collider's edge lies farther
    /// than this from the player's collider.
    /// </summary>
    public float MinimumPlayerDistanceToStar = 2;
    /// <summary>
    /// Seconds of unscaled time spent simulating random shots before a goal is picked.
    /// </summary>
    public float MaxGeneratingTime = 2;


    //types
    private const int STAR = 0;
    /// <summary>
    /// Values 0 to 5 double as indices into prefabArray and as random picks; PLAYER and GOAL lie
    /// outside that range and are handled separately.
    /// </summary>
    private const int ANTISTAR = 1;
    private const int WALL = 2;
    private const int DEADLY_WALL = 3;
    private const int LIMITED_STAR = 4;
    private const int LIMITED_ANTISTAR = 5;
    private const int PLAYER = 100;
    private const int GOAL = 101;

    private GameObject[] prefabArray;

    private GameObject player;

    /// <summary>
    /// Taken from the generated player; its simulation length is raised to 200 during generation
    /// and restored once all goals are placed.
    /// </summary>
    private ShotSimulation _shotSimulation;
    private PlayerPathRenderer _playerPathRenderer;

    private Transform _starsParent;
    private Transform _antistarsParent;
    private Transform _wallsParent;
    private Transform _goalsParent;

    /// <summary>
    /// Goals placed so far in the current generation; the last entry is always the goal just
    /// chosen.
    /// </summary>
    private List<GameObject> Goals;
    /// <summary>
    /// Scored shots for the goal currently being chosen; cleared before each further goal is
    /// searched.
    /// </summary>
    private List<ShotStatistics> ShotStats = new List<ShotStatistics>();
    private int _goalCount;

    private int currentSeed;

    private int _originalSimulationLength;
    /// <summary>
    /// Set once per random GenerateLevel call and compared against MaxGeneratingTime in
    /// OnShotSimulated.
    /// </summary>
    private float _startingTime;

    private LevelData _currentLevelData;
    private Vector2 currentSolution;

    private bool _solutionVisible;


    public delegate void GeneratingDoneListener(int seed, LevelData levelData);

    /// <summary>
    /// Starts as an empty lambda so it can be invoked before a listener is set; the random
    /// GenerateLevel replaces it with its callback.
    /// </summary>
    [HideInInspector]
    public GeneratingDoneListener OnLevelGenerated = (seed, data) =>
    {
    };

    void Awake()
    {
        // The scene's container objects are found by name here; SetObjectParent later parents
        // generated objects under them.
        _starsParent = GameObject.Find("Stars").transform;
        _antistarsParent = GameObject.Find("Antistars").transform;
        _wallsParent = GameObject.Find("Walls").transform;
        _goalsParent = GameObject.Find("goals").transform;

        _playerPathRenderer = GameObject.Find("Solution").GetComponent<PlayerPathRenderer>();

        prefabArray = new GameObject[6];
        prefabArray[STAR] = StarPrefab;
        prefabArray[ANTISTAR] = AntiStarPrefab;
        prefabArray[WALL] = WallPrefab;
        prefabArray[DEADLY_WALL] = DeadlyWallPrefab;
        prefabArray[LIMITED_STAR] = LimitedStarPrefab;
        prefabArray[LIMITED_ANTISTAR] = LimitedAntistarPrefab;
    }

    //recreate a level from the given LevelData (includes all object instantiation, coloring, scales, positions and solution path)
    public void GenerateLevel(LevelData levelData, int seed, GeneratingDoneListener onLevelGenerated)
    {
        print("recreating level " + seed);
        _currentLevelData = levelData;

        // Each entry is instantiated from its stored type, position and Euler rotation; the player
        // entry is also wired to the offscreen window and shot control.
        foreach (ObjectData objData in levelData.LevelObjects)
        {
            int type = objData.type;
            Vector3 pos = new Vector3(objData.positionX, objData.positionY, objData.positionZ);
            Quaternion rot = Quaternion.Euler(objData.rotationX, objData.rotationY, objData.rotationZ);

            if (type == PLAYER)
            {
                player = Instantiate(PlayerPrefab, pos, rot);
                OffscreenWindow window = GameObject.Find("Offscreen Window").GetComponent<OffscreenWindow>();
                window.playerTransform = player.transform;
                // The window starts switched off; the player's OffscreenDetector turns it on
                // through OffscreenWindow.SetActive.
                window.gameObject.SetActive(false);

                player.name = "player";

                player.GetComponent<PlayerObject>().ShotControl =
                    GameObject.Find("Shot Control").GetComponent<ShotControl>();
                player.GetComponent<OffscreenDetector>().offscreenWindow = window;
            }
            else
            {
                // Goal entries use GoalPrefab and every other type indexes prefabArray, so any
                // type other than 0 to 5, 100 or 101 throws here.
                GameObject prefab = (type == GOAL) ? GoalPrefab : prefabArray[type];
                GameObject newObject = Instantiate(prefab, pos, rot);
                SetObjectParent(newObject, type);

                SpriteRenderer sr = newObject.GetComponent<SpriteRenderer>();
                // AddLevelObject stores width and height only for walls, writing 0 for every other
                // type; walls also get their collider resized to match.
                sr.size = new Vector2(objData.width, objData.height);

                if (type == WALL || type == DEADLY_WALL)
                {
                    newObject.GetComponent<BoxCollider2D>().size = new Vector2(objData.width, objData.height);
                }
            }
        }

        // Requires at least one saved solution, otherwise indexing SolutionsX[0] throws.
        print("solution: (" + levelData.SolutionsX[0] + ", " + levelData.SolutionsY[0] + ")");

        GameObject.Find("Overlay Canvas").SetActive(false);

        // Unlike the random overload, this calls the passed listener directly and leaves
        // OnLevelGenerated untouched.
        onLevelGenerated(seed, levelData);
    }

    //create an entirely new LevelData object with random parameters. Solution is determined by simulating random directions for some given time
    //return LevelData via callback when done
    public void GenerateLevel(int seed, int goalCount, int minObjects, int maxObjects,
        GeneratingDoneListener callback)
    {
        print("new level: " + seed);
        _startingTime = Time.unscaledTime;
        // Seeding before any draw makes the player and object layout repeat for the same seed and
        // settings; the shot directions that follow depend on how many simulations fit into the
        // time limit.
        Random.InitState(seed);
        currentSeed = seed;

        _currentLevelData = new LevelData();
        Goals = new List<GameObject>();
        _goalCount = goalCount;
        OnLevelGenerated = callback;

        // The player is created first because SetRandomPosition measures every later wall and star
        // against its collider.
        player = Instantiate(PlayerPrefab);
        OffscreenWindow window = GameObject.Find("Offscreen Window").GetComponent<OffscreenWindow>();
        window.playerTransform = player.transform;

        _shotSimulation = player.GetComponentInChildren<ShotSimulation>();
        _originalSimulationLength = _shotSimulation.simulationLength;
        // Generation simulates 200 steps per shot; the original length is saved so it can be
        // restored after the last goal.
        _shotSimulation.SetSimulationLength(200);

        // Player positions are accepted without checks, so one try is enough.
        SetRandomPosition(player, PLAYER, 1);

        player.name = "player";
        player.GetComponent<PlayerObject>().ShotControl = GameObject.Find("Shot Control").GetComponent<ShotControl>();
        player.GetComponent<OffscreenDetector>().offscreenWindow = window;
        window.gameObject.SetActive(false);


        _currentLevelData.AddLevelObject(PLAYER, player);

        // Random.Range with ints excludes the maximum, e.g. 5 and 10 give 5 to 9 placement
        // attempts; objects whose tries all fail are dropped, so the level may hold fewer.
        int objectCount = Random.Range(minObjects, maxObjects);
        for (int i = 0; i < objectCount; i++)
        {
            //pick random prefab
            int randomIndex = Random.Range(0, prefabArray.Length);
            GameObject obj = Instantiate(prefabArray[randomIndex]);

            //try random location
            if (SetRandomPosition(obj, randomIndex, 4))
            {
                //If successfull, set parent and add to level data
                SetObjectParent(obj, randomIndex);
                // Only placed objects are recorded; failed ones were already destroyed by
                // SetRandomPosition.
                _currentLevelData.AddLevelObject(randomIndex, obj);
            }
        }

        currentSolution = GetRandomDirection();
        // Starts the callback chain: the simulation reports to OnShotSimulated, which keeps
        // issuing directions.
        _shotSimulation.GetFinalPosition(currentSolution, OnShotSimulated);
    }

    //called when one solution direction has been simulated. Create new list entry and start new simulation.
    private void OnShotSimulated(ShotStatistics shotStatistics)
    {
        // Clears the simulation's final-position listener before another GetFinalPosition call
        // passes OnShotSimulated again.
        _shotSimulation.ClearFinalPosListener();
        // Scoring here fills the statistic's cached score, so the selection loop below reads
        // cached values.
        shotStatistics.GetShotScore(player, GoalPrefab);
        ShotStats.Add(shotStatistics);

        float usedTime = Time.unscaledTime - _startingTime;
        if (usedTime < MaxGeneratingTime)
        {
            //Simulate new directions until time is running out
            currentSolution = GetRandomDirection();
            _shotSimulation.GetFinalPosition(currentSolution, OnShotSimulated);
        }
        else
        {
            //if time is running out, pick the best candidate position and place goal there
            float val = float.MinValue;
            int idx = 0;
            int counter = 0;

            foreach (ShotStatistics stat in ShotStats)
            {
                if (stat.GetShotScore(player, GoalPrefab) > val)
                {
                    val = stat.GetShotScore(player, GoalPrefab);
                    idx = counter;
                }

                counter++;
            }

            // The goal sits at the chosen shot's last eligible position, and that shot's direction
            // is stored as this goal's solution, keeping SolutionsX and SolutionsY in goal order.
            Goals.Add(Instantiate(GoalPrefab, ShotStats[idx].GetFinalPosition(), Quaternion.identity));
            SetObjectParent(Goals[Goals.Count - 1], GOAL);
            _currentLevelData.AddLevelObject(GOAL, Goals[Goals.Count - 1]);
            _currentLevelData.AddSolution(ShotStats[idx].ShotDirection);
            // Removes any particles the goal's system emitted at spawn.
            Goals[Goals.Count - 1].GetComponent<ParticleSystem>().Clear();

            if (Goals.Count < _goalCount)
            {
                // The next goal is chosen from its own shots only.
                ShotStats.Clear();
                currentSolution = GetRandomDirection();
                _shotSimulation.GetFinalPosition(currentSolution, OnShotSimulated);
            }
            else
            {
                // idx still points at the shot of the goal just placed, since ShotStats is not
                // cleared on this branch.
                ShotStatistics stats = ShotStats[idx];
                //one goal per lists entry, since only one Direction should reach this. 

                print("solution: " + stats.ShotDirection + " score: " + stats.GetShotScore(player, GoalPrefab, true));
                _shotSimulation.SetSimulationLength(_originalSimulationLength);

                // The last goal's direction is preset on the shot control, and its simulated path
                // is stored as the level's proposed solution.
                GameObject.Find("Shot Control").GetComponent<ShotControl>().SetShotDirection(stats.ShotDirection);
                GameObject.Find("Text Stuff").SetActive(false);

                _currentLevelData.GeneratedSolution = stats.Path.GetPathData();
                // Hands the seed and finished data to the listener set in GenerateLevel.
                OnLevelGenerated(currentSeed, _currentLevelData);
            }
        }
    }

    //try to find a non-colliding random position for a given GameObject. If none found, remove the object
    private bool SetRandomPosition(GameObject obj, int type, int maxTries)
    {
        //scale walls randomly
        if (type == WALL || type == DEADLY_WALL)
        {
            // Wall angle is one of 0, 45, 90 or 135 degrees; the new width goes to both sprite and
            // collider so the overlap check uses the drawn size.
            obj.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 4) * 45);
            Vector2 size = obj.GetComponent<SpriteRenderer>().size;
            size.x = Random.Range(WallMinWidth, WallMaxWidth);
            obj.GetComponent<SpriteRenderer>().size = size;
            obj.GetComponent<BoxCollider2D>().size = size;
        }

        //try random position
        obj.transform.position = (type == PLAYER)
            ? new Vector2(Random.Range(MinX * 0.5f, MaxX * 0.5f), Random.Range(MinY * 0.5f, MaxY * 0.5f))
            : new Vector2(Random.Range(MinX, MaxX), Random.Range(MinY, MaxY));

        // Player and goal skip overlap checks, which lets the player be placed before any other
        // object exists.
        if (type == PLAYER || type == GOAL)
        {
            return true;
        }

        //if it is a wall, check if it collides with the player
        if (type == WALL || type == DEADLY_WALL)
        {
            // Collider2D.Distance is negative when colliders overlap, so a wall needs a gap to the
            // player; walls are not checked against each other or against stars.
            if (player.GetComponent<CircleCollider2D>().Distance(obj.GetComponent<BoxCollider2D>()).distance > 0)
            {
                return true;
            }
        }

        if (type == STAR || type == ANTISTAR || type == LIMITED_ANTISTAR || type == LIMITED_STAR)
        {
            // Stars need a gap larger than MinimumPlayerDistanceToStar (default 2) between the
            // colliders' edges.
            if (player.GetComponent<CircleCollider2D>().Distance(obj.GetComponent<CircleCollider2D>()).distance >
                MinimumPlayerDistanceToStar)
            {
                return true;
            }
        }

        //recursion
        if (maxTries > 1)
        {
            // Each retry rolls a new position and, for walls, a new angle and width; maxTries 4
            // means up to four positions before giving up.
            return SetRandomPosition(obj, type, maxTries - 1);
        }
        else
        {
            // The object is destroyed and not added to the level data; the caller must drop it.
            Destroy(obj);
            return false;
        }
    }

    //create random direction with max length 10
    private Vector2 GetRandomDirection()
    {
        // insideUnitCircle scaled by 10 gives a length up to 10; each component is then rounded to
        // one decimal, e.g. 3.147 becomes 31.47, rounds to 31, and yields 3.1.
        Vector2 randInCircle = Random.insideUnitCircle * 10;
        randInCircle.x = (Mathf.Round(randInCircle.x * 10)) / 10;
        randInCircle.y = (Mathf.Round(randInCircle.y * 10)) / 10;
        return randInCircle;
    }

    //set the objects parent according to its type
    private void SetObjectParent(GameObject obj, int type)
    {
        // PLAYER has no case, so the player stays unparented.
        switch (type)
        {
            case WALL:
            case DEADLY_WALL:
                obj.transform.SetParent(_wallsParent);
                break;
            case STAR:
            case LIMITED_STAR:
                obj.transform.SetParent(_starsParent);
                break;
            case ANTISTAR:
            case LIMITED_ANTISTAR:
                obj.transform.SetParent(_antistarsParent);
                break;
            case GOAL:
                obj.transform.SetParent(_goalsParent);
                break;
        }
    }

    public void ToggleProposedPath()
    {
        ShowSolution(!_solutionVisible);
    }

    public void ShowSolution(bool shouldShow)
    {
        if (_currentLevelData.GetProposedPath() == null)
        {
            return;
        }

        if (shouldShow)
        {
            // Draws the stored generated path in green; hiding only removes the lines and keeps
            // the stored path.
            _playerPathRenderer.RenderPath(_currentLevelData.GetProposedPath(), Color.green);
        }
        else
        {
            _playerPathRenderer.HideLines();
        }

        _solutionVisible = shouldShow;
    }

    /// <summary>
    /// Serializable record of a level: one ObjectData per object, one solution direction per goal
    /// split into parallel X and Y lists, and the generated path of the final shot.
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        public List<ObjectData> LevelObjects = new List<ObjectData>();
        public List<float> SolutionsX = new List<float>();
        public List<float> SolutionsY = new List<float>();

        /// <summary>
        /// OptionalField lets serialized data that lacks this field still deserialize, leaving it
        /// at its default.
        /// </summary>
        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)] 
        public PlayerPathRenderer.PlayerPathData GeneratedSolution;

        public float[] ProposedPath;


        public void AddLevelObject(int objType, GameObject obj)
        {
            // Rotation is stored as Euler angles, and GenerateLevel rebuilds it with
            // Quaternion.Euler.
            Vector3 rot = obj.transform.rotation.eulerAngles;

            ObjectData objectData = new ObjectData
            {
                type = objType,
                positionX = obj.transform.position.x,
                positionY = obj.transform.position.y,
                positionZ = obj.transform.position.z,
                width = (objType == WALL || objType == DEADLY_WALL)
                    ? obj.GetComponent<SpriteRenderer>().size.x
                    : 0,
                height = (objType == WALL || objType == DEADLY_WALL)
                    ? obj.GetComponent<SpriteRenderer>().size.y
                    : 0,
                rotationX = rot.x,
                rotationY = rot.y,
                rotationZ = rot.z
            };

            LevelObjects.Add(objectData);
        }

        /// <summary>
        /// X and Y share an index, so entry i of both lists is the direction toward the i-th goal.
        /// </summary>
        public void AddSolution(Vector2 solution)
        {
            SolutionsX.Add(solution.x);
            SolutionsY.Add(solution.y);
        }

        public PlayerPathRenderer.PlayerPath GetProposedPath()
        {
            // Builds a new PlayerPath from GeneratedSolution on each call.
            return new PlayerPathRenderer.PlayerPath(GeneratedSolution);
        }
    }

    /// <summary>
    /// Collects one simulated shot (visited positions, which of them were eligible end points,
    /// per-wall hit counts and whether a corner was hit) and turns them into the score used to
    /// choose goals.
    /// </summary>
    public class ShotStatistics
    {
        /// <summary>
        /// float.MinValue marks the score as not yet computed.
        /// </summary>
        private float _shotScore = float.MinValue;
        public Vector2 ShotDirection;
        public int LastElligiblePositionIndex;
        public PlayerPathRenderer.PlayerPath Path;

        private List<Vector3> VisitedPositions;
        public Dictionary<string, int> WallCollisions;

        public bool CornerWasHit;


        public ShotStatistics(Vector2 shotDirection)
        {
            ShotDirection = shotDirection;
            VisitedPositions = new List<Vector3>();
            WallCollisions = new Dictionary<string, int>();
            // -1 means no eligible position has been recorded, which makes the shot discarded.
            LastElligiblePositionIndex = -1;
        }

        public void SetPath(PlayerPathRenderer.PlayerPath path)
        {
            Path = path;
        }

        public float GetShotScore(GameObject player, GameObject goal, bool printDetailedScore = false)
        {
            // Computed once and cached; printDetailedScore forces a recomputation with debug
            // output.
            if (_shotScore > float.MinValue && !printDetailedScore)
            {
                return _shotScore;
            }

            if (ShouldDiscardSolution())
            {
                _shotScore = -10000f;
                return _shotScore;
            }

            // Straight line from the start to the last eligible position, which is where the goal
            // would be placed.
            Vector2 finalDirection = VisitedPositions[LastElligiblePositionIndex] - VisitedPositions[0];
            float travelDistance = 0;
            float directDistance = finalDirection.magnitude;
            float punishment = 1;

            // Shift binds tighter than OR, so the mask selects layers 11 and 14.
            int layerMask = 1 << 11 | 1 << 14;
            RaycastHit2D hit2D = Physics2D.Raycast(VisitedPositions[0], finalDirection, finalDirection.magnitude,
                layerMask);

            if (printDetailedScore)
            {
                Debug.DrawRay(VisitedPositions[0], finalDirection, Color.yellow, 50);

                if (hit2D.collider != null)
                {
                    print(hit2D.collider.gameObject.name + " at " + hit2D.fraction);
                }
            }


            // With a clear straight line, punishment 0 drops the travel distance from the score;
            // only shots whose direct route is blocked gain from a long path.
            if (hit2D.collider == null)
            {
                punishment = 0;
            }

            // Uses world radii (collider radius times x scale) so the cutoff matches the scaled
            // objects.
            int firstGoalHitIdx =
                GetFirstGoalHitIndex(player.GetComponent<CircleCollider2D>().radius * player.transform.lossyScale.x,
                    goal.GetComponent<CircleCollider2D>().radius * goal.transform.lossyScale.x);

            Vector3 pos = Vector3.zero;
            int posIdx = 0;

            // Sums segment lengths from the start up to the first position already touching the
            // goal, e.g. with that index at 3 it adds 0→1, 1→2 and 2→3.
            foreach (Vector3 position in VisitedPositions)
            {
                if (posIdx > firstGoalHitIdx)
                {
                    break;
                }

                if (posIdx == 0)
                {
                    posIdx++;
                    pos = position;
                    continue;
                }

                travelDistance += Vector3.Distance(position, pos);
                pos = position;
                posIdx++;
            }

            float wallHitScore = GetWallHitScore(3, 10);
            // Example: direct distance 4, blocked route with travel 12 and 2 wall hits give 4 + 12
            // + 6.67 = 22.67.
            _shotScore = directDistance + travelDistance * punishment + wallHitScore;

            if (printDetailedScore)
            {
                print(
                    $"Shot score is {_shotScore} consisting of \n \t {directDistance} for straight distance to the goal {directDistance * 100f / _shotScore:F2}% \n\t {(travelDistance * punishment)} for travel distance {(travelDistance * punishment) * 100f / _shotScore:F2}% \n\t {wallHitScore} for wall hits {wallHitScore * 100f / _shotScore:F2}% \n");
            }


            return _shotScore;
        }

        private int GetFirstGoalHitIndex(float playerRadius, float goalRadius)
        {
            // The first visited position closer than the summed radii to the final eligible one
            // counts as the goal hit; if none is, an error is logged and 0 returned.
            float minDistance = playerRadius + goalRadius;

            Vector2 finalPos = VisitedPositions[LastElligiblePositionIndex];
            int idx = 0;

            foreach (Vector2 currentPos in VisitedPositions)
            {
                if (Vector2.Distance(currentPos, finalPos) < minDistance)
                {
                    return idx;
                }

                idx++;
            }

            Debug.LogError("Goal does not appear to lie on player path");
            return 0;
        }


        public Vector3 GetFinalPosition()
        {
            // Without an eligible position this returns the zero vector.
            if (VisitedPositions.Count > 0 && LastElligiblePositionIndex != -1)
            {
                return VisitedPositions[LastElligiblePositionIndex];
            }

            return new Vector3();
        }


        public void AddVisitedPosition(Vector3 pos, bool isElligiblePosition)
        {
            VisitedPositions.Add(pos);

            if (isElligiblePosition)
            {
                // Only the most recent eligible position is kept.
                LastElligiblePositionIndex = VisitedPositions.Count - 1;
            }
        }

        public void AddWallCollision(string wallName)
        {
            if (WallCollisions.ContainsKey(wallName))
            {
                // Hits are counted per wall name, so walls sharing a name share one counter.
                WallCollisions[wallName] = WallCollisions[wallName] + 1;
            }
            else
            {
                WallCollisions.Add(wallName, 1);
            }
        }

        private bool ShouldDiscardSolution()
        {
            if (LastElligiblePositionIndex < 0 || LastElligiblePositionIndex > VisitedPositions.Count)
            {
                Debug.Log("discard solution because no elligible position was found");
                return true;
            }

            if (CornerWasHit)
            {
                Debug.Log("discard solution because it includes a corner hit");
                return true;
            }

            return false;
        }

        private float GetWallHitScore(int bestHitCount, float maxScore)
        {
            int hits = 0;

            foreach (KeyValuePair<string, int> entry in WallCollisions)
            {
                hits += entry.Value;
            }

            // Score rises linearly to maxScore at bestHitCount hits and falls by the same slope
            // after it; with (3, 10), 2 hits give 6.67, 3 give 10, 5 give 3.33, 6 give 0 and more
            // go negative.
            if (hits > bestHitCount)
            {
                return maxScore - (hits - bestHitCount) * maxScore / bestHitCount;
            }

            return maxScore * hits / bestHitCount;
        }
    }

    /// <summary>
    /// Flat serializable copy of one object's type, position, Euler rotation and wall size; type
    /// holds one of the generator's type constants.
    /// </summary>
    [System.Serializable]
    public class ObjectData
    {
        public int type;
        public float positionX;
        public float positionY;
        public float positionZ;
        public float width;
        public float height;
        public float rotationX;
        public float rotationY;
        public float rotationZ;
    }
}
