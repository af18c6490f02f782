/*
 * Reactions for one enemy to what it perceives: bodies (Death then DetectingDeath), supernatural
 * events (Supernatural arms flags that SupSeq acts on), danger and fire (Danger then
 * RunAwayFromDanger or RunAwayFromFire), plus the chair-sitting routine and animation requests.
 * Each entry method filters by state, view cone and a walls-mask line of sight, then starts a
 * coroutine that runs in timed stages. After every wait the coroutine re-checks death, burning,
 * electrified or ragdoll and backs out. Fields shared across calls guard against re-entry and
 * carry targets between frames: helpDead, fireDanger, exting and cntRchExting,
 * supernaturalhappening with supPos and susTimer, dangerTimer, breakSit and sitting. Only one pie
 * timer per enemy exists at a time, through SpawnPieTimer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public partial class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Destroys any pie timer this enemy already shows, so only one exists, then spawns a new one
    /// at the head that follows it. It stores the timer in the pieTimer field and returns it, so
    /// callers can end it early by setting Timer to 0 or extend it by raising Timer.
    /// </summary>
    PieTimer SpawnPieTimer(float mytimer, string text)
    {
        if (pieTimer)
            Destroy(pieTimer.gameObject);

        GameObject pieT = Instantiate(MainGame.Get.PieTimer, head.transform.position, Quaternion.identity) as GameObject;
        pieTimer = pieT.GetComponent<PieTimer>();
        pieTimer.Timer = mytimer;
        pieTimer.Text = text;
        pieT.GetComponent<FollowTargetBoundsCenter>().target = head;
        return pieTimer;
    }

    public void Death(Transform trans)
    {
        Debug.Log("Detecting death");
        // Gives up at once for dead, incapacitated or aggressive enemies, for the enemy stored as
        // the player's busterKeaton, and when is_detecting is off; the next check also skips busy,
        // mind-controlled, already-helping and caught cases.
        if (state == State.Dead || state == State.Incapacitated || Player.Get.busterKeaton == this || state ==  State.Aggressive || !is_detecting)
            return;
        if (BusyStates() || Player.Get.MindContrlling || helpDead || caught)
            return;
        Vector3 normal = trans.position - transform.position;
        float ang = Vector3.Angle(head.transform.up,normal);


        // Uses a cone of twice detectionAngle around the head's up axis, wider than the one
        // Supernatural uses; for example, with detectionAngle 40 a body up to 80 degrees off that
        // axis still passes.
        if (ang > detectionAngle * 2)
            return;
        Vector3 bodyPos = trans.position;
        // A point 0.25 units beyond the body on the side away from this enemy; it only feeds the
        // debug ray below.
        Vector3 targetPos = trans.position - (transform.position - trans.position).normalized * 0.25f;  
        // Sight runs from 0.3 units above the body to the head, and any hit on the walls mask
        // counts as not seen.
        bool see = !Physics.Linecast(bodyPos + Vector3.up * 0.3f, head.position, MainGame.Get.WallsMask);
        Debug.Log("Deathhh");
        if (!see)
        {
            Debug.Log("Did not see object");
            return;
        }
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(transform.position, trans.position, -1, path);
        // A body with no complete navmesh path (area mask -1, all areas) cannot be approached, so
        // it is added to the panic list and raises panic by 5 instead.
        if (path.status != NavMeshPathStatus.PathComplete)
        {
            MyPanicList.Add(trans.gameObject);
            SetPanicValue(5);
            return;
        }
        // trans must carry a DetectableObject, but its icon is optional.
        Transform icon = trans.GetComponent<DetectableObject>().icon;
        if (icon) icon.SendMessage("FadeIn");
        Debug.DrawRay(head.position, targetPos, Color.yellow, 1);
        // helpDead is set right after the coroutine starts, so later Death calls stop at the early
        // guards; DetectingDeath resets it on its abandon and finish paths.
        if (!helpDead)
        {
            StartCoroutine(DetectingDeath(trans, new Vector3(bodyPos.x, transform.position.y, bodyPos.z)));
            helpDead = true;
        }

    }

    /// <summary>
    /// Adds obj to MyDangerList once; repeated calls with the same object leave the list unchanged.
    /// </summary>
    public void Murderer(GameObject obj)
    {
        if (!MyDangerList.Contains(obj))
        {
            MyDangerList.Add(obj);
        }
    }
    /// <summary>
    /// Reports whether obj was recorded earlier by Murderer.
    /// </summary>
    public bool CheckMurderer(GameObject obj)
    {
        if (MyDangerList.Contains(obj))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Staged response to a seen body: turn and pause, confirm sight, run to the body, perform
    /// first aid under a 30 second pie timer, then hide the body. posi is the body position at this
    /// enemy's height, as passed by Death, and it is updated while the body stays visible.
    /// </summary>
    IEnumerator DetectingDeath(Transform trans, Vector3 posi)
    {
        nav.TurnTowards(posi - transform.position);
        nav.Stop();
        // The 1.5 second pause lets the state change, so busy, burning, electrified and ragdoll
        // are checked again after it.
        yield return new WaitForSeconds(1.5f);
        if (BusyStates() || burning || electrified || ragdoll.ragdolled)
        {
            helpDead = false;
            yield break;
        }
        // breakSit makes a running SitSeq leave its seated loop, so the enemy stands up to react.
        if (state == State.Sitting)
        {
            breakSit = true;
        }
        SetBillboard(BillboardEnum.Confused);
        nav.Stop();
        Debug.Log("Detected!!");
        // Random 0.5 to 1.5 second pause, after which sight of the body is tested again.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f,1.5f));
        if (state == State.Dead || burning || electrified || ragdoll.ragdolled)
        {
            helpDead = false;
            yield break;
        }


        // If a wall now blocks the line from this enemy's collider center to 0.2 above the body,
        // the reaction is dropped and the enemy returns to Normal.
        if (Physics.Linecast(collider.bounds.center, trans.position + Vector3.up * 0.2f, MainGame.Get.WallsMask))
        {
            helpDead = false;
            SetBillboard(BillboardEnum.None);
            SetState(State.Normal);
            nav.Continue();
            yield break;
        }

        MainGame.Get.MarkPosition(posi, Color.green);
        SetBillboard(BillboardEnum.Hostile);
        nav.Continue();
        Run();
        Debug.Log("Detected");
        // The approach and first-aid loops below require the Hostile state; any other state ends
        // them.
        SetState(State.Hostile);


        nav.Continue();
        nav.SetDestination(posi);
        float stimer = 1;
        // The whole body hierarchy's rigidbodies are gathered now, through
        // DetectableObject.target, so they can be frozen on arrival.
        GameObject enemybody = trans.GetComponent<DetectableObject>().target.gameObject;
        Rigidbody[] bodies = enemybody.transform.root.GetComponentsInChildren<Rigidbody>();
        MainGame.Get.SpawnBillboard(Player.Get.Head.position);

        // backuptimer counts the whole approach; past 20 seconds the enemy gives up.
        float backuptimer = 0;
        // && binds tighter than ||, so the loop runs while (helpDead and the agent is not done) or
        // (farther than 1 unit from posi with a complete path). The exits inside are the 0.75 unit
        // arrival, the 20 second cap and detection.
        while (helpDead && !nav.AgentDone() || Vector3.Distance(posi, transform.position) > 1 && nav.nav.pathStatus == NavMeshPathStatus.PathComplete)
        {
            if (state == State.Dead || burning || electrified || state != State.Hostile)
            {
                helpDead = false;
                yield break;
            }
            // While the body is visible, the destination follows it each frame, so a moved or
            // dragged body is chased.
            if (!Physics.Linecast(collider.bounds.center, trans.position + Vector3.up *0.2f, MainGame.Get.WallsMask))
            {
                posi = trans.position;
                nav.SetDestination(trans.position);
            }

            // stimer starts at 1, so the player can only be caught after the first second of the
            // approach; a positive detection sets suspicion to 1 and ends the coroutine here.
            if (isPlayer && 0 > stimer && Player.Get.DetectionComing(Color.red, "DETECTION", 1f))
            {
                Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
                SetSuspicionValue(1);
                MainGame.Get.SpawnBillboard(Player.Get.Head.position);
                stimer = 1;
                yield break;
            }
            stimer -= Time.deltaTime;
            backuptimer += Time.deltaTime;

            // The approach is capped at 20 seconds. Getting within 0.75 units horizontally ends
            // the approach and moves on to first aid.
            if (Vector3.Distance((Vector3)Extend.xz(posi),(Vector3)Extend.xz(transform.position)) < 0.75f)
            {
                break;
            }
            if (backuptimer > 20)
            {
                SetBillboard(BillboardEnum.None);
                SetState(State.Normal);
                nav.Continue();
                StopRun();
                helpDead = false;
                yield break;
            }
            Debug.Log("Finding the body.");
            yield return null;
        }
        Debug.Log("Near Enough");
        nav.Stop();
        // A random 0.2 to 2.5 second pause on arrival before the enemy touches the body.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 2.5f));
        if (state == State.Dead || burning || electrified || state != State.Hostile)
        {
            helpDead = false;
            yield break;
        }
        // Each rigidbody of the body becomes kinematic and loses its Item component, and the
        // player's drag is released if it held one of them, so the body can no longer be moved or
        // picked up.
        foreach (Rigidbody body in bodies)
        {
            if (Player.Get.DraggedItem == body.transform)
                Player.Get.DraggedItem = null;
            if (body.GetComponent<Item>())
            {
                Destroy(body.GetComponent<Item>());
            }
            body.isKinematic = true;
        }
        nav.Continue();
        // Waits for the turn toward the body to finish, or stops waiting if the enemy dies, is
        // incapacitated, burns or is electrified.
        nav.TurnTowards(trans.position - transform.position);
        while (nav.Turning &&state != State.Dead && state != State.Incapacitated && !burning && !electrified)
            yield return null;
        if (state == State.Dead || burning || electrified || ragdoll.ragdolled)
        {
            helpDead = false;
            yield break;
        }
        nav.Stop();
        // Without an animator the coroutine stops here and first aid never happens.
        if (!animatr)
        {
            yield break;
        }
        float mytimer = 30;
        // First aid only starts within 1.5 units of the body; farther away the enemy gives up and
        // returns to Normal.
        if (1.5f > Vector3.Distance(trans.position, transform.position) && !ragdoll.ragdolled)
        {
            animatr.CrossFade("HelpDead", 0.25f);
            PieTimer timer = SpawnPieTimer(mytimer, "FIRST AID");
            stimer = 5;
            nav.Stop();
            // Runs for up to 30 seconds and ends early on leaving Hostile, burning, electrified,
            // ragdoll, or the body being over 1.5 units away.
            while (state == State.Hostile && !burning && !electrified && 1.5f > Vector3.Distance(trans.position, transform.position)  &&!ragdoll.ragdolled  && mytimer > 0)
            {
                mytimer -= Time.deltaTime;
                // When isPlayer is set and the player is already Detected, a successful detection
                // sets state to Aggressive directly, which ends the loop and later skips
                // ReturnHome.
                if (isPlayer && Player.Get.Detected && Player.Get.DetectionComing(Color.red, "DETECTION", 2f))
                {
                    LookAt(5, trans.position);
                    Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
                    SetSuspicionValue(1);
                    state = State.Aggressive;
                    if (voicepack) Speak(voicepack.Busted, false, false);
                    MainGame.Get.SpawnBillboard(Player.Get.Head.position);
                    mytimer = 0;
                }
                yield return null;
            }
            // Zeroing Timer ends the displayed pie timer whichever way the loop ended.
            timer.Timer = 0;
            mytimer = 0;
        }
        else
        {
            SetBillboard(BillboardEnum.None);
            SetState(State.Normal);
            nav.Continue();
            StopRun();
            helpDead = false;
            yield break;
        }
        // Whatever ended the first-aid loop, the body root and the detectable object are
        // deactivated here with dust and a pocket sound.
        MainGame.Get.WorldText("REMOVED", enemybody.transform.position, 3, 1.5f, Color.white);
        Instantiate(Resources.Load("SmallDustExplo"), trans.transform.position, Quaternion.identity);
        enemybody.transform.root.gameObject.SetActive(false);
        trans.gameObject.SetActive(false);
        Speak(Audio.Get.Sfx_Pocket);
        if (!animatr || burning || electrified || ragdoll.ragdolled)
        {
            yield break;
        }
        animatr.SetTrigger("GetUp");
        SetBillboard(BillboardEnum.None);
        if (state == State.Dead || burning || electrified)
        {
            helpDead = false;
            yield break;
        }
        helpDead = false;
        nav.Continue();
        StopRun();
        // An enemy made Aggressive during first aid stays off its route; any other state goes home
        // as Normal.
        if (state != State.Aggressive)
        {
            ReturnHome();
            SetState(State.Normal);
        }
    }

    /// <summary>
    /// Acts on the flags Supernatural sets. While supernaturalhappening is on, the enemy looks at
    /// supPos. The flag clears once the player has nothing selected, dragged or held by telek, and
    /// the look and detection still run for that call.
    /// </summary>
    void SupSeq()
    {
        if (supernaturalhappening && state != State.Dead)
        {
            if (!Player.Get.SelectedItem && !Player.Get.DraggedItem && !Player.Get.UsingTelek)
            {
                supernaturalhappening = false;
            }
            LookAt(2, supPos);
            // With isPlayer set, or the player holding or dragging an item, the event counts as
            // the player's doing and uses a red detection meter; otherwise it is a green
            // supernatural scare.
            if (isPlayer || Player.Get.SelectedItem || Player.Get.DraggedItem)
            {
                // On detection the enemy turns hostile, sets suspicion to 1, records detectionPos,
                // ends the player's channeling and chases the player if a complete path exists,
                // else plays the Panic animation.
                if (Player.Get.DetectionComing(Color.red, "DETECTION", 3f))
                {
                    SetBillboard(BillboardEnum.Hostile);
                    MainGame.Get.SpawnBillboard(supPos);
                    Detected(supPos);
                    SetSuspicionValue(1);
                    Player.Get.isAction = true;
                    detectionPos = supPos;
                    Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
                    MainGame.Get.SpawnBillboard(Player.Get.Head.position);
                    drawmeters = 5;
                    // DontRequireReceiver keeps the message from raising an error when nothing
                    // handles LogSuspect.
                    MainGame.Get.SendMessage("LogSuspect",SendMessageOptions.DontRequireReceiver);
                    Player.Get.pSkills.EndChanneling();

                    NavMeshPath path = new NavMeshPath();
                    NavMesh.CalculatePath(transform.position, Player.Get.transform.position, -1, path);
                    if (path.status == NavMeshPathStatus.PathComplete)
                    {
                        nav.SetDestination(Player.Get.transform.position);
                    }
                    else
                    {
                        animatr.CrossFade("Panic", 0.5f);
                    }
                }
            }
            else
            {
                if (Player.Get.DetectionComing(Color.green, "SUPERNATURAL", 3f))
                {
                    SetBillboard(BillboardEnum.Hostile);
                    // Pushing susTimer 3 seconds ahead keeps Supernatural from re-arming during
                    // the scare.
                    susTimer = Time.time + 3;
                    MainGame.Get.SpawnBillboard(supPos);
                    Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
                    SetPanicValue(3);
                    // Walks to one unit short of supPos on this enemy's side; enemy at (0,0,0) and
                    // supPos at (4,0,0) give a destination of (3,0,0).
                    nav.SetDestination(supPos + (transform.position - supPos).normalized);
                    drawmeters = 5;
                    Player.Get.pSkills.EndChanneling();
                }
            }
        }
    }

    /// <summary>
    /// Records a supernatural event at pos for SupSeq. It filters by busy state, player mind
    /// control, tutorial, a view cone of detectionAngle (half the cone Death and Danger use) and a
    /// clear line from pos to the head.
    /// </summary>
    public void Supernatural(Vector3 pos)
    {
        if (BusyStates() || Player.Get && Player.Get.MindContrlling)
            return;
        if (state == State.Tutorial)
            return;
        Vector3 normal = (pos - transform.position);
        float ang = Vector3.Angle(head.transform.up, normal);
        if (ang > detectionAngle)
        {
            return;
        }
        bool see = !Physics.Linecast(pos, head.position, MainGame.Get.WallsMask);
        if (!see)
            return;
        // Re-arms only after susTimer, one second into the level and while not Distracted; the 1
        // second susTimer set below makes calls in between do nothing.
        if (Time.time > susTimer && Time.timeSinceLevelLoad > 1 && state != State.Distracted)
        {
            // The notify icon is created on the first event and reused after that.
            if (NotifyIcon == null)
            {
                NotifyIcon = Instantiate(Resources.Load("NotifyIcon"), head.position, Quaternion.identity) as GameObject;
                NotifyIcon.GetComponent<FollowTargetBoundsCenter>().target = head;
            }
            supernaturalhappening = true;
            susTimer = Time.time + 1;
            supPos = pos;
        }
    }
    void MurderCheck(EnemyScript es)
    {
        if (Physics.Linecast(hips.transform.position + Vector3.up * 0.2f, es.hips.transform.position + Vector3.up * 0.2f, MainGame.Get.WallsMask))
        {
            return;
        }
        if (isPlayer)
        {
            SetSuspicionValue(5);
            if (voicepack) Speak(voicepack.Busted, false, false);
        }
        else
        {
            if (!BusyStates())
            {
                if (voicepack) Speak(voicepack.Findbody, false, false);
                nav.SetDestination(es.transform.position);
            }
        }
    }

    /// <summary>
    /// Same pattern as MurderCheck for a protected object: suspicion 5 when isPlayer is set,
    /// otherwise a non-busy enemy wonders aloud and walks to the object.
    /// </summary>
    void BreakMachine(Transform trans)
    {
        if (isPlayer)
        {
            Debug.Log("Spotted player breaking a protected object.");
            SetSuspicionValue(5);
            if (voicepack) Speak(voicepack.Busted, false, false);
        }
        else
        {
            if (!BusyStates())
            {
                Debug.Log("Spotted protected object breaking.");
                if (voicepack) Speak(voicepack.Wondering, false, false);
                nav.SetDestination(trans.position);
            }
        }
    }
    /// <summary>
    /// Only looks toward the object and wonders aloud; no state or meter changes.
    /// </summary>
    void BreakObject(Transform trans)
    {
        LookAt(2, trans);
        if (voicepack) Speak(voicepack.Wondering, false, false);
    }

    /// <summary>
    /// Entry for a seen danger t. It needs a cone of twice detectionAngle from the head to t's
    /// collider center and a clear line from t to the head. Fires are tracked, and the enemy then
    /// either fetches an extinguisher or flees; other dangers make it flee.
    /// </summary>
    public void Danger(Transform t)
    {
        if (state == State.Dead || state == State.Incapacitated || state ==  State.Dead  || burning || electrified || raggydo)
        {
            return;
        }

        Vector3 normal = (t.collider.bounds.center - head.position).normalized;
        float ang = Mathf.Abs(Vector3.Angle(head.up, normal));

        if (ang > detectionAngle * 2)
            return;

        Vector3 dangerPos = t.position;
        bool detect = !Physics.Linecast(dangerPos, head.position, MainGame.Get.WallsMask);
        if (!detect)
            return;

        // While already extinguishing or fleeing fire, fireDanger keeps pointing at the nearest
        // fire seen; this runs before the busy gate below, so it updates even while busy.
        if (exting || cntRchExting)
        {
            if (t.GetComponent<Fire>())
            {
                if (fireDanger == null)
                {
                    fireDanger = t;
                }
                else
                {
                    if (detect && Vector3.Distance(transform.position, fireDanger.position) > Vector3.Distance(transform.position, t.position))
                    {
                        fireDanger = t;
                    }
                }
            }
        }

        // Busy, mind-controlled, Using or Distracted enemies stop here, after the fire tracking
        // above.
        if (BusyStates() || Player.Get.mindControlled == this || state == State.Using || state == State.Distracted)
            return;

        // Reactions wait until two seconds of game time, one second into the level and past
        // dangerTimer.
        if (Time.time > 2 && Time.time > dangerTimer && Time.timeSinceLevelLoad > 1 && state != State.Distracted)
        {

            // f stays 0 when no fire was recorded, so the first fire seen is only stored and the f
            // < 1 check returns; a later fire sighting reacts once the recorded fire is at least 1
            // unit away horizontally.
            float f = 0;

            if (t.GetComponent<Fire>())
            {
                if (fireDanger == null)
                {
                    fireDanger = t;
                }
                else
                {
                    f = Vector2.Distance(Extend.xz(transform.position), Extend.xz(fireDanger.position));

                    if (f > Vector3.Distance(transform.position, t.position))
                    {
                        fireDanger = t;
                    }
                }
                if (f < 1)
                {
                    return;
                }

                // If an extinguisher is found, exting is set and ExtinguishFire runs; otherwise
                // cntRchExting is set and the enemy flees the fire.
                if (!exting && !cntRchExting)
                {
                        GameObject e = FindExtinguisher(this);
                    if (e)
                    {
                        SetBillboard(BillboardEnum.Hostile);
                        MainGame.Get.WorldText("DANGER!", t.position + Vector3.up, 3f, 1, Color.red);
                        cntRchExting = false;
                        exting = true;
                        StartCoroutine(ExtinguishFire(e));
                            return;
                    }
                    cntRchExting = true;
                    exting = false;
                    StartCoroutine(RunAwayFromFire());
                }
            }
            else
            {
                // For non-fire danger, isPlayer raises suspicion to 1, and other enemies add t to
                // their panic list with panic 1, before fleeing.
                if (isPlayer)
                {
                    SetSuspicionValue(1);
                }
                else
                {
                    MyPanicList.Add(t.gameObject);
                    SetPanicValue(1);
                }
                StartCoroutine(RunAwayFromDanger(t));
                SetBillboard(BillboardEnum.Hostile);
                MainGame.Get.WorldText("DANGER!", t.position + Vector3.up, 3, 1, Color.red);
                if (voicepack) Speak(voicepack.Wondering, false, false);
                Audio.Get.HudSound(Audio.Get.HudSnd_Supernatural);
                // dangerTimer blocks every reaction in the block above for the next 5 seconds.
                dangerTimer = Time.time + 5;
            }
        }
    }

    /// <summary>
    /// Flees from trans, waits out a CONFUSED timer, then walks back to where it stood; Distracted
    /// lasts while fleeing, with endDistract 10 seconds ahead.
    /// </summary>
    IEnumerator RunAwayFromDanger(Transform trans)
    {
        BreakAnim();
        SetState(State.Distracted);
        endDistract = Time.time + 10;
        Vector3 homePos = transform.position;
        Debug.Log("RUN AWAY GOD DAMNIT!:");
        Debug.Log("STATE:" + state);
        Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
        NavMeshPath path = new NavMeshPath();
        // The first candidate is 2 units straight away from the danger; the loop retries each
        // frame until CalculatePath gives a complete path.
        Vector3 targetPos = transform.position + (transform.position - trans.position).normalized * 2;
        while (path.status == NavMeshPathStatus.PathInvalid)
        {
            NavMesh.CalculatePath(transform.position, targetPos, -1, path);
            if (path.status == NavMeshPathStatus.PathComplete)
                break;
            Vector2 rand = UnityEngine.Random.insideUnitCircle;
            // Retries use a random point within 5 units on the ground plane, for example rand
            // (0.2, -0.6) gives an offset of (-1, 0, 3).
            targetPos = transform.position - new Vector3(rand.x, 0, rand.y) * 5;
            yield return null;
        }
        nav.Continue();
        nav.SetDestination(targetPos);
        Run();
        yield return new WaitForSeconds(1f);
        while (!AgentDone())
            yield return null;
        SetBillboard(BillboardEnum.Confused);
        StopRun();
        nav.TurnTowards((trans.position - transform.position).normalized);
        // In the timer's last 0.2 seconds, an unreachable home keeps the enemy Distracted 2 more
        // seconds and restarts the timer at 5; a reachable home cuts it to 0. The loop also ends
        // if the timer object is destroyed.
        PieTimer timer = SpawnPieTimer(5, "CONFUSED");
        while (timer && timer.Timer > 0) 
        {
            if (timer.Timer < 0.2f)
            {
                NavMeshPath homePath = new NavMeshPath();
                NavMesh.CalculatePath(transform.position, homePos, -1, homePath);
                if (homePath.status != NavMeshPathStatus.PathComplete)
                {
                    SetBillboard(BillboardEnum.Confused);
                    SetState(State.Distracted);
                    endDistract = Time.time + 2;
                    timer.Timer = 5;
                }
                else
                {
                    timer.Timer = 0;
                }
            }
            yield return null;
        }
        Debug.Log("TIME TO RETURN");
        nav.SetDestination(homePos);
        yield return new WaitForSeconds(1f);
        while (!AgentDone())
            yield return null;
        SetState(State.Normal);
        yield return null;
    }

    /// <summary>
    /// Flight from fireDanger. After each wait, the same abort check (fire gone, dead, no animator,
    /// burning, electrified) runs and routes through ResetRunAwayFromFire.
    /// </summary>
    IEnumerator RunAwayFromFire()
    {
        if (!fireDanger || state == State.Dead || !animatr || burning || electrified)
        {
            ResetRunAwayFromFire();
            yield break;
        }
        SetState(State.Distracted);
        endDistract = 0;
        nav.Stop();
        yield return new WaitForSeconds(0.6f);
        if (!fireDanger || state == State.Dead || !animatr || burning || electrified)
        {
            ResetRunAwayFromFire();       
            yield break;
        }
        if (isPlayer)
        {
            SetSuspicionValue(1);
        }
        else
        {
            SetPanicValue(1);
        }
        nav.Continue();
        SetBillboard(BillboardEnum.Hostile);
        MainGame.Get.WorldText("DANGER!", fireDanger.position + Vector3.up, 3f, 1, Color.red);
        Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
        Audio.Get.HudSound(Audio.Get.HudSnd_Supernatural);


        if (nav)
        {
            NavMeshHit nmh;
            // Casts along the navmesh from the agent toward a point 50 times its offset from the
            // fire, so hit.position is where open navmesh ends in the direction away from the
            // fire; with the fire 2 units east the target lies 100 units west.
            nav.nav.Raycast(transform.position + (transform.position - fireDanger.position) * 50, out nmh);
            // Moves only if that point is more than 1.5 units away, and turns to face the fire
            // while running.
            if (1.5f < Vector3.Distance(nmh.position, transform.position))
            {
                nav.SetDestination(nmh.position);
                nav.TurnTowards((fireDanger.position - transform.position).normalized);
                Run();
            }
        }
        while (!nav.AgentDone() && fireDanger && state != State.Dead && animatr && !burning && !electrified)
        {
            yield return null;
        }
        if (!fireDanger || state == State.Dead || !animatr || burning || electrified)
        {
            ResetRunAwayFromFire();
            yield break;
        }
        yield return new WaitForSeconds(2.5f);
        if (!fireDanger || state == State.Dead || !animatr || burning || electrified)
        {
            ResetRunAwayFromFire();
            yield break;
        }
        // After arriving and 2.5 seconds more, the enemy stands still in Panic for 5 seconds
        // before resetting.
        PlayAnimation("Panic");
        nav.Stop();
        yield return new WaitForSeconds(5f);
        if (!fireDanger || state == State.Dead || !animatr || burning || electrified)
        {
            ResetRunAwayFromFire();
            yield break;
        }
        nav.Continue();
        ResetRunAwayFromFire();
    }
    /// <summary>
    /// Clearing cntRchExting lets a later Danger call choose a new fire response; exting is left as
    /// it is.
    /// </summary>
    void ResetRunAwayFromFire()
    {
        endDistract = 5;
        cntRchExting = false;
        StopRun();
    }

    void Panic()
    {
        SetPanicValue(5);
    }


    /// <summary>
    /// Starts SitSeq only when not busy and not already sitting.
    /// </summary>
    public void Sit(WaypointAction action)
    {
        if (!BusyStates() && !sitting)
        {
            StartCoroutine(SitSeq(action));
        }
    }

    /// <summary>
    /// Sits on the chair action.obj01. It waits for the current path, picks a free side of the
    /// chair, walks there, blends into place, sits for val01 seconds or until breakSit, then gets
    /// up and resumes the route.
    /// </summary>
    IEnumerator SitSeq(WaypointAction action)
    {
        // ActionDone stays false while the sequence runs; the later exits set it back to true.
        action.ActionDone = false;
        while (!AgentDone())
        {
            if (state == State.Talking)
            {
                sitting = false;
                yield break;
            }
            nav.Continue();
            yield return null;
        }
        // Candidate spots at this enemy's height: 0.8 units to the chair's left and right and 0.7
        // in front, in the chair's local axes.
        Vector3 posleft = new Vector3(action.obj01.position.x, transform.position.y, action.obj01.position.z) - 
            action.obj01.TransformDirection(new Vector3(0.8f,0,0));
        Vector3 posright = new Vector3(action.obj01.position.x, transform.position.y, action.obj01.position.z) + 
            action.obj01.TransformDirection(new Vector3(0.8f, 0, 0));
        Vector3 posfront = new Vector3(action.obj01.position.x, transform.position.y, action.obj01.position.z) + 
            action.obj01.TransformDirection(new Vector3(0, 0, 0.7f));
        bool pathisgood = false;
        NavMeshHit hit;
        Vector3 pos = Vector3.zero;
        float sampleDist = 0.3f;
        Vector3 lookDir = -action.obj01.transform.forward;
        // Front wins over left, and left over right. The first spot within 0.3 units of the
        // navmesh sets ChairDir to 0, 1 or -1 and the facing used when seated.
        if (NavMesh.SamplePosition(posfront, out hit, sampleDist, -1))
        {
            Debug.Log("Front side turning");
            pos = posfront;
            MainGame.Get.MarkPosition(pos, Color.green);
            animatr.SetFloat("ChairDir", 0);
            lookDir = -action.obj01.transform.forward;
            pathisgood = true;
        }
        else if (NavMesh.SamplePosition(posleft, out hit, sampleDist, -1))
        {
            Debug.Log("Left side turning");
            pos = posleft;
            MainGame.Get.MarkPosition(pos, Color.green);
            pathisgood = true;
            animatr.SetFloat("ChairDir", 1);
            lookDir = action.obj01.transform.right;
        }
        else if (NavMesh.SamplePosition(posright, out hit, sampleDist, -1))
        {
            Debug.Log("Right side turning");
            pos = posright;
            pathisgood = true;
            MainGame.Get.MarkPosition(pos, Color.green);
            animatr.SetFloat("ChairDir", -1);
            lookDir = -action.obj01.transform.right;
        }
        else
        {
            Debug.Log("NO side turning");
        }
        MainGame.Get.MarkPosition(pos,Color.red);

        yield return new WaitForSeconds(.1f);
        if (pathisgood)
        {
            nav.SetDestination(pos);
            Debug.Log("GOING TO POS");
        }
        else
        {
            action.ActionDone = true;
            yield break;
        }
        // Waits until the agent is done and within 1 unit horizontally of the spot.
        while (!AgentDone() || Vector2.Distance(Extend.xz(transform.position), Extend.xz(pos)) > 1)
        {
            yield return null;
        }
        // Any state other than Normal on arrival cancels sitting.
        if (state != State.Normal)
        {

            action.ActionDone = true;
            if (nav)
            {
                nav.Continue();
            }
            yield break;
        }
        breakSit = false;

        nav.Stop();

        SetState(State.Sitting);
        if (animatr)
            animatr.SetTrigger("Sit");
        while (animatr != null && animatr.IsInTransition(0))
            yield return null;

        // The CharacterController is disabled so the transform can be placed and turned directly.
        GetComponent<CharacterController>().enabled = false;

        float lerp = 0;
        // About one second of blending: each frame lerps from the current position by a growing
        // factor, so it closes in faster than linearly. The facing blends from the current forward
        // to lookDir, and the final line snaps to the spot.
        while (lerp < 1)
        {
            lerp += Time.deltaTime;

            transform.position = Vector3.Lerp(transform.position, new Vector3(pos.x, transform.position.y, pos.z), lerp);
            Vector3 dirp = transform.position + new Vector3(lookDir.x,0,lookDir.z);
            Vector3 lerpdirp = Vector3.Lerp(transform.position + transform.forward, dirp, lerp);
            transform.LookAt(lerpdirp);
            yield return null;
        }
        transform.position = new Vector3(pos.x, transform.position.y, pos.z);
        nav.Stop();
        // The agent stays disabled while seated.
        nav.nav.enabled = false;
        yield return new WaitForSeconds(.1f);
        // sTimer drops 0.1 every 0.1 seconds only when val01 is positive, so val01 3 sits about 3
        // seconds, and val01 0 sits until breakSit or the animator is gone.
        float sTimer = action.val01;
        lookBase = action.obj01;
        while (animatr && !breakSit && sTimer >= 0)
        {
            if (action.val01 > 0)
            {
                sTimer -= 0.1f;
            }
            yield return new WaitForSeconds(0.1f);
        }
        if (animatr)
            animatr.SetTrigger("GetUp");
        yield return new WaitForSeconds(0.1f);
        // The agent is re-enabled before waiting out the GetUp animation state.
        nav.nav.enabled = true;
        while (animatr != null && animatr.GetCurrentAnimatorStateInfo(0).IsName("GetUp"))
            yield return null;
        if (animatr)
            animatr.ResetTrigger("GetUp");
        if (GetComponent<CharacterController>())
        {
            GetComponent<CharacterController>().enabled = true;
        }
        if (nav && state != State.Dead)
        {
            nav.Continue();
            // Re-issuing the stored destination resumes the route the enemy had before sitting.
            nav.SetDestination(nav.nav.destination);     
        }
        // Only a Sitting state returns to Normal, so a state set meanwhile, such as Hostile, is
        // kept.
        if (state == State.Sitting)
        {
            SetState(State.Normal);
        }
        if (animatr)
        {
            animatr.SetFloat("ChairDir", 0);
            animatr.SetFloat("Direction", 0);
        }
        breakSit = false;
        lookBase = transform;
        action.ActionDone = true;
        sitting = false;
    }

    /// <summary>
    /// Sets breakAnim; RunAwayFromDanger raises it before fleeing.
    /// </summary>
    public void BreakAnim()
    {
        breakAnim = true;
    }

    /// <summary>
    /// Starts AnimSeq when the enemy is not busy, burning or electrified. If that fails, it still
    /// starts in the Panic state when madnessContainer is set, or in the Insane state.
    /// </summary>
    public void Anim(WaypointAction action, Transform trans)
    {
        if (!BusyStates() && !burning && !electrified)
        {
            StartCoroutine(AnimSeq(action, trans));
        }
        else if (state == State.Panic && madnessContainer)
        {
            StartCoroutine(AnimSeq(action, trans));
        }
        else if (state == State.Insane)
        {
            StartCoroutine(AnimSeq(action, trans));
        }
    }
}
