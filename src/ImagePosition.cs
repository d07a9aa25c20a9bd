using UnityEngine;

public class ImagePosition : MonoBehaviour {
	// use this to get viewport co-ordinates
	public Camera cameraToUse;

	// position co-ordinates for when the device is an iPad/iPod
	public Vector3 iPadPosition;

	// position co-ordinates for when the device is an iPhone
	public Vector3 iPhonePosition;

	// position co-ordinates for when the device is none of the above (i.e. android), we will use default position here
	public float defaultXPos;
	public float defaultYPos;

	// track the position using these variables
	private float xPos;
	private float yPos;


	// Use this for initialization
	private void Start () {
		// set to default values - we only need these values whatever the device
		xPos = defaultXPos;
		yPos = defaultYPos;

		// set the image at the viewport top position left x and y
		transform.position = cameraToUse.ViewportToWorldPoint(new Vector3(xPos, yPos, transform.position.z));
	}
}
