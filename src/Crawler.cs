/*
 * Drives one crawler enemy as a coroutine state machine: a loop starts the coroutine named after
 * the current CrawlerState, and each state coroutine does its work, sets the next state and ends.
 * Movement uses a NavMeshAgent, the leap switches a kinematic Rigidbody to dynamic for an impulse,
 * and death hands the body to ragdoll bones. Legacy Animation clips on separate layers are faded
 * in and out per state. Initialise must run before StartCrawler, since it fetches the agent, adds
 * the Rigidbody and sets the aim mask those states use; Die, Cleanup and AsleepMode stop the loop.
 */
using UnityEngine;
using System;
using System.Collections;

public class Crawler : MonoBehaviour
{
    const float ROTATION_SPEED                      = 10.0f;
    const float JUMP_DURATION                       = 1.1f;
    const float JUMP_HORIZONTAL_FORCE               = 10.0f;
    const float JUMP_VERTICAL_FORCE                 = 28.0f;
    const float JUMP_HIT_TEST_PLAYER_FACTOR         = 0.5f;
    const float MASS                                = 5.0f;
    const float CHECK_AGAIN_SEEN_TIME               = 2.0f;
    const float ANTICIPATION_SOUND_TIME             = 0.2f;
    const float IDLE_PAUSE_MIN                      = 4.0f;
    const float IDLE_PAUSE_MAX                      = 7.0f;
    const float INTERVAL_BETWEEN_ROAMING_CHECKS     = 0.5f;
    const float INTERVAL_BETWEEN_CHASING_CHECKS     = 0.5f;
    /// <summary>
    /// Thresholds are squared so they compare against sqrMagnitude without a square root; spotting
    /// at 7 m but losing only at 10 m means a chase started at 7 m only ends past 10 m.
    /// </summary>
    const float PLAYER_SPOTTED_DISTANCE_SQUARED     = 49.0f;    // 7.0m
    const float PLAYER_LOSE_SIGHT_OF_DISTANCE_SQUARED = 100.0f; // 10.0m
    const float INACTIVE_DISTANCE                   = 100.0f;
    const float PLAYER_REACHED_RANGE_SQUARED        = 6.25f;    // 2.5m
    const float MAXIMUM_ATTACK_RANGE_SQUARED        = 6.25f;    // 2.5m
    const float MAXIMUM_HIT_RANGE_SQUARED           = 4.0f;     // 2.0m
    const float ROAM_TARGET_REACHED_RANGE_SQUARED   = 1.0f;
    const float STOPPING_DISTANCE                   = 0.1f;
    const float PLAYER_VECTOR_VERTICAL_IGNORE_DISTANCE = 2.0f;  // Player may be below drone
    const float DEATH_DURATION                      = 5.0f;     // Time before crawler destroyed
    const float RAGDOLL_FORCE                       = 28.0f;

    public AudioClip  sfxCrawlerAnticipate;
    public AudioClip[] sfxCrawlerChatter;
    public AudioClip  sfxCrawlerJump;

    Transform           thisTransform;
    GameObject          _target;
    Rigidbody           _rigidbody;
    Rigidbody           _ragdollHead;
    Transform           _ragdollSpineRoot;
    Rigidbody[]         _ragdollRigidbodys;
    Collider[]          _ragdollColliders;
    BoxCollider         boxCollider;
    NavMeshAgent        _navMeshAgent;
    /// <summary>
    /// _state is read only between state coroutines: a change made mid-state takes effect once the
    /// running coroutine ends, and a later SetState in the same coroutine overrides it.
    /// </summary>
    public CrawlerState _state;
    /// <summary>
    /// None means no clip has been blended in yet; BlendOutCurrentAnimation skips it, which matters
    /// because None's index 7 lies outside strAnimation.
    /// </summary>
    AnimationType       _currentAnimation = AnimationType.None;
    /// <summary>
    /// Indexed by (int)AnimationType, so the order must match the enum's first seven members.
    /// </summary>
    string[]            strAnimation      = new string[] {"idle1", "drop", "walk", "stand", "anticipation", "attack", "bounce"};
    Vector3             defaultColliderSize = new Vector3(1.0f, 1.0f, 1.0f);
    Vector3             defaultColliderCenter = new Vector3(0.0f, 0.5f, 0.0f);
    /// <summary>
    /// The jump shape is shorter and narrower, with its centre lowered to the pivot; Attacking
    /// swaps it in for the leap and restores the default afterwards.
    /// </summary>
    Vector3             jumpColliderSize = new Vector3(0.4f, 0.5f, 1.3f);
    Vector3             jumpColliderCenter = new Vector3(0.0f, 0.0f, 0.0f);

