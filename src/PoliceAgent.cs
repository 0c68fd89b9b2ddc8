/*
 * Drives a police car that spawns behind an outlaw car and tries to block it. StartPursuit places
 * the car, registers it as an obstacle on its lane and starts the RunFailure coroutine, plus
 * CollideBehaviour for the SideCollision pattern. After that, Update dispatches on state each
 * frame: Pursuit applies the chosen Pattern, while Braking and CheckFail report failure to the
 * owning PoliceGenerator once the car falls too far behind. Lane changes go through SetTrack and
 * RemoveObstacle, which keep the Obstacles registration and the stuffing in step with the current
 * lane. The HUD icon shows only until the car first gets ahead or the outlaw is close in front.
 */
using UnityEngine;
using System.Collections;
using StuffingExt;

using System.Collections.Generic;

public class PoliceAgent : CarController
{
    /// <summary>
    /// Lead over the outlaw, as returned by Delta, past which the car switches to layer2 and turns
    /// its stuffing on.
    /// </summary>
    public float enableCollisionAt = 0f;
    /// <summary>
    /// Spawn distance behind the outlaw along the track. Falling behind by 1.5 times this (30 by
    /// default) ends the pursuit in CheckFail.
    /// </summary>
    public float backDistance = 20f;
    /// <summary>
    /// In BRAKING, how far behind the outlaw the car may fall before it reports failure.
    /// </summary>
    public float switchOffDist = 15f;
    /// <summary>
    /// Lead at which ShutForward starts braking once it shares the outlaw's lane.
    /// </summary>
    public float brakingAt = 20f;
    /// <summary>
    /// Side patterns only step toward the adjacent lane while the lead is above this. The default
    /// of -1 lets them start while up to one unit behind.
    /// </summary>
    public float blockSideAt = -1;
    public float accAtBraking = 0.3f;
    public float brakesValue = 0.7f;
    /// <summary>
    /// Seconds RunFailure keeps deciding before it forces braking.
    /// </summary>
    public float failTimer = 10;
    /// <summary>
    /// Safe time below which the lane ahead counts as blocked. Traffic is asked to clear 0.75 of
    /// it.
    /// </summary>
    public float movingTrafficTimeDistance = 2;
    public float sideDistance = 4f;
    public float sideDistance4Collider = 4f;
    public bool tryMoveTraffic = true;
    /// <summary>
    /// Maps the outlaw's speed in MPH to the spawn speed in MPH.
    /// </summary>
    public AnimationCurve initialSpeedMPH;
    public float decisionDeltaTime = 0.1f;
    public float deltaTimeAfterRearrangeInBrake = 0.2f;
    List<StuffingInstance> stuffing;

    /// <summary>
    /// Lane ids in which consecutive entries are treated as adjacent lanes. All lane maths uses
    /// indices into this list.
    /// </summary>
    List<int> neigbours = new List<int>();
    public string iconName = "PoliceIcon";
    public string outlawName;
    /// <summary>
    /// True from spawn until the car first gets ahead by enableCollisionAt. While true, SetTrack
    /// keeps the stuffing off.
    /// </summary>
    bool initVisibility;
    public enum Pattern { ShutForward, ShutSide, SideCollision, ShutSideForcedSpeed };
    public enum State { PURSUIT, BRAKING, ALIGN_SPEED};
    /// <summary>
    /// Lead, drawn from 8 to 16, at which ShutSideForcedSpeed switches to matching the outlaw's
    /// velocity.
    /// </summary>
    float randomShutSideForcedSpeed;
    Pattern mode;
    State state;
    TrackControl trackControl;
    CarDragRace outlow;
    PoliceGenerator owner;
    /// <summary>
    /// Lane the car is registered on in Obstacles, or -1 when it is registered nowhere.
    /// </summary>
    int prevTrack = -1;
    int layer1;
    int layer2;
    SnappedIcon icon;
    bool iconEnabled;

    public enum CollideAction { Inactive, MoveToTarget, Collided };
    CollideActionInfo collideInfo;

