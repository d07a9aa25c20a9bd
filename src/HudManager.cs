/*
 * Drives the in-game HUD through a singleton holding score and timer text, touch controls and
 * flash effects. Start caches the score and gameplay managers, so Initialise and both refresh
 * loops depend on Start having run first. EnableHudCamera sets the camera state and starts two
 * coroutines: one redraws the score every second, and the other counts the round down and, at
 * zero, ends the game through the gameplay and pause managers. StopAllCoroutines in Initialise,
 * StopDisplayRefresh and OnDisable halts both loops.
 */
using UnityEngine;
using System.Collections;

public class HudManager : MonoBehaviour {

	public static HudManager Instance {get; private set;}
	
	const string strCountDownAnimation = "countdown_animation";
	const float SCORE_REFRESH_PERIOD = 1.0f;
	const float TIME_REFRESH_PERIOD = 0.3f;

	/// <summary>
	/// Returns the Camera on this object through the component's built-in camera shortcut.
	/// </summary>
	public Camera HudCamera {get {return camera;}}
	
	public TextMesh tmScore;
	public TextMesh tmTime;
	public GameObject gameStartCounterHUDGroup;
	public GameObject goTouchControls;
	
	public StruggleFlash scriptHitFlash;
	public StruggleFlash scriptStruggleFlash;
	
	
	ScoreManager scoreManager;
	GamePlayManager gamePlayManager;
	
	#region Initialisation
	public void Initialise()
	{
		StopAllCoroutines();
		camera.enabled = false;
		
		// The "000000" format pads to six digits, so a score of 42 shows as "Score 000042".
		tmScore.text = ("Score " + scoreManager.CurrentScore.ToString("000000"));
		// Format arguments 1, 0, 0 give "1:00.0", the display shown before a round starts.
		tmTime.text = string.Format("{0:0}:{1:00}.{2:0}", 1, 0, 0);
	}

	public void EnableHudCamera(bool enable)
	{
		camera.enabled = enable;

		StartCoroutine("RefreshScoreDisplay");		
		StartCoroutine("RefreshTimerDisplay");
	}

	public void DisableAllHUD()
	{
		Debug.Log("DisableAllHUD() fn called");
		EnableTouchControls(false);
	}
	
	public void EnableTouchControls(bool enable)
	{
		goTouchControls.SetActive(enable);
	}

	#endregion Initialisation
	
	public void DisplayHitFlash()
	{
		scriptHitFlash.enabled = true;
	}

	public void StopDisplayRefresh()
	{
		StopAllCoroutines();
	}

	void Awake()
	{
		if (Instance == null)
			Instance = this;
		else{
			// Destroy takes effect at the end of the frame, so the rest of Awake still runs on a
			// duplicate.
			Destroy(gameObject);
		}

		DisableAllHUD();
	}
	
	void Start()
	{
		scoreManager = ScoreManager.Instance;
		gamePlayManager = GamePlayManager.Instance;

		tmScore.text = ("Score " + scoreManager.CurrentScore.ToString("000000"));
		tmTime.text = string.Format("{0:0}:{1:00}.{2:0}", 1, 0, 0);
		camera.enabled = false;
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	IEnumerator RefreshScoreDisplay()
	{
		while(true)
		{
			tmScore.text = ("Score " + scoreManager.CurrentScore.ToString("000000"));
			yield return new WaitForSeconds(SCORE_REFRESH_PERIOD);
		}
	}
	
	/// <summary>
	/// Sets the game timer to one round's length from now and redraws the remaining time every 0.3
	/// seconds until it reaches zero.
	/// </summary>
	IEnumerator RefreshTimerDisplay()
	{
		bool timerExpired = false;

		// Stores an absolute end time, so each pass finds the remaining time as that end time
		// minus Time.time.
		gamePlayManager.SetGameTimer = Time.time + GamePlayManager.GAME_TIMER;
		while(!timerExpired)
		{
			float gameTime = gamePlayManager.ReadGameTimer - Time.time;
			if(gameTime > 0f)
			{
				// With 75.46 seconds left: 75.46/60 gives 1, 75.46%60 gives 15, and (75.46%1)*10 =
				// 4.6 gives 4, so the display reads "1:15.4".
				tmTime.text = string.Format("{0:0}:{1:00}.{2:0}", ((int)(gameTime/60)), (int)(gameTime % 60), (int)((gameTime % 1)*10));
			}
			else
			{
				tmTime.text = string.Format("{0:0}:{1:00}.{2:0}", 0, 0, 0);
				timerExpired = true;
				// Breaking here skips the final wait, so the end-game steps run on the same frame
				// that zero is reached.
				break;
			}
			yield return new WaitForSeconds(TIME_REFRESH_PERIOD);

			
		}
		
		// Stopping the coroutine early means this is never reached; the gameplay manager is told
		// first, then the end page is shown.
		if(timerExpired)
		{
			gamePlayManager.TimerExpired();
			PauseManager.Instance.DisplayEndGamePage(true);
		}

	}
}
