using UnityEngine;
using System.Collections;

/// <summary>
/// Fades its AudioSource in from silence or out to a stop. Each fade stops the other, so the last
/// call wins.
/// </summary>
public class AudioFadeInOut : MonoBehaviour {
	private const float FADE_TIME = 1.0f;

	private AudioSource audioSource;

	/// <summary>
	/// True from the end of a FadeOut until the next FadeIn.
	/// </summary>
	public bool FadedOut { get; private set; }

	void Awake() {
		audioSource = GetComponent<AudioSource>();
	}

	public void FadeIn() {
		Debug.Log("AudioFadeInOut: FadeIn() called");
		StopCoroutine("PollFadeOut");
		FadedOut = false;
		audioSource.volume = 0.0f;
		audioSource.Play();
		StartCoroutine("PollFadeIn");
	}

	public void FadeOut() {
		Debug.Log("AudioFadeInOut: FadeOut() called");
		StopCoroutine("PollFadeIn");
		StartCoroutine("PollFadeOut");
	}

	IEnumerator PollFadeIn() {
		while (audioSource.volume < 1.0f) {
			yield return null;
			float volume = audioSource.volume + Time.deltaTime / FADE_TIME;
			audioSource.volume = (volume > 1.0f) ? 1.0f : volume;
		}
	}

	IEnumerator PollFadeOut() {
		while (audioSource.volume > 0.0f) {
			yield return null;
			float volume = audioSource.volume - Time.deltaTime / FADE_TIME;
			audioSource.volume = (volume < 0.0f) ? 0.0f : volume;
		}

		audioSource.Stop();
		FadedOut = true;
	}
}
