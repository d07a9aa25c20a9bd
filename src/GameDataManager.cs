/*
 * Persists the game's scores, option settings, quality choice and version bookkeeping in
 * PlayerPrefs, and keeps one surviving instance across scene loads. On Start it branches on a
 * marker key. A returning install repairs the version keys, then pulls scores into ScoreManager,
 * options into the static GameOptions properties and the stored upload flag into
 * GameCenterManager. A first run builds defaults, saves them and only then writes the marker.
 * ReadData and the SaveData overloads are the public entry points, each dispatching on
 * PrefsDataType to a private reader or writer.
 */
using UnityEngine;
using System.Text;

public class GameDataManager : MonoBehaviour 
{
	public enum PrefsDataType
	{
		Score = 0,
		ScoreUploadedState = 1,
		LastScore = 2,
		GameOptionSettings,
		Quality
	}
	
	// single instance of this class exists across the game
	private static GameDataManager instance = null;
	/// <summary>
	/// Assigned in Awake, so it stays null until the first GameDataManager has awoken.
	/// </summary>
	public static GameDataManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Each constant is a PlayerPrefs key, so changing one makes existing installs lose the value
	/// stored under the old key.
	/// </summary>
	private const string strPLAYERPREF_CompanyName = "_BGEN_";
	private const string strPLAYERPREF_Copyright = "_BGEC_";
	private const string strPLAYERPREF_GameVersion = "_BGEGV_";
	private const string strPLAYERPREF_PreviousGameVersion = "_BGEPGV_";
	private const string strPLAYERPREF_OriginalGameVersion = "_BGEOGV_";
	
	// to determine whether RhinoBash has been run before 
	private const string strPLAYERPREF_NOT_1ST_TIME = "_BGE_N1";
	// for game options
	private const string strPLAYERPREF_MUSIC_VOLUME = "_GOMV_";
	private const string strPLAYERPREF_MUSIC_ON = "_GOMO_";
	private const string strPLAYERPREF_SOUND_VOLUME = "_GOSV_";
	private const string strPLAYERPREF_CAMERA_INVERTED = "_GOCI_";
	// for the scores	
	private const string strPLAYERPREF_SCORE = "_RBSC_";
	private const string strPLAYERPREF_SCORE_UPLOADED = "_RBSU_";
	private const string strPLAYERPREF_LAST_SCORE = "_RBLS_";
	
	private const string strPLAYERPREF_QUALITY ="_QULX_";

	private string gPreviousGameVersionStr;
	private string gGameVersionStr;
	private string gCompanyName;
	private string gCopyrightMsg;
	private string gBuildVersion;
	
	/// <summary>
	/// Holds the flag read by ReadScoreUploadedState. Start forwards it to GameCenterManager and
	/// uses it to decide whether LastScore is loaded.
	/// </summary>
	private bool scoreUploadedState;

	/// <summary>
	/// Defaults to high until ReadQualitySetting or the property setter replaces it.
	/// </summary>
	private bool qualityHigh = true;


	///////////// Properties //////////////
	public bool QualitySettingHigh
	{
		get
		{
			return qualityHigh;	
		}
		
		// Assigning the property saves it to PlayerPrefs at once, so callers such as GameMain's OS
		// check need no separate SaveData call.
		set
		{
			qualityHigh = value;
			SaveQualitySetting();
		}
	}

		///////////// Properties //////////////

	///////////// Public methods /////////////

