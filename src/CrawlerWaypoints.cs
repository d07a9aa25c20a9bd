/*
 * Collects the child transforms of this object as crawler waypoints at Start and hands out the
 * position of a randomly chosen one.
 */
using UnityEngine;

public class CrawlerWaypoints : MonoBehaviour {
	
	public Transform[] crawlerWaypoints;
	private int maxWaypoints;
	
	void Awake() {		
	}
	
	// Use this for initialization
	void Start () {
		FindWayPoints();
	}
	
	private void FindWayPoints() {
		Debug.Log("CrawlerWaypoints: FindWayPoints - collecting waypoints");
										
		crawlerWaypoints = transform.GetComponentsInChildren<Transform>();		
		maxWaypoints = crawlerWaypoints.Length;
	}
	
	// called by Crawler
	public Vector3 GetRandomDestination() {
		// Starts at 1 to skip this object's own transform, which the GetComponentsInChildren call
		// also returns.
		int random = Random.Range(1, maxWaypoints);
		return crawlerWaypoints[random].position;	
	}	
}
