/*
 * Spawns one grabber at the respawn start point when the scene starts, using the 5G prefab on
 * high-end devices and the 4G one otherwise, and keeps its Grabber script. StartGrabber runs a
 * timed coroutine that moves the same object to a randomized respawn point and restarts it.
 * CleanUp cancels a pending respawn. FlashTimer, GrabberHit and CleanUp go through the stored
 * script, so Start must have run first.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GrabberManager : MonoBehaviour {
	
	public GameObject grabberPrefab4G;
	public GameObject grabberPrefab5G;
	private GameObject grabberGameObject;
	
	private Transform tempTransform;
	
	private Grabber scriptGrabber;

	List<GameObject> grabberList = new List<GameObject>();
	
	Vector3 resetPosition = new Vector3(0, -200, 0);

	
	public static GrabberManager Instance{ get; private set; }
	
	public float FlashTimer {
		
		get {
			return scriptGrabber.FlashTimer;
		}
	}

	
	public void StartGrabber() {

        RespawnGrabber();
	}	
	
	public void GrabberHit() {

		scriptGrabber.GrabberHit();
		
	}



	public void RespawnGrabber() {
		
        // Started by name so CleanUp's StopCoroutine by name can cancel it; each call starts
        // another wait.
        StartCoroutine("PollRespawnGrabber");
    }    
	
	
	public void CleanUp() {		
		StopCoroutine("PollRespawnGrabber");
		scriptGrabber.CleanUp();
	}	
	
	private void Awake() {
		Instance = this;	
	}
	
	
	void Start () {
		CreateGrabber();
	}
	
	
	private void OnDisable() {

	}


	void CreateGrabber() {
				
		int index = RespawnPoints.Instance.GrabberStartPointIndex;
		
		tempTransform = RespawnPoints.Instance.GrabberRespawnPoint(index);

        if(GameMain.Instance.IsHighEndDevice) {
			grabberGameObject = Instantiate(grabberPrefab5G, tempTransform.position, tempTransform.rotation) as GameObject;
		}
		else {
			grabberGameObject = Instantiate(grabberPrefab4G, tempTransform.position, tempTransform.rotation) as GameObject;
		}

		scriptGrabber = grabberGameObject.GetComponent<Grabber>();
		scriptGrabber.Initialise();
    }



    private IEnumerator PollRespawnGrabber() {
		
		// ensure some time has passed
		float randomAppearanceTime = Random.Range(10, 20);
		
		// The int overload of Random.Range excludes the maximum, so the wait is 10 to 19 whole
		// seconds.
		yield return new WaitForSeconds(randomAppearanceTime);
		

		tempTransform = RespawnPoints.Instance.GetGrabberRandomizedRespawnPoint();
		
		grabberGameObject.transform.position = tempTransform.position;
		grabberGameObject.transform.rotation = tempTransform.rotation;
		
		scriptGrabber.enabled = true;
		
		scriptGrabber.StartGrabber();
    }    
}
