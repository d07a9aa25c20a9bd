using UnityEngine;
using System.Collections;

public class LoadingScreenManager : MonoBehaviour {
    // keep a static reference to this object
    public static LoadingScreenManager Instance { get; private set; }


    void Awake() {
        Instance = this;
        thisAnimation = GetComponent<Animation>();
        // ClampForever keeps normalizedTime growing past 1, which the tutorial loop needs to
        // detect the first play-through.
        thisAnimation.wrapMode = WrapMode.ClampForever;

        // @Hack - else animation looping will not occur
        Debug.Log("LoadingScreenManager: Awake()");
        // Kept across scene loads so GamePlayManager can poll it from the game scene.
        DontDestroyOnLoad(this);
    }

    public bool TutorialPlayedOnceThrough { get; set; }
    private Animation thisAnimation;
	
    void OnEnable() {
        Debug.Log("LoadingScreenManager: OnEnable()");
        thisAnimation.Play();
        // Each enable restarts the tutorial check, so GamePlayManager waits for a full
        // play-through again.
        TutorialPlayedOnceThrough = false;
		StartCoroutine("StartTutorialLooping");
	}


    private IEnumerator StartTutorialLooping() {
        Debug.Log("LoadingScreenManager: StartTutorialLooping()");
		while( TutorialPlayedOnceThrough == false) {			// keep playing on a loop until the object is destroyed
            // Passes 1 only after one full play-through of the Tutorial clip.
            if (thisAnimation["Tutorial"].normalizedTime > 1.0f) {
				yield return new WaitForSeconds(0.5f);		// wait for a little bit before looping the animation						
                TutorialPlayedOnceThrough = true;
                // After the first full play the clip loops, and the while loop ends.
                thisAnimation.wrapMode = WrapMode.Loop;
            }
			yield return null;
		}
        Debug.Log("LoadingScreenManager: StartTutorialLooping() ended");
	}
}
