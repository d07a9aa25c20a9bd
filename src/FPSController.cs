using UnityEngine;

/// <summary>
/// Moves and turns the player from BespokeControls: the move stick walks the CharacterController,
/// the look finger turns the player about Y and tilts the "Main Camera" child.
/// </summary>
public class FPSController : MonoBehaviour {

	private const float WALK_SPEED = 3.0f;		// metres per second at full stick
	private const float LOOK_SPEED = 0.2f;		// degrees per pixel
	private const float MAX_PITCH = 60.0f;		// degrees up or down

	/// <summary>
	/// True while the camera tilt is inverted; PauseManager sets it when Invert Camera is toggled.
	/// </summary>
	public static bool CameraInvertedChanged;

	private CharacterController characterController;
	private Transform cameraTransform;
	private float pitch = 0.0f;

	void Awake() {
		CameraInvertedChanged = GameOptions.CameraInverted;
		characterController = GetComponent<CharacterController>();
		cameraTransform = transform.Find("Main Camera");
	}

	void Update() {
		if (BespokeControls.Instance == null)
			return;

		Vector2 moveInput = BespokeControls.Instance.MoveInput;
		Vector2 lookDelta = BespokeControls.Instance.LookDelta;

		// Moved every frame, even by zero, so touching crawlers are still reported.
		Vector3 motion = (transform.forward * moveInput.y + transform.right * moveInput.x) * WALK_SPEED * Time.deltaTime;
		characterController.Move(motion);

		transform.Rotate(0.0f, lookDelta.x * LOOK_SPEED, 0.0f);

		float tilt = -lookDelta.y * LOOK_SPEED;
		if (CameraInvertedChanged)
			tilt = -tilt;
		pitch = Mathf.Clamp(pitch + tilt, -MAX_PITCH, MAX_PITCH);

		Vector3 cameraAngles = cameraTransform.localEulerAngles;
		cameraAngles.x = pitch;
		cameraTransform.localEulerAngles = cameraAngles;
	}
}
