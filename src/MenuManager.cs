/*
 * Runs the front menu. Each frame, Update either rotates the selected character from a horizontal
 * swipe and then polls touches for menu buttons, or, while the high-score table is open, polls
 * only for its back button. Every touch is raycast from the menu camera against the button layer:
 * a hit cancels any swipe and acts when the touch ends, while a miss feeds the swipe tracker.
 * PollForHorizontalSwipe writes the swipe state (finger id, last x, length, direction), and Update
 * turns that state into a target rotation. OnEnable resets the flags, sets up the quality display
 * and, one frame later, binds the swipe to the character on show.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {

	public static MenuManager Instance {get; private set;}

	/// <summary>
	/// Maximum raycast distance from the menu camera, in world units.
	/// </summary>
	private const int BUTTON_RAYCAST_DEPTH = 10;
	/// <summary>
	/// Button raycasts only hit objects on the button layer.
	/// </summary>
	private int buttonLayerMask = 1 << Globals.LAYER_BUTTON;
	/// <summary>
	/// -1 matches no finger, so Moved, Stationary and Ended events are ignored until a Began claims
	/// a finger.
	/// </summary>
	private int swipeTouchID = -1;
	/// <summary>
	/// Caps the per-frame rotation factor that Update multiplies by the swipe length.
	/// </summary>
	private const float ANGLE_INCREMENT = 1.0f;
	/// <summary>
	/// Halves the horizontal pixel movement of each Moved event before it becomes the swipe length.
	/// </summary>
	private const float SWIPE_MULTIPLICATION_FACTOR = 0.5f;
	private const float NEXT_ORIENTATION_CHECK_TIME = 1f;
	private const float DISPLAY_LIST_REFRESH_TIME = 1.0f;
	/// <summary>
	/// A tracked finger held still longer than this, in seconds, stops the rotation.
	/// </summary>
	private const float MAX_STATIONARY_WAIT = 0.5f;

	
	public GameObject qualityButtonGroup;
	public TextMesh qualitySetting;

	public bool messageBoxOpen = false;
	
	/// <summary>
	/// Shared by both polling methods, and each raycast overwrites them.
	/// </summary>
	RaycastHit hit;	
	Ray ray;

	// Options Rotation fields
	public bool checkForHorizontalSwipe = false;
	public Transform objectToRotate;
	float swipeLastPositionX;
	float swipeLength;
	float swipeAngle;
	float currentRotationAngle;
	bool swipeDirectionTowardsRight;
	bool stillRotating = false;
	float angleRotated = 0f;
	Quaternion fromRotation;
	Quaternion toRotation;
	float lastOrientationCheck = 0f;
	float timeToPoll = 0f;
	/// <summary>
	/// While true, Update skips rotation and menu buttons and polls only for the high-score back
	/// button.
	/// </summary>
	bool pollHiScoreBackButton = false;
	
	Quaternion currentRotation;

	float touchStationaryTime;
	float rotationSpeed;

	#region Initialisation
	// Use this for initialisation
	void Awake () {
		// Each new instance overwrites the static without any check.
		Instance = this;
	}
	
	void OnEnable () {
		// on first run, kick off data retrieval
		if(GameMain.Instance != null)
		{
			// Runs every time the component is enabled, not only once, whenever a GameMain
			// instance exists.
			GameMain.Instance.Initialise();
		}

		checkForHorizontalSwipe = false;
		pollHiScoreBackButton = false;
		lastOrientationCheck = Time.time + NEXT_ORIENTATION_CHECK_TIME;		

		// The quality toggle is kept only in iPhone and Android players; on every other platform
		// its button group is hidden.
		if((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))
		{			
			RefreshQualitySetting();
		}
		else
		{
			DisableQualitySettingDisplay();
		}

		StartCoroutine("DelayedStart");
	}

	/// <summary>
	/// Stops swipe checks and disables the component, which halts Update and all menu input.
	/// </summary>
	void Disable()
	{
		checkForHorizontalSwipe = false;

		enabled = false;
	}

	IEnumerator DelayedStart()
	{
		// Waits one frame before reading ShowCharacter's current selection and binding the swipe
		// to it.
		yield return null;

		EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);
	}


	#endregion Initialisation
	
	#region Input
	public void RefreshQualitySetting()
	{
		qualitySetting.text = ((GameDataManager.Instance.QualitySettingHigh) ? "HIGH-Q" : "LOW-Q");
	}
	
	void DisableQualitySettingDisplay()
	{
		qualityButtonGroup.SetActive(false);
	}
	
	void PollTouchInterface()
	{
		// The device orientation is checked on every frame that menu input is polled.
		DisplayManager.Instance.CheckDeviceDisplayOrientation();

		foreach (Touch touch in Input.touches)
		{
			// we don't need to handle screen coord but may be useful if we need sensitivity between iOS and Android/PC
			ray = GameMain.Instance.MenuCamera.ScreenPointToRay(touch.position);

			// Only button-layer objects within range count; any other touch goes to the swipe
			// tracker instead.
			if (Physics.Raycast(ray, out hit, BUTTON_RAYCAST_DEPTH, buttonLayerMask))
			{
				// now we're going to process input so disable rotation swipe
				StopHorizontalSwipe();

		
				// Buttons act only on the Ended phase of a touch still over them; Began does
				// nothing.
				if(touch.phase == TouchPhase.Began)
				{
					// do nothing
				}
				else if (touch.phase == TouchPhase.Ended)
				{

					Debug.Log("MenuInput: tag hit is "+hit.transform.tag);					
					if(hit.transform.tag == "ButtonLeft")
					{
						// Going left from index 0 wraps to the last character, for example from 0
						// to 3 with four characters.
						if((GameOptions.SelectedCharacter-1) < 0) 
						{
							// The swipe is turned off while the character changes, then rebound so
							// that rotation targets the newly shown object.
							EnableHorizontalSwipe(false, null);

							ShowCharacter.Instance.DisplayCharacter((ShowCharacter.Instance.MaxCharacters-1));
							EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);
						}
						else
						{
							EnableHorizontalSwipe(false, null);

							ShowCharacter.Instance.DisplayCharacter((GameOptions.SelectedCharacter-1));
							EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);
	
						}
					}
					else if (hit.transform.tag == "ButtonRight")
					{
						// Going right from the last index wraps to 0, for example from 3 to 0 with
						// four characters.
						if((GameOptions.SelectedCharacter+1) >= (ShowCharacter.Instance.MaxCharacters))
						{
							EnableHorizontalSwipe(false, null);
							
							ShowCharacter.Instance.DisplayCharacter(0);
							EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);
						}
						else
						{
							EnableHorizontalSwipe(false, null);
							
							ShowCharacter.Instance.DisplayCharacter(GameOptions.SelectedCharacter+1);
							EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);
							
						}
					}
					else if(hit.transform.tag == "ButtonPlay")
					{						
						GameMain.Instance.PlayGame();
						// Disabling the component stops Update, so the menu takes no more input
						// until it is enabled again.
						enabled = false;
					}
					else if (hit.transform.tag == "ButtonScores")
					{
						HiScoresTable.Instance.Enter();
						// Switches Update over to back-button polling on the next frame.
						pollHiScoreBackButton = true;
					}
					else if(hit.transform.tag == "ButtonDVD")
					{
						Application.OpenURL("http://menu-links.example/dvd.html");
					}
					else if(hit.transform.tag == "ButtonIGlu")
					{
						Application.OpenURL("http://menu-links.example/iglu.html");
					}
					else if(hit.transform.tag == "ButtonFacebook")
					{
						Application.OpenURL("http://menu-links.example/facebook.html");
					}
					else if (hit.transform.tag == "ButtonTwitter")
					{
						Application.OpenURL("http://menu-links.example/twitter.html");
					}
					else if (hit.transform.tag == "ButtonCalraTec")
					{
						Application.OpenURL("http://menu-links.example/studio.html");
					}
					else if (hit.transform.tag == "ButtonDorraVex")
					{
						Application.OpenURL("http://menu-links.example/partner1.html");
					}
					else if (hit.transform.tag == "ButtonPelmeTix")
					{
						Application.OpenURL("http://menu-links.example/partner2.html");
					}
					else if (hit.transform.tag == "ButtonTrailer")
					{
						Application.OpenURL("http://menu-links.example/trailer.html");
					}
					else if(hit.transform.tag == "ButtonQuality")
					{
						// The chained assignment flips the stored quality setting and copies the
						// new value to GameMain.
						GameMain.Instance.IsHighEndDevice = GameDataManager.Instance.QualitySettingHigh = !GameDataManager.Instance.QualitySettingHigh;
						RefreshQualitySetting();
					}

				}
			}
			else
			{
				PollForHorizontalSwipe(touch);
			}
		}
	}

	void PollHiScoresTableExit()
	{
		DisplayManager.Instance.CheckDeviceDisplayOrientation();
		
		// Clears the swipe state on every frame while the table is open.
		StopHorizontalSwipe();
		
		foreach (Touch touch in Input.touches)
		{
			// we don't need to handle screen coord but may be useful if we need sensitivity between iOS and Android/PC
			ray = GameMain.Instance.MenuCamera.ScreenPointToRay(touch.position);
			
			if (Physics.Raycast(ray, out hit, BUTTON_RAYCAST_DEPTH, buttonLayerMask))
			{

				
				if(touch.phase == TouchPhase.Began)
				{
					continue;
				}
				else if (touch.phase == TouchPhase.Ended)
				{	
					Debug.Log("MenuInput: tag hit is "+hit.transform.tag);					
					
					if(hit.transform.tag == "ButtonBack")
					{
						pollHiScoreBackButton = false;
						// The flag is cleared so that the next Update returns to normal menu
						// polling.
						HiScoresTable.Instance.Exit();
					}

				}
			}
		}
	}
	
	public void EnableHorizontalSwipe(bool enable, GameObject tempObjectToRotate)
	{
		// A null argument keeps the current target and changes only the flag; a new target resets
		// toRotation so Update does not snap the object to a stale rotation.
		if(tempObjectToRotate != null)
		{					
			objectToRotate = tempObjectToRotate.transform;
			toRotation = objectToRotate.rotation;
		}
		checkForHorizontalSwipe = enable;
	}
	
	void PollForHorizontalSwipe(Touch touch)
	{
		// A Began from any finger takes over swipe tracking and restarts the stationary deadline.
		if(touch.phase == TouchPhase.Began)
		{
			swipeLastPositionX = touch.position.x;
			currentRotationAngle = 0;
			swipeTouchID = touch.fingerId;
			checkForHorizontalSwipe = true;
			
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
		}
		else if(touch.phase == TouchPhase.Moved && (swipeTouchID == touch.fingerId))
		{
			// update touch stationary time	
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
			
			// Moving the finger left gives a positive length, for example from x=300 to x=280:
			// (300-280)*0.5 = 10, and the direction flag is set true.
			swipeLength = swipeLastPositionX - touch.position.x;
			swipeLength *= SWIPE_MULTIPLICATION_FACTOR;
			swipeLastPositionX = touch.position.x;
			if(swipeLength > 0)
			{			
				swipeDirectionTowardsRight = true;
			}			
			else
			{			
				swipeDirectionTowardsRight = false;
			}	
			swipeAngle = swipeLength;
		}
		else if ((touchStationaryTime < Time.time) && (touch.phase == TouchPhase.Stationary) && (swipeTouchID == touch.fingerId))
		{		
			// update touch stationary time	
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
			
			// if we are still standing still, call a halt to rotation by updating from and to rotation to
			toRotation = objectToRotate.transform.localRotation;
			// Pinning toRotation to the current rotation and zeroing the swipe stops the turn
			// after a still hold past the wait.
			swipeLength = 0;
			swipeAngle = 0;
		}
		else if (((touch.phase == TouchPhase.Canceled) || (touch.phase == TouchPhase.Ended)) && (swipeTouchID == touch.fingerId))
		{
			// A release or a cancel of the tracked finger ends the swipe.
			StopHorizontalSwipe();
		}
	}
	
	void StopHorizontalSwipe()
	{
		// Holding toRotation at the current rotation keeps Update from turning the object, and
		// resetting the finger id stops later events from matching.
		toRotation = objectToRotate.transform.localRotation;
		
		swipeLength = 0;
		swipeAngle = 0;
		swipeTouchID = -1;
	}
	#endregion
	
	// Update is called once per frame
	void Update () {
		if(!pollHiScoreBackButton)
		{			
			if(checkForHorizontalSwipe)
			{
				// Since swipeAngle equals swipeLength, each frame turns the object by
				// min(|length|, 1) * |length| degrees; a length of 10 turns it 10 degrees and 0.5
				// turns it 0.25. This repeats every frame until a hold, release or button hit
				// clears the swipe.
				angleRotated = Mathf.Abs(swipeAngle);
				if(angleRotated > 0)
				{
					float yAngle;
					float rotationAmount;
					if(angleRotated > ANGLE_INCREMENT)
					{
						rotationAmount = ANGLE_INCREMENT;
						angleRotated--;
					}
					else
					{
						rotationAmount = angleRotated;
						angleRotated = 0f;
					}
					
					if(swipeDirectionTowardsRight)
					{
						yAngle = objectToRotate.transform.localEulerAngles.y +  rotationAmount * Mathf.Abs (swipeLength);
					}
					else
					{
						yAngle = objectToRotate.transform.localEulerAngles.y -  rotationAmount * Mathf.Abs (swipeLength);
						
						// Keeps the angle in the range 0 to 360, for example 5 - 10 = -5 becomes
						// 355.
						if(yAngle < 0)
						{
							yAngle += 360;
						}
					}
					
					toRotation = Quaternion.Euler(0f, yAngle, 0f);
				}
				
				// Applied every frame while swipe checks are on, even with no swipe, so toRotation
				// must track the object whenever a swipe stops.
				objectToRotate.transform.localRotation = toRotation;
			}
			
			// Button input is polled after the rotation step in the same frame.
			PollTouchInterface();
	
		}
		else
		{
			PollHiScoresTableExit();
		}
	}

	public void DisplayMessage(string messageTitle, string message)
	{
		// Only logs a warning; the title and message are not used.
		Debug.LogWarning("MenuManager: DisplayMessage() fn missing...");
	}

}
