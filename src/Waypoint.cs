/*
 * Runs an ordered list of scripted actions for an NPC (EnemyScript) standing at this waypoint,
 * then hands the NPC on to its next waypoint. Run starts two coroutines at once: Turn, which
 * swings the NPC to face the waypoint's forward direction, and ActionRoutine, which sends each
 * action to ChooseAction and waits for it. The two sides talk through each action's ActionDone
 * flag. Simple cases set the flag at once, while longer ones start a coroutine that clears it and
 * sets it again when finished. The actionRunning field blocks a second Run and can cut the
 * sequence short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Waypoint : MonoBehaviour {
	#region Variables
	/// <summary>
	/// Run sets this to true and ActionRoutine clears it at the end. Clearing it mid-sequence makes
	/// ActionRoutine and OperatorExtraActions stop at their next check.
	/// </summary>
	[HideInInspector]
	public bool actionRunning = false;
	public Transform owner;
	/// <summary>
	/// Run in list order by ActionRoutine, one at a time.
	/// </summary>
	[HideInInspector]public List<WaypointAction> actions = new List<WaypointAction>();
	/// <summary>
	/// ActionRoutine never runs these. Check and CheckMark dispatch all of them in one go, without
	/// waiting, once the watched item reports used or marked.
	/// </summary>
	[HideInInspector]public List<WaypointAction> extraActions = new List<WaypointAction>();
	#endregion
	#region Action's Routine
	IEnumerator ActionRoutine(EnemyScript enem){
		foreach(WaypointAction action in actions){
			if(!actionRunning)
				break;
						
			if(action != null){
				ChooseAction(enem, action);
				// Even after the action reports done, the loop keeps waiting while the NPC is in
				// the Talking state.
				while((enem != null && !action.ActionDone && actionRunning) || enem.state == EnemyScript.State.Talking){
					yield return null;
				}
				// Reset so the same action starts clean the next time the NPC reaches this
				// waypoint.
				action.ActionDone = false;							
				if(enem == null){
					actionRunning = false;
					yield break;
				}
			}			
		}		
		//fire off next waypoint if the enemy isn't busy
		if(!enem.BusyStates() || enem.state == EnemyScript.State.Insane){
			enem.NextWaypoint();
		}
		actionRunning = false;
	}
	#endregion	
	
	/// <summary>
	/// Dispatches one action by type. A dead NPC returns here before any action or the cogs display
	/// runs.
	/// </summary>
	void ChooseAction(EnemyScript enem, WaypointAction action){
		if(enem.state == EnemyScript.State.Dead) return;
		if(action != null){
			switch(action.type){
				case WaypointAction.Type.ANIMATION:
					enem.Anim(action, transform);
					// This case does not set ActionDone itself. When boolVal2 is set, val01 is
					// also cast to an EnemyScript.State and applied.
					if(action.boolVal2) enem.SetState((EnemyScript.State)action.val01);
					break;
				case WaypointAction.Type.IDLE:
					StartCoroutine(Wait(enem, action));
					break;
				case WaypointAction.Type.SIT:
					enem.Sit(action);
					break;
				case WaypointAction.Type.NEXT:
					StartCoroutine(Next(enem, action));
					break;
				case WaypointAction.Type.USE:
					StartCoroutine(Use(enem, action));
					break;
				case WaypointAction.Type.USEWITH:
					StartCoroutine(Use(enem, action, true));
					break;
				// A grab is skipped when the hands are already full, and a drop is skipped when
				// they are empty, so both complete at once in that case.
				case WaypointAction.Type.GRAB:
					//set up enemy to do a grab
					if(enem.grabber.isFull())
						action.ActionDone = true;
					else
						StartCoroutine(GrabDrop(enem, action, true));
					break;
				case WaypointAction.Type.DROP:
					if(enem.grabber.isFull())
						//set up enemy to do a drop
						StartCoroutine(GrabDrop(enem, action, false));
					else
						action.ActionDone = true;
					break;
				// boolVal1 chooses whether this waypoint's transform goes along as the message
				// argument.
				case WaypointAction.Type.COMMAND:
					//command with params is [name: <bool> sendMessage]
					if(action.boolVal1) enem.SendMessage(action.name, transform, SendMessageOptions.DontRequireReceiver);
					else  enem.SendMessage(action.name, SendMessageOptions.DontRequireReceiver);
					action.ActionDone = true;
					break;
				case WaypointAction.Type.SENDCOMMAND:
					//command with params is [name: <bool> sendMessage]
					if(action.obj01 != null){
						// Same as COMMAND, but the target is obj01 and the optional argument is
						// the NPC's transform.
						if(action.boolVal1) action.obj01.SendMessage(action.name, enem.transform, SendMessageOptions.DontRequireReceiver);
						else  action.obj01.SendMessage(action.name, SendMessageOptions.DontRequireReceiver);
					}
					action.ActionDone = true;
					break;						
				case WaypointAction.Type.CHECKUSE:
					StartCoroutine(Check(enem, action));
					break;
				case WaypointAction.Type.CHECKMARK:
					StartCoroutine(CheckMark(enem, action));
					break;
				case WaypointAction.Type.ENABLEOBJECT:
					if(action.obj01 && !action.obj01.gameObject.activeSelf) action.obj01.gameObject.SetActive(true);
					action.ActionDone = true;
					break;
				case WaypointAction.Type.DISABLEOBJECT:
					if(action.obj01 && action.obj01.gameObject.activeSelf) action.obj01.gameObject.SetActive(false);
					action.ActionDone = true;
					break;
				case WaypointAction.Type.CHANGEWAYPOINT:
					action.ActionDone = true;
					if(action.WPContainer){
						// RequireReceiver makes Unity log an error when no receiver exists. With a
						// container set, obj01 receives ChangeLoop if assigned, otherwise the NPC
						// does. With no container, the NPC gets ResetLoop.
						if(action.obj01) action.obj01.SendMessage("ChangeLoop", action.WPContainer, SendMessageOptions.RequireReceiver); 
						else if(enem != null) enem.SendMessage("ChangeLoop", action.WPContainer, SendMessageOptions.RequireReceiver);
					}
					else if(enem != null) enem.SendMessage("ResetLoop", SendMessageOptions.RequireReceiver);
					break;
				case WaypointAction.Type.HASITEM:
					if(action.obj01){
						if(enem.HasItem(action.obj01)){
							// boolVal1 removes the held item first, with boolVal2 passed through.
							// Afterwards only the child actions tagged IF (item present) or ELSE
							// (item absent) run.
							if(action.boolVal1)
								enem.RemoveItemFromInventory(action.obj01.GetComponent<Item>(), action.boolVal2);
							StartCoroutine(OperatorExtraActions(enem, action, WaypointAction.Operand.IF));
						}
						else{
							StartCoroutine(OperatorExtraActions(enem, action, WaypointAction.Operand.ELSE));							
						}
					}
					else{
						Debug.Log("HASITEM: Reference item not set, working as intended? *Ignoring*");
						action.ActionDone = true;
					}
					break;
				case WaypointAction.Type.PARENTING:
					if(action.obj01 && action.obj02){
						action.obj01.parent = action.obj02.transform;
						action.obj01.localPosition = Vector3.zero;
						// World rotation is reset, not local rotation, so the child ends up
						// world-aligned at obj02's origin.
						action.obj01.rotation = Quaternion.identity;
					}
					action.ActionDone = true;
					break;
				case WaypointAction.Type.STATE:
					enem.SetState((EnemyScript.State)action.val01);
					action.ActionDone = true;
					break;
				case WaypointAction.Type.SPEAK:
					if(action.boolVal1){
						// A conversation is skipped when the player is more than 15 units away.
						if(enem.distToPlayer > 15.0f)
							action.ActionDone = true;
						else
							StartCoroutine(Conversation(enem, action));
					}
					else{
						// A single line is skipped when obj01 is an EnemyScript in a busy state
						// and the player is within 15 units. The return also skips ShowCogs below.
						if(action.obj01 != null && action.obj01.GetComponent<EnemyScript>() != null
						   && action.obj01.GetComponent<EnemyScript>().BusyStates() && enem.distToPlayer < 15.0f){
							action.ActionDone = true;
							return;
						}
						else{
							StartCoroutine(Speak(enem, action));
						}
					}
					break;
				case WaypointAction.Type.ADDITEMPROPERTY:
					if(action.obj01 != null && action.iProperty != null){
						Item item = action.obj01.GetComponent<Item>();
						if(item != null){
							item.AddProperty(new ItemProperty(action.iProperty));
						}
						else{
							Debug.LogWarning(string.Format("[{0} -> {1}]Trying to add item property to an object that is not an actual item. ", gameObject.name, action.obj01.name));
						}
					}
					action.ActionDone = true;
					break;
			}	
		}
	
		// Shows the thinking cogs above the NPC's head after each dispatched action, but only when
		// both the game and the player singletons exist.
		if(MainGame.Get && Player.Get){
			Player.Get.ShowCogs(enem.head);
		}
	}
	
	#region Actions
	/// <summary>
	/// Ignored while a sequence is already running or the NPC is dead. Turn and ActionRoutine then
	/// run side by side.
	/// </summary>
	public void Run(EnemyScript enem){
		if(!actionRunning && enem.state != EnemyScript.State.Dead){
			StartCoroutine(Turn(enem));
			actionRunning = true;
			StartCoroutine(ActionRoutine(enem));
		}
	}
	//turn enem to the waypoints forward vector
	IEnumerator Turn(EnemyScript enem){
		// lerp rises by 3 per second, so the turn takes about a third of a second. At 60 fps it
		// gains about 0.05 per frame, which is roughly 20 frames. The look target slides between
		// points one unit ahead along the old facing and the waypoint's forward.
		float lerp = 0.0f;
		Vector3 oldpos = enem.transform.position+enem.transform.forward;
		Vector3 newpos = enem.transform.position+transform.forward;
		while(lerp < 1.0f){
			lerp += Time.deltaTime*3.0f;
			Vector3 lookatPos = Vector3.Lerp(oldpos, newpos, lerp);
			enem.transform.LookAt(lookatPos);
			yield return null;
		}
	}
	//Jest for the editor so you know where the waypoints are pointing
	//and where they are
	public void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "waypoint.tiff", true);
		Gizmos.DrawLine(transform.position, transform.position+transform.forward);
	}
	#endregion
	#region Supporting Methods
	IEnumerator Conversation(EnemyScript enem, WaypointAction action){
		action.ActionDone = false;
		// Within 10 units the unique conversation starts. Otherwise the coroutine waits 2 seconds,
		// and then waits as long as uniqueConvRunning stays true.
		if(enem.distToPlayer < 10.0f)
			enem.UniqConv(action.convPack, action);
		else
			yield return new WaitForSeconds(2.0f);
		while(enem.uniqueConvRunning){
			yield return null;
		}
		action.ActionDone = true;
	}
	IEnumerator Speak(EnemyScript enem, WaypointAction action){
		action.ActionDone = false;
		// Within 5 units the voice line plays. Otherwise the coroutine waits 1 second. Either way
		// it finishes once SpeakSource stops playing.
		if(enem.distToPlayer < 5.0f)
			enem.Speak(action.voiceLine, false);
		else
			yield return new WaitForSeconds(1.0f);
		while(enem && (enem.SpeakSource && enem.SpeakSource.isPlaying))
		{
			yield return null;
		}
		action.ActionDone = true;
	}
	IEnumerator Wait(EnemyScript enem, WaypointAction action){
		action.ActionDone = false;
		// val01 is the idle time in seconds.
		yield return new WaitForSeconds(action.val01);
		action.ActionDone = true;		
	}
	IEnumerator Grab(EnemyScript enem, WaypointAction action){
		action.ActionDone = false;
		enem.GrabItem(action.obj01.GetComponent<Item>());
		// Finishes once the NPC leaves the Normal state.
		while(enem.state == EnemyScript.State.Normal){
			yield return null;
		}
		action.ActionDone = true;
	}
	///	state = [true: grab, false: drop]	///
	IEnumerator GrabDrop(EnemyScript enem, WaypointAction action, bool state){
		// When obj01 is null the action completes at once. Otherwise the NPC walks to obj01 (grab)
		// or to pos01 (drop) and plays the Grab animation.
		action.ActionDone = false;
		if(action.obj01 != null){
			enem.grabber.animate = false;
			enem.BreakAnim();			
			enem.SetState(EnemyScript.State.Distracted);
			
			// Distance is measured on the ground plane only (y zeroed) and passed to the animator
			// as Dist.
			float dist = 0.0f;
			enem.LookAt(2.0f, action.obj01.transform);			
			if(state){
				dist = Vector3.Distance(new Vector3(enem.transform.position.x, 0.0f, enem.transform.position.z),
				                          new Vector3(action.obj01.position.x, 0.0f, action.obj01.position.z));//turn on animation offset
				enem.nav.SetDestination(action.obj01.transform.position);
			}else{
				dist = Vector3.Distance(new Vector3(enem.transform.position.x, 0.0f, enem.transform.position.z),
				                          new Vector3(action.pos01.x, 0.0f, action.pos01.z));//turn on animation offset
				enem.nav.SetDestination(action.pos01);
			}
			while(!enem.AgentDone()){
				yield return null;
			}
			enem.nav.Stop();
			
			while(enem.animatr.IsInTransition(0)){
				yield return null;
			}
				
			// Height is obj01's height above this waypoint, in both the grab and the drop case.
			// The Grab bool is pulsed for 0.1 seconds to trigger the clip.
			enem.animatr.SetFloat("Height", action.obj01.transform.position.y - transform.position.y);
			enem.animatr.SetBool("Grab", true);
			enem.animatr.SetFloat("Dist", dist);
			yield return new WaitForSeconds(0.1f);
			enem.animatr.SetBool("Grab", false);	
			
			// The clip is watched until it is 80% through. From 30% onward the pickup or drop is
			// attempted, and the isFull checks keep it to a single time.
			while(enem.animatr.IsInTransition(0) || enem.animatr.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f){
				if(state){
					if(!enem.grabber.isFull() && !enem.animatr.IsInTransition(0)){
						if(enem.animatr.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.3f){
							enem.grabber.PickUp(action.obj01);	
						}
					}
				}
				else{
					if(enem.grabber.isFull() && !enem.animatr.IsInTransition(0)){
						if(enem.animatr.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.3f){
							enem.grabber.Drop(action.pos01, action.pos02);	
						}
					}
				}
				yield return null;
			}
			yield return new WaitForSeconds(1.0f);
			
			// After a one-second pause, navigation resumes and the state from before the action is
			// restored.
			enem.nav.Continue();
			enem.SetState(enem.lastState);											
		}
		action.ActionDone = true;
	}
	IEnumerator Use(EnemyScript enem, WaypointAction action, bool useWith = false){
		// Pushes compellingWait five seconds ahead and puts the NPC in the Using state while it
		// faces obj01.
		enem.compellingWait = Time.time + 5.0f;
		action.ActionDone = false;
		enem.SetState(EnemyScript.State.Using);
		enem.LookAt(5.0f, action.obj01);
		
		Debug.Log(action.obj01);
		Debug.Log("Continueing shit.");
		
		// The item found under obj01 is recorded as lastUsedItem, and also as lastUsedCompItem
		// when it has the Compelling property.
		if(action.obj01) enem.lastUsedItem = action.obj01.GetComponentInChildren<Item>();
		if(enem.lastUsedItem && enem.lastUsedItem.CheckType(Item.PropertyType.Compelling)){
			enem.lastUsedCompItem = enem.lastUsedItem; 
		}
			
		if(enem && enem.nav && action.obj01)
			enem.nav.TurnTowards(action.obj01.position-enem.transform.position);
		yield return new WaitForSeconds(1.0f);
		// The wait is at least one second, then continues until the agent has arrived and finished
		// turning.
		while(!enem.AgentDone() || enem.nav.Turning){
			yield return null;
		}
		if(enem) enem.animatr.CrossFade("Use", 0.5f);
		yield return new WaitForSeconds(0.25f);		
		if(action.obj01){
			// The message is sent 0.25 seconds into the 0.5-second crossfade. With boolVal1 set,
			// an item already marked is_used is left alone.
			if(!action.boolVal1 || !action.obj01.GetComponentInChildren<Item>().is_used)
				if(useWith)
					action.obj01.SendMessage("UseEnemyWith", enem, SendMessageOptions.DontRequireReceiver);
				else
					action.obj01.SendMessage("UseEnemy", enem, SendMessageOptions.DontRequireReceiver);
		}
		// The right-hand weight rises by 0.5 per second while the Use state plays and stops rising
		// once it reaches 0.25, which takes about 0.5 seconds. It then falls by 2 per second, so
		// it is gone in about 0.125 seconds.
		float weight = 0.0f;
		while(enem && enem.animatr && (enem.animatr.IsInTransition(0) || enem.animatr.GetCurrentAnimatorStateInfo(0).IsName("Use"))){
			if(weight < 0.25f) weight += Time.deltaTime*0.5f;
			if(enem) enem.RightHand(weight, 0.0f, action.obj01);
			yield return null;
		}
		while(weight > 0.0f){
			weight -= Time.deltaTime*2.0f;
			if(enem) enem.RightHand(weight, 0.0f, action.obj01);
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		if(enem) enem.SetState(enem.lastState);
		action.ActionDone = true;
	}
	IEnumerator Next(EnemyScript enem, WaypointAction action){
		//this action just waits until the NPC is close to the next Waypoint.  start it off and set it true at the end
		action.ActionDone = false;
		
		// Completes when AgentDone() reports the agent has arrived.
		while(!enem.AgentDone()){
			yield return null;
		}
		
		action.ActionDone = true;
	}
	//This function is used to check if the waypoint leo is walking towards is used.
	IEnumerator Check(EnemyScript enem, WaypointAction action){
		Debug.Log("Checking object usage");
		action.ActionDone = false;
		// Polls for about one second. On a hit, every extra action is dispatched and the poll
		// ends. Either way the action is then marked done.
		float timer = 1.0f;
		while(timer > 0.0f){
			if(action.useItem != null && action.useItem.CheckUsed()){
				Debug.Log("Detected object usage.");
				foreach(WaypointAction extra in extraActions){
					ChooseAction(enem, extra);
				}
				break;
			}
			timer -= Time.deltaTime;
			yield return null;
		}
		action.ActionDone = true;	
		Debug.Log("End of Checking object usage");
	}
	
	IEnumerator CheckMark(EnemyScript enem, WaypointAction action){
		action.ActionDone = false;
		// Same one-second poll as Check, but it tests CheckMarked.
		float timer = 1.0f;
		while(timer > 0.0f){
			if(action.useItem != null && action.useItem.CheckMarked()){
				foreach(WaypointAction extra in extraActions){
					ChooseAction(enem, extra);
				}
				break;
			}
			timer -= Time.deltaTime;
			yield return null;
		}
		action.ActionDone = true;
	}
	IEnumerator OperatorExtraActions(EnemyScript enem, WaypointAction action, WaypointAction.Operand oper){
		action.ActionDone = false;
		// Child actions run in list order, each awaited before the next. Those whose lOperator
		// does not match oper are skipped but still reset.
		foreach(WaypointAction childAction in action.childActions){
			if(!actionRunning)
				break;
			
			if(action != null){
				if(oper == childAction.lOperator){
					ChooseAction(enem, childAction);
					while(!childAction.ActionDone && actionRunning){
						yield return null;
					}
				}				
				childAction.ActionDone = false;							
			}			
		}		
		action.ActionDone = true;
	}
	#endregion
	
	// To avoid a memory leak if something references a waypoint 
	// that has been destroyed. Currently used for minigames.
	public void OnDestroy(){
		// Destroys the game object of every waypoint listed on each action, then drops both action
		// lists.
		foreach (WaypointAction waypointAction in actions){
			if(waypointAction.waypoints.Count > 0){
				for (int i = 0; i < waypointAction.waypoints.Count; i++){
					DestroyImmediate(waypointAction.waypoints[i].gameObject);
				}
			}
		}
		
		actions = null;
		extraActions = null;
	}
}
