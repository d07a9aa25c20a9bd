/*
 * Holds the player's options in static fields. Values set through the static properties are
 * therefore shared by every caller and kept across scene loads, whether or not an instance exists.
 * GameDataManager fills these values from PlayerPrefs and saves them back.
 */
using UnityEngine;

public class GameOptions : MonoBehaviour 
{	
	private static GameOptions instance = null;
	public static GameOptions Instance
	{
		get { return instance; }
	}	

	// variables
	private static int selectedCharacter = 0;	// should be one of the Consts.availableCharacters values
	private static bool musicOn = true;
	private static bool cameraInverted = false;
	
	private static int soundFxVolume = 5; 		//5 is max
	private static int musicVolume = 5;			//5 is max
	
	// properties
	public static int SelectedCharacter
	{
		get { return selectedCharacter; }
		set { selectedCharacter = value; }
	}

	public static bool MusicOn
	{
		get { return musicOn; }
		set { musicOn = value; }
	}
		
	public static bool CameraInverted
	{
		get { return cameraInverted; }
		set { cameraInverted = value; }
	}
	
	public static int SoundFxVolume
	{
		get { return soundFxVolume; }
		set { soundFxVolume = value; }
	}
	
	public static int MusicVolume
	{
		get { return musicVolume; }
		set { musicVolume = value; }
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(instance);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Flips the value and returns the new state; nothing is saved until GameDataManager.SaveData
	/// is called for the options.
	/// </summary>
	public static bool ToggleInvertCamera()
	{
		cameraInverted = !cameraInverted;
		return cameraInverted;
	}
    
    public static bool ToggleMusic()
	{
		musicOn = !musicOn;
		return musicOn;
	}
}
