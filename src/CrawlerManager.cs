/*
 * Keeps a fixed pool of Crawler objects split evenly between the ground and upper floor, sized by
 * device tier in Start. Each floor has a list of parked, inactive crawlers and a list of active
 * ones: SpawnCrawler moves one from the first to the second, and CleanUpDeadCrawler moves it back
 * after KillCrawler has started its death. SpawnCrawlers fills both floors and then starts a loop
 * that tops them up on a fixed interval. Start must have run before SpawnCrawlers or
 * CleanUpAllCrawlers, because it sets the pool sizes and creates the scriptCrawler array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrawlerManager : MonoBehaviour {
	
	
	// total number of Crawlers for high-end devices - between capturing and ParticleEmitter - 24
	// total number of Crawlers for low-end devices - between capturing and ParticleEmitter - 18
	private const int MAX_CRAWLERS_HIGH_END = 24;
	private const int MAX_CRAWLERS_LOW_END = 18;
	
	/// <summary>
	/// Total pool size, 24 or 18; halfMaxCrawlers is the share per floor, 12 or 9. Pool indices
	/// below halfMaxCrawlers belong to the ground floor and the rest to the upper floor.
	/// </summary>
	private int maxCrawlers;
	private int halfMaxCrawlers;
	
	private const int DEFAULT_POPULATION_TARGET = 3;
	
	/// <summary>
	/// Both targets are overwritten with halfMaxCrawlers in Start, so inspector values do not
	/// survive into play.
	/// </summary>
	public int GndFloorTargetPopulation = 12;
	public int UpperFloorTargetPopulation = 12;
	
	public float DeathDelay = 0.1f;
	
	/// <summary>
	/// Kept equal to the matching active list's count: raised in SpawnCrawler, lowered in
	/// CleanUpDeadCrawler, zeroed in CleanUpAllCrawlers.
	/// </summary>
	private int _activeGndFloorCrawlers;
	private int _activeUpperFloorCrawlers;
	
	private const float DELAY_BEFORE_FIRST_SPAWN = 5.0f;
	
	public GameObject crawlerPrefab4G = null;
	public GameObject crawlerPrefab5G = null;
	
	// for a boost in performance to access the Crawler script without using GetComponent
	private Crawler[] scriptCrawler;
	public CrawlerWaypoints gndFloorWaypoints = null;
	public CrawlerWaypoints upperFloorWaypoints = null;
	
	private const float INTERVAL_BETWEEN_SPAWNING_HIGH_END = 4.0f;
	private const float INTERVAL_BETWEEN_SPAWNING_LOW_END = 3.0f;
	private float intervalBetweenSpawning;
	
	/// <summary>
	/// Parked crawlers for a floor, used as a stack: SpawnCrawler always takes the last entry.
	/// </summary>
	private List<GameObject> crawlerGndFloorList = new List<GameObject>();	
	private List<Transform> _activeGndFloorCrawlerList = new List<Transform>();	

	private List<GameObject> crawlerUpperFloorList = new List<GameObject>();	
	private List<Transform> _activeUpperFloorCrawlerList = new List<Transform>();	

	/// <summary>
	/// Scratch fields shared by every method and coroutine here; each use overwrites them, so their
	/// values are not kept across a yield.
	/// </summary>
	private GameObject tempGameObject;
	private Transform tempTransform;
	private Crawler tempScriptCrawler;
	
	/// <summary>
	/// Inactive crawlers are parked here, far below the level.
	/// </summary>
	private Vector3 resetPosition = new Vector3(0f, -200f, 0f);
	
	/// <summary>
	/// Set while an activation pass for that floor is running; a request arriving meanwhile finds
	/// it true and is dropped.
	/// </summary>
	private bool activatingGndFloorCrawlers = false;
	private bool activatingUpperFloorCrawlers = false;
	
	private const bool GROUND_FLOOR = true;
	private const bool UPPER_FLOOR = false;
	
	// Singleton
	public static CrawlerManager Instance { get; private set; }
	
	/// <summary>
	/// Stopping every coroutine also ends any activation pass, whose flag would otherwise stay
	/// true, so both flags are cleared by hand.
	/// </summary>
	public void SpawnCrawlers() {
		StopAllCoroutines();
		activatingGndFloorCrawlers = false;
		activatingUpperFloorCrawlers = false;
		
		// Each pass takes one crawler per floor, so halfMaxCrawlers passes empty both pools, e.g.
		// 12 plus 12 on a high-end device.
		for (int i=0; i < halfMaxCrawlers; i++) {
			SpawnCrawler(GROUND_FLOOR, true);	
			SpawnCrawler(UPPER_FLOOR, true);
		}
		
		// Started by name so that OnDisable can stop it by the same name.
		StartCoroutine("CheckAndRespawnCrawler");
	}
	
	// Called by EnemyHit
	public void KillCrawler(Transform crawler, int attackDirection) {
		// The hit transform may be a child part, so the Crawler is looked up on the root. The
		// crawler goes back to the pool later, through CleanUpDeadCrawler.
		tempScriptCrawler = crawler.root.GetComponent<Crawler>();
		tempScriptCrawler.Die(ComputeRagdollForce(attackDirection), DeathDelay);
	}
	
	public void CleanUpDeadCrawler(Transform crawler) {
		tempScriptCrawler = crawler.GetComponent<Crawler>();
		tempScriptCrawler.Cleanup();
		// The floor comes from the crawler itself, so it always returns to the pool list it was
		// created for.
		bool groundFloor = tempScriptCrawler.wayPointsOnGndFloor;
		
		if (groundFloor) {
			crawlerGndFloorList.Add(crawler.gameObject);
		} else {
			crawlerUpperFloorList.Add(crawler.gameObject);
		}
		crawler.position = resetPosition;
		crawler.gameObject.SetActive(false);
		
		if (groundFloor) {
			_activeGndFloorCrawlers--;
			_activeGndFloorCrawlerList.Remove(crawler);
		} else {
			_activeUpperFloorCrawlers--;
			_activeUpperFloorCrawlerList.Remove(crawler);
		}
	}
	
	/// <summary>
	/// Rebuilds both pools from scriptCrawler regardless of each crawler's state. It does not
	/// restart the respawn loop; SpawnCrawlers has to be called for that.
	/// </summary>
	public void CleanUpAllCrawlers() {
		StopAllCoroutines();
		
		Debug.Log("CrawlerManager:  CleanUpAllCrawlers()");
		
		crawlerGndFloorList.Clear();
		crawlerGndFloorList.TrimExcess();
		_activeGndFloorCrawlerList.Clear();
		_activeGndFloorCrawlerList.TrimExcess();
		
		crawlerUpperFloorList.Clear();
		crawlerUpperFloorList.TrimExcess();
		
		_activeUpperFloorCrawlerList.Clear();
		_activeUpperFloorCrawlerList.TrimExcess();
		
		_activeGndFloorCrawlers = 0;
		_activeUpperFloorCrawlers = 0;
		
		// rebuild the Groud Floor list
		for (int i=0; i < halfMaxCrawlers; i++) {
			tempScriptCrawler = scriptCrawler[i];
			tempGameObject = tempScriptCrawler.gameObject;
			
			tempScriptCrawler.enabled = true;
			tempScriptCrawler.Cleanup();
			tempScriptCrawler.Initialise();
			
			crawlerGndFloorList.Add(tempGameObject);
			tempGameObject.SetActive(false);
		}
		
		// rebuild the Upper Floor list
		for (int i = halfMaxCrawlers; i < maxCrawlers; i++) {
			tempScriptCrawler = scriptCrawler[i];
			tempGameObject = tempScriptCrawler.gameObject;
			
			tempScriptCrawler.enabled = true;
			tempScriptCrawler.Cleanup();
			tempScriptCrawler.Initialise();
			
			crawlerUpperFloorList.Add(tempGameObject);
			tempGameObject.SetActive(false);
		}
		
		activatingGndFloorCrawlers = false;
		activatingUpperFloorCrawlers = false;
	}
	
	/***
	* called by UpperFloor when the player starts or stops going upstairs
	* @params:  bool = true (activate to prepare for attack)
	*           bool = false (deactivate)
	***/
	public void ActivateGndFloorCrawlers(bool enable) {
		StartCoroutine(PollActivateGndFloorCrawlers(enable));
	}
	
	/// <summary>
	/// Handles one crawler per frame, yielding after each, so 12 active crawlers take 12 frames.
	/// Count is rechecked on every pass, and inactive entries are skipped.
	/// </summary>
	IEnumerator PollActivateGndFloorCrawlers(bool enable) {
		if (!activatingGndFloorCrawlers) {
			activatingGndFloorCrawlers = true;
			
			int index = 0;
			
			while (index < _activeGndFloorCrawlerList.Count) {
				if (enable) {
					if (_activeGndFloorCrawlerList[index].gameObject.activeSelf) {
						tempScriptCrawler = _activeGndFloorCrawlerList[index].gameObject.GetComponent<Crawler>();
						tempScriptCrawler.WakeupMode();
					}
				} else {
					if (_activeGndFloorCrawlerList[index].gameObject.activeSelf) {
						tempScriptCrawler = _activeGndFloorCrawlerList[index].gameObject.GetComponent<Crawler>();
						tempScriptCrawler.AsleepMode();
					}	
				}
				yield return null;
				index++;
			}
			activatingGndFloorCrawlers = false;
		}
	}
	
	/***
	* called by UpperFloor when the player starts or stops going upstairs
	* @params:  bool = true (activate to prepare for attack)
	*           bool = false (deactivate)
	***/
	public void ActivateUpperFloorCrawlers(bool enable) {
		StartCoroutine(PollActivateUpperFloorCrawlers(enable));
	}
	
	/// <summary>
	/// Same per-frame pass as the ground floor version, applied to the upper floor's active list.
	/// </summary>
	IEnumerator PollActivateUpperFloorCrawlers(bool enable) {
		if (!activatingUpperFloorCrawlers) {
			activatingUpperFloorCrawlers = true;
			
			int index = 0;
			while (index < _activeUpperFloorCrawlerList.Count) {
				if (enable) {
					if (_activeUpperFloorCrawlerList[index].gameObject.activeSelf) {
						tempScriptCrawler = _activeUpperFloorCrawlerList[index].gameObject.GetComponent<Crawler>();
						tempScriptCrawler.WakeupMode();
					}
				} else {
					if (_activeUpperFloorCrawlerList[index].gameObject.activeSelf) {
						tempScriptCrawler = _activeUpperFloorCrawlerList[index].gameObject.GetComponent<Crawler>();
						tempScriptCrawler.AsleepMode();
					}	
				}
				yield return null;
				index++;
			}
			activatingUpperFloorCrawlers = false;
		}		
	}

	/// <summary>
	/// Instance is set here rather than in Start, so other components can reach it during their own
	/// Start.
	/// </summary>
	void Awake() {
		Instance = this;
	}	
	
	// Use this for initialization
	void Start() {
		if (GameMain.Instance.IsHighEndDevice) {
			maxCrawlers = MAX_CRAWLERS_HIGH_END;
			scriptCrawler = new Crawler[MAX_CRAWLERS_HIGH_END];
			
			halfMaxCrawlers = 12;
			intervalBetweenSpawning = INTERVAL_BETWEEN_SPAWNING_HIGH_END;
			
		} else {
			maxCrawlers = MAX_CRAWLERS_LOW_END;
			scriptCrawler = new Crawler[MAX_CRAWLERS_LOW_END];

			halfMaxCrawlers = 9;
			intervalBetweenSpawning = INTERVAL_BETWEEN_SPAWNING_LOW_END; 
		}
		
		// halfMaxCrawlers is fixed at 12 or 9 in the branches above, matching half of each pool
		// maximum.
		UpperFloorTargetPopulation = GndFloorTargetPopulation = halfMaxCrawlers;
		CreateCrawlerPool();
	}	
		
	/// <summary>
	/// Each instance is created at resetPosition and given its floor's waypoints, then initialised
	/// and pushed onto that floor's pool while inactive.
	/// </summary>
	private void CreateCrawlerPool() {
		GameObject crawlerPrefab = null;
		
		if (GameMain.Instance.IsHighEndDevice) {
			crawlerPrefab = crawlerPrefab5G;
		} else {
			crawlerPrefab = crawlerPrefab4G;
		}
		
		// 1.  one half of the Crawlers are for Ground Floor
		for (int i=0; i < halfMaxCrawlers; i++) {	
			tempGameObject = Instantiate(crawlerPrefab, resetPosition, crawlerPrefab.transform.rotation) as GameObject;
			tempGameObject.name = "CrawlerGndFloor" + i;
			
			// defaults to true when Prefab is made - but let's make sure just in case
			scriptCrawler[i] = tempGameObject.GetComponent<Crawler>();
			scriptCrawler[i].enabled = true;
			
			scriptCrawler[i].crawlerWaypoints = gndFloorWaypoints;
			scriptCrawler[i].wayPointsOnGndFloor = true;
			scriptCrawler[i].Initialise();
			
			crawlerGndFloorList.Add(tempGameObject);
			tempGameObject.SetActive(false);			
		}
		
		// 2.  other half of the Crawlers are for Upper Floor
		for (int i=halfMaxCrawlers; i < maxCrawlers; i++) {		
			tempGameObject = Instantiate(crawlerPrefab, resetPosition, crawlerPrefab.transform.rotation) as GameObject;
			tempGameObject.name = "CrawlerUpperFloor" + i;
			
			scriptCrawler[i] = tempGameObject.GetComponent<Crawler>();
			scriptCrawler[i].enabled = true;
			
			scriptCrawler[i].crawlerWaypoints = upperFloorWaypoints;
			scriptCrawler[i].wayPointsOnGndFloor = false;
			scriptCrawler[i].Initialise();
			
			crawlerUpperFloorList.Add(tempGameObject);
			tempGameObject.SetActive(false);
		}		
	}
	
	/// <summary>
	/// Stops only the respawn loop; activation passes are left to finish.
	/// </summary>
	void OnDisable() {
		StopCoroutine("CheckAndRespawnCrawler");
	} 

	/// <summary>
	/// When random is true, any respawn point on the crawler's floor is used; otherwise a point
	/// distant from the player's position is chosen.
	/// </summary>
	void SpawnCrawler(bool gndFloor, bool random) {
		int listCount = gndFloor ? crawlerGndFloorList.Count : crawlerUpperFloorList.Count;
		int index = listCount-1;

		if (listCount > 0) {
			
			// retrieve the last added gameObject from List
			tempGameObject = gndFloor ? crawlerGndFloorList[index] : crawlerUpperFloorList[index];
			tempTransform = tempGameObject.transform;
			
			// remove the Crawler gameObject in use from List
			if(gndFloor) crawlerGndFloorList.RemoveAt(index);
			else crawlerUpperFloorList.RemoveAt(index);
			
			tempGameObject.SetActive(true);

			tempScriptCrawler = tempTransform.GetComponent<Crawler>(); 
			tempScriptCrawler.enabled = true;
			
			if (random) {
				tempTransform.position = RespawnPoints.Instance.FindRandomCrawlerRespawnPoint(tempScriptCrawler.wayPointsOnGndFloor);
			} else {
				tempTransform.position = RespawnPoints.Instance.FindDistantCrawlerRespawnPoint(GamePlayManager.Instance.PlayerPosition, tempScriptCrawler.wayPointsOnGndFloor);
			}
			
			tempScriptCrawler.StartCrawler();
			
			if (gndFloor) {
				_activeGndFloorCrawlers++;
				_activeGndFloorCrawlerList.Add(tempTransform);
			} else {
				_activeUpperFloorCrawlers++;
				_activeUpperFloorCrawlerList.Add(tempTransform);
			}
			
		} else {
			// With an empty pool nothing changes except this log line, so the counters stay as
			// they were.
			Debug.Log("SpawnCrawler() - none left in list");	
		}
	}
	
	/// <summary>
	/// After the first delay, at most one crawler per floor is added on each tick. For example,
	/// with a target of 12 and 10 active, refilling takes two ticks, 8 seconds on a high-end
	/// device.
	/// </summary>
	IEnumerator CheckAndRespawnCrawler() {
		// let's keep Crawlers off the screen for 5 secs at the begining of the level
		yield return new WaitForSeconds(DELAY_BEFORE_FIRST_SPAWN);

		while (true) {
			if(ShouldSpawnCrawler(GROUND_FLOOR)) {
				SpawnCrawler(GROUND_FLOOR, false);
			}
			
			if(ShouldSpawnCrawler(UPPER_FLOOR)) {
				SpawnCrawler(UPPER_FLOOR, false);
			}		
			
			yield return new WaitForSeconds(intervalBetweenSpawning);
		}
	}	
	
	/**
	* Keeps each floor's active Crawlers below its target population,
	* never more than half of the pool
	***/
	bool ShouldSpawnCrawler(bool gndFloor) {
		if (gndFloor) {
			// The effective target is the smaller of the public target and halfMaxCrawlers, e.g.
			// 15 and 9 gives 9.
			int target = GndFloorTargetPopulation < halfMaxCrawlers ? GndFloorTargetPopulation : halfMaxCrawlers;
			if (_activeGndFloorCrawlers < target) {
				return true;	
			}
		} else {
			int target = UpperFloorTargetPopulation < halfMaxCrawlers ? UpperFloorTargetPopulation : halfMaxCrawlers;
			if (_activeUpperFloorCrawlers < target) {
				return true;	
			}
		}	
		return false;
	}
	
	/// <summary>
	/// The player's up vector is rotated about the player's forward axis by an angle that depends
	/// on the direction, then scaled to length 50.
	/// </summary>
	Vector3 ComputeRagdollForce(int attackDirection) {
		Vector3 up = GamePlayManager.Instance.GetPlayerUp();
		Vector3 fwd = GamePlayManager.Instance.GetPlayerForward();
		Vector3 deathVector;
		
		// Random jitter between -5 and 5 degrees, added to every rotated case.
		float random = Random.value * 5.0f * 2 - 5f;
		
		switch (attackDirection) {
		case 1: // 正面  360度
			deathVector = Quaternion.AngleAxis(-15.0f + random ,fwd) * up;
			break;
		case 2:  // 45度
			deathVector = Quaternion.AngleAxis(-45.0f + random ,fwd) * up;
			break;
		case 3: // 90度
			// E.g. direction 3 with a jitter of 2 rotates up by -88 degrees about forward.
			deathVector = Quaternion.AngleAxis(-90.0f + random ,fwd) * up;
			break;
		case 4: // 135度
			deathVector = Quaternion.AngleAxis(-135.0f + random ,fwd) * up;
			break;
		case 5: // 180度
			// Direction 5 and any unknown direction push straight along forward, with no jitter.
			deathVector = fwd;
			break;
		case 6: // 225度
			deathVector = Quaternion.AngleAxis(-225.0f + random ,fwd) * up;
			break;
		case 7: // 270度
			deathVector = Quaternion.AngleAxis(-270.0f + random ,fwd) * up;
			break;
		case 8: // 315度
			deathVector = Quaternion.AngleAxis(-315.0f + random ,fwd) * up;
			break;
		default:
			deathVector = fwd;
			break;
		}
		
		deathVector = deathVector * 50;

		return deathVector;
	}

	
}
