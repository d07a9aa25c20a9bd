using UnityEngine;

public class OnGUIMenu : MonoBehaviour {

	public static OnGUIMenu Instance {get; private set;}

	/// <summary>
	/// Only colliders on the button layer count as buttons; a touch on one cancels any swipe in progress.
	/// </summary>
	private int buttonLayerMask = 1 << Globals.LAYER_BUTTON;			// any raycast gameobject on this layer should attempt to register hit
	private const int BUTTON_RAYCAST_DEPTH = 10;
	private const float NEXT_ORIENTATION_CHECK_TIME = 1f;
	private const float DISPLAY_LIST_REFRESH_TIME = 1f;
	private const float MAX_STATIONARY_WAIT = 0.5f;

	public bool messageBoxOpen;

	private RaycastHit hit;
	private Ray ray;

	public bool checkForHorizontalSwipe;			// used to trigger horizontal swipe to rotate body
	public Transform objectToRotate;			// the root transform of the player body
	public float swipeLastPositionX;				// the position of the last touch to check if the swipe will be left or right based on difference in position
	public float swipeLength;					// how long the touch has travelled horizontally
	public float swipeAngle;					// how long the touch has travelled horizontally
	private float ANGLE_INCREMENT = 1f;		// how much the character will rotate per frame
	private float SWIPE_MULTIPLICATION_FACTOR = 0.5f;		// scales the horizontal swipe distance
	public float currentRotationAngle;			// how much the angle has rotated between OnTouchBegin to current touch stationary
	public bool swipeDirectionTowardsRight;		// whether the swipe is left or right
	public bool	stillRotating;					// whether the character is still rotating (to counter for slow movements)
	public float angleRotated;					// total amount of angles rotated for the subsequent swipe length to filter it from the previous swipe length
	private Quaternion fromRotation;					// the body is currently at this rotation
	private Quaternion toRotation;					// the body is supposed to be at this rotation

	private int swipeTouchID = -1;				// the ID of the last touch, which helps filter out spurious OnTouchStationaries resulting from one-finger swipes with 2+ fingers touching the screen

	private float lastOrientationCheck;
	private float timeToPoll;
	private Quaternion currentRotation;
	private float touchStationaryTime;
	public float rotationSpeed;

	/// <summary>
	/// Instance points at the latest OnGUIMenu to wake; an older one is not destroyed.
	/// </summary>
	void				Awake() {
		Instance = this;
	}