    /// <summary>
    /// Side-collision manoeuvre state shared by CollideBehaviour and OnCollision. Track fields are
    /// indices into neigbours, and timer counts seconds down.
    /// </summary>
    struct CollideActionInfo {
        internal CollideAction collideAction;
        internal int fromTrack;
        internal int outlowTrack;
        internal int outlowNextTrack;
        internal float timer;
    }
    bool inCollideAction { get { return collideInfo.collideAction != CollideAction.Inactive; } }


    #region message processing
    /// <summary>
    /// Stuffing starts disabled. The HUD icon is cloned under the template's parent, so this car
    /// gets its own hidden copy.
    /// </summary>
    public override void Awake() {
        base.Awake();
        stuffing = this.car.gameObject.GetAllChildrenByType<StuffingInstance>();
        foreach (var s in stuffing) {
            s.enabled = false;
            s.forced = true;
        }
        var iconT = dependency.DependencyInjectionExt.ResolveType<HudParts.HudUIPart>(this, iconName, false);
        var icon = iconT.part.GetComponent<SnappedIcon>();
        if (icon) {
            this.icon = GameObject.Instantiate(icon.gameObject).GetComponent<SnappedIcon>();
            this.icon.transform.parent = icon.transform.parent;
            this.icon.transform.localScale = Vector3.one;
            this.icon.gameObject.SetActive(false);
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        // Routes this car's collisions to OnCollision, which drives the side-collision manoeuvre.
        car.SetupCollisionReaction(OnCollision, null);
    }


    /// <summary>
    /// Decision loop run every decisionDeltaTime seconds until failTimer has elapsed.
    /// </summary>
    IEnumerator RunFailure() {
        float time = 0;
        while(time < failTimer) {
            // In ShutForward braking, the car keeps stepping toward the outlaw's lane. While it is
            // in or reaches that lane, the loop waits the shorter braking interval instead.
            if (mode == Pattern.ShutForward && state == State.BRAKING) {
                if (Rearrange(0)) {
                    yield return new WaitForSeconds(deltaTimeAfterRearrangeInBrake);
                    time += deltaTimeAfterRearrangeInBrake;
                    continue;
                }
            }
            else {
                // Elsewhere, when the desired lane is blocked, the car first asks the blocking
                // traffic to move away. Only then does it search both sides for a better lane.
                var safeTime = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId, 0);
                if (safeTime._1 < movingTrafficTimeDistance) {
                    var tr = safeTime._3.Owner().GetComponent<TrafficAgent>();
                    if (tr == null || !tryMoveTraffic || !tr.MoveAway(outlow,movingTrafficTimeDistance*.75f)) {
                        var maxSafe = safeTime._1;
                        var safeTrack = car.desiredTrack.trackId;
                        // Epsilon makes equal severity lose, so a candidate lane needs a longer
                        // safe time, no obstacle, or strictly lower severity.
                        var severity = safeTime._3.Severity() - Mathf.Epsilon;
                        foreach (var tt in trackControl.AvailableTracks(car.desiredTrack.trackId, car,
                            TrackControl.Arrangement.Both,1,.5f,1f)) {
                            if (tt.available) {
                                safeTime = Obstacles.Instance.GetSafeTime(car.obstacle, tt.trackId,0);
                                if (safeTime._1 > maxSafe || safeTime._3 == null || safeTime._3.Severity() < severity) {
                                    maxSafe = safeTime._1;
                                    safeTrack = tt.trackId;
                                    severity = safeTime._3 == null ? 0 : safeTime._3.Severity() - Mathf.Epsilon;
                                }
                            }
                        }
                        if (safeTrack != car.desiredTrack.trackId) {
                            SetTrack(safeTrack, mode.ToString() + " + move from obstacle to  " + safeTrack);
                        }
                    }
                }
            }
            time += decisionDeltaTime;
            yield return new WaitForSeconds(decisionDeltaTime);
        }
        StartBraking();//force braking when timer elapsed
    }

