using System.Collections.Generic;
using System.Collections;
using UnityEngine;


/// <summary>
/// Game play manager. All gameplay matters start and end in here.
/// Its top of this parent-child-grandchild script hierarchy
/// </summary>
public class GamePlayManager : MonoBehaviour {
	/// <summary>
	/// Not read anywhere in this file; other scripts may refer to it.
	/// </summary>
	public const float WEAPON_FORCE					= 0.0f;

	/// <summary>
	/// Round length in seconds; the countdown is kept in currentGameTimer through the setters
	/// below.
	/// </summary>
	public const float GAME_TIMER					= 60.0f;
	private const float CRAWLER_TIMER_SCORE			= 2.0f;
	/// <summary>
	/// Seconds added per grabber, against 2 per crawler, so each grabber adds 7.5 times more time.
	/// </summary>
	private const float GRABBER_TIMER_SCORE			= 15.0f;			// this is a plus bonus


	public GameObject[] goFirstPersonCharacters;
	public GameObject[] goThirdPersonCharacters;
	/// <summary>
	/// Offset of the arms under the ArmsPosition anchor on the main camera.
	/// </summary>
	private Vector3 armsDefaultLocalPosition = new Vector3(0.0f, -0.56f, 0.1f);

	public GameObject playerPrefab;						// player's gameobject - core object that will always be enabled


	public static GamePlayManager Instance { get; private set; }


	// player related references
	private GameObject player;
	private Transform playerTransform;
	private GameObject tempGO;
	private GameObject arms;
	private GameObject armsParent;

	// Camera related references
	private GameObject _mainCamera;
	private GameObject _thirdPersonCharacter;

	public bool IsInFirstPerson {
		get {
			return PlayerState == ePlayerState.FirstPerson;
		}
	}

	/// <summary>
	/// True in any state other than FirstPerson, so new states count as under attack by default.
	/// </summary>
	public bool PlayerUnderAttack {
		get {
			return PlayerState != ePlayerState.FirstPerson;
		}
	}

	public GameObject ThirdPersonCamera { get; private set;}
	public Animation ArmsAnimation { get { return arms.animation; } }
	public Animation ThirdPersonCharacterAnimation { get { return _thirdPersonCharacter.animation; } }
	public Transform ThirdPersonCharacter { get { return _thirdPersonCharacter.transform; } }

	public Vector3 PlayerPosition {
		get {
			// Checks player but reads playerTransform; both are set together in
			// CreateChosenCharacter.
			if (player != null)
				return playerTransform.position; 
			else 
				return Vector3.zero;
		}
	}

	public bool IsPlayerOnGroundFloor {
		// Heights between the two minimap thresholds count as neither floor, so both properties
		// can be false at once.
		get { return playerTransform.position.y < MiniMapManager.MINI_MAP_PLAYER_DOWNSTAIRS_Y_REF;	}
	}

	public bool IsPlayerOnUpperFloor {
		get { return playerTransform.position.y > MiniMapManager.MINI_MAP_PLAYER_UPSTAIRS_Y_REF; }
	}


	public GameObject Player { get { return player; } }
	public Transform PlayerTransform { get { return playerTransform; } }

	// Game state flags
	private bool gameEnded;
	private bool timerExpired;				// use this flag to wire up 'Result: time is out' status 

	// music
	private AudioFadeInOut gameMusic;


	public float FaceHugPlayerDeathFieldOfView = 80.0f;						// use this for OnPlayerDeath Zoom Out Effect Camera movement with target to player into crawler
	public float FaceHugCrawlerDeathFieldOfView = 40.0f;					// use this for OnCrawlerDeath Zoom Out Effect Camera movement with target to crawler


	// Game Play States 
	public bool EndOfGame { get { return gameEnded; } }
	public int JukeBoxHitCount { get; set; }				// Track the Songs played in the Jukebox
	private float currentGameTimer;
	public float ReadGameTimer { get { return currentGameTimer; } }
	public float SetGameTimer { set { currentGameTimer = value; } }
	/// <summary>
	/// Write-only: assigning 2 to a timer of 10 leaves 12, so it adds rather than sets.
	/// </summary>
	public float IncreaseGameTimer { set { currentGameTimer += value; } }


	public ePlayerState PlayerState { get; set; }


