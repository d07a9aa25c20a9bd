using UnityEngine;

public class GamePlayLoad : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
		// Adds the GamePlay scene without unloading the current one.
		Application.LoadLevelAdditive("GamePlay");
	}
}
