using UnityEngine;

/// <summary>
/// Turns the screen to the device's landscape orientation, checked at most once a second.
/// </summary>
public class DisplayManager : MonoBehaviour {
	public static DisplayManager Instance { get; private set; }

	private const float NEXT_ORIENTATION_CHECK_TIME = 1.0f;

	private float nextOrientationCheck = 0.0f;

	void Awake() {
		Instance = this;
	}

	/// Check (periodically) whether the device orientation differs from the screen's, so as not to cause lag in app
	public void CheckDeviceDisplayOrientation() {
		if (Time.realtimeSinceStartup >= nextOrientationCheck) {
			nextOrientationCheck = Time.realtimeSinceStartup + NEXT_ORIENTATION_CHECK_TIME;

			if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft) {
				Debug.Log("DisplayManager: CheckDeviceDisplayOrientation() - turning to LandscapeLeft");
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
			else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight) {
				Debug.Log("DisplayManager: CheckDeviceDisplayOrientation() - turning to LandscapeRight");
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
		}
	}
}