    NavMeshHit          navMeshHit;
    Vector3             attackDirection = Vector3.zero;
    const string        strIdle           = "idle1";
    const string        strDrop           = "drop";
    const string        strWalk           = "walk";
    const string        strStand          = "stand";
    const string        strAnticipation   = "anticipation";
    const string        strAttack         = "attack";
    const string        strBounce         = "bounce";
    const float         NEW_DIRECTION_MAGNITUDE_MIN = 15.0f;
    const float         NEW_DIRECTION_MAGNITUDE_MAX = 25.0f;
    bool                playingBounceAnimation      = false;
    AudioSource         audioSource;
    int                 aimTargetMask               = 0;
    const float         MAX_CRAWLER_JUMP_HIT_DISTANCE = 2.0f;
    const float         MAX_HIT_DISTANCE              = 2.0f;
    RaycastHit          hitInfo;
    /// <summary>
    /// Set during Attacking from the forward raycast; while true, OnTriggerEnter ignores wall
    /// contacts.
    /// </summary>
    public bool         crawlerHitPlayer          = false;
    public bool         crawlerAsleep             = false;      // Used in rescue mission to keep crawler static
    /// <summary>
    /// Counts Idle entries since StartCrawler or WakeupMode reset it; the first entry skips the
    /// chatter sound.
    /// </summary>
    int                 idleFromAwakeCount        = 0;
    /// <summary>
    /// Supplies roaming destinations and must be assigned before Roaming runs.
    /// </summary>
    public CrawlerWaypoints crawlerWaypoints;
    public bool             wayPointsOnGndFloor   = false;
    bool                    isHighEndDevice       = false;

    /// <summary>
    /// Prepares components but leaves the crawler inert: agent disabled, Rigidbody kinematic and
    /// collider off. Must precede StartCrawler, WakeupMode and every state, which use the agent,
    /// box collider and Rigidbody fetched here.
    /// </summary>
    public void Initialise()
    {
        boxCollider = GetComponent<BoxCollider>();
        SetupNavMeshAgent();
        AddRigidBody();
        // The collider is a trigger so wall contacts arrive through OnTriggerEnter; StartCrawler
        // switches it on.
        collider.enabled            = false;
        collider.isTrigger          = true;
        boxCollider.size            = defaultColliderSize;
        boxCollider.center          = defaultColliderCenter;
        crawlerHitPlayer            = false;
        crawlerAsleep               = false;
        idleFromAwakeCount          = 0;
        isHighEndDevice             = GameMain.Instance.IsHighEndDevice;
        // The aim mask covers the player and ignore-raycast layers; CrawlerHitPlayer counts only a
        // hit on the player's.
        aimTargetMask               = (1 << Globals.LAYER_PLAYER);
        aimTargetMask              |= (1 << Globals.LAYER_IGNORE_RAYCAST);

        // Clears any state loop or Dying coroutine left from an earlier use of this object.
        StopAllCoroutines();
    }

    /// <summary>
    /// Re-enables the agent, aims it at the player, resets the collider and flags, and launches the
    /// state loop from Idle. Rigidbody physics is turned off so the agent alone moves the body.
    /// </summary>
    public void StartCrawler()
    {
        _navMeshAgent.enabled               = true;
        _navMeshAgent.stoppingDistance      = STOPPING_DISTANCE;
        _target                             = GamePlayManager.Instance.Player;
        _navMeshAgent.destination           = _target.transform.position;
        _state                              = CrawlerState.Idle;
        collider.enabled                    = true;
        boxCollider.size                    = defaultColliderSize;
        boxCollider.center                  = defaultColliderCenter;
        crawlerHitPlayer                    = false;
        crawlerAsleep                       = false;
        idleFromAwakeCount                  = 0;
        TurnOffRigidbodyPhysics();
        _navMeshAgent.Resume();

        StartCoroutine(FiniteStateMachine());
    }

    /// <summary>
    /// Stopping all coroutines first halts the state loop and any earlier Dying, so a second call
    /// finds _state already Dying and jumps straight to the handover.
    /// </summary>
    public void Die(Vector3 impulse, float delay)
    {
        collider.enabled = false;
        StopAllCoroutines();
        StartCoroutine(Dying(impulse, delay));
    }

    /// <summary>
    /// Leaves the crawler fully stopped: agent off, no coroutines, clip weights cleared and this
    /// component disabled.
    /// </summary>
    public void Cleanup()
    {
        _navMeshAgent.enabled = false;
        StopAllCoroutines();
        CleanupAnimations();
        enabled = false;
    }

