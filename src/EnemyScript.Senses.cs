/*
 * Gives each enemy its senses and the reactions that follow from them. DetectCharacters scans
 * nearby characters about once a second and stores isPlayer and distToPlayer, which Detection,
 * SpawnNotifyIcon, SoundPlayed and DetectItem read later. CheckVisibility tests line of sight,
 * SoundPlayed handles player noises, and DetectItem with SpottedProjectile handles thrown objects.
 * GotPlayer, BustedRoutine, ExitLifeline, Reset and StunRoutine are coroutine sequences that share
 * Player.Get.Busted, caught and the enemy state. The LookAt overloads set lTimer, LookAtTrans and
 * newTarget, and OnAnimatorIK turns these into head look-at, foot placement and hand IK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Returns false at once if the player is invisible or outside a detection area, or if head or
    /// MainGame is missing. The target must lie within 45 degrees of head.up, which serves as the
    /// facing axis. Two linecasts on DetectionMask are then tried, one to a point 1 unit above the
    /// target's position and one to a point 0.5 units above it. The target counts as visible if
    /// either line is clear.
    /// </summary>
    public bool CheckVisibility(Collider other)
    {
        if (Player.Get.invisible)
        {
            return false;
        }

        if (!Player.Get.detectionArea)
        {
            return false;
        }

        if (head == null || !MainGame.Get)
        {
            return false;
        }

        bool visible = false;
        RaycastHit hit;
        Vector3 dir = other.transform.position - transform.position;
        // lookangle is a field, so the last measured angle stays available after this method
        // returns, even when the check fails.
        lookangle = Vector3.Angle(head.up, dir);
        if (lookangle > Mathf.Abs(45))
        {
            return false;
        }

        Debug.DrawLine(head.transform.position, head.transform.position + head.transform.up);

        // A hit means something on DetectionMask lies between the head and the upper aim point, so
        // that aim point is blocked.
        if (Physics.Linecast(head.position, other.transform.position + Vector3.up, out hit, MainGame.Get.DetectionMask))
        {
            Debug.DrawLine(head.position, hit.point, Color.green);
           visible = false;
        }
        else
        {
            Debug.DrawLine(head.position, other.transform.position + Vector3.up, Color.red);
            visible = true;
        }

        // The lower point can still be seen when only the upper line is blocked, for example by an
        // overhang.
        if (!visible)
        {
            if (Physics.Linecast(head.position, other.transform.position + (Vector3.up * 0.5f), out hit, MainGame.Get.DetectionMask))
            {
                Debug.DrawLine(head.position, hit.point, Color.green);
                visible = false;
            }
            else
            {
                Debug.DrawLine(head.position, other.transform.position + Vector3.up, Color.red);
                visible = true;
            }
        }




        return visible;

    }

    /// <summary>
    /// With the default argument, the icon appears only while the last DetectCharacters scan saw
    /// the player. Passing false skips that requirement. Only one icon is ever created, kept in
    /// NotifyIcon and set to follow the head, so later calls do nothing while it exists.
    /// </summary>
    void SpawnNotifyIcon(bool needsPlayer = true)
    {
        if (needsPlayer && !isPlayer)
        {
            return;
        }

        if (HUD.Get && !HUD.Check())
        {
            return;
        }

        if (NotifyIcon == null)
        {
            NotifyIcon = Instantiate(Resources.Load("NotifyIcon"), head.position, Quaternion.identity) as GameObject;
            NotifyIcon.GetComponent<FollowTargetBoundsCenter>().target = head;
        }
    }

    /// <summary>
    /// Runs the player-detection reaction. It requires the player to be standing, in a detection
    /// area, visible, not in cinematic zoom, and more than one second of game time to have passed.
    /// </summary>
    void Detection()
    {
        if (!is_detecting)
        {
            return;
        }

        if (Player.Get && !Player.Get.raggy && Player.Get.detectionArea && !Player.Get.invisible && !Player.Get.CinematicZoom && Time.time > 1f)
        {
            // Aggressive is one of the busy states, but it is let through here so an aggressive
            // enemy keeps tracking the player.
            if (!BusyStates() || state == State.Aggressive)
            {
                LookAt(2f, Player.Get.Head);

                // A ragdolled enemy clears isPlayer, so it can neither show the icon nor start the
                // detection below.
                if (ragdoll.ragdolled)
                {
                    isPlayer = false;
                }

                SpawnNotifyIcon();

                // Because of short-circuiting, DetectionComing is called only while the player is
                // seen and not yet detected. Only its true result starts the aggression sequence.
                if (isPlayer && !detected && Player.Get.DetectionComing(Color.red, "DETECTION"))
                {
                    // A burning or electrified enemy skips the sequence and leaves detected false,
                    // so detection can happen on a later call.
                    if (!burning && !electrified)
                    {
                        nav.SetDestination(Player.Get.transform.position);
                        if (voicepack) Speak(voicepack.Busted, false, false);
                        SetState(State.Aggressive);
                        breakSit = true;
                        breakAnim = true;
                        // Setting detected keeps this block from running again. detectedTimer
                        // starts at one second.
                        detected = true;
                        detectedTimer = 1f;
                        nav.Continue();
                        Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
                        Player.Get.pSkills.EndChanneling();
                        SetSuspicionValue(1);
                        MainGame.Get.WorldText("SUSPICION!", detectionPos, 3f, 1f, Color.red);
                    }
                }
                // Returning here means detectedTimer counts down only on calls where the tracking
                // branch is not taken.
                return;
            }
        }

        if (detectedTimer > 0)
        {
            detectedTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// The caught flag makes repeat calls do nothing until BustedRoutine clears it at its end. If
    /// the player has lifelines left, the busted sequence runs. Otherwise the enemy walks to a
    /// point 1.5 units from the player on its own side and the game ends. For example, a player at
    /// the origin and an enemy at (4,0,0) give a destination of (1.5,0,0).
    /// </summary>
    public void GotPlayer()
    {
        if (!caught)
        {
            if (voicepack && !burning && !electrified)
            {
                Speak(voicepack.Busted, false, false);
            }

            caught = true;

            if (Player.Get.Lifelines > 0)
            {
                StartCoroutine(BustedRoutine());
            }
            else
            {
                Vector3 dest = Player.Get.transform.position + (transform.position - Player.Get.transform.position).normalized * 1.5f;
                nav.SetDestination(dest);
                Player.Get.GameOver(6f);
            }
        }
    }

    /// <summary>
    /// Waits while another enemy holds Player.Get.Busted, then claims it with busterKeaton. The
    /// enemy then walks up to the player, erases a lifeline, stuns itself for 10 seconds and
    /// finally returns to its start position in Normal state.
    /// </summary>
    IEnumerator BustedRoutine()
    {
        while (Player.Get.Busted)
        {
            yield return null;
        }

        Player.Get.busterKeaton = this;
        Player.Get.Busted = true;
        Player.Get.GetComponent<PlayerMovement>().StopMovement();
        animatr.SetTrigger("GetUp");
        Player.Get.SetScreenText("BUSTED!");
        SetBillboard(BillboardEnum.Hostile);
        Audio.Get.HudSound(Audio.Get.HudSnd_TelekShield);
        MainGame.Get.transform.SendMessage("LogBusted", SendMessageOptions.DontRequireReceiver);

        greetingTimer = Time.time + 50f;
        Vector3 dest = Player.Get.transform.position + (transform.position - Player.Get.transform.position).normalized * 1.5f;
        nav.SetDestination(dest);
        MainGame.Get.MarkPosition(dest, Color.green);
        yield return new WaitForSeconds(1.5f);
        Player.Get.GetComponent<Animator>().SetTrigger("Caught");
        float escapetimer = 0f;

        // The approach ends when the enemy is within 0.65 units horizontally of the destination.
        // escapetimer is shared with the turn loop below, so approach and turn together wait at
        // most 2 seconds.
        while (Vector2.Distance(dest.xz(), transform.position.xz()) > 0.65f && escapetimer < 2f)
        {
            escapetimer += Time.deltaTime;
            yield return null;
        }

        nav.TurnTowards((Player.Get.transform.position - transform.position).normalized);

        while (nav.Turning && escapetimer < 2)
        {
            escapetimer += Time.deltaTime;
            yield return null;
        }

        nav.Stop();
        yield return new WaitForSeconds(1f);

        float waittimer = 0f;

        // Waits up to 2 more seconds for the navigation component's stopMovement to clear.
        while (nav.stopMovement && waittimer < 2f)
        {
            waittimer += Time.deltaTime;
            yield return null;
        }

        Player.Get.LifeLine();
        MainGame.Get.WorldText("MEMROY ERASED!", head.transform.position, 5f, 2f, Color.white);
        HUD.Get.HudEnabled = true;
        Instantiate(MainGame.Get.LifelineEffect02, head.position, Quaternion.identity);
        yield return new WaitForSeconds(2f);
        float lifeTimer = 1f;
        SetState(State.Distracted);
        Player.Get.Busted = false;
        SetBillboard(BillboardEnum.None);
        // Stun sets Incapacitated synchronously before its first wait. The loop below therefore
        // lasts until StunRoutine restores startState once its pie timer runs out, and plays a
        // heartbeat sound about once a second meanwhile.
        Stun(10f);
        yield return new WaitForSeconds(0.1f);

        while (state == State.Incapacitated)
        {
            lifeTimer -= Time.deltaTime;

            if (lifeTimer < 0)
            {
                lifeTimer = 1f;
                Audio.Get.HudSound(Audio.Get.HudSnd_HeartBeat);
            }
            yield return null;
        }

        // Cleanup runs only after the stun ends: it clears suspicion, panic and current values,
        // restarts navigation toward startPos and clears caught so GotPlayer works again.
        ResetMentalValues();
        animatr.enabled = true;
        nav.Continue();
        nav.SetDestination(startPos);
        SetState(State.Normal);
        caught = false;
        instabilityStarted = false;


    }

    public void Stun(float time)
    {
        StartCoroutine(StunRoutine(time));

    }

    /// <summary>
    /// If the enemy is already incapacitated, it waits one frame and then continues. Any existing
    /// pieTimer object is destroyed before a new one is spawned. The wait ends when the timer
    /// reaches zero or its object is destroyed, and the state then returns to startState rather
    /// than Normal.
    /// </summary>
    IEnumerator StunRoutine(float mytimer)
    {
        if (state == State.Incapacitated)
        {
            yield return null;
        }

        SetState(State.Incapacitated);
        SetBillboard(BillboardEnum.None);

        yield return new WaitForSeconds(0.1f);
        if (pieTimer)
        {
            Destroy(pieTimer.gameObject);
        }

        PieTimer timer = SpawnPieTimer(mytimer, "STUN");

        while (timer && timer.Timer > 0)
        {
            yield return null;
        }

        SetState(startState);

    }

    /// <summary>
    /// Plays the panic sequence. The player is frozen, and the enemy shouts and runs toward
    /// exitPoint if one is set. The HUD and mouse look are disabled while the camera is turned
    /// toward the enemy's head. With no lifelines left, the routine only calls GameOver. Otherwise
    /// it costs a lifeline and gives control back.
    /// </summary>
    IEnumerator ExitLifeline()
    {
        instabilityStarted = false;
        Player.Get.pSkills.EndChanneling();
        yield return new WaitForSeconds(1f);
        SetState(State.Distracted);
        Player.Get.GetComponent<PlayerMovement>().StopMovement();
        Audio.Get.HudSound(Audio.Get.HudSnd_Lifeline);

        Player.Get.SetScreenText("PANICKED!");
        yield return new WaitForSeconds(2f);
        MainGame.Get.WorldText("PANIC!", head.position + Vector3.up * 0.25f);
        Run();

        if (exitPoint != null)
        {
            nav.SetDestination(exitPoint.transform.position);
        }

        HUD.Get.HudEnabled = false;
        int spawnedEffects = 0;
        float normalizedTime = 0f;
        Camera.main.transform.parent.GetComponent<MouseLook>().enabled = false;
        yield return new WaitForSeconds(1f);
        // After one second of running, the speed is set to zero, so the enemy stops where it is.
        nav.speed = 0;

        if (Player.Get.Lifelines == 0)
        {
            Player.Get.GameOver(5f);
        }
        else
        {
            // normalizedTime counts seconds, so this phase lasts 0.75 seconds. spawnedEffects
            // works as a stage counter (0, 1, 2), so the first effect spawns once after 0.4
            // seconds and the second once after 0.5 seconds, always in that order.
            while (normalizedTime < 0.75f)
            {
                normalizedTime += Time.deltaTime;
                Quaternion rotation = Quaternion.LookRotation(head.collider.bounds.center - Camera.main.transform.position);
                // Using Time.deltaTime as the Slerp factor closes only a small share of the gap
                // each frame, so the camera eases toward the head.
                Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, rotation, Time.deltaTime);

                if (spawnedEffects == 0 && normalizedTime > 0.4f)
                {
                    if (voicepack)
                    {
                        Speak(voicepack.Wondering, false, false);
                    }
                    Instantiate(MainGame.Get.LifelineEffect, head.position, Quaternion.identity);
                    spawnedEffects = 1;
                    CamEffects.Get.Lifeline(7f);
                }

                if (spawnedEffects == 1 && normalizedTime > 0.5f)
                {
                    Transform lp = Instantiate(MainGame.Get.LifelineEffect02, head.position, Quaternion.identity) as Transform;
                    lp.GetComponent<MagicEffect>().target = head;
                    spawnedEffects = 2;
                }
                yield return null;
            }

            MainGame.Get.LeftText("LIFELINE LOST!");
            float timers = 0;

            // Holds the camera on the enemy for 3 more seconds, then 5 more while it walks home,
            // before control is restored.
            while (timers < 3f)
            {
                timers += Time.deltaTime;
                Quaternion rotation = Quaternion.LookRotation(head.collider.bounds.center - Camera.main.transform.position);
                Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, rotation, Time.deltaTime);
                yield return null;
            }

            nav.SetDestination(startPos);
            StopRun();
            float timer = 0;

            while (timer < 5f)
            {
                timer += Time.deltaTime;
                Quaternion rotation = Quaternion.LookRotation(head.collider.bounds.center - Camera.main.transform.position);
                Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, rotation, Time.deltaTime);
                yield return null;
            }

            HUD.Get.HudEnabled = true;
            Camera.main.transform.parent.GetComponent<MouseLook>().enabled = true;
            // StopMovement(false) releases the movement lock applied earlier in the sequence.
            Player.Get.GetComponent<PlayerMovement>().StopMovement(false);
            Player.Get.LifeLine();
            SetState(State.Normal);
            LookAt(5f, Player.Get.Head);
            yield return new WaitForSeconds(1f);
            Camera.main.transform.parent.GetComponent<MouseLook>().ResetCam();
            Player.Get.Busted = false;

        }



    }

    /// <summary>
    /// Stops every coroutine on this component, including the busted, stun, exit and reset
    /// sequences. It then forces the player's animator to 75 percent through its current state.
    /// </summary>
    public void EndAllRoutines()
    {
        StopAllCoroutines();
        Player.Get.GetComponent<Animator>().ForceStateNormalizedTime(0.75f);
    }

    void ResetMentalValues()
    {
        suspicionvalue = 0;
        panicvalue = 0;
        currentval = 0;
    }

    /// <summary>
    /// The eight states in which the enemy ignores sounds and items. Detection also ignores the
    /// player in these states, except for Aggressive.
    /// </summary>
    public bool BusyStates()
    {
        return (state == State.Sitting || state == State.Dead || state == State.Distracted || state == State.Panic || state == State.Escape || state == State.Insane || state == State.Incapacitated || state == State.Aggressive);
    }

    /// <summary>
    /// Reacts to a player noise only when all of these hold: detection is on, the player is not
    /// levelling up, startWait has expired, the enemy is not busy, and the 5-second hearReaction
    /// cooldown has passed. The player must also be in a detection area, not sneaking, and moving.
    /// </summary>
    public void SoundPlayed(Transform emitter)
    {
        if (!is_detecting || Player.Get.levelupping)
        {
            return;
        }

        if (startWait > 0f)
        {
            return;
        }

        if (BusyStates())
        {
            return;
        }

        if (Time.time > hearReaction && Player.Get.GetComponent<PlayerMovement>())
        {
            if (!Player.Get.detectionArea)
            {
                return;
            }

            if (Player.Get.sneaking || (Player.Get.GetComponent<PlayerMovement>() && !Player.Get.GetComponent<PlayerMovement>().is_moving))
            {
                return;
            }

            // distToPlayer comes from the last DetectCharacters scan.
            if (distToPlayer < 3f && !startedInvestigation && !BusyStates() && state != State.Investigate)
            {
                NavMeshPath path = new NavMeshPath();
                // Area mask -1 allows every NavMesh area. The sound counts only if a complete path
                // to the emitter exists and is shorter than 5 units. For example, an emitter 2
                // units away through a wall with a 6-unit detour is ignored.
                NavMesh.CalculatePath(transform.position, emitter.position, -1, path);
                float pathlen = MyTools.PathLength(path);

                if (path.status == NavMeshPathStatus.PathComplete && pathlen < 5f)
                {
                    Audio.Get.HudSound(Audio.Get.HudSnd_Detection);
                    Debug.Log("Heard!");

                    if (state == State.Sitting)
                    {
                        breakSit = true;
                    }
                    SetState(State.Investigate);
                    // The enemy investigates the player's position, not the emitter's.
                    Investigation(Player.Get.transform.position);
                    Player.Get.PlayerHeard();
                    hearReaction = Time.time + 5f;

                }
            }
        }
    }

    /// <summary>
    /// When the previous look period has expired, it always retargets and plays a wondering voice.
    /// Otherwise it retargets only if the new point is more than 1 unit from newTarget, so small
    /// moves do not restart the look. The body turns when the horizontal angle between the hips' up
    /// axis and the direction to the point is 45 degrees or more. newTarget is used by OnAnimatorIK
    /// until lTimer passes.
    /// </summary>
    public void LookAt(float time, Vector3 pos)
    {
        if (Time.time > lTimer)
        {
            
            float angle = Vector2.Angle((pos.xz() - head.position.xz()).normalized, hips.up.xz());
            if (Time.time > lTimer)
            {
                Speak(Audio.Get.GetVoice(GenericVoiceType.Wonder, gender), false);
            }

            if (Mathf.Abs(angle) >= 45f)
            {
                nav.TurnTowards((pos - transform.position).normalized);
            }

            lTimer = Time.time + time;
            lookAtTarget = true;
            newTarget = pos;
        }
        else
        {
            if (Vector3.Distance(pos, newTarget) > 1f)
            {
                float angle = Vector2.Angle((pos.xz() - head.position.xz()).normalized, hips.up.xz());
                if (Time.time > lTimer)
                {
                    Speak(Audio.Get.GetVoice(GenericVoiceType.Wonder, gender), false);
                }

                if (Mathf.Abs(angle) >= 45f)
                {
                    nav.TurnTowards((pos - transform.position).normalized);
                }

                lTimer = Time.time + time;
                lookAtTarget = true;
                newTarget = pos;
            }
        }
    }

    /// <summary>
    /// Overwrites lTimer outright, so the look period can become shorter as well as longer.
    /// OnAnimatorIK gives LookAtTrans priority over newTarget.
    /// </summary>
    public void LookAt(float time, Transform trans)
    {
        lTimer = Time.time + time;
        LookAtTrans = trans;
    }

    /// <summary>
    /// Starts Reset and calls LifeLine on the player.
    /// </summary>
    void KillPlayer()
    {
        StartCoroutine(Reset());
        Player.Get.LifeLine();
    }

    void ReturnHome()
    {
        nav.SetDestination(startPos);
    }

    /// <summary>
    /// After 3 seconds, the enemy is teleported to its start pose and strikes are restored.
    /// startWait of 3 blocks SoundPlayed until it expires elsewhere. state is assigned directly, so
    /// whatever SetState does is not run here.
    /// </summary>
    IEnumerator Reset()
    {
        nav.SetDestination(startPos);
        SetState(State.Distracted);
        yield return new WaitForSeconds(3f);
        transform.position = startPos;
        transform.rotation = startRot;
        startWait = 3f;
        state = startState;
        strikes = startStrikes;
    }

    /// <summary>
    /// The item must carry an Item component and must not be held by telekinesis. It must also lie
    /// within detectionAngle of the hips' facing on the horizontal plane. isPlayer is captured at
    /// this moment and passed to the coroutine.
    /// </summary>
    public void DetectItem(Transform item)
    {
        if (BusyStates() || burning || electrified || !is_detecting || helpDead)
        {
            return;
        }

        if (item.GetComponent<Item>().beingTelek)
        {
            return;
        }

        Vector3 fwd = hips.up;

        float angleFwd = Vector2.Angle((item.position.xz() - head.position.xz()).normalized, fwd.xz());
        if (Mathf.Abs(angleFwd) >= detectionAngle)
        {
            return;
        }

        StartCoroutine(SpottedProjectile(item, isPlayer));
    }

    IEnumerator SpottedProjectile(Transform item, bool sawPlayer = false)
    {
        Debug.Log("Hit by object");

        if (state == State.Dead || burning || electrified)
        {
            yield break;
        }

        // Items with a rigidbody that move slower than 5 units per second horizontally are
        // ignored.
        if (item.rigidbody)
        {
            if (5f > item.rigidbody.velocity.xz().magnitude)
            {
                yield break;
            }
        }

        Speak(Audio.Get.GetVoice(GenericVoiceType.Wonder, gender), false);

        if (state != State.Distracted)
        {
            SetState(State.Distracted);
        }

        nav.Stop();
        LookAt(4f, item);
        breakAnim = true;
        breakSit = true;

        // Waits for any sitting animation to end, since breakSit was set above.
        while (sitting)
        {
            yield return null;
        }

        grabbing = false;

        // The dot product compares the item's horizontal travel direction with the direction from
        // the item to the enemy. A value of 1 means the item flies straight at the enemy. For
        // example, an item moving along +x with the enemy directly on its +x side gives 1, which
        // is above 0.95, so the head-hit animation plays.
        Vector2 proj = item.rigidbody.velocity.xz().normalized;
        Vector2 relPos = (transform.position.xz() - item.position.xz()).normalized;
        float dot = Vector2.Dot(proj, relPos);

        if (dot > 0.95f)
        {
            if (voicepack) Speak(voicepack.Wondering, false, false);
            Debug.Log("anim head hit");

            animatr.CrossFade("Head Hit", 0.2f);

            yield return new WaitForSeconds(2f);
            if (state == State.Dead || burning || electrified)
            {
                yield break;
            }
        }
        else if (dot > dodgeDot)
        {
            Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender), false);
        }

        yield return new WaitForSeconds(2f);

        if (state == State.Dead || burning || electrified)
        {
            yield break;
        }

        nav.Continue();

        // A throw aimed closer than scareDot raises suspicion if the player was seen when the item
        // was detected. Otherwise it starts an investigation at the item's position.
        if (dot > scareDot && sawPlayer)
        {
            SetSuspicionValue(1);
            if (voicepack) Speak(voicepack.Busted, false, false);
            SetState(State.Normal);
        }
        else
        {
            if (dot > scareDot)
            {
                Debug.Log(string.Format("[{0}] Starting investigate", myname));
                SetState(State.Normal);
                Investigation(item.position);
            }
        }

        if (currentWaypoint && currentWaypoint.actionRunning)
        {
            currentWaypoint.actionRunning = false;
        }

        // ReturnHome runs after either branch and sends the enemy toward startPos.
        ReturnHome();

    }

    /// <summary>
    /// The scan runs only once detectTimer has passed, normally once per second. It checks
    /// colliders within detectionDistance on checkMask, and each one must have an Animator so that
    /// its head bone can be used. A target is skipped if it lies outside detectionAngle of head.up
    /// horizontally, or if any checkMaskReverse collider blocks the line between the heads.
    /// </summary>
    void DetectCharacters()
    {
        if (!is_detecting)
        {
            return;
        }

        if (Player.Get && Time.time > detectTimer)
        {

            Collider[] vision = Physics.OverlapSphere(transform.collider.bounds.center, detectionDistance, checkMask);
            int characters = 0;
            float closest = 100f;
            Vector3 fwd = head.up;
            // isPlayer is reset for each scan. After the loop it is true only if a visible player
            // caused the break.
            isPlayer = false;
            Transform ClosestEnemy = null;

            // This body-to-body distance is replaced by the head-to-head distance if the player is
            // seen.
            distToPlayer = Vector3.Distance(Player.Get.transform.position, transform.position);

            foreach (Collider C in vision)
            {
                if (C.transform == transform)
                {
                    continue;
                }
                Transform target;

                if (C.GetComponent<Animator>())
                {
                    target = C.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
                }
                else
                {
                    continue;
                }

                float angleFwd = Vector2.Angle((target.position.xz() - head.position.xz()).normalized, fwd.xz());
                if (Mathf.Abs(angleFwd) >= detectionAngle)
                {
                    continue;
                }

                if (Physics.Linecast(head.position, target.position, checkMaskReverse))
                {
                    continue;
                }

                if (!Player.Get)
                {
                    return;
                }

                isPlayer = (C.GetComponent<Player>() != null) ? true : false;
                if (isPlayer)
                {
                    if (Player.Get.invisible || Player.Get.CinematicZoom)
                    {
                        isPlayer = false;
                        continue;
                    }
                }

                float dist = Vector3.Distance(head.position, target.position);

                if (isPlayer)
                {
                    LookAt(1.5f, Player.Get.Head);
                    // A greeting needs a calm enemy that is not aggressive, talking or hostile,
                    // with zero suspicion and panic, a player outside any detection area, an
                    // expired greetingTimer, and a player within greetDist.
                    if (state != State.Aggressive && !Player.Get.detectionArea && state != State.Talking && state != State.Hostile
                        && suspicionvalue == 0 && panicvalue == 0 && greetingTimer < Time.time)
                    {
                        if (dist < greetDist)
                        {
                            Debug.Log("Greety playery, starty.. yes.");
                            StartCoroutine(GreetPlayer());
                        }
                    }

                    Player.Get.PlayerSeen();
                    distToPlayer = dist;
                    characters++;
                    // The first visible player ends the scan, so the player takes priority over
                    // other characters.
                    break;
                }
                else if (CheckMurderer(C.transform.root.gameObject))
                {
                    Debug.Log("DANGER MURDER");
                    Danger(C.transform.root.transform);
                    // Returning here skips the detectTimer update, so the next call scans again at
                    // once.
                    return;
                }
                else
                {
                    EnemyScript es = C.transform.root.transform.GetComponent<EnemyScript>();
                    if (es.attacking)
                    {
                        Debug.Log("Enemy ATTACKING" + es.name);
                        Murderer(C.transform.root.gameObject);
                    }
                }

                if (dist < closest)
                {
                    ClosestEnemy = C.transform;
                    closest = dist;
                }
                characters++;
            }

            // If no player was seen, the enemy glances at the nearest other character for 1.5
            // seconds.
            if (characters == 0 && ClosestEnemy != null)
            {
                lookAtTarget = false;
                ClosestEnemy = null;
            }
            else if (!isPlayer && ClosestEnemy != null)
            {
                // If the nearest collider's transform has no EnemyScript, the method returns
                // before detectTimer is reset.
                if (!ClosestEnemy.GetComponent<EnemyScript>())
                {
                    return;
                }
                LookAt(1.5f, ClosestEnemy.GetComponent<EnemyScript>().head);
            }


            detectTimer = Time.time + 1f;
        }


    }

    /// <summary>
    /// Random.Range with integers excludes its maximum, so the next greeting is delayed by 5 to 19
    /// seconds. The greeting waits for any current speech on SpeakSource to finish.
    /// </summary>
    IEnumerator GreetPlayer()
    {
        yield return new WaitForSeconds(0.5f);
        int rand = Random.Range(5, 20);

        while (SpeakSource.isPlaying)
        {
            yield return null;
        }

        greetingTimer = Time.time + rand;
        if (voicepack) Speak(voicepack.MeetPlayer, false, false);
        LookAt(3f, Player.Get.transform);
    }

    /// <summary>
    /// Unity's IK callback. It does nothing during panic or while the renderer is disabled or
    /// missing, and a dead enemy only looks straight ahead.
    /// </summary>
    void OnAnimatorIK(int layer)
    {
        if (!Player.Get)
        {
            return;
        }

        if (state == State.Panic)
        {
            return;
        }

        if (!renderer || !renderer.enabled)
        {
            return;
        }


        if (state == State.Dead)
        {
            animatr.SetLookAtPosition(head.position + transform.forward);
            animatr.SetLookAtWeight(0.5f);
            return;
        }

        if (animatr != null)
        {
            RaycastHit hit;
            LayerMask mask = 1 << LayerMask.NameToLayer("Floors");
            Vector3 raysDist = Vector3.up * 0.2f;

            Vector3 pos = animatr.GetIKPosition(AvatarIKGoal.LeftFoot);

            // Each foot ray starts 0.2 units above the IK goal and reaches 0.4 units down on the
            // Floors layer, so it covers 0.2 units on either side of the foot. For example, a hit
            // at y=1.0 with a foot bottom height of 0.1 gives 1.1, so a goal at 1.05 is lifted to
            // 1.1 and tilted to the floor normal.
            if (Physics.Raycast(pos + raysDist, Vector3.down, out hit, 0.4f, mask))
            {
                Vector3 footPos = hit.point;
                footPos.y += animatr.leftFeetBottomHeight;

                if (pos.y < footPos.y)
                {
                    animatr.SetIKPosition(AvatarIKGoal.LeftFoot, footPos);
                    animatr.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);

                    Quaternion leftFootRotation = animatr.GetIKRotation(AvatarIKGoal.LeftFoot) * Quaternion.LookRotation(Vector3.forward, hit.normal);

                    animatr.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootRotation);
                    animatr.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1f);
                }
            }
            else
            {
                animatr.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0f);
                animatr.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0f);
            }

            pos = animatr.GetIKPosition(AvatarIKGoal.RightFoot);

            if (Physics.Raycast(pos + raysDist, Vector3.down, out hit, 0.4f, mask))
            {
                Vector3 footPos = hit.point;
                footPos.y += animatr.rightFeetBottomHeight;

                if (pos.y < footPos.y)
                {
                    animatr.SetIKPosition(AvatarIKGoal.RightFoot, footPos);
                    animatr.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);

                    Quaternion leftFootRotation = animatr.GetIKRotation(AvatarIKGoal.RightFoot) * Quaternion.LookRotation(Vector3.forward, hit.normal);

                    animatr.SetIKRotation(AvatarIKGoal.RightFoot, leftFootRotation);
                    animatr.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1f);
                }
            }
            else
            {
                animatr.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0f);
                animatr.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0f);
            }
           
            
        }


        // Look priority is as follows. While turning to a waypoint, the head faces the waypoint's
        // forward, blending at the faster rate of 8. While lTimer is running, it faces
        // LookAtTrans, or newTarget if that is not Vector3.zero. Otherwise it drifts back to
        // lookBase.forward and clears the point target.
        if (GetComponent<EnemyMovement>() && GetComponent<EnemyMovement>().Turning && state != State.Sitting && currentWaypoint)
        {
            lookAtDir = (head.position + currentWaypoint.transform.forward - head.position).normalized;
            curLookDir = Vector3.Slerp(curLookDir, lookAtDir, Time.deltaTime * 8f);
        }
        else if (lTimer > Time.time && LookAtTrans)
        {
            lookAtDir = (LookAtTrans.position - head.position).normalized;
            curLookDir = Vector3.Slerp(curLookDir, lookAtDir, Time.deltaTime * 4f);
        }
        else if (lTimer > Time.time && newTarget != Vector3.zero)
        {
            lookAtDir = (newTarget - head.position).normalized;
            curLookDir = Vector3.Slerp(curLookDir, lookAtDir, Time.deltaTime * 4f);
        }
        else
        {
            if (state != State.Sitting)
            {
                if (lookAtTarget)
                {
                    newTarget = Vector3.zero;
                    lookAtTarget = false;
                }
                curLookDir = Vector3.Slerp(curLookDir, lookBase.forward, Time.deltaTime * 4f);
            }
        }

        if (state != State.Sitting)
        {
            // This keeps the head within detectionAngle of the body. For example, an angle of 90
            // with a detectionAngle of 60 gives a step of 0.333 toward forward. The look time is
            // also shortened so out-of-range looks end sooner.
            float angle = Vector3.Angle(transform.forward, curLookDir);
            if (detectionAngle < angle)
            {
                float spd = (angle - detectionAngle) / angle;
                curLookDir = Vector3.MoveTowards(curLookDir, transform.forward, spd).normalized;
                lTimer -= Time.deltaTime * 2f;
            }
        }

        animatr.SetLookAtPosition(head.position + curLookDir);
        animatr.SetLookAtWeight(0.5f);

        // The left hand uses lWeight for both position and rotation, while the right hand has a
        // separate rotation weight.
        if (lWeight > 0f && LeftAttachTransform)
        {
            animatr.SetIKPosition(AvatarIKGoal.LeftHand, LeftAttachTransform.position);
            animatr.SetIKRotation(AvatarIKGoal.LeftHand, LeftAttachTransform.rotation);
            animatr.SetIKPositionWeight(AvatarIKGoal.LeftHand, lWeight);
            animatr.SetIKRotationWeight(AvatarIKGoal.LeftHand, lWeight);
        }

        if (rWeight > 0f && RightAttachTransform)
        {
            animatr.SetIKPosition(AvatarIKGoal.RightHand, RightAttachTransform.position);
            animatr.SetIKRotation(AvatarIKGoal.RightHand, RightAttachTransform.rotation);
            animatr.SetIKPositionWeight(AvatarIKGoal.RightHand, rWeight);
            animatr.SetIKRotationWeight(AvatarIKGoal.RightHand, rRotWeight);
        }


    }

    /// <summary>
    /// A posWeight of 0 turns off right-hand IK in OnAnimatorIK.
    /// </summary>
    public void RightHand(float posWeight, float rotWeight, Transform trans)
    {
        RightAttachTransform = trans;
        rWeight = posWeight;
        rRotWeight = rotWeight;
    }

    /// <summary>
    /// Sets the speed to five times MovementSpeed on both the wrapper and its inner agent, and
    /// StopRun restores both. Each does nothing if either component is missing.
    /// </summary>
    void Run()
    {
        if (!nav || !nav.nav)
        {
            return;
        }
        running = true;
        nav.speed = nav.MovementSpeed * 5f;
        nav.nav.speed = nav.MovementSpeed * 5f;
    }

    void StopRun()
    {
        if (!nav || !nav.nav)
        {
            return;
        }
        running = false;
        nav.speed = nav.MovementSpeed;
        nav.nav.speed = nav.MovementSpeed;
    }

}