    /// <summary>
    /// Repeats side-swipe attempts until braking starts. An attempt begins only when the car is one
    /// lane from the outlaw.
    /// </summary>
    IEnumerator CollideBehaviour() {
        while(state != State.BRAKING) {
            // The timer counts down per frame. While a manoeuvre is active and time remains, the
            // loop waits frame by frame.
            if (collideInfo.timer > 0) {
                collideInfo.timer -= Time.deltaTime;
                if (inCollideAction) {
                    yield return null;
                    continue;
                }
            }
            collideInfo.collideAction = CollideAction.Inactive;
            int ourIdx = Find(car.desiredTrack.trackId);
            int outlowIdx = Find(outlow.desiredTrack.trackId);
            if (Mathf.Abs(ourIdx - outlowIdx) == 1) {
                collideInfo.fromTrack = ourIdx;
                collideInfo.outlowTrack = outlowIdx;
                // This is the lane on the outlaw's far side: with ours at 1 and the outlaw at 2 it
                // is 3. A result below 0 or past the end of the list means there is no lane there.
                collideInfo.outlowNextTrack = outlowIdx - (ourIdx - outlowIdx);
                if(collideInfo.outlowNextTrack >= neigbours.Count) {
                    collideInfo.outlowNextTrack = -1;
                }
                collideInfo.collideAction = CollideAction.MoveToTarget;
                collideInfo.timer = 1;
                // Steer into the outlaw's lane. OnCollision takes over on contact, or the
                // one-second timer ends the attempt.
                car.SetTrackId(neigbours[outlowIdx]);
            }
            else {
                // Not adjacent, so the check runs again every 0.2 seconds.
                yield return new WaitForSeconds(.2f);
            }

        }
    }

    /// <summary>
    /// Only contact with the outlaw counts, and only during MoveToTarget.
    /// </summary>
    void OnCollision(Collision c) {
        if (c.contacts[0].otherCollider.GetComponentInParent<CarDragRace>() != outlow) {
            return;
        }
        if (collideInfo.collideAction == CollideAction.MoveToTarget) {
            if (collideInfo.outlowNextTrack != -1) {
                // Push the outlaw over only if a far lane exists and the outlaw is still in the
                // lane we aimed at or the lane we came from.
                if (outlow.desiredTrack.trackId == neigbours[collideInfo.outlowTrack] || 
                    outlow.desiredTrack.trackId == neigbours[collideInfo.fromTrack]) {
                    outlow.SetTrackId(neigbours[collideInfo.outlowNextTrack]);
                }
            }
            // Return to the starting lane. The timer keeps CollideBehaviour idle for a second
            // before the next attempt.
            car.SetTrackId(neigbours[collideInfo.fromTrack]);
            collideInfo.collideAction = CollideAction.Collided;
            collideInfo.timer = 1;
        }
    }

    /// <summary>
    /// Terminal state: CollideBehaviour stops, and Update then only checks distance for switch-off.
    /// </summary>
    void StartBraking() {
        state = State.BRAKING;
        car.pelvaLix.accelerate = accAtBraking;
        car.pelvaLix.brake = brakesValue;
    }

    public void OnMainFail() {
        StartBraking();
    }

    /// <summary>
    /// RemoveObstacle must run before OnEnter, so the previous lane is left before the new one is
    /// entered.
    /// </summary>
    void SetTrack(int track, string message) {
        car.SetTrackId(track);
        RemoveObstacle();
        Obstacles.OnEnter(car.obstacle, track);
        prevTrack = track;
        // Once Pursuit has enabled collisions, the car collides on its new lane too.
        for (int i = 0; i < stuffing.Count; i++) {
            stuffing[i].enabled = !initVisibility;
        }
    }

    /// <summary>
    /// Also turns stuffing off; SetTrack turns it on again on the new lane.
    /// </summary>
    void RemoveObstacle() {
        for (int i = 0; i < stuffing.Count; i++) {
            stuffing[i].enabled = false;
        }
        // Resetting prevTrack makes later calls skip OnLeave, so a lane is never left twice.
        if (prevTrack != -1) {
            Obstacles.OnLeave(car.obstacle, prevTrack);
        }
        prevTrack = -1;
    }

    #endregion message processing

    #region API