    /// <summary>
    /// Restarts the state loop from Idle only when asleep; calling it while awake does nothing, so
    /// a second loop never starts alongside the first.
    /// </summary>
    public void WakeupMode()
    {
        if (crawlerAsleep)
        {
            _navMeshAgent.stoppingDistance      = STOPPING_DISTANCE;
            _target                             = GamePlayManager.Instance.Player;
            _navMeshAgent.destination           = _target.transform.position;
            _state                              = CrawlerState.Idle;
            collider.enabled                    = true;
            boxCollider.size                    = defaultColliderSize;
            boxCollider.center                  = defaultColliderCenter;
            crawlerHitPlayer                    = false;
            _navMeshAgent.Resume();

            StartCoroutine(FiniteStateMachine());
            crawlerAsleep                       = false;
            idleFromAwakeCount                  = 0;
        }
    }

    /// <summary>
    /// Freezes the crawler in its idle pose: the loop is stopped, clip weights cleared, the
    /// collider off and idle faded back in over 0.1 s. Does nothing if already asleep.
    /// </summary>
    public void AsleepMode()
    {
        if (!crawlerAsleep)
        {
            _navMeshAgent.Stop();
            StopAllCoroutines();
            CleanupAnimations();
            collider.enabled                    = false;
            TurnOffRigidbodyPhysics();

            BlendOutCurrentAnimation();
            BlendInAnimation(AnimationType.Idle, STOPPING_DISTANCE);

            crawlerAsleep                       = true;
        }
    }

    /// <summary>
    /// Each pass starts the coroutine whose method name equals _state's enum name and waits for it
    /// to finish, so every state reached through SetState needs a parameterless method of that
    /// name; the loop only ends through StopAllCoroutines.
    /// </summary>
    IEnumerator FiniteStateMachine()
    {
        while (true)
        {
            yield return StartCoroutine(_state.ToString());
        }
    }

    /// <summary>
    /// Waits in the idle pose, then picks between attacking and moving. Unless already close to a
    /// player not under attack, it pauses 4 to 7 seconds, polling awareness every second and
    /// leaving early once aware.
    /// </summary>
    IEnumerator Idle()
    {   
        _navMeshAgent.Stop();

        if (_currentAnimation != AnimationType.Idle)
        {
            BlendOutCurrentAnimation();
            BlendInAnimation(AnimationType.Idle, STOPPING_DISTANCE);
        }

        if (!crawlerAsleep)
        {
            var haveReachedPlayer = ReachedPlayer();
            var awareOfPlayer = false;

            if (!haveReachedPlayer || !GamePlayManager.Instance.PlayerUnderAttack)
            {
                // Post-increment: the first Idle after StartCrawler or WakeupMode sees 0 and stays
                // silent; later ones may chatter.
                if (idleFromAwakeCount++ > 0)
                {
                    int randomChatter = UnityEngine.Random.Range(0, sfxCrawlerChatter.Length);
                    // Only indices 0 and 1 are played, so a pick of any other index is silent this
                    // time; e.g. with four clips, half the picks chatter.
                    if (randomChatter < 2)
                    {
                        audioSource.PlayOneShot(sfxCrawlerChatter[randomChatter]);
                    }
                }

                // Random.Range with float bounds gives any pause from 4 to 7 s.
                float timeToPause = Time.time + UnityEngine.Random.Range(IDLE_PAUSE_MIN, IDLE_PAUSE_MAX);
                while (!awareOfPlayer && timeToPause > Time.time)
                {
                    yield return new WaitForSeconds(INTERVAL_BETWEEN_ROAMING_CHECKS * 2.0f);
                    awareOfPlayer = IsAwareOfPlayer();
                }
            }

            // Randomise the wake up time so they kick off at different times
            if (!haveReachedPlayer && !awareOfPlayer)
            {
                // The extra delay is 0 to 3 s and is skipped when already close or aware.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0, INTERVAL_BETWEEN_CHASING_CHECKS*6.0f));
            }
            
            // Exit Idle state - are we attacking or chasing?
            if (ReachedPlayer() && !GamePlayManager.Instance.PlayerUnderAttack)
            {
                // ReachedPlayer is evaluated again here because the player may have moved during
                // the pauses.
                SetState(CrawlerState.AnticipatingAttacking);
            }
            else
            {
                SetState(CrawlerState.LoweringToCrawlStance);
            }
        }
        else
        {
            AsleepMode();
        }
    }

    /// <summary>
    /// Drops to all fours via the drop clip unless the crawler is already within 2.5 m of a player
    /// not under attack, in which case it goes straight to standing.
    /// </summary>
    IEnumerator LoweringToCrawlStance()
    {
        _navMeshAgent.Stop();

        var haveReachedPlayer = ReachedPlayer();
        if (!haveReachedPlayer || GamePlayManager.Instance.PlayerUnderAttack)
        {
            BlendOutCurrentAnimation();
            BlendInAnimation(AnimationType.Drop, 0.75f);

            // drop is ClampForever, so normalizedTime keeps rising past 1 and this loop ends even
            // though the clip holds its last pose.
            while (!IsComplete(strDrop))
            {
                yield return null;
            }

            yield return null;

            // Exit Lowering state - are we chasing or roaming?
            if (!GamePlayManager.Instance.PlayerUnderAttack && IsAwareOfPlayer())
            {
                SetState(CrawlerState.Chasing);
            }
            else
            {
                SetState(CrawlerState.Roaming);
            }
        }
        else
        {
            _navMeshAgent.Stop();
            SetState(CrawlerState.RaisingToStandingStance);
        }
    }

