/*
 * Drives the menu scene and the hand-off into gameplay from a single persistent instance. Awake
 * creates the fade screen. Start runs DisplayManager's orientation check, picks the quality level
 * from the Android version, then finds the menu music and both menu cameras. PlayGame starts a
 * coroutine that fades out screen and music, hides the menu cameras, shows a loading screen and
 * loads one of two levels by quality. A separate coroutine asks GameCenterManager to report the
 * last score every five seconds while the user is logged in and an upload is pending.
 */
using UnityEngine;
using System.Collections;

public class GameMain : MonoBehaviour 
{
	///////////// Public Member Variables //////////////

	public GameObject fadeScreenPrefab;
	public GameObject loadingScreenPrefab;
	
	///////////// Private Member Variables //////////////

	private static GameMain instance = null;

	private FadeInOutScreen menuFadeScreen;
	private GameObject 		fadeScreenGO;
	private GameObject 		loadScreenGO;

	private AudioFadeInOut menuMusic;
	private GameObject goMenuCamera;				// left as gameobject for fog effects
	private GameObject goMenuCamera3D;
	private Camera	   menuCamera;
	private Camera	   menuCamera3D;
	
	private GameObject tempGO;
	
	/// <summary>
	/// Blocks repeat PlayGame calls until Initialise or ResetGamePlayRequested clears it.
	/// </summary>
	private bool gamePlayRequested;
	/// <summary>
	/// True while PollGameCenter is looping, so IfRequiredUploadScore stops the running copy before
	/// starting a new one.
	/// </summary>
	private bool pollGameCenterRunning;
	
	
	///////////// Public Properties //////////////
	public static GameMain Instance
	{
		get { return instance; }
	}
	
	public Camera MenuCamera
	{
		// Throws until InitialiseMenuCamera has found the camera object.
		get { return goMenuCamera.camera; }
	}
	
	public Camera MenuCamera3D
	{
		get { return goMenuCamera3D.camera; }
	}

	///////////// Public Properties //////////////

	///////////// Public methods /////////////

	public void Initialise()
	{
		gamePlayRequested = false;
		
		// The leading slash makes Find match only a root-level object, which must exist or
		// GetComponent throws.
		tempGO = GameObject.Find ("/MenuMusic");
		menuMusic = tempGO.GetComponent<AudioFadeInOut>();
		
		// Awake normally creates the fade screen already, and this check stops repeated Initialise
		// calls from adding a second one.
		if (fadeScreenGO == null)
		{
			fadeScreenGO = Instantiate (fadeScreenPrefab, new Vector3(0, 0, 1.0f), fadeScreenPrefab.transform.rotation) as GameObject;
			menuFadeScreen = fadeScreenGO.GetComponent<FadeInOutScreen>();
		}
		
		InitialiseMenuCamera();	
	}
	
	public void ResetGamePlayRequested()
	{
		gamePlayRequested = false;		
	}
	
	///////////// Public methods /////////////
	
	public bool IsHighEndDevice
	{
		get;
		set;
	}


	///////////// Private Member Methods //////////////
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
			
