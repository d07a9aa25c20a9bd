/*
 * Runs the in-game pause menu and the end-of-game screen. PauseGame freezes time with timeScale 0,
 * shows a translucent fade sprite, turns off touch controls and starts a selection coroutine. That
 * coroutine casts each touch through the HUD camera against the button layer and acts on the tag
 * of the button hit. PauseOrResume toggles between paused and running. DisplayEndGamePage fills in
 * the score and message, then pauses, and PauseGame picks the end-of-game loop when
 * GamePlayManager reports EndOfGame. waitingForSelection keeps a selection loop running and stops
 * a second pause loop from starting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PauseManager : MonoBehaviour
{
	#region Member Variables


	#region components
	public GameObject pauseButtonHUDGroup;
	public BoxCollider buttonPause;

	public MeshRenderer gfxPauseButton;


	public MeshRenderer rendererFadeScreen;
	public GameObject pauseOptionHUDGroup;
	public TextMesh textInvertCamera;
	public TextMesh textMusicOnOff;
	public AudioSource musicSource; //music is turned off and on via mute

	public GameObject gameStatsGroup;
	public GameObject endOfGameGroup;
	public TextMesh endMessage;
	public TextMesh endScore;


	private RaycastHit hit;
	private Ray ray;
	#endregion

	public bool gGamePlayPaused = false;
	private bool waitingForSelection = false;

	private PackedSprite scriptPSFadeScreen;


	/// <summary>
	/// Read from realtimeSinceStartup because it keeps advancing while timeScale is 0.
	/// </summary>
	public float startOfPauseRealTimeSinceStartup;
	/// <summary>
	/// Length of the last pause in real seconds. For example, pausing at 100.0 and resuming at
	/// 112.5 gives 12.5.
	/// </summary>
	public float deltaPauseTime;

	#region static varibles
	private const int SPRITE_BUTTON_PAUSE = 0;
	private const int SPRITE_BUTTON_RESUME = 1;

	/// <summary>
	/// Only colliders on the button layer are hit by the menu raycasts, so menu buttons must sit on
	/// that layer.
	/// </summary>
	private int buttonLayerMask = 1 << Globals.LAYER_BUTTON;
	/// <summary>
	/// Maximum ray length from the HUD camera, so buttons farther than 10 units away are not hit.
	/// </summary>
	private int RAYCAST_DEPTH = 10;

	/// <summary>
	/// Black at half alpha, used to dim the game behind the menus.
	/// </summary>
	private Color pauseFadeOutScreenColor = new Color(0.0f , 0.0f , 0.0f , 0.5f);
	
	private string strOutOfTime = "Your time ran out!";
	private string strOverrun = "The pub was overrun!";
	#endregion
	#endregion
	#region Properties

	// PUBLIC ACCESS TO MEMBER VARIABLES
	private static PauseManager instance;
	public static PauseManager Instance
	{
		get {return instance;}
	}

	#endregion
	#region Unity Methods

	void Awake () 
	{ 	
		instance = this;
		
	}

	void Start ()
	{
		instance = this;

		AudioListener.volume = 1.0f;

		if(musicSource == null)
		{
			// Used only when no source was assigned in the Inspector, and it looks up a root-level
			// object by that name.
			GameObject gameMusic = GameObject.Find("/GameMusic");
			musicSource = gameMusic.GetComponent<AudioSource>();
		}
		// Music starts stopped here, and muted only when MusicOn is off.
		musicSource.audio.mute = !GameOptions.MusicOn;
		musicSource.Stop();
		// The option value is divided by 10, so a setting of 7 gives a volume of 0.7.
		musicSource.volume = GameOptions.MusicVolume / 10.0f;

		if(GameOptions.MusicOn)
		{
			textMusicOnOff.text = "on";
		}
		else
		{
			textMusicOnOff.text = "off";
		}

		if(GameOptions.CameraInverted)
		{
			textInvertCamera.text = "on";
		}
		else
		{
			textInvertCamera.text = "off";
		}

		scriptPSFadeScreen = rendererFadeScreen.gameObject.GetComponent<PackedSprite>();
		scriptPSFadeScreen.SetColor(pauseFadeOutScreenColor);

		Initialise();
		
	}

	#endregion
	#region PauseManager Methods
	/// <summary>
	/// Returns the HUD to its unpaused state: the pause button graphic is enabled but its group is
	/// hidden, both menus are hidden and the stats are shown.
	/// </summary>
	public void Initialise()
	{
		gfxPauseButton.enabled = true;
		buttonPause.enabled = true;

		gGamePlayPaused = false;
		waitingForSelection = false;

		rendererFadeScreen.enabled = false;
		
		endOfGameGroup.SetActive(false);
		pauseButtonHUDGroup.SetActive(false);
		pauseOptionHUDGroup.SetActive(false);
		
		gameStatsGroup.SetActive(true);
	}
	//shows the pause button only
	public void ShowPauseButton(bool enable)
	{
		pauseButtonHUDGroup.SetActive(enable);
	}

	//show the other (hidden) menu pause options
	private void ShowPauseMenuOptions(bool enable)
	{
		pauseOptionHUDGroup.SetActive(enable);
	}
	
	/// <summary>
	/// Restores normal time before restart or exit runs, so the next game does not start frozen.
	/// </summary>
	private void ExitMenuPause()
	{
		Time.timeScale = 1.0f;
		waitingForSelection = false;
		ShowPauseButton(false);
		ShowPauseMenuOptions(false);
		rendererFadeScreen.enabled = false;
		gGamePlayPaused = false;


	}
	public void PauseOrResume()
	{
		// The flag is flipped first, so the branch below acts on the new state.
		gGamePlayPaused = !gGamePlayPaused;

		if(gGamePlayPaused)
		{	
			PauseGame();
			ShowPauseMenuOptions(true);
		}
		else
		{
			ShowPauseMenuOptions(false);
			rendererFadeScreen.enabled = false;

			// Recorded before timeScale is restored, so the measured span covers the whole pause.
			deltaPauseTime = Time.realtimeSinceStartup - startOfPauseRealTimeSinceStartup;

			Time.timeScale = 1.0f;
			AudioListener.volume = 1.0f;
			HudManager.Instance.EnableTouchControls(true);
			ShowPauseButton(true);
			// Stopping by name works only because PauseGame started this coroutine by name.
			StopCoroutine("WaitForPauseMenuSelection");

			waitingForSelection = false;
		}
	}

	public void DisplayEndGamePage(bool outOfTime)
	{
		MiniMapManager.Instance.OnDisable();
		ShowPauseMenuOptions(false);
		ShowPauseButton(false);
		gameStatsGroup.SetActive(false);
		endOfGameGroup.SetActive(true);
		// Padded to six digits, so a score of 1234 shows as "001234".
		endScore.text = ScoreManager.Instance.CurrentScore.ToString("000000");
		endMessage.text = outOfTime ? strOutOfTime : strOverrun;
		// GamePlayManager.EndOfGame must already be true here for PauseGame to start the
		// end-of-game loop instead of the pause menu.
		PauseGame();

	}
	
	private void PauseGame()
	{
		// The selection coroutines yield null, which waits for frames and not scaled time, so they
		// keep running at timeScale 0.
		Time.timeScale = 0.0f;
		startOfPauseRealTimeSinceStartup =  Time.realtimeSinceStartup;
		rendererFadeScreen.enabled = true;
		scriptPSFadeScreen.SetColor(pauseFadeOutScreenColor);

		ShowPauseButton(false);
		HudManager.Instance.EnableTouchControls(false);
		if(GamePlayManager.Instance.EndOfGame)
		{
			StopCoroutine("WaitForPauseMenuSelection");
			StartCoroutine("WaitForEndOfGameSelection");
		}
		else
		{
			// Without this check, pausing again while a menu loop runs would start a second loop
			// reading the same touches.
			if(!waitingForSelection)
			{				
				StartCoroutine("WaitForPauseMenuSelection");
			}
		}
	}
	
	/// <summary>
	/// A button acts when a touch ends over it. Each active touch is cast separately. The Back
	/// button runs PauseOrResume, which clears waitingForSelection, so the loop ends at its next
	/// check.
	/// </summary>
	IEnumerator WaitForPauseMenuSelection()
	{
		waitingForSelection = true;
		while(waitingForSelection)
		{


			if (Input.touchCount > 0)
			{
				foreach (Touch touch in Input.touches)
				{
					ray = HudManager.Instance.HudCamera.ScreenPointToRay(touch.position);
					
					if(Physics.Raycast(ray, out hit, RAYCAST_DEPTH,  buttonLayerMask))
					{

						if (touch.phase == TouchPhase.Ended)
						{
							Debug.Log("MenuPause: tag hit is " + hit.transform.tag);

							if(hit.transform.tag == "ButtonBack")
							{
								PauseOrResume();
							}
							else if(hit.transform.tag == "ButtonMusic")
							{
								GameOptions.ToggleMusic();
								if(GameOptions.MusicOn)
								{
									textMusicOnOff.text = "on";
									musicSource.mute = false;
									musicSource.Play();

								}
								else
								{
									textMusicOnOff.text = "off";
									musicSource.mute = true;
									musicSource.Stop();
								}
							}
							else if(hit.transform.tag == "ButtonInvertCamera")
							{
								GameOptions.ToggleInvertCamera();
								// The new inversion setting is passed to FPSController as well as
								// stored in GameOptions.
								FPSController.CameraInvertedChanged = GameOptions.CameraInverted;

								if(GameOptions.CameraInverted)
								{
									textInvertCamera.text = "on";
								}
								else
								{
									textInvertCamera.text = "off";	
								}
							}
							else if(hit.transform.tag == "ButtonRestart")
							{
								ExitMenuPause();
								GamePlayManager.Instance.CleanUpAndRestartGame();

							}
							else if(hit.transform.tag == "ButtonExit")
							{
								ExitMenuPause();
								GameDataManager.Instance.SaveData(GameDataManager.PrefsDataType.GameOptionSettings);
								GamePlayManager.Instance.ExitGame();
							}
							
						}
					}
				}
			}
			yield return null;
		}
	}
	/// <summary>
	/// An action needs a press and a release by the same finger. fingerID records only the finger,
	/// not the button, so a press that begins on Restart and ends over Exit runs the Exit branch.
	/// fingerID starts at -1 so a release without a recorded press is ignored.
	/// </summary>
	IEnumerator WaitForEndOfGameSelection()
	{
		waitingForSelection = true;
		ShowPauseButton(false);
		int fingerID = -1;
		while(waitingForSelection)
		{	
			if (Input.touchCount > 0)
			{
				
				foreach (Touch touch in Input.touches)
				{
					
					ray = HudManager.Instance.HudCamera.ScreenPointToRay(touch.position);
					
					
					if(Physics.Raycast(ray, out hit, RAYCAST_DEPTH ,buttonLayerMask))
					{
						if (touch.phase == TouchPhase.Began)
						{
							Debug.Log("MenuPause: WaitForEndOfGameSelection() TouchPhase.Began tag hit is " + hit.transform.tag);
							
							if(hit.transform.tag == "ButtonRestart")
							{

								fingerID = touch.fingerId;
							}
							else if(hit.transform.tag == "ButtonExit")
							{

								fingerID = touch.fingerId;
							}
						}
						if (touch.phase == TouchPhase.Ended)
						{
							Debug.Log("MenuPause: WaitForEndOfGameSelection() TouchPhase.Ended tag hit is " + hit.transform.tag);
							
							
							if(fingerID == touch.fingerId && hit.transform.tag == "ButtonRestart")
							{
								ExitMenuPause();
								//store current session values (mini chapter)
								ScoreManager.Instance.CheckAgainstSession();
								ScoreManager.Instance.AddCurrentScore();
								GamePlayManager.Instance.CleanUpAndRestartGame();
								
							}
							else if(fingerID == touch.fingerId && hit.transform.tag == "ButtonExit")
							{
								// The score is added before exiting, and option settings are saved
								// only when a GameDataManager exists.
								ScoreManager.Instance.AddCurrentScore();
								if(GameDataManager.Instance!= null)
								{
									GameDataManager.Instance.SaveData(GameDataManager.PrefsDataType.GameOptionSettings);
								}						
								ExitMenuPause();
								GamePlayManager.Instance.ExitGame();
								
							}
						}
					}
				}
			}
			yield return null;
		}
	}

	#endregion
}
