using UnityEngine;
using System.Collections;

public class Grabber : MonoBehaviour {
	/// <summary>
	/// Values double as indices into strAnimation for enter..stage9. respawn and none have no clip
	/// name, so they must never be indexed.
	/// </summary>
	public enum AnimationType {
		enter = 0,
		recoil = 1,
		stage1 = 2,
		stage2 = 3,
		stage3 = 4,
		stage4 = 5,
		stage5 = 6,
		stage6 = 7,
		stage7 = 8,
		stage8 = 9,
		stage9 = 10,
		respawn = 11,
		none = 12
	};
	
	/// <summary>
	/// Order must match AnimationType values 0..10.
	/// </summary>
	public string[] strAnimation = {"enter", "recoil", "stage1", "stage2", "stage3", "stage4", "stage5", 
									"stage6", "stage7", "stage8", "stage9"};

	private const float GRABBER_RESPAWN_PAUSE = 2.0f;
	
	private const int MAX_STAGES = 11;
		
	// Naming of strings for animations in Unity
	private const string strEnter  = "enter";
		
	private const string strRecoil = "recoil";
	private const string strStage1 = "stage1";
	private const string strStage2 = "stage2";
	private const string strStage3 = "stage3";
	private const string strStage4 = "stage4";
	private const string strStage5 = "stage5";
	private const string strStage6 = "stage6";
	private const string strStage7 = "stage7";
	private const string strStage8 = "stage8";
	private const string strStage9 = "stage9";
	
	// Growl offset between the two clips
	private const float GROWL_BASE_TIME = 10f;
	private const float GROWL_TIME_OFFSET = 5f;
		
	public AudioClip sfxGrabberGrowl = null;	
	
	public AnimationType currentAttackAnimation = AnimationType.none;
	public AnimationType targetAttackAnimation = AnimationType.none;
	public PackedSprite miniMapGrabber = null;
	public GameObject target = null;
	public bool targetSeen = false;
	
	// Variables for attack stage logic
	public float MAX_STAGE_TIME = 5.0f;
	public float MIN_STAGE_TIME = 2.0f;
	public float ATTACK_TIME_UPDATE = 30.0f;
	public float STAGE_TIME_REDUCTION_FACTOR = 0.8f;
	
	private float flashTimer = 1.0f;
	private float FLASH_RATE = 0.9f;
	public float FlashTimer {
		get { return flashTimer; }
	}
	
	private Transform targetTransform;
	private LODGroup lodGroup;

	private Animation grabberAnim;
	
	private float currentStageTime = 0;
	
	private Transform thisTransform;
	
	private bool grabberHit = false;
	private bool grabberDead = false;
	
	private AudioSource audioSource;
	
	public delegate void UpdateNextStage();
	
	private UpdateNextStage  updateNextStage;
	public void Initialise() {
		target = GameObject.FindGameObjectWithTag("Player");
		targetTransform = target.transform;	
	}
	
	public void StartGrabber() {
		grabberHit = false;
		grabberDead = false;
		currentStageTime = MAX_STAGE_TIME;
		
		StartCoroutine("AnimationEnter");
		StartCoroutine("PollGrabberGrowling");
	}
	
	public void CleanUp() {
		Debug.Log("Grabber: cleanup");
		
		StopAllCoroutines();
		
		animation.Stop();
		HideFlashIndicator();
		
		lodGroup.enabled = false;
	}
	
	public void GrabberHit() {
		grabberHit = true;
	}
	
