using UnityEngine;
using System.Collections;


/// <summary>
/// Single instance reached through Instance; InitialiseAudioSources and InitialiseGameMusic must
/// run before any play or fade call.
/// </summary>
public class AudioController : MonoBehaviour {
	
	/// <summary>
	/// AudioSource attached to firstperson used for hit sfx
	/// </summary>
	AudioSource firstPersonAudioSource;
	
	/// <summary>
	/// AudioSource attached to weapon used for swipe sfx
	/// </summary>
	AudioSource weaponAudioSource;

    public AudioSource gameMusicAudioSource;
	public AudioSource jukeboxAudioSource;

		
	public AudioClip sfxHitEnemy;
	public AudioClip sfxHitGlass;
	public AudioClip sfxHitWall;
	public AudioClip sfxHitWood;
	public AudioClip sfxSwipe;
	
	public AudioClip musicGame;
	public AudioClip musicClimax;
	
	GameObject tempObj;
	
	AudioFadeInOut gameMusic;
	
	bool musicClimaxPlaying;
	
	public static AudioController Instance{
		
		get; private set;
	}
	
	public void PlaySwipe() {
				
		// PlayOneShot lets repeated hits overlap instead of cutting each other off.
		weaponAudioSource.PlayOneShot(sfxSwipe);
	}
	
	public void PlayHitEnemy() {
				
		firstPersonAudioSource.PlayOneShot(sfxHitEnemy);
	}

	public void PlayHitGlass() {
				
		firstPersonAudioSource.PlayOneShot(sfxHitGlass);
	}
	
	public void PlayHitWood() {
				
		firstPersonAudioSource.PlayOneShot(sfxHitWood);
	}

	public void PlayHitWall() {
				
		firstPersonAudioSource.PlayOneShot(sfxHitWall);
	}
	
	
	// initialise aduio sources before you play anything
	public void InitialiseAudioSources() {
		firstPersonAudioSource = AudioSourceFirstPerson.Instance.Source;
		
		weaponAudioSource	= AudioSourceWeapon.Instance.Source;

    }

    public void InitialiseGameMusic() {

        gameMusic = gameMusicAudioSource.gameObject.GetComponent<AudioFadeInOut>();
        // Stop first so the fade starts the new clip from its beginning.
        gameMusicAudioSource.Stop();
        gameMusicAudioSource.clip = musicGame;
        if (GameOptions.MusicOn) gameMusic.FadeIn();
    }

    public void FadeOutGameMusic()
    {
        if (GameOptions.MusicOn)
            gameMusic.FadeOut();
    }


	public void PlayMainMusic()
	{
		if(GameOptions.MusicOn){
            StartCoroutine(PollFadeIn(musicGame));
			// Set right away, while the fade coroutine may still be fading the old clip.
			gameMusicAudioSource.loop = true;
        }
	}
	
	public void PlayClimax()
	{	
		if(GameOptions.MusicOn){

			// if clip is not climax clip then only we need to do the normal stuff
			if(gameMusicAudioSource.clip != musicClimax){
				// Started by name so StopMusic and StopClimax can stop it with StopCoroutine by
				// name.
				StartCoroutine("PollClimax");
			}else{
				if(!gameMusicAudioSource.isPlaying){
					// assuming someone already started climax while another took out
					StartCoroutine("PollClimax");
				}
			}
		}
	}
	

	public void StopMusic()
	{		
		// Need to stop the poll climax coroutine if it is playing or paused by the jukebox
		if(gameMusicAudioSource.clip == musicClimax){
			StopCoroutine("PollClimax");
		}
		
		// The game music source is stopped even with music turned off.
		gameMusicAudioSource.Stop();
		
		if (jukeboxAudioSource.isPlaying) {
			StopCoroutine("PollJukeBox");
			jukeboxAudioSource.Stop();
		}
	}
	
	
	// This is a public function to be used by the jukebox to stop the climax clip if it is playing and is called from inside the juke box logic
	public void StopClimax()
	{
		if(GameOptions.MusicOn){
			if(gameMusicAudioSource.clip == musicClimax && gameMusicAudioSource.isPlaying){
				StopCoroutine("PollClimax");
				// start the main music again skipping the normal gameplay check

				PlayMainMusic();
			}
		}
		
	}
	
	public void PlayJukeBox()
	{
		if(GameOptions.MusicOn){
			// start Coroutine - we are going to pause the existing audiosource and play the juke box audioSource
			if(!jukeboxAudioSource.isPlaying)
				StartCoroutine("PollJukeBox");

		}
	}
	
	 // Use this for initialization
	void Awake (){
		

			
		Instance = this;
	

	}
	
	void Start () {
	}
	
	
	IEnumerator PollJukeBox()
	{

		// Pause, not Stop, so the game music resumes where it left off.
		gameMusicAudioSource.Pause();
		jukeboxAudioSource.Play();
		
		// Polled once a second, so resuming can lag the jukebox end by up to a second.
		while (jukeboxAudioSource.isPlaying){
			
			yield return new WaitForSeconds(1.0f);
		}
		gameMusicAudioSource.Play();
		
		// The hit count goes back to zero only once the jukebox track has ended.
		GamePlayManager.Instance.JukeBoxHitCount = 0;
	
		yield return null;
	}

	
	IEnumerator PollClimax()
	{
        Debug.Log("AudioController: PollClimax...");
        musicClimaxPlaying = true;    // So we would be playing the climax for now

        yield return StartCoroutine(PollFadeIn(musicClimax));

        // Climax plays once; the wait below ends when it finishes, and main music comes back in a
        // loop. While the jukebox has it paused, the climax has not finished.
        gameMusicAudioSource.loop = false;
		
        while (gameMusicAudioSource.isPlaying || jukeboxAudioSource.isPlaying) {
            yield return new WaitForSeconds(1.0f);
        }
		    	
		musicClimaxPlaying			= false;
	
		PlayMainMusic();
	}

    IEnumerator PollFadeIn(AudioClip musicClip)
    {
        Debug.Log("AudioController: PollFadeIn...");

        if (gameMusicAudioSource.isPlaying)
        {
            gameMusic.FadeOut();

            // Waits frame by frame until the fade-out reports done, so the clip is never swapped
            // mid-fade.
            while (!gameMusic.FadedOut)
            {
                yield return null;
            }
        }
        Debug.Log("AudioController: PollFadeIn...fading in new clip");

        gameMusicAudioSource.clip = musicClip;
        Debug.Log("AudioController: PollFadeIn...gameMusicAudioSource.clip set to " + gameMusicAudioSource.clip);
        gameMusic.FadeIn();

        yield return null;
    }

}
