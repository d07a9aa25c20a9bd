/*
 * Plays the attached animation whenever this component is enabled, then disables itself when
 * playback ends.
 */
using UnityEngine;
using System.Collections;

public class StruggleFlash : MonoBehaviour {

	void Start () {
	
	}
	void OnEnable() {
		StartCoroutine(PlayStruggleFlash());
	}

	IEnumerator PlayStruggleFlash() {
		animation.Play ();
		while (animation.isPlaying) {
			yield return null;
		}
		enabled = false;
	}
}
