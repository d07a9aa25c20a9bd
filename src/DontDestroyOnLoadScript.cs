/*
 * Marks this component's object to survive scene loads, from Awake.
 */
using UnityEngine;

public class DontDestroyOnLoadScript : MonoBehaviour {
	void Awake ()
	{
		DontDestroyOnLoad (this);
	}
}
