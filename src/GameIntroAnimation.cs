/*
 * Runs a two-stage camera intro by playing the "Intro" clip and then the "Start" clip, each once,
 * and sets PlayIsFinished when both end. Awake publishes the instance, and Start caches the
 * components, hides the camera and resets the clips through Initialise. PlayIntro runs the
 * PollPlay coroutine, which also starts ThirdPersonAnimationControl's intro.
 */
using UnityEngine;
using System.Collections;

public class GameIntroAnimation : MonoBehaviour
{
	Animation thisAnimation;
	Camera thisCamera;
	public static GameIntroAnimation Instance { get; private set; }
	public bool PlayIsFinished { get; private set; }
	
	string strIntro = "Intro";
	string strStart = "Start";
	
	public void PlayIntro()
	{
		// Once both clips have finished, later calls do nothing until Initialise clears the flag.
		if(!PlayIsFinished)
			StartCoroutine("PollPlay");
	}
	public void DisableIntroCamera()
	{
		gameObject.SetActive(false);
	}
	
	public void Initialise()
	{
		thisAnimation.Rewind();
		// Both clips share layer 0, and Start has weight 0, so only Intro contributes until Start
		// is played.
		thisAnimation[strIntro].layer = 0;
		thisAnimation[strIntro].enabled = true;
		thisAnimation[strIntro].wrapMode = WrapMode.Once;
		thisAnimation[strIntro].weight = 1;
		thisAnimation[strStart].layer = 0;
		thisAnimation[strStart].enabled = true;
		thisAnimation[strStart].wrapMode = WrapMode.Once;
		thisAnimation[strStart].weight = 0;
		thisAnimation.Stop();
		PlayIsFinished = false;
	}
	
	void Awake()
	{
		Instance = this;
		
	}
	// Use this for initialization
	void Start ()
	{
		thisAnimation = this.animation;
		thisCamera = this.GetComponent<Camera>();
		thisCamera.enabled = false;
		if(thisAnimation == null)
			Debug.LogWarning("GameIntroAnimation: animation component not found");
		else
			Debug.Log("GameIntroAnimation: animation component found");
		Initialise();
	}
	
	void OnDisable()
	{
		gameObject.SetActive(false);
	}
	
	IEnumerator PollPlay()
	{
		//wait for the animation to finish
		
		thisAnimation[strIntro].weight = 1;
		Debug.Log("GameIntroAnimation: PollPlay()");
		ThirdPersonAnimationControl.Instance.PlayIntro();
		thisAnimation.Play(strIntro, PlayMode.StopAll);
		// The camera is enabled only at the end of the frame in which Intro started.
		yield return new WaitForEndOfFrame();
		thisCamera.enabled = true;
		Debug.Log("GameIntroAnimation: PollPlay - strIntro");
		// This polls once per frame, and the WrapMode.Once clip stops playing when it ends.
		while(thisAnimation.IsPlaying(strIntro))
			yield return null;
		
		Debug.Log("GameIntroAnimation: PollPlay - strStart");
		thisAnimation.Play(strStart, PlayMode.StopAll);
		

		while(thisAnimation.IsPlaying(strStart))
			yield return null;
		PlayIsFinished = true;
	}
}
