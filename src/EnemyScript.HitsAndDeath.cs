/*
 * Drives an enemy's scripted override animations, physical bumps, hit and danger reactions,
 * non-lethal knockdowns and death. Both AnimSeq coroutines swap in a temporary
 * AnimatorOverrideController built from the current one and restore the saved controller
 * afterwards; the shared breakAnim flag lets Die and other interruptions end them early, while
 * overrideanim marks that an override is playing. GoRagdoll hands off to RaggyRoutine, which
 * throws the body, waits for it to settle and then calls ResetRaggy to restore the disabled
 * components. Die runs once, guarded by isDead: it releases inventory and player links, strips
 * colliders and navigation, turns the hips into a draggable Item and finally destroys this
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Plays a waypoint action's clip. It first blends the enemy onto trans, then holds it there
    /// for the action's duration. During the blend, timer grows by twice deltaTime, so it reaches 1
    /// after about half a second at any frame rate. Example: with loop false and a 2.4 s clip, the
    /// enemy is held for about 2.4 s. With loop true and val02 &lt;= 0, timer stays at 0, so the
    /// pose is held until breakAnim is set.
    /// </summary>
    IEnumerator AnimSeq(WaypointAction action, Transform trans)
    {
        // Exits before touching navigation or the action when there is no animator.
        if (!animatr)
        { yield break; }

        // Cancels any pending MatchTarget, so the manual lerp below is the only thing positioning
        // the enemy.
        animatr.InterruptMatchTarget();
        if (nav) { nav.Stop(); }
        // Clears breakAnim, which may still be set from an earlier interruption and would
        // otherwise end this sequence at once.
        breakAnim = false;
        overrideanim = true;
        action.ActionDone = false;
        bool loop = action.boolVal1;
        // boolVal3 decides whether the target's height is used; when it is false, the enemy keeps
        // its current y.
        bool height = action.boolVal3;
        AnimationClipOverride clipOverrides = new AnimationClipOverride();
        clipOverrides.overrideWith = action.animation;
        clipOverrides.clipNamed = action.name;

        // The temporary controller copies the current one and replaces only the clip slot whose
        // name matches the action's name.
        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.name = "Tmp Controller";
        overrideController.runtimeAnimatorController = animatr.runtimeAnimatorController;
        overrideController[clipOverrides.clipNamed] = clipOverrides.overrideWith;

        // Kept so it can be put back when the sequence ends.
        RuntimeAnimatorController originalController = animatr.runtimeAnimatorController;
        animatr.runtimeAnimatorController = overrideController;
        animatr.CrossFade("OverrideState", 0.1f);
        animatr.SetBool("Loop", loop);
        float timer = 0;

        Vector3 transpos = trans.position;
        if (!height)
        {
            transpos.y = transform.position.y;
        }
        
        while (timer < 1 && !breakAnim)
        {
            timer += (Time.deltaTime * 2);
            transform.rotation= Quaternion.Lerp(transform.rotation, trans.rotation, timer);
            transform.position = Vector3.Lerp(transform.position, transpos, timer);
            // Death, burning or electrocution interrupts the blend on the next loop check.
            if (state == State.Dead || burning || electrified)
            {
                breakAnim = true;
            }
            yield return null;
        }
        transform.rotation = trans.rotation;
        transform.position = transpos;
        timer = 0f;

        // This chooses the hold time. A looping action with a positive val02 lasts val02 seconds.
        // A non-looping action lasts its clip's length. Otherwise timer stays 0.
        if (action!=null && action.val02 > 0 && loop)
        {
            timer = action.val02;
        }
        else if (!loop && clipOverrides.overrideWith)
        {
            timer = clipOverrides.overrideWith.length;
        }

        // The capsule collider is off while the enemy is pinned to the target, and it is
        // re-enabled right after the loop.
        GetComponent<CapsuleCollider>().enabled = false;
        // The loop ends once timer drops below zero, or when the animator or clip is gone, or when
        // breakAnim is set.
        while (animatr && clipOverrides.overrideWith && timer >= 0 && !breakAnim)
        {
            
            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            transform.rotation = trans.rotation;
            transform.position = transpos;
            if (state == State.Dead || burning || electrified)
            {
                breakAnim = true;
            }
            yield return null;
        }
        GetComponent<CapsuleCollider>().enabled = true;
        if (nav)
            nav.Continue();

        nav.Turning = false;
        // The loop flag is cleared and the saved controller restored only when state is not the
        // enum's zero value.
        if (state != 0 && animatr)
        {
            animatr.SetBool("Loop", false);
            animatr.runtimeAnimatorController = originalController;
        }

        // The action is reported done only after this one-second pause following the restore.
        yield return new WaitForSeconds(1f);

        action.ActionDone = true;
        overrideanim = false;
        // Reapplies the Gender and SitChoose animator parameters after the controller swap.
        animatr.SetInteger("Gender", (int)gender);
        animatr.SetFloat("SitChoose", SelectSitSequence);
    }

    /// <summary>
    /// Starts the clip-based AnimSeq only when BusyStates() reports false, unless ignorestate
    /// forces it.
    /// </summary>
    public void Anim(AnimationClip Anim, bool ignorestate = false)
    {
        if (!BusyStates() || ignorestate)
        {
            StartCoroutine(AnimSeq(Anim));
        }
        else
        {
            Debug.Log("Failed to run animation because of busystate");
        }

    }

    /// <summary>
    /// A one-off variant of the sequence. It uses the fixed slot "OverrideAnim", a 0.5 s crossfade
    /// and no looping, and `controller` is disabled for the clip's duration.
    /// </summary>
    IEnumerator AnimSeq(AnimationClip Anim)
    {
        if(!animatr)
        { yield break; }

        nav.Stop();
        breakAnim = false;
        overrideanim = true;
        bool loop = false;
        AnimationClipOverride clipOverrides = new AnimationClipOverride();
        clipOverrides.overrideWith = Anim;
        clipOverrides.clipNamed = "OverrideAnim";

        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.name = "Tmp Controller";
        overrideController.runtimeAnimatorController = animatr.runtimeAnimatorController;
        overrideController[clipOverrides.clipNamed] = clipOverrides.overrideWith;

        RuntimeAnimatorController originalController = animatr.runtimeAnimatorController;
        animatr.runtimeAnimatorController = overrideController;
        animatr.CrossFade("OverrideState", 0.5f);
        animatr.SetBool("Loop", loop);
        float timer = 0;
        controller.enabled = false;

        // loop is always false here, so the wait ends after the clip's length of accumulated frame
        // time or on breakAnim. Example: a 1.5 s clip runs about 90 frames at 60 fps.
        while (animatr && (timer < clipOverrides.overrideWith.length || loop) && !breakAnim)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        controller.enabled = true;
        
        clipOverrides = null;
        // The animator can be destroyed during the wait, as DieRagdollWithBoneForce does, so the
        // rest is skipped in that case.
        if (!animatr)
        { yield break; }

        nav.Continue();

        if (state != 0)
        {
            animatr.SetBool("Loop", false);
            animatr.runtimeAnimatorController = originalController;
        }
        overrideanim = false;
    }

    /// <summary>
    /// Reacts to the CharacterController bumping into things. Doors are opened or closed relative
    /// to this transform. Other non-kinematic rigidbodies get a horizontal velocity of twice the
    /// move direction. Example: a move direction of (0.5, 0.3, 0) gives the body a velocity of (1,
    /// 0, 0).
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider.transform.GetComponent<Item>() && hit.collider.transform.GetComponent<Item>().type == Item.ItemType.Door)
        {
            hit.collider.transform.GetComponent<Item>().OpenClose(transform);
            
        }
        else
        {
            if (!hit.collider)
                return;

            Rigidbody body = hit.collider.attachedRigidbody;

            // no rigidbody
            if (body == null || body.isKinematic)
                return;

            // Calculate push direction from move direction,
            // we only push objects to the sides never up and down
            Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

            // Apply the push
            body.velocity = pushDir * 2f;
        }
    }

    /// <summary>
    /// Briefly weights animator layer 1 in and out. The weight rises at 5 per second, reaching 1 in
    /// about 0.2 s, then falls at 1 per second over about 1 s. grabAnim stops OnCollisionEnter from
    /// starting overlapping copies.
    /// </summary>
    IEnumerator GrabAnim()
    {
        grabAnim = true;
        float layer = 0f;
        while (layer < 1)
        {
            layer += Time.deltaTime*5f;
            if (animatr)
            {
                animatr.SetLayerWeight(1, layer);
            }
            yield return null;
        }
        while (layer > 0)
        {
            layer -= Time.deltaTime;
            if (animatr)
            {
                animatr.SetLayerWeight(1, layer);
            }
            yield return null;
        }
        // Pins the weight at exactly zero, since the last decrement can leave it slightly below
        // zero.
        animatr.SetLayerWeight(1, 0);
        grabAnim = false;
    }

    /// <summary>
    /// Handles physical collisions. Doors are opened and trigger the grab layer. Items of type
    /// Nothing hitting at a relative speed above 2 only log and return. Slower Nothing items and
    /// every other case fall through to the push. Example: a relative velocity of (3, 1, -1) sets
    /// the body's velocity to (6, 0, -2).
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        Item item = other.collider.transform.GetComponent<Item>();
        if (item)
        {
            if (item.type == Item.ItemType.Door)
            {
                other.collider.transform.GetComponent<Item>().OpenClose(transform);
                if (!grabAnim)
                {
                    StartCoroutine(GrabAnim());
                }
                return;
            }
            else if (item.type == Item.ItemType.Nothing)
            {
                if (other.relativeVelocity.magnitude > 2)
                {
                    Debug.Log("Ouch!");
                    return;
                }
            }
        }

        Rigidbody body = other.collider.attachedRigidbody;

        // no rigidbody
        if (body == null || body.isKinematic)
            return;

        // Calculate push direction from move direction,
        // we only push objects to the sides never up and down
        Vector3 pushDir = new Vector3(other.relativeVelocity.x, 0, other.relativeVelocity.z);

        // Apply the push
        body.velocity = pushDir * 2f;
    }

    /// <summary>
    /// The isDead guard makes repeat calls do nothing, which matters because several ragdoll paths
    /// each call Die.
    /// </summary>
    public void Die()
    {
        if (!isDead)
        {
            Achievements.Get.SetAchievement("ACH_KILLONE");
            isDead = true;
            breakAnim = true;
            GetComponent<AudioSource>().Stop();
            SpeakSource.Stop();
            // Read before EmptyHands and OpenInventory run, so it reflects the hand at the moment
            // of death. The result is null unless exting is set. Otherwise it is the right hand's
            // first child, or, if the hand is empty, lastUsedItem's transform, or null.
            Transform heldExt = !exting ? null : rightHand.childCount > 0 ? rightHand.GetChild(0) : lastUsedItem ? lastUsedItem.transform : null;
            EmptyHands();
            OpenInventory();
            if (pieTimer)
            { GameObject.Destroy(pieTimer); }

            // Mind control over this enemy is released and the player's links to it are cleared.
            if (Player.Get.mindControlled == this)
            {
                MindControl(false, true);
                Player.Get.mindControlled = null;
                Player.Get.MindContrlling = false;
            }

            // Releases the player from this enemy. It removes the FixedJoint on the parent of the
            // player's right-hand bone, turns off the player's ragdoll, sets mLook and re-enables
            // the HUD.
            if (Player.Get && Player.Get.busterKeaton == this)
            {
                Player.Get.busterKeaton = null;
                Player.Get.Busted = false;
                Transform spin = Player.Get.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).parent;
                FixedJoint fix = spin.GetComponent<FixedJoint>();
                if (fix)
                {
                    Destroy(fix);
                }
                Player.Get.SetRagdoll(false);
                Player.Get.mLook = true;
                HUD.Get.HudEnabled = true;
            }
            // Body rigidbodies on the "Enemy" layer are moved to the "Ragdoll" layer.
            foreach (Rigidbody rig in bodies)
            {
                if (rig.gameObject.layer == LayerMask.NameToLayer("Enemy"))
                {
                    rig.gameObject.layer = LayerMask.NameToLayer("Ragdoll");
                }
            }

            // An extinguisher held or being fetched gets its colliders back and is registered again,
            // so it can be picked up.
            if (heldExt)
            {
                Collider[] coll = heldExt.GetComponents<Collider>();
                foreach (Collider c in coll)
                {
                    c.enabled = true;
                }
                MainGame.Get.Extinguishers.Add(heldExt.gameObject);
            }

            // Every collider on the root object is destroyed, and each destruction completes at
            // the end of the frame.
            Collider[] collidders = gameObject.GetComponents<Collider>();
            foreach (Collider col in collidders)
            {
                Destroy(col);
            }

            
            Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
            EndAllRoutines();
            Destroy(hips.GetComponent<DrawFieldOfView>());
            if (billboard)
            {
                Destroy(billboard.gameObject);
            }
            
            Debug.Log("Die and murder");
            if (nav.nav)
            {
                nav.nav.enabled = false;
            }
            if (nav)
            {
                nav.enabled = false;
            }
            Player.Get.Murder(head.position);
            Player.Get.SlowMotion();
            CamEffects.Get.RedScreen(1);
            SetState(State.Dead);
            if (minimapMark)//This sphere indicates mini-map location, will destroy it so player can not accidentally make new mission on dead body
            {
                Destroy(minimapMark.gameObject);
            }
            // The DeathDetector instance is parented to the head, so it follows the corpse.
            Transform det = Instantiate(MainGame.Get.DeathDetector, head.position, Quaternion.identity) as Transform;
            det.transform.parent = head;
            // The hips become the draggable body handle.
            DraggableBody(hips);
            MainGame.Get.Supernatural(transform.position, 5f, false);
            MainGame.Get.EnemyDeath(this, 7.5f);
            // A mission index of -1 or below means none is tied to this enemy.
            if (MissionComplete > -1 || subMissionComplete > -1)
            {
                MissionLog.Get.MissionDone(MissionComplete, subMissionComplete, false);
            }
            // DontRequireReceiver lets this message go unanswered without an error.
            MainGame.Get.transform.SendMessage("LogDeath", SendMessageOptions.DontRequireReceiver);
            if (enableOnDeath != null)
                enableOnDeath.SetActive(true);

            Destroy(GetComponent<EnemyMovement>());

            if (GetComponent<CharacterController>())
            {
                Destroy(GetComponent<CharacterController>());
            }
            rigidbody.isKinematic = true;
            GetComponent<CapsuleCollider>().enabled = false;
            PlayerObstacle.SetActive(false);
            // Removes this component at the end of the frame, after which its coroutines no longer
            // run.
            Destroy(this);
        }
    }

    /// <summary>
    /// Turns the ragdoll on without a force before running the death logic.
    /// </summary>
    public void DieRagdoll()
    {
        Debug.Log("DieRagdoll Without force");
        ragdoll.EnableRagdoll();
        Die();
    }

    public void DieRagdoll(Vector3 force)
    {

        Debug.Log("DieRagdoll With force");
        ragdoll.EnableRagdoll(force);
        Die();
    }

    /// <summary>
    /// When the ragdoll is already active, it only sets the velocity on the given bone instead of
    /// enabling it again.
    /// </summary>
    public void DieRagdoll(Rigidbody forceBone, Vector3 force)
    {

        Debug.Log("DieRagdoll With force");
        if (!ragdoll.ragdolled)//ragdolled
        {
            ragdoll.EnableRagdoll(force, forceBone.gameObject);
        }
        else
        {
            ragdoll.SetVelocity(force, forceBone.transform);
        }

        Die();
    }

    /// <summary>
    /// A non-lethal knockdown. It is ignored while a knockdown is already running or when the enemy
    /// is dead, burning or electrified.
    /// </summary>
    public void GoRagdoll(Vector3 force)
    {
        if (!raggydo && state != State.Dead && !burning && !electrified)
        {
            raggydo = true;
            SetState(State.Incapacitated);
            StartCoroutine(RaggyRoutine(force));
        }
    }

    /// <summary>
    /// Disables the animator, navigation and collider. It then drops any rigidbody-carrying items
    /// from both hands, re-registering extinguishers, and throws every child rigidbody except the
    /// root. Once the hips settle, it restores the enemy and resumes its path.
    /// </summary>
    IEnumerator RaggyRoutine(Vector3 force)
    {
        // Clears raggydo when bailing out, otherwise GoRagdoll would refuse every later knockdown.
        if(!animatr || state == State.Dead || burning || electrified)
        {
            raggydo = false;
            yield break;
        }
        animatr.enabled = false;
        nav.enabled = false;
        nav.nav.enabled = false;
        transform.collider.enabled = false;

		if (leftHand.childCount > 0)
		{
			for (int i = 0; i < leftHand.childCount; i++) {
				if (leftHand.GetChild(i).rigidbody)
				{
					Transform t = leftHand.GetChild(i);
					t.parent = null;
					t.rigidbody.isKinematic = false;
					t.rigidbody.constraints = RigidbodyConstraints.None;
					t.rigidbody.WakeUp();
					
					Item itm = t.gameObject.GetComponent<Item>();
					if (itm && itm.CheckType(Item.PropertyType.Extinguisher))
					{
						itm.BeingPicked = false;
						MainGame.Get.Extinguishers.Add(itm.gameObject);
					}
				}
			}
		}
		if (rightHand.childCount > 0)
		{
			for (int i = 0; i < rightHand.childCount; i++) {
				if (rightHand.GetChild(i).rigidbody)
				{
					Transform t = rightHand.GetChild(i);
					t.parent = null;

					t.rigidbody.isKinematic = false;
					t.rigidbody.constraints = RigidbodyConstraints.None;
					t.rigidbody.WakeUp();
					
					Item itm = t.gameObject.GetComponent<Item>();
					if (itm && itm.CheckType(Item.PropertyType.Extinguisher))
					{
						itm.BeingPicked = false;
						MainGame.Get.Extinguishers.Add(itm.gameObject);
					}
				}
			}
		}

        Rigidbody root = animatr.GetBoneTransform(HumanBodyBones.Hips).rigidbody;
        Transform spine = animatr.GetBoneTransform(HumanBodyBones.Spine);
        Rigidbody[] rigids = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in rigids)
        {
            if (r.transform == transform)
            { continue; }
            r.isKinematic = false;
            // VelocityChange applies the force as an instant speed change that ignores mass, so
            // every bone gets the same push.
            r.AddForce(force, ForceMode.VelocityChange);
        }
        yield return null;
        // Set after one frame, once the bones have received their push.
        ragdoll.ragdolled = true;

        // The hips must stay below 0.1 speed for 0.2 consecutive seconds, and any faster frame
        // resets the countdown. At 60 fps that takes about 12 settled frames in a row.
        float restDur = 0.2f;
        while (0 < restDur)
        {
            if (state == State.Dead || burning || electrified)
            {
                raggydo = false;
                yield break;
            }
            if(0.1f>root.rigidbody.velocity.magnitude)
            {
                restDur -= Time.deltaTime;
            }
            else
            {
                restDur = 0.2f;
            }
            yield return null;
        }
        // Returns without restoring components or state when burning or electrified.
        if(burning || electrified)
        {
            yield break;
        }
        ragdoll.ragdolled = false;
        while (ragdoll.ragdolled)
        {
            if (state == State.Dead || burning || electrified)
            {
                raggydo = false;
                yield break;
            }
            yield return null;
        }

        yield return new WaitForSeconds(1);
        
        // ResetRaggy runs before SetState(Normal), so the animator and navigation are enabled
        // again before the state changes.
        ResetRaggy();
        SetState(State.Normal);
        if(currentWaypoint)
        {
            nav.SetDestination(currentWaypoint.transform);
        }
        nav.Continue();
    }

    /// <summary>
    /// Undoes RaggyRoutine's disabling, null-checking each component, and clears raggydo so a new
    /// knockdown can start.
    /// </summary>
    void ResetRaggy()
    {
        raggydo = false;
        if (animatr)
        {
            animatr.enabled = true;
        }
        if (transform.collider)
        {
            transform.collider.enabled = true;
        }
        if (nav)
        {
            nav.enabled = true;
            if (nav.nav)
            {
                nav.nav.enabled = true;
            }
        }
    }

    /// <summary>
    /// Throws every stored item out of the body. Each one is activated, made physical, and placed 2
    /// units above the enemy with x and z offsets of at most 1/6 unit. All its rigidbodies get an
    /// upward speed of 2. Each item also gets a LootIcon, showing specialIcon when set and the
    /// normal icon otherwise.
    /// </summary>
    void OpenInventory()
    {
        foreach (Item it in Inventory)
        {
            it.gameObject.SetActive(true);
            it.WakeUpWithPhysics = true;
            it.rigidbody.isKinematic = false;
            it.rigidbody.constraints = RigidbodyConstraints.None;
            it.BeingPicked = false;
            Rigidbody[] rigids = it.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rigid in rigids)
            {
                rigid.isKinematic = false;
                rigid.constraints = RigidbodyConstraints.None;
                rigid.WakeUp();
                rigid.rigidbody.AddForce(Vector3.up * 2, ForceMode.VelocityChange);
            }
            it.transform.position = new Vector3(transform.position.x + Random.insideUnitCircle.x / 6, transform.position.y + 2, transform.position.z + Random.insideUnitCircle.y / 6);
            if (!it.GetComponent<LootIcon>())
            {
                it.gameObject.AddComponent<LootIcon>();
            }
            else
            {
                it.GetComponent<LootIcon>().enabled = true;
            }
            if (it.specialIcon)
            {
                it.GetComponent<LootIcon>().icon = it.specialIcon;
            }
            else
            {
                it.GetComponent<LootIcon>().icon = it.icon;
            }
        }
        // The list is cleared only after the loop, so the foreach never sees it change.
        Inventory.Clear();
        if (grabber.isFull())
        {
            grabber.Drop();
        }
    }

    /// <summary>
    /// Does nothing when the transform has no Item or the item is not in Inventory.
    /// </summary>
    public void RemoveItem(Transform item)
    {
        Item it = item.GetComponent<Item>();
        if (it && Inventory.Contains(it))
        {
            Inventory.Remove(it);
        }
    }

    /// <summary>
    /// Ignored while busy, burning, electrified or in the state enum's zero value. Otherwise it
    /// stops any running waypoint action before the distance check.
    /// </summary>
    public void Hit(Transform hitItem)
    {
        if(BusyStates() || burning || electrified || state == 0)
        {
            return;
        }
        if (currentWaypoint)
        {
            currentWaypoint.actionRunning = false;
        }

        if (Vector3.Distance(transform.position, Player.Get.transform.position) > 5) //Hitting too far away raises no SUSPICION but notices to killer
        {
            return;
        }
        Vector3 roof = hitItem.position;
        // Only when isPlayer is set does the hit turn into detection, full suspicion and a
        // "SUSPICION!" marker.
        if (isPlayer)
        {

            LookAt(1f, Player.Get.transform.position);
            Detected(roof);
            SetSuspicionValue(1);
            Player.Get.isAction = true;
            MainGame.Get.WorldText("SUSPICION!", roof, 3f, 1f, Color.red);
            MainGame.Get.SpawnBillboard(Player.Get.Head.position);
        }
        Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
        StartCoroutine(HitAnim(hitItem, true));
    }


    /// <summary>
    /// Makes the enemy stop, face the threat at t and play the hit reaction, then resume navigation
    /// after 3 s.
    /// </summary>
    IEnumerator DangerReaction(Transform t, bool seesObject, bool seesPlayer)
    {
        nav.Stop();
        LookAt(3, t);
        MainGame.Get.SpawnBillboard(t.position);
        StartCoroutine(HitAnim(t, false));
        transform.LookAt(Extend.xz(t.position));
        //Avoid zombies off-path
        LayerMask Enemy = 1 << LayerMask.NameToLayer("EnemyBase");
        Collider[] hitColls = Physics.OverlapSphere(t.position, 2.5f, Enemy);
        // The nav block around t is placed only when no EnemyBase collider lies within 2.5 units
        // of it.
        if (hitColls.Length == 0)
        {
            MainGame.Get.SetNavBlock(t, 3f, 5f);
        }
        // Seeing the object adds it to MyPanicList, raises panic and sets a 3-second distraction.
        if (seesObject)
        {
            SetState(State.Distracted);
            endDistract = 3f;
            LookAt(2, t);
            MainGame.Get.WorldText("DANGER!", t.position + Vector3.up, 3f, 1f, Color.red);
            Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender));
            Audio.Get.HudSound(Audio.Get.HudSnd_CinematicImpact);
            MyPanicList.Add(t.gameObject);
            SetPanicValue(1);
        }
        yield return new WaitForSeconds(3);
        nav.Continue();
    }

    /// <summary>
    /// Does nothing while the player mind-controls this enemy, or while it is busy, burning or
    /// electrified. A sitting enemy is told to break its sit instead of cross-fading into "Panic".
    /// </summary>
    IEnumerator HitAnim(Transform hitItem, bool panic=false)
    {
        
        if (Player.Get.mindControlled == this || BusyStates() || burning || electrified)//BusyStates() || burning || electrified, if callin the anim while action is running it will bug out
        {
            yield break;
        }
        Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender));
        LookAt(0.5f, hitItem.position);
        if (state == State.Sitting)
        {
            breakSit = true;
        }
        else
        {
            animatr.CrossFade("Panic", 0.2f);
        }

        yield return new WaitForSeconds(2);
        if (Player.Get.mindControlled == this || BusyStates() || burning || electrified)//BusyStates() || burning || electrified, if callin the anim while action is running it will bug out
        {
            yield break;
        }
    }
    /// <summary>
    /// Swings the player's selected item, which fails while any menu is open or mana is below 10 /
    /// MCAttack. Example: with MCAttack at 2, the check and the cost are both 5. Projectile weapons
    /// skip the swing, but their OnAttack properties still run.
    /// </summary>
    public void Attack()
    {
        if(MainGame.Get.MenuStack.Count >0)
        { return; }

        // The check requires the same 10 / MCAttack mana that a swing spends.
        if (Player.Get.Mana < (10) / PlayerSkills.Get.MCAttack)
        {
            Player.Get.SetScreenText("NOT ENOUGH MANA!");
            return;
        }
        if (!attacking)
        {
            Item weapons = Player.Get.SelectedItem.GetComponent<Item>();
            if (weapons.transform.GetComponent<ProjectileWeapon>())
            {

            }
            else
            {
                attacking = true;
                animatr.CrossFade("Swing", 0.5f);
                Player.Get.pSkills.UseMana((10) / PlayerSkills.Get.MCAttack);
                // StopAttacking is invoked by name, so renaming that method stops attacking from
                // ever resetting.
                Invoke("StopAttacking", 2);
            }


            foreach (ItemProperty ip in weapons.Properties)
            {

                if (ip.type == Item.PropertyType.OnAttack)
                {
                    MainGame.Get.ChooseAction(ip, weapons, transform);
                }
            }
        }
    }

    /// <summary>
    /// Disables the animator for `time` seconds, and UnFreeze is invoked by name to turn it back
    /// on.
    /// </summary>
    public void Freeze(float time)
    {
        animatr.enabled = false;
        Invoke("UnFreeze", time);
    }

    public void UnFreeze()
    {
        animatr.enabled = true;
    }

    /// <summary>
    /// Also re-enables the animator, which ends any Freeze that is still active.
    /// </summary>
    public void StopAttacking()
    {
        attacking = false;
        animatr.enabled = true;
    }
    //bone force
    IEnumerator DieRagdollWithBoneForce(Rigidbody bone, Vector3 force)
    {
        // ragdollEnabled makes this run once. The animator is destroyed rather than disabled, and
        // updateWhenOffscreen keeps the mesh bounds following the falling bones. Example: with
        // force (0, 0, 1), the bone ends up with velocity (0, 0, 20).
        if (!ragdollEnabled)
        {
            ragdollEnabled = true;
            if (Player.Get.mindControlled == this)
            {
                MindControl(false, true);
            }
            if (animatr)
            {
                Destroy(animatr);
            }
            if (nav.nav)
            {
                nav.nav.enabled = false;
            }
            if (nav)
            {
                nav.enabled = false;
            }
            GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;

            // The two 0.05 s pauses split the work into steps. Bones on the "Enemy" layer that are
            // not Items are made non-kinematic first. One pause later, they are woken up.
            yield return new WaitForSeconds(0.05f);
            LayerMask laye = LayerMask.NameToLayer("Enemy");
            foreach (Rigidbody bod in bodies)
            {
                if (!bod.GetComponent<Item>() && bod.gameObject.layer == laye)
                {
                    bod.isKinematic = false;
                    bod.collisionDetectionMode = CollisionDetectionMode.Discrete;
                }
            }
            yield return new WaitForSeconds(0.05f);
            foreach (Rigidbody bod in bodies)
            {
                if (!bod.GetComponent<Item>() && !bod.isKinematic)
                {
                    bod.WakeUp();
                }
            }

            if (bone)
            {
                bone.velocity = force * 20;
            }
            // Die's isDead guard keeps this from repeating work if the enemy is already dead.
            Die();
            yield return new WaitForSeconds(0.05f);
            Destroy(this);
        }
    }

    /// <summary>
    /// Turns a bone into a draggable corpse item. It is skipped when an Item is already present, so
    /// repeat calls add no duplicate components. The Drag property's result calls the local
    /// function "ToggleDrag".
    /// </summary>
    public void DraggableBody(Transform trans)
    {
        if (!trans.GetComponent<Item>())
        {
            Item item = trans.gameObject.AddComponent<Item>();
            if (trans.collider)
            {
                trans.collider.enabled = true;
            }
            item.itemName = "Dead body";
            item.description = "Dead body. Some reactions can be unpredictable to something like this";
            ItemProperty prop = new ItemProperty();
            prop.type = Item.PropertyType.Drag;
            prop.value02 = true;
            PropertyResult rslt = new PropertyResult();
            rslt.type = Item.ResultType.LocalFunction;
            rslt.function = "ToggleDrag";
            prop.Results.Add(rslt);
            item.AddProperty(prop);
            // The corpse can be dragged but never stored.
            item.DoNotLetInsideInventory = true;
            item.rigidbody.isKinematic = false;
            SoundEmit snd = trans.gameObject.AddComponent<SoundEmit>();
            // The clips are copied into a new list, so changes to this emitter's list leave the
            // shared defaults alone.
            snd.clips = new List<AudioClip>(Audio.Get.DefaultBodyhits);
            snd.loop = false;
            trans.gameObject.AddComponent<RagdollObject>();
            trans.gameObject.layer = LayerMask.NameToLayer("Enemy");
            // A 0.5-radius trigger sphere is added at the bone's centre.
            SphereCollider sph = trans.gameObject.gameObject.AddComponent<SphereCollider>();
            sph.isTrigger = true;
            sph.center = Vector3.zero;
            sph.radius = 0.5f;
        }
    }
}
