using UnityEngine;
using System.Collections;

// Controls the 3D in-game minimap: switches between the ground floor and upper floor views as the player ascends/descends, and flashes the 'Head Upstairs' / 'Head Downstairs' messages.

public class MiniMapManager : MonoBehaviour {
	public const float MINI_MAP_GRABBER_UPSTAIRS_Y_REF = 3.0f;
	public const float MINI_MAP_GRABBER_DOWNSTAIRS_Y_REF = 2.0f;

	// this is the player's Y position where the minimap is switched to the upstairs or downstairs view respectively
	public const float MINI_MAP_PLAYER_UPSTAIRS_Y_REF = 2.2f;
	public const float MINI_MAP_PLAYER_DOWNSTAIRS_Y_REF = 1.5f;

	private const string strHeadUpstairs = "Head Upstairs";
	private const string strHeadDownstairs = "Head Downstairs";

	// the 'Head Upstairs' text and the 'Head Downstairs' text
	public Renderer headUpstairs;
	public Renderer headDownstairs;

	private const float DEFAULT_X = 960f;
	private float xPos;
	private float yPos;
	private Transform thisTransform;
	private Camera thisCamera;
	private Transform playerTransform;
	private Vector3 gndFloorPosition;
	private Vector3 upperFloorPosition;

	private Renderer floorMsgToShow;

	private GamePlayManager gamePlayManager;
	private CrawlerManager crawlerManager;
	private GrabberManager grabberManager;

	private bool flashingMessage;				// bool indicating whether we're currently flashing a message
	private bool changedFloor;					// bool indicating whether map has just changed floor

	private const float MINI_MAP_UPPER_FLOOR_POS_Y = 6f;
	private const float MINI_MAP_GND_FLOOR_POS_Y = 3f;

	public Vector3 currentScreenPos;
	public Vector3 newScreenPos;

	public int screenWidthX = 0;

	public float posX;
	public float screenWidth;
	public float screenHeight;
	public float screenRatio;
	public float screenInverseRatio;
	public float screenAdjustedRatio;
	public float screenDPI;
	
	public float scaledMapXPos;

	// the width of the overall map, including the score panel space required
	public float PIXEL_LENGTH_OF_MAP = 10f;


	public static MiniMapManager Instance {get; private set;}
	private void Awake () {
		Instance = this;

		thisTransform = transform;
		thisCamera = GetComponent<Camera>();
		thisCamera.enabled = false;

		// Check screen size and adjust position of Minimap if necessary
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		screenRatio = screenWidth / screenHeight;
		screenInverseRatio = screenHeight / screenWidth;
		screenAdjustedRatio = (screenWidth - PIXEL_LENGTH_OF_MAP) / screenHeight;

		screenDPI = Screen.dpi;

		scaledMapXPos = screenWidth * 0.55f;

		Vector3 tempPos = thisTransform.localPosition;
		if (screenWidth > DEFAULT_X) {
			// Screens wider than the 960 reference push the camera's local x out; e.g. at 1920
			// wide, 1.0x + 0.5x = 1.5 times the original x. At 960 or narrower it is left as
			// placed.
			tempPos.x = thisTransform.localPosition.x + ((screenWidth - DEFAULT_X)/ DEFAULT_X) * thisTransform.localPosition.x / 2f;
			thisTransform.localPosition = tempPos;
		}

		// Both floor positions share the x and z of the possibly adjusted camera, so this must run
		// after the width adjustment above.
		upperFloorPosition = gndFloorPosition = thisTransform.position;

		gndFloorPosition.y = MINI_MAP_GND_FLOOR_POS_Y;
		upperFloorPosition.y = MINI_MAP_UPPER_FLOOR_POS_Y;

		Debug.Log("MiniMapManager: Awake - calling Initialise() ");
		Initialise();
	}

	/// <summary>
	/// Safe to call again between games: it re-fetches the managers, hides both floor messages and
	/// stops every coroutine, including PollMiniMap.
	/// </summary>
	public void Initialise() {

		// cache the manager instances
		gamePlayManager = GamePlayManager.Instance;
		crawlerManager = CrawlerManager.Instance;
		grabberManager = GrabberManager.Instance;

		Debug.Log("MiniMapManager: Initialise - calling DisableGrabberLocationTexts() ");
		DisableGrabberLocationTexts();

		Debug.Log("MiniMapManager: Initialise - StopAllCoroutines ");
		StopAllCoroutines();

		flashingMessage = false;
		changedFloor = false;
	}
	
	/// <summary>
	/// Needs Initialise to have cached gamePlayManager first; the map always restarts on the ground
	/// floor view.
	/// </summary>
	public void StartMiniMapRefresh() {
		thisCamera.enabled = true;

		// ensure grabber location texts are disabled
		DisableGrabberLocationTexts();

		// ensure we're on the ground floor map
		thisTransform.position = gndFloorPosition;
		playerTransform = gamePlayManager.PlayerTransform;

		Debug.Log("MiniMapManager: StartMiniMapRefresh - StartCoroutine(PollMiniMap) ");

		// Started by name so StopMiniMapRefresh can stop it with StopCoroutine by the same string;
		// calling this twice without stopping runs two pollers.
		StartCoroutine("PollMiniMap");
	}

