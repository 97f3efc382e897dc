/*
 * A pooled car that drives a 2D rigidbody along the track and swings around each road's pin while
 * its driver flings. Update lets the driver act, then attaches to or releases the pin of
 * LastPinRoad, turns the car and runs drift trails and smoke. FixedUpdate then sets the velocity
 * toward the pin-derived heading, straight ahead, or back onto a transition line. Trigger
 * callbacks track the current road, score, sorting layer and multiplayer racing stats, and kill
 * the car on walls. Shared flags such as HasActiveRopeConnection, IsRotationStarted, IsDrifting
 * and isInTransition link these paths. Init and CleanUp bracket each pooled use, and
 * TransitionStart, TransitionMid and TransitionEnd are meant to run in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;
using System;
using GarnoNo.Haptic;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class Car : PoolableObject
{
    //Scene References
    [SerializeField] private float turnValue = 5f;
    /// <summary>
    /// Base forward speed, scaled by gameMultiplier in rope control and by additionalVelocity
    /// during transitions.
    /// </summary>
    [SerializeField] private float defaultVelocity = 5f;

    /// <summary>
    /// Spawn points for the two pooled wheel trails created in SpawnTrails.
    /// </summary>
    [SerializeField] private Transform leftWheelPosition;
    [SerializeField] private Transform rightWeelPosition;

    /// <summary>
    /// Rope visual: recalculated every frame while tethered and hidden on each detach path.
    /// </summary>
    [SerializeField] private Rope rope;
    [SerializeField] private SpriteRenderer shadow;
    /// <summary>
    /// Drift smoke; at most one of this and the perfect smoke is set to emit at a time, chosen by
    /// fever mode for the player.
    /// </summary>
    [SerializeField] private ParticleSystem smokeParticle;
    [SerializeField] private ParticleSystem perfectSmokeParticle;
    [SerializeField] private ParticleSystem perfectParticle;
    [SerializeField] protected ParticleSystem dustParticle;
    [SerializeField] private ParticleSystem burningSmokeParticle;
    [SerializeField] private ParticleSystem burningParticle;
    [SerializeField] private TrailRenderer carTrail;

    [SerializeField] private SpriteRenderer playerPointer;
    [SerializeField] private TextMeshPro driverNameText;

    //Variables
    private float additionalVelocity = 1f;
    /// <summary>
    /// Turn-rate factor used only in the transition branch of FixedUpdate: TransitionMid sets it to
    /// 2 and TransitionEnd sets it back to 1.
    /// </summary>
    private float additionalTurn = 1f;
    /// <summary>
    /// In single player, set from GlobalDifficulty at each index point (1 to 1.4); in multiplayer,
    /// set in Init from the stored player rank (1 to 1.2).
    /// </summary>
    private float difficultyMultiplier = 1f;

    /// <summary>
    /// Line through the transition road's position along its up axis; FixedUpdate pulls the car
    /// back onto it.
    /// </summary>
    private Ray transitionDirection;

    /// <summary>
    /// A non-null left trail is the signal that drift trails are active; the right trail is set and
    /// cleared alongside it.
    /// </summary>
    private WheelTrail leftActiveTrail;
    private WheelTrail rightActiveTrail;

    /// <summary>
    /// The road end point's up direction, stored by HandlePushback; Update rotates the car toward
    /// it while IsDrifting.
    /// </summary>
    private Vector2 driftCorrectionDirection;

    //References
    private RoadObject currentRoad;

    /// <summary>
    /// Cache refreshed from GetPinConnection before each use, so it can be stale between frames.
    /// </summary>
    private Pin activePin;

    /*
        Car Details's properties
    */
    private Sprite carSprite;
    private Sprite carPerfectSprite;
    public Sprite CarSprite => carSprite;

    //Custom Controls
    private bool IsRotationStarted;

    //Car Game State
    private bool isFlinging => Driver != null ? Driver.IsFlinging : false;
    /// <summary>
    /// While set by TutorialSequence, the player is treated as flinging, and distance to the road
    /// end is watched to raise isTutorialReleaseTime.
    /// </summary>
    private bool isTutorialInProgress;
    private bool isTutorialReleaseTime;
    private bool isInTransition;
    /// <summary>
    /// One-slot buffer for the non-allocating overlap checks; only the hit count is used.
    /// </summary>
    private Collider2D[] aiCheckResults = new Collider2D[1];

    private bool waitingForRevive;
    /// <summary>
    /// Set by CarStopRoutine and cleared in Init; it halts both update loops, wall kills and stat
    /// recording.
    /// </summary>
    private bool isRaceOver;
    /// <summary>
    /// Set by KillCar and cleared in Init; while true, Update and FixedUpdate do nothing.
    /// </summary>
    public bool IsDeath;

    //Racing Stats
    [ReadOnly] public int RaceIndex;

    //Events
    public UnityAction<Car, bool> OnTurn;

    /// <summary>
    /// Read in CheckForPerfect (any rank above 0 gets an exit boost) and in CarStopRoutine (shorter
    /// stop delay for higher ranks).
    /// </summary>
    public int CurrentRank;
    public string DriverName;
    /// <summary>
    /// Index of the last index point passed; reset to 0 in CleanUp.
    /// </summary>
    private int currentPointIndex;

    #region Public Properties
    /// <summary>
    /// Raised by OnPerfect and reset on revive and cleanup.
    /// </summary>
    public int PerfectStreak { get; set; }
    /// <summary>
    /// True while tethered to a pin. The frame it drops back to false in Update triggers the
    /// perfect check, pushback and detach.
    /// </summary>
    public bool HasActiveRopeConnection { get; set; }
    public bool IsDrifting { get; set; }

    /// <summary>
    /// The ranking factor is fixed at 1, so this equals difficultyMultiplier, e.g. 1.2 at mid
    /// single-player difficulty.
    /// </summary>
    private float gameMultiplier => difficultyMultiplier * rankingSpeedMultiplier;
    private float rankingSpeedMultiplier => 1f;

    public bool IsPlayer => Driver != null ? Driver.IsPlayer : false;
    public CarSetup CarDetails { get; private set; }
    public RacingStatDetails RacingStats { get; private set; }
    public Color CurrentTrailColor { get; set; }

    public virtual CarTypes CarType => CarTypes.NormalCar;
    public RoadObject LastEnteredRoad { get; set; }
    /// <summary>
    /// Every pin lookup goes through this road; CarStopRoutine and CleanUp clear it.
    /// </summary>
    public RoadObject LastPinRoad { get; set; }
    /// <summary>
    /// Public backing store for Driver; assigning it directly skips the sprite, shadow and rope
    /// updates in Driver's setter.
    /// </summary>
    public BaseControlInput driver { get; set; }
    public BaseControlInput Driver
    {
        get
        {
            return driver;
        }
        // Each assignment restores full sprite alpha and shadow alpha 44/255, and syncs the rope
        // with IsPlayer, which is false when the value is null.
        set
        {
            driver = value;
            spriteRenderer.color = spriteRenderer.color.ChangeAlpha(1f);
            shadow.color = shadow.color.ChangeAlpha(44f / 255f);
            rope.IsPlayer = IsPlayer;
        }
    }
    #endregion

    /// <summary>
    /// Shows the normal sprite cached by ChangeSelectedCar.
    /// </summary>
    public virtual void SetNormalCar()
    {
        spriteRenderer.sprite = carSprite;
    }

    /// <summary>
    /// Shows the perfect sprite cached by ChangeSelectedCar.
    /// </summary>
    public virtual void SetPerfectCar()
    {
        spriteRenderer.sprite = carPerfectSprite;
    }

    #region Unity Methods

    /// <summary>
    /// Physics step: transition steering while isInTransition, otherwise rope control, using the
    /// same gate as Update.
    /// </summary>
    protected void FixedUpdate()
    {
        if (!GameManager.Instance.IsStarted || waitingForRevive || isRaceOver || IsDeath)
        {
            return;
        }

        if (isInTransition)
        {
            // Before any road has been entered, the velocity is left untouched during a
            // transition.
            if (currentRoad)
            {
                // Offset from the car to the closest point on the transition line; adding it to
                // the velocity steers the car back onto the line.
                Vector3 toTransitionLine = transform.position.NearestPointOnLine(transitionDirection) - transform.position;

                // Blends toward forward speed times additionalVelocity (4 after TransitionStart, 1
                // after TransitionMid) and ignores gameMultiplier; after TransitionMid the turn
                // rate is doubled.
                rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, transform.up * defaultVelocity * additionalVelocity, Time.fixedDeltaTime * turnValue * additionalTurn);
                rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, rigidbody2d.velocity + toTransitionLine.xy(), TimeManager.DeltaTime * GameManager.Instance.GameSettings.LevelUpTransitionCorrectionSpeed);
            }
        }
        else
        {
            ControlWithRope();
        }
    }

    /// <summary>
    /// Per-frame logic: driver input, shadow, tutorial release detection, pin attach and release,
    /// then drift correction.
    /// </summary>
    protected void Update()
    {
        if (!GameManager.Instance.IsStarted || waitingForRevive || isRaceOver || IsDeath)
        {
            return;
        }

        // The driver acts first so that the flinging state read below reflects this frame's input.
        if (Driver != null)
        {
            Driver.Drive(this);
        }

        UpdateShadow();

        // The release flag is raised once the car is within PerfectEndPointDistance of the current
        // road's end point, and it is never cleared here.
        if (isTutorialInProgress)
        {
            float distanceToEnd = (transform.position - currentRoad.GetEndPoint().position).xy().magnitude;
            if (distanceToEnd < GameManager.Instance.GameSettings.PerfectEndPointDistance)
            {
                isTutorialReleaseTime = true;
            }
        }

        // Tethered branch: runs while the driver flings, or for the player during the tutorial.
        if (isFlinging || (isTutorialInProgress && IsPlayer))
        {
            activePin = GetPinConnection();
            // Without a pin road nothing is attached or drawn, and HasActiveRopeConnection keeps
            // its old value.
            if (activePin != null)
            {
                Transform lastPinRoadT = LastPinRoad.transform;
                // Mirrored roads (negative x scale) add 180 degrees to the angle to the pin; for
                // example, an angle of 60 becomes 240.
                int isFlipped = lastPinRoadT.localScale.x < 0 ? 1 : 0;

                float angle = Helper.AngleBetweenVector2(transform.position, activePin.transform.position);
                float calculatedAngle = (180 * isFlipped) + angle;
                float pinEulersZ = lastPinRoadT.localRotation.eulerAngles.z;

                bool isBetween = false;
                // Checks whether the car lies inside the 180-degree window behind the road's
                // rotation, so it only swings from the correct side of the pin.
                if (lastPinRoadT.localScale.x < 0)
                {
                    if (lastPinRoadT.localRotation.eulerAngles.z > 180)
                    {
                        angle = Math.Abs(angle);
                    }
                    isBetween = angle > pinEulersZ - 180 && angle < pinEulersZ;
                }
                else
                {
                    // Rotations above 180 are wrapped to negative values, e.g. 270 becomes -90, so
                    // calculatedAngle must fall within [-270, -90].
                    if (lastPinRoadT.localRotation.eulerAngles.z > 180)
                    {
                        pinEulersZ = lastPinRoadT.localRotation.eulerAngles.z - 360;
                    }
                    isBetween = calculatedAngle <= pinEulersZ && calculatedAngle >= pinEulersZ - 180;
                }

                // Only inside the window does the car start rotating and attach to the joint; the
                // rope is still drawn when outside it.
                if (isBetween)
                {
                    // Fever mode swaps the player's drift smoke for the perfect smoke; the other
                    // emitter is muted.
                    if (RacingManager.Instance.IsFeverMode && IsPlayer)
                    {
                        var em = perfectSmokeParticle.emission;
                        em.rateOverDistance = 2.5f;
                        em = smokeParticle.emission;
                        em.rateOverDistance = 0;
                    }
                    else
                    {
                        var em = smokeParticle.emission;
                        em.rateOverDistance = 2.5f;
                        em = perfectSmokeParticle.emission;
                        em.rateOverDistance = 0;
                    }

                    StartDriftTrails();
                    IsRotationStarted = true;

                    // Adds a 30-degree offset whose sign depends on the mirroring, then slerps
                    // toward that heading at 5 times the frame delta.
                    float z = isFlipped == 0 ? -30 : 30;

                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, calculatedAngle + z), TimeManager.DeltaTime * 5);
                    // The joint is attached every frame under this car's RaceIndex.
                    activePin.AttachToJoint(RaceIndex, rigidbody2d);

                    // Turns off exit-drift correction while tethered, so the two rotations don't
                    // fight.
                    IsDrifting = false;
                }
                // The second argument is true only on the first tethered frame, before the flag
                // below is set.
                rope.CalculateForPin(activePin, !HasActiveRopeConnection);
                HasActiveRopeConnection = true;
            }
        }
        else
        {
            // Release frame. CheckForPerfect adds its boost before HandlePushback reads the
            // velocity direction, and both need LastPinRoad to still be set.
            if (HasActiveRopeConnection)
            {
                CheckForPerfect();

                HandlePushback();

                activePin = GetPinConnection();
                activePin.DetachFromJoint(RaceIndex);

                rope.Hide();
                RacingManager.Instance.UpdateActivePin(this);
            }

            // Ends any drift trails each untethered frame; it does nothing when no trails are
            // active.
            FinalizeDriftTrails();

            HasActiveRopeConnection = false;
            IsRotationStarted = false;
        }

        // Exit drift: rotates the car by the angle between its velocity direction and the stored
        // road exit direction, slerped at 8 times the frame delta.
        if (IsDrifting)
        {
            var beforeVeloDir = rigidbody2d.velocity.normalized;
            var afterVeloDir = driftCorrectionDirection;

            var angle = beforeVeloDir.AngleTo(afterVeloDir);
            transform.rotation = Quaternion.Slerp(transform.rotation, transform.rotation * Quaternion.Euler(0, 0, angle), TimeManager.DeltaTime * 8);
        }
        else
        {
            if (!HasActiveRopeConnection)
            {
                FinalizeDriftTrails();
            }
        }
    }

    private void UpdateShadow()
    {
        // The shadow is placed 0.17 units straight down in world space, whatever the car's
        // rotation.
        shadow.transform.position = transform.position + Vector3.down * 0.17f;
    }

    #region TrailRenderer

    /// <summary>
    /// Spawns trails only when none are active, so calling it every frame creates just one pair.
    /// </summary>
    private void StartDriftTrails()
    {
        if (leftActiveTrail == null)
        {
            SpawnTrails();
        }
    }

    /// <summary>
    /// Besides the trails, mutes both smoke emitters, but only when trails were active.
    /// </summary>
    private void FinalizeDriftTrails()
    {
        if (leftActiveTrail != null)
        {
            RemoveTrails();
            var em = smokeParticle.emission;
            em.rateOverDistance = 0;

            em = perfectSmokeParticle.emission;
            em.rateOverDistance = 0;
        }
    }

    /// <summary>
    /// A turn is perfect when the car ends closer than the road's threshold to the perfect point
    /// and its distance from the pivot lies in the road's perfect radius band; OnTurn receives the
    /// result.
    /// </summary>
    private void CheckForPerfect()
    {
        RoadObject road = LastPinRoad;
        if (road == null)
            return;

        Transform pivot = road.GetPivotPoint();
        Transform target = road.GetPerfectPoint();

        float endPointDistance = (target.position - transform.position).xy().magnitude;
        float radius = (transform.position - pivot.position).xy().magnitude;

        bool isEndPointDistanceConstraintMet = endPointDistance < road.GetPerfectEndPointDistance();
        bool isPathDistanceConstraintMet = radius.Between(road.GetInnerPerfectRadius(), road.GetOuterPerfectRadius(), false);
        OnTurn?.Invoke(this, isEndPointDistanceConstraintMet && isPathDistanceConstraintMet);

        // Cars with a rank above 0 get a nudge along the exit direction: 0.25 for the player, 0.6
        // for AI.
        if (CurrentRank > 0)
        {
            rigidbody2d.velocity += LastPinRoad.GetEndPoint().transform.up.xy() * (IsPlayer ? 0.25f : 0.6f);
        }
    }

    /// <summary>
    /// On release, compares the road's exit heading with the velocity heading and gives a small
    /// sideways push toward the exit, then starts drift correction.
    /// </summary>
    private void HandlePushback()
    {
        Transform t = LastPinRoad.GetEndPoint();

        float veloAngle = t.up.xy().DirectionToDegree();
        float playerAngle = rigidbody2d.velocity.normalized.DirectionToDegree();

        var angleDiff = (veloAngle - playerAngle);
        // Mirrored roads flip the sign so that left and right mean the same relative to the road.
        angleDiff *= LastPinRoad.transform.localScale.x < 0 ? -1 : 1;

        // Wraps the difference into [-180, 180]; e.g. exit 10 and velocity 350 give -340, which
        // becomes 20.
        if (angleDiff < -180f)
        {
            angleDiff += 360f;
        }
        else if (angleDiff > 180f)
        {
            angleDiff -= 360f;
        }

        // Beyond the tolerance (45 degrees at difficulty 0, 40 at 1) the car gets no push and no
        // drift correction.
        if (Mathf.Abs(angleDiff) > Mathf.Lerp(45f, 40f, GameManager.Instance.GlobalDifficulty))
            return;

        var pushPoint = 0f;

        Vector2 pushDir = Vector2.zero;
        if (angleDiff < -pushPoint)
        {
            // The Lerp ends are equal, so the base push is 0.1 whatever pushT is.
            var pushT = Mathf.InverseLerp(-pushPoint, -40f, angleDiff);
            pushDir = Mathf.Lerp(0.1f, 0.1f, pushT) * Vector2.left;
        }
        else if (angleDiff > pushPoint)
        {
            var pushT = Mathf.InverseLerp(pushPoint, 40f, angleDiff);
            pushDir = Mathf.Lerp(0.1f, 0.1f, pushT) * Vector2.right;
        }

        // Scales the push by difficulty, giving a final magnitude of 0.015 to 0.025; a difference
        // of exactly 0 gives no push but still starts drift.
        pushDir *= Mathf.Lerp(0.15f, 0.25f, GameManager.Instance.GlobalDifficulty);

        IsDrifting = true;
        driftCorrectionDirection = t.up;

        // Rotates the local left or right push into world space using the car's rotation.
        Matrix4x4 rotMatrix = new Matrix4x4();
        rotMatrix.SetTRS(Vector3.zero, transform.rotation, Vector3.one);
        pushDir = rotMatrix * pushDir;

        rigidbody2d.velocity += pushDir;
    }

    /// <summary>
    /// Recolors only the active trails; new trails take CurrentTrailColor, which callers set
    /// separately.
    /// </summary>
    public void UpdateTireTrailColors(Color color)
    {
        if (leftActiveTrail != null)
        {
            leftActiveTrail.ChangeTrailColor(color);
            rightActiveTrail.ChangeTrailColor(color);
        }
    }

    public void UpdateCarTrailColor(Color color)
    {
        // The end color has alpha 0, so the car trail fades toward its tail.
        carTrail.startColor = color;
        carTrail.endColor = color.ChangeAlpha(0);
    }

    public void UpdateCarTrailLength(float val)
    {
        carTrail.time = val;
    }

    #endregion

    /// <summary>
    /// While rotating, aims at calculatedAngle's direction with a speed boost from pin distance: 1x
    /// at 1.5 units or less, 1.5x at 4.5 or more, e.g. 3 units gives t 0.5 and 1.25x.
    /// </summary>
    protected void ControlWithRope()
    {
        if (IsRotationStarted)
        {
            Vector3 toDirection = transform.up;

            activePin = GetPinConnection();
            if (activePin != null)
            {
                // Without a pin road the step returns and leaves the velocity unchanged.
                Transform lastPinRoadT = LastPinRoad?.transform;
                if (lastPinRoadT == null)
                {
                    return;
                }
                int isFlipped = lastPinRoadT.localScale.x < 0 ? 1 : 0;

                float angle = Helper.AngleBetweenVector2(transform.position, activePin.transform.position);
                float calculatedAngle = (180 * isFlipped) + angle;
                // Rotates the world up vector by calculatedAngle to get the target heading.
                Matrix4x4 rotMatrix = new Matrix4x4();
                rotMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, calculatedAngle), Vector3.one);
                toDirection = rotMatrix * Vector3.up;
            }

            float dist = (activePin.transform.position - transform.position).xy().magnitude;
            float t = Mathf.InverseLerp(1.5f, 4.5f, dist);
            float newMultiplier = Mathf.Lerp(1f, 1.5f, t);

            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, toDirection * defaultVelocity * gameMultiplier * newMultiplier, Time.fixedDeltaTime * turnValue);
        }
        else
        {
            // Untethered: eases toward straight-ahead speed times gameMultiplier.
            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, transform.up * defaultVelocity * gameMultiplier, Time.fixedDeltaTime * turnValue);
        }
    }

    #region TrailRenderer

    /// <summary>
    /// Takes both trails from the pool and parents them to the car so they follow the wheels. They
    /// are colored with CurrentTrailColor and sorted on the car sprite's layer.
    /// </summary>
    private void SpawnTrails()
    {
        leftActiveTrail = ObjectPooler.Instance.GetPooledObject<WheelTrail>();
        leftActiveTrail.transform.position = leftWheelPosition.position;
        leftActiveTrail.transform.SetParent(gameObject.transform);
        leftActiveTrail.ChangeTrailColor(CurrentTrailColor);

        rightActiveTrail = ObjectPooler.Instance.GetPooledObject<WheelTrail>();
        rightActiveTrail.transform.position = rightWeelPosition.position;
        rightActiveTrail.transform.SetParent(gameObject.transform);
        rightActiveTrail.ChangeTrailColor(CurrentTrailColor);

        leftActiveTrail.ChangeSortingLayer(spriteRenderer.sortingLayerName);
        rightActiveTrail.ChangeSortingLayer(spriteRenderer.sortingLayerName);

        if (IsPlayer)
        {
            SoundManager.PlayTireScreech(0.2f);
        }
    }

    /// <summary>
    /// Fades each trail and reparents it to the car's parent so it stays on the track; clearing the
    /// references lets StartDriftTrails spawn a new pair.
    /// </summary>
    private void RemoveTrails()
    {
        if (leftActiveTrail != null) //remove left trail
        {
            leftActiveTrail.Fadeout();
            leftActiveTrail.transform.SetParent(transform.parent);
            leftActiveTrail = null;
        }

        if (rightActiveTrail != null) //remove right trail
        {
            rightActiveTrail.Fadeout();
            rightActiveTrail.transform.SetParent(transform.parent);
            rightActiveTrail = null;
        }

        if (IsPlayer)
        {
            SoundManager.StopTireScreech(0.1f);
        }
    }

    #endregion
    /// <summary>
    /// Handles three tags: index points (score, difficulty, sorting, stats), roads (current road,
    /// force, tutorial, stats) and walls (death).
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("IndexPoint"))
        {
            PointCollider pointCollider = other.GetComponent<PointCollider>();
            PointIndexText pointIndexText = pointCollider.PointIndex;
            currentPointIndex = pointIndexText.Index;

            // In single player the score becomes the index point's number, and one score event is
            // reported per point.
            if (!RacingManager.Instance.IsMultiplayer)
            {
                pointIndexText.LightText();
                MissionsManager.Instance.EventReport(MissionsType.Score, 1);
                GameManager.Instance.Score = pointIndexText.Index;

            }

            if (!RacingManager.Instance.IsMultiplayer)
            {
                // Recomputed at every index point, e.g. difficulty 0.5 gives 1.2.
                float diffVal = GameManager.Instance.GlobalDifficulty;
                difficultyMultiplier = Mathf.Lerp(1f, 1.4f, diffVal);
            }

            if (pointCollider.IsSortChanger)
            {
                // Sort changers toggle the car between the Car and OverCar layers.
                ChangeSortingLayerOfCar(spriteRenderer.sortingLayerName == "Car" ? "OverCar" : "Car");
            }

            if (RacingManager.Instance.IsMultiplayer && !isRaceOver)
            {
                // Trigger number 2 marks an index point, where road entry uses 1, so two stats on
                // the same road can be told apart.
                SetRacingStat(pointIndexText.Road.RoadCount, 2);
                CarFactory.Instance.UpdateRacingStats();
            }
        }

        else if (other.gameObject.CompareTag("Road"))
        {
            // Replaced on every road trigger; drift helpers and transitions read it.
            currentRoad = other.GetComponent<RoadObject>();

            if (currentRoad is RoadStraight)
            {
                RoadStraight roadObj = currentRoad as RoadStraight;

                if (roadObj.HasForce)
                {
                    // Straight roads with a force push the car once along its facing on entry.
                    rigidbody2d.AddForce(transform.up * roadObj.Force);
                }
            }
            else if (IsPlayer && !CarUserDataManager.Instance.IsTutorialShown)
            {
                // A non-straight road entered by the player before the tutorial has been shown
                // starts the tutorial.
                StartCoroutine(TutorialSequence());
            }

            if (RacingManager.Instance.IsMultiplayer && !isRaceOver)
            {
                SetRacingStat(currentRoad.RoadCount, 1);
                CarFactory.Instance.UpdateRacingStats();
            }
        }

        else if (other.gameObject.CompareTag("RoadWall"))
        {
            // Dead or finished cars ignore walls, so KillCar runs at most once per life.
            if (!IsDeath && !isRaceOver)
                KillCar();
        }
    }

    private void SetRacingStat(int roadIndex, int triggerIndex)
    {
        // Nothing is recorded in single player or after the race, so the reset in Init only
        // applies in multiplayer.
        if (!RacingManager.Instance.IsMultiplayer || isRaceOver)
            return;

        // Replaces the stats with the road, trigger number and entry time in milliseconds.
        RacingStats = new RacingStatDetails()
        {
            RoadIndex = roadIndex,
            RoadTriggerCount = triggerIndex,
            EnterTime = Time.time * 1000,
        };

    }

    public void OnPerfect()
    {
        PerfectStreak++;
    }

    #region Tutorial Methods
    /// <summary>
    /// Tutorial: waits 0.15 scaled seconds, halves the physics step and freezes time. It then
    /// prompts tap and hold until the player flings, keeps time frozen whenever the player lets go
    /// before the release point, and prompts release. At the end it ramps time back and doubles the
    /// step again.
    /// </summary>
    IEnumerator TutorialSequence()
    {
        yield return new WaitForSeconds(0.15f);

        Time.fixedDeltaTime *= 0.5f;

        float timer = 0f;

        Time.timeScale = 0f;

        isTutorialInProgress = true;
        ShowTapAndHoldTutorial();
        // With timeScale at 0, Update still runs each frame, so driver input can still change
        // isFlinging.
        while (!isFlinging)
        {
            yield return null;
        }
        HideTapAndHoldTutorial();

        bool isTutorialShowing = false;
        // Runs until Update raises the release flag near the road end; time runs only while the
        // player holds.
        while (!isTutorialReleaseTime)
        {
            if (!isFlinging)
            {
                Time.timeScale = 0f;

                if (!isTutorialShowing)
                {
                    ShowHoldTutorial();
                    isTutorialShowing = true;
                }
            }
            else
            {
                Time.timeScale = 1f;

                if (isTutorialShowing)
                {
                    HideHoldTutorial();
                    isTutorialShowing = false;
                }
            }

            yield return null;
        }

        Time.timeScale = 0f;
        ShowReleaseTutorial();
        while (isFlinging)
        {
            yield return null;
        }

        HideReleaseTutorial();
        isTutorialInProgress = false;

        CarUserDataManager.Instance.IsTutorialShown = true;

        timer = 0f;
        float resumeTime = 0.5f;
        // Uses unscaled time because timeScale starts at 0; e.g. after 0.25 s the scale is 0.5.
        while (timer < resumeTime)
        {
            timer += Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Lerp(0f, 1f, timer / resumeTime);

            yield return null;
        }
        Time.timeScale = 1f;
        // Undoes the earlier halving; the two must stay paired or the physics step drifts.
        Time.fixedDeltaTime *= 2f;
    }

    /// <summary>
    /// All three Hide helpers call the same Tutorial.Hide; they are separated only by which phase
    /// they close.
    /// </summary>
    private void ShowTapAndHoldTutorial()
    {
        GameManager.Instance.Tutorial.ShowTapAndHold();
    }

    private void HideTapAndHoldTutorial()
    {
        GameManager.Instance.Tutorial.Hide();
    }

    private void ShowHoldTutorial()
    {
        GameManager.Instance.Tutorial.ShowHold();
    }

    private void HideHoldTutorial()
    {
        GameManager.Instance.Tutorial.Hide();
    }

    private void ShowReleaseTutorial()
    {
        GameManager.Instance.Tutorial.ShowRelease();
    }

    private void HideReleaseTutorial()
    {
        GameManager.Instance.Tutorial.Hide();
    }

    #endregion

    #region MinesCollision

    /// <summary>
    /// Stops the car, moves it to the DeathCar layer, clears trails and shows burning effects. For
    /// the player it also reports the crash, submits the score and ends the race or the game.
    /// </summary>
    public void KillCar()
    {
        IsDeath = true;

        rigidbody2d.velocity = Vector2.zero;
        rigidbody2d.angularVelocity = 0f;
        // Changing the physics layer changes which colliders the car keeps interacting with.
        gameObject.layer = LayerMask.NameToLayer("DeathCar");

        if (leftActiveTrail != null)
        {
            RemoveTrails();
        }
        burningSmokeParticle.Play();
        burningParticle.Play();

        spriteRenderer.color = Color.black;

        if (IsPlayer)
        {
            SoundManager.PlaySound(AudioTypes.Explosion);
            MissionsManager.Instance.EventReport(MissionsType.Crashes, 1);

            bool newHighScore = CarUserDataManager.Instance.AddNewScore(GameManager.Instance.Score);
            // Multiplayer ends the race with false; single player completes the game and passes on
            // whether the score was a new high.
            if (RacingManager.Instance.IsMultiplayer)
            {
                GameManager.Instance.EndRace(false);
            }
            else
            {
                GameManager.Instance.CompleteEndGame(newHighScore);
            }
        }
    }

    /// <summary>
    /// Puts the car at the road's position and heading, clears effects and the tether, resets drift
    /// and perfect state, and matches the road's sorting layer.
    /// </summary>
    public void ReviveCar(RoadObject road)
    {
        gameObject.layer = LayerMask.NameToLayer("Car");
        transform.position = road.transform.position;
        transform.rotation = road.transform.rotation;

        burningSmokeParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        burningParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var em = smokeParticle.emission;
        em.rateOverDistance = 0;
        em = perfectSmokeParticle.emission;
        em.rateOverDistance = 0;

        // Restores white while keeping the current alpha.
        spriteRenderer.color = new Color(1f, 1f, 1f, spriteRenderer.color.a);

        if (HasActiveRopeConnection)
        {
            Pin activePin = GetPinConnection();
            activePin.DetachFromJoint(RaceIndex);

            rope.Hide();
            RacingManager.Instance.UpdateActivePin(this);
        }

        HasActiveRopeConnection = false;
        IsRotationStarted = false;
        IsDrifting = false;
        PerfectStreak = 0;

        SetNormalCar();

        // Sets both the rigidbody and the transform rotation so the physics body starts at the
        // road's angle.
        rigidbody2d.rotation = road.transform.rotation.eulerAngles.z;
        transform.rotation = road.transform.rotation;

        rigidbody2d.velocity = Vector2.zero;
        rigidbody2d.angularVelocity = 0;

        ChangeSortingLayerOfCar(road.GetSortingLayerName() == "OverRoad" ? "OverCar" : "Car");

        UpdateShadow();
    }
    #endregion

    /// <summary>
    /// Returns only the base speed, without difficulty or transition multipliers.
    /// </summary>
    public float GetSpeed()
    {
        return defaultVelocity;
    }

    //Transition
    public void TransitionStart(RoadObject road)
    {
        var em = perfectSmokeParticle.emission;
        em.rateOverDistance = 0;
        em = smokeParticle.emission;
        em.rateOverDistance = 0;

        // The transition line runs from the road's position along its up axis.
        transitionDirection = new Ray(road.transform.position, road.transform.up);

        // Drops any tether so that rope control doesn't fight the transition steering.
        if (HasActiveRopeConnection)
        {
            Pin activePin = GetPinConnection();
            activePin.DetachFromJoint(RaceIndex);

            rope.Hide();
            RacingManager.Instance.UpdateActivePin(this);
        }

        HasActiveRopeConnection = false;
        IsRotationStarted = false;
        IsDrifting = false;

        perfectParticle.Play();
        dustParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        SoundManager.PlaySound(AudioTypes.LevelUp);

        // Four times forward speed until TransitionMid resets it.
        additionalVelocity = 4f;

        isInTransition = true;

        rigidbody2d.rotation = road.transform.rotation.eulerAngles.z;
        transform.rotation = road.transform.rotation;
        // Aims the velocity at the road's rotation plus 90 degrees, keeping only the absolute y
        // speed; e.g. (3, 4) gives a speed of 4.
        rigidbody2d.velocity = (road.transform.rotation.eulerAngles.z + 90).DegreeToDirection() * Mathf.Abs(rigidbody2d.velocity.y);

        if (leftActiveTrail != null)
        {
            RemoveTrails();
        }
    }

    /// <summary>
    /// Second phase: restores dust, returns to normal speed and doubles the turn rate so the car
    /// settles onto the line faster.
    /// </summary>
    public void TransitionMid()
    {
        dustParticle.Play();
        perfectParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        additionalVelocity = 1f;
        additionalTurn = 2f;
    }

    /// <summary>
    /// Returns control to rope steering on the next physics step.
    /// </summary>
    public void TransitionEnd()
    {
        additionalTurn = 1f;
        isInTransition = false;
    }

    //SortingLayer
    public virtual void ChangeSortingLayerOfCar(string sortingLayer)
    {
        // Does nothing when the car is already on this sorting layer.
        if (spriteRenderer.sortingLayerName == sortingLayer)
        {
            return;
        }

        // The physics layer is set to the layer with the same name, so each sorting layer used
        // here also needs a matching physics layer.
        gameObject.layer = LayerMask.NameToLayer(sortingLayer);
        spriteRenderer.sortingLayerName = sortingLayer;
        shadow.sortingLayerName = sortingLayer;
        smokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        perfectSmokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        burningSmokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        burningParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        perfectParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        dustParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        carTrail.GetComponent<Renderer>().sortingLayerName = sortingLayer;

        rope.ChangeSortingLayer(sortingLayer);

        if (leftActiveTrail != null)
        {
            leftActiveTrail.ChangeSortingLayer(sortingLayer);
            rightActiveTrail.ChangeSortingLayer(sortingLayer);
        }
    }

    /// <summary>
    /// Detaches from the pin and hides the rope when tethered, checking both for null, and leaves
    /// trails and drift state untouched.
    /// </summary>
    public void PinChanged()
    {
        if (HasActiveRopeConnection)
        {
            Pin activePin = GetPinConnection();
            if (activePin != null)
            {
                activePin.DetachFromJoint(RaceIndex);
            }
            if (rope != null)
            {
                rope.Hide();
            }

            HasActiveRopeConnection = false;
            IsRotationStarted = false;
        }
    }

    /*
     *	 CarDetails Change Method
     * */

    public void ChangeSelectedCar(CarSetup carDetails)
    {
        // Caches both sprites for SetNormalCar and SetPerfectCar; the shadow always uses the
        // normal image.
        CarDetails = carDetails;
        carSprite = carDetails.Image;
        carPerfectSprite = carDetails.PerfectImage;
        spriteRenderer.sprite = carSprite;
        shadow.sprite = carDetails.Image;
    }

    private void OnDrawGizmos()
    {
        // Editor aid: a black circle of radius 2 around the road's origin and a white one around
        // its perfect point.
        if (currentRoad != null)
        {
            var oldCol = Gizmos.color;

            Gizmos.color = Color.black;
            Gizmos.DrawWireSphere(currentRoad.transform.position, 2f);

            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(currentRoad.GetPerfectPoint().position, 2f);

            Gizmos.color = oldCol;
        }
    }

    //AI

    public bool DetectAIFlingGuide()
    {
        // True when any collider on the fling-guide layer lies within 0.5 units of the car.
        if (Physics2D.OverlapCircleNonAlloc(transform.position.xy(), 0.5f, aiCheckResults, LayerMask.GetMask("AIFlingGuide")) != 0)
        {
            return true;
        }

        return false;
    }

    public bool DetectAIReleaseGuide()
    {
        if (Physics2D.OverlapCircleNonAlloc(transform.position.xy(), 0.5f, aiCheckResults, LayerMask.GetMask("AIReleaseGuide")) != 0)
        {
            return true;
        }

        return false;
    }

    public bool DetectAIEarlyReleaseGuide()
    {
        // Also matches release guides, so it is true whenever DetectAIReleaseGuide is.
        if (Physics2D.OverlapCircleNonAlloc(transform.position.xy(), 0.5f, aiCheckResults, LayerMask.GetMask("AIEarlyReleaseGuide", "AIReleaseGuide")) != 0)
        {
            return true;
        }

        return false;
    }

    public bool DriftStartPoint(out Vector3 point)
    {
        // Straight and scaler roads have no drift start, so this returns false for them.
        if (currentRoad == null || currentRoad.GetRoadType() == RoadTypes.Straight || currentRoad.GetRoadType() == RoadTypes.ScalerRoad)
        {
            point = Vector3.zero;
            return false;
        }

        point = currentRoad.transform.position;
        return true;
    }

    public bool DriftEndPoint(out Vector3 point)
    {
        if (currentRoad == null)
        {
            point = Vector3.zero;
            return false;
        }

        // The perfect point serves as the drift end for any current road.
        point = currentRoad.GetPerfectPoint().position;
        return true;
    }

    public bool PivotPoint(out Vector3 point)
    {
        // The pin of LastPinRoad serves as the pivot; without one this returns false with a zero
        // point.
        Pin activePin = GetPinConnection();
        if (activePin == null)
        {
            point = Vector3.zero;
            return false;
        }

        point = activePin.transform.position;
        return true;
    }

    private Pin GetPinConnection()
    {
        // Unity's implicit bool check also treats a destroyed road as missing.
        return LastPinRoad ? LastPinRoad.Pin : null;
    }

    #endregion

    #region End Of Race Methods

    /// <summary>
    /// Runs the end-of-race stop as a coroutine.
    /// </summary>
    public void StopCar()
    {
        StartCoroutine(CarStopRoutine());
    }

    IEnumerator CarStopRoutine()
    {
        // Delay is 0.4 minus (rank + 1) / 8, floored at 0: rank 0 waits 0.275 s, rank 1 0.15 s,
        // rank 2 0.025 s, and rank 3 or higher doesn't wait.
        yield return new WaitForSeconds(Math.Max(0f, 0.4f - ((CurrentRank + 1) / 8f)));

        if (RacingManager.Instance.IsFeverMode && IsPlayer)
        {
            var em = perfectSmokeParticle.emission;
            em.rateOverDistance = 2.5f;
            em = smokeParticle.emission;
            em.rateOverDistance = 0;

        }
        else
        {
            var em = smokeParticle.emission;
            em.rateOverDistance = 2.5f;
            em = perfectSmokeParticle.emission;
            em.rateOverDistance = 0;
        }

        IsDrifting = false;
        LastPinRoad = null;
        Driver.IsFlinging = false;
        // Halts Update and FixedUpdate so that this coroutine alone drives the rigidbody from here
        // on.
        isRaceOver = true;

        StartDriftTrails();

        float timer = 0f;
        float animTime = 1f;

        // Picks a random spin direction.
        float angleMultiplier = UnityEngine.Random.value < 0.5f ? 1f : -1f;
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;

            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, Vector3.zero, TimeManager.DeltaTime);
            // With t = delta * 100, Lerp's clamp makes the spin reach 180 degrees per second
            // almost at once, while the speed decays slowly.
            rigidbody2d.angularVelocity = Mathf.Lerp(rigidbody2d.angularVelocity, 180 * angleMultiplier, TimeManager.DeltaTime * 100f);

            yield return null;
        }

        // Captured so the eased stop below runs from fixed start values.
        var startVelo = rigidbody2d.velocity;
        var startAngular = rigidbody2d.angularVelocity;

        timer = 0f;
        animTime = 0.5f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;

            float t = timer / animTime;

            float easeT = Ease.EaseInOutSine(0f, 1f, t);
            rigidbody2d.velocity = Vector2.Lerp(startVelo, Vector3.zero, easeT);

            easeT = Ease.EaseInOutSine(0f, 1f, t);
            rigidbody2d.angularVelocity = Mathf.Lerp(startAngular, 0, easeT);

            yield return null;
        }
        RemoveTrails();
        rigidbody2d.velocity = Vector2.zero;
        rigidbody2d.angularVelocity = 0;

        // A static body stops all physics motion; Init sets it back to Dynamic.
        rigidbody2d.bodyType = RigidbodyType2D.Static;
        if (IsPlayer)
        {
            GameManager.Instance.EndRace(true);
        }
    }

    #endregion

    /// <summary>
    /// In multiplayer the player gets a pointer and AI cars show the driver name; in single player
    /// both are hidden.
    /// </summary>
    public void SetNameAndPointer()
    {
        if (RacingManager.Instance.IsMultiplayer)
        {
            if (IsPlayer)
            {
                playerPointer.gameObject.SetActive(true);
            }
            else
            {
                driverNameText.gameObject.SetActive(true);
                driverNameText.text = DriverName;
            }
        }
        else
        {
            HideNameAndPointer();
        }
    }

    public void HideNameAndPointer()
    {
        driverNameText.gameObject.SetActive(false);
        playerPointer.gameObject.SetActive(false);
    }

    public void FadeOutNameAndPointer()
    {
        StartCoroutine(NameAndPointerFadeOutRoutine());
    }

    /// <summary>
    /// Fades the visible label's alpha from 1 to 0 over 0.5 s, then hides it and resets the alpha
    /// to 1 so it is opaque the next time it is shown.
    /// </summary>
    IEnumerator NameAndPointerFadeOutRoutine()
    {
        var targetGraphic = IsPlayer ? playerPointer.transform : driverNameText.transform;

        if (!targetGraphic.gameObject.activeInHierarchy)
            yield break;

        float timer = 0;
        float animTime = 0.5f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;

            ChangeAlphaOfNameAndPointer(1 - t);

            yield return null;
        }

        targetGraphic.gameObject.SetActive(false);
        ChangeAlphaOfNameAndPointer(1);
    }

    private void ChangeAlphaOfNameAndPointer(float a)
    {
        if (IsPlayer)
        {
            playerPointer.color = playerPointer.color.ChangeAlpha(a);
        }
        else
        {
            driverNameText.color = driverNameText.color.ChangeAlpha(a);
        }
    }

    /// <summary>
    /// Prepares a pooled car for a race: clears death and race-over state, resets stats, makes the
    /// body dynamic again and hides labels.
    /// </summary>
    public override void Init()
    {
        IsDeath = false;
        isRaceOver = false;
        SetRacingStat(0, 0);
        rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
        gameObject.layer = LayerMask.NameToLayer("Car");

        HideNameAndPointer();

        if (RacingManager.Instance.IsMultiplayer)
        {
            // Maps the stored player rank from 0 up to MaximumRankForMaximumDifficulty onto 1 to
            // 1.2; e.g. half the maximum gives 1.1.
            float diffVal = Mathf.InverseLerp(0, GameManager.Instance.GameSettings.MaximumRankForMaximumDifficulty, CarUserDataManager.Instance.CurrentRank);
            difficultyMultiplier = Mathf.Lerp(1f, 1.2f, diffVal);
        }
    }

    /// <summary>
    /// Returns the car to its pooled default. PinChanged must run before LastPinRoad is cleared so
    /// the detach can still find the pin.
    /// </summary>
    public override void CleanUp()
    {
        OnTurn = null;
        PerfectStreak = 0;
        CurrentRank = 0;
        currentPointIndex = 0;

        SetNormalCar();
        PinChanged();
        RemoveTrails();

        driftCorrectionDirection = Vector2.zero;
        burningSmokeParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        burningParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var em = smokeParticle.emission;
        em.rateOverDistance = 0;

        em = perfectSmokeParticle.emission;
        em.rateOverDistance = 0;

        spriteRenderer.color = Color.white;

        IsDrifting = false;
        LastPinRoad = null;
        if (Driver != null)
        {
            Driver.IsFlinging = false;
        }
        // Goes through the Driver setter, which restores alpha and marks the rope as not the
        // player's.
        Driver = null;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        rigidbody2d.angularVelocity = 0;
        rigidbody2d.velocity = Vector2.zero;

        UpdateCarTrailLength(GameManager.Instance.GameSettings.CarTrailMin);
        Color col = GameManager.Instance.GameSettings.TireTrailMin;
        CurrentTrailColor = col;
        // New trails start at the minimum color, and active ones are recolored too.
        UpdateTireTrailColors(col);

        ChangeSortingLayerOfCar("Car");

        UpdateShadow();
    }

    private void OnCollisionEnter2D(UnityEngine.Collision2D collision)
    {
        // Haptic feedback only for the player, on hitting objects tagged Car.
        if (collision.gameObject.tag == "Car" && IsPlayer)
        {
            RubyHapticManager.Haptic(HapticTypes.Selection);
        }
    }
}