    /// <summary>
    /// Follows the player, refreshing the agent destination every 0.5 s. Ends in Idle once the
    /// flattened distance reaches 10 m, or stops and stands once within 2.5 m; e.g. a player 3 m
    /// away keeps the chase going.
    /// </summary>
    IEnumerator Chasing()
    {
        _navMeshAgent.SetDestination(_target.transform.position);

        // Start walk animation
        var haveReachedPlayer = ReachedPlayer();
        // Starting within 2.5 m skips the walk blend and the loop, going straight to standing.
        if (!haveReachedPlayer)
        {
            BlendOutCurrentAnimation();
            BlendInAnimation(AnimationType.Walk, STOPPING_DISTANCE);

            yield return new WaitForSeconds(INTERVAL_BETWEEN_CHASING_CHECKS);
        }

        // Otherwise keep monitoring
        while (!haveReachedPlayer)
        {
            if (PlayerIsFarEnoughToLose())
            {
                SetState(CrawlerState.Idle);
                yield break;
            }

            _navMeshAgent.SetDestination(_target.transform.position);
            haveReachedPlayer = ReachedPlayer();
            if (!haveReachedPlayer)
            {
                yield return new WaitForSeconds(INTERVAL_BETWEEN_CHASING_CHECKS);
            }
        }

        _navMeshAgent.Stop();
        SetState(CrawlerState.RaisingToStandingStance);
    }

    /// <summary>
    /// Walks toward a waypoint from crawlerWaypoints for 3 to 6 whole seconds, since Random.Range
    /// with int bounds excludes the upper one.
    /// </summary>
    IEnumerator Roaming()
    {
        _navMeshAgent.SetDestination(crawlerWaypoints.GetRandomDestination());
        BlendOutCurrentAnimation();
        BlendInAnimation(AnimationType.Walk, STOPPING_DISTANCE);
        yield return new WaitForSeconds(INTERVAL_BETWEEN_ROAMING_CHECKS);

        bool haveReachedDestination = false;
        float timeToChange = Time.time +  UnityEngine.Random.Range(3, 7);
        // Leaves on arriving within 1 m, on the time limit or on becoming aware of the player.
        // Every exit, the awareness one included, reaches the SetState after the loop, so
        // RaisingToStandingStance is the state that runs next.
        while (!ReachedDestination())
        {
            if (IsAwareOfPlayer())
            {
                SetState(CrawlerState.Chasing);
                break;
            }

            if( timeToChange < Time.time)
            {
                break;
            }
   
            yield return new WaitForSeconds(INTERVAL_BETWEEN_ROAMING_CHECKS);
        }

        _navMeshAgent.Stop();
        SetState(CrawlerState.RaisingToStandingStance);
    }

    /// <summary>
    /// Rises while turning to face the player each frame, then anticipates an attack if the navmesh
    /// line to a player within 2.5 m is clear, drops back to crawl if the player is seen further
    /// off, and idles if unseen or the player is under attack.
    /// </summary>
    IEnumerator RaisingToStandingStance()
    {
        _navMeshAgent.Stop();
        BlendOutCurrentAnimation();
        BlendInAnimation(AnimationType.Stand, 0.75f);

        while (!IsComplete(strStand))
        {
            AiHelper.RotateTowardsIn2D(thisTransform, _target.transform.position, ROTATION_SPEED);
            yield return null;
        }

        if (!GamePlayManager.Instance.PlayerUnderAttack && 
            CanSeePlayer())
        {
            // Exit RaisingToStandingStance state - are we anticipating attacking or chasing?
            if (PlayerIsCloseEnoughToAttack())
            {
                SetState(CrawlerState.AnticipatingAttacking);
            }
            else
            {
                SetState(CrawlerState.LoweringToCrawlStance);
            }
        }
        else
        {
            SetState(CrawlerState.Idle);
        }

        yield return null;
    }

