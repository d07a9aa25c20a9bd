/*
 * Drives the first-person arms Animation through a chain of coroutines. Idle and walk hand off to
 * each other based on the CharacterController's speed. An attack coroutine plays one of eight
 * directional swing clips, polls WeaponManager for hits during the middle of the clip, then picks
 * idle or walk again. weaponHitAnimationInPlay is the shared lock: idle and walk loops leave when
 * it turns true, and new attacks are ignored while it is set. Start must run before StartPlayer,
 * because it fetches the Animation from GamePlayManager and sets up every clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FirstPersonAnimationControl : MonoBehaviour
{
	/// <summary>
	/// Values are cast to int to index strAnimation, so their order must match that array. none is
	/// 10, one past its last index, which is why callers check for none before indexing.
	/// </summary>
	public enum AnimationType
	{
		idle = 0,
		walk = 1,
		attack1 = 2,
		attack2 = 3,
		attack3 = 4,
		attack4 = 5,
		attack5 = 6,
		attack6 = 7,
		attack7 = 8,
		attack8 = 9,
		none = 10
	}
	const string strIdle = "idle";
	const string strWalk = "walk";
	const string strAttack1 = "attack_0";
	const string strAttack2 = "attack_45";
	const string strAttack3 = "attack_90";
	const string strAttack4 = "attack_135";
	const string strAttack5 = "attack_180";
	const string strAttack6 = "attack_225";
	const string strAttack7 = "attack_270";
	const string strAttack8 = "attack_315";
	/// <summary>
	/// Indexed by (int)AnimationType, for example attack5 is 6, giving "attack_180".
	/// </summary>
	public string[] strAnimation = {strIdle, strWalk, strAttack1, strAttack2, strAttack3, strAttack4, strAttack5, strAttack6, strAttack7, strAttack8};

	public static FirstPersonAnimationControl Instance { get; private set; }

	public Animation thisAnimation;

	/// <summary>
	/// Set for the whole of a swing by PollAnimationAttack. Idle and walk loops watch it to give
	/// way to the swing.
	/// </summary>
	public bool weaponHitAnimationInPlay = false;
	/// <summary>
	/// Counts DidWeaponHit calls in the current swing and is reset to 0 when each swing starts.
	/// </summary>
	public int weaponCheckCalledCount = 0;
	public AnimationType currentMoveAnimation = AnimationType.none;
	public AnimationType currentAttackAnimation = AnimationType.none;
	public AnimationType targetMoveAnimation;
	public AnimationType targetAttackAnimation = AnimationType.none;

	private ScoreManager 		scoreManager;
	private GamePlayManager 	gamePlayManager;
	private AudioController		audioController;
	private GrabberManager		grabberManager;
	private CrawlerManager		crawlerManager;
	private WeaponManager		weaponManager; 
	private HudManager			hudManager;
	private CharacterController thisCharacter;

	
	/// <summary>
	/// Stops every clip and every coroutine, including the idle/walk chain, and nothing restarts
	/// them. StartPlayer must be called afterwards.
	/// </summary>
	public void Initialise()
	{
		thisAnimation.Stop();
		StopAllCoroutines();

		currentMoveAnimation = AnimationType.none;
		weaponHitAnimationInPlay = false;
		Debug.Log("FirstPersonAnimationControl: Initialise()");
	}
	/// <summary>
	/// Because currentMoveAnimation is none after Initialise, AnimationIdle takes its blend path
	/// and then starts watching speed.
	/// </summary>
	public void StartPlayer()
	{


		Debug.Log("FirstPersonAnimationControl: StartPlayer()");
		thisAnimation.Play(strIdle);

		StartCoroutine(AnimationIdle());
	}	
	/// <summary>
	/// Directions 1 to 8 select a clip, and any other value falls back to attack5. A call made
	/// while a swing is playing is dropped, not queued.
	/// </summary>
	public void AnimationAttack(int attackDirection)
	{		
		if(!weaponHitAnimationInPlay)
		{
			Debug.Log("AnimationAttack: weaponHitAnimationInPlay is FALSE , attackDirection " + attackDirection);
			// Started by name so ResetFirstPersonAnimation can stop it.
			StartCoroutine("PollAnimationAttack", attackDirection);
		}
		else
		{
			Debug.Log("AnimationAttack: weaponHitAnimationInPlay is TRUE , attackDirection " + attackDirection);
		}
	}

	/// <summary>
	/// Clearing the flag and currentMoveAnimation before ChooseStateAfterAnimationAttack lets the
	/// new idle or walk coroutine run its blend path rather than exiting at once.
	/// </summary>
	public void ResetFirstPersonAnimation()
	{	
		Debug.Log("FirstPersonAnimationControl: ResetFirstPersonAnimation()");

		thisAnimation.Stop();		
		StopCoroutine("PollAnimationAttack");

		currentMoveAnimation = AnimationType.none;
		weaponHitAnimationInPlay = false;

		ChooseStateAfterAnimationAttack();

	}
		

	void Awake ()
	{
		// Set in Awake so other components can use Instance from their own Start.
		Instance = this;

	}

	void Start ()
	{
		Debug.Log("FirstPersonAnimationControl: Start()");
		thisAnimation = GamePlayManager.Instance.ArmsAnimation;
		scoreManager = ScoreManager.Instance;
		gamePlayManager = GamePlayManager.Instance;
		audioController = AudioController.Instance;
		grabberManager = GrabberManager.Instance;
		crawlerManager = CrawlerManager.Instance;
		weaponManager = WeaponManager.Instance;
		hudManager = HudManager.Instance;


		// Idle sits on layer 0, walk on 10 and the attacks on 20. Unity gives higher layers
		// priority, so a playing attack overrides walk and idle. Walk and attack weights start at
		// 0 and are raised later by Blend or Play.
		thisAnimation[strIdle].layer = 0;
		thisAnimation[strIdle].enabled = true;
		thisAnimation[strIdle].wrapMode = WrapMode.Loop;
		thisAnimation[strIdle].weight = 1.0f;
		thisAnimation.Play(strIdle);
		
		thisAnimation[strWalk].layer = 10;
		thisAnimation[strWalk].enabled = true;
		thisAnimation[strWalk].weight = 0.0f;
		thisAnimation[strWalk].wrapMode = WrapMode.Loop;
		
		thisAnimation[strAttack1].layer = 20;
		thisAnimation[strAttack1].enabled = true;
		thisAnimation[strAttack1].weight = 0.0f;
		thisAnimation[strAttack1].wrapMode = WrapMode.PingPong;

		thisAnimation[strAttack2].layer = 20;
		thisAnimation[strAttack2].enabled = true;
		thisAnimation[strAttack2].weight = 0.0f;
		thisAnimation[strAttack2].wrapMode = WrapMode.PingPong;

		thisAnimation[strAttack3].layer = 20;
		thisAnimation[strAttack3].enabled = true;
		thisAnimation[strAttack3].weight = 0.0f;
		thisAnimation[strAttack3].wrapMode = WrapMode.PingPong;
		
		thisAnimation[strAttack4].layer = 20;
		thisAnimation[strAttack4].enabled = true;
		thisAnimation[strAttack4].weight = 0.0f;
		thisAnimation[strAttack4].wrapMode = WrapMode.PingPong;
		
		thisAnimation[strAttack5].layer = 20;
		thisAnimation[strAttack5].enabled = true;
		thisAnimation[strAttack5].weight = 0.0f;
		thisAnimation[strAttack5].wrapMode = WrapMode.PingPong;
		
		thisAnimation[strAttack6].layer = 20;
		thisAnimation[strAttack6].enabled = true;
		thisAnimation[strAttack6].weight = 0.0f;
		thisAnimation[strAttack6].wrapMode = WrapMode.PingPong;
		
		thisAnimation[strAttack7].layer = 20;
		thisAnimation[strAttack7].enabled = true;
		thisAnimation[strAttack7].weight = 0.0f;
		thisAnimation[strAttack7].wrapMode = WrapMode.PingPong;
		
		thisAnimation[strAttack8].layer = 20;
		thisAnimation[strAttack8].enabled = true;
		thisAnimation[strAttack8].weight = 0.0f;
		thisAnimation[strAttack8].wrapMode = WrapMode.PingPong;

		thisCharacter = GetComponent<CharacterController>();
	}

	/// <summary>
	/// While a swing plays, this returns after one frame and starts nothing; the swing's end
	/// chooses the next state. Otherwise it stops any leftover attack clip and cross-fades walk out
	/// and idle in over 0.3 seconds. It then waits until speed exceeds 0.01 and hands over to
	/// AnimationWalk.
	/// </summary>
	IEnumerator AnimationIdle()
	{

		if(weaponHitAnimationInPlay)
		{
			Debug.Log("FirstPersonAnimationControl: AnimationIdle() weaponHitAnimationInPlay ");
			yield return null;
		}
		else
		{
			if(currentAttackAnimation != AnimationType.none)
			{
				thisAnimation.Stop(strAnimation[(int)currentAttackAnimation]);
				currentAttackAnimation = AnimationType.none;
				Debug.Log("FirstPersonAnimationControl: AnimationIdle() currentAttackAnimation = AnimationType.none ");
			}

			if(currentMoveAnimation != AnimationType.idle)
			{
				// Zeroing idle first makes the 0.3 second fade start from nothing rather than from
				// the weight left over.
				thisAnimation[strIdle].weight = 0.0f;
				thisAnimation.Blend(strWalk, 0.0f, 0.3f);
				thisAnimation.Blend(strIdle, 1.0f, 0.3f);
				currentMoveAnimation = AnimationType.idle;
				Debug.Log("FirstPersonAnimationControl: AnimationIdle() currentMoveAnimation = AnimationType.idle ");
			}
			else
			{
				Debug.Log("FirstPersonAnimationControl: AnimationIdle() ALREADY PLAYING AnimationType.idle ");			
			}
			// Without a CharacterController the idle blend still happens, but the chain stops here
			// and walk never starts.
			if (thisCharacter)
			{
				// While the character is not moving, don't do anything 
				while (thisCharacter.velocity.magnitude <= 0.01f && !weaponHitAnimationInPlay)
				{
					yield return null;
				}

				if(!weaponHitAnimationInPlay)
				{
					StartCoroutine(AnimationWalk());
				}
			}
		}

	

	}
	/// <summary>
	/// Fades walk in, then waits while speed is above exactly zero. Because idle waits for speed
	/// above 0.01, a speed of 0.005 keeps walk running but would not leave idle.
	/// </summary>
	IEnumerator AnimationWalk()
	{
		if(weaponHitAnimationInPlay)
		{
			yield return null;
		}
		else
		{

			if(currentMoveAnimation != AnimationType.walk)
			{
				
				thisAnimation[strWalk].weight = 0.0f;
				thisAnimation.Blend(strWalk, 1.0f, 0.3f);
				currentMoveAnimation = AnimationType.walk;
				
			}
			if(currentAttackAnimation != AnimationType.none)
			{
				thisAnimation.Stop(strAnimation[(int)currentAttackAnimation]);
				currentAttackAnimation = AnimationType.none;
			}
			//while the character is moving, don't do anything 
			while (thisCharacter.velocity.magnitude > 0.0f  && !weaponHitAnimationInPlay)
			{
				yield return null;
			}

			if(!weaponHitAnimationInPlay)
			{

				// Walk is faded out here, and AnimationIdle fades idle back in.
				thisAnimation.Blend(strWalk, 0.0f, 0.3f);

				StartCoroutine(AnimationIdle());
			}
		}


	}
	IEnumerator PollAnimationAttack(int attackDirection)
	{	
		// Set before anything else so any idle or walk loop exits on its next check.
		weaponHitAnimationInPlay = true;
		weaponCheckCalledCount = 0;
		ComputeTargetAttackAnimation(attackDirection);
		
		string newAnimationStr = strAnimation[(int)targetAttackAnimation];

		// Zeroing idle and walk leaves only the swing clip visible.
		thisAnimation[strIdle].weight = 0.0f;
		thisAnimation[strWalk].weight = 0.0f;

		if(currentAttackAnimation != targetAttackAnimation)
		{
			if(currentAttackAnimation != AnimationType.none)
			{
				thisAnimation.Stop(strAnimation[(int)currentAttackAnimation]);
			}
			currentAttackAnimation = targetAttackAnimation;
			
		}
		Debug.Log("AnimationAttack: targetAttackAnimation: " + newAnimationStr);

		// Rewind makes a repeat swing in the same direction start from 0 instead of continuing
		// where the last one stopped.
		thisAnimation.Rewind(newAnimationStr);
		thisAnimation.Play(newAnimationStr);

		bool exitHitCheck = false;
		Transform enemyHit = null;

		int objectHit = -1;
		bool crawlerHit = false;

		bool grabberHit = false;

		bool glassHit = false;
		bool woodHit = false;
		bool wallHit = false;


		
		// This is the clip fraction at which hit checks begin. Directions 1, 2 and 4 use 0.3 and
		// the rest 0.2, so for direction 3 checks start 20% into the clip.
		float attackDetectionTime = 0.2f;
		
		// ComputeTargetAttackAnimation assigns an attack value in every case, including default,
		// so this branch is taken on each swing.
		if(targetAttackAnimation != AnimationType.none)
		{
			switch(attackDirection)
			{
			case (1):
				attackDetectionTime = 0.3f;
				break;
			case (2):
				attackDetectionTime = 0.3f;
				break;
			case (3):
				attackDetectionTime = 0.2f;
				break;
			case (4):
				attackDetectionTime = 0.3f;
				break;
			case (5):
				attackDetectionTime = 0.2f;
				break;
			case (6):
				attackDetectionTime = 0.2f;
				break;
			case (7):
				attackDetectionTime = 0.2f;
				break;
			case (8):
				attackDetectionTime = 0.2f;
				break;
			default:
				attackDetectionTime = 0.2f;
				break;
			}

			
			while(thisAnimation[newAnimationStr].normalizedTime <  attackDetectionTime)
			{
				// Polling is stepped at the physics rate, which matches the raycast-style hit
				// checks.
				yield return new WaitForFixedUpdate();
			}

			audioController.PlaySwipe();

			// Hits are checked from the detection time up to 80% of the clip. Once exitHitCheck is
			// set, the loop keeps waiting until 0.8 but makes no further checks.
			while(thisAnimation[newAnimationStr].normalizedTime <  0.8f)
			{
				if(!exitHitCheck)
				{
					weaponCheckCalledCount++;
					objectHit = weaponManager.DidWeaponHit(attackDirection, out enemyHit);
					// The code is the layer hit. Wall, glass and wood keep the check going;
					// enemies and the jukebox end it for this swing.
					if(objectHit > 0)
					{
						switch(objectHit)
						{
						case(Globals.LAYER_WALL):
							Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - HIT WALL");
							if(!wallHit)
							{
								audioController.PlayHitWall();
							}
							wallHit = true;
							break;
						case(Globals.LAYER_GRABBER):
							Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - Grabber HIT");
							if(enemyHit != null)
							{
								grabberManager.GrabberHit();
								if(!grabberHit)
								{
									audioController.PlayHitEnemy();
								}

							}
							// Grabber and crawler hits set exitHitCheck, so each swing damages at
							// most one enemy.
							grabberHit = true;
							exitHitCheck = true;
							break;
						case(Globals.LAYER_CRAWLER):

							// A crawler is not killed if wall, glass or wood was struck earlier in
							// the same swing.
							if(wallHit || glassHit || woodHit)
							{
								Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - wall or glass or wood hit before Crawler HIT");
							}
							else
							{
								Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - Crawler HIT");
								if(enemyHit != null)
								{
									crawlerManager.KillCrawler(enemyHit, attackDirection);
									if(!crawlerHit)
									{
										audioController.PlayHitEnemy();
									}
									//crawler hit! increase score via ScoreManager
									scoreManager.RegisterCrawlerHit();
	
									gamePlayManager.TimerCrawlerUpdate();
								}
								crawlerHit = true;
							}

							exitHitCheck = true;
							break;
						case(Globals.LAYER_GLASS):
							Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - HIT GLASS");
							if(!glassHit)
							{
								
								audioController.PlayHitGlass();
							}
							glassHit = true;
							break;
						case(Globals.LAYER_WOOD):
							Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - HIT WOOD");
							if(!woodHit)
							{
								audioController.PlayHitWood();
							}
							woodHit = true;
							break;

						// The counter lives on GamePlayManager, so it carries across swings. For
						// example, the first and second hits do nothing extra, and the third plays
						// the jukebox and resets the count to 0. The wood sound also plays.
						case(Globals.LAYER_JUKEBOX):
							Debug.Log("FirstPersonAnimationControl: PollAnimationAttack() - HIT JUKEBOX");
							gamePlayManager.JukeBoxHitCount ++;
							if(gamePlayManager.JukeBoxHitCount >= 3)
							{
								audioController.PlayJukeBox();
								gamePlayManager.JukeBoxHitCount = 0;
							}
							if(!woodHit)
							{
								audioController.PlayHitWood();
							}
							woodHit = true;
							exitHitCheck = true;
							break;
						}
						objectHit = 0;
					}
				}
				yield return new WaitForFixedUpdate();
			}
			// After hit checks end, this waits per frame until the clip reaches its end.
			while(thisAnimation[newAnimationStr].normalizedTime < 1)
			{
				yield return null;
			}
		}

		yield return null;
		

		// Resetting to none forces the next idle or walk coroutine to blend its clip in again.
		currentMoveAnimation = AnimationType.none;
		weaponHitAnimationInPlay = false;

		ChooseStateAfterAnimationAttack();

	}
	/// <summary>
	/// Directions 1 to 4 map to attack5 to attack8, and 5 to 8 map to attack1 to attack4. For
	/// example, direction 6 gives attack2, which is "attack_45". Unknown directions use attack5.
	/// </summary>
	private void ComputeTargetAttackAnimation(int attackDirection)
	{
		switch(attackDirection)
		{
		case(1):
			targetAttackAnimation = AnimationType.attack5;
			break;
		case(2):
			targetAttackAnimation = AnimationType.attack6;
			break;
		case(3):
			targetAttackAnimation = AnimationType.attack7;
			break;
		case(4):
			targetAttackAnimation = AnimationType.attack8;
			break;
		case(5):
			targetAttackAnimation = AnimationType.attack1;
			break;
		case(6):
			targetAttackAnimation = AnimationType.attack2;
			break;
		case(7):
			targetAttackAnimation = AnimationType.attack3;
			break;
		case(8):
			targetAttackAnimation = AnimationType.attack4;
			break;
		default:
			targetAttackAnimation = AnimationType.attack5;
			break;
		}
	}
	private void ChooseStateAfterAnimationAttack()
	{
		// Any nonzero speed picks walk; only a speed of exactly zero picks idle.
		if(thisCharacter.velocity.magnitude > 0.0f)
		{
			
			StartCoroutine(AnimationWalk());
		}
		else
		{
			
			StartCoroutine(AnimationIdle());
		}
	}	

	/// <summary>
	/// Unity calls this when the CharacterController touches a collider during a move, so the flash
	/// can repeat each frame the player keeps moving into a crawler.
	/// </summary>
	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		// Only contacts with a crawler trigger the hit flash.
		if(hit.gameObject.layer == Globals.LAYER_CRAWLER)
		{
			PlayHitPlayerEffect();		
		}
	}
	void PlayHitPlayerEffect()
	{
		hudManager.DisplayHitFlash();	
	}
}