	/// <summary>
	/// Each time the menu is shown, swipe polling starts on the selected character;
	/// lastOrientationCheck is set but not read here.
	/// </summary>
	void				OnEnable() {

		if (GameMain.Instance != null) {
			GameMain.Instance.Initialise();
		}
		checkForHorizontalSwipe = false;
		lastOrientationCheck = Time.time + NEXT_ORIENTATION_CHECK_TIME;

		// display the current selected character
		EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);
	}

	void				Disable() {
		checkForHorizontalSwipe = false;
		enabled = false;
	}

	/// <summary>
	/// Every touch is handled, so several fingers at once are each tested against buttons and
	/// swipes.
	/// </summary>
	private void 		PollTouchInterface () {
		foreach (Touch touch in Input.touches) {
			ray = GameMain.Instance.MenuCamera.ScreenPointToRay(touch.position);
			if (Physics.Raycast(ray, out hit, BUTTON_RAYCAST_DEPTH, buttonLayerMask)) {	
				StopHorizontalSwipe();
				if (touch.phase == TouchPhase.Began) {
				} else if (touch.phase == TouchPhase.Ended) {
					Debug.Log ("MenuInput: tag hit is " + hit.transform.tag);
				}
			} else {						//if tap or short swipe hit no buttons, then
				PollForHorizontalSwipe (touch);			// poll for horizontal swipes
			}
		}
	}

	public void			EnableHorizontalSwipe(bool enable, GameObject tempObjectToRotate) {
		if (tempObjectToRotate != null) {
			objectToRotate = tempObjectToRotate.transform;
			toRotation = objectToRotate.rotation;
		}
		checkForHorizontalSwipe = enable;
	}

	// ========================== Polling code ======================================

	private void		PollForHorizontalSwipe(Touch touch) {
		if (touch.phase == TouchPhase.Began) {
			swipeLastPositionX = touch.position.x;
			currentRotationAngle = 0;
			swipeTouchID = touch.fingerId;
			checkForHorizontalSwipe = true;

			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
		}
		else if (touch.phase == TouchPhase.Moved && swipeTouchID == touch.fingerId) {
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
			// Moving left gives a positive length, taken as rotating towards the right; e.g. 540
			// to 500 is 40 px, scaled to 20.
			swipeLength = (swipeLastPositionX - touch.position.x);
			swipeLength *= SWIPE_MULTIPLICATION_FACTOR;
			swipeLastPositionX = touch.position.x;

			if (swipeLength > 0) {
				swipeDirectionTowardsRight = true;
			} else {
				swipeDirectionTowardsRight = false;
			}
			swipeAngle = swipeLength;
		}
		else if (touchStationaryTime < Time.time && touch.phase == TouchPhase.Stationary && swipeTouchID == touch.fingerId) {
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
			toRotation = objectToRotate.transform.localRotation;			// stop the rotation when the swipe no longer moves for smoothness
			swipeLength = swipeAngle = 0f;
		}
		else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
			StopHorizontalSwipe();
		}
	}

	/// <summary>
	/// Clearing swipeTouchID means later Moved or Stationary events from that finger are ignored
	/// until a new touch begins.
	/// </summary>
	private void		StopHorizontalSwipe() {
		toRotation = objectToRotate.transform.localRotation;			// stop the rotation when the swipe no longer moves for smoothness
		swipeLength = swipeAngle = 0f;
		swipeTouchID = -1;
	}

	/// <summary>
	/// Rotation grows with the square of the swipe step: a 20-unit step gives min(20,1) x 20 = 20
	/// degrees this frame. The rotation is set each frame from toRotation, so it holds still once
	/// swipeAngle is zero.
	/// </summary>
	void				Update() {
		if (!messageBoxOpen) {	// if no messageboxes are open then process menu touches
			if (checkForHorizontalSwipe) {
				angleRotated = Mathf.Abs(swipeAngle);
				if (angleRotated > 0) {
					float angleToChange;
					float rotationAngle;
					if (angleRotated > ANGLE_INCREMENT) {
						rotationAngle = ANGLE_INCREMENT; 
						angleRotated -= ANGLE_INCREMENT;
					} else {
						rotationAngle = angleRotated;
						angleRotated = 0;
					}
					if (swipeDirectionTowardsRight) {
						angleToChange = objectToRotate.transform.localEulerAngles.y + (rotationAngle * Mathf.Abs(swipeLength));
					} else {
						angleToChange = objectToRotate.transform.localEulerAngles.y - (rotationAngle * Mathf.Abs(swipeLength));
						// Wraps below zero back into 0 to 360; the right-hand branch can go past
						// 360, which Quaternion.Euler handles.
						if (angleToChange < 0) {
							angleToChange += 360;
						}
					}
					toRotation = Quaternion.Euler(0, angleToChange, 0);
				}
				objectToRotate.transform.localRotation = toRotation;
			}
			PollTouchInterface ();
		} else {
			// messageboxes are open so skip touch processing
		}
	}

	/// <summary>
	/// Immediate-mode GUI: this runs several times a frame, and the buttons are placed from the
	/// current Screen size each time.
	/// </summary>
	void OnGUI() {
		DisplayManager.Instance.CheckDeviceDisplayOrientation();

		if(GUI.Button(new Rect(Screen.width-450,Screen.height-200,(100), (75)),"Left")){ 
			// The Left and Right buttons wrap around the character list: left from 0 goes to the
			// last, right from the last goes to 0. Swipe is turned off while the model changes,
			// then re-pointed at the new model.
			if (GameOptions.SelectedCharacter-1 < 0) {
				EnableHorizontalSwipe(false, null);
				ShowCharacter.Instance.DisplayCharacter(ShowCharacter.Instance.MaxCharacters-1);
				EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);

			} else {
				EnableHorizontalSwipe(false, null);
				ShowCharacter.Instance.DisplayCharacter(GameOptions.SelectedCharacter-1);
				EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);

			}
		}
		
		if(GUI.Button(new Rect(Screen.width-150,Screen.height-200,(100), (75)),"Right")){ 
			if (GameOptions.SelectedCharacter+1 >= ShowCharacter.Instance.MaxCharacters) {
				EnableHorizontalSwipe(false, null);
				ShowCharacter.Instance.DisplayCharacter(0);
				EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);

			} else {
				EnableHorizontalSwipe(false, null);
				ShowCharacter.Instance.DisplayCharacter(GameOptions.SelectedCharacter+1);
				EnableHorizontalSwipe(true, ShowCharacter.Instance.CurrentSelectedCharacter);

			}
		}

		if(GUI.Button(new Rect(20,20,160,50),"Play Game")) {        
			GameMain.Instance.PlayGame();
		}

		GameOptions.CameraInverted = GUI.Toggle(new Rect(30f,120f,160,50), GameOptions.CameraInverted, "Invert Camera");

		if(GUI.Button(new Rect(20,200,160,50), "Options")) {        
			GameMain.Instance.PlayGame();
		}

		if(GUI.Button(new Rect(20,300,160,50), "High Scores")) {        
			if (!GameCenterManager.Instance.gUserLoggedIn) {
				// Allows at most MAX_LOGIN_ATTEMPTS login attempts from this button; the count
				// resets only after a successful login.
				if (GameCenterManager.Instance.gGameCenterLoginTries < GameCenterManager.MAX_LOGIN_ATTEMPTS) {
					GameCenterManager.Instance.GameCenterLogin();
				}
			} else {
				GameCenterManager.Instance.RefreshLeaderboard();

				GameCenterManager.Instance.ShowLeaderboardUI();
			}
		}

		if(GUI.Button(new Rect(20,400,160,50), "View Trailer")) {        
			// switch to the trailer player model
			GameOptions.SelectedCharacter = 1;
		}
	}
}
