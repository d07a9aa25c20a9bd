/*
 * Enables this object's Crawler when its renderer comes into view, and disables it when it leaves
 * view only if it is on another floor or far from the player.
 */
using UnityEngine;
using System;

public class OnVisibleActive : MonoBehaviour {
	
	public Crawler scriptCrawler;
	public Transform playerTransform;
	
	private Transform thisTransform;
	
	void Start () 
	{
		scriptCrawler	= GetComponent<Crawler>();
		thisTransform 	= transform;
		playerTransform	= GamePlayManager.Instance.PlayerTransform;
		
	}
	
	void OnBecameVisible()
	{
		// can make me active
		scriptCrawler.enabled = true;
		Debug.Log("Crawler became visible");
		
	}
	
	void OnBecameInvisible()
	{
		// should make me inactive
		if (Math.Abs(playerTransform.position.y - thisTransform.position.y) > 2f ){
			scriptCrawler.enabled = false;
			Debug.Log("Crawler became invisible as not on same floor");

		}else
		{		
			// Squared distance 20 is about 4.47 units. A crawler 3 units away scores 9 and stays
			// enabled.
			if (((playerTransform.position - thisTransform.position).sqrMagnitude) > 20f){		
				scriptCrawler.enabled = false;
				Debug.Log("Crawler became invisible as too far");
			}
		}
	}
}