    /// <summary>
    /// Plays the charge-up clip while tracking the player's bearing; the leap follows only if the
    /// player is in first person with a clear navmesh line, otherwise it drops back to crawling. No
    /// distance check is made here.
    /// </summary>
    IEnumerator AnticipatingAttacking()
    {
        _navMeshAgent.Stop();
        BlendOutCurrentAnimation();
        BlendInAnimation(AnimationType.Anticipation, STOPPING_DISTANCE);

        // The anticipation sound plays 20 percent through the clip.
        while (animation[strAnticipation].normalizedTime < ANTICIPATION_SOUND_TIME)
        {
            AiHelper.RotateTowardsIn2D(thisTransform, _target.transform.position, ROTATION_SPEED);
            yield return null;
        }

        audioSource.PlayOneShot(sfxCrawlerAnticipate);
        while (!IsComplete(strAnticipation))
        {
            AiHelper.RotateTowardsIn2D(thisTransform, _target.transform.position, ROTATION_SPEED);
            yield return null;
        }

        if (CanAttackPlayer())
        {
            SetState(CrawlerState.Attacking);
        }
        else
        {
            SetState(CrawlerState.LoweringToCrawlStance);
        }

        yield return null;
    }

    /// <summary>
    /// Performs the leap: agent stopped, smaller jump collider swapped in, and one frame later the
    /// Rigidbody turns dynamic and takes the jump impulse. For half of JUMP_DURATION (0.55 s) it
    /// raycasts forward after each physics step; a player hit yields FaceHuggingPlayer, otherwise
    /// Bouncing.
    /// </summary>
    IEnumerator Attacking()
    {
        _navMeshAgent.Stop(true);
        boxCollider.size                = jumpColliderSize;
        boxCollider.center              = jumpColliderCenter;
        yield return null;
        BlendOutCurrentAnimation();
        BlendInAnimation(AnimationType.Attack, STOPPING_DISTANCE);
        TurnOnRigidbodyPhysics();
        _rigidbody.AddForce(ComputeJumpForce(), ForceMode.Impulse);
        audioSource.PlayOneShot(sfxCrawlerJump);
        var jumpTime                    = Time.time + JUMP_DURATION * 0.5f;
        crawlerHitPlayer                = false;

        // Main loop - deal with collision and jump time
        while (!crawlerHitPlayer && jumpTime > Time.time)
        {
            // Checking after WaitForFixedUpdate tests the position the physics step just produced.
            yield return new WaitForFixedUpdate();
            crawlerHitPlayer = CrawlerHitPlayer();
        }

        // Handle collision state
        if (crawlerHitPlayer)
        {
            // The chosen state only runs after this coroutine finishes, another 0.55 s later.
            SetState(CrawlerState.FaceHuggingPlayer);
        }
        else
        {
            SetState(CrawlerState.Bouncing);
        }

        // Physics stays on for the remaining 0.55 s, then the body returns to kinematic control
        // with the default collider and the agent resumes.
        yield return new WaitForSeconds(JUMP_DURATION * 0.5f);
        TurnOffRigidbodyPhysics();
        boxCollider.size        = defaultColliderSize;
        boxCollider.center      = defaultColliderCenter;
        yield return null;
        _navMeshAgent.Resume();
        yield return null;
    }
    

    /// <summary>
    /// Tells the game manager about the hug and hands this crawler to CrawlerManager for removal.
    /// </summary>
    IEnumerator FaceHuggingPlayer()
    {
        GamePlayManager.Instance.OnCrawlerFaceHug();
        CrawlerManager.Instance.CleanUpDeadCrawler(thisTransform);
        yield return null;
    }

    /// <summary>
    /// Plays the recovery clip to its end, then returns to Idle, which begins a fresh cycle.
    /// </summary>
    IEnumerator Bouncing()
    {
        BlendOutCurrentAnimation();
        BlendInAnimation(AnimationType.Bounce, STOPPING_DISTANCE);
        while (!IsComplete(strBounce))
        {
            yield return null;
        }

        SetState(CrawlerState.Idle);
        yield return null;
    }

    /// <summary>
    /// Runs once per death: ragdoll bones take over, the head gets the hit impulse, and after 5 s
    /// the bones freeze and the crawler is handed to CrawlerManager. If _state is already Dying,
    /// only the handover happens.
    /// </summary>
    IEnumerator Dying(Vector3 impulse, float delay)
    {
        if (_state != CrawlerState.Dying)
        {
            _state                  = CrawlerState.Dying;

            _navMeshAgent.Stop(true);
            TurnOffRigidbodyPhysics();
            // Bones must be dynamic before the impulse, since a kinematic Rigidbody ignores
            // AddForce.
            EnableRagdollPhysicsComponents(true);
            _ragdollHead.AddForce(impulse, ForceMode.Impulse);
            BlendOutCurrentAnimation();
            yield return new WaitForSeconds(DEATH_DURATION);
            EnableRagdollPhysicsComponents(false);
        }

        CrawlerManager.Instance.CleanUpDeadCrawler(thisTransform);

        yield return new WaitForEndOfFrame();
    }

    void SetState(CrawlerState state)
    {
        _state = state;
    }

