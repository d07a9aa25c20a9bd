using UnityEngine;

/// <summary>
/// The third-person camera on /Player/3rdPersonCam: its place behind the player, and a spot around
/// the player with no wall in the way for the struggle.
/// </summary>
public class ThirdPersonCamManager : MonoBehaviour {

	private const float CAMERA_DISTANCE = 3.0f;		// from the player, level
	private const float CAMERA_HEIGHT = 1.5f;		// above the player's position
	private const float TARGET_HEIGHT = 1.0f;		// the point looked at, above the player's position
	private const int WALL_LAYER_MASK = 1 << Globals.LAYER_WALL;

	public static ThirdPersonCamManager Instance { get; private set; }

	private Transform thisTransform;
	private Vector3 defaultLocalPosition;
	private Quaternion defaultLocalRotation;
	private RaycastHit hit;

	void Awake() {
		Instance = this;

		thisTransform = transform;
		defaultLocalPosition = thisTransform.localPosition;
		defaultLocalRotation = thisTransform.localRotation;
	}

	/// <summary>
	/// Puts the camera back at its place behind the player.
	/// </summary>
	public void Initialise() {
		thisTransform.localPosition = defaultLocalPosition;
		thisTransform.localRotation = defaultLocalRotation;
	}

	/// <summary>
	/// Tries behind, left, right and in front of the player, in that order, and takes the first
	/// spot from which no wall blocks the view of the player; when all are blocked, behind.
	/// </summary>
	public void SwitchToUnobscuredThirdPersonCamera() {
		Transform player = GamePlayManager.Instance.PlayerTransform;
		Vector3 target = player.position + Vector3.up * TARGET_HEIGHT;
		Vector3[] directions = { -player.forward, -player.right, player.right, player.forward };
		Vector3 cameraPosition = CameraSpot(player, directions[0]);

		foreach (Vector3 direction in directions) {
			Vector3 spot = CameraSpot(player, direction);
			Vector3 toTarget = target - spot;

			if (!Physics.Raycast(spot, toTarget.normalized, out hit, toTarget.magnitude, WALL_LAYER_MASK)) {
				cameraPosition = spot;
				break;
			}
		}

		Debug.Log("ThirdPersonCamManager: SwitchToUnobscuredThirdPersonCamera() - camera at " + cameraPosition);
		thisTransform.position = cameraPosition;
		thisTransform.rotation = Quaternion.LookRotation(target - cameraPosition);
	}

	private Vector3 CameraSpot(Transform player, Vector3 direction) {
		return player.position + direction * CAMERA_DISTANCE + Vector3.up * CAMERA_HEIGHT;
	}
}
