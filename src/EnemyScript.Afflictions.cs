/*
 * Runs the enemy's timed behaviours as Unity coroutines: walking to and using an item, being taken
 * over and released by the player's mind control, dying from fire or acid, being lured to an
 * object, playing forced animations, slipping and falling, and being paralyzed. Most sequences are
 * started with StartCoroutine and run across frames. Item use re-checks BusyStates, burning and
 * electrified after each wait, and the animation and slip coroutines re-check the animator, so an
 * interruption ends them early. Fields such as state, grabbing, burning, isSlipping and slipTimer
 * carry progress between frames; Slip keeps resetting slipTimer while Slippery reads it.
 * MindControl(true) and MindControl(false) move components, layer, raycast mask, camera target and
 * animator controller between the player and this body.
 */
using System.Collections;
using UnityEngine;

public partial class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Walks to a NavMesh point near the item, plays the grab animation, calls obj.UseEnemy(this)
    /// and then returns to Normal. After every wait the busy, burning and electrified checks run
    /// again, and each early exit clears grabbing. From arrival to the end it waits about 1 + 0.1 +
    /// 2 + 3 + 5 = 11.1 seconds, plus any animator transition waits.
    /// </summary>
    IEnumerator GoAndUse(Item obj)
    {
        // come close and then use object
        lastUsedItem = obj;
        SetState(State.Using);
        Debug.Log("Use item" + obj);
        // look at object
        float dist = Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(obj.transform.position.x, 0, obj.transform.position.z));
        LookAt(3, obj.transform);
        // The default target is half a unit from the item on the enemy's side. It is replaced by
        // the nearest NavMesh point within 10 units of the item when sampling succeeds; an area
        // mask of -1 accepts every area.
        Vector3 dest = obj.transform.position + (transform.position - obj.transform.position).normalized * 0.5f;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(obj.transform.position, out hit, 10, -1))
        {
            dest = hit.position;
        }
        nav.SetDestination(dest);
        nav.TurnTowards(obj.transform.position - dest);

        while (!AgentDone()) yield return null;
        nav.Stop();
        yield return new WaitForSeconds(1f);

        if (BusyStates() || burning || electrified)
        {
            grabbing = false;
            yield break;
        }

        // Holds the grab until the base layer has finished transitioning and the Direction
        // parameter is within ±45, so the grab starts roughly facing the item.
        while (animatr && animatr.IsInTransition(0) || Mathf.Abs(animatr.GetFloat("Direction")) > 45.0f)
        {
            yield return null;
        }

        // found object, play ANIM!!!
        animatr.SetFloat("Height", obj.transform.position.y - transform.position.y);
        // Grab stays true for only 0.1 seconds before it is cleared, so it acts as a pulse rather
        // than a held flag.
        animatr.SetBool("Grab", true);
        animatr.SetFloat("Dist", dist);
        yield return new WaitForSeconds(0.1f);
        if (BusyStates() || burning || electrified)
        {
            grabbing = false;
            yield break;
        }

        animatr.SetBool("Grab", false);
        yield return new WaitForSeconds(2f);


        if (BusyStates() || burning || electrified)
        {
            grabbing = false;
            yield break;
        }
        obj.UseEnemy(this);
        // compellingWait is set 5 seconds ahead.
        compellingWait = Time.time + 5;
        yield return new WaitForSeconds(3f);
        if (BusyStates() || burning || electrified)
        {
            grabbing = false;
            yield break;
        }
        // continue
        if (state == State.Using || state == State.Normal)
        {
            nav.Continue();
            SetState(State.Normal);
        }
        yield return new WaitForSeconds(5f);
        if (BusyStates() || burning || electrified)
        {
            grabbing = false;
            yield break;
        }
        // grabbing is cleared only after the extra 5-second wait, so it stays set for the whole
        // sequence.
        grabbing = false;
    }

    public void Drop()
    {
        grabber.Drop();
    }
    #region controlfunctions
    /// <summary>
    /// An incapacitated or dead target is refused: the player sees text, hears the error sound and
    /// has channeling ended. Any other state starts the takeover intro.
    /// </summary>
    void Mindcontrol(float skillLevel)
    {
        Debug.Log("Mindcontrol started");
        if (state == State.Incapacitated || state == State.Dead)
        {
            Player.Get.SetScreenText("TOO HARD TO MINDCONTROL");
            Audio.Get.HudSound(Audio.Get.HudSnd_Incorrect);
            Player.Get.pSkills.EndChanneling();
            return;
        }
        StartCoroutine(MindcontrolStarting());
    }

    /// <summary>
    /// Slows time to 1% while the camera zooms to the head and blurs. The loop subtracts the fixed
    /// 0.02 each frame rather than scaled time, so it lasts about 2 / 0.02 = 100 frames whatever
    /// the timeScale. Vignette intensity rises from 0 to 2 as the timer falls from 2 to 0.
    /// </summary>
    IEnumerator MindcontrolStarting()
    {
        Time.timeScale = 0.01f;
        Time.fixedDeltaTime = 0.02f;
        Camera.main.transform.parent.gameObject.GetComponent<MouseLook>().ZoomTimed(head, 2f, 2f);
        float timer = 2f;
        CamEffects.Get.BlurFor(2f, 2f);
        while (timer > 0)
        {
            Camera.main.GetComponent<Vignetting>().intensity = 2f - timer;
            timer -= Time.fixedDeltaTime;
            yield return null;
        }
        Player.Get.multiplier = 1f;
        Time.timeScale = 1;
        // With timeScale back at 1, this restores the fixed step to 0.02.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        MindControl(true);
    }

    /// <summary>
    /// true hands this body to the player and false gives control back. changeState false skips
    /// setting Normal on release, which keeps a state the caller has already set.
    /// </summary>
    public void MindControl(bool bstate, bool changeState = true)
    {
        Player.Get.MindContrlling = bstate;
        if (bstate)
        {
            SetBillboard(BillboardEnum.None);
            // breakAnim is the same flag PlayAnim raises while it waits for overrideanim to clear.
            breakAnim = true;

            // Raycasts use the enemy mask while controlled; release switches back to the player
            // mask.
            MainGame.Get.RaycastMask = MainGame.Get.EnemyRaycastMask;
            // Movement passes from EnemyMovement and the NavMeshAgent to the added Mindcontrol
            // component with a CharacterController; the capsule collider is turned off.
            gameObject.AddComponent<Mindcontrol>();
            gameObject.GetComponent<EnemyMovement>().enabled = false;
            gameObject.GetComponent<CharacterController>().enabled = true;
            gameObject.GetComponent<CapsuleCollider>().enabled = false;
            gameObject.GetComponent<NavMeshAgent>().enabled = false;
            // The selected item goes back into the player's inventory before that inventory is
            // disabled further down.
            if (Player.Get.SelectedItem)
            {
                Player.Get.GetComponent<PlayerInventory>().AddItem(Player.Get.SelectedItem.GetComponent<Item>());
            }
            SetState(State.Mindcontrol);

            gameObject.layer = LayerMask.NameToLayer("Mindcontrol");
            Player.Get.mindControlled = this;
            Player.Get.GetComponent<PlayerInventory>().enabled = false;
            // Lifts the body 0.2 units as control begins.
            transform.position += new Vector3(0, 0.2f, 0);
            Debug.Log("MindControl Started" + GetHashCode());
            CamEffects.Get.SendMessage("Mindcontrol");

            // The follow camera targets this body until release points it back at the player.
            Camera.main.transform.root.GetComponent<SmoothFollow>().target = transform;
            if (Player.Get.transform.GetComponent<PlayerMovement>())
            {
                Player.Get.transform.GetComponent<PlayerMovement>().enabled = false;
            }
            nav.enabled = false;
            animatr.runtimeAnimatorController = animContrl;
            // While controlled, the body uses the player's animator controller; release restores
            // animContrl.
            animatr.runtimeAnimatorController = Player.Get.GetComponent<Animator>().runtimeAnimatorController;

            Player.Get.TargetedObject = null;

            animatr.SetLayerWeight(2, 0);    // stop using item
            animatr.SetLayerWeight(1, 0);    // stop hurtlayer
            animatr.SetLayerWeight(0, 1);    // fix up spine!
        }
        else
        {
            // Removes the Mindcontrol component and returns the layer, raycast mask, camera
            // target, inventory and player movement to the player. It also clears the player's
            // references to this body and the channeling flag.
            Destroy(gameObject.GetComponent<Mindcontrol>());
            Player.Get.TargetedObject = null;
            Player.Get.SelectedItem = null;

            gameObject.layer = LayerMask.NameToLayer("EnemyBase");
            MainGame.Get.RaycastMask = MainGame.Get.PlayerRaycastMask;
            Player.Get.mindControlled = null;
            Player.Get.transform.GetComponent<PlayerSkills>().channeling = false;
            Player.Get.GetComponent<PlayerInventory>().enabled = true;
            Camera.main.transform.root.GetComponent<SmoothFollow>().target = Player.Get.transform;
            Player.Get.transform.GetComponent<PlayerMovement>().enabled = true;
            // A dead body returns here, before the agent and movement components are turned back
            // on, so it is not set moving again.
            if (state == State.Dead)
            {
                // player was killed by mindcontroller
                return;
            }
            if (changeState) SetState(State.Normal);
            Debug.Log("MindControl ended: " + GetHashCode());
            gameObject.GetComponent<NavMeshAgent>().enabled = true;
            gameObject.GetComponent<CharacterController>().enabled = true;
            gameObject.GetComponent<CapsuleCollider>().enabled = true;
            gameObject.GetComponent<EnemyMovement>().enabled = true;
            nav.enabled = true;
            animatr.runtimeAnimatorController = animContrl;
            // Reassigning the controller resets its parameters, so SitChoose and Gender are
            // applied again.
            animatr.SetFloat("SitChoose", SelectSitSequence);
            animatr.SetInteger("Gender", (int)gender);
            StopRun();
            nav.Continue();
        }
    }

    /// <summary>
    /// Leaping releases the currently controlled body first, which clears
    /// Player.Get.mindControlled and ends the channel; the channel goes on into this body, which
    /// is taken only then.
    /// </summary>
    void ControlLeap(float skillLevel)
    {
        Debug.Log("Leap control" + GetHashCode());
        Player.Get.mindControlled.MindControl(false, true);
        Player.Get.pSkills.channeling = true;
        MindControl(true);
    }

    #endregion
    /// <summary>
    /// Sets this enemy on fire using the global fire spawn prefab.
    /// </summary>
    public void Burn()
    {
        Fire(MainGame.Get.FireSpawn);
    }
    #region dangers
    /// <summary>
    /// Acts at most once per life and is ignored if the enemy is dead or already burning. Any mind
    /// control is released first, which hands control back to the player. An enemy on its feet
    /// calls ComeToMe and plays the Burn animation; one that is incapacitated or ragdolled goes
    /// straight to ragdoll. Either way it ends Dead with empty hands and a fire attached to every
    /// rigidbody.
    /// </summary>
    public void Fire(Transform fireSpawn)
    {
        if (state != State.Dead && !burning)
        {
            Achievements.Get.SetAchievement("ACH_FIRE");
            if (state == State.Mindcontrol)
            {
                MindControl(false);
            }

            burning = true;
            BurnedBody(MaterialType.BURNED);
            bool wasIncapacitated = false;
            // This is checked after the mind control release above, and that release can already
            // have set Normal.
            if (state == State.Incapacitated)
            {
                wasIncapacitated = true;
            }

            Rigidbody[] rigis;
            rigis = GetComponentsInChildren<Rigidbody>();

            nav.Stop();
            nav.enabled = false;
            if (state != State.Incapacitated && !ragdoll.ragdolled && !wasIncapacitated)
            {
                Speak(Audio.Get.GetVoice(GenericVoiceType.Burn, gender), false);
                ComeToMe();
                animatr.CrossFade("Burn", 0.2f);
            }
            else
            {
                DieRagdoll();
            }
            SetState(State.Dead);
            EmptyHands();

            // One fire instance is spawned per child rigidbody, using the positions gathered
            // before the ragdoll started.
            foreach (Rigidbody rigi in rigis)
            {
                object o = Instantiate(MainGame.Get.FireSpawn, rigi.position, Quaternion.identity);
                Transform t = o as Transform;
                Light l = t.GetComponentInChildren<Light>();

                // Only the fire on the hips is dangerous and murderous; the rest have no effect
                // beyond their visuals. Each instance also loses its child light.
                if (rigi == hips.rigidbody)
                {
                    t.GetComponent<Fire>().IsDangerous = true;
                    t.GetComponent<Fire>().IsMurderous = true;
                }
                else
                {
                    t.GetComponent<Fire>().IsDangerous = false;
                    t.GetComponent<Fire>().IsMurderous = false;
                }
                if (l != null)
                    Destroy(l.gameObject);

                // Parenting to the bone makes the fire follow the ragdoll; the instance is set to
                // half scale.
                t.parent = rigi.transform;
                t.name = rigi.transform.name + " FIRE";
                t.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
        }

    }

    /// <summary>
    /// Kills the enemy with acid. There is no burning guard, but setting state to Dead makes any
    /// later call do nothing. ComeToMe runs before the state changes. On the ragdoll path the burn
    /// voice plays through PlaySound at the profile's voice volume instead of Speak.
    /// </summary>
    public void Acid()
    {
        if (state != State.Dead)
        {
            Achievements.Get.SetAchievement("ACH_ACID");
            ComeToMe();

            bool b = false;
            if (state == State.Incapacitated)
            {
                b = true;
            }
            burning = true;
            SetState(State.Dead);
            BurnedBody(MaterialType.ACID);
            if (!ragdoll.ragdolled && !b)
            {
                Debug.Log("Burn animation should run!");
                PlayAnimation("Burn");
                Speak(Audio.Get.GetVoice(GenericVoiceType.Burn, gender), false);
            }
            else
            {
                DieRagdoll();
                StartCoroutine(PlaySound(Audio.Get.GetVoice(GenericVoiceType.Burn, gender).clip, MainGame.Get.SelectedProfile.options.a_voicevolume, true));
            }
            EmptyHands();
        }
    }

    /// <summary>
    /// Puts out the fire by writing state directly, without SetState. It then plays Idle and a
    /// panic voice line.
    /// </summary>
    void StopBurning()
    {
        if (burning)
        {
            PlayAnimation("Idle");
            state = State.Normal;
            burning = false;
            Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
        }


    }
    #endregion

    #region spooky
    public void ComeToObject(Transform obj)
    {
        Debug.Log("come to object");
        StartCoroutine(ComeTo(obj));
    }

    /// <summary>
    /// Runs only when the enemy is not busy. The enemy stays Distracted for 4 seconds, then walks
    /// to the object. The destination is refreshed every frame, so a moving object is followed. On
    /// arrival it looks at the object for 2 seconds and then switches to Investigate.
    /// </summary>
    IEnumerator ComeTo(Transform obj)
    {
        if (!BusyStates())
        {
            SetState(State.Distracted);
            yield return new WaitForSeconds(4);
            SetState(State.Normal); // to get around the Distracted check in Seestate

            nav.SetDestination(obj.position);
            while (!AgentDone())
            {
                nav.SetDestination(obj.position);
                yield return null;
            }
            SetState(State.Distracted);
            LookAt(3, obj);
            yield return new WaitForSeconds(2);
            SetState(State.Normal);
            SetState(State.Investigate);
        }
    }
    #endregion
    #region anims & slip
    public void PlayAnimation(string name)
    {
        StartCoroutine(PlayAnim(name));
    }

    /// <summary>
    /// Stops sitting and any override animation before crossfading to the named animation over 0.5
    /// seconds. While sitting, Hurry is held at 1, and it goes back to 0 after the crossfade. While
    /// overrideanim is set, breakAnim is raised again every frame. If the animator disappears, the
    /// coroutine exits without playing anything.
    /// </summary>
    IEnumerator PlayAnim(string name)
    {
        if (!animatr)
        {
            yield break;
        }
        breakSit = true;
        breakAnim = true;
        while (animatr && state == State.Sitting)
        {
            animatr.SetFloat("Hurry", 1);
            yield return null;
        }

        while (animatr && overrideanim)
        {
            Debug.Log("Waiting for breakanim");
            breakAnim = true;
            yield return null;
        }

        if (animatr)
        {

            animatr.CrossFade(name, 0.5f);
            animatr.SetFloat("Hurry", 0);
        }
    }

    public void OutsideAnim(string name)
    {
        PlayAnimation(name);
    }

    public void OutsideAnim(int anim, bool ragdoll)
    {
        StartCoroutine(OutsideAnimSeq(anim, ragdoll)); // 1: falling 2: sitting
    }

    /// <summary>
    /// OutsideAnim is held for 0.25 seconds and then reset to 0, so it works as a one-shot trigger.
    /// Ragdoll is enabled only after the base state is at least halfway through and no transition
    /// is running.
    /// </summary>
    IEnumerator OutsideAnimSeq(int anim, bool rag)
    {
        animatr.SetInteger("OutsideAnim", anim);
        yield return new WaitForSeconds(0.25f);
        if (!animatr)
        {

            yield break;
        }
        animatr.SetInteger("OutsideAnim", 0);
        while (animatr && (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f || animatr.IsInTransition(0)))
        {
            if (!animatr)
            {

                yield break;
            }
            yield return null;
        }
        if (!animatr)
        {

            yield break;
        }
        if (rag)
        {
            ragdoll.EnableRagdoll();
        }
    }
    /// <summary>
    /// The speed that counts as slipping depends on the agent: when MovementSpeed is below
    /// nav.speed, horizontal velocity must be above 3.6; otherwise above 1.3. For example, a
    /// velocity of (1,0,1) has a magnitude of about 1.41, so it slips only in the second case. A
    /// later call during a slip resets slipTimer, which keeps the slide going.
    /// </summary>
    void Slip()
    {
        if (animatr && animatr.enabled && !raggydo && nav && nav.nav && nav.nav.enabled)
        {
            float vel = Extend.xz(nav.nav.velocity).magnitude;
            bool val;
            if (nav.MovementSpeed < nav.speed)
            {
                val = vel > 3.6f;
            }
            else
            {
                val = vel > 1.3f;
            }
            if (val)
            {
                if (!isSlipping)
                {
                    // When the body is mind controlled, nav.Continue runs before the slip starts.
                    if (state == State.Mindcontrol)
                        nav.Continue();

                    isSlipping = true;
                    slipTimer = 0;
                    StartCoroutine(Slippery());
                }
                else
                {
                    slipTimer = 0;
                }
            }
        }
    }
    /// <summary>
    /// There are four ways the slide can end. Facing into an obstacle ragdolls the enemy at a speed
    /// scaled by the impact angle. Stalling after 0.2 seconds ragdolls it forward at speed 2. No
    /// floor ahead, or a floor more than 3 units down, makes it fall. Otherwise, after 0.3 seconds
    /// with no new slip, it plays SlipEnd and returns to Normal. Every path clears isSlipping.
    /// </summary>
    IEnumerator Slippery()
    {
        if (!animatr || raggydo)
        {
            isSlipping = false;
            yield break;
        }
        // The walk target is saved so the exits that keep walking can restore it.
        Vector3 oldDest = nav.nav.destination;
        SetState(State.Distracted);
        animatr.CrossFade("Slip", 0.2f);
        animatr.SetBool("Loop", true);
        int mask = 1 << LayerMask.NameToLayer("EnemyBase") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Walls") | 1 << LayerMask.NameToLayer("Door");
        RaycastHit hit = new RaycastHit();
        Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender), false);
        bool falltodeath = false;
        Vector3 lastFrameP = Vector3.zero;
        while (slipTimer < 0.3f && isSlipping && !falltodeath && !raggydo)
        {
            lastFrameP = transform.position;
            yield return null;
            if (!animatr)
            {
                isSlipping = false;
                yield break;
            }
            slipTimer += Time.deltaTime;
            Ray newray = new Ray(transform.collider.bounds.center + transform.forward * 0.7f, Vector3.down);
            // The forward cast starts 0.3 units behind the collider centre. Its horizontal origin
            // is snapped to the nearest NavMesh point within 3 units, and its height is kept.
            Ray ray = new Ray(transform.collider.bounds.center - transform.forward * 0.3f, transform.forward);
            NavMeshHit nhit;
            if (NavMesh.SamplePosition(transform.collider.bounds.center - transform.forward * 0.3f, out nhit, 3, -1))
            {

                ray.origin = new Vector3(nhit.position.x, ray.origin.y, nhit.position.z);
            }

            if (Physics.SphereCast(ray, .2f, out hit, 1f, mask))
            {
                Debug.DrawRay(ray.origin, ray.direction * 1.1f, Color.red, 0.35f);
                float dot = Vector3.Dot(hit.normal, transform.forward);
                // A hit is ignored unless the surface faces the enemy, meaning the dot product is
                // -0.4 or lower (within about 66° of head-on), and root motion moved at least
                // 0.015 this frame. An ignored hit also skips an extra frame.
                if (dot > -0.4f || animatr.deltaPosition.magnitude < 0.015f)
                {
                    yield return null;
                    continue;
                }
                animatr.SetBool("Loop", false);
                // Impact speed is the per-frame root motion divided by deltaTime, then scaled by
                // 2|dot|. For example, 0.05 units in 0.02 seconds is 2.5 units per second, and a
                // head-on dot of -1 doubles it to 5.
                float vel = animatr.deltaPosition.magnitude / Time.deltaTime * (Mathf.Abs(dot) * 2);
                nav.SetDestination(oldDest);
                GoRagdoll(transform.forward * vel);
                isSlipping = false;
                yield break;
            }
            // After 0.2 seconds, moving slower than 0.25 units per second counts as stopped.
            if(slipTimer > 0.2f && 0.25f > Vector3.Distance(lastFrameP, transform.position) / Time.deltaTime)
            {
                    animatr.SetBool("Loop", false);
                    nav.SetDestination(oldDest);
                    GoRagdoll(transform.forward * 2);
                    isSlipping = false;
                    yield break;
            }
            // This cast looks down from 0.7 units ahead of the collider centre and hits only the
            // Floors layer.
            if (Physics.SphereCast(newray, 0.15f, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Floors")))
            {
                Debug.DrawRay(newray.origin, newray.direction * hit.distance, Color.yellow, 1f);
                if (hit.distance > 3f)
                {

                    VoiceLine vl = Audio.Get.GetVoice(GenericVoiceType.Hit, gender);
                    if (vl != null)
                    {
                        Speak(vl, false);
                    }
                    ComeToMe();
                    falltodeath = true;
                }
            }
            else
            {

                VoiceLine vl = Audio.Get.GetVoice(GenericVoiceType.Hit, gender);
                if (vl != null)
                {
                    Speak(vl, false);
                }
                ComeToMe();
                falltodeath = true;
            }

        }
        if (falltodeath)
        {
            // For a fall, the ragdoll is pushed at speed 4 along the root-motion direction and
            // left for 2 seconds before ragdolled is cleared.
            float lerp = Time.time + 2;
            nav.SetDestination(oldDest);
            nav.Stop();
            Vector3 deathpos = transform.position + transform.forward;
            nav.nav.enabled = false;

            ragdoll.EnableRagdoll();
            ragdoll.SetVelocity(animatr.deltaPosition.normalized * 4);

            while (Time.time < lerp)
            {
                yield return null;
            }
            ragdoll.ragdolled = false;
            isSlipping = false;
            yield break;
        }
        if (!animatr)
        {
            isSlipping = false;
            yield break;
        }
        // This is the normal ending: the looping slip sound and animation stop, a wondering line
        // plays, and SlipEnd fades in.
        SpeakSource.Stop();
        animatr.SetBool("Loop", false);
        if (voicepack) Speak(voicepack.Wondering, false, false);
        Debug.Log("FadeOut");
        animatr.CrossFade("SlipEnd", 0.2f);

        yield return new WaitForSeconds(0.1f);
        if (!animatr)
        {
            isSlipping = false;
            yield break;
        }
        isSlipping = false;
        SpeakSource.Stop();
        SpeakSource.loop = false;
        yield return new WaitForSeconds(0.1f);
        if (!animatr)
        {
            isSlipping = false;
            yield break;
        }
        SetState(State.Normal);
        nav.SetDestination(oldDest);
    }
    /// <summary>
    /// Shows the heat vision mesh and keeps it updating offscreen only while the player has heat
    /// vision on; otherwise it hides the mesh and turns offscreen updating off.
    /// </summary>
    void HeatVision()
    {
        if (Player.Get && Player.Get.heatVision)
        {
            if (heatVisionMesh)
            {
                heatVisionMesh.SetActive(true);
                heatVisionMesh.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;
            }
        }
        else if (heatVisionMesh)
        {
            heatVisionMesh.SetActive(false);
            heatVisionMesh.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = false;
        }
    }

    /// <summary>
    /// The skill level is passed on as a number of seconds.
    /// </summary>
    public void Paralyze(float skillLevel)
    {
        Debug.Log("Paralyze started");
        StartCoroutine(ParalyzeRoutine(skillLevel));
    }

    /// <summary>
    /// Freezes the animator at speed 0 for the given seconds of scaled time, then sets it back to
    /// 1.
    /// </summary>
    IEnumerator ParalyzeRoutine(float seconds)
    {
        animatr.speed = 0;
        SpeakSource.Stop();
        Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
        float timer = 0;
        while (seconds > 0)
        {
            seconds -= Time.deltaTime;
            timer += Time.deltaTime;
            if (timer > 1)
            {

                timer = 0;
            }
            yield return null;
        }
        animatr.speed = 1;
    }

    /// <summary>
    /// A death detector is spawned only when par sits under a different root than this enemy; its
    /// DetectableObject is pointed at par.
    /// </summary>
    void InstantiateSkull(Transform par)
    {
        if (par.root != transform.root)
        {
            // create a death spectator
            Transform t = Instantiate(MainGame.Get.DeathDetector, par.position, Quaternion.identity) as Transform;
            if (t.GetComponent<DetectableObject>())
            {
                t.GetComponent<DetectableObject>().target = par;
            }
        }
    }

    /// <summary>
    /// Converts the bone to its world position and passes that position to the position-based Slice
    /// overload.
    /// </summary>
    public void Slice(HumanBodyBones bodypart)
    {
        Slice(animatr.GetBoneTransform(bodypart).position);
    }
    #endregion
}