    /// <summary>
    /// Casts 2 m along the current facing; Physics.Raycast reports only the nearest hit, so an
    /// ignore-raycast object in front hides the player behind it.
    /// </summary>
    bool CrawlerHitPlayer()
    {
        var hit             = false;
        attackDirection     = thisTransform.forward;
        var didBoundingHit  = Physics.Raycast(thisTransform.position, attackDirection, out hitInfo, MAX_CRAWLER_JUMP_HIT_DISTANCE, aimTargetMask);

        if (didBoundingHit)
        {
            // Is this the player?
            if (hitInfo.transform.gameObject.layer == Globals.LAYER_PLAYER)
            {
                hit = true;
            }
        }

        return hit;
    }

    void OnTriggerEnter(Collider other)
    {
        // Hitting a wall before the player is struck forces a bounce, though Attacking may still
        // set its own outcome state.
        if (!crawlerHitPlayer && other.gameObject.layer == Globals.LAYER_WALL)
        {
            Debug.Log("Crawler: OnTriggerEnter() - WALL hit");
            SetState(CrawlerState.Bouncing);
        }
    }

    /// <summary>
    /// Ragdoll lookups run first so the bones start kinematic with colliders off before any
    /// animation plays.
    /// </summary>
    void Awake()
    {
        thisTransform = transform;
        FindRagdollPhysicsComponents();
        FindRagdollHead();

        SetupAnimations();

        audioSource                     = GetComponent<AudioSource>();
    }

    void Start()
    {
        
    }

    void OnDisable()
    {
        
    }

    /// <summary>
    /// Leaves the agent disabled; StartCrawler enables it.
    /// </summary>
    void SetupNavMeshAgent()
    {
        _navMeshAgent = GetComponent<NavMeshAgent>();
        if (_navMeshAgent != null)
        {
            _navMeshAgent.enabled = false;
        }
        else
        {
            Debug.LogWarning("Crawler: NavMeshAgent not found");
        }
    }

    /// <summary>
    /// Idle plays on layer 0 at full weight; every other clip starts at zero weight on a higher
    /// layer, so once faded in it overrides lower layers. All but walk clamp forever, holding their
    /// last frame so IsComplete can see the end.
    /// </summary>
    void SetupAnimations()
    {
        // Idle: Base cycle
        animation[strIdle].layer            = 0;
        animation[strIdle].wrapMode         = WrapMode.Loop;
        animation[strIdle].weight           = 1.0f;
        animation.Play(strIdle);

        // Drop: Stand and then drop into walk
        animation[strDrop].layer            = 10;
        animation[strDrop].weight           = 0.0f;
        animation[strDrop].wrapMode         = WrapMode.ClampForever;

        // Walk
        animation[strWalk].layer            = 20;
        animation[strWalk].weight           = 0.0f;
        animation[strWalk].wrapMode         = WrapMode.Loop;

        // Stand: Up from walk
        animation[strStand].layer           = 15;
        animation[strStand].weight          = 0.0f;
        animation[strStand].wrapMode        = WrapMode.ClampForever;

        // Anticipation: Charging
        animation[strAnticipation].layer    = 40;
        animation[strAnticipation].weight   = 0.0f;
        animation[strAnticipation].wrapMode = WrapMode.ClampForever;

        // Attack: Leap
        animation[strAttack].layer          = 50;
        animation[strAttack].weight         = 0.0f;
        animation[strAttack].wrapMode       = WrapMode.ClampForever;

        // Bounce: Missed leap and recovered
        animation[strBounce].layer          = 60;
        animation[strBounce].weight         = 0.0f;
        animation[strBounce].wrapMode       = WrapMode.ClampForever;
    }

    /// <summary>
    /// Adds a Rigidbody of mass 5 and leaves it kinematic until a leap.
    /// </summary>
    void AddRigidBody()
    {
        // See if it already exists
        var oldRigidbody = gameObject.GetComponent<Rigidbody>();
        if (oldRigidbody == null)
        {
            // Nope no rigid body
            _rigidbody = gameObject.AddComponent("Rigidbody") as Rigidbody;
        }

        if (_rigidbody != null)
        {
            _rigidbody.mass = MASS;
            TurnOffRigidbodyPhysics();
            Debug.Log("Crawler: Rigidbody added");
        }
        else
        {
            Debug.LogWarning("Crawler: Rigidbody not added");
        }
    }

    void FindRagdollHead()
    {
        // The head bone's Rigidbody receives the death impulse in Dying.
        _ragdollHead = thisTransform.Find("j_Spine0/j_Spine1/j_Spine2/j_Head").rigidbody;
        if (_ragdollHead != null)
        {
            Debug.Log("Crawler: j_Head found");
        }
        else
        {
            Debug.LogWarning("Crawler: j_Head not found");
        }
    }

