/*
 * Runs a scripted conversation once, when something in the player's hierarchy enters this trigger.
 * A single coroutine makes passes over Lines in order: speakers with waypoints are put in Talking
 * state and sent walking, each speaker is waited on to arrive or to turn toward its target, the
 * lines are spoken one by one, and finally the speakers with waypoints are set back to Normal.
 * Every wait also polls checkIfAlive, so if any party in InvolvedParties is missing or dead the
 * waits end early and the speaking pass stops. OnDrawGizmos draws the trigger box and each
 * waypoint's facing in the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TriggerPerson
{
	public EnemyScript enem;

	public TriggerPerson()
	{
	}
}

public class ConversationTrigger : MonoBehaviour
{
	/// <summary>
	/// checkIfAlive reads this list, and an entry with no enemy set counts as dead, which stops the
	/// speaking pass before its first line.
	/// </summary>
	public List<TriggerPerson> InvolvedParties = new List<TriggerPerson>();

	public List<Line> Lines = new List<Line>();

	private bool started;

	public ConversationTrigger()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(base.transform.position, base.transform.localScale);
		foreach (Line line in this.Lines)
		{
			if (line.waypoint)
			{
				Gizmos.DrawLine(line.waypoint.transform.position, line.waypoint.transform.position + line.waypoint.transform.forward);
				Gizmos.DrawIcon(line.waypoint.transform.position, "Chat.tiff");
			}
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		// Roots are compared so any collider under the player counts; started is set before the
		// coroutine starts, so entering again cannot launch a second sequence.
		if (!this.started && col.transform.root == Player.Get.transform)
		{
			this.started = true;
			Debug.Log(base.transform.name + " Started");
			base.StartCoroutine(this.ConversationSequence());
		}
	}

	private IEnumerator ConversationSequence()
	{
		// tmplist makes a speaker with several lines get its Talking state and walk order only
		// once.
		List<Transform> tmplist = new List<Transform>();
		foreach (Line line in this.Lines)
		{
			if (line.who)
			{
				if (!tmplist.Contains(line.who))
				{
					tmplist.Add(line.who);
					EnemyScript enem = line.who.GetComponent<EnemyScript>();
					if (enem && line.waypoint != null && this.checkIfAlive())
					{
						enem.SetState(EnemyScript.State.Talking);
						enem.nav.Continue();
						enem.nav.SetDestination(line.waypoint.transform);
					}
				}
			}
		}
		// Speakers are waited on one after another, not together, and sitting speakers are skipped
		// because they are not sent walking.
		foreach (Line line in this.Lines)
		{
			if (line.who)
			{
				EnemyScript enem = line.who.GetComponent<EnemyScript>();
				if (enem && enem.state != EnemyScript.State.Sitting)
				{
					if (enem != null && line.waypoint != null)
					{
						enem.nav.SetDestination(line.waypoint.transform);
					}
					while (enem && (!enem.AgentDone() && this.checkIfAlive()))
					{
						yield return null;
					}
				}
			}
		}
		// Only lines without a waypoint turn their speaker toward line.target, then wait until the
		// turn is over.
		foreach (Line line in this.Lines)
		{
			if (line.who)
			{
				EnemyScript enem = line.who.GetComponent<EnemyScript>();
				if (enem && enem.state != EnemyScript.State.Sitting)
				{
					if (!line.waypoint)
					{
						if (line.target && enem)
						{
							enem.nav.TurnTowards(line.target.position - enem.transform.position);
						}
						while (enem && (enem.nav.Turning && this.checkIfAlive()))
						{
							yield return null;
						}
					}
				}
			}
		}
		foreach (Line line in this.Lines)
		{
			// Each line first waits for any narration running in MissionLog to finish.
			while (MissionLog.Get.narrationRunning)
			{
				yield return null;
			}
			if (line.who)
			{
				if (!this.checkIfAlive())
				{
					break;
				}
				EnemyScript enem = line.who.GetComponent<EnemyScript>();
				// The pause before a line is 0.1 s plus its delay, e.g. a delay of 0.4 gives 0.5
				// s.
				yield return new WaitForSeconds(0.1f + line.delay);
				bool speaking = false;
				if (enem && this.checkIfAlive())
				{
					if (enem.state == EnemyScript.State.Talking || enem.state == EnemyScript.State.Sitting)
					{
						enem.Speak(line.line, false);
						speaking = true;
					}
				}
				// A speaker who is no longer Talking or Sitting ends the whole conversation: every
				// involved party's speech is stopped and set back to Normal.
				if (!speaking)
				{
					foreach (TriggerPerson p in this.InvolvedParties)
					{
						if (p.enem)
						{
							p.enem.SpeakSource.Stop();
							p.enem.SetState(EnemyScript.State.Normal);
						}
					}
					break;
				}
				// The 0.5 s pause comes before SpeakSource.isPlaying is polled, and the next line
				// starts only once this audio stops or a party dies.
				yield return new WaitForSeconds(0.5f);
				while (enem && (enem.SpeakSource.isPlaying && this.checkIfAlive()))
				{
					yield return null;
				}
			}
		}
		// Only speakers with a waypoint were put in Talking state in the first pass, so only they
		// are reset here.
		foreach (Line line in this.Lines)
		{
			if (line.who)
			{
				EnemyScript enem = line.who.GetComponent<EnemyScript>();
				if (enem && line.waypoint)
				{
					enem.SetState(EnemyScript.State.Normal);
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// True only when every party has an enemy set and that enemy's isAlive returns true; an empty
	/// list counts as alive.
	/// </summary>
	private bool checkIfAlive()
	{
		bool alive = true;
		foreach (TriggerPerson t in this.InvolvedParties)
		{
			if (!t.enem || !t.enem.isAlive())
			{
				alive = false;
				break;
			}
		}
		return alive;
	}
}
