using UnityEngine;


public class MenuInput : MonoBehaviour {
    public static MenuInput Instance { get; private set; }

    void Awake() {
        Instance = this;
        DontDestroyOnLoad(this);
    }

	private const int BUTTON_RAYCAST_DEPTH = 10;
	private const float NEXT_ORIENTATION_CHECK_TIME = 1.0f;
	private const float DISPLAY_LIST_REFRESH_TIME = 1.0f;
	private const float MAX_STATIONARY_WAIT = 0.5f;

	// Message box open
	public bool messageBoxOpen = false;

	// Layer Masks
	private int buttonLayerMask = 1 << Globals.LAYER_BUTTON;

	// Raycast Hits
	private RaycastHit hit;
	private Ray ray;

	// Doing a swipe so as to check whether swipe is won't work?
	public bool checkForHorizontalSwipe;       

	// the object which is to be rotated
	public Transform objectToRotate; 

	// Angle related
	public float swipeLastPositionX;
	public float swipeLength;
	public float swipeAngle;
	public float currentRotationAngle;
	public bool swipeDirectionTowardsRight;
	public bool stillRotating = false;
	public float angleRotated = 0.0f;
	private float ANGLE_INCREMENT = 1.0f;
	private float SWIPE_MULTIPLICATION_FACTOR = 0.5f;
	private Quaternion fromRotation;
	private Quaternion toRotation;
	private float lastOrientationCheck = 0.0f;
	private float timeToPoll = 0f;
	private Quaternion currentRotation;
	private float touchStationaryTime = 0.0f;        // avoid the little angle swipe when you're stationary i.e. just holding a finger there
	public float rotationSpeed;
	private int swipeTouchID = -1;


	private void Start () {
	}

	/// enable checking (or disabling) for horizontal swipes
	private void OnEnable() {
		checkForHorizontalSwipe = false;
		// The first orientation check waits one second after enabling.
		lastOrientationCheck = Time.time + NEXT_ORIENTATION_CHECK_TIME;
	}

	/// Check (periodically) to see if the device orientation has updated (i.e. isPortrait was set to false, and if some time has passed so as not to cause lag in app)
	private void CheckDeviceDisplayOrientation() {
		if (lastOrientationCheck < Time.time) {
			lastOrientationCheck = Time.time + NEXT_ORIENTATION_CHECK_TIME;
		}
		else {
		}
	}

	/// main menu buttons need to be checked with raycasting
	private void PollMainMenuButtons() {
		// check for orientation change here as polling is just going on
		CheckDeviceDisplayOrientation();

		foreach (Touch touch in Input.touches) {
			ray = GameMain.Instance.MenuCamera.ScreenPointToRay(touch.position);

			// A touch on a button stops any swipe, so pressing a button never turns the character.
			if (Physics.Raycast(ray, out hit, BUTTON_RAYCAST_DEPTH, buttonLayerMask)) {
				StopHorizontalSwipe();

				// ensure touch has just begun (i.e. no pressing a button and moving finger away)
				if (touch.phase == TouchPhase.Began) {
				}
				// ensure touch was just released first
				else if (touch.phase == TouchPhase.Ended) {
					Debug.Log("MenuInput: tag hit is " + hit.transform.tag);
					if (hit.transform.tag == Globals.strButtonLeft) {
						// Left and right wrap around: left from 0 goes to MaxCharacters - 1, and
						// right from the last goes back to 0.
						if ((GameOptions.SelectedCharacter - 1) < 0) 
							ShowCharacter.Instance.DisplayCharacter(ShowCharacter.Instance.MaxCharacters - 1);
						else
							ShowCharacter.Instance.DisplayCharacter(GameOptions.SelectedCharacter - 1);
					}

					else if (hit.transform.tag == Globals.strButtonRight) {
						if ((GameOptions.SelectedCharacter + 1) >= ShowCharacter.Instance.MaxCharacters)
							ShowCharacter.Instance.DisplayCharacter(0);
						else
							ShowCharacter.Instance.DisplayCharacter(GameOptions.SelectedCharacter + 1);
					}

					else if (hit.transform.tag == Globals.strButtonBack) {
						checkForHorizontalSwipe = false;
					}

					else {
					}
				}
			}
			else {
				PollForHorizontalSwipe(touch);
			}
		}
	}