    void FindRagdollPhysicsComponents()
    {
        // Find the root of the bone hierarchy ignoring the mesh hierarchy as it has none
        _ragdollSpineRoot = thisTransform.Find("j_Spine0");
        if (_ragdollSpineRoot != null)
        {
            Debug.Log("Crawler: FindRagdollPhysicsComponents - collecting ragdoll rigidbodies and colliders");
            _ragdollRigidbodys      = _ragdollSpineRoot.GetComponentsInChildren<Rigidbody>();
            _ragdollColliders       = _ragdollSpineRoot.GetComponentsInChildren<Collider>();

            // Bones start kinematic with colliders off, so they follow the animation until Dying
            // enables them.
            EnableRagdollPhysicsComponents(false);
        }
        else
        {
            Debug.LogWarning("Crawler: FindRagdollPhysicsComponents - _ragdollSpineRoot NOT FOUND");
        }
    }

    void TurnOnRigidbodyPhysics()
    {
        _rigidbody.isKinematic          = false;
        _rigidbody.useGravity           = true;
        _rigidbody.detectCollisions     = true;
    }

    void TurnOffRigidbodyPhysics()
    {
        _rigidbody.isKinematic          = true;
        _rigidbody.useGravity           = false;
        _rigidbody.detectCollisions     = false;
    }

    /// <summary>
    /// true makes every ragdoll bone dynamic with its collider on; false makes them kinematic and
    /// disables the colliders.
    /// </summary>
    void EnableRagdollPhysicsComponents(bool enable)
    {
        foreach (var rigidbody in _ragdollRigidbodys)
        {
            rigidbody.isKinematic       = !enable;
        }

        foreach (var collider in _ragdollColliders)
        {
            collider.enabled            = enable;
        }
    }

    /// <summary>
    /// Stops every clip and zeroes all weights except idle's; AsleepMode blends idle back in
    /// afterwards.
    /// </summary>
    void CleanupAnimations()
    {
        animation.Stop();
        animation[strDrop].weight       = 0.0f;
        animation[strWalk].weight       = 0.0f;
        animation[strStand].weight      = 0.0f;
        animation[strAnticipation].weight = 0.0f;
        animation[strAttack].weight     = 0.0f;
        animation[strBounce].weight     = 0.0f;
    }

    bool PlayerIsCloseEnoughToSee()
    {
        var vectorToPlayer              = ComputeVectorToPlayer();

        return (vectorToPlayer.sqrMagnitude <= PLAYER_SPOTTED_DISTANCE_SQUARED);
    }

    bool PlayerIsFarEnoughToLose()
    {
        var vectorToPlayer              = ComputeVectorToPlayer();

        return (vectorToPlayer.sqrMagnitude >= PLAYER_LOSE_SIGHT_OF_DISTANCE_SQUARED);
    }

    /// <summary>
    /// Uses the flattened offset with a 2.5 m radius; e.g. an offset of (1.5, 0, 2) gives 6.25,
    /// exactly at the limit, so it counts as reached.
    /// </summary>
    bool ReachedPlayer()
    {
        var vectorToPlayer              = ComputeVectorToPlayer();

        return (vectorToPlayer.sqrMagnitude <= PLAYER_REACHED_RANGE_SQUARED);
    }

    /// <summary>
    /// Shares the 2.5 m range with ReachedPlayer.
    /// </summary>
    bool PlayerIsCloseEnoughToAttack()
    {
        var vectorToPlayer              = ComputeVectorToPlayer();

        return (vectorToPlayer.sqrMagnitude <= PLAYER_REACHED_RANGE_SQUARED);
    }

    /// <summary>
    /// NavMeshAgent.Raycast returns true when a navmesh edge blocks the straight path to the
    /// target, so seeing here means a clear walkable line on the navmesh, not physics line of
    /// sight.
    /// </summary>
    bool CanSeePlayer()
    {
        var playerSeen = !_navMeshAgent.Raycast(_target.transform.position, out navMeshHit);

        return playerSeen;
    }

    /// <summary>
    /// Awareness needs first-person mode, 7 m flattened range and a clear navmesh line; with
    /// &amp;&amp; the navmesh trace runs only after the other two pass.
    /// </summary>
    bool IsAwareOfPlayer()
    {
        return (GamePlayManager.Instance.IsInFirstPerson && PlayerIsCloseEnoughToSee() && CanSeePlayer());
    }

    /// <summary>
    /// Unlike IsAwareOfPlayer, no distance limit applies.
    /// </summary>
    bool CanAttackPlayer()
    {
        return (GamePlayManager.Instance.IsInFirstPerson && CanSeePlayer());
    }

