/*
 * Holds shared constants: physics layer indices and the tag strings that input code compares
 * against raycast hits, so every script refers to the same values. Globals carries no state or
 * behaviour of its own.
 */
using UnityEngine;

public class Globals : MonoBehaviour {
	// layers
	public const int LAYER_DEFAULT		        = 0;
	/// <summary>
	/// 0 and 2 are Unity's built-in Default and Ignore Raycast layers, while the rest must match
	/// the user layers set up in the project. Each must stay below 32, because masks such as 1
	/// &lt;&lt; LAYER_BUTTON shift these values into an int.
	/// </summary>
	public const int LAYER_IGNORE_RAYCAST		= 2;
	public const int LAYER_HUD				    = 8;
	public const int LAYER_PLAYER		        = 10;
	public const int LAYER_GROUND				= 11;
	public const int LAYER_WALL					= 12;
	public const int LAYER_GRABBER				= 13;
	public const int LAYER_CRAWLER				= 14;
	public const int LAYER_TOUCH_CONTROLS		= 15;
	public const int LAYER_CRAWLER_HIDEOUT		= 16;
	public const int LAYER_BUTTON               = 17;
	public const int LAYER_THIRD_PERSON         = 18;
    public const int LAYER_WEAPON               = 19;
	public const int LAYER_GLASS				= 20;
	public const int LAYER_WOOD					= 21;
	public const int LAYER_JUKEBOX				= 22;


	// common strings
	public const string strTempAsset			= "TempAsset";
	/// <summary>
	/// Each value must exactly match a tag in the project, since MenuInput compares
	/// hit.transform.tag against ButtonLeft, ButtonRight and ButtonBack.
	/// </summary>
	public const string strButtonBack			= "ButtonBack";
	public const string strButtonMusic			= "ButtonMusic";
	public const string strButtonInvertCamera	= "ButtonInvertCamera";
	public const string strButtonPause			= "ButtonPause";
	public const string strButtonRestart		= "ButtonRestart";
	public const string strButtonExit			= "ButtonExit";
	public const string strButtonLeft			= "ButtonLeft";
	public const string strButtonRight			= "ButtonRight";
	public const string strButtonPlay			= "ButtonPlay";
	public const string strButtonOptions		= "ButtonOptions";
	public const string strButtonScores			= "ButtonScores";
	public const string strButtonTrailer		= "ButtonTrailer";
	public const string strButtonDVD			= "ButtonDVD";
	public const string strButtoniTunes			= "ButtoniTunes";
	public const string strButtonTwitter		= "ButtonTwitter";
	public const string strButtonFacebook		= "ButtonFacebook";
	public const string strButtonCalraTec		= "ButtonCalraTec";
	public const string strButtonDorraVex		= "ButtonDorraVex";
	public const string strButtonPelmeTix		= "ButtonPelmeTix";
	public const string strButtonEldaRix			= "ButtonEldaRix";
	public const string strButtonQuality		= "ButtonQuality";

	public const int MAX_GAME_MODES				 = 1;
}
