/*
 * Exposes the most recently awakened listener through a static Instance set in Awake, along with
 * public fields that describe a prompt's state and the last button clicked.
 */
using UnityEngine;

public class EtceteraEventListener : MonoBehaviour
{	
	public delegate void ResultHandler( iOSPromptResultType result );
	public enum iOSPromptResultType { waiting, okay, cancelled };
	
	private static EtceteraEventListener _instance;

	public bool iOSPromptActive;
	public string lastButtonClicked;
	public iOSPromptResultType iOSPromptResult;

	public static EtceteraEventListener Instance {
		get { return _instance; }
	}


	void Awake()
	{
		_instance = this;
	}

}