    /// <summary>
    /// Compares against the agent's full 3D destination, height included, with a 1 m radius.
    /// </summary>
    bool ReachedDestination()
    {
        var vectorToDestination         = _navMeshAgent.destination - thisTransform.position;

        return (vectorToDestination.sqrMagnitude <= ROAM_TARGET_REACHED_RANGE_SQUARED);
    }

    /// <summary>
    /// Works only for clips whose time keeps counting past 1, such as the ClampForever ones it is
    /// used with.
    /// </summary>
    bool IsComplete(string animationName)
    {
        return (animation[animationName].normalizedTime >= 1.0f);
    }

    Vector3 GetRandomDestination()
    {
        return RespawnPoints.Instance.FindDistantCrawlerRespawnPoint(thisTransform.position, wayPointsOnGndFloor);
    }

    Vector3 ChangeDirection()
    {
        Vector3 destination;

        if (UnityEngine.Random.Range(10, 100) > 49)
        {
            destination = thisTransform.forward + Vector3.right;
        }
        else 
        {
            destination = thisTransform.forward + Vector3.left;
        }

        destination *= UnityEngine.Random.Range(NEW_DIRECTION_MAGNITUDE_MIN, NEW_DIRECTION_MAGNITUDE_MAX);
        destination -= thisTransform.position;
        destination.y = thisTransform.position.y;

        return destination;
    }

    bool IsMoving()
    {
        return (_navMeshAgent.velocity.magnitude > 0.0f);
    }

    /// <summary>
    /// Looping clips fade to zero weight over 0.1 s, reusing STOPPING_DISTANCE as a fade time;
    /// clamped clips are stopped at once, which rewinds them so IsComplete starts fresh on their
    /// next play.
    /// </summary>
    void BlendOutCurrentAnimation()
    {
        if (_currentAnimation == AnimationType.None)
        {
            return;
        }

        var animationName = strAnimation[(int) _currentAnimation];
        bool isLooped = (animation[animationName].wrapMode == WrapMode.Loop);

        if (isLooped)
        {
            animation.Blend(strAnimation[(int) _currentAnimation], 0.0f, STOPPING_DISTANCE);
        }
        else
        {
            animation.Stop(strAnimation[(int) _currentAnimation]);
        }
    }

    /// <summary>
    /// Zeroing the weight before Blend means a clip left at partial weight always fades up from
    /// nothing over fadeLength.
    /// </summary>
    void BlendInAnimation(AnimationType animationType, float fadeLength)
    {
        _currentAnimation = animationType;
        var animationName = strAnimation[(int) animationType];

        // reset fading in animation
        animation[animationName].weight = 0.0f;
        animation.Blend(animationName, 1.0f, fadeLength);
    }

    /// <summary>
    /// The impulse is 10 horizontally toward the player plus 28 up; e.g. offset (3, 0, 4)
    /// normalises to (0.6, 0, 0.8), giving (6, 28, 8), which on mass 5 changes velocity by (1.2,
    /// 5.6, 1.6). A player straight above leaves no horizontal part.
    /// </summary>
    Vector3 ComputeJumpForce()
    {
        var vectorToPlayer              = ComputeVectorToPlayer();

        vectorToPlayer.y                = 0.0f;
        vectorToPlayer.Normalize();
        vectorToPlayer                 *= JUMP_HORIZONTAL_FORCE;
        vectorToPlayer.y                = JUMP_VERTICAL_FORCE;

        return vectorToPlayer;
    }

    /// <summary>
    /// Flattens the offset whenever the player is less than 2 m above: e.g. 1.5 m above or 4 m
    /// below both give y = 0, while 3 m above keeps y = 3 and so adds 9 to every squared distance.
    /// </summary>
    Vector3 ComputeVectorToPlayer()
    {
        var vectorToPlayer              = _target.transform.position - thisTransform.position;
        if (vectorToPlayer.y < PLAYER_VECTOR_VERTICAL_IGNORE_DISTANCE) // Player may be below drone
        {
            vectorToPlayer.y = 0.0f;
        }

        return vectorToPlayer;
    }

    /// <summary>
    /// Member names double as coroutine method names for FiniteStateMachine, so renaming one
    /// requires renaming its method.
    /// </summary>
    public enum CrawlerState
    {
        Idle,
        LoweringToCrawlStance,
        Chasing,
        Roaming,
        RaisingToStandingStance,
        AnticipatingAttacking,
        Attacking,
        FaceHuggingPlayer,
        Bouncing,
        Dying
    }

    /// <summary>
    /// Order matches strAnimation's indices; None has no entry there and must stay last.
    /// </summary>
    enum AnimationType
    {
        Idle,           // Name
        Drop,           // Name
        Walk,           // Name
        Stand,          // Name
        Anticipation,   // Name
        Attack,         // Name
        Bounce,         // Name
        None
    }
}