			if (fadeScreenGO == null)
			{
				fadeScreenGO = Instantiate (fadeScreenPrefab, new Vector3(0, 0, 1.0f), fadeScreenPrefab.transform.rotation) as GameObject;
				menuFadeScreen = fadeScreenGO.GetComponent<FadeInOutScreen>();
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start () 
	{
		DisplayManager.Instance.CheckDeviceDisplayOrientation();
		
		// The quality choice is made, and MenuManager refreshed, before Initialise sets up the
		// menu.
		CheckAndroidOSVersion();
		Initialise();
	}
	
	public void InitialiseMenuCamera()
	{
		goMenuCamera = GameObject.Find ("/MenuCamera");
		goMenuCamera.SetActive (true);
		
		goMenuCamera3D = GameObject.Find ("/MenuCamera3D");
		goMenuCamera3D.SetActive (true);
		
		menuCamera = goMenuCamera.GetComponent<Camera>();
		menuCamera.enabled = true;
	
		menuCamera3D = goMenuCamera3D.GetComponent<Camera>();
		menuCamera3D.enabled = true;
	}
	
	public void DestroyLoadingScreen()
	{
		if (loadScreenGO != null)
		{
			Debug.Log ("GameMain: DestroyLoadingScreen() called");
			Destroy (loadScreenGO);
		}
	}
	///////////// Private Member Methods //////////////
	
	void CheckGenuine()
	{
		if (Application.genuineCheckAvailable && (false == Application.genuine))
		{
			Application.Quit();
		}
	}
	
	void CheckAndroidOSVersion()
	{
		Debug.Log ("GameMain: CheckAndroidOSVersion() - SystemInfo.operatingSystem is " + SystemInfo.operatingSystem);
		string operatingSys = SystemInfo.operatingSystem;
		// Android 1.x and 2.x select low quality, and any other string, including non-Android
		// systems, selects high; for example, "Android OS 2.3.6" gives low. The setter saves the
		// choice, replacing whatever was stored before.
		if (operatingSys.Contains("Android OS 1.") 
			|| operatingSys.Contains("Android OS 2."))
		{
				GameDataManager.Instance.QualitySettingHigh = false;
				IsHighEndDevice = false;
		}
		else
		{
				GameDataManager.Instance.QualitySettingHigh = true;
				IsHighEndDevice = true;
		}
		
		MenuManager.Instance.RefreshQualitySetting();
		Debug.Log ("GameMain: CheckAndroidOSVersion() fn: GameDataManager.Instance.QualitySettingHigh is " + GameDataManager.Instance.QualitySettingHigh);
	}
	
	void CheckDeviceCapability()
	{
		IsHighEndDevice = false;
	}
	
	/// <summary>
	/// Plays the game by loading the game play...
	/// </summary>
	public void PlayGame() 
	{
		// Ignores further requests while a load is already underway.
		if (gamePlayRequested)
			return;
		
		gamePlayRequested = true;
			
		menuFadeScreen.FadeOut();
		ScoreManager.Instance.CurrentHighestSessionScore = 0;
		// Score polling is stopped while the level loads.
		StopCoroutine("PollGameCenter");
		StartCoroutine("PollPlayGame");
	}
	
	//******************* COROUTINES *******************
	
	IEnumerator PollPlayGame()
	{
		// Without a menu camera, the music fade, fade wait and loading screen are skipped and the
		// level loads straight away.
		if (goMenuCamera != null)
		{
			if (GameOptions.MusicOn)
			{
				menuMusic.FadeOut();
			}
				
			// Waits frame by frame until the fade-out finishes before hiding the cameras.
			while (menuFadeScreen.FadeOutIsPlaying == true)
			{
				yield return null;
			}
		
			goMenuCamera.SetActive(false);
			goMenuCamera3D.SetActive (false);
			loadScreenGO = Instantiate (loadingScreenPrefab, loadingScreenPrefab.transform.position, loadingScreenPrefab.transform.rotation) as GameObject;	
		}
		
		if (GameDataManager.Instance.QualitySettingHigh)
			Application.LoadLevel ("Level5G");
		else
			Application.LoadLevel ("Level4G");
	}

	public void IfRequiredUploadScore()
	{	
		if (pollGameCenterRunning)
		{
			StopCoroutine("PollGameCenter");
		}
		
		StartCoroutine("PollGameCenter");
	}
	
	IEnumerator PollGameCenter()
	{
		pollGameCenterRunning = true;
		
		Debug.Log ("GameMain: PollGameCenter() called ");
		
		// not processing local scores - for that we have the separate poll/loop in game manager (for game scene)
		while (GameCenterManager.Instance.gUserLoggedIn && GameCenterManager.Instance.ScoreNeedsUploading)
		{
			// Repeats every five seconds, and the loop ends once the user is logged out or the
			// upload flag clears.
			GameCenterManager.Instance.ReportLastGameScore();
			yield return new WaitForSeconds(5.0f);
		}
		
		pollGameCenterRunning = false;
	}
	
	//******************* COROUTINES *******************	
}