    /// <summary>
    /// Must run before Update does useful work, since outlow, trackControl and owner are set only
    /// here.
    /// </summary>
    public void StartPursuit(CarDragRace outlow, int trackId, TrackControl trackControl,
        PoliceGenerator generator, Pattern mode, int layer1, int layer2, List<int> neigbours) {
        this.layer1 = layer1;
        this.layer2 = layer2;
        this.mode = mode;
        this.trackControl = trackControl;
        this.outlow = outlow;
        this.neigbours = new List<int>(neigbours);
        car.gameObject.layer = layer1;
        initVisibility = true;
        owner = generator;
        // transform into track space
        var track = trackControl.Track(trackId);
        var pos = track.GetPositionOnSpline(outlow.transform.position).globalPosition;
        // backDistance is divided by the track length, so it is subtracted in the same unit as the
        // spline position. DirectionMul sets which way behind is.
        pos -= backDistance / track.Length * trackControl.DirectionMul;
        Vector3 p, d;
        track.GetPositionOnSpline(pos, out p, out d);
        car.SetPosition(p, d);
        // The curve maps the outlaw's MPH to a spawn MPH. That value is converted with mileToMeter
        // and applied along the track direction.
        var mph = initialSpeedMPH.Evaluate(outlow.pelvaLix.speedMPH);
        mph *= CarDragRace.mileToMeter;
        car.rigidbody.velocity = d * mph;
        car.pelvaLix.gear = outlow.pelvaLix.gear + 1;
        // initVisibility was just set, so registering the lane leaves the stuffing off.
        SetTrack(trackId, mode.ToString() + " + created at " + trackId);
        state = State.PURSUIT;
        StartCoroutine(RunFailure());
        if (mode == Pattern.SideCollision) {
            StartCoroutine(CollideBehaviour());
        }

        randomShutSideForcedSpeed = Random.Range(8f, 16f);
        if (icon) {
            iconEnabled = true;
            icon.gameObject.SetActive(true);
        }

    }

    #endregion API

    #region WORK

    /// <summary>
    /// Outlaw's distance to finish minus ours, so a positive value means the police car leads. At
    /// 100 against the outlaw's 120, the result is 20.
    /// </summary>
    float Delta() {
        float p1 = trackControl.DistanceToFinish(car.obstacle);
        float p2 = trackControl.DistanceToFinish(outlow.obstacle);
        return p2 - p1;
    }


