using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Localization;

// represents the whole game and all its levels/views
public class GameControl : MonoBehaviour
{
	public static GameControl Instance;

	// wether the game is currently in the "constellation unlocked
	// animation" state, used to disable motion input and to know
	// when to show the "back" button
	[HideInInspector]
	public bool UnlockingConstellation;
	
	private bool _levelCompleted;
	private bool _randomLevelPlayed;
	private bool _switchRandomLevel;
	private bool _levelIsGenerating;
	
	// constellation scene name of the previously played level
	private string _constellationSceneName;
	// name of the constellation star of the previously played level
	private string _constellationStarName;
	// name of the constellation the previously played level belongs to
	private string _constellationName;
	// name of the previously played level scene
	private string _levelName;
	// flags for all the goals in the previously played level
	private bool[] _completedGoals;

	// serializable container for all the game status data
	private GameState _gameState;

	private ConstellationManager _constellationManager;
	private ConstellationCameraMovement _cameraMovement;
	
	private Constellation[] _unlockedConstellations;
	private Constellation _completedConstellation;

	// index of the level currently used in the random levels scene
	// newly generated levels are added at it's left (if there are
	// previous random levels) or right (if there are future levels)
	private int _randomLevelIndex;
	private GameObject _infoPanel;

	private List<string> _sceneStack = new List<string>();
	private string[] _sceneNames;

	// references to nav buttons
	private Button _randomLevelButton;
	private Button _solutionButton;
	private Button _creditsButton;
	private Button _backButton;
	private Button _leftArrow;
	private Button _rightArrow;

	[HideInInspector]
	public bool SoundEnabled = true;

	private static string[] _languages = new string[]{ "en", "de" };

	void Awake()
	{
		// singleton pattern
		if(Instance != null && Instance != this)
		{
			// A second copy arriving with a reloaded scene is destroyed, so the first instance
			// keeps its state across scene loads.
			Destroy(gameObject);
			return;
		}
		else
		{
			Instance = this;
		}

		DontDestroyOnLoad(gameObject);
	}