	void Awake()
	{
		// The first instance keeps itself alive across scene loads, and any later copy destroys
		// its whole GameObject.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Start () 
	{
		// Becomes true when the stored current version is missing, empty or anything other than
		// "v1.0", which triggers rewriting both version keys below.
		bool	updateVersions = false;
		// initialise player prefs...
		if (PlayerPrefs.HasKey(strPLAYERPREF_NOT_1ST_TIME))
		{
			Debug.Log ("GameDataManager.cs: Start fn: not 1st time...");
			
			// The original-version key is created here only when neither it nor a previous-version
			// key exists.
			if (!PlayerPrefs.HasKey(strPLAYERPREF_OriginalGameVersion))
			{
				if (PlayerPrefs.HasKey (strPLAYERPREF_PreviousGameVersion))
				{
					// Need to convert from previous verision 
					gPreviousGameVersionStr = PlayerPrefs.GetString (strPLAYERPREF_PreviousGameVersion, string.Empty);
				}
				else
				{
					PlayerPrefs.SetString(strPLAYERPREF_OriginalGameVersion, "v1.0");
				}				
			}
			
			Debug.Log ("GameDataManager.cs: Retrieving previous version...");
			// Resolves the previous version. A present but empty key falls back to the stored
			// current version, then to "v1.0", which is written. An absent key becomes "v1.0" and
			// is written.
			if (PlayerPrefs.HasKey (strPLAYERPREF_PreviousGameVersion))
			{
				gPreviousGameVersionStr = PlayerPrefs.GetString (strPLAYERPREF_PreviousGameVersion, string.Empty);
				if (string.IsNullOrEmpty(gPreviousGameVersionStr))
	       		{
					if (PlayerPrefs.HasKey (strPLAYERPREF_GameVersion))
					{
						gPreviousGameVersionStr = PlayerPrefs.GetString (strPLAYERPREF_GameVersion, string.Empty);
					}
					if (string.IsNullOrEmpty (gPreviousGameVersionStr))
	       			{
						gPreviousGameVersionStr = "v1.0";
						PlayerPrefs.SetString(strPLAYERPREF_PreviousGameVersion, gPreviousGameVersionStr);
					}
				}
			}
			else
			{
				gPreviousGameVersionStr = "v1.0";
				PlayerPrefs.SetString(strPLAYERPREF_PreviousGameVersion, gPreviousGameVersionStr);
			}
			
			if (PlayerPrefs.HasKey (strPLAYERPREF_GameVersion))
			{
				gGameVersionStr = PlayerPrefs.GetString (strPLAYERPREF_GameVersion, string.Empty);
	            if (string.IsNullOrEmpty(gGameVersionStr))
	       		{
					updateVersions = true;
				}
				else if (gGameVersionStr != "v1.0")
				{
					updateVersions = true;
				}
			}
			else
			{
				updateVersions = true;
			}
				
			// Records the version being replaced before stamping the current one. For example, if
			// the previous key is empty and the current key is "v0.9", this block leaves previous
			// as "v0.9" and current as "v1.0".
			if (updateVersions)
			{
				gGameVersionStr = "v1.0";
				PlayerPrefs.SetString(strPLAYERPREF_PreviousGameVersion, gPreviousGameVersionStr);
				PlayerPrefs.SetString(strPLAYERPREF_GameVersion, gGameVersionStr);
			}			
			
			// Falls back to the built-in text when these keys were never written.
			gCompanyName = PlayerPrefs.GetString(strPLAYERPREF_CompanyName, "CalraTec Entertainment Ltd");
			gCopyrightMsg = PlayerPrefs.GetString(strPLAYERPREF_Copyright, "Copyright 2012 - All rights reserved.");
			
			// read the scores
        	ReadData(PrefsDataType.Score);
        	ReadData(PrefsDataType.ScoreUploadedState);
			// GameMain's PollGameCenter loop runs only while ScoreNeedsUploading is true, so a
			// false value here makes that loop exit at once.
			GameCenterManager.Instance.ScoreNeedsUploading = scoreUploadedState;
			
			// LastScore is read from prefs only when the flag is set, and is zeroed otherwise.
			if (scoreUploadedState)
			{
				// then need to read the last score
            	ReadData(PrefsDataType.LastScore);
				Debug.Log ("GameDataManager.cs: LastScore is " + LastScore);
			}
			else
			{
				LastScore = 0;
			}			

          	// Quality is read last, and its setter writes the value straight back to PlayerPrefs.
          	ReadData(PrefsDataType.GameOptionSettings);
			ReadData(PrefsDataType.Quality);
		}
		else
		{
			// This is a new install, or purchase, so restart stats ....
			Debug.Log ("GameDataManager.cs: New purchase or new install - so setting current version..." + gGameVersionStr);
		
			// Define settings for very 1st playing
			gGameVersionStr = "v1.0";
			// Defaults are built in memory and saved before the marker key is written at the end
			// of this branch.
			PlayerPrefs.SetString(strPLAYERPREF_GameVersion, gGameVersionStr);
			gCompanyName = "CalraTec Entertainment Ltd";
			gCopyrightMsg = "Copyright 2012 - All rights reserved.";
			PlayerPrefs.SetString(strPLAYERPREF_CompanyName, gCompanyName);
			PlayerPrefs.SetString(strPLAYERPREF_Copyright, gCopyrightMsg);
			
			// initialise the scores
			InitialiseScoreDefaults();
			SaveData(PrefsDataType.Score);
			SaveData(PrefsDataType.ScoreUploadedState);
        	SaveData(PrefsDataType.LastScore);
			
			// initialise the game options
			InitialiseGameOptionSettings();
			SaveData(PrefsDataType.GameOptionSettings);
			SaveData(PrefsDataType.Quality); 
			
			PlayerPrefs.SetInt(strPLAYERPREF_NOT_1ST_TIME, 1);		
			
		}
		
		// Both branches settle gGameVersionStr on "v1.0", so that is the value copied here.
		gBuildVersion = gGameVersionStr;
	}

	void InitialiseScoreDefaults()
	{	
		ScoreManager.Instance.ClearScores();
	}

	/// <summary>
	/// Dispatches to the private reader for the chosen group and ignores any other value.
	/// </summary>
	public void ReadData(PrefsDataType dataToRead)
	{
		switch (dataToRead)
		{
			case PrefsDataType.Score:
          		ReadGameScores();
			break;
			case PrefsDataType.ScoreUploadedState:
          		ReadScoreUploadedState();
			break;
			case PrefsDataType.LastScore:
          		ReadLastScore();
			break;
			case PrefsDataType.GameOptionSettings:
          		ReadGameOptionSettings();
			break;
			case PrefsDataType.Quality:
				ReadQualitySetting();	
				break;
			default:
			break;
		}		
	}
    
	/// <summary>
	/// Handles only groups whose values live elsewhere in memory: ScoreManager, GameOptions and the
	/// quality field. The upload flag and last score use the overloads below, which take the value
	/// to store.
	/// </summary>
	public void SaveData(PrefsDataType dataToSave)
	{
		switch (dataToSave)
		{
			case PrefsDataType.Score:
          		SaveGameScores();	
			break;
			case PrefsDataType.GameOptionSettings:
          		SaveGameOptionSettings();
			break;
			case PrefsDataType.Quality:
				SaveQualitySetting();
				break;
			default:
			break;
		}
	}	
	
	/// <summary>
	/// Stores the given flag as 1 or 0 and ignores any other PrefsDataType.
	/// </summary>
	public void SaveData(PrefsDataType dataToSave, bool uploadedState)
	{
		switch (dataToSave)
        {
            case PrefsDataType.ScoreUploadedState: 
          		SaveScoreUploadedState(uploadedState);
			break;
			default:
			break;	
		}
	}
	
	/// <summary>
	/// Saves the given score as LastScore, both in memory and in prefs, and ignores any other
	/// PrefsDataType.
	/// </summary>
	public void SaveData(PrefsDataType dataToSave, int paramValue)
	{
		switch (dataToSave)
		{
			case PrefsDataType.LastScore:
          		SaveLastScore (paramValue);
			break;
			default:
			break;
		}
	}
	
	///////////// Public methods /////////////

	///////////// Private methods /////////////
	void ReadGameScores()
	{
		Debug.Log ("GameDataManager.cs: ReadGameScores() fn called");
		// Each key is the score prefix plus a two-digit slot number that is trimmed off after use,
		// so slot 3 reads "_RBSC_03". Slots run 0 to 9 and missing keys read as 0, so AddScore is
		// called exactly ten times, in slot order.
		System.Text.StringBuilder tempStr = new System.Text.StringBuilder(strPLAYERPREF_SCORE);
	
		int initialLength = tempStr.Length;
		for (int index = 0; index < 10; index++)
		{
			tempStr.AppendFormat("{0:00}", index);			
			ScoreManager.Instance.AddScore(PlayerPrefs.GetInt (tempStr.ToString(), 0));
			Debug.Log("GameDataManager.cs: ReadGameScores() fn: tempStr is " + tempStr + " , ScoreManager.Instance.GetScore(index): " + ScoreManager.Instance.GetScore (index));
			tempStr.Remove(initialLength, 2);
		}		
	}
	
	/// <summary>
	/// Saves the game scores.
	/// </summary>
	void SaveGameScores()
	{
		Debug.Log ("GameDataManager.cs: SaveGameScores() fn called");
		// Uses the same key scheme as ReadGameScores, so ScoreManager.GetScore(n) is stored under
		// the key that ReadGameScores reads as its n-th value.
		System.Text.StringBuilder tempStr = new System.Text.StringBuilder(strPLAYERPREF_SCORE);
	
		int initialLength = tempStr.Length;
		for (int index = 0; index < 10; index++)
		{
			tempStr.AppendFormat("{0:00}", index);			
			Debug.Log("GameDataManager.cs: SaveGameScores() fn: tempStr is " + tempStr + " , ScoreManager.Instance.GetScore(index): " + ScoreManager.Instance.GetScore (index));
			PlayerPrefs.SetInt (tempStr.ToString(), ScoreManager.Instance.GetScore(index));
			tempStr.Remove(initialLength, 2);
		}	
	}
	
	void ReadScoreUploadedState()
	{
		// Any stored value above zero counts as true, and a missing key reads as false.
		scoreUploadedState = PlayerPrefs.GetInt (strPLAYERPREF_SCORE_UPLOADED, 0) > 0 ? true : false;
		Debug.Log ("GameDataManager.cs: ReadScoreUploadedState() fn called - scoreUploadedState is " + scoreUploadedState);
	}
	
	/// <summary>
	/// Writes 1 for true and 0 for false, the encoding ReadScoreUploadedState expects.
	/// </summary>
	void SaveScoreUploadedState(bool scoreNotUploaded)
	{
		Debug.Log ("GameDataManager.cs: SaveScoreUploadedState() fn called - scoreNotUploaded is " + scoreNotUploaded);
		PlayerPrefs.SetInt (strPLAYERPREF_SCORE_UPLOADED, scoreNotUploaded ? 1 : 0);
	}
	
	void ReadLastScore()
	{
		LastScore = PlayerPrefs.GetInt (strPLAYERPREF_LAST_SCORE, 0);
		Debug.Log ("GameDataManager.cs: ReadLastScore() fn called - LastScore is " + LastScore);
	}
	
	void SaveLastScore(int scoreValue)
	{
		LastScore = scoreValue;
		Debug.Log ("GameDataManager.cs: SaveLastScore() fn called - scoreValue is " + scoreValue);
		PlayerPrefs.SetInt (strPLAYERPREF_LAST_SCORE, LastScore);
	}
	
	/// <summary>
	/// Set only by SaveLastScore, ReadLastScore or Start, and reads 0 until one of them runs.
	/// </summary>
	public int LastScore
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Matches the fallbacks ReadGameOptionSettings uses for missing keys, so a fresh install and
	/// one with absent option keys get the same options.
	/// </summary>
	void InitialiseGameOptionSettings()
	{
		GameOptions.MusicVolume = 5;			// max
		GameOptions.SoundFxVolume = 5;		// max		
		GameOptions.MusicOn = true;
		GameOptions.CameraInverted = false;	
	}
	
	void ReadGameOptionSettings()
	{
		// Booleans are stored as ints: music falls back to 1 (on) and camera inversion to 0 when
		// the key is missing.
		GameOptions.MusicVolume = PlayerPrefs.GetInt (strPLAYERPREF_MUSIC_VOLUME, 5);		// max
		GameOptions.SoundFxVolume = PlayerPrefs.GetInt (strPLAYERPREF_SOUND_VOLUME, 5);	// max		
		GameOptions.MusicOn = PlayerPrefs.GetInt (strPLAYERPREF_MUSIC_ON, 1) > 0 ? true : false;
		GameOptions.CameraInverted = PlayerPrefs.GetInt (strPLAYERPREF_CAMERA_INVERTED, 0) > 0 ? true : false;
	}	
	
	/// <summary>
	/// Writes the same four keys ReadGameOptionSettings reads, with booleans as 1 or 0.
	/// </summary>
	void SaveGameOptionSettings()
	{
		PlayerPrefs.SetInt (strPLAYERPREF_MUSIC_VOLUME, GameOptions.MusicVolume);
		PlayerPrefs.SetInt (strPLAYERPREF_SOUND_VOLUME, GameOptions.SoundFxVolume);
		PlayerPrefs.SetInt (strPLAYERPREF_CAMERA_INVERTED, GameOptions.CameraInverted ? 1 : 0);
		PlayerPrefs.SetInt (strPLAYERPREF_MUSIC_ON, GameOptions.MusicOn ? 1 : 0);
	}

	void ReadQualitySetting()
	{
		// A missing key reads as low quality, and assigning through the property writes the value
		// back to prefs straight away.
		QualitySettingHigh = PlayerPrefs.GetInt (strPLAYERPREF_QUALITY, 0) > 0 ? true : false;
		Debug.Log ("GameDataManager.cs: ReadQualitySetting() fn called - QualitySetting is " + QualitySettingHigh);
	}
	
	void SaveQualitySetting()
	{
		Debug.Log ("GameDataManager.cs: SaveQualitySetting() fn called - QualitySetting is " + QualitySettingHigh);
		PlayerPrefs.SetInt (strPLAYERPREF_QUALITY, QualitySettingHigh ? 1 : 0);
	}
	
	///////////// Private methods /////////////

}
