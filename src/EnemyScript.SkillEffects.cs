/*
 * Skill effects that maim, disable or kill an enemy: limb slicing, poison choke, cardiac arrest,
 * heatstroke, electrocution, blinding, push, pull, rage and a burning "pointed" death. Most entry
 * points set an AI state and start a coroutine. The coroutine pulses the Animator's "OutsideAnim"
 * integer (set a code, wait 0.1 s, reset to 0) and polls normalizedTime. It then ends in ragdoll
 * and Die, or restores lastState or Normal. The flags burning, electrified and pointeddeathgoing,
 * together with ragdoll.ragdolled, are shared between effects: set by one and checked by others
 * (Slice, Push, Pull, Electrified) to choose between dying at once and recovering.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class EnemyScript : MonoBehaviour {

	/// <summary>
	/// LimbHacker picks the bone nearest pos. Torso, upper-chest, pelvis and neck hits are handed
	/// to the bone-based Slice overload and return early. Other hits are severed here, then visual
	/// meshes and bones are reactivated in each severed piece, and one rigidbody per piece becomes
	/// draggable.
	/// </summary>
	public void Slice(Vector3 pos, bool zoom = false) {
		// A burning enemy is ragdoll-killed first, but the slice still goes on below.
		if (burning) { DieRagdoll(); }

		Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender));

		bool instantCorpse = false;
		if(state == State.Normal)
			MindControl(false, true);
		// A sitting enemy skips the animated reaction and goes straight to ragdoll at the end.
		if(state == State.Sitting)
			instantCorpse = true;
		List<GameObject> altObjs = new List<GameObject>();
		if (heatVisionMesh) { Destroy(heatVisionMesh.gameObject); }

		
		//Which body part was sliced
		Hackable hack = GetComponent<Hackable>();
		string boneName = null;
		float dist = 0.0f;
		LimbHacker.instance.determineSlice(hack, pos, ref boneName, ref dist);

		bool decapitate = false;
		bool spareHead = false;

		// This is an exact comparison, unlike the Contains checks below, so only the base spine
		// bone matches here.
		if (boneName == "Bip01 Spine") {  //center hit
			Slice ( HumanBodyBones.Spine );
			return;
		}

		if (boneName.Contains("Spine3")) {
			Debug.Log("SPINE 3 HIT CHANGING HIT");
			Slice ( HumanBodyBones.LeftShoulder );
			Slice ( HumanBodyBones.RightShoulder );
			Slice ( HumanBodyBones.Neck );
			return;
		}
		if (boneName.Contains("Pelvis")) {
			Debug.Log("PELVIS HIT CHANGING HIT");
			// Random.Range(0,10) on ints yields 0–9, so values 6–9 pick the right leg (40%) and
			// 0–5 the left (60%).
			bool limb =  Random.Range(0,10) > 5;
			if(limb) {
				Slice( HumanBodyBones.RightUpperLeg);
			}
			else {
				Slice(HumanBodyBones.LeftUpperLeg);
			}
			return;
		}
		if (boneName.Contains ("Neck")) {
			Slice( HumanBodyBones.Head);
			return;
		}

		// Any head or jaw bone spares the head collider. "Bip01 FrontHead" also forces an instant
		// corpse, and only "Bip01 Head" marks a full decapitation, which later moves the mesh
		// search one level higher.
		if (boneName.Contains ("Head") || boneName.Contains("Jaw") ) {
			Achievements.Get.SetStat( "ACH_DECAP", 1.0f, GetInstanceID() );
			if(boneName == "Bip01 FrontHead")
				instantCorpse = true;
			spareHead = true;
			if(boneName == "Bip01 Head")
				decapitate = true;
			Debug.Log ("Decapitate");
		}

		//Sever selected
		GameObject[] hitList = LimbHacker.instance.severByPoint(gameObject, pos, ref altObjs);

		//Create Particle effect for each removed part
		foreach (var rem in altObjs) {
			// Each severed piece gets a blood splash at its own pivot, since localPosition is
			// zeroed after parenting.
			Transform effect = Instantiate(MainGame.Get.BloodSplash, pos, Quaternion.identity) as Transform;
			effect.parent = rem.transform;
			effect.localPosition = Vector3.zero;
			rem.transform.gameObject.AddComponent<SkillComponent>();	
		}
		
		bool leftlimb = false;
		bool rightlimb = false;
		bool skullGored = false;

		// With fewer than two hit objects the method returns here, so no death, ragdoll or
		// animation change follows.
		if (hitList == null || hitList.Length < 2) {
			return;
		}
		// When the second hit object is this enemy's own root, the CharacterController is turned
		// off.
		if (hitList [1] == transform.root.gameObject) {
						leftlimb = true;
				}
		if (leftlimb) {
				GetComponent<CharacterController> ().enabled = false;
				}

		foreach (GameObject newCharacter in altObjs) {
			bool turnedToRagdoll = false;
			bool turnedToCorpse =false;
			// Pieces whose root is hitList[0] are handled as the torso side.
			if (newCharacter.transform.root.transform == hitList[0].transform) { //If the ragdoll affects the original, it belongs to the torso
				
				if(spareHead) {
					ParentBodypart(newCharacter).transform.GetComponent<CapsuleCollider>().enabled = true;
				}
				
				// skullGored makes the skull and bloody material appear once for all torso-side
				// pieces. rightlimb does the same on the extremity side.
				if(!skullGored) {
					skullGored = true;
					InstantiateSkull(newCharacter.transform);
					BloodyBody(newCharacter.transform.root.gameObject.GetComponent<SkinnedMeshRenderer>());
				}
                for (int i = 0; i < newCharacter.transform.childCount; i++)
                {
					Transform child = newCharacter.transform.GetChild(i);

					// A child with no collider but a SkinnedMeshRenderer is a visual mesh. It and
					// every bone it skins are reactivated so the cut piece renders.
					if (child.collider == null && child.GetComponent<SkinnedMeshRenderer>()) {
                        child.gameObject.SetActive(true);
                        child.GetComponent<SkinnedMeshRenderer>().enabled = true;
						foreach(Transform skelly in child.GetComponent<SkinnedMeshRenderer>().bones) {
							skelly.gameObject.SetActive(true);
						}
                    }
					// Only the first child with an enabled collider and a rigidbody, outside any
					// EnemyScript root, becomes draggable. The flag resets for each severed piece.
					if(!turnedToRagdoll && child.gameObject.collider && child.gameObject.collider.enabled && child.gameObject.rigidbody && !child.transform.root.GetComponent<EnemyScript>()) {
						turnedToRagdoll = true;
						DraggableBody(child.transform);
					}
					for (int k = 0; k < newCharacter.transform.GetChild(i).childCount; k++) {
						Transform grandChild = newCharacter.transform.GetChild(i).GetChild(k); 
						if (grandChild.collider == null && grandChild.GetComponent<SkinnedMeshRenderer>()) {
							grandChild.gameObject.SetActive(true);
							foreach(Transform skelly in grandChild.GetComponent<SkinnedMeshRenderer>().bones) {
								skelly.gameObject.SetActive(true);
							}
						}
						if(!turnedToRagdoll && grandChild.gameObject.collider && grandChild.gameObject.collider.enabled && grandChild.gameObject.rigidbody && !grandChild.transform.root.GetComponent<EnemyScript>()) {
							turnedToRagdoll = true;
							DraggableBody(grandChild.transform);
						}
					}
                }
			}
			else { //Otherwise it belongs to the extremity
				if(!rightlimb) {
					rightlimb = true;
					InstantiateSkull(newCharacter.transform);
					BloodyBody(newCharacter.transform.root.gameObject.GetComponent<SkinnedMeshRenderer>());
				}

				// The search starts from the nearest ancestor that carries a rigidbody. For a
				// decapitation it starts one level higher.
				Transform applicable = ParentBodypart(newCharacter).transform;
				if(decapitate)
					applicable = applicable.parent;
				for(int i = 0; i < applicable.transform.childCount; i++) {
					Transform child = applicable.transform.GetChild(i);
					if (child.collider == null && child.GetComponent<SkinnedMeshRenderer>()) {
						child.gameObject.SetActive(true);
						child.GetComponent<SkinnedMeshRenderer>().enabled = true;
						foreach(Transform skelly in child.GetComponent<SkinnedMeshRenderer>().bones) {
							skelly.gameObject.SetActive(true);
						}
					}
					if(!turnedToCorpse && child.gameObject.collider && child.gameObject.collider.enabled && child.gameObject.rigidbody && !child.transform.root.GetComponent<EnemyScript>()) {
						turnedToCorpse = true;
						DraggableBody(child.transform);
					}
					// This inner loop walks the children of the severed piece's parent. For a
					// decapitation their skinned meshes are hidden instead of shown, while their
					// bones are still activated.
					for (int k = 0; k < newCharacter.transform.parent.childCount; k++) {
						Transform grandChild = newCharacter.transform.parent.GetChild(k); 
						if (grandChild.collider == null && grandChild.GetComponent<SkinnedMeshRenderer>()) {
							if(decapitate) {
								grandChild.gameObject.SetActive(false);
							}
							else {
								grandChild.gameObject.SetActive(true);
							}
							foreach(Transform skelly in grandChild.GetComponent<SkinnedMeshRenderer>().bones) {
								skelly.gameObject.SetActive(true);
							}
						}
						if(!turnedToCorpse && grandChild.gameObject.collider && grandChild.gameObject.collider.enabled && grandChild.gameObject.rigidbody && !grandChild.transform.root.GetComponent<EnemyScript>()) {
							turnedToCorpse = true;
							DraggableBody(grandChild.transform);
						}
					}
				}
			}
		}

		if (zoom) {
			// Zoom targets the first severed piece.
			Camera.main.transform.parent.GetComponent<MouseLook>().Zoom(altObjs[0].transform, 5.0f);
		}
		// Bounds keep updating while the sliced body moves out of view.
		transform.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;
		
		
		// The outcome is chosen in order. An instant corpse ragdolls. An already ragdolled enemy
		// dies. A head hit, or a hit where leftlimb was set, with a live animator plays "Burn"
		// under animContrl. Anything else dies.
		if (instantCorpse) {
			ragdoll.EnableRagdoll();
		} else {
			
			if (ragdoll.ragdolled)
				Die();
			else if (spareHead && animatr && animatr.enabled) {
				ComeToMe();
				animatr.runtimeAnimatorController = animContrl;
				animatr.CrossFade("Burn", 0.2f);
			}
			else if (leftlimb && animatr && animatr.enabled) {
				ComeToMe ();
				animatr.runtimeAnimatorController = animContrl;
				animatr.CrossFade ("Burn", 0.2f );
			} else
				Die ();
		}
	}
	
	/// <summary>
	/// Walks up the hierarchy recursively until a parent has a rigidbody. If no ancestor has one,
	/// the parent eventually becomes null and a NullReferenceException is thrown.
	/// </summary>
	private GameObject ParentBodypart(GameObject bone) {
		if (bone.transform.parent.rigidbody != null) {
			return bone.transform.parent.gameObject;
		}
		else {
			return ParentBodypart(bone.transform.parent.gameObject);
		}
	}
	
	/// <summary>
	/// Sets burning, so a later Slice ragdolls the enemy and Push or Pull calls Die.
	/// </summary>
	public void ChokePoison() {
		Achievements.Get.SetAchievement( "ACH_POISON" );
		mouthOpen = 1.0f;
		SetBillboard(BillboardEnum.Hostile);
		Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender));
		ComeToMe();
		Debug.Log ("CHOKE");
		// Invoke finds ChokeSound by name, so renaming that method silently drops the delayed
		// choke voice.
		this.Invoke("ChokeSound",3.5f);
		SetState(State.Incapacitated);
		burning = true;
		EmptyHands();
		nav.Stop();
		EmptyHands();
		OpenInventory();

		Ray backcheck = new Ray(transform.position, transform.forward);
		
		// Something within 1 unit along the enemy's forward ray selects "ChokeBack" instead of
		// "Choke".
		if (Physics.Raycast(backcheck,1.0f,MainGame.Get.EnemyRaycastMask)) {
			PlayAnimation("ChokeBack");
		}
		else {
			PlayAnimation("Choke");
		}
		MusicManager.Get.ChangeSong("b1s_murdermusic", false);
	}
	
	public void ChokeSound() {
		Speak(Audio.Get.GetVoice(GenericVoiceType.Choke, gender));
	}

	/// <summary>
	/// Plays the choke animation, then ragdolls and kills once the wait below ends.
	/// </summary>
	IEnumerator ChokePoisonSeq() {
		Debug.Log ("Okay he is dead.");
		PlayAnimation("Choke");
		// The wait holds while a transition is in progress and until 60% of the state has
		// played.
		while (animatr.IsInTransition(0) || (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.6f))
			yield return null;

		ragdoll.EnableRagdoll();
		Die();
	}
	public void CardiacArrest(float skillLevel) {
		// The Distracted state holds until the coroutine ends and restores lastState or kills.
		SetState(State.Distracted);
		nav.Stop();
		// roll is uniform in [skillLevel, 10), and a value below 6 means the enemy survives.
		// With skillLevel 3, survival is 3/7, about 43%. With skillLevel 6 or more it never is.
		float roll = Random.Range(skillLevel, 10);
		StartCoroutine( Cardiac(roll) );
	}

	/// <summary>
	/// Both outcomes play the same animation, pulsing OutsideAnim 2 for one 0.1 s step so the
	/// transition fires once. Only the branch taken after 80% of the state has played differs.
	/// </summary>
	IEnumerator Cardiac(float roll) {
		if (roll < 6) {
			Debug.Log("Did not die");
			animatr.SetInteger("OutsideAnim", 2);
			yield return new WaitForSeconds(0.1f);
			animatr.SetInteger("OutsideAnim", 0);
			while (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f)
				yield return null;
			Debug.Log("Cardiac arrest ended wthout incident.");
			SetState(lastState);
		}
		else {
			Debug.Log("Okay he is dead.");
			animatr.SetInteger("OutsideAnim", 2);
			yield return new WaitForSeconds(0.1f);
			animatr.SetInteger("OutsideAnim", 0);
			while (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f)
				yield return null;
			
			ragdoll.EnableRagdoll();
			Die();
		}
	}
	/// <summary>
	/// animatr is rechecked after each wait, since the enemy may be destroyed meanwhile and the
	/// coroutine must stop.
	/// </summary>
	private IEnumerator Electricity() {
		Debug.Log("Electricity death");
		if (!animatr)
				yield break;
		Achievements.Get.SetAchievement( "ACH_ELEC" );
		grabbing = false;
		animatr.SetBool("Grab", false);
		Speak(Audio.Get.GetVoice(GenericVoiceType.Electrify, gender));
		if (state != State.Incapacitated) {
			animatr.CrossFade ("Electrocute", 0.2f);
		}

		Transform elec = Instantiate(MainGame.Get.ElectrocuteEffect, transform.position, Quaternion.identity) as Transform;
		elec.transform.position = rightHand.transform.position;
		elec.transform.parent = rightHand.transform;
		
		yield return new WaitForSeconds(0.5f);

		if (!animatr)
				yield break;
		GameObject ElecMesh = Instantiate(heatVisionMesh) as GameObject;
		ElecMesh.SetActive(true);
		// Every one of the nine material slots on the heat-vision copy gets the electrocute
		// material.
		Material[] materials = new Material[9];
		for (int i = materials.Length-1; i >= 0; i--) {
			materials[i] = MainGame.Get.ElectrocuteMat;
		}
		ElecMesh.renderer.materials = materials;
		BurnedBody(MaterialType.ELECTRIFIED);
		
		// The wait ends early if the enemy becomes Incapacitated.
		while (state != State.Incapacitated && animatr && (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.75f))
			yield return null;

		if (!animatr)
				yield break;
		// The after-effect is placed at the hips, the flashing mesh removed, and the enemy killed
		// as a ragdoll.
		Transform effect = Instantiate(MainGame.Get.ElectricityAfterEffect, transform.position, animatr.GetBoneTransform(HumanBodyBones.Hips).rotation) as Transform;
		effect.transform.parent = animatr.GetBoneTransform(HumanBodyBones.Hips);
		effect.transform.localPosition = Vector3.zero;
		Destroy(ElecMesh);
		DieRagdoll();
	}

	public void PointedDeath() 
	{
		if (state == State.Normal)
			MindControl(false, true);
		// Clears the current waypoint's action flag so it is not left marked as running.
		if(currentWaypoint){
			currentWaypoint.actionRunning = false;
		}
		StartCoroutine(PointedDeathRoutine());
	}

	IEnumerator PointedDeathRoutine() {
		// This flag makes Push and Pull call Die.
		pointeddeathgoing = true;
		EmptyHands();
		// An enemy that is already ragdolled just dies, with no burn animation.
		if (ragdoll && ragdoll.ragdolled) {
			DieRagdoll();
			yield break;
		} 
		nav.Stop();
		if (state != State.Incapacitated) {
			PlayAnimation("Burn");
		}
		else {
			DieRagdoll();
		}
		

		yield return new WaitForSeconds(0.15f);

		// For up to 10 s, every 0.15 s, "Burn" is crossfaded back in if the animator drifted.
		// During a transition the target state is checked, so a transition already heading to
		// "Burn" is not restarted.
		float leaveAfter = Time.time + 10.0f;
		while (state != State.Dead && state != State.Incapacitated && animatr && leaveAfter > Time.time) {
			AnimatorStateInfo info = animatr.IsInTransition(0) ? animatr.GetNextAnimatorStateInfo(0) : animatr.GetCurrentAnimatorStateInfo(0);
			if (!info.IsName("Burn")) {
				animatr.CrossFade("Burn", 0.05f);
			}
			yield return new WaitForSeconds(0.15f);
		}
	}

	/// <summary>
	/// Besides the blood material, the body state is recorded in EnemyData when that component
	/// exists.
	/// </summary>
	public void BloodyBody( SkinnedMeshRenderer rend) {
		MainGame.Get.ChangeMaterials(rend, MainGame.Get.BloodyTexture, 0.15f);
		EnemyData data = gameObject.GetComponent<EnemyData>();
		if (data) {
			data.data.mat = MaterialType.BLOODIED;
		}
	}

	/// <summary>
	/// BLOODIED only records the type. Every other case clones heatVisionMesh under this enemy with
	/// a fresh copy of the matching material. Here, unlike BloodyBody, an EnemyData component is
	/// required.
	/// </summary>
	public void BurnedBody(MaterialType type) {
		switch (type) {
			case MaterialType.BLOODIED:
			break;

			case MaterialType.BURNED:
					GameObject burnMesh = Instantiate(heatVisionMesh) as GameObject;
					burnMesh.transform.parent = transform;
					MainGame.Get.DeathMaterials(burnMesh, new Material(MainGame.Get.BurnedMat), 0.1f, 0.0f);
			break;

			case MaterialType.ELECTRIFIED:
					GameObject elecMesh = Instantiate(heatVisionMesh) as GameObject;
					elecMesh.transform.parent = transform;
					MainGame.Get.DeathMaterials(elecMesh, new Material(MainGame.Get.ElectrifiedMat), 0.25f, 0.5f);
			break;

			case MaterialType.ACID:
					GameObject acidMesh = Instantiate(heatVisionMesh) as GameObject;
					acidMesh.transform.parent = transform;
					MainGame.Get.DeathMaterials(acidMesh, new Material(MainGame.Get.AcidMat), 1f, 0.5f);
			break;
		}
		EnemyData data = gameObject.GetComponent<EnemyData>();
		data.data.mat = type;
	}

	private void HeatStroke(float skillLevel) {
		SetState(State.Distracted);
		nav.Stop();
		// With threshold 5 in the routine, skillLevel 3 leaves survival at about 2/7 (29%), and
		// skillLevel 5 or more never survives.
		float roll = Random.Range(skillLevel, 10);
		StartCoroutine( HeatStrokeRoutine(roll) );
	}
	
	IEnumerator HeatStrokeRoutine(float strokeChance) {
		float strokeSuccess = 5; // Chance of being heatstroked less than this is success.
		if (strokeChance < strokeSuccess) {
			Debug.Log("Enemy is heatstruck. Not dead.");
			animatr.SetInteger("OutsideAnim", 2);
			yield return new WaitForSeconds(0.1f);
			animatr.SetInteger("OutsideAnim", 0);
			while (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f)
				yield return null;
			Debug.Log("HeatStroke ended wthout incident.");
			SetState(lastState);
		}
		else {
			Debug.Log("Enemy died from heatstroke.");
			animatr.SetInteger("OutsideAnim", 2);
			yield return new WaitForSeconds(0.1f);
			animatr.SetInteger("OutsideAnim", 0);
			while (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f)
				yield return null;
			
			ragdoll.EnableRagdoll();
			Die();
		}
	}
	private void Blind(float skillLevel) {
		Debug.Log("Blind started");
		// The duration scales linearly: skillLevel 2 blinds for 10 s.
		StartCoroutine( BlindSeq(skillLevel*5.0f) );
	}

	/// <summary>
	/// Detection is off while the pie timer runs. The loop also ends if the timer object is
	/// destroyed, and being ragdolled zeroes the timer to end blindness early. Afterwards the state
	/// is set to Normal, not lastState, and ragdolled is cleared.
	/// </summary>
	IEnumerator BlindSeq(float seconds) {
		SpeakSource.Stop();
		nav.Stop();
		Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender));
		Debug.Log("Blinded");
		animatr.SetInteger("OutsideAnim", 7);
			yield return new WaitForSeconds(0.1f);
		animatr.SetInteger("OutsideAnim", 0);
		SetState(State.Incapacitated);
		is_detecting = false;
		PieTimer timer = SpawnPieTimer (seconds, "BLINDED");

		while (timer && timer.Timer > 0) {
			if (ragdoll.ragdolled) { // Awoken?
				timer.Timer = 0f;
			}
			yield return null;
		}
		
		Debug.Log("Blind will end");
		if (timer != null) {
			Destroy (timer.gameObject);
		}
		nav.Continue();
		is_detecting = true;
		SetState(State.Normal);
		if (ragdoll.ragdolled) {
			ragdoll.ragdolled = false;
		}
	}

	private void Push(int levels) {
		StartCoroutine(PushSeq(levels));
	}
	private void Pull(int levels) {
		StartCoroutine(PullSeq(levels));
	}
	/// <summary>
	/// Die is called for an enemy that is burning, electrified or in a pointed death, but the
	/// sequence still continues. The impulse points toward the player plus half of up, scaled by 20
	/// per level. Level 2 on level ground gives length √1.25·40 ≈ 44.7, applied at the chest bone.
	/// </summary>
	IEnumerator PullSeq(int levels) {
		if (burning || electrified || pointeddeathgoing) Die();

		Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender));
		State tmpstate = state;
		SetState(State.Incapacitated);
		ragdoll.EnableRagdoll( (((Player.Get.transform.position - transform.position).normalized + Vector3.up*0.5f) * (20*levels)), animatr.GetBoneTransform(HumanBodyBones.Chest).gameObject);
		SetSuspicionValue(1);
		yield return new WaitForSeconds(3f);
		// After 3 s, recovery is skipped for burning or electrified enemies and for those already
		// incapacitated before the pull.
		if (burning || electrified || tmpstate == State.Incapacitated) yield break;
		ragdoll.ragdolled = false;
		//wait until no longer ragdolled
		while (ragdoll.ragdolled) yield return null;
		if (tmpstate != State.Incapacitated) {
			SetState(State.Normal);
		}
	}

	/// <summary>
	/// Mirrors PullSeq with the impulse pointing away from the player, and always ends in Normal
	/// once recovered.
	/// </summary>
	IEnumerator PushSeq(int levels) {
		if (burning || electrified || pointeddeathgoing) Die();
		Speak(Audio.Get.GetVoice(GenericVoiceType.Hit, gender));
		State tmpstate = state;
		SetState(State.Incapacitated);
		ragdoll.EnableRagdoll( (((transform.position - Player.Get.transform.position).normalized + Vector3.up*0.5f) * (20*levels)), animatr.GetBoneTransform(HumanBodyBones.Chest).gameObject);
		SetSuspicionValue(1);
		yield return new WaitForSeconds(3f);
		if (burning || electrified || tmpstate == State.Incapacitated) yield break;
		ragdoll.ragdolled = false;
		//wait until no longer ragdolled
		while (ragdoll.ragdolled) yield return null;
		SetState(State.Normal);
	}

	private void Rage(float skillLevel) {
		Debug.Log("Rage started");
		StartCoroutine(Raging(skillLevel));
	}
	
	IEnumerator Raging(float range) {

		// Only colliders on the "EnemyBase" layer (the characters' own colliders) within range are
		// found. range is the skill level itself, used as a distance.
		LayerMask enemyLayer = 1 << LayerMask.NameToLayer("EnemyBase");

		// The enemy's own collider is skipped. A collider without an EnemyScript leaves tmpenem
		// null, so a later collider can still be chosen.
		Collider[] hitColls = Physics.OverlapSphere(transform.position, range, enemyLayer.value);
		
		animatr.SetInteger("OutsideAnim", 3);
		yield return new WaitForSeconds(0.25f);
		animatr.SetInteger("OutsideAnim", 0);
		
		EnemyScript tmpenem = null;
		
		Debug.Log ("Collider found:" + hitColls);
		foreach (Collider col in hitColls) {
			if (col.transform != transform && tmpenem == null) {
				Debug.Log ("Collider found");
				tmpenem = col.transform.GetComponent<EnemyScript>();
			}
		}
		
		SetState(State.Distracted);
		
		if (tmpenem != null && tmpenem.isAlive()) {
			tmpenem.LookAt(3f, head.transform);
			tmpenem.SetState(State.Distracted);
			
			//animation
			while (animatr.IsInTransition(0) || animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f)
				yield return null;
			Debug.Log ("Past first Rage");
			yield return new WaitForSeconds(.5f);
			Debug.Log ("Continue");
			
			Debug.Log ("Past second Rage");

			// The destination is refreshed every frame because the target may move. The chase ends
			// when the agent arrives and no transition is running.
			nav.SetDestination(tmpenem.transform.position);
			yield return new WaitForSeconds(.5f);
			
			while(!AgentDone() || animatr.IsInTransition(0)) {
				nav.SetDestination(tmpenem.transform.position);
				yield return null;
			}
			
			LookAt(3f, tmpenem.transform);
			
			Debug.Log ("Time to hit");
			
			// Attack (4) and hit reaction (5) are pulsed on both animators in the same frame so
			// they play together.
			animatr.SetInteger("OutsideAnim", 4);
			tmpenem.animatr.SetInteger("OutsideAnim", 5);
			yield return new WaitForSeconds(.1f);
			
			animatr.SetInteger("OutsideAnim", 0);
			tmpenem.animatr.SetInteger("OutsideAnim", 0);
			yield return new WaitForSeconds(.25f);
			while (animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f)
				yield return null;
			
			ReturnHome();
			
			yield return new WaitForSeconds(3f);
			// After 3 s both enemies return to the states they had before being set to Distracted.
			tmpenem.SetState(tmpenem.lastState);
			SetState(lastState);
		}
	}
	//END RAGE
	
	// This is called by the taser as a parameter so the dude being tasered can know it's a taser and convert it to a blunt object.
	public void Electrified(Transform source = null) {
		// The electrified flag blocks re-entry, so repeated shocks are ignored.
		if (state != State.Dead && !electrified) {
			if(source)
			{
				// Touching with a tasered item turns that item into a blunt weapon and removes
				// this enemy's DetectableObject.
				Item item = source.GetComponent<Item>();
				if (item) {
					item.type = Item.ItemType.Blunt;
					if(transform.GetComponent<DetectableObject>())
						Destroy(transform.GetComponent<DetectableObject>());
				}
			}
			if (state != State.Incapacitated) {
				SetState(State.Distracted);
			}
			electrified = true;

			// An enemy the player is mind-controlling is released first.
			if (Player.Get.MindContrlling && Player.Get.mindControlled == transform.root.GetComponent<EnemyScript>()) {
				Player.Get.mindControlled.MindControl(false, true); // Run mindcontrol
			}

			if (!ragdoll.ragdolled) {
				StartCoroutine (Electricity());
			} else {
				// A ragdolled enemy has every running effect coroutine stopped before twitching,
				// so push, pull or blind recovery cannot resume it.
				StopAllCoroutines();
				electrified = true;
				StartCoroutine(ElecRagged());
			}
		}
	}

	// Being electrified while in ragdoll mode.
	IEnumerator ElecRagged() {
		Debug.Log("Started ragged twitching..");
		SetState(State.Incapacitated);
		float timer = 2.0f;
		Rigidbody[] bodies = transform.GetComponentsInChildren<Rigidbody>();
		int count = 0;
		Speak(Audio.Get.GetVoice(GenericVoiceType.Electrify, gender));
		Transform elec = Instantiate(MainGame.Get.ElectrocuteEffect, transform.position, Quaternion.identity) as Transform;
		elec.transform.position = rightHand.transform.position;
		elec.transform.parent = rightHand.transform;
		BurnedBody(MaterialType.ELECTRIFIED);
		GameObject ElecMesh = Instantiate(heatVisionMesh) as GameObject;
		ElecMesh.SetActive(true);
		ElecMesh.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;
		Material[] materials = new Material[9];
		for (int i = materials.Length-1; i >= 0; i--) {
			materials[i] = MainGame.Get.ElectrocuteMat;
		}
		ElecMesh.renderer.materials = materials;

		// About 40 ticks of 0.05 s. Each non-root rigidbody gets a mass-independent kick of 2–6
		// times timer/2, so the first tick is 2–6 and by timer 1.0 it is 1–3. Reseeding with the
		// running count repeats the same random sequence on every shock.
		while(timer > 0.0f) {
			foreach(Rigidbody r in bodies) {
				Random.seed = count;
				if (r.transform == transform)
					continue;

				r.AddForce(Random.onUnitSphere * (Random.Range(2f,6f) * (timer/2.0f)), ForceMode.VelocityChange);
				count++;
			}
			timer -= 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
		Transform effect = Instantiate(MainGame.Get.ElectricityAfterEffect, transform.position, animatr.GetBoneTransform(HumanBodyBones.Hips).rotation) as Transform;
		effect.transform.parent = animatr.GetBoneTransform(HumanBodyBones.Hips);
		effect.transform.localPosition = Vector3.zero;
		Destroy(ElecMesh);
		// Dies without a further ragdoll call, since the body is already ragdolled.
		Die();
	}
}