	void OnApplicationQuit()
	{
		if(_gameState != null)
		{
			// The demo is detected from the constellation scene name, and the flag selects which
			// save the state goes to.
			SaveLoadManager.SaveGameState(_gameState, _constellationSceneName.Contains("Demo"));
		} 
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(_gameState != null)
			{
				SaveLoadManager.SaveGameState(_gameState, _constellationSceneName.Contains("Demo"));
			} 
		} 
	}

	void Start()
	{
		PopulateSceneNamesArray();
		_infoPanel = GameObject.Find("Demo End Info Panel");
		if(_infoPanel != null)
		{
			_infoPanel.SetActive(false);
		}

		_constellationSceneName = SceneManager.GetActiveScene().name;
		_constellationManager = GameObject.Find("Constellation Manager").GetComponent<ConstellationManager>();

		FindMenuButtons();

		// A null result means no usable save, so a fresh state is built from the scene's
		// constellation data.
		_gameState = SaveLoadManager.LoadGameState(_constellationSceneName.Contains("Demo"));
		if(_gameState == null)
		{
			InitializeGameState();
		}
		else
		{
			// check if we need to update constellation entries
			bool versionUpdate = (_gameState.VersionNumber < SaveLoadManager.VersionNumber);
			// Saves written by an older version get their constellation entries brought up to date
			// before the scene is refreshed.
			if(versionUpdate)
			{
				_gameState.ProcessUpdate(_constellationManager.GetConstellationData());
			}

			LoadCameraPosition();
			UpdateConstellationScene(versionUpdate);
			SetCameraBounds();
		}

		// LanguageIndex must be 0 or 1 to index _languages. A loaded value outside that range
		// throws here.
		Localization.LocalizationManager.Instance.SetLanguage(_languages[_gameState.LanguageIndex]);
		GameObject.Find("Language Switch").GetComponent<LanguageSwitch>().SetLanguageFlag(_languages[_gameState.LanguageIndex]);
		GameObject.Find("Settings Container").SetActive(false);

		// set this to either 0 or the amount of generated levels
		_randomLevelIndex = (_gameState.GeneratedLevels.Count == 0) ? 0 : _gameState.GeneratedLevels.Count - 1;

		UpdateSettings();

		// disable the screen dimming by the OS
		Screen.sleepTimeout = SleepTimeout.NeverSleep;	
	}
	
	private void PopulateSceneNamesArray()
	{
		int sceneCount = SceneManager.sceneCountInBuildSettings;
		_sceneNames = new string[sceneCount];
		for(int i = 0; i < sceneCount; i++)
		{
			_sceneNames[i] = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
		}
	}

	// finds references to the nav buttons
	private void FindMenuButtons()
	{
		_randomLevelButton = GameObject.Find("Random Level Button").GetComponent<Button>();

		_solutionButton = GameObject.Find("Solution Button").GetComponent<Button>();
		// A duration of 0 makes the fade immediate; the text stays invisible until an alpha of 1
		// is set.
		_solutionButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);

		_creditsButton = GameObject.Find("Credits Button").GetComponent<Button>();
		
		_backButton = GameObject.Find("Back Button").GetComponent<Button>();

		_leftArrow = GameObject.Find("Left Arrow").GetComponent<Button>();
		_rightArrow = GameObject.Find("Right Arrow").GetComponent<Button>();
	}
	
	private void Update()
	{
		// ignore input during "constellation unlocked" animation
		if(UnlockingConstellation)
			return;

		// "back" named alias for escape key
		if(Input.GetKey(KeyCode.Escape))
		{
			// GetKey is true on every frame the key is held. The transition check keeps repeated
			// frames from starting a second back navigation mid-fade.
			if(!ScreenTransition.Instance.Transitioning)
				HandleBackButtonPressed();
		}
	}

	// called by "exit nodes" in levels when a ball enters them,
	// checks if goal and level are done and performs cleanup
	// steps otherwise
	public void LevelCompleted(int exitNumber)
	{
		if(_randomLevelPlayed)
		{
			PlayLevelDoneSound();
			_levelCompleted = true;
			LoadRandomLevel();
		}
		else
		{			
			// determine which goal of a (possible multi-exit) level just got
			// reached through the given exit node
			if(!_gameState.GetCompletionStatus(_constellationName, _constellationStarName)
				|| (_completedGoals.Length > 0 && !_completedGoals[exitNumber]))
			{
				// there are goals the user hasn't yet completed, so update the level
				// status data after all goals are reached
				_levelCompleted = true;
			}

			// keep track of which goals are already reached at the same time,
			// so this method can check if all goals are done and call
			// CompleteLevel() when appropriate
			if(_completedGoals.Length > 0)
			{
				// mark this goal as completed
				_completedGoals[exitNumber] = true;
			}

			// TrueForAll returns true on an empty array, so a level with no goal flags ends on its
			// first exit. Multi-goal levels end only when every flag is set.
			if(Array.TrueForAll(_completedGoals, delegate(bool b) { return b; }))
			{
				PlayLevelDoneSound();
				EndLevel();
			}
			else
			{
				ActivateGoalTickMarks();

				// there are still goals left, so reset the whole level
				// to try again
				ResetShot();
			} 
		} 

	}

	// show black overlay, go back to whatever screen called LoadLevel()
	public void EndLevel()
	{
		ScreenTransition.Instance.FadeOut();
		ScreenTransition.Instance.OnTransitionEnd = ReturnToConstellationScreen;
	}

	// called when the overlay has faded in; resets the overlay and
	// loads the previous screen
	private void ReturnToConstellationScreen()
	{
		ScreenTransition.Instance.ClearListener();
		ExecuteBackButtonPressed();
	}

	// called when the user presses the "credits" nav button
	public void RollCredits()
	{
		// take note that the previous screen was the constellation screen so 
		// it can show it again
		_sceneStack.Add(_constellationSceneName);

		ScreenTransition.Instance.OnTransitionEnd = LoadCreditScene;
		ScreenTransition.Instance.FadeOut();
	}

	private void LoadCreditScene()
	{
		// save game state in case user closes the app while in credit screen
		SaveLoadManager.SaveGameState(_gameState, _constellationSceneName.Contains("Demo"));

		// This handler is one-shot and removes itself on the first load.
		SceneManager.sceneLoaded += OnCreditsLoaded;
		SceneManager.LoadScene("credits");
	}

	private void OnCreditsLoaded(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= OnCreditsLoaded;
		ScreenTransition.Instance.ClearListener();
		ScreenTransition.Instance.FadeIn();

		_backButton.interactable = true;

		_creditsButton.interactable = false;
		_creditsButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);

		_randomLevelButton.interactable = false;
		_randomLevelButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);

		_solutionButton.interactable = false;
		_solutionButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);
	}

	// called when a constellation puzzle is selected in the constellation view
	public void StartLevel(string starName, string constellationName, string levelName, bool[] completedGoals)
	{
		// take note of the star scene name from which the game will be going back to
		_constellationStarName = starName;
		_constellationName = constellationName;
		_constellationSceneName = SceneManager.GetActiveScene().name;

		// save parameters that are used to know what the "state" of the constellation
		// was when entering a level, so it's possible to know what to update when 
		// the level is completed 
		_completedGoals = completedGoals;
		_levelCompleted = false;
		_randomLevelPlayed = false;

		// keep track of history to go back to in case the user presses "back"
		_sceneStack.Add(_constellationSceneName);
		
		_levelName = levelName;
		
		ScreenTransition.Instance.OnTransitionEnd = LoadLevel;
		ScreenTransition.Instance.FadeOut();
	}

	// load level after overlay has faded out in constellation scene
	private void LoadLevel()
	{
		// Autosave: save game state in case user closes the app while in a level
		SaveLoadManager.SaveGameState(_gameState, _constellationSceneName.Contains("Demo"));

		SceneManager.sceneLoaded += OnLevelLoaded;

		string levelSceneName = string.Empty;
		foreach(var sceneName in _sceneNames)
		{
			// This takes the first build-order scene whose name starts with the level name. Any
			// scene whose name is a prefix of another could match the wrong one.
			if(sceneName.StartsWith(_levelName))
			{
				levelSceneName = sceneName;
				break;
			}
		}

		// If no scene is found, the listeners are cleared and the overlay fades back in, so the
		// player stays on the constellation view.
		if(levelSceneName == string.Empty)
		{
			Debug.LogError("can't find scene for " + _levelName);
			SceneManager.sceneLoaded -= OnLevelLoaded;
			ScreenTransition.Instance.ClearListener();
			ScreenTransition.Instance.FadeIn();
			return;
		}

		SceneManager.LoadScene(levelSceneName);	
	}
	
	private void OnLevelLoaded(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= OnLevelLoaded;
		ScreenTransition.Instance.ClearListener();
		ScreenTransition.Instance.FadeIn();

		// mark goal exit node ticks that were reached before
		ActivateGoalTickMarks();

		_backButton.interactable = true;

		_creditsButton.interactable = false;
		_creditsButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);
		
		_randomLevelButton.interactable = false;
		_randomLevelButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);

		_solutionButton.interactable = false;
		_solutionButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);
	}

	// check wich goals are already reached and activate the appropriate exit
	// node tick marks
	public void ActivateGoalTickMarks()
	{
		Transform allChildren = GameObject.Find("goals").transform;
		foreach(Transform child in allChildren)
		{
			Goal goal = child.GetComponent<Goal>();

			// An empty _completedGoals stands for a single-goal level. Its tick comes from the
			// stored completion status of the star rather than from a per-exit flag.
			if((_completedGoals.Length == 0 && _gameState.GetCompletionStatus(_constellationName, _constellationStarName))
				|| (_completedGoals.Length > 0 && _completedGoals[goal.ExitNumber]))
			{
				goal.ShowTickMark();
			}
		}
	}

	// when a goal is reached by all balls, we get notified and use this
	// to play a sound
	private void PlayLevelDoneSound()
	{
		if(SoundEnabled)
		{
			// the second audio source is the "level done" sound
			GameObject.Find("goals").GetComponentsInChildren<AudioSource>()[1].Play();
		}
	}
	
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		_constellationManager = GameObject.Find("Constellation Manager").GetComponent<ConstellationManager>();

		_infoPanel = GameObject.Find("Demo End Info Panel");
		if(_infoPanel != null)
		{
			_infoPanel.SetActive(false);
		}

		// The one-argument overload below is the one that unsubscribes this handler, and only when
		// the constellation scene loads. Until then this handler stays attached and also runs for
		// level, generated and credits scene loads.
		OnSceneLoaded(scene);

		LoadCameraPosition();

		if(_levelCompleted)
		{
			CenterCameraOnLastCompletedStar();
		} 

		// overlay fades in
		ScreenTransition.Instance.FadeIn();
	}

	// when a level is completed, make the camera focus on the last completed
	// constellation star, so the player can easily see the effect of completing
	// a star
	private void CenterCameraOnLastCompletedStar()
	{
		Vector3 starPos = GameObject.Find(_constellationStarName).transform.position;
		Vector3 pos = Camera.main.transform.position;
		pos.x = starPos.x;
		pos.y = starPos.y;
		Camera.main.transform.position = pos;
	}

	private void OnSceneLoaded(Scene scene)
	{
		// only continue if constellation scene was loaded
		if(scene.name != _constellationSceneName)
			return;

		// overlay fades in
		ScreenTransition.Instance.FadeIn();
		
		UpdateConstellationScene(false);
		
		SetCameraBounds();

		// make sure game isn't in an inconsistent state due to leaving level via pause menu
		Time.timeScale = 1f;

		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void SetCameraBounds()
	{
		Camera.main.GetComponent<ConstellationCameraMovement>().SetBounds(_constellationManager.GetCameraBounds());
	}

	private void UpdateConstellationScene(bool versionUpdate)
	{
		// update "open" status of constellation stars
		_constellationManager.UpdateConstellations(_gameState, _levelCompleted, _constellationStarName, _constellationName, _completedGoals);
		
		// do version update specific stuff
		if(versionUpdate)
		{
			_constellationManager.ProcessUpdate(_gameState);
		}

		// Progress is saved when a star was just completed, so that it survives a close on the
		// constellation screen.
		if(_levelCompleted)
		{
			// Autosave: update state data to disk when completing a star
			SaveLoadManager.SaveGameState(_gameState, _constellationSceneName.Contains("Demo"));
		}		
	}

	// initializes game state data when game is played the first time
	private void InitializeGameState()
	{
		// save constellation data to game state
		_gameState = new GameState();
		_gameState.Constellations = _constellationManager.GetConstellationData();

		// save initial camera position for next game session
		SaveCameraPosition(Camera.main);

		SaveLoadManager.SaveGameState(_gameState, _constellationSceneName.Contains("Demo"));

		// onSceneLoaded() won't be called, so call manually
		OnSceneLoaded(SceneManager.GetActiveScene());
	}

	public void HandleBackButtonPressed()
	{
		// nothing to do if back stack is empty
		if(_sceneStack.Count == 0)
			return;

		// show overlay if not already visible
		if(_sceneStack[ _sceneStack.Count - 1 ] == _constellationSceneName)
		{
			// transition needed when going back to constellation view
			ScreenTransition.Instance.FadeOut();
			ScreenTransition.Instance.OnTransitionEnd = ExecuteBackButtonPressed;
		}
		else
		{
			// overlay is already visible
			ExecuteBackButtonPressed();
		}
	}

	private void ExecuteBackButtonPressed()
	{
		ScreenTransition.Instance.ClearListener();
		SceneManager.sceneLoaded += OnSceneLoaded;
		// The scene name is read from the top of the stack before it is removed. LoadScene takes
		// effect later, so the buttons below are set before the scene arrives.
		SceneManager.LoadScene(_sceneStack[ _sceneStack.Count - 1 ]);

		// remove the last breadcrumb
		_sceneStack.RemoveAt(_sceneStack.Count - 1);

		// there aren't any other screens yet anyway
		_backButton.interactable = false;
		_leftArrow.interactable = false;
		_rightArrow.interactable = false;

		// show the "credits" nav button
		_creditsButton.interactable = true;
		_creditsButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(1, 0, false);
		_creditsButton.transform.SetAsLastSibling();

		// show the "new level" nav-button
		_randomLevelButton.interactable = true;
		_randomLevelButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(1, 0, false);

		// hide the "solution" nav-button
		_solutionButton.interactable = false;
		_solutionButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);
	}

	
	// moves the camera to the position stored in the game state
	private void LoadCameraPosition()
	{
		_cameraMovement = Camera.main.GetComponent<ConstellationCameraMovement>();

		if(GameStateHasIllegalCameraPosition())
		{
			// handle old bad save data
			ResetCameraPosition();
			// The corrected view is written back so the next session loads it.
			SaveCameraPosition(Camera.main);
		}
		else
		{
			// set camera position
			Camera.main.transform.position = _gameState.GetCameraPosition();
			Camera.main.orthographicSize = _gameState.CameraSize;
		}
	}
	
	// GameState instances from previous versions might contain
	// values for the camera position previously used to navigate
	// the "constellations" screens that is incompatible with the
	// current multiple-screen setup
	private bool GameStateHasIllegalCameraPosition()
	{
		// Only the orthographic size is checked. Any size outside [MinCameraSize, MaxCameraSize]
		// marks the saved view as unusable.
		return _gameState.CameraSize < _cameraMovement.MinCameraSize || _gameState.CameraSize > _cameraMovement.MaxCameraSize;
	}
	
	private void ResetCameraPosition()
	{
		// This is a fixed fallback view position used whenever the stored camera size is out of
		// range.
		Camera.main.transform.position = new Vector3(4.1f, 9.9f, -10f);
		Camera.main.orthographicSize = _cameraMovement.DefaultCameraSize;
	}

	// called from ConstellationCameraMovement to save the last camera/view position,
	// so the camera can be restored in the next session
	public void SaveCameraPosition(Camera cam)
	{
		_cameraMovement = Camera.main.GetComponent<ConstellationCameraMovement>();

		// A reset here makes the camera values read just below the fallback ones, not the
		// out-of-range ones.
		if(GameStateHasIllegalCameraPosition())
		{
			// handle old bad save data
			ResetCameraPosition();
		}

		_gameState.SetCameraPosition(cam.transform.position);
		_gameState.CameraSize = cam.orthographicSize;
	}

	// called from ConstellationStar when the last star of a constellation is
	// completed so the enxt constellation can be unlocked using some
	// animations
	public void AnimateConstellationUnlock(Constellation constellation)
	{
		UnlockingConstellation = true;
		_unlockedConstellations = constellation.UnlocksConstellations;
		_completedConstellation = constellation;
		_cameraMovement = Camera.main.GetComponent<ConstellationCameraMovement>();

		// The unlock sequence chains Invoke delays of 2 + 1 + 1.5 + 1 = 5.5 seconds. Update
		// ignores Escape for that whole span.
		Invoke("ConstellationUnlockZoomOut", 2f);
	}

	private void ConstellationUnlockZoomOut()
	{
		_cameraMovement.MoveToPosition(_completedConstellation.UnlockCameraPosition, 1f);
		Invoke("ConstellationUnlockFadeIn", 1f);
	}

	private void ConstellationUnlockFadeIn()
	{
		Array.ForEach(_unlockedConstellations, delegate (Constellation constellation)
		{
			constellation.FadeIn();
		});

		Invoke("ConstellationUnlockZoomIn", 1.5f);
	}

	private void ConstellationUnlockZoomIn()
	{
		// This assumes the first unlocked constellation has at least one star. An empty
		// UnlocksConstellations array would fail here.
		Vector3 target = _unlockedConstellations[0].ConstellationStars[0].transform.position;
		// The target z passed to MoveToPosition is always 4 for the zoom-in.
		target.z = 4f;
		_cameraMovement.MoveToPosition(target, 1f);
		Invoke("OnConstellationUnlockDone", 1f);
	}

	private void OnConstellationUnlockDone()
	{
		UnlockingConstellation = false;
	}

	// called from UI button
	public void ToggleSound(bool shouldEnable)
	{
		SoundEnabled = shouldEnable;

		_gameState.SoundsEnabled = shouldEnable;
	}

	public void ToggleMusic(bool shouldEnable)
	{
		BackgroundMusic.Instance.PlayMusic(shouldEnable);

		_gameState.MusicEnabled = shouldEnable;
	}

	public void ResetShot()
	{
		GameObject.Find("Shot Control").GetComponent<ShotControl>().ResetShot();
	}

	private void UpdateSettings()
	{
		OptionsManager.Instance.UpdateSettings(_gameState);
	}

	public void LoadRandomLevelScene()
	{
		_levelCompleted = false;

		LoadRandomLevel();
	}

	public void LoadRandomLevel()
	{
		// Consecutive random levels would otherwise stack the constellation scene once per level,
		// so one back press must still return to it.
		if(!_sceneStack.Contains(_constellationSceneName))
			_sceneStack.Add(_constellationSceneName);

		// A switch between random levels skips the fade-out, and GeneratedLevelLoaded also skips
		// the fade-in for it, so the overlay is never toggled.
		if(!_switchRandomLevel)
		{
			ScreenTransition.Instance.FadeOut();
			ScreenTransition.Instance.OnTransitionEnd = StartRandomLevel;
		}
		else
		{
			StartRandomLevel();
		}
	}

	// called from world in response to UI buttons to show
	// the previous or next level
	public void SwitchRandomLevel(int direction)
	{
		_randomLevelIndex += direction;
		// Stepping left past index 0 clamps back to 0 and loads nothing. Stepping right has no
		// upper check here, and the load path treats index == count as "generate new".
		if(_randomLevelIndex >= 0)
		{
			_switchRandomLevel = true;
			_levelCompleted = false;
			LoadRandomLevel();
		}
		else
		{
			_randomLevelIndex = 0;
		}
	}
	
	private void StartRandomLevel()
	{
		SceneManager.sceneLoaded += GeneratedLevelLoaded;

		_levelName = "Generated Level";
		SceneManager.LoadScene(_levelName);	
	}

	private void GeneratedLevelLoaded(Scene scene, LoadSceneMode mode)
	{
		// Stays true until OnLevelGenerated runs, so LevelIsGenerating reports true during the
		// whole generation.
		_levelIsGenerating = true;
		_backButton.interactable = true;

		_creditsButton.interactable = false;
		_creditsButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);
		
		_randomLevelButton.interactable = false;
		_randomLevelButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);
		
		SceneManager.sceneLoaded -= GeneratedLevelLoaded;
		_randomLevelPlayed = true;

		// A switch sets no transition listener, so there is nothing to clear and no fade to undo.
		if(!_switchRandomLevel)
		{
			ScreenTransition.Instance.ClearListener();
			ScreenTransition.Instance.FadeIn();
		}

		if(_levelCompleted)
		{
			// After a random level is completed, the index moves one slot right. If that slot
			// equals the count, the next call generates a fresh level.
			_randomLevelIndex++;
		}

		LevelGenerator levelGenerator = GameObject.Find("Level Generator").GetComponent<LevelGenerator>();
		// An index equal to the stored count means no saved level exists at this slot, so a new
		// one is generated. Smaller indices replay the saved level with its stored seed.
		if(_randomLevelIndex == _gameState.GeneratedLevels.Count)
		{
			_leftArrow.interactable = false;
			_rightArrow.interactable = false;

			_solutionButton.interactable = false;
			_solutionButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(0, 0, false);

			// Seeds are keys in GeneratedLevels, so the loop redraws until it finds one not
			// already stored. Range excludes int.MaxValue.
			int randomLevelSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			while(_gameState.GeneratedLevels.ContainsKey(randomLevelSeed))
			{
				randomLevelSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			}

			// randomize level
			levelGenerator.GenerateLevel(randomLevelSeed, 1, 4, 7, OnLevelGenerated);
		}
		else
		{
			// load level
			levelGenerator.GenerateLevel( _gameState.GetLevelAtIndex(_randomLevelIndex), _gameState.RandomSeeds[_randomLevelIndex], OnLevelGenerated);
		}

		// This is cleared only after the index step above, so one completion advances the index
		// exactly once.
		_levelCompleted = false;

	}

	public bool LevelIsGenerating()
	{
		return _levelIsGenerating;
	}

	private void OnLevelGenerated(int seed, LevelGenerator.LevelData levelData)
	{
		_leftArrow.interactable = true;
		_rightArrow.interactable = true;

		_solutionButton.interactable = true;
		_solutionButton.GetComponentInChildren<TMPro.TMP_Text>().CrossFadeAlpha(1, 0, false);
		_solutionButton.transform.SetAsLastSibling();
		
		// A replayed level already has its seed stored, so only newly generated levels are added.
		if(!_gameState.GeneratedLevels.ContainsKey(seed))
		{
			_gameState.AddLevel(seed, levelData);
		}

		// Reset here rather than on load, so the skip-fade path stays active until generation
		// completes.
		_switchRandomLevel = false;
		_levelIsGenerating = false;
	}

	// language switch in menu
	public void SwitchLanguage(LanguageSwitch languageSwitch)
	{
		// This cycles through the languages and wraps back, e.g. index 1 with two languages
		// becomes (1 + 1) % 2 = 0.
		_gameState.LanguageIndex = (_gameState.LanguageIndex + 1) % _languages.Length;

		Localization.LocalizationManager.Instance.SetLanguage( _languages[_gameState.LanguageIndex] );

		languageSwitch.SetLanguageFlag( _languages[_gameState.LanguageIndex] );
	}


	///////////////////////////////////////////////////////////////////////////////////////
	///// demo specific logic
	///////////////////////////////////////////////////////////////////////////////////////

	public void FadeOutInfoPanel()
	{
		_infoPanel.GetComponent<Animator>().SetInteger("Animation State", 1);
	}

	public void InfoPanelFadeoutDone()
	{
		RollCredits();
	}

	public void AllLevelsDone()
	{
		if(_gameState.InfoPanelShown || !_constellationSceneName.Contains("Demo"))
		{
			return;
		}
		// The panel shows at the end of the next screen transition, and only once per demo save
		// because InfoPanelShown is stored in the game state.
		ScreenTransition.Instance.OnTransitionEnd = ShowInfoPanel;
	}

	private void ShowInfoPanel()
	{
		ScreenTransition.Instance.ClearListener();
		_gameState.InfoPanelShown = true;
		_infoPanel.SetActive(true);
	}
}