    /// <summary>
    /// Linear search returning the index in neigbours, or -1 if the lane is not listed.
    /// </summary>
    int Find(int track) {
        for (int i = 0; i < neigbours.Count; i++) {
            if (neigbours[i]  == track) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Moves at most one lane per call toward being offset lanes from the outlaw, and returns
    /// whether that gap is reached. For example, with ours at index 0, the outlaw at 2 and offset
    /// 1, it moves to index 1 and returns true.
    /// </summary>
    bool Rearrange(int offset) {
        var ourIdx = Find(car.desiredTrack.trackId);
        var outlowIdx = Find(outlow.desiredTrack.trackId);
        if (offset == Mathf.Abs(ourIdx - outlowIdx)) {
            return true;
        }
        if (ourIdx > -1 && outlowIdx > -1) {
            int targetIdx;
            // At or below the outlaw's index, step up. Past the end of the list, take the lane
            // below the outlaw instead, unless the outlaw is at index 0.
            if (ourIdx <= outlowIdx) {
                targetIdx = ourIdx + 1;
                if (targetIdx >= neigbours.Count) {
                    if (outlowIdx == 0) {
                        return true;
                    }
                    targetIdx = outlowIdx - 1;
                }
            }
            else {
                targetIdx = ourIdx - 1;
            }
            var targetTrackId = neigbours[targetIdx];
            var safeTime = Obstacles.Instance.GetSafeTime(car.obstacle, targetTrackId, 0);
            // Move only when the target lane stays clear longer than movingTrafficTimeDistance.
            // Otherwise the result is false.
            if(movingTrafficTimeDistance < safeTime._1) {
                SetTrack(targetTrackId, "move to player to " + targetTrackId);
                if (offset == Mathf.Abs(targetIdx - outlowIdx)) {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Per-frame PURSUIT logic, driven by the lead from Delta.
    /// </summary>
    void Pursuit() {
        float delta = Delta();
        // Runs once, the first time the lead passes enableCollisionAt: the car turns solid and the
        // icon hides.
        if (initVisibility && delta > enableCollisionAt) {
            if (layer1 != layer2) {
                car.gameObject.layer = layer2;
            }
            for (int i = 0; i < stuffing.Count; i++) {
                stuffing[i].enabled = true;
            }
            initVisibility = false;
            if (iconEnabled) {
                icon.gameObject.SetActive(false);
                iconEnabled = false;
            }
        }
        if (CheckFail(delta)) {
            return;
        }

        switch (mode) {
            case Pattern.ShutForward:
                if (delta > brakingAt) {
                    // For example, at a lead of 25 with brakingAt 20, braking begins once the car
                    // is in the outlaw's lane.
                    if (car.desiredTrack.trackId == outlow.desiredTrack.trackId || Rearrange(0)) {
                        StartBraking();
                    }
                }
                break;
            case Pattern.ShutSide:
                ShutSideProcess(delta, sideDistance);
                break;
            case Pattern.SideCollision:
                ShutSideProcess(delta, sideDistance4Collider);
                break;
            case Pattern.ShutSideForcedSpeed:
                ShutSideProcess(delta, sideDistance4Collider);
                if (delta > randomShutSideForcedSpeed) {
                    state = State.ALIGN_SPEED;
                }
                break;
        }
    }

    /// <summary>
    /// Brake grows with closing speed and lead. Being 20 km/h faster gives mul 2, so with
    /// sideDistance 4 a lead of 0 gives (0+4)*2, clamped to 1, while 16 behind gives 0.
    /// </summary>
    void ShutSideProcess(float delta, float sideDistance) {
        if (!inCollideAction && delta > blockSideAt) {
            Rearrange(1);
        }
        float d = -delta;
        var speed = car.pelvaLix.speedKMH;
        var mul = Mathf.Clamp((speed - outlow.pelvaLix.speedKMH) / 10, 0, 100);
        car.pelvaLix.brake = Mathf.Clamp((-d / 4 + sideDistance) * mul, 0, 1);
    }
    /// <summary>
    /// Called every BRAKING frame. Failure is reported once the car trails by more than
    /// switchOffDist.
    /// </summary>
    void Braking() {
        if (-Delta() > switchOffDist) {
            owner.OnFail(this);
            RemoveObstacle();
        }
    }

    /// <summary>
    /// Reports failure when the car trails by more than 1.5 times backDistance, and tells Pursuit
    /// to skip the pattern that frame.
    /// </summary>
    bool CheckFail(float delta) {
        if (-delta > backDistance * 1.5f) {
            owner.OnFail(this);
            RemoveObstacle();
            return true;
        }
        return false;
    }

    #endregion

    #region Monobehaviour API
    /// <summary>
    /// The icon slides sideways with the lateral offset, scaled down with distance. At dz 9.5 and
    /// 16 units to the side, it sits at 16/(8*8) = 0.25.
    /// </summary>
    void Update() {
        if (iconEnabled) {
            var outlowP = outlow.transform.position;
            var myP = car.transform.position;
            var dz = outlowP.z - myP.z;
            if (dz < 2) {
                iconEnabled = false;
                icon.gameObject.SetActive(false);
            }
            else {
                var dx = (myP.x - outlowP.x) / (8 * (dz - 1.5f));
                icon.RelativePosition = Mathf.Clamp(dx, -1, 1);
            }
        }
        switch (state) {
            case State.PURSUIT:
                Pursuit();
                return;
            case State.BRAKING:
                Braking();
                return;
            case State.ALIGN_SPEED:
                // Copies the outlaw's velocity every frame, so the lead stays roughly fixed.
                car.rigidbody.velocity = outlow.rigidbody.velocity;
                CheckFail(Delta());
                return;
        }
    }
    #endregion

}
