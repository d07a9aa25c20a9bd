/*
 * Signs the local user in to Game Center through Unity's Social API and reports the last game's
 * score to a single leaderboard. Each login attempt bumps a try counter, and the authentication
 * callback sets the logged-in flag, loads the leaderboard's scores and then calls GameMain's
 * IfRequiredUploadScore. Reporting a score first marks it pending, and that pending state is also
 * saved through GameDataManager. Only a successful report callback clears it, so a skipped or
 * failed report leaves it pending. A flag keeps a second leaderboard refresh from starting while
 * one is still outstanding.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;


/* ---------------------------------------------------------------
 * GameCentre login and leaderboard score handling.
 * ---------------------------------------------------------------*/
public class GameCenterManager : MonoBehaviour {

	/// <summary>
	/// Compared against gGameCenterLoginTries by the menu's High Scores button, not by this class.
	/// </summary>
	public const int MAX_LOGIN_ATTEMPTS = 2;

    /// <summary>
    /// Null until the first instance runs Awake.
    /// </summary>
    public static GameCenterManager Instance
    {
      get
      {
				return instance;
      }
    }
   
		private static GameCenterManager instance;
   
    // Are we logged in
    public	bool				gUserLoggedIn;

	public	ILeaderboard 		leaderboard;
	public	bool 				ScoreNeedsUploading {
									get {
										return scoreNeedsUploading;
									}
									set {
										scoreNeedsUploading = value;
	
										// save scoreNeedsUploading to PlayerPrefs in case the app crashes before the score is reported
										GameDataManager.Instance.SaveData(GameDataManager.PrefsDataType.ScoreUploadedState, value);
									}
								}

	private string strLeaderboardID = "bge_grabbers_hiscores";

	private bool scoreNeedsUploading;
   
	// Try login to game center counter
	public	int 				gGameCenterLoginTries;

	private bool				refreshedCurrentLeaderboard;
	private bool				refreshedCurrentScore;
   
    // Assign ourself 
    void				Awake() {
		// The first instance is kept across scene loads, and any later copy destroys its whole
		// GameObject.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(this);
		} else {
			Destroy(gameObject);
		}
	}

	void Start () {
		gGameCenterLoginTries = 0;
	}

    // Try the login
	public void			GameCenterLogin() {
		// The count goes up before the result is known, so with a limit of 2 the menu stops
		// logging in after two failures.
		gGameCenterLoginTries ++;
		Social.localUser.Authenticate(ProcessLoginAuthentication);
	}

	/// <summary>
	/// On success the retry count goes back to zero; a failure keeps the try GameCenterLogin counted.
	/// </summary>
	private void 		ProcessLoginAuthentication (bool success) {
		if (success) {
			Debug.Log ("GameCenterManager.cs: ProcessLoginAuthentication() fn - Authenticated, checking achievements");
	
			InitialiseAllLeaderboards();
	
			Debug.Log ("GameCenterManager.cs: ProcessLoginAuthentication() fn - Authentication successful");
			
			string userInfo = "Username: " + Social.localUser.userName +  "\nUser ID: " + Social.localUser.id + "\nIsUnderage: " + Social.localUser.underage;
			Debug.Log (userInfo);
			gGameCenterLoginTries = 0;
			gUserLoggedIn = true;
			if (GameMain.Instance != null)
				GameMain.Instance.IfRequiredUploadScore();
		} else {
			Debug.Log ("GameCenterManager.cs: ProcessLoginAuthentication() fn - Failed to authenticate");
		
			gUserLoggedIn = false;
		}
	}

	// Load leaderboard data
	public void InitialiseAllLeaderboards() {
		InitialiseLeaderboard(strLeaderboardID, leaderboard);
		RefreshLeaderboard();
	}

	/// <summary>
	/// Each call replaces the leaderboard field with a new object before its scores load.
	/// </summary>
	private void InitialiseLeaderboard(string leaderboardID, ILeaderboard lbName) {
		leaderboard = Social.CreateLeaderboard();
		leaderboard.id = leaderboardID;
		// The scores arrive asynchronously, and CallbackPopulateLeaderboard only logs them.
		leaderboard.LoadScores(result => CallbackPopulateLeaderboard(result, leaderboard));
	}


	private void CallbackPopulateLeaderboard (bool result, ILeaderboard lbName) {
		Debug.Log("GameCenterManager.cs: CallbackPopulateLeaderboard() fn - Received lbName is " + lbName.id + " number of scores is " + lbName.scores.Length);
		foreach(IScore scoreItem in lbName.scores) {
			Debug.Log("CallbackPopulateLeaderboard() fn: lbName is " + lbName + ", score is " + scoreItem);
		}
	}

	public void RefreshLeaderboard() {
		// The flag is true from the coroutine's start until CallbackRefreshLeaderboard runs, so
		// calls made in between start nothing.
		if (!refreshedCurrentLeaderboard) {
			StartCoroutine(PollRefreshLeaderboard());
		} else {
		}
	}

	IEnumerator				PollRefreshLeaderboard () {
		Debug.Log("GameCenterManager.cs: PollRefreshLeaderboard() fn called ");
		refreshedCurrentLeaderboard = true;
		// Waits one frame before requesting scores.
		yield return null;

		Debug.Log("GameCenterManager.cs: PollRefreshLeaderboard() fn called - strLeaderboardID is " + strLeaderboardID);
		Social.LoadScores(strLeaderboardID, CallbackRefreshLeaderboard);
	}

	private void 			CallbackRefreshLeaderboard (IScore[] scores) {
		// Clearing the guard lets the next RefreshLeaderboard call poll again.
		refreshedCurrentLeaderboard = false;
		Debug.Log("CallbackRefreshLeaderboard() fn: scores are " + scores);
	}

	public void				ReportLastGameScore() {
		int valueToUpload = GameDataManager.Instance.LastScore;
		// The score is set pending before the login check, so when the user is logged out it stays
		// pending.
		ScoreNeedsUploading = true; // this is reset in the callback
		Debug.Log("GameCenterManager.cs: ReportLastGameScore() fn - valueToUpload is " + valueToUpload);

		// check if we're logged in to game center
		if (gUserLoggedIn) {
			Debug.Log("GameCenterManager.cs: ReportLastGameScore() fn - Reporting score " + valueToUpload + " on leaderboard " + strLeaderboardID);
			Social.ReportScore(valueToUpload, strLeaderboardID, CallbackReportScore);
		} else {
			Debug.Log("GameCenterManager.cs: ReportLastGameScore() fn - User not logged in ");
		}
	}

	void CallbackReportScore(bool success) {
		if(success) {
			// Only a successful report clears the pending flag. A failure leaves it set.
			ScoreNeedsUploading = false;
			Debug.Log("GameCenterManager.cs: CallbackReportScore() fn - Reported score successfully");
		} else {
			Debug.Log("GameCenterManager.cs: CallbackReportScore() fn - Failed to report score");
		}
	}

	public void ShowLeaderboardUI() {
		Social.ShowLeaderboardUI();
	}
}
