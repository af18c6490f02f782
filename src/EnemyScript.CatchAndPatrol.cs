/*
 * Drives one enemy's capture of the player, its patrols and investigations, its noticing of items,
 * fall detection, head icons and lip-sync, all as parts of one MonoBehaviour. GrabLucius is a
 * coroutine that pins the player's ragdoll to the enemy's hand and counts down while the player
 * may spend a lifeline by pressing Interact1. The outcome either restores the enemy after a spell
 * of being incapacitated or ends the game. Patrol state lives in Patrolling, curWaypInt and
 * currentWaypoint, which PatrolLoop, NextWaypoint, ChangeLoop and ResetLoop all read or replace.
 * In this code state is assigned only inside SetState, whose guards can refuse a request, so
 * callers cannot assume the change happened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Runs as a coroutine in three phases: a 0.25 second grab blend, a carry countdown in which
    /// the player can break free, and an outcome branch chosen by the life flag.
    /// </summary>
    private IEnumerator GrabLucius()
    {
        Player.Get.SetScreenText("BUSTED");
        MusicManager.Get.StopAll();
        Audio.Get.HudSound(Audio.Get.HudSnd_Busted);
        Player.Get.Busted = true;
        // Release paths clear Busted only when busterKeaton still points at this enemy, so a
        // different enemy's grab is left alone.
        Player.Get.busterKeaton = this;
        animatr.CrossFade("GrabLucius", 0.2f);
        // For 0.25 seconds animation layer 1 is forced to full weight on both the enemy and the
        // player each frame, so the grab pose holds while CrossFade blends in.
        float timer = 0.25f;
        CamEffects.Get.RedScreen(15);
        while (timer > 0)
        {
            animatr.SetLayerWeight(1, 1);
            Player.Get.GetComponent<Animator>().SetLayerWeight(1, 1);
            timer -= Time.deltaTime;
            yield return null;
        }
        HUD.Get.HudEnabled = false;
        Player.Get.SetRagdoll(true);
        Player.Get.mLook = false;
        // The parent of the player's right-hand bone is snapped onto the enemy's rightHand and
        // welded there with a FixedJoint to the rigidbody of rightHand's parent. Ragdoll is
        // switched on just before, so the player's body hangs from that joint instead of being
        // animated.
        Transform spine = Player.Get.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).parent;
        spine.transform.position = rightHand.transform.position;
        FixedJoint grabjoint = spine.gameObject.AddComponent<FixedJoint>();
        grabjoint.connectedBody = rightHand.parent.rigidbody;

        // The player is carried to grabLocation when one is set, otherwise back to the player's
        // startPos.
        if (grabLocation != null) nav.SetDestination(grabLocation.transform.position);
        else nav.SetDestination(Player.Get.startPos);
        // Carry time in seconds falls as difficulty rises: a difficulty whose integer value is 2
        // gives 8 seconds.
        timer = 10 - (int)MainGame.Get.selectedDifficulty;
        // Weight of the grab layer starts at 1 and drops by deltaTime each frame, so it fades out
        // over about one second of the carry.
        float layer = 1;

        // Set only when the player breaks free. It picks between the lifeline outcome and game
        // over after the loop.
        bool life = false;
        while (timer > 0)
        {
            // If the enemy dies, burns, is electrified or is ragdolled during the carry, the
            // player is dropped and knocked back and the coroutine ends at once. Neither outcome
            // branch runs, so there is no game over and no lifeline spent.
            if (state == State.Dead ||electrified || burning || ragdoll.ragdolled)
            {
                timer = 0;
                Player.Get.mLook = true;
                if (grabjoint != null) Destroy(grabjoint);
                HUD.Get.HudEnabled = true;
                if (Player.Get.busterKeaton == this) { Player.Get.Busted = false; Player.Get.busterKeaton = null; }
                Player.Get.KnockBack();
                caught = false;
                instabilityStarted = false;
                animatr.SetLayerWeight(1, 0);
                yield break;
            }
            // The player can only break free while at least one lifeline is left; with none, the
            // countdown simply runs out.
            if (Player.Get.Lifelines > 0)
            {
                // While the screen text set at the start is still showing, the countdown and the
                // release check above are paused. This inner loop only polls for the escape button
                // each frame.
                while (Player.Get.screenTextTimer > 0)
                {
                 // An escape clears Busted when this enemy is the holder, so a second press in the
                 // same grab is ignored.
                 if (MainGame.Get.input.GetButtonDown("Interact1") && Player.Get.Busted)
                    {
                        // Escape: the weld is removed, the enemy is ragdolled and pushed away from
                        // the player's head at speed 4, and timer is zeroed so the outer loop ends
                        // after this pass. Effects are spawned at the enemy's right hand.
                        if (grabjoint != null) Destroy(grabjoint);
                        ragdoll.ragdolled = true;
                        ragdoll.SetVelocity((transform.position - Player.Get.Head.position).normalized * 4);
                        timer = 0;
                        Instantiate(MainGame.Get.ExplosionEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
                        
                        Player.Get.mLook = true;
                        if (Player.Get.busterKeaton == this) { Player.Get.Busted = false; Player.Get.busterKeaton = null; }
                        Player.Get.KnockBack();
                        Audio.Get.HudSound(Audio.Get.HudSnd_TelekShield);
                        Instantiate(MainGame.Get.MemoryEraseEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
                        life = true;
                    }
                    yield return null;
                 }
                // The lifeline meter gets the fraction of a 10 second scale, so 8 seconds left
                // draws as 0.8.
                MainGame.Get.DrawLifelineTimer(timer / 10);
                // Same escape as inside the screen-text wait, for presses made once the text has
                // cleared.
                if (MainGame.Get.input.GetButtonDown("Interact1") && Player.Get.Busted)
                {
                    if (grabjoint != null) Destroy(grabjoint);
                    ragdoll.ragdolled = true;
                    ragdoll.SetVelocity((transform.position - Player.Get.Head.position).normalized * 4);
                    timer = 0;
                    Instantiate(MainGame.Get.ExplosionEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
                    Player.Get.mLook = true;
                    if (Player.Get.busterKeaton == this) { Player.Get.Busted = false; Player.Get.busterKeaton = null; }
                    Player.Get.KnockBack();
                    Audio.Get.HudSound(Audio.Get.HudSnd_TelekShield);
                    Instantiate(MainGame.Get.MemoryEraseEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
                    life = true;
                }
            }
            animatr.SetLayerWeight(1, layer);
            layer -= Time.deltaTime;

            // The carrier slows by one unit per second each second until its speed is no longer
            // above 0.3.
            if (nav.nav.speed > 0.3f)
            {
                nav.nav.speed -= Time.deltaTime;
            }

            // When this reaches zero with no escape, life stays false and the game-over branch
            // runs.
            timer -= Time.deltaTime;
            yield return null;
        }
        // Lifeline outcome: the player is released, the enemy is stunned and incapacitated, and
        // after it recovers it is reset and sent home.
        if (life)
        {
            StopRun();
            Player.Get.mLook = true;
            MainGame.Get.SendMessage("LogBusted", SendMessageOptions.DontRequireReceiver);
            Player.Get.LifeLine();
            MainGame.Get.WorldText("MEMROY ERASED!", head.transform.position, 5,2,Color.white);
            HUD.Get.HudEnabled = true;
            Instantiate(MainGame.Get.LifelineEffect02, head.position, Quaternion.identity);
            // The memory-erase text and effect get two seconds on screen before the enemy is put
            // into the incapacitated state.
            yield return new WaitForSeconds(2);
            // Drives a heartbeat sound once per second for as long as the enemy stays
            // incapacitated.
            float lifeTimer = 1;
            SetState(State.Incapacitated);
            SetBillboard(BillboardEnum.None);
            Stun(10);
            yield return new WaitForSeconds(0.1f);
            // Ends only when some other code moves the state away from Incapacitated.
            while (state == State.Incapacitated)
            {
                lifeTimer -= Time.deltaTime;
                if (lifeTimer < 0)
                {

                    lifeTimer = 1;
                    Audio.Get.HudSound(Audio.Get.HudSnd_HeartBeat);
                }

                yield return null;
            }
             
            // A burning or electrified enemy exits here without the reset below. Layer 1 is then
            // not faded and music is not restarted by this coroutine.
            if (burning || electrified) { yield break; }

            // Full reset so the enemy can patrol again: ragdoll off, mental values reset, animator
            // and navigation resumed, sent home, capture flags cleared and the player released if
            // this enemy still holds them.
            ragdoll.ragdolled = false;
                ResetMentalValues();
                animatr.enabled = true;
                nav.Continue();
                ReturnHome();
                caught = false;
                instabilityStarted = false;
                HUD.Get.HudEnabled = true;
                if (Player.Get.busterKeaton == this) { Player.Get.Busted = false; Player.Get.busterKeaton = null; }

                // May be refused by SetState, for example if the enemy became Dead while
                // incapacitated.
                SetState(startState);
        }
        else
        {
            // Game-over branch, reached when the countdown ran out without an escape.
            Player.Get.mLook = true;
            Player.Get.Busted = false;
            
            Player.Get.GameOver(2);
        }
        // Both outcomes that reach here fade the grab layer off and restart the music that was
        // stopped at the start.
        animatr.SetLayerWeight(1, 0);
        MusicManager.Get.Play();
    }
    /// <summary>
    /// Used when a fleeing enemy reaches its exit while the player still has lifelines. It spends a
    /// lifeline, spawns DevilsArm just above the enemy's feet and sets Dead, after which SetState
    /// refuses every further change.
    /// </summary>
    private void PullByArm()
    {
        if (voicepack) Speak(voicepack.Busted, false, true);
        nav.Stop();
        Player.Get.LifeLine();
        Instantiate(MainGame.Get.DevilsArm, transform.position + Vector3.up * 0.1f, Quaternion.identity);
        animatr.CrossFade("ToHell", 0.2f);
        SetState(State.Dead);
        MainGame.Get.LeftText("LIFELINE!");
    }

    public void StopVoice()
    {
        SpeakSource.Stop();
    }
    /// <summary>
    /// Called each step while the enemy flees toward exitPoint. Within 1 unit of it, the enemy is
    /// pulled away if the player has a lifeline, and otherwise the game ends. Without an exitPoint,
    /// distToExit stays 0, so the panic branch below can never run.
    /// </summary>
    private void EscapeState()
    {
        float distToExit = 0;
        if (exitPoint != null)
        {
            distToExit = Vector3.Distance(transform.position, exitPoint.position);
            if (distToExit < 1)
            {
                if (Player.Get.Lifelines > 0)
                {
                    PullByArm();
                }

                else
                {
                    Player.Get.GameOver(5); //No more lifelines
                }

            }
        }
        else Debug.LogWarning(name + "Missing an exit point");

        // If the agent has finished its path but the exit is still more than 1 unit away, the
        // escape failed and the enemy panics instead.
        if (distToExit > 1 && AgentDone())
        {
            SetState(State.Panic);
            MainGame.Get.WorldText("PANIC", head.position, 2, 2, Color.green);

            animatr.SetBool("Madness", true);
            PlayAnimation("Panic");

        
         // The panic line is only spoken when the Audio singleton exists.
         if (Audio.Get)   Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), true);
        }

    }


    /// <summary>
    /// fDist is the radius in world units of the item scan and fAngle the horizontal half-angle, in
    /// degrees, of the vision cone.
    /// </summary>
    private float fDist = 6.5f;
    private float fAngle = 65f;
    /// <summary>
    /// Seconds between item scans. The wait is five times longer while the inventory is full.
    /// </summary>
    private float itemReCheckTimer = 1f;
    /// <summary>
    /// When set and a scan sees nothing while an older target is still remembered, lookAtTarget is
    /// cleared.
    /// </summary>
    private bool is_thinkingAboutItem;

    /// <summary>
    /// Scans for items at most once per itemReCheckTimer, and not at all while detection is off,
    /// the enemy is slipping or it already holds something.
    /// </summary>
    void DetectItems()
    {
        if (!is_detecting || isSlipping || grabbing)
        {
            return;
        }
        if (Time.time > detectItemTimer)
        {
        // Items are found by overlap on itemMask around the centre of the enemy's collider, then
        // filtered by state, physics, vision cone and line of sight.
        Collider[] FoundObjects = Physics.OverlapSphere(transform.collider.bounds.center, fDist, itemMask);
        int itemsFound = 0;
        // Starts well above the 6.5 unit scan radius, so the first visible item always becomes the
        // candidate and later ones replace it only if nearer.
        float dist = 100;
        // The head bone's up axis serves as the facing direction for the vision cone.
        Vector3 forwa = head.up;
        foreach (Collider co in FoundObjects)
        {
            if (!co.gameObject.activeInHierarchy) continue;
            if (!co.gameObject.GetComponent<Item>()) continue;
            if (co.gameObject.GetComponent<Item>().BeingPicked) continue;
            // Checked only once an unclaimed item is found. A full inventory pushes the next scan
            // out by five seconds and returns before the normal reschedule at the end.
            if (InvCapacity <= Inventory.Count) 
            {
                    detectItemTimer = Time.time + itemReCheckTimer* 5; //No space in inventory 
            return; //No use in cycling for everything if we can't pick up anything.
            }

            if (!co.rigidbody) continue;                           // Not a rigible body?
            // Kinematic items are skipped unless marked compelinstantly, since they cannot be
            // picked up.
            if (co.rigidbody.isKinematic && !co.gameObject.GetComponent<Item>().compelinstantly) continue;     // Lucius only cares about things she can pick up
            // The angle is taken in the horizontal plane, so height is ignored: an item 70 degrees
            // to the side fails the 65 degree cone even if it is directly at head height.
            float _tang = Vector2.Angle(Extend.xz(co.bounds.center) - Extend.xz(head.position), Extend.xz(forwa));
            if (Mathf.Abs(_tang) < fAngle)	// Check the Vision Cone of the enemyZ
            {
                Debug.DrawLine(head.position, co.bounds.center);
                if (!Physics.Linecast(head.position, co.bounds.center, MainGame.Get.WallsMask))	// Check Line of Sight towards the object
                {
                    float dista = Vector3.Distance(head.position, co.bounds.center);
                    if (dista < dist)
                    {
                        // itemTrans is a field and is not cleared before the scan, so when nothing
                        // is seen it still holds the previous target. The branch below relies on
                        // that.
                        itemTrans = co.gameObject.transform;
                        dist = dista;
                    }
                    itemsFound++;
                }
            }




        }
        if (itemsFound == 0 && itemTrans != null)
        {
            if(is_thinkingAboutItem)
            {
            lookAtTarget = false;

            }
        } else if (itemTrans) 
        {
            Item itemtran = itemTrans.gameObject.GetComponent<Item>();
            bool infatuation = true;
            // The item the enemy last used does not attract it again. Any other item makes it
            // speak and show a confused icon, then either walk over to grab it or use it,
            // depending on the item's property type.
            if (lastUsedCompItem == itemtran) infatuation = false;
            if (infatuation) {

                Debug.Log("Oooooh, shiny! " + gameObject.name + " - " + itemtran.name);
                Speak(Audio.Get.GetVoice(GenericVoiceType.Wonder, gender));
                SetBillboard(BillboardEnum.Confused);
                if (itemtran.CheckType(Item.PropertyType.Pickup))
                {
                    SetState(EnemyScript.State.Using);
                    StartCoroutine(GoAndGrab(itemtran));
                }
                else if (itemtran.CheckType(Item.PropertyType.Usable))
                {
                    UseItem(itemtran);
                }

            }

           }

            // Normal rescan interval after a scan that did not hit the full-inventory return.
            detectItemTimer = Time.time + itemReCheckTimer;
        }
    }  

    void FixedUpdate()
    {
        HeatVision();
    }
    void SetMuscles(bool state)
    {
        foreach (Transform trans in MuscleObjects)
        {
            trans.gameObject.SetActive(state);
        }
    }
    /// <summary>
    /// Draws the inventory with immediate-mode GUI, two 50 by 50 slots per row. count tracks the
    /// position in the current row, and an odd last item closes its row after the loop so Begin and
    /// End calls stay paired.
    /// </summary>
    void DrawInventory() {
        if (state != State.Dead)
        {
            int count = 0;
            foreach (Item item in Inventory)
            {
                count++;
                if (count == 1)
                {
                    GUILayout.BeginHorizontal();
                }
                GUI.color = Color.white;
                GUILayout.Box("",
                  GUILayout.Width(50),
                  GUILayout.Height(50));
                // Key items, those with keyhash above zero, get a backing tinted with keycol and a
                // " #" label carrying the hash number.
                if (item.keyhash > 0)
                {
                    GUI.color = item.keycol;
                    GUI.DrawTexture(GUILayoutUtility.GetLastRect(), HUD.Get.HudIconTitle);
                }
                GUI.color = Color.white;
                GUI.DrawTexture(GUILayoutUtility.GetLastRect(), item.icon);
                if (item.keyhash > 0)
                {
                    GUI.color = Color.white;
                    GUI.Label(
                   GUILayoutUtility.GetLastRect(),
                   " #"+item.keyhash);
                    GUI.color = Color.white;
                }
                if (count == 2)
                {
                    count = 0;
                    GUILayout.EndHorizontal();
                }
            }
            if (count == 1)
            {
                count = 0;

                GUILayout.EndHorizontal();
            }
        }
    }
    /// <summary>
    /// Returns the average spectrum value between two frequencies. Each frequency maps to a bin as
    /// f * nSamples / fMax, floored. For example, with fMax 24000 and nSamples 1024, 200 to 800 Hz
    /// covers bins 8 to 34, so the sum is divided by 27.
    /// </summary>
    float BandVol(float fLow, float fHigh)
    {
        fLow = Mathf.Clamp(fLow, 20, fMax);
        fHigh = Mathf.Clamp(fHigh, fLow, fMax);
        SpeakSource.GetSpectrumData(freqData, 0, FFTWindow.BlackmanHarris);
        int lowBand = (int)Mathf.Floor(fLow * nSamples / fMax);
        int highBand = (int)Mathf.Floor(fHigh * nSamples / fMax);
        float sum = 0;
        for (int band = lowBand; band <= highBand; band++)
        {
            sum += freqData[band];
        }
        return sum / (highBand - lowBand + 1);
    }
    /// <summary>
    /// Moving average over a ring buffer of sizeFilter samples. filterSum is updated by adding the
    /// new sample and subtracting the one it overwrites, and qSamples counts filled slots. With
    /// size 3 and samples 2, 4, 6, 8, the results are 2, 3, 4, then 6, because 8 replaces 2.
    /// </summary>
    float MovingAverage(float sample)
    {
        if (qSamples == 0)
        {
            filter = new float[sizeFilter];
        }
        filterSum += sample - filter[posFilter];
        filter[posFilter++] = sample;
        if (posFilter > qSamples)
        {
            qSamples = posFilter;
        }
        posFilter = posFilter % sizeFilter;
        return filterSum / qSamples;
    }
    /// <summary>
    /// Opens the mouth layer from voice loudness, smoothed first by the moving average and then by
    /// a Lerp at rate 15. It is forced shut when no voice is playing and skipped entirely in the
    /// Normal state or while the renderer is hidden.
    /// </summary>
    void FacialAnimations()
    {
        if (rend.enabled && animatr != null && state != State.Normal)
        {

            mouthOpen = Mathf.Lerp(mouthOpen, MovingAverage(BandVol(frqLow, frqHigh)) * 75, Time.deltaTime * 15);
            if (!SpeakSource.isPlaying) mouthOpen = 0;
            animatr.SetLayerWeight(2, Mathf.Clamp01(mouthOpen * facialmultiplier));
        }
    }

    /// <summary>
    /// Each call refreshes the one second detection window, moves the detection point and picks a
    /// new whole-second recheck delay from 5 to 9.
    /// </summary>
    void Detected(Vector3 pos)
    {
            detectedTimer = 1f;
            detected = true;
            checkTimer = Random.Range(5, 10);
            detectionPos = pos;
            if (!detectionLogged)
            {
                detectionLogged = true;
            }
    }
   public void DetectionIcon()
   {
       if (Player.Get && state != State.Dead && billboard)
       {
       }
       else if (billboard)
       {
       }
   }

    /// <summary>
    /// Replaces the icon over the head. The new icon is spawned 0.4 above the head, set up for 3
    /// seconds and made to follow the head. Any value other than the three icon types leaves no
    /// icon, since the old one was already destroyed.
    /// </summary>
    void SetBillboard(BillboardEnum board)
    {
        // Does nothing while a HUD exists and its check fails.
        if (HUD.Get && !HUD.Check())
        {
            return;
        }
        // While a pieTimer statement is showing the icon is left as it is, including removal
        // requests.
        if (pieTimer != null)
        {
            return; //Don't switch icons mid statement 
        }
        if (billboard != null)
        {
            Debug.Log("Billboard Destroyed");
            Destroy(billboard.gameObject);
        }
        if (board == BillboardEnum.Confused)
        {
            billboard = Instantiate(MainGame.Get.ConfusedIcon, head.position + Vector3.up * 0.4f, Quaternion.identity) as Transform;
            billboard.SendMessage("SetupBill", 3f, SendMessageOptions.DontRequireReceiver);
            FollowTargetBoundsCenter followtarg = billboard.gameObject.AddComponent<FollowTargetBoundsCenter>();
            followtarg.target = head;
            followtarg.worldOffset = Vector3.up * 0.4f;
        }
        else if (board == BillboardEnum.Hostile)
        {
            billboard = Instantiate(MainGame.Get.DetectionIcon, head.position + Vector3.up * 0.4f, Quaternion.identity) as Transform;
            billboard.SendMessage("SetupBill", 3f, SendMessageOptions.DontRequireReceiver);
            FollowTargetBoundsCenter followtarg = billboard.gameObject.AddComponent<FollowTargetBoundsCenter>();
            followtarg.target = head;
            followtarg.worldOffset = Vector3.up * 0.4f;
            Debug.Log("Billboard spawned");
        }
        else if (board == BillboardEnum.Madness)
        {
            billboard = Instantiate(MainGame.Get.MadnessIcon, head.position + Vector3.up * 0.4f, Quaternion.identity) as Transform;
            billboard.SendMessage("SetupBill", 3f, SendMessageOptions.DontRequireReceiver);
            FollowTargetBoundsCenter followtarg = billboard.gameObject.AddComponent<FollowTargetBoundsCenter>();
            followtarg.target = head;
            followtarg.worldOffset = Vector3.up * 0.4f;
            Debug.Log("Billboard spawned");
        }
        else if (billboard != null)
        {
            Debug.Log("Billboard Destroyed");
            Destroy(billboard.gameObject);
        }
    }

    /// <summary>
    /// Runs at most once a second, and the one second wait starts only after the guards pass.
    /// Distance to the waypoint is measured on the horizontal plane. Within 1.2 times the stopping
    /// distance of a finished agent (0.6 for a stopping distance of 0.5), the waypoint takes over
    /// through Run. Otherwise an idle agent that is not turning is sent to the waypoint again.
    /// </summary>
    void PatrolLoop()
    {
         
        if (currentWaypoint == null) return;

        if (Time.time < waitForPatrol) return;

        if (nav == null || !nav.enabled || nav.stopMovement) return;
        
        waitForPatrol = Time.time + 1;
        distToWaypoint = Vector2.Distance(Extend.xz(transform.position), Extend.xz(currentWaypoint.transform.position));

         if (AgentDone() && distToWaypoint < nav.nav.stoppingDistance * 1.2f)
        {
            currentWaypoint.Run(this);
        }
        else
        {
             if (AgentDone() && !nav.Turning && nav !=null)
            {
                nav.SetDestination(currentWaypoint.transform);
            }
        }
    }
    /// <summary>
    /// Advances unless the guard is dead, wrapping to the first waypoint after the last.
    /// </summary>
    public void NextWaypoint()
    {
        if (state != State.Dead)
        {
            // With 3 waypoints, index 2 wraps to 0. States set by the enemy's own activities
            // (Panic, Using, Insane) are kept, and any other living state returns to Normal.
            if (Patrolling.Count > curWaypInt + 1)
            {


                curWaypInt++;
            }
            else
            {
                curWaypInt = 0;
            }

            if(state != State.Panic && state != State.Using && state != State.Insane)
                SetState(State.Normal);

            currentWaypoint = Patrolling[curWaypInt];
        }
    }
    /// <summary>
    /// Switches to another waypoint loop unless a madness loop is active, the loop is already the
    /// current one, or the enemy is Insane. The unfinished action of the old waypoint is stopped
    /// and the agent heads at once for the new loop's first waypoint.
    /// </summary>
    public void ChangeLoop(WaypointContainer loopy)
    {
        if (madnessContainer != null && Patrolling == madnessContainer.Waypoints) return; //Madness override
        if (Patrolling != loopy.Waypoints && state != State.Insane)
        {
            Debug.Log("Waypoints changed!");
            Patrolling = loopy.Waypoints;
            if (currentWaypoint != null) currentWaypoint.actionRunning = false;
            uniqueConvRunning = false;
            currentWaypoint = Patrolling[0];
            nav.Continue();
            nav.SetDestination(currentWaypoint.transform.position);
            if(state != State.Insane && state != State.Panic)
            {
                Debug.Log("Distract ending");
                SetState(State.Normal);
            }
            // With index -1, the first NextWaypoint call lands on index 0, the waypoint already
            // being targeted. A single-waypoint loop simply stays at 0.
            if (Patrolling.Count > 1)   curWaypInt = -1;
            else curWaypInt = 0;
        }

        
   }
    /// <summary>
    /// Returns to the enemy's own waypointContainer loop. Unlike ChangeLoop, it has no madness or
    /// Insane guard and resets the state only when BusyStates reports false.
    /// </summary>
    public void ResetLoop()
    {
        if (waypointContainer)
        {
            Debug.Log("Returning to start waypoints!");
            Patrolling = waypointContainer.Waypoints;
            currentWaypoint.actionRunning = false;
            currentWaypoint = Patrolling[0];
            nav.Continue();
            nav.SetDestination(currentWaypoint.transform.position);

            if (!BusyStates())
            {
                Debug.Log("Distract ending");
                SetState(State.Normal);
            }
            curWaypInt = -1;
        }
        else
        {
            Debug.Log("'No WP container found, I think I'm stuck' - " + myname);
        }
    }
    /// <summary>
    /// Every 0.2 seconds, except on off-mesh links, a sphere is cast down onto the Floors layer to
    /// detect a deadly drop. When ragdolled, the hips are probed; otherwise a point above the
    /// collider centre is used.
    /// </summary>
    void CheckFalling()
    {
        if (FallTimer < Time.time && animatr && nav && nav.nav && !nav.nav.isOnOffMeshLink) //Off mesh link array is not the same as pathendtype classification! 
        {

            FallTimer = Time.time + 0.2f;

            RaycastHit hit;
            Vector3 pos;
            if (ragdoll)
            {
                if (ragdoll.ragdolled) pos = animatr.GetBoneTransform(HumanBodyBones.Hips).position + Vector3.up * 0.2f;
                else
                {
                    pos = transform.collider.bounds.center + Vector3.up * 0.4f;

                }
            }
            else pos = transform.collider.bounds.center + Vector3.up * 0.2f;
            float velocityY = 0;
            if (ragdoll && ragdoll.ragdolled)
            {
                // Negated so a downward fall gives a positive speed.
                velocityY = -animatr.GetBoneTransform(HumanBodyBones.Hips).rigidbody.velocity.y;
                // Falling faster than 3 arms an immediate death if the floor is more than 4.5
                // below or absent within 100. Slower falls reset the timer, so no death happens on
                // this check.
                if (3 < velocityY) { deathVelTimer = -0.2f; }

                else deathVelTimer = 0.4f;

                if (Physics.SphereCast(pos, 0.2f, -Vector3.up, out hit, 100, 1 << LayerMask.NameToLayer("Floors")))
                {
                    Debug.DrawLine(hit.point, hit.point + Vector3.up, Color.black, 0.6f);
                    if (hit.distance > 4.5f && deathVelTimer <= 0)
                    {
                        FallingDeath();
                    }

                }
                else if (deathVelTimer <= 0)
                {
                    FallingDeath();
                }
            }
            else
            {
            if (Physics.SphereCast(pos, 0.2f, -Vector3.up, out hit, 100, 1 << LayerMask.NameToLayer("Floors")))
            {
                Debug.DrawLine(hit.point, hit.point + Vector3.up, Color.black, 0.6f);
                if (hit.distance > 4.5f)
                {
                    // Upright enemies need repeated bad checks: starting from 0.4, two consecutive
                    // checks over a gap or with no floor bring the timer to 0 and kill, about 0.4
                    // seconds of hanging over a drop.
                    deathVelTimer -= 0.2f;
                } else {
                    deathVelTimer = 0.4f;
                 }
                }
                else
                {
                    deathVelTimer -= 0.2f;
                }

                if (deathVelTimer <= 0)
                {
                    FallingDeath();
                }
            }


        }
    }

    /// <summary>
    /// Plays the hit voice through the HUD, calls the enemy over through ComeToMe, zooms the camera
    /// on its head, switches to ragdoll death and speaks the fall line. The achievement is set only
    /// in scenes with an index below 7.
    /// </summary>
    void FallingDeath()
    {
        if (Application.loadedLevel < 7) Achievements.Get.SetAchievement ("ACH_ELEVATOR");
        VoiceLine voice = Audio.Get.GetVoice(GenericVoiceType.Hit, gender);
        if (voice != null) 
            {
              Audio.Get.HudSound(voice.clip);
          }
        ComeToMe();
        Camera.main.transform.parent.GetComponent<MouseLook>().Zoom(head, 5);
        DieRagdoll();
        Speak(Audio.Get.GetVoice(GenericVoiceType.Fall, gender));
    }
    
    /// <summary>
    /// Releases everything held. Child rigidbodies that are not on the Enemy, EnemyBase or Ragdoll
    /// layers are unparented and made dynamic. Then each hand's children are thrown; both loops
    /// push along the negative of leftHand.right.
    /// </summary>
    public void EmptyHands()
    {
        grabbing = false;
        grabber.Drop(); //In case gecko
        Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in rigidbodies)
        {
            if (rb.gameObject.layer != LayerMask.NameToLayer("Enemy") && rb.gameObject.layer != LayerMask.NameToLayer("EnemyBase") && rb.gameObject.layer != LayerMask.NameToLayer("Ragdoll"))
            {
                // Pointed items are kept by this loop, but if they are children of a hand the
                // loops below still unparent and throw them.
                if(rb.GetComponent <Item>() && rb.GetComponent<Item>().type == Item.ItemType.Pointed) continue;
                rb.transform.parent = null;
                rb.isKinematic = false;
                if (rb.collider) rb.collider.enabled = true;
            }
        }
        for (int i = 0; i < rightHand.childCount; i++)
        {
            if (rightHand.GetChild(i).rigidbody)
            {
                rightHand.GetChild(i).rigidbody.isKinematic = false;
                rightHand.GetChild(i).rigidbody.AddForce(-leftHand.right * 150);
                rightHand.GetChild(i).rigidbody.constraints = RigidbodyConstraints.None;
                rightHand.GetChild(i).parent = null;
            }
        }
        for (int i = 0; i < leftHand.childCount; i++)
        {
            if (leftHand.GetChild(i).rigidbody)
            {
                leftHand.GetChild(i).rigidbody.isKinematic = false;
                leftHand.GetChild(i).rigidbody.AddForce(-leftHand.right * 150);
                leftHand.GetChild(i).rigidbody.constraints = RigidbodyConstraints.None;
                leftHand.GetChild(i).parent = null;
            }
        }
       
    }
    /// <summary>
    /// Starts at most one investigation at a time, and only when the enemy is not busy.
    /// startedInvestigation is cleared by every exit of the Investigate coroutine so a new one can
    /// start.
    /// </summary>
    void Investigation(Vector3 point)
    {

        if(!startedInvestigation && !BusyStates()) //Not busy with everything else
        {
            breakSit = true;
            breakAnim = true;
            startedInvestigation = true;
            if (voicepack) Speak(voicepack.Wondering);
            SpawnNotifyIcon();
            SetState(State.Investigate);
            StartCoroutine(Investigate(point));
        }
    }
    /// <summary>
    /// Walks to one unit short of the point while looking at it, turns to face it, plays Panic for
    /// six seconds, waits out any statement icon, then returns to Normal. After each wait it aborts
    /// if the enemy became busy, burning or electrified. For an enemy at (0,0,0) and point (5,0,0),
    /// the destination is (4,0,0).
    /// </summary>
    IEnumerator Investigate(Vector3 point)
    {
        // This is checked before a destination is set below, so it reflects the agent's previous
        // path.
        if (nav.nav.path.status != NavMeshPathStatus.PathComplete) { startedInvestigation = false; yield break; } //YOU DIDN'T BELONG HERE
       
        if (BusyStates() || burning || electrified) { startedInvestigation = false; yield break; } //duh

        yield return new WaitForSeconds(0.3f);
        if (BusyStates() || burning || electrified) { startedInvestigation = false; yield break; } //duh
        SetBillboard(BillboardEnum.Confused);
        nav.Continue();
        nav.SetDestination(point - (point - transform.position).normalized * 1); 
        yield return new WaitForSeconds(0.3f);

        if (BusyStates() || burning || electrified) { startedInvestigation = false; yield break; } //duh
        while (!AgentDone() && !BusyStates() &&  !burning && !electrified)
        {
            LookAt(2, point);
            yield return null;
        }
        if (BusyStates() || burning || electrified) { startedInvestigation = false; yield break; } //duh
        Vector3 turnDir =  (point - transform.position).normalized;
        while (!nav.TurnTowards(turnDir) && !BusyStates() && !burning && !electrified)
        {
            LookAt(2, point);
            yield return null;
        }
        if (BusyStates() || burning || electrified) { startedInvestigation = false; yield break; } //duh
        animatr.CrossFade("Panic", 0.2f);
        
        yield return new WaitForSeconds(6f);

        if (BusyStates() || burning || electrified) { startedInvestigation = false; yield break; } //duh

        // Waits for any showing statement to finish, since SetBillboard refuses to switch while
        // pieTimer exists.
        while(pieTimer && pieTimer.Timer>0)
        {
            yield return null;
        }
        SetBillboard(BillboardEnum.None);

        startedInvestigation = false;
        SetState(State.Normal);

    }

    /// <summary>
    /// Order matters: leaving Mindcontrol triggers MindControl(false, false) even when the request
    /// is then refused. Insane accepts only Dead, Dead accepts nothing, Panic accepts only Normal or
    /// Incapacitated.
    /// </summary>
    public void SetState(State stat)
    {
        // Requests from Insane other than Dead return before the Mindcontrol check.
        if (state == State.Insane && stat != State.Dead) return;
        if (state == State.Mindcontrol 
            && stat != State.Mindcontrol) MindControl(false, false); ;
        if (state == State.Dead) return;
        if (state == State.Panic && stat != State.Normal && stat != State.Incapacitated) return;
        if (state == State.Sitting && stat != State.Sitting) breakSit = true;
        // Keys on lastState, the state before the current one, not on the state being left.
        if (lastState == State.Investigate && pieTimer) Destroy(pieTimer.gameObject);
        if (stat == State.Distracted) endDistract = 15;



        // Only a real change records lastState and resets deathhacktimer. A request for the
        // current state still runs the side effects above, such as restarting endDistract at 15
        // for Distracted.
        if (stat != state)
        {
            deathhacktimer = 0;
            lastState = state;
            Debug.Log(myname + " " + stat);
            state = stat;
        }
    }
}
