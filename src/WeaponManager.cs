using UnityEngine;

/// <summary>
/// Tests a swing: a ray from the player's main camera along its view, within the weapon's reach.
/// </summary>
public class WeaponManager : MonoBehaviour {

	private const float WEAPON_REACH = 2.5f;
	/// <summary>
	/// The layers a swing cares about: wall, grabber, crawler, glass, wood and jukebox.
	/// </summary>
	private const int WEAPON_LAYER_MASK = (1 << Globals.LAYER_WALL) | (1 << Globals.LAYER_GRABBER) | (1 << Globals.LAYER_CRAWLER)
										| (1 << Globals.LAYER_GLASS) | (1 << Globals.LAYER_WOOD) | (1 << Globals.LAYER_JUKEBOX);

	public static WeaponManager Instance { get; private set; }

	private Transform cameraTransform;
	private RaycastHit hit;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Called once the player and its arms are in place.
	/// </summary>
	public void Initialise() {
		cameraTransform = GameObject.Find("/Player/Main Camera").transform;
		Debug.Log("WeaponManager: Initialise()");
	}

	/// <summary>
	/// Returns the layer of the nearest thing hit (12, 13, 14, 20, 21 or 22) with its transform,
	/// or 0 and null. The direction does not change the ray.
	/// </summary>
	public int DidWeaponHit(int attackDirection, out Transform enemyHit) {
		if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, WEAPON_REACH, WEAPON_LAYER_MASK)) {
			enemyHit = hit.transform;
			return hit.transform.gameObject.layer;
		}

		enemyHit = null;
		return 0;
	}
}