	#region monobehaviour stuff
	void Awake() {
		// Set in Awake so other scripts can reach Instance from their own Start.
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		// The character must exist before FindCameras, which looks up cameras under the /Player
		// object made here.
		CreateChosenCharacter();
		FindCameras();
		// Cameras stay off until the intro has finished in PollGameStartSequence.
		EnablePlayerCameras(false);


		tempGO = GameObject.Find("/GameMusic");
		gameMusic = tempGO.GetComponent<AudioFadeInOut>();

		// Started by name so StopAllCoroutines in restart or exit can end it.
		StartCoroutine("PollTutorialPlayedOnce");										
	}
	#endregion monobehaviour stuff

	
	private IEnumerator PollTutorialPlayedOnce() {

		Debug.Log("GamePlayManager: PollTutorialPlayedOnce() started ");

		// Keeps waiting only while the loading screen exists and its tutorial has not finished; a
		// null Instance ends the wait at once.
		while ( LoadingScreenManager.Instance != null &&						// @Hack: sometimes this is null, don't know why yet
			LoadingScreenManager.Instance.TutorialPlayedOnceThrough == false )
			yield return null;

		Debug.Log("GamePlayManager: PollTutorialPlayedOnce() - while loop ended");

		if (LoadingScreenManager.Instance == null)
			Debug.Log("GamePlayManager: LoadingScreenManager.Instance is NULL");

		Debug.Log("GamePlayManager: DestroyLoadingScreen()");
		// The loading screen is removed before crawlers spawn and the start sequence begins.
		if (GameMain.Instance != null)								// null when the game scene is started directly
			GameMain.Instance.DestroyLoadingScreen();

		CrawlerManager.Instance.SpawnCrawlers();

		StartGame();
	}


	/// called at the end of the game
	private void EndGame() {
		MiniMapManager.Instance.StopMiniMapRefresh();
	}


	public void CleanUpAndRestartGame() {
		gameEnded = true;
		// Ends the game-state poll and any running start sequence before the reset runs again.
		StopAllCoroutines();	
		StartCoroutine("PollCleanUpAndRestartGame");			
	}

	private IEnumerator PollCleanUpAndRestartGame() {
		// Waits one frame so coroutines that were stopped are finished before the reset.
		yield return null;

		AudioController.Instance.StopMusic();

		if (GameMain.Instance != null)								// this is null when you just start the game from the Game Scene, since GameMain was non-existent.
			GameMain.Instance.ResetGamePlayRequested();

		Debug.Log("GamePlayManager: PollCleanUpAndRestartGame() - A");

		EnablePlayerCameras(false);
		HudManager.Instance.EnableHudCamera(false);


		Debug.Log("GamePlayManager: PollCleanUpAndRestartGame() - B");

		MiniMapManager.Instance.Initialise();
		ThirdPersonCamManager.Instance.Initialise();
		HudManager.Instance.Initialise();
				
		GrabberManager.Instance.CleanUp();								// destroy temporary objects

		CrawlerManager.Instance.CleanUpAllCrawlers();

		Debug.Log("GamePlayManager: PollCleanUpAndRestartGame() - C");

		// Cleared here and again in PollGameStates so a new round never inherits the last result.
		timerExpired = false;
		gameEnded = false;			

		BespokeControls.Instance.InitialiseFingers();
				
		// The intro object has to be active before Initialise and before PlayIntro in the start
		// sequence.
		GameIntroAnimation.Instance.gameObject.SetActive(true);
		GameIntroAnimation.Instance.Initialise();

		Debug.Log("GamePlayManager: PollCleanUpAndRestartGame() - D");

		CrawlerManager.Instance.SpawnCrawlers();				// spawn a new set of crawlers

		Vector3 randomStartPosition = RespawnPoints.Instance.RandomPlayerRespawnPoint();

		FirstPersonAnimationControl.Instance.Initialise();
		ThirdPersonAnimationControl.Instance.Initialise();

		Debug.Log("GamePlayManager: PollCleanUpAndRestartGame() - E");

		playerTransform.position = randomStartPosition;
		playerTransform.rotation = goFirstPersonCharacters[GameOptions.SelectedCharacter].transform.rotation;
		// Replaces the rotation set just above, so the player always faces 90 degrees around Y
		// after a restart.
		playerTransform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);		// @Hack

		Debug.Log("GamePlayManager: PollCleanUpAndRestartGame() - F");