	public void StopMiniMapRefresh() {
		Debug.Log("MiniMapManager: StopMiniMapRefresh - StopCoroutine(PollMiniMap) ");
		StopCoroutine("PollMiniMap");

		Debug.Log("MiniMapManager: StopMiniMapRefresh - calling DisableGrabberLocationTexts() ");
		DisableGrabberLocationTexts();

		thisCamera.enabled = false;
	}

	/// <summary>
	/// Clearing flashingMessage lets the next FlashMessage start its loop; otherwise it would exit
	/// at once.
	/// </summary>
	public void DisableGrabberLocationTexts() {
		Debug.Log("MiniMapManager: DisableGrabberLocationTexts - StopCoroutine(FlashMessage) ");
		StopCoroutine("FlashMessage");
		flashingMessage = false;

		headUpstairs.enabled = false;
		headDownstairs.enabled = false;
	}

	/// <summary>
	/// The message is shown straight away; FlashMessage then hides and shows it every FlashTimer
	/// seconds.
	/// </summary>
	public void DisplayHeadUpstairs() {
		headDownstairs.enabled = false;

		headUpstairs.enabled = true;
		floorMsgToShow = headUpstairs;

		Debug.Log("MiniMapManager: DisplayHeadUpstairs - StartCoroutine(FlashMessage) ");
		StartCoroutine("FlashMessage");
	}
	
	public void DisplayHeadDownstairs() {
		headUpstairs.enabled = false;

		headDownstairs.enabled = true;
		floorMsgToShow = headDownstairs;

		Debug.Log("MiniMapManager: DisplayHeadDownstairs - StartCoroutine(FlashMessage) ");
		StartCoroutine("FlashMessage");
	}

	void Start() {
	}

	/// <summary>
	/// Ends by deactivating its own GameObject, so the minimap stays off until something activates
	/// it again.
	/// </summary>
	public void OnDisable() {
		flashingMessage = false;
		Debug.Log("MiniMapManager: OnDisable - StopAllCoroutines() ");

		StopAllCoroutines();

		Debug.Log("MiniMapManager: OnDisable - calling DisableGrabberLocationTexts() ");
		DisableGrabberLocationTexts();

		Debug.Log("MiniMapManager: OnDisable - calling StopMiniMapRefresh() ");
		StopMiniMapRefresh();

		thisTransform.position = gndFloorPosition;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Only one flash loop runs; a second start while flashingMessage is true returns at once, but
	/// floorMsgToShow has already been swapped so the running loop flashes the new message.
	/// </summary>
	IEnumerator FlashMessage() {
		Debug.Log("MiniMapManager: IEnumerator FlashMessage started - flashingMessage is " + flashingMessage);
		if (!flashingMessage) {
			flashingMessage = true;

			while(flashingMessage) {
				yield return new WaitForSeconds(grabberManager.FlashTimer);
				floorMsgToShow.enabled = true;
				yield return new WaitForSeconds(grabberManager.FlashTimer);
				floorMsgToShow.enabled = false;
			}
		}
	}

	IEnumerator PollMiniMap() {
		bool onGroundFloor = true;
		// This local hides the changedFloor field, so the field is never set here.
		bool changedFloor = false;

		thisTransform.position = gndFloorPosition;

		Debug.Log("MiniMapManager: IEnumerator PollMiniMap started ");

		while(true) {			// always running
			if (onGroundFloor) {
				if (playerTransform.position.y > MINI_MAP_PLAYER_UPSTAIRS_Y_REF) {
					// switch to upstairs
					thisTransform.position = upperFloorPosition;
					onGroundFloor = false;
					changedFloor = true;
				}					
			} else {
				if (playerTransform.position.y < MINI_MAP_PLAYER_DOWNSTAIRS_Y_REF) {
					// switch to downstairs
					thisTransform.position = gndFloorPosition;
					onGroundFloor = true;
					changedFloor = true;
				}					
			}

			// Between the two thresholds neither branch runs and the crawler sets keep their last
			// state.
			if (playerTransform.position.y > MINI_MAP_PLAYER_UPSTAIRS_Y_REF) {
				// disable ground floor crawlers if player is on upper floor
				crawlerManager.ActivateGndFloorCrawlers(false);
				crawlerManager.ActivateUpperFloorCrawlers(true);
			} else if (playerTransform.position.y < MINI_MAP_PLAYER_DOWNSTAIRS_Y_REF) {
				// and vice versa
				crawlerManager.ActivateGndFloorCrawlers(true);
				crawlerManager.ActivateUpperFloorCrawlers(false);
			}
			// Polled twice a second, so a floor change can show up to half a second late.
			yield return new WaitForSeconds(0.5f);
		}
	}
}