	// Start corresponds to Awake for setting up
	void Start() {	
		thisTransform = transform;
		
		// setup animations for the Grabber
		animation[strEnter].layer = 5;
		animation[strEnter].weight = 1f;
		animation[strEnter].wrapMode = WrapMode.ClampForever;
		
		animation[strRecoil].layer = 10;
		animation[strRecoil].weight = 1f;
		animation[strRecoil].wrapMode = WrapMode.ClampForever;
		
		// Recoil clip is played once here, but at weight 1 on layer 10, until AnimationEnter sets
		// its weight to 0.
		animation.Play(strRecoil);
		
		animation[strStage1].layer = 15;
		animation[strStage1].weight = 1f;
		animation[strStage1].wrapMode = WrapMode.Loop;
		
		animation[strStage2].layer = 20;
		animation[strStage2].weight = 0.0f;
		animation[strStage2].wrapMode = WrapMode.Loop;
		
		animation[strStage3].layer = 30;
		animation[strStage3].weight = 0.0f;
		animation[strStage3].wrapMode = WrapMode.Loop;
		
		animation[strStage4].layer = 40;
		animation[strStage4].weight = 0.0f;
		animation[strStage4].wrapMode = WrapMode.Loop;
		
		animation[strStage5].layer = 50;
		animation[strStage5].weight = 0.0f;
		animation[strStage5].wrapMode = WrapMode.Loop;
		
		animation[strStage6].layer = 60;
		animation[strStage6].weight = 0.0f;
		animation[strStage6].wrapMode = WrapMode.Loop;
		
		animation[strStage7].layer = 70;
		animation[strStage7].weight = 0.0f;
		animation[strStage7].wrapMode = WrapMode.Loop;
		
		animation[strStage8].layer = 80;
		animation[strStage8].weight = 0.0f;
		animation[strStage8].wrapMode = WrapMode.Loop;
		
		animation[strStage9].layer = 90;
		animation[strStage9].weight = 0.0f;
		animation[strStage9].wrapMode = WrapMode.Loop;
		
		audioSource = GetComponent<AudioSource>();
		
		lodGroup = GetComponent<LODGroup>();
		lodGroup.enabled = false;
		
		HideFlashIndicator();
		
		// Collider stays off until the enter animation is 30% done.
		collider.enabled = false;	
	}
	
	void ReduceGrabberStageTime() {
		// Each recoil scales the stage time by 0.8. From 5: 4, 3.2, 2.56, 2.048, then 1.64 is
		// clamped to 2.
		if (currentStageTime <= MIN_STAGE_TIME) {
			currentStageTime = MIN_STAGE_TIME;
		} else {
			currentStageTime *= STAGE_TIME_REDUCTION_FACTOR;
			if (currentStageTime < MIN_STAGE_TIME) {
				currentStageTime = MIN_STAGE_TIME;
			}
		}
		
	}
	
	IEnumerator FlashGrabberIndicator() {
		Color currentColor = miniMapGrabber.Color;
		
		// 0 <= flashTimer <= FLASH_RATE
		flashTimer = currentStageTime/MAX_STAGE_TIME * FLASH_RATE;

		// do not flick the Grabber mini-map reticule if in recoil animation
		while (currentAttackAnimation != AnimationType.recoil) {
			currentColor.a = 1f;
			miniMapGrabber.SetColor(currentColor);
			yield return new WaitForSeconds(flashTimer);
			
			currentColor.a = 0f;
			miniMapGrabber.SetColor(currentColor);
			yield return new WaitForSeconds(flashTimer);
			
			flashTimer = currentStageTime/MAX_STAGE_TIME * FLASH_RATE;
		}
		
		// MiniMap Grabber Icon - put back on
		currentColor.a = 1f;
		miniMapGrabber.SetColor(currentColor);
	}
	
	private void HideFlashIndicator() {
		Color hideColor = miniMapGrabber.Color;
		hideColor.a = 0f;
		
		miniMapGrabber.SetColor(hideColor);
	}
	
	IEnumerator PollGrabberGrowling() {
		// Growls every 10 to 15 s, re-randomised each time.
		float currentGrowlTime = GROWL_BASE_TIME + Random.Range(0f, GROWL_TIME_OFFSET);
		
		// if grabberDead - StopAllCoroutines would be called
		while (!grabberDead) {
			audioSource.PlayOneShot(sfxGrabberGrowl);
			
			yield return new WaitForSeconds(currentGrowlTime);
			currentGrowlTime = GROWL_BASE_TIME + Random.Range(0f, GROWL_TIME_OFFSET);
		}
	}	
	
	IEnumerator PollPlayClimaxMusic() {
		// Climax music starts 20 s after entry unless a recoil stops this coroutine first.
		yield return new WaitForSeconds(20.0f);
		AudioController.Instance.PlayClimax();
	}
	
	void AnimationEnter() {
		StartCoroutine("PollPlayClimaxMusic");
		
		// 1st stage
		animation[strEnter].weight = 1.0f;
		animation[strRecoil].weight = 0.0f;
		currentAttackAnimation = AnimationType.enter;
		
		lodGroup.enabled = true;
		
		animation.Play(strEnter);
		StartCoroutine("PollAnimationEnter");
	}
	
