/*
 * Runs an enemy's mental meters, overhead and info-panel drawing, panic and madness reactions,
 * scripted two-enemy conversations, alerts to nearby enemies, voice playback and a small item
 * inventory. SetPanicValue and SetSuspicionValue raise a meter, record which one changed in
 * currentname/currentval and set drawmeters to 5, which OnGUI reads to show that meter over the
 * head while DrawMentalvalue counts it down. A panic value of 5 or more either switches to the
 * madness loop or starts PanicRoutine. The Speak overloads check CalculateSoundPaths, which
 * muffles the voice through walls and requires the player within 20 units, then start a PlaySound
 * coroutine built on PlaySoundFunction. The list overload can also invoke ComeToMe, which sends
 * ScreamCall to enemies in hearing range.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class EnemyScript : MonoBehaviour
{

	/// <summary>
	/// Must run inside an IMGUI layout pass. Draws a name/state header, both meters, a mind label,
	/// then the description in a 200-pixel column beside the inventory.
	/// </summary>
	public void InfoText()
	{
		// Copies the default style so the size and colour changes below don't alter the shared
		// style. Falls back to a fresh style when none is set.
		GUIStyle Info = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
		Info.fontSize = 12;
		Info.wordWrap = true;
		Info.normal.textColor = Color.yellow;
		GUILayout.BeginHorizontal();
		GUIH.LabelShd(myname.ToUpper(), Info);
		Info.normal.textColor = Color.cyan;
		GUILayout.FlexibleSpace();
		GUIH.LabelShd(state.ToString().ToUpper(), Info);
		Info.fontSize = 10;
		Info.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		DrawMentalvalue("SUSPICION", suspicionvalue);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		DrawMentalvalue("PANIC", panicvalue);
		GUILayout.EndHorizontal();
		Info.alignment = TextAnchor.MiddleRight;
		Info.fontSize = 12;
		Info.fontSize = 1;
		GUIH.LabelShd("--------------------------------------------------------");
		GUILayout.BeginHorizontal();
		Info.fontSize = 10;
		// The same field decides in SetPanicValue whether a panic of 5 turns into madness instead
		// of fleeing.
		if (madnessContainer)
		{
			GUIH.LabelShd("WEAK-MINDED", Info);
		}
		else
		{
			GUIH.LabelShd("STRONG-MINDED", Info);
		}
		GUILayout.EndHorizontal();
		Info.alignment = TextAnchor.UpperLeft;
		Info.fontSize = 10;
		Info.stretchWidth = true;
		Info.normal.background = null;
		GUI.color = Color.white;
		GUILayout.BeginHorizontal();
		// The fixed-width inner group holds the description to 200 pixels, so wordWrap breaks it
		// into lines.
		GUILayout.BeginHorizontal(GUILayout.Width(200));
		GUIH.LabelShd(description.ToUpper(), Info);
		GUILayout.EndHorizontal();
		Info.alignment = TextAnchor.UpperCenter;
		Info.normal.textColor = Color.yellow;
		Info.fontSize = 12;
		GUILayout.BeginVertical();
		DrawInventory();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}



	/// <summary>
	/// Draws a label and five 10x10 pips. Pips whose index+1 is below value are full red. The first
	/// pip not exceeded is also full red and is enlarged by drawmeters*2 pixels, so it shrinks as
	/// the countdown runs out. Example: value 3 gives full pips 1 and 2, an enlarged pip 3, and dim
	/// pips 4 and 5. Value 0 dims all five. Value 6 fills all five with none enlarged.
	/// </summary>
	public void DrawMentalvalue(string valname, float value)
	{
		GUI.color = Color.white;
		GUIStyle info = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
		info.wordWrap = true;
		info.fontSize = 10;
		info.normal.textColor = Color.white;
		GUIH.LabelShd(valname, info);
		GUILayout.Space(25);
		bool sus = true;
		float sus_size = 0;
		// The countdown drops on every call, not once per frame. It therefore falls faster when
		// two meters are drawn or when OnGUI handles several events in a frame.
		if (drawmeters > 0)
		{
			drawmeters -= Time.deltaTime;
		}
		for (int i = 0; i < 5; i++)
		{
			if (value > i + 1)
			{
				GUI.color = Color.red;
			}
			else
			{
				GUI.color = Color.red * 0.5f;
				if (value > 0)
				{
					if (sus)
					{
						GUI.color = Color.red;
						sus = false;
						sus_size = drawmeters * 2;
					}
					else
					{
						GUI.color = Color.red * 0.5f;
						sus_size = 0;
					}
				}

			}
			// The layout box only reserves a transparent slot. A second box with the SkillsLevel
			// background is then drawn over its rect, grown by sus_size and kept centred by
			// offsetting half the growth on each side.
			info.normal.background = null;
			GUILayout.Box(string.Empty, info, GUILayout.Width(10), GUILayout.Height(10));
			info.normal.background = HUD.Get.SkillsLevel;
			Rect LastRect = GUILayoutUtility.GetLastRect();
			LastRect = new Rect(LastRect.x - sus_size / 2, LastRect.y - sus_size / 2, LastRect.width + sus_size, LastRect.height + sus_size);
			GUI.Box(LastRect, string.Empty, info);
			GUILayout.Space(2);
		}
	}

	/// <summary>
	/// Returns a signed horizontal angle from forward to the target. perp is up x forward, which is
	/// the right-hand vector, so targets on the right are positive. Example: a target straight to
	/// the right gives +90. One straight behind gives -180, because a zero dot falls to -1.
	/// </summary>
	public float TurnAngle(Vector3 targetPos)
	{
		Vector3 perp = Vector3.Cross(transform.up, transform.forward);
		Vector3 direction = (new Vector3(targetPos.x, 0, targetPos.z) - new Vector3(transform.position.x, 0, transform.position.z));
		float angle = Vector3.Angle(direction, transform.forward);
		float directDot = Vector3.Dot(direction, perp) > 0 ? 1 : -1;
		return directDot * angle;
	}

	/// <summary>
	/// Reports done when there is no nav component, so the wait loops that poll this never block.
	/// </summary>
	public bool AgentDone()
	{
		if (nav)
		{
			return nav.AgentDone();
		}
		return true;
	}


	void OnDrawGizmos()
	{
		if (head)
		{
			//Look target
			Gizmos.DrawCube(head.position + curLookDir, Vector3.one * 0.1f);
		}
		if (LookAtTrans && isPlayer)
		{
			//Look target
			Gizmos.color = Color.green;
			Gizmos.DrawLine(head.position, LookAtTrans.position);
		}

		// A zero vector counts as no target, so a target exactly at the world origin is not drawn.
		if (newTarget != Vector3.zero)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(head.position, newTarget);
		}

		if (SpeakSource && SpeakSource.isPlaying)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, hearRadius);
		}
		if (exting || cntRchExting)
		{
			Gizmos.color = new Color(0.6f, 1f, 0.6f, 0.4f);
			if (exting)
			{
				Gizmos.DrawSphere(transform.position, 0.3f);
			}
			Gizmos.color = new Color(0.6f, 0.6f, 1f, 0.4f);
			if (cntRchExting)
			{
				Gizmos.DrawSphere(transform.position, 0.3f);
			}
		}
		if (state == State.Sitting && animatr)
		{
			Gizmos.DrawCube(animatr.GetIKPosition(AvatarIKGoal.LeftFoot), Vector3.one * 0.1f);
			Gizmos.DrawCube(animatr.GetIKPosition(AvatarIKGoal.RightFoot), Vector3.one * 0.1f);
		}

	}

	void OnDrawGizmosSelected() { }


	/// <summary>
	/// Does nothing once instability has started. Every call that leaves panicvalue at 5 or more
	/// reacts again. Only PanicRoutine's return to Normal resets the value to 0.
	/// </summary>
	public void SetPanicValue(int addedvalue)
	{
		if (instabilityStarted)
		{
			return;
		}
		currentname = "PANIC";
		panicvalue += addedvalue;
		currentval = panicvalue;
		drawmeters = 5f;
		if (panicvalue >= 5)
		{
			if (madnessContainer)
			{

				Achievements.Get.SetAchievement("ACH_WINDOW");

				// Integer Range excludes its maximum, so the next random line comes 4 to 9 seconds
				// later.
				speakRandomizer = Time.time + UnityEngine.Random.Range(4, 10);
				SetBillboard(BillboardEnum.Madness);
				CamEffects.Get.RedScreen(4);
				breakSit = true;
				// The current loop is reset before the madness container is made the new loop and
				// the state becomes Insane.
				ResetLoop();
				nav.ToggleJump();
				MainGame.Get.WorldText("MADNESS", head.position + Vector3.up * 0.25f, 4f, 2f, Color.green);
				ChangeLoop(madnessContainer);
				SetState(State.Insane);
				Debug.Log("Aye.");
				MusicManager.Get.ChangeSong("b1s_detection", false);
				Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
				if (MainGame.Get)
				{
					MainGame.Get.SendMessage("LogMadness", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				// Started by name, so it can be stopped with StopCoroutine using the same string.
				StartCoroutine("PanicRoutine");
			}

		}
	}

	/// <summary>
	/// Ignored while busy, burning, electrified or unstable. The notify icon is created once and
	/// follows the head.
	/// </summary>
	public void SetSuspicionValue(int addedvalue)
	{
		if (BusyStates() || burning || electrified)
		{
			return;
		}
		if (instabilityStarted)
		{
			return;
		}
		currentname = "SUSPICION";
		suspicionvalue += addedvalue;
		currentval = suspicionvalue;
		drawmeters = 5f;
		if (NotifyIcon == null)
		{
			NotifyIcon = Instantiate(Resources.Load("NotifyIcon"), head.position, Quaternion.identity) as GameObject;
			NotifyIcon.GetComponent<FollowTargetBoundsCenter>().target = head;
		}
		if (suspicionvalue >= 5)
		{
			SetState(State.Aggressive);
			// The screen text shows only on the exact step to 5. Later increments still repeat the
			// wondering line and the HUD sound.
			if (suspicionvalue == 5)
			{
				Player.Get.SetScreenText("YOU ARE A SUSPECT!");
			}
			Player.Get.isSuspect = true;
			if (voicepack)
			{
				Speak(voicepack.Wondering);
			}
			Audio.Get.HudSound(Audio.Get.HudSnd_Supernatural);
		}
	}

	/// <summary>
	/// With a madness container and patrol points, the enemy patrols every frame while still
	/// panicking, then ends without the return-home tail. Otherwise it flees, panics in place under
	/// a 30-second pie timer, repeatedly runs to new spots, then walks back to where the panic
	/// began.
	/// </summary>
	IEnumerator PanicRoutine()
	{
		endDistract = Time.time + 3f;
		CamEffects.Get.RedScreen(1);
		Audio.Get.HudSound(Audio.Get.HudSnd_Supernatural);
		MainGame.Get.WorldText("PANIC", head.position + UnityEngine.Vector3.up * 0.25f, 4f, 2f, Color.green);
		if (MainGame.Get)
		{
			MainGame.Get.SendMessage("LogPanic", SendMessageOptions.DontRequireReceiver);
		}
		SetState(State.Panic);
		// Range(0,20) yields 0 to 19, so the panic voice plays 14 times in 20 and the fall voice 6
		// times.
		if (UnityEngine.Random.Range(0, 20) > 5)
		{
			Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
		}
		else
		{
			Speak(Audio.Get.GetVoice(GenericVoiceType.Fall, gender), false);
		}

		BreakAnim();
		// Setting the state again after BreakAnim keeps it Panic whatever BreakAnim did.
		SetState(State.Panic);

		SpawnNotifyIcon(false);
		Vector3 homePos = transform.position;

		Debug.Log("RUN AWAY GOD DAMNIT!:");
		Debug.Log("STATE:" + state);
		if (madnessContainer && Patrolling.Count > 0)
		{
			while (state == State.Panic)
			{
				PatrolLoop();
				yield return null;
			}
			yield break;
		}
		else
		{

			// Tries a point 5 m ahead first, then one random point per frame within 5 m until a
			// path is found. Example: rand (0.6,-0.8) gives an offset of (-3,0,4). Partial paths
			// also end the loop, because only PathInvalid repeats it.
			NavMeshPath path = new NavMeshPath();
			Vector3 targetPos = transform.position + transform.forward * 5f;
			while (path.status == NavMeshPathStatus.PathInvalid)
			{
				NavMesh.CalculatePath(transform.position, targetPos, -1, path);
				if (path.status == NavMeshPathStatus.PathComplete)
				{
					break;
				}
				Vector2 rand = UnityEngine.Random.insideUnitCircle;
				targetPos = transform.position - new Vector3(rand.x, 0, rand.y) * 5f;
				yield return null;
			}

			nav.Continue();
			nav.SetDestination(targetPos);
			Run();
			// Polling starts only after one second, giving the agent time to start moving toward
			// the new destination.
			yield return new WaitForSeconds(1f);
			while (!AgentDone())
			{
				yield return null;
			}
			StopRun();
			nav.TurnTowards(-transform.forward);
			PieTimer timer = SpawnPieTimer(30f, "PANIC");

			float Panicanims = 0;
			// The loop ends when the timer reaches zero or the timer object is gone. The inner
			// wait means panic time only accrues while the agent stands still.
			while (timer && timer.Timer > 0)
			{

				while (!AgentDone())
				{
					yield return null;
				}
				if (Panicanims == 0)
				{
					animatr.CrossFade("Panic", 0.3f);
				}
				Panicanims += Time.deltaTime;
				// After 3 standing seconds it runs to a new point. The distance is scaled by
				// rand.x, so a negative x flips the direction and an x near zero barely moves.
				// Example: rand (0.5,0.5) gives (-1.25,0,-1.25).
				if (Panicanims > 3f)
				{
					Vector2 rand = UnityEngine.Random.insideUnitCircle;
					targetPos = transform.position - new Vector3(rand.x, 0, rand.y) * (5f * rand.x);
					// Calculated once before the retry loop so that a valid first path skips it.
					NavMesh.CalculatePath(transform.position, targetPos, -1, path);
					while (path.status == NavMeshPathStatus.PathInvalid)
					{
						NavMesh.CalculatePath(transform.position, targetPos, -1, path);
						if (path.status == NavMeshPathStatus.PathComplete)
						{
							break;
						}
						rand = UnityEngine.Random.insideUnitCircle;
						targetPos = transform.position - new Vector3(rand.x, 0, rand.y) * (5f * rand.x);
						yield return null;
					}
					Run();
					nav.SetDestination(targetPos);
					Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
					Panicanims = 0;
				}
				// Near the end of the timer, an unreachable home adds 5 seconds and sets
				// Distracted for 2 seconds. A reachable home zeroes the timer so the loop exits.
				if (timer.Timer < 0.2f)
				{
					NavMeshPath panic = new NavMeshPath();
					NavMesh.CalculatePath(transform.position, homePos, -1, panic);

					if (panic.status != NavMeshPathStatus.PathComplete)
					{
						SetState(State.Distracted);
						endDistract = Time.time + 2f;
						timer.Timer = 5f;
					}
					else
					{
						timer.Timer = 0f;
					}
				}
				yield return null;
			}
		}
		Debug.Log("TIME TO RETURN");
		nav.SetDestination(homePos);
		// Assigned directly rather than through SetState. Resetting panicvalue means the next
		// panic needs a full 5 again.
		state = State.Normal;
		panicvalue = 0;
		yield return new WaitForSeconds(1);
		while (!AgentDone())
		{
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Adds 5, so from 0 this crosses the threshold and triggers madness or panic unless
	/// instability has started.
	/// </summary>
	public void GoMad()
	{
		SetPanicValue(5);
		nav.Continue();
		Run();
	}

	public void OnGUI()
	{
		DetectionIcon();
		// The overhead meter shows only during the 5-second drawmeters window, while the mesh is
		// visible and the player is not targeting this enemy.
		if (drawmeters > 0 && Player.Get.TargetedObject != transform && renderer.isVisible)
		{
			Vector2 screenPos = Camera.main.WorldToScreenPoint(head.position);
			// Screen coordinates grow upward and GUI coordinates grow downward, so y is flipped.
			// The extra 100 pixels lift the area above the head.
			GUILayout.BeginArea(new Rect(screenPos.x, Screen.height - screenPos.y - 100, 250, 200));
			GUILayout.Space(50);
			GUILayout.BeginHorizontal(GUILayout.Width(250));
			GUILayout.Space(20);
			if (drawmeters > 0)
			{
				DrawMentalvalue(currentname, currentval);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}

	public bool isAlive()
	{
		if (state == State.Dead)
		{
			return false;
		}
		return true;
	}


	/// <summary>
	/// Requires the player within 10 units. Starts the first pack aimed at the other enemy and
	/// returns true. The true result is given even if the sequence later aborts because the partner
	/// is not Normal.
	/// </summary>
	public bool UniqueConversations(EnemyScript enem)
	{
		if (distToPlayer < 10f)
		{
			foreach (ConversationPack conversation in conversations)
			{
				if (conversation.target == enem.transform)
				{
					UniqConv(conversation, null);
					return true;
				}
			}
		}
		return false;
	}



	public void UniqConv(ConversationPack conv, WaypointAction action)
	{
		StartCoroutine(UniequeConvSequence(conv, action));
	}

	/// <summary>
	/// uniqueConvRunning stays true for the whole exchange. A sitting speaker skips the facing
	/// setup and talks in place. Otherwise the partner must be Normal or the sequence aborts. Both
	/// enemies face each other, wait for turning plus one second, then stop.
	/// </summary>
	IEnumerator UniequeConvSequence(ConversationPack conv, WaypointAction action = null)
	{
		uniqueConvRunning = true;
		int rand = UnityEngine.Random.Range(5, 20);
		bool otheriswithme = false;
		EnemyScript enem = conv.target.GetComponent<EnemyScript>();
		if (state != State.Sitting)
		{
			if (enem.state == State.Normal)
			{
				SetState(State.Talking);
				otheriswithme = true;
				enem.SetState(State.Talking);
			}
			else
			{
				uniqueConvRunning = false;
				yield break;
			}
			// Both enemies share a 5 to 19 second greeting delay.
			greetingTimer = Time.time + rand;
			enem.greetingTimer = Time.time + rand;
			Vector3 tdir = enem.transform.position - transform.position;
			Vector3 cdir = transform.position - enem.transform.position;
			nav.SetDestination(transform.position);
			if (otheriswithme)
			{
				enem.nav.SetDestination(enem.transform.position);
			}
			nav.TurnTowards(tdir);
			if (otheriswithme)
			{
				enem.nav.TurnTowards(cdir);
			}
			while (nav.Turning || enem.nav.Turning)
			{
				yield return null;
			}
			yield return new WaitForSeconds(1);
			nav.Stop();
			if (otheriswithme)
			{
				enem.nav.Stop();
			}
		}
		int i = 0;
		// answers is indexed in step with mylines. A missing or null answer is skipped while the
		// lines continue. The checks on this and enem stop the waits and the loop once either
		// object is destroyed.
		foreach (VoiceLine line in conv.mylines)
		{
			// Pushes the greeting timers past the current line plus 0.25 seconds so neither starts
			// a greeting over it.
			greetingTimer = Time.time + line.clip.length + 0.25f;
			enem.greetingTimer = Time.time + line.clip.length + 0.25f;
			Speak(line, false);
			yield return new WaitForSeconds(0.5f);
			while (this && SpeakSource.isPlaying)
			{
				yield return null;
			}
			if (this && conv.answers.Count > i && conv.answers[i] != null && enem)
			{
				enem.Speak(conv.answers[i], false);
				greetingTimer = Time.time + line.clip.length + 3f;
				if (conv.answers[i].clip)
				{
					enem.greetingTimer = Time.time + conv.answers[i].clip.length + 3f;
				}
			}
			yield return new WaitForSeconds(0.5f);
			while (this && enem && enem.SpeakSource.isPlaying)
			{
				yield return null;
			}
			i++;
			if (!this)
			{
				break;
			}
		}
		yield return new WaitForSeconds(1);
		// Afterwards both enemies resume navigation and return to their previous states. A sitting
		// speaker skips this.
		if (state != State.Sitting)
		{
			nav.Continue();
			if (otheriswithme)
			{
				enem.nav.Continue();
			}
			SetState(lastState);
			if (otheriswithme)
			{
				enem.SetState(enem.lastState);
			}
		}
		uniqueConvRunning = false;
	}

	public void ComeToMe()
	{
		Debug.LogWarning("ComeToMeDidNotWork");
		// Only colliders on the EnemyBase layer are candidates to hear the call.
		LayerMask mask = 1 << LayerMask.NameToLayer("EnemyBase");
		Collider[] hearing = Physics.OverlapSphere(transform.position, hearRadius, mask);
		Debug.Log(string.Format("[{0}] Come to me my beautiful children. [Count]: {1}", name, hearing.Length));
		foreach (Collider hear in hearing)
		{
			if (hear.gameObject == gameObject)
			{
				continue;
			}
			EnemyScript enem = hear.GetComponent<EnemyScript>();
			if (enem)
			{
				float dist = Vector3.Distance(head.position, enem.head.position);
				// The count is walls hit plus one. Each wall multiplies the distance by 1 +
				// wallsPlusOne/0.25, e.g. one wall gives wallsPlusOne=2, so a distance of 3
				// becomes 3*9=27, far beyond a typical hear radius.
				int wallsPlusOne = Physics.RaycastAll(head.position, (enem.head.position - head.position).normalized, dist, MainGame.Get.WallsMask).Length + 1;
				if (wallsPlusOne > 1)
				{
					dist *= 1 + (wallsPlusOne / 0.25f);
				}
				Debug.Log("ScreamCall hits " + wallsPlusOne + " HearRadius" + hearRadius);
				if (dist <= hearRadius)
				{
					// The point sent is 1.5 m from this enemy toward the listener, so hearers
					// converge next to the caller. Example: a listener 10 m east gets a spot 1.5 m
					// east of the caller.
					Vector3 dirToEnem = transform.position + (hear.transform.position - transform.position).normalized * 1.5f;
					MainGame.Get.MarkPosition(dirToEnem, Color.green);

					hear.gameObject.SendMessage("ScreamCall", dirToEnem, SendMessageOptions.DontRequireReceiver);
					Debug.Log("ScreamCall");
				}
			}
		}
	}


	/// <summary>
	/// Acts only when not busy or already distracted, and not burning. After turning and waiting 2
	/// seconds it becomes Distracted and walks to the scream point, recording startPos.
	/// </summary>
	IEnumerator delayedScreamCall(Vector3 screamPos)
	{
		if (!BusyStates() || state == State.Distracted)
		{
			if (!burning)
			{
				SetBillboard(BillboardEnum.Hostile);
				nav.TurnTowards(screamPos - transform.position);
				yield return new WaitForSeconds(2f);
				Debug.Log(string.Format("[{0}] I think I heard something suspiciously devious.. I must investigate this source of infernal racket.", name));
				SetState(State.Distracted);
				nav.Continue();
				nav.SetDestination(screamPos);
				startPos = transform.position;
			}
		}
	}



	/// <summary>
	/// Normal, busy and incapacitated enemies ignore the call. Investigation starts at once,
	/// Distracted follows at 2 seconds and Investigate at 3 seconds.
	/// </summary>
	public void ScreamCall(Vector3 screamPos)
	{
		if (state == State.Normal || BusyStates() || state == State.Incapacitated)
		{
			return;
		}
		StartCoroutine(delayedScreamCall(screamPos));
		StartCoroutine(delayState(State.Investigate, 3f));
		Investigation(screamPos);
	}

	/// <summary>
	/// The parameter shadows the state field, so SetState receives the passed state.
	/// </summary>
	IEnumerator delayState(State state, float delay)
	{
		yield return new WaitForSeconds(delay);
		SetState(state);
	}

	/// <summary>
	/// Plays through the shared speech source within 20 units. The active check matters because
	/// Unity cannot start a coroutine on an inactive object.
	/// </summary>
	public void Speak(AudioClip clip)
	{
		if (MainGame.Get)
		{
			if (CalculateSoundPaths())
			{
				if (gameObject.activeSelf)
				{
					StartCoroutine(PlaySound(clip, MainGame.Get.SelectedProfile.options.a_voicevolume, true, false));
				}
			}
		}
	}

	public void Speak(VoiceLine clip, bool loop = false)
	{
		if (MainGame.Get)
		{
			if (CalculateSoundPaths())
			{
				if (gameObject.activeSelf)
				{
					StartCoroutine(PlaySound(clip, MainGame.Get.SelectedProfile.options.a_voicevolume, true, loop));
				}
			}
		}
	}

	public void Speak(List<VoiceLine> list, bool loop = false, bool wakeUpEnemies = false)
	{
		// && binds tighter than ||. So an Insane enemy speaks whenever the player is in range,
		// even when busy or incapacitated. That second clause does not need MainGame.Get. The
		// wake-up path can also speak while busy, and calls ComeToMe half a second later.
		if (MainGame.Get && (!BusyStates() || wakeUpEnemies) && state != State.Incapacitated || (state == State.Insane && state != State.Dead))
		{
			if (CalculateSoundPaths())
			{
				StartCoroutine(PlaySound(list, MainGame.Get.SelectedProfile.options.a_voicevolume, true, loop));
				if (wakeUpEnemies)
				{
					Invoke("ComeToMe", 0.5f);
				}
			}
		}
	}

	/// <summary>
	/// Also adjusts the low-pass filter. With a wall between this head and the player's, the cutoff
	/// falls by 500 Hz per unit of distance (6 units gives 2000 Hz); otherwise it is 5000. The
	/// PlaySound loops call it every frame, so muffling updates during a line and their wait ends
	/// once the player is 20 or more units away.
	/// </summary>
	public bool CalculateSoundPaths()
	{
		AudioLowPassFilter lpf = GetComponent(typeof(AudioLowPassFilter)) as AudioLowPassFilter;
		if (Player.Get)
		{
			if (Physics.Linecast(head.position, Player.Get.Head.position, MainGame.Get.WallsMask) && lpf)
			{
				lpf.cutoffFrequency = 5000 - (500 * distToPlayer);
			}
			else if (lpf)
			{
				lpf.cutoffFrequency = 5000;
			}
		}
		if (distToPlayer < 20f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Speech reuses SpeakSource, and the Stop call cuts off any line already playing. Non-speech
	/// sounds get a new AudioSource, which the caller destroys when it finishes.
	/// </summary>
	AudioSource PlaySoundFunction(AudioClip clip, float vol, bool speak, bool loop)
	{
		AudioSource source;
		if (speak)
		{
			source = SpeakSource;
		}
		else
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.ignoreListenerVolume = true;
		source.Stop();
		source.volume = MainGame.Get.SelectedProfile.options.a_voicevolume;
		source.loop = loop;
		source.clip = clip;
		source.Play();
		source.maxDistance = 10.0f;
		source.rolloffMode = AudioRolloffMode.Linear;
		return source;
	}
	/// <summary>
	/// Picks one random line. While a cutscene runs, only cutscene lines play. Pausing makes
	/// isPlaying false, so a line interrupted by a cutscene also ends the wait on the next frame.
	/// </summary>
	IEnumerator PlaySound(List<VoiceLine> list, float vol, bool speak, bool loop)
	{
		if (list.Count > 0)
		{
			int rand = UnityEngine.Random.Range(0, list.Count);
			if (MainGame.Get.CutsceneRunning && !list[rand].cutsceneline)
			{
				yield break;
			}
			AudioSource source = PlaySoundFunction(list[rand].clip, vol, speak, loop);
			if (!string.IsNullOrEmpty(list[rand].subtitle.ToString()))
			{
				// Subtitles show only within 5 units unless the line belongs to a cutscene.
				if (distToPlayer < 5f || list[rand].cutsceneline)
				{
					MainGame.Get.Subtitles(list[rand].subtitle.ToString(), 185, true);
				}
			}
			while (source.isPlaying && CalculateSoundPaths())
			{
				if (MainGame.Get.CutsceneRunning && !list[rand].cutsceneline)
				{
					source.Pause();
				}
				yield return null;
			}
			if (!speak)
			{
				Destroy(source);
			}
		}
	}
	/// <summary>
	/// A null line plays nothing. Its subtitle needs the player within 5 units.
	/// </summary>
	IEnumerator PlaySound(VoiceLine clip, float vol, bool speak, bool loop)
	{
		if (clip == null)
		{
			yield break;
		}
		AudioSource source = PlaySoundFunction(clip.clip, vol, speak, loop);
		if (!string.IsNullOrEmpty(clip.subtitle.ToString()) && distToPlayer < 5f)
		{
			Debug.Log("SubtitlesFound" + clip.subtitle);
			MainGame.Get.Subtitles(clip.subtitle.ToString(), 185, true);
		}
		while (source.isPlaying && CalculateSoundPaths())
		{
			yield return null;
		}
		if (!speak)
		{
			Destroy(source);
		}
	}
	/// <summary>
	/// This overload waits for the clip to finish regardless of distance.
	/// </summary>
	IEnumerator PlaySound(AudioClip clip, float vol, bool speak, bool loop = false)
	{
		AudioSource source = PlaySoundFunction(clip, vol, speak, loop);
		while (source.isPlaying)
		{
			yield return null;
		}
		if (!speak)
		{
			Destroy(source);
		}
	}



	/// <summary>
	/// Refused when the grabber is full. The grabbing flag prevents a second grab or use from
	/// starting while one is running.
	/// </summary>
	public void GrabItem(Item obj)
	{
		if (grabber.isFull())
		{
			return;
		}
		if (!grabbing)
		{
			grabbing = true;
			SetState(State.Using);
			StartCoroutine(GoAndGrab(obj));
		}
	}

	/// <summary>
	/// Refused while busy, while helpDead is set, or while another grab or use is running.
	/// </summary>
	public void UseItem(Item obj)
	{
		if (!grabbing && !(BusyStates() || helpDead))
		{
			grabbing = true;
			StartCoroutine(GoAndUse(obj));
		}
	}

	/// <summary>
	/// Duplicate items are ignored. An added item is deactivated in the world through a delayed
	/// call.
	/// </summary>
	void AddItemToInventory(Item item)
	{
		if (!Inventory.Contains(item))
		{
			MainGame.Get.WorldText("HOLSTER", rightHand.position, 3, 1.5f, Color.white);
			Instantiate(Resources.Load("SmallDustExplo"), leftHand.transform.position, Quaternion.identity);
			Speak(Audio.Get.Sfx_Pocket);

			Inventory.Add(item);
			MainGame.Get.SetDelayedActive(item.gameObject, false);
		}
	}

	void LeftHandEffect(GameObject effect)
	{
		Instantiate(effect, leftHand.transform.position, Quaternion.identity);
	}

	/// <summary>
	/// With useHash, any inventory item whose name has the same hash matches, not only this
	/// instance. Only the first match is removed and deactivated.
	/// </summary>
	public void RemoveItemFromInventory(Item item, bool useHash = false)
	{
		if (!item)
		{
			return;
		}
		Item foundItem;
		if (useHash)
		{
			foundItem = Inventory.Find(o => o.name.GetHashCode() == item.name.GetHashCode());
		}
		else
		{
			foundItem = Inventory.Find(o => o == item);
		}

		if (foundItem)
		{
			Inventory.Remove(foundItem);
			MainGame.Get.SetDelayedActive(foundItem.gameObject, false);
		}
	}

	/// <summary>
	/// Matches by name hash, so any item carrying the same name counts as held. A transform without
	/// an Item component logs and returns false.
	/// </summary>
	public bool HasItem(Transform trans)
	{
		Item item = trans.GetComponent<Item>();
		if (!item)
		{
			Debug.Log(trans.name + " is not an item.");
			return false;
		}

		foreach (Item o in Inventory)
		{
			if (o.name.GetHashCode() == item.name.GetHashCode())
			{
				return true;
			}
		}
		return false;
	}




}