		StartGame();
	}


	/// leave the game and return to the first scene
	public void ExitGame() {
		gameEnded = true;
		StopAllCoroutines();

		if (GameMain.Instance != null)
			GameMain.Instance.ResetGamePlayRequested();

		// Scene index 0 is the first scene in the build list.
		Application.LoadLevel(0);
	}


	/// a crawler has jumped onto the player's face
	public void OnCrawlerFaceHug() {
		_thirdPersonCharacter.SetActive(true);
		// Changing state makes PlayerUnderAttack true and IsInFirstPerson false.
		PlayerState = ePlayerState.ThirdPersonStrugglingWithCrawler;
		ThirdPersonAnimationControl.Instance.OnAttackedByCrawler();
		SwitchToThirdPersonCamera();
		FirstPersonAnimationControl.Instance.ResetFirstPersonAnimation();
	}

	/// the player got rid of the crawler
	public void OnKillCrawler() {
		// Setting FirstPerson before the camera switch clears PlayerUnderAttack.
		PlayerState = ePlayerState.FirstPerson;
		SwitchToMainCamera();
		_thirdPersonCharacter.SetActive(false);
	}

	public void DefeatedByGrabber() {
		// Ends PollGameStates; timerExpired stays false, so the end game page is shown.
		gameEnded = true;
		HudManager.Instance.StopDisplayRefresh();
	}


	public Vector3 GetPlayerPosition() {
		return playerTransform.position;
	}

	public Vector3 GetPlayerForward() {
		return playerTransform.forward;
	}

	public Vector3 GetPlayerUp() {
		return playerTransform.up;
	}


	// timer bonuses
	public void TimerCrawlerUpdate() {
		// The property adds its value, so each call adds 2 seconds.
		IncreaseGameTimer = CRAWLER_TIMER_SCORE;
	}

	public void TimerGrabberUpdate() {
		IncreaseGameTimer = GRABBER_TIMER_SCORE;
	}

	public void TimerExpired() {
		timerExpired = true;
		// Setting timerExpired first makes PollGameStates skip the end game page.
		gameEnded = true;
	}


	/// instantiate the player, the first person arms and the third person character for the selected character
	private void CreateChosenCharacter() {
		Vector3 startPosition = RespawnPoints.Instance.RandomPlayerRespawnPoint();

		// The spawn point is picked at random, so the start position differs each game.
		player = Instantiate(playerPrefab, startPosition, playerPrefab.transform.rotation) as GameObject;
		player.name = "Player";
		playerTransform = player.transform;

		// GameOptions.SelectedCharacter indexes both character arrays, so they need the same order
		// and length.
		arms = Instantiate(goFirstPersonCharacters[GameOptions.SelectedCharacter], startPosition, goFirstPersonCharacters[GameOptions.SelectedCharacter].transform.rotation) as GameObject;
		arms.name = "arms";
		armsParent = GameObject.Find("/Player/Main Camera/ArmsPosition");

		_thirdPersonCharacter = Instantiate(goThirdPersonCharacters[GameOptions.SelectedCharacter], Vector3.zero, goThirdPersonCharacters[GameOptions.SelectedCharacter].transform.rotation) as GameObject;
		// Parented to the player with a zero local position so it follows the player.
		_thirdPersonCharacter.transform.parent = playerTransform;
		_thirdPersonCharacter.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		// If the anchor is missing, only an error is logged and the weapon and animation scripts
		// stay off.
		if (armsParent != null) {
			arms.transform.parent = armsParent.transform;
			arms.transform.localPosition = armsDefaultLocalPosition;
			playerTransform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
			WeaponManager.Instance.Initialise();
			// Part two, the FPSController, waits until the intro is over so the player cannot move
			// during it.
			EnablePlayerRelatedScriptsPartOne();
		}
		else {
			Debug.LogError("armsParent at /Player/Main Camera/ArmsPosition could not be found");
		}
	}

	private void EnablePlayerRelatedScriptsPartOne() {
		FirstPersonAnimationControl firstPersonAnimationControl = playerTransform.GetComponent<FirstPersonAnimationControl>();
		firstPersonAnimationControl.enabled = true;
		ThirdPersonAnimationControl thirdPersonAnimationControl = playerTransform.GetComponent<ThirdPersonAnimationControl>();
		thirdPersonAnimationControl.enabled = true;
	}

	private void EnablePlayerRelatedScriptsPartTwo() {
		FPSController fpsController = playerTransform.GetComponent<FPSController>();
		fpsController.enabled = true;
	}


	private void FindCameras() {
		_mainCamera = GameObject.Find("/Player/Main Camera");
		if (_mainCamera == null)
			Debug.LogWarning("Could not find the Main Camera!");

		ThirdPersonCamera = GameObject.Find("/Player/3rdPersonCam");
		if (ThirdPersonCamera == null)
			Debug.LogWarning("Could not find the 3rdPersonCam Camera!");
	}

	private void EnablePlayerCameras(bool enable) {
		// Throws if either camera was missing in FindCameras, which only warned.
		_mainCamera.gameObject.SetActive(enable);
		ThirdPersonCamera.gameObject.SetActive(enable);
	}


	private void StartGame() {
		StartCoroutine("PollGameStartSequence");
	}

	/// plays the intro and then hands control over to the player
	private IEnumerator PollGameStartSequence() {
		// Resets time scale in case the last round ended with the game paused.
		Time.timeScale = 1.0f;

		Debug.Log("GamePlayManager: PollGameStartSequence() - A");

		ScoreManager.Instance.ResetCurrentScore();
		GameIntroAnimation.Instance.gameObject.SetActive(true);

		// Gives the intro object one frame to become active before PlayIntro.
		yield return null;

		Debug.Log("GamePlayManager: PollGameStartSequence() - B");

		MiniMapManager.Instance.gameObject.SetActive(true);
		GameIntroAnimation.Instance.PlayIntro();
		HudManager.Instance.Initialise();
		AudioController.Instance.InitialiseAudioSources();
		AudioController.Instance.InitialiseGameMusic();

		Debug.Log("GamePlayManager: PollGameStartSequence() - C");

		// Polls once a frame until the intro has finished.
		while (GameIntroAnimation.Instance.PlayIsFinished == false)
			yield return null;

		Debug.Log("GamePlayManager: PollGameStartSequence() - D");

		GameIntroAnimation.Instance.DisableIntroCamera();
		PauseManager.Instance.Initialise();
		EnablePlayerCameras(true);
		HudManager.Instance.EnableHudCamera(true);

		Debug.Log("GamePlayManager: PollGameStartSequence() - E");

		FirstPersonAnimationControl.Instance.Initialise();
		FirstPersonAnimationControl.Instance.StartPlayer();
		ThirdPersonAnimationControl.Instance.Initialise();
		ThirdPersonCamManager.Instance.Initialise();
		// Sets FirstPerson and the main camera before player control and polling start.
		AfterIntroStartGame();

		Debug.Log("GamePlayManager: PollGameStartSequence() - F");

		EnablePlayerRelatedScriptsPartTwo();
		// Starts PollGameStates, which resets gameEnded and timerExpired.
		StartPollingGame();

		Debug.Log("GamePlayManager: PollGameStartSequence() - G");

		HudManager.Instance.EnableTouchControls(true);
		MiniMapManager.Instance.StartMiniMapRefresh();
		PauseManager.Instance.ShowPauseButton(true);
		GrabberManager.Instance.StartGrabber();

		Debug.Log("GamePlayManager: PollGameStartSequence() - H");
	}

	private void AfterIntroStartGame() {
		SwitchToMainCamera();
		PlayerState = ePlayerState.FirstPerson;
	}


	private void StartPollingGame() {
		StartCoroutine("PollGameStates");
	}

	/// wait for the game to end, then show the end game page unless the timer ran out
	private IEnumerator PollGameStates() {
		// Resets the flags so an end set before this point does not finish the new round.
		gameEnded = false;
		timerExpired = false;

		Debug.Log("PollGameStates() called");

		while (gameEnded == false)
			yield return null;

		// A timed-out round skips this page here.
		if (timerExpired == false)
			PauseManager.Instance.DisplayEndGamePage(false);
	}


	private void SwitchToThirdPersonCamera() {
		ThirdPersonCamera.SetActive(true);
		_mainCamera.SetActive(false);
		ThirdPersonCamManager.Instance.SwitchToUnobscuredThirdPersonCamera();
		// The pause button is hidden during the struggle and shown again in SwitchToMainCamera.
		PauseManager.Instance.ShowPauseButton(false);
		BespokeControls.Instance.InitialiseFingers();
	}

	private void SwitchToMainCamera() {
		PauseManager.Instance.ShowPauseButton(true);
		_mainCamera.SetActive(true);
		ThirdPersonCamera.SetActive(false);
	}
}