	IEnumerator PollAnimationEnter() {
		Debug.Log("Grabber: PollAnimationEnter - started ");
		StartCoroutine("FlashGrabberIndicator");
		
		// Wait for half of the Grabber to appear before the Grabber can be hit
		while (animation[strEnter].normalizedTime < 0.3f) {
			yield return null;
		}
		
		// notify the Player to head upstairs if the Grabber is near the demon head
		if (thisTransform.position.y > MiniMapManager.MINI_MAP_GRABBER_UPSTAIRS_Y_REF) {
			if (targetTransform.position.y < MiniMapManager.MINI_MAP_PLAYER_DOWNSTAIRS_Y_REF) {
				// Grabber on 2nd floor, head on 1st floor
				// tell Player to head up the stairs - to the 2nd floor
				Debug.Log("Grabber: PollAnimationEnter - MiniMapManager.Instance.DisplayHeadUpstairs() ");
				MiniMapManager.Instance.DisplayHeadUpstairs();
			}
		} else if (thisTransform.position.y < MiniMapManager.MINI_MAP_GRABBER_DOWNSTAIRS_Y_REF) {
			if (targetTransform.position.y > MiniMapManager.MINI_MAP_PLAYER_UPSTAIRS_Y_REF) {
				// Grabber on 1st floor, head on 2nd floor
				// tell Player to head down the stairs - to the 1st floor
				Debug.Log("Grabber: PollAnimationEnter - MiniMapManager.Instance.DisplayHeadDownstairs() ");
				MiniMapManager.Instance.DisplayHeadDownstairs();	
			}
		}
		
		collider.enabled = true;
		
		// 1st reduction of countdown to next Grabber animation
		StartCoroutine(PollStageTime(AnimationType.stage1));
		
		Debug.Log("Grabber: PollAnimationEnter() finished");
	}
	
	void AnimationRecoil() {
		collider.enabled = false;
		
		StartCoroutine("PollRecoil");
	}
	
	IEnumerator PollRecoil() {
		// stop previous animation loop
		if (currentAttackAnimation != AnimationType.enter) {
			BlendOutCurrentAnimation();
		}
		
		// Zeroed and rewound so BlendInAnimation fades recoil in from nothing and from its start.
		animation[strRecoil].weight = 0.0f;
		animation.Rewind(strRecoil);
		
		// stop the Grabber climax music
		StopCoroutine("PollPlayClimaxMusic");
		AudioController.Instance.StopClimax();
		
		BlendInAnimation(AnimationType.recoil, 0.3f);
		
		// Grabber is off the 1st and 2nd floors - stop the mini-map reticule
		StopCoroutine("FlashGrabberIndicator");
		HideFlashIndicator();

		// Wait for Recoil animation to complete
		while (animation[strRecoil].normalizedTime < 1f) {
			yield return null;
		}
		
		lodGroup.enabled = false;
		
		// 3rd reduction of countdown to next Grabber animation
		StartCoroutine(PollStageTime(AnimationType.respawn));
		
		ScoreManager.Instance.GrabberRecoiled();
		
		// check if need to flash UI or activate other timers
		// eg. Crawler grabber recoil count
		GamePlayManager.Instance.TimerGrabberUpdate();
		
		// first thing to do is make the next attack quicker
		ReduceGrabberStageTime();
	}


	
	void AnimationStage1() {		
		// Stop the preceeding stage's animation
		if (currentAttackAnimation != AnimationType.enter) {
			BlendOutCurrentAnimation();
		}
		
		// Start current stage's animation immediately as the end of Stage 0's is also start of Stage 1's - no need to error check with normalizedTime
		BlendInAnimation(AnimationType.stage1, 0.3f);
		
		// 2nd reduction of countdown to next Grabber animation
		StartCoroutine(PollStageTime(AnimationType.stage2));
	}
	
	void AnimationStage2() {
		BlendOutCurrentAnimation();
		
		BlendInAnimation(AnimationType.stage2, 0.3f);
		
		// countdown to next Grabber animation
		StartCoroutine(PollStageTime(AnimationType.stage3));
	}
	
	void AnimationStage3() {
		BlendOutCurrentAnimation();
		
		BlendInAnimation(AnimationType.stage3, 0.3f);
		StartCoroutine(PollStageTime(AnimationType.stage4));
	}
	
	void AnimationStage4() {
		BlendOutCurrentAnimation();
		
		BlendInAnimation(AnimationType.stage4, 0.3f);
		StartCoroutine(PollStageTime(AnimationType.stage5));
	}
	
	void AnimationStage5() {
		BlendOutCurrentAnimation();
		
		BlendInAnimation(AnimationType.stage5, 0.3f);
		StartCoroutine(PollStageTime(AnimationType.stage6));
	}
	
	void AnimationStage6() {
		BlendOutCurrentAnimation();
		
		BlendInAnimation(AnimationType.stage6, 0.3f);
		StartCoroutine(PollStageTime(AnimationType.stage7));
	}
	
