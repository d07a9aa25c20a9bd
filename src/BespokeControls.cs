using UnityEngine;

/// <summary>
/// The in-game touch controls, on HudManager's touch controls object, so they are off whenever the
/// HUD hides them. A finger going down on the pause button pauses; on the left half of the screen
/// it is the move stick; elsewhere it turns the view, and a quick long enough stroke is a swipe:
/// an attack in first person, or one of the swipes that shake off a crawler in the struggle.
/// </summary>
public class BespokeControls : MonoBehaviour {

	private const int BUTTON_RAYCAST_DEPTH = 10;
	private const int NO_FINGER = -1;
	/// <summary>
	/// Pixels from the stick centre for full speed.
	/// </summary>
	private const float STICK_RADIUS = 80.0f;
	private const float MAX_SWIPE_TIME = 0.5f;
	private const float MIN_SWIPE_LENGTH = 50.0f;
	private const int STRUGGLE_SWIPES_TO_KILL = 3;

	public static BespokeControls Instance { get; private set; }

	/// <summary>
	/// The move stick, each axis -1 to 1 and at most 1 long; zero while no move finger is down.
	/// </summary>
	public Vector2 MoveInput { get; private set; }

	/// <summary>
	/// The look finger's movement in pixels this frame, cleared at the start of each Update.
	/// </summary>
	public Vector2 LookDelta { get; private set; }

	private int buttonLayerMask = 1 << Globals.LAYER_BUTTON;
	private RaycastHit hit;
	private Ray ray;

	private int moveFingerId = NO_FINGER;
	private Vector2 stickCentre;

	private int lookFingerId = NO_FINGER;
	private Vector2 lookStartPosition;
	private Vector2 lookLastPosition;
	private float lookStartTime;
	private Vector2 heldLook;

	private int struggleSwipeCount;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Fingers held while the controls were hidden are never seen lifting, so they are forgotten.
	/// </summary>
	void OnDisable() {
		InitialiseFingers();
	}

	public void InitialiseFingers() {
		Debug.Log("BespokeControls: InitialiseFingers()");
		moveFingerId = NO_FINGER;
		lookFingerId = NO_FINGER;
		MoveInput = Vector2.zero;
		LookDelta = Vector2.zero;
		struggleSwipeCount = 0;
	}

	/// <summary>
	/// Attack direction of a stroke: 1 straight up, each next one 45 degrees further clockwise, so
	/// 3 is right, 5 down and 8 up-left.
	/// </summary>
	public static int SwipeDirection(Vector2 stroke) {
		float angle = Mathf.Atan2(stroke.x, stroke.y) * Mathf.Rad2Deg;		// 0 = up, 90 = right

		return 1 + ((int)Mathf.Round(angle / 45f) % 8 + 8) % 8;
	}

	void Update() {
		LookDelta = Vector2.zero;

		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began) {
				ray = HudManager.Instance.HudCamera.ScreenPointToRay(touch.position);

				if (Physics.Raycast(ray, out hit, BUTTON_RAYCAST_DEPTH, buttonLayerMask) && hit.transform.tag == Globals.strButtonPause) {
					Debug.Log("BespokeControls: Update() - pause button pressed");
					PauseManager.Instance.PauseOrResume();
					// pausing hides the controls, so the rest of this frame's touches are dropped
					return;
				}
				else if (touch.position.x < Screen.width * 0.5f) {
					moveFingerId = touch.fingerId;
					stickCentre = touch.position;
					MoveInput = Vector2.zero;
				}
				else {
					lookFingerId = touch.fingerId;
					lookStartPosition = touch.position;
					lookLastPosition = touch.position;
					lookStartTime = Time.time;
					heldLook = Vector2.zero;
				}
			}
			else if (touch.fingerId == moveFingerId) {
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					moveFingerId = NO_FINGER;
					MoveInput = Vector2.zero;
				}
				else {
					Vector2 stick = (touch.position - stickCentre) / STICK_RADIUS;
					MoveInput = (stick.magnitude > 1.0f) ? stick.normalized : stick;
				}
			}
			else if (touch.fingerId == lookFingerId) {
				// A stroke turns the view only once it has been held too long to be a swipe, so a
				// swipe does not swing the aim away from what it attacks.
				heldLook += touch.position - lookLastPosition;
				lookLastPosition = touch.position;
				if (Time.time - lookStartTime >= MAX_SWIPE_TIME) {
					LookDelta += heldLook;
					heldLook = Vector2.zero;
				}

				if (touch.phase == TouchPhase.Ended) {
					lookFingerId = NO_FINGER;

					Vector2 stroke = touch.position - lookStartPosition;
					if (Time.time - lookStartTime < MAX_SWIPE_TIME && stroke.magnitude >= MIN_SWIPE_LENGTH) {
						OnSwipe(SwipeDirection(stroke));
					}
				}
				else if (touch.phase == TouchPhase.Canceled) {
					lookFingerId = NO_FINGER;
				}
			}
		}
	}

	private void OnSwipe(int direction) {
		Debug.Log("BespokeControls: OnSwipe() - direction is " + direction);

		if (GamePlayManager.Instance.PlayerState == ePlayerState.ThirdPersonStrugglingWithCrawler) {
			struggleSwipeCount++;
			if (struggleSwipeCount >= STRUGGLE_SWIPES_TO_KILL) {
				struggleSwipeCount = 0;
				GamePlayManager.Instance.OnKillCrawler();
			}
		}
		else if (GamePlayManager.Instance.IsInFirstPerson) {
			FirstPersonAnimationControl.Instance.AnimationAttack(direction);
		}
	}
}
