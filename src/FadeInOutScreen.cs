/*
 * Fades the attached PackedSprite in over half a second. FadeOut sets FadeOutIsPlaying and starts
 * the PollFadeOut coroutine by name. Each frame the coroutine sets alpha to elapsed time divided
 * by FADE_TIME and keeps the sprite's current RGB. Awake must run first, because it caches the
 * sprite.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The fade screen: FadeOut takes its PackedSprite from clear to opaque.
/// </summary>
public class FadeInOutScreen : MonoBehaviour {
	private const float FADE_TIME = 0.5f;

	private PackedSprite packedSprite;

	public bool FadeOutIsPlaying { get; private set; }

	void Awake() {
		packedSprite = GetComponent<PackedSprite>();
	}

	public void FadeOut() {
		Debug.Log("FadeInOutScreen: FadeOut() called");
		FadeOutIsPlaying = true;
		StartCoroutine("PollFadeOut");
	}

	IEnumerator PollFadeOut() {
		Color fadeColor = packedSprite.Color;
		float fadeTime = 0.0f;

		while (fadeTime < FADE_TIME) {
			fadeColor.a = fadeTime / FADE_TIME;
			packedSprite.SetColor(fadeColor);
			yield return null;
			fadeTime += Time.deltaTime;
		}

		// The loop ends before alpha reaches 1 (a last pass at 0.48 s gives 0.96), so full opacity
		// is set here.
		fadeColor.a = 1.0f;
		packedSprite.SetColor(fadeColor);
		FadeOutIsPlaying = false;
	}
}