	void AnimationStage7() {
		BlendOutCurrentAnimation();
		BlendInAnimation(AnimationType.stage7, 0.3f);
		
		StartCoroutine(PollStageTime(AnimationType.stage8));
	}
	
	void AnimationStage8() {
		BlendOutCurrentAnimation();
		BlendInAnimation(AnimationType.stage8, 0.3f);
		
		StartCoroutine(PollStageTime(AnimationType.stage9));
	}
	
	void AnimationStage9() {
		// Last stage: no further stage is scheduled, and the player is defeated.
		updateNextStage = null;
		
		BlendOutCurrentAnimation();
		BlendInAnimation(AnimationType.stage9, 0.3f);
		
		GamePlayManager.Instance.DefeatedByGrabber();
	}
	
	/**
	* stands by to wait for totalStageTime to end for the current animation to end
	**/
	IEnumerator PollStageTime(AnimationType nextStage) {
		updateNextStage = null;
		
		// Deadline is fixed now, so a ReduceGrabberStageTime call during the wait does not shorten
		// it.
		float delayTime = Time.time + currentStageTime;
		
		// wait for Grabber entering animation to play first - even if grabberHit
		if (currentAttackAnimation == AnimationType.enter) {
			// The enter wait ends early on a hit. The recoil wait below ignores hits, because the
			// collider is off during recoil.
			while (!grabberHit && animation[strEnter].normalizedTime < 1f) {
				yield return null;
			}
		} else if (currentAttackAnimation == AnimationType.recoil) {
			while (animation[strRecoil].normalizedTime < 1f) {
				yield return null;
			}
		} else {
			while (!grabberHit && delayTime > Time.time) {
				yield return null;
			}
		}
		
		// A hit during enter goes to recoil. A hit in stage N goes to AnimationType N-1; stage1
		// minus one is recoil.
		if (grabberHit) {
			if (currentAttackAnimation == AnimationType.enter) {
				nextStage = AnimationType.recoil;
			} else if (currentAttackAnimation > AnimationType.recoil) {
				nextStage = currentAttackAnimation - 1;
				Debug.Log("Grabber: PollStageTime() - grabberHit TRUE - nextStage is " + nextStage);
			}
			grabberHit = false;
		} 
		
		// One frame gap before switching, so the blend-out and blend-in do not start in the same
		// frame the wait ended.
		yield return null;
		
		switch (nextStage) {
		case AnimationType.enter:
			updateNextStage = AnimationEnter;
			break;
		
		case AnimationType.recoil:
			updateNextStage = AnimationRecoil;
			break;
		
		case AnimationType.stage1:
			updateNextStage = AnimationStage1;
			break;
		
		case AnimationType.stage2:
			updateNextStage = AnimationStage2;
			break;
		
		case AnimationType.stage3:
			updateNextStage = AnimationStage3;
			break;
		
		case AnimationType.stage4:
			updateNextStage = AnimationStage4;
			break;
		
		case AnimationType.stage5:
			updateNextStage = AnimationStage5;
			break;
		
		case AnimationType.stage6:
			updateNextStage = AnimationStage6;
			break;
		
		case AnimationType.stage7:
			updateNextStage = AnimationStage7;
			break;
		
		case AnimationType.stage8:
			updateNextStage = AnimationStage8;
			break;
		
		case AnimationType.stage9:
			updateNextStage = AnimationStage9;
			break;
		
		case AnimationType.respawn:
			// Respawn hands over to GrabberManager and then stops every coroutine on this Grabber
			// through CleanUp.
			GrabberManager.Instance.RespawnGrabber();
			
			CleanUp();
			updateNextStage = null;
			break;
		default:
			updateNextStage = null;
			break;
		}
		
		if (updateNextStage != null) {
			updateNextStage();
		}
	}
	
	private void BlendOutCurrentAnimation() {
		// none and respawn have no clip, so they are skipped.
		if (currentAttackAnimation == AnimationType.none || currentAttackAnimation == AnimationType.respawn) {
			return;
		}
		animation.Blend(strAnimation[(int)currentAttackAnimation], 0.0f, 0.3f);
	}
	
	private void BlendInAnimation(Grabber.AnimationType animationType, float fadeLength) {
		// Set before blending so the next BlendOutCurrentAnimation fades this clip.
		currentAttackAnimation = animationType;
		
		string strAnimationType = strAnimation[(int)animationType];
				
		animation[strAnimationType].weight = 0f;
		animation.Blend(strAnimationType, 1.0f, fadeLength);
	}
}
