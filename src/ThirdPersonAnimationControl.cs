/*
 * Drives the Animation component that GamePlayManager exposes for the third-person character.
 * Initialise stops every clip, PlayIntro plays the intro clip once, and OnAttackedByCrawler loops
 * the struggle clip until another call stops it.
 */
using UnityEngine;

/// <summary>
/// Plays the third-person character's clips: the intro, and the struggle when a crawler lands on
/// the player's face.
/// </summary>
public class ThirdPersonAnimationControl : MonoBehaviour {

	const string strIntro = "intro";
	const string strStruggle = "struggle";

	public static ThirdPersonAnimationControl Instance { get; private set; }

	void Awake() {
		Instance = this;
	}

	public void Initialise() {
		Debug.Log("ThirdPersonAnimationControl: Initialise()");
		GamePlayManager.Instance.ThirdPersonCharacterAnimation.Stop();
	}

	public void PlayIntro() {
		Debug.Log("ThirdPersonAnimationControl: PlayIntro()");
		Animation thirdPersonAnimation = GamePlayManager.Instance.ThirdPersonCharacterAnimation;
		// The indexer finds the state by name, so the model needs a clip named "intro" (and
		// "struggle" below), or this line throws on null.
		thirdPersonAnimation[strIntro].wrapMode = WrapMode.Once;
		thirdPersonAnimation.Play(strIntro);
	}

	public void OnAttackedByCrawler() {
		Debug.Log("ThirdPersonAnimationControl: OnAttackedByCrawler()");
		Animation thirdPersonAnimation = GamePlayManager.Instance.ThirdPersonCharacterAnimation;
		thirdPersonAnimation[strStruggle].wrapMode = WrapMode.Loop;
		thirdPersonAnimation.Play(strStruggle);
	}
}