	/// enables checking for horizontal swipes (for Left-Right Buttons Menu Page to enable character rotation)
	public void EnableHorizontalSwipe(bool enable, Transform tempObjectToRotate) {
		objectToRotate = tempObjectToRotate;
		// objectToRotate must not be null, since the swipe and Update both read it.
		toRotation      = objectToRotate.rotation;
		checkForHorizontalSwipe = enable;
	}

    private void PollForHorizontalSwipe(Touch touch) {
		// Find first touch position
		if (touch.phase == TouchPhase.Began) {
			swipeLastPositionX = touch.position.x;
			currentRotationAngle = 0.0f;
			swipeTouchID = touch.fingerId;
			// A finger held still within 0.5 s of touching down is not yet treated as stationary.
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
		}

		// Find second touch position and work out the values
		else if ((touch.phase == TouchPhase.Moved) && (swipeTouchID == touch.fingerId)) {
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
			// Finger movement since the last frame, halved: a 20 px move to the left gives 10,
			// which counts as towards the right.
			swipeLength = swipeLastPositionX - touch.position.x;
			swipeLength = swipeLength * SWIPE_MULTIPLICATION_FACTOR;
			swipeLastPositionX = touch.position.x;
			if (swipeLength > 0.0f)
				swipeDirectionTowardsRight = true;
			else
				swipeDirectionTowardsRight = false;
			swipeAngle = swipeLength;
		}

		// check for touch that are stillRotating
		else if((touchStationaryTime < Time.time) && (touch.phase == TouchPhase.Stationary) && (swipeTouchID == touch.fingerId)) {
			touchStationaryTime = Time.time + MAX_STATIONARY_WAIT;
			toRotation = objectToRotate.transform.localRotation;
			swipeLength = 0.0f;
			swipeAngle = 0.0f;
		}

		// check for touch ending or canceling
		else if (((touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled)) && (swipeTouchID == touch.fingerId)) {					
			StopHorizontalSwipe();
		}
    }

	private void StopHorizontalSwipe() {
		// The target is set to the current rotation, so Update stops turning the object.
		toRotation = objectToRotate.transform.localRotation;
		swipeLength = 0.0f;
		swipeAngle = 0.0f;
		swipeTouchID = -1;
	}

	private void Update () {
		if (!messageBoxOpen) {
			if (checkForHorizontalSwipe) {           
				// If there is any swipe Angle, then rotate accordingly by ANGLE_INCREMENT
				angleRotated = Mathf.Abs(swipeAngle);
				if (angleRotated > 0.0f) {
					float angleToIncrement;
					float angleToRotate;

					// get increment
					if (angleRotated > ANGLE_INCREMENT) {
						angleToIncrement = ANGLE_INCREMENT;
						angleRotated -= ANGLE_INCREMENT;
					}
					else {
						angleToIncrement = angleRotated;
						angleRotated = 0.0f;
					}

					if (swipeDirectionTowardsRight) {
						// The turn is the increment times the swipe size: increment 1 and length
						// 10 turn the object 10 degrees.
						angleToRotate = objectToRotate.transform.localEulerAngles.y + angleToIncrement * Mathf.Abs(swipeLength);
					}
					else {
						angleToRotate = objectToRotate.transform.localEulerAngles.y - angleToIncrement * Mathf.Abs(swipeLength);
						// Keeps the angle from going below 0; 350 degrees is the same turn as -10.
						if (angleToRotate < 0.0f)
							angleToRotate += 360.0f;
					}
					toRotation = Quaternion.Euler(0, angleToRotate, 0);
				}          
				// Applied every frame, so toRotation must always hold a valid rotation while
				// swiping is on.
				objectToRotate.transform.localRotation = toRotation;
			}

			// poll game buttons
			PollMainMenuButtons();
		}
		else {
			// do nothing as a message box is open
		}
	}
}
