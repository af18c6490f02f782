/*
 * Runs a boss whose behaviour depends on bossState. In MID it walks shielded, knocks the player
 * back on contact and dies to a single unshielded hit. In END it runs a scripted sequence (shoot,
 * magic wind-up, jump to a marker), then chases the player and throws fireballs while a health bar
 * tracks damage. Update advances this state machine each frame, while OnTriggerEnter, Salt and
 * public methods such as Throw, Stomp and Step feed in events. Hits go through RealHit, which
 * starts the death path and schedules ActivateEscape to complete the mission and hide the object.
 * Save and Load round-trip the boss's position, rotation and mystate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossScript : MonoBehaviour
{
	/// <summary>
	/// Selects which branch of Update, Throw, RealHit and ActivateEscape runs; Update has no case
	/// for NONE, so a NONE boss does nothing per frame.
	/// </summary>
	public enum BossState
	{
		NONE,
		MID,
		END
	}

	/// <summary>
	/// The order of these values matters: Throw tests mystate &gt; JUMP, which matches FIGHTING and
	/// DEAD.
	/// </summary>
	public enum MyState
	{
		WAITING,
		SHOOT,
		WAITFORJUMP,
		JUMP,
		FIGHTING,
		DEAD
	}

	private EnemyMovement move;

	private Animator anim;

	private NavMeshAgent nav;

	public BossState bossState = BossState.END;

	private EnemyScript.State state = EnemyScript.State.Hostile;

	public MyState mystate;

	[HideInInspector]
	public Transform head;

	public int id { get; set; }

	public bool Shielded = true;

	/// <summary>
	/// Seconds left before the shield or the knockback cooldown ends. In MID it also drives the
	/// weight of animator layer 3, and in FIGHTING a value below zero lets the boss chase and knock
	/// back again.
	/// </summary>
	private float shieldreturn = 12f;

	/// <summary>
	/// Absolute Time.time deadline for the next scripted step in END, or for the next throw while
	/// FIGHTING.
	/// </summary>
	private float nextActionTime = 10f;

	public string myname = "ISAAC GILLMORE";

	public string description = "Your evil brother from another mother.";

	public int Health = 100;

	public Voicepack voicepack;

	[HideInInspector]
	public AudioSource SpeakSource;

	private float distToPlayer;

	private float nextCheck;

	/// <summary>
	/// Counts Stomp calls so that every third one also spawns an explosion.
	/// </summary>
	private int stomps;

	public PieTimer HealthBar;

	public GameObject Shield;

	public GameObject ShieldEffect;

	public GameObject ShieldSphere;

	public GameObject StompEffect;

	public GameObject Fireball;

	public GameObject Explosion;

	public GameObject EscapeEffects;

	public GameObject EscapeEffectsEND;

	public GameObject ScreamEffect;

	public GameObject DeathCam;

	public GameObject myCam;

	public GameObject IsacFirstFireball;

	public GameObject JumpTarget;

	public GameObject UpVersion;

	public GameObject DownVersion;

	public GameObject AnimatedVersion;

	public GameObject enemyref;

	public List<AudioClip> mylines = new List<AudioClip>();

	public AudioClip MagicSound;

	public bool ImmuneToSaltCan;

	private bool shotdone;

	/// <summary>
	/// Time.time before which OnTriggerEnter ignores all contacts, giving one second between
	/// handled triggers.
	/// </summary>
	private float nextTriggerTime;

	/// <summary>
	/// Once set, Update skips the combat logic in both boss states.
	/// </summary>
	private bool dying;

	/// <summary>
	/// Time.time before which RealHit in the END state ignores further hits.
	/// </summary>
	private float nextRealHit;

	private int Fireballanim;

	/// <summary>
	/// Earliest Time.time for the next idle voice line; PlaySound sets it to the clip length plus a
	/// delay.
	/// </summary>
	private float nextTalk;

	private bool turned;

	/// <summary>
	/// Guards the WAITFORJUMP and JUMP steps so their animation or coroutine starts only once per
	/// step.
	/// </summary>
	private bool started;

	private bool introdone;

	private AudioSource stepSource;

	public int MissionToComplete = -1;

	/// <summary>
	/// Value the health bar currently shows; it eases toward Health in MoveHealthBar.
	/// </summary>
	private float shownHealth = 100f;

	private void Awake()
	{
		HealthBar = GetComponentInChildren<PieTimer>();
		if (HealthBar)
		{
			HealthBar.tmpTimer = 100f;
		}
	}

	private void Start()
	{
		// The up and down variants are detached so they stay where they were placed when the boss
		// moves.
		if (UpVersion)
		{
			UpVersion.transform.parent = null;
		}
		if (DownVersion)
		{
			DownVersion.transform.parent = null;
		}
		move = GetComponent<EnemyMovement>();
		nav = GetComponent<NavMeshAgent>();
		anim = GetComponent<Animator>();
		head = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
		SpeakSource = base.gameObject.AddComponent<AudioSource>();
		// Start pushes the first scripted deadline five seconds past the current time.
		nextActionTime = Time.time + 5f;
		if (bossState == BossState.END)
		{
			anim.Play("Idle");
		}
	}

	public void Throw()
	{
		// In MID the velocity is the raw offset to the player times ten, so the speed grows with
		// distance: a player 5 m away gets a 50 units/s throw.
		if (bossState == BossState.MID)
		{
			turned = false;
			GameObject fireball = (GameObject)UnityEngine.Object.Instantiate(Fireball, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
			fireball.rigidbody.velocity = (Player.Get.transform.position - base.transform.position) * 10f;
		}
		else if (mystate > MyState.JUMP)
		{
			UnityEngine.Object.Instantiate(Fireball, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
			if (Health < 50)
			{
				GameObject homingFireball = (GameObject)UnityEngine.Object.Instantiate(Fireball, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
				homingFireball.GetComponent<EffectSettings>().MoveSpeed = 2.5f;
				homingFireball.GetComponent<EffectSettings>().IsHomingMove = true;
				homingFireball.GetComponent<EffectSettings>().Target = Player.Get.Head.gameObject;
			}
		}
		else if (mystate == MyState.SHOOT && !shotdone)
		{
			shotdone = true;
			Debug.Log("Throw Started!");
			IsacFirstFireball.SetActive(true);
			myCam.SetActive(true);
		}
	}

	public void Salt()
	{
		// Salt hits are ignored when ImmuneToSaltCan is set.
		if (!ImmuneToSaltCan)
		{
			Debug.Log("Salt die");
			SaltDie();
		}
		else
		{
			Debug.Log("Immune to salt.");
		}
	}

	public void SaltDie()
	{
		if (anim)
		{
			// In MID the salt kills directly through MidDeath and advances the linked enemy's
			// waypoint. Otherwise it counts as a real hit pushed toward the player, which in END
			// costs health and is subject to the three-second cooldown.
			if (bossState == BossState.MID)
			{
				dying = true;
				anim.Play("IsacThroatEnd");
				MidDeath();
				if (enemyref)
				{
					enemyref.GetComponent<EnemyScript>().BreakAnim();
					enemyref.GetComponent<EnemyScript>().NextWaypoint();
				}
				Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
				if (Audio.Get.GenericVoicepack)
				{
					StartCoroutine(PlaySound(Audio.Get.GetVoice(GenericVoiceType.Hit, Gender.Male), 1f, true, false));
				}
			}
			else
			{
				Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
				RealHit((Player.Get.transform.position - base.transform.position).normalized * 10f);
				if (Audio.Get.GenericVoicepack)
				{
					StartCoroutine(PlaySound(Audio.Get.GetVoice(GenericVoiceType.Hit, Gender.Male), 1f, true, false));
				}
			}
		}
	}

	public void Stomp()
	{
		// The post-increment compares the old count. Calls one and two raise stomps to 1 and 2;
		// the third sees 2 >= 2, spawns the explosion and resets the count to 0.
		if (stomps++ >= 2)
		{
			stomps = 0;
			UnityEngine.Object.Instantiate(Explosion, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position, Quaternion.identity);
		}
		CamEffects.Get.RedScreen(1f);
		CamEffects.Get.CamShake(75f, 0.25f, 5f);
		GetComponent<CharacterIK>().LookAt(15f, Player.Get.Head);
		Audio.Get.HudSound(MagicSound);
		UnityEngine.Object.Instantiate(StompEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftHand).position, Quaternion.identity);
		UnityEngine.Object.Instantiate(StompEffect, GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand).position, Quaternion.identity);
	}

	public void Knockback(Transform target)
	{
		if (anim)
		{
			// Full weight on layer 3. MID's Update fades it out with shieldreturn, and FIGHTING
			// zeroes it once the cooldown has passed.
			anim.SetLayerWeight(3, 1f);
		}
		CamEffects.Get.RedScreen(1f);
		CamEffects.Get.CamShake(75f, 0.25f, 5f);
		GetComponent<CharacterIK>().LookAt(15f, target);
		Audio.Get.HudSound(MagicSound);
		UnityEngine.Object.Instantiate(StompEffect, target.position, Quaternion.identity);
	}

	private void TowardsPlayer()
	{
		Vector3 direction = Player.Get.transform.position - base.transform.position;
		Quaternion rotation = Quaternion.LookRotation(direction);
		// Only the rotation effectively changes, because the target position is the current one;
		// matching starts at the animation's halfway point.
		if (!anim.isMatchingTarget)
		{
			GetComponent<Animator>().MatchTarget(base.transform.position, rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), 0.5f);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		// Every contact within one second of the last handled one is dropped, even if it would
		// have hit.
		if (!(Time.time < nextTriggerTime))
		{
			nextTriggerTime = Time.time + 1f;
			Debug.Log("Boss triggered");
			if (Shielded && col)
			{
				Debug.Log("Shielded&&col");
				// Slow or non-physics contacts do nothing against the shield; only rigidbodies
				// faster than 1 unit/s register.
				if (col.rigidbody && col.rigidbody.velocity.magnitude > 1f)
				{
					// Salt-named objects kill the boss through the shield only in levels whose
					// name contains the shown text.
					if (col.transform.root.name.ToLower().Contains("salt") && Application.loadedLevelName.Contains("04"))
					{
						SaltDie();
					}
					col.SendMessage("Break", 5, SendMessageOptions.DontRequireReceiver);
					UnityEngine.Object.Instantiate(ShieldEffect, col.transform.position, Quaternion.identity);
					Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
					// The object is bounced away with a random velocity plus 10 units/s of upward
					// velocity.
					col.rigidbody.velocity = UnityEngine.Random.insideUnitSphere * 10f + Vector3.up * 10f;
					ShieldHit();
				}
				else
				{
					Debug.Log("NO ! col.rigidbody&&col.rigidbody.velocity.magnitude");
				}
			}
			else
			{
				Debug.Log("NON Shielded&&col");
				if (col.rigidbody)
				{
					if (col.rigidbody && col.rigidbody.velocity.magnitude > 1f)
					{
						Debug.Log("enough velocity");
						// Half the object's velocity becomes the ragdoll push if this hit kills.
						RealHit(col.rigidbody.velocity / 2f);
					}
				}
				else
				{
					Debug.Log("NO rigidbody");
				}
			}
		}
	}

	private void MagicLight()
	{
		StartCoroutine(MagicLightRoutine());
	}

	private IEnumerator MagicLightRoutine()
	{
		GameObject ob = new GameObject("Light");
		ScreamEffect.SetActive(true);
		StartCoroutine(PlaySound(voicepack.Busted, 1f, true, false));
		Light lt = ob.AddComponent<Light>();
		float intensity = 0f;
		lt.range = 10f;
		// Intensity grows by the frame time, so it reaches 10 after about ten seconds while the
		// light follows six metres above the player.
		while (intensity < 10f)
		{
			ob.transform.position = Player.Get.transform.position + Vector3.up * 6f;
			intensity += Time.deltaTime;
			lt.intensity = intensity;
			yield return null;
		}
		UnityEngine.Object.Destroy(ob);
		yield return new WaitForSeconds(2.5f);
		ScreamEffect.SetActive(false);
	}

	private void ShieldHit()
	{
		// A sphere is spawned only when no Shield object is assigned, and it is parented to the
		// boss so it moves along.
		if (!Shield)
		{
			GameObject sphere = UnityEngine.Object.Instantiate(ShieldSphere, head.transform.position, Quaternion.identity) as GameObject;
			if (sphere)
			{
				sphere.transform.parent = base.transform;
			}
		}
	}

	private void Crounch()
	{
		Debug.Log("Crounch()");
		if (anim)
		{
			anim.SetTrigger("Crounch");
			StartCoroutine(PlaySound(voicepack.Findbody, 1f, true, true));
		}
	}

	private void RealHit(Vector3 vel)
	{
		if (bossState == BossState.END)
		{
			Debug.Log("REAL HIT END");
			// The END boss takes at most one hit every three seconds.
			if (!(Time.time > nextRealHit))
			{
				return;
			}
			nextRealHit = Time.time + 3f;
			// Health starts at 100 and each hit removes 20, so hits one to five take it to 80, 60,
			// 40, 20 and 0. Only a sixth hit, with Health already 0, reaches the death code below.
			if (Health > 0)
			{
				Health -= 20;
				Player.Get.SlowMotion();
				StartCoroutine(PlaySound(voicepack.Wondering, 1f, true, false));
				Crounch();
				return;
			}
			MusicManager.Get.DisableChanging = false;
			MusicManager.Get.ChangeSong("effect_killmusic.wav", false);
			dying = true;
			Player.Get.SlowMotion();
			if (DeathCam)
			{
				DeathCam.SetActive(true);
			}
			StartCoroutine(PlaySound(voicepack.Wondering, 1f, true, false));
			Audio.Get.HudSound(Audio.Get.HudSnd_Death);
			GetComponent<Ragdoll>().EnableRagdoll(vel, head.gameObject);
			mystate = MyState.DEAD;
			// The escape sequence follows one second after the ragdoll starts.
			Invoke("ActivateEscape", 1f);
		}
		else
		{
			// A MID boss has no health check, so the first real hit kills it.
			Debug.Log("REAL HIT MID");
			MusicManager.Get.DisableChanging = false;
			MusicManager.Get.ChangeSong("effect_killmusic.wav", false);
			dying = true;
			Player.Get.SlowMotion();
			if (DeathCam)
			{
				DeathCam.SetActive(true);
			}
			StartCoroutine(PlaySound(voicepack.Wondering, 1f, true, false));
			Audio.Get.HudSound(Audio.Get.HudSnd_Death);
			GetComponent<Ragdoll>().EnableRagdoll(vel, head.gameObject);
			mystate = MyState.DEAD;
			Invoke("ActivateEscape", 1f);
		}
	}

	private void MoveHealthBar()
	{
		if (HealthBar != null)
		{
			HealthBar.tmpTimer = 100f;
			// The bar updates only while the real value is more than 0.1 below the shown one. For
			// example, shown 100, Health 80 and a 0.02 s frame give a lerp factor of 0.1, so the
			// bar moves to 98.
			if (Health < shownHealth - 0.1f)
			{
				if (!HealthBar.gameObject.activeSelf)
				{
					HealthBar.gameObject.SetActive(true);
				}
				shownHealth = Mathf.Lerp(shownHealth, Health, Time.deltaTime * 5f);
				HealthBar.Timer = shownHealth;
			}
		}
	}

	private void EndCut()
	{
		if (DeathCam)
		{
			DeathCam.SetActive(true);
		}
	}

	private void MidDeath()
	{
		Player.Get.SlowMotion();
		StartCoroutine(PlaySound(voicepack.Busted, 1f, true, false));
		Audio.Get.HudSound(Audio.Get.HudSnd_Death);
		if (DeathCam)
		{
			DeathCam.SetActive(true);
		}
	}

	private void DisableMe()
	{
		base.gameObject.SetActive(false);
	}

	private void ActivateEscape()
	{
		if (bossState == BossState.MID)
		{
			// The effects are detached before the boss is disabled five seconds later, so they
			// outlive it.
			EscapeEffects.SetActive(true);
			EscapeEffects.transform.parent = null;
			EscapeEffects.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
			// A MissionToComplete of -1 means no mission is reported.
			if (MissionLog.Get && MissionToComplete > -1)
			{
				MissionLog.Get.DMissionDone(10f, MissionToComplete, -1);
			}
			base.transform.LookAt(base.transform.position - Vector3.forward);
			anim.Play("Knockback");
			Invoke("DisableMe", 5f);
		}
		else
		{
			// END spawns a copy of the effects at the boss's position instead of reusing the
			// object, then hides the boss after two seconds.
			GameObject endEffects = (GameObject)UnityEngine.Object.Instantiate(EscapeEffectsEND, base.transform.position, Quaternion.identity);
			endEffects.SetActive(true);
			if (MissionLog.Get && MissionToComplete > -1)
			{
				MissionLog.Get.MissionDone(MissionToComplete, -1, false);
			}
			Invoke("DisableMe", 2f);
		}
	}

	public void Introduction(int clip)
	{
		// Out-of-range indexes are ignored. This path sets no subtitle and leaves nextTalk
		// unchanged.
		if (mylines.Count > clip)
		{
			PlaySoundFunction(mylines[clip], 1f, true, false);
		}
	}

	public void StartAnim(string name)
	{
		anim.Play(name);
	}

	private void StartIsac()
	{
		mystate = MyState.SHOOT;
	}

	private void Update()
	{
		// JumpToPlayer destroys EnemyMovement and adds a new one, and the destroyed reference
		// compares as null, so it is fetched again here.
		if (!move)
		{
			move = GetComponent<EnemyMovement>();
		}
		// The distance is refreshed at most every 0.1 seconds and shared by the checks below and
		// by the sound code.
		if (Player.Get && nextCheck < Time.time)
		{
			nextCheck = Time.time + 0.1f;
			distToPlayer = Vector3.Distance(Player.Get.transform.position, base.transform.position);
		}
		switch (bossState)
		{
		case BossState.MID:
			// Idle lines in MID start only after the first minute and then use a 10 s gap after
			// each clip.
			if (SpeakSource && !SpeakSource.isPlaying && Time.time > 60f && Time.time > nextTalk)
			{
				StartCoroutine(PlaySound(voicepack.MeetPlayer, 1f, true, false, 10f));
			}
			if (dying)
			{
				break;
			}
			if (!Shielded)
			{
				// While unshielded, layer 3 keeps full weight until shieldreturn drops below one
				// second, then fades to zero. At zero the shield returns and the timer resets to
				// 1.
				shieldreturn -= Time.deltaTime;
				if (anim)
				{
					anim.SetLayerWeight(3, Mathf.Clamp01(shieldreturn));
				}
				if (shieldreturn < 0f)
				{
					Shielded = true;
					Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
					StartCoroutine(PlaySound(voicepack.Wondering, 1f, true, false));
					shieldreturn = 1f;
				}
			}
			// Contact within one metre drops the shield for two seconds and pushes the player
			// away.
			if (distToPlayer < 1f && Time.time > 2f && Shielded)
			{
				Shielded = false;
				Knockback(Player.Get.Head);
				Player.Get.KnockBack();
				UnityEngine.Object.Instantiate(ShieldEffect, base.transform.position, Quaternion.identity);
				Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
				shieldreturn = 2f;
				ShieldHit();
			}
			break;
		case BossState.END:
			MoveHealthBar();
			if (dying)
			{
				break;
			}
			switch (mystate)
			{
			case MyState.WAITING:
				break;
			case MyState.SHOOT:
				// nextActionTime was set 5 s after Start, so the jump sequence begins no earlier than that
				// and then waits 19 s more.
				if (Time.time > nextActionTime)
				{
					MusicManager.Get.ChangeSong("b1s_TakingThehit", true);
					mystate = MyState.WAITFORJUMP;
					nextActionTime = Time.time + 19f;
					if (myCam)
					{
						myCam.SetActive(true);
					}
					anim.Play("Magic");
					started = true;
				}
				break;
			case MyState.WAITFORJUMP:
				if (!started)
				{
					anim.Play("Magic");
					started = true;
				}
				if (Time.time > nextActionTime)
				{
					started = false;
					mystate = MyState.JUMP;
				}
				break;
			case MyState.JUMP:
				// The jump waits until the player is within 30 m.
				if (distToPlayer < 30f && !started && Time.time > 2f)
				{
					started = true;
					Debug.Log("Jump");
					StartCoroutine("JumpToPlayer");
					nextActionTime = Time.time + 5f;
				}
				break;
			case MyState.FIGHTING:
				// During the fight only the down variant stays visible.
				if (AnimatedVersion.activeSelf)
				{
					AnimatedVersion.SetActive(false);
				}
				if (UpVersion.activeSelf)
				{
					UpVersion.SetActive(false);
				}
				if (!DownVersion.activeSelf)
				{
					DownVersion.SetActive(true);
				}
				if (SpeakSource && !SpeakSource.isPlaying && Time.time > nextTalk)
				{
					StartCoroutine(PlaySound(voicepack.MeetPlayer, 1f, true, false));
				}
				// The boss stops chasing while the player is invisible or while the knockback
				// cooldown runs.
				if (!Player.Get.invisible && shieldreturn < 0f)
				{
					move.SetDestination(Player.Get.transform.position + Player.Get.transform.forward);
				}
				// A 1.5 m contact knocks the player back and starts a five-second cooldown, during
				// which the boss does not chase.
				if (distToPlayer < 1.5f && Time.time > 2f && shieldreturn < 0f)
				{
					Knockback(Player.Get.Head);
					Player.Get.KnockBack();
					UnityEngine.Object.Instantiate(ShieldEffect, base.transform.position, Quaternion.identity);
					Audio.Get.HudSound(Audio.Get.HudSnd_CinematicBoom);
					shieldreturn = 5f;
					ShieldHit();
				}
				if (shieldreturn >= 0f)
				{
					shieldreturn -= Time.deltaTime;
				}
				else if (anim)
				{
					anim.SetLayerWeight(3, 0f);
				}
				if (Time.time > nextActionTime && !Player.Get.invisible)
				{
					// Throws start only from the WalkRun state of the base layer.
					if (anim.GetCurrentAnimatorStateInfo(0).IsName("WalkRun"))
					{
						if (anim)
						{
							anim.CrossFade("Throw", 0.5f);
						}
						// The integer Random.Range excludes its upper bound, so the next throw
						// comes 8 or 9 seconds later.
						nextActionTime = Time.time + UnityEngine.Random.Range(8, 10);
						// Values 4 and 5 of 0 to 5, a two-in-six chance, give the fast walk of
						// 1.5; otherwise the speed is 0.3.
						if (UnityEngine.Random.Range(0, 6) > 3)
						{
							move.speed = 1.5f;
						}
						else
						{
							move.speed = 0.3f;
						}
						ScreamEffect.SetActive(true);
					}
				}
				break;
			case MyState.DEAD:
				// DEAD stops all music once, by clearing the flag the first time through.
				if (MusicManager.Get.DisableChanging)
				{
					MusicManager.Get.DisableChanging = false;
					MusicManager.Get.StopAll();
				}
				break;
			}
			break;
		}
	}

	private IEnumerator JumpToPlayer()
	{
		// Movement and the nav agent are removed so MatchTarget can carry the root to JumpTarget.
		// The move is blended between 35% and 55% of the jump animation.
		UnityEngine.Object.Destroy(GetComponent<EnemyMovement>());
		base.transform.LookAt(new Vector3(JumpTarget.transform.position.x, base.transform.position.y, JumpTarget.transform.position.z));
		nav.enabled = false;
		anim.Play("Jump");
		yield return new WaitForSeconds(0.025f);
		Transform jumpLoc = JumpTarget.transform;
		anim.MatchTarget(jumpLoc.position, jumpLoc.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), 0.35f, 0.55f);
		yield return new WaitForSeconds(1.5f);
		Player.Get.SlowMotion();
		// The coroutine waits out any remaining matching before it restores movement, so the
		// landing effects play at the target.
		while (anim.isMatchingTarget)
		{
			yield return null;
		}
		base.gameObject.AddComponent<EnemyMovement>();
		nav.enabled = true;
		Stomp();
		ShieldHit();
		yield return new WaitForSeconds(1f);
		// A five-second cooldown means FIGHTING neither chases nor knocks back right after
		// landing.
		shieldreturn = 5f;
		introdone = true;
		mystate = MyState.FIGHTING;
		base.transform.LookAt(new Vector3(Player.Get.transform.position.x, base.transform.position.y, Player.Get.transform.position.z));
	}

	private IEnumerator TurnTowardsWithAnim(Transform target)
	{
		anim.Play("TargetTurn");
		yield return new WaitForSeconds(0.25f);
		Vector3 relativePos = target.position - base.transform.position;
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		// The turn is matched only after a quarter second, once the TargetTurn state is playing.
		anim.MatchTarget(base.transform.position, rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), 0.35f, 0.55f);
	}

	public void Step()
	{
		// Footsteps play only within five metres of the player.
		if (!MainGame.Get || !Player.Get || !(distToPlayer <= 5f))
		{
			return;
		}
		if (!stepSource)
		{
			stepSource = base.gameObject.AddComponent<AudioSource>();
			stepSource.Stop();
			stepSource.maxDistance = 5f;
			stepSource.rolloffMode = AudioRolloffMode.Linear;
		}
		// A ray is cast downward from one unit above the pivot. Only mesh colliders with a mesh
		// are considered, and the highest hit point wins.
		RaycastHit[] hits = Physics.RaycastAll(new Ray(base.transform.position + base.transform.up, -base.transform.up * 2f), Player.Get.FloorLayer);
		if (hits.Length <= 0)
		{
			return;
		}
		RaycastHit? highestHit = null;
		foreach (RaycastHit hit in hits)
		{
			MeshCollider meshCollider = hit.collider as MeshCollider;
			if (!(meshCollider == null) && !(meshCollider.sharedMesh == null))
			{
				if (highestHit.HasValue)
				{
					if (!(hit.point.y > highestHit.Value.point.y))
					{
						continue;
					}
					highestHit = hit;
				}
				else
				{
					highestHit = hit;
				}
			}
		}
		if (!highestHit.HasValue)
		{
			return;
		}
		MeshCollider floorCollider = highestHit.Value.collider as MeshCollider;
		Mesh sharedMesh = floorCollider.sharedMesh;
		int submeshStart = 0;
		// Submesh index lists are laid end to end, and triangleIndex * 3 is the hit's position in
		// that run. For example, if submesh 0 has 300 indices and triangle 120 is hit, 360 falls
		// in submesh 1, whose material picks the step sound.
		for (int submesh = 0; submesh < sharedMesh.subMeshCount; submesh++)
		{
			int hitIndex = highestHit.Value.triangleIndex * 3;
			if (submeshStart <= hitIndex && hitIndex < submeshStart + sharedMesh.GetTriangles(submesh).Length)
			{
				stepSource.clip = Audio.Get.getStepSound(highestHit.Value.collider.renderer.sharedMaterials[submesh]);
				stepSource.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
				stepSource.Play();
				break;
			}
			submeshStart += sharedMesh.GetTriangles(submesh).Length;
		}
	}

	private AudioSource PlaySoundFunction(AudioClip clip, float vol, bool speak, bool loop)
	{
		if (SpeakSource == null)
		{
			SpeakSource = base.gameObject.AddComponent<AudioSource>();
		}
		// One shared source is restarted for each clip, so a new line cuts off the current one.
		SpeakSource.Stop();
		SpeakSource.volume = vol;
		SpeakSource.loop = loop;
		SpeakSource.clip = clip;
		SpeakSource.Play();
		SpeakSource.maxDistance = 15f;
		SpeakSource.rolloffMode = AudioRolloffMode.Linear;
		return SpeakSource;
	}

	private IEnumerator PlaySound(List<VoiceLine> list, float vol, bool speak, bool loop, float delay = 5f)
	{
		Debug.Log("PlaySound");
		// When nothing can play, nextTalk is left unchanged, so Update may retry the next frame.
		if (list.Count > 0 && !MainGame.Get.CutsceneRunning)
		{
			int rand = UnityEngine.Random.Range(0, list.Count);
			AudioSource source = PlaySoundFunction(list[rand].clip, vol, speak, loop);
			// Subtitles show only when the player is within five metres.
			if (!string.IsNullOrEmpty(list[rand].subtitle.ToString()) && distToPlayer < 5f)
			{
				MainGame.Get.Subtitles(list[rand].subtitle.ToString(), 185f, true);
			}
			nextTalk = Time.time + list[rand].clip.length + delay;
			// The loop ends when the clip finishes or the player moves beyond 20 m. Pausing during
			// a cutscene also ends it, because a paused source is not playing.
			while (source.isPlaying && CalculateSoundPaths())
			{
				if (MainGame.Get.CutsceneRunning)
				{
					source.Pause();
				}
				yield return null;
			}
			if (!speak)
			{
				UnityEngine.Object.Destroy(source);
			}
		}
		else
		{
			Debug.Log("Could not play sound");
		}
	}

	private IEnumerator PlaySound(VoiceLine line, float vol, bool speak, bool loop, float delay = 5f)
	{
		Debug.Log("PlaySound");
		if (line != null && !MainGame.Get.CutsceneRunning)
		{
			AudioSource source = PlaySoundFunction(line.clip, vol, speak, loop);
			if (!string.IsNullOrEmpty(line.subtitle.ToString()) && distToPlayer < 5f)
			{
				MainGame.Get.Subtitles(line.subtitle.ToString(), 185f, true);
			}
			nextTalk = Time.time + line.clip.length + delay;
			while (source.isPlaying && CalculateSoundPaths())
			{
				if (MainGame.Get.CutsceneRunning)
				{
					source.Pause();
				}
				yield return null;
			}
			if (!speak)
			{
				UnityEngine.Object.Destroy(source);
			}
		}
		else
		{
			Debug.Log("Could not play sound");
		}
	}

	public bool CalculateSoundPaths()
	{
		if (!GetComponent<AudioLowPassFilter>())
		{
			base.gameObject.AddComponent<AudioLowPassFilter>();
		}
		// With a wall between the heads, the cutoff drops by 500 Hz per metre. At 4 m it is 5000 -
		// 2000 = 3000 Hz; with a clear line it stays at 5000.
		if (Physics.Linecast(head.position, Player.Get.Head.position, MainGame.Get.WallsMask))
		{
			GetComponent<AudioLowPassFilter>().cutoffFrequency = 5000f - 500f * distToPlayer;
		}
		else
		{
			GetComponent<AudioLowPassFilter>().cutoffFrequency = 5000f;
		}
		if (distToPlayer < 20f)
		{
			return true;
		}
		return false;
	}

	public BossData Save()
	{
		// The rotation is stored as raw quaternion components and the state as its int value; Load
		// casts both back.
		BossData bossData = new BossData();
		bossData.id = id;
		bossData.Enabled = base.gameObject.activeInHierarchy;
		bossData.myState = (int)mystate;
		Debug.Log("Saved boss");
		bossData.x = base.transform.position.x;
		bossData.y = base.transform.position.y;
		bossData.z = base.transform.position.z;
		bossData.qx = base.transform.rotation.x;
		bossData.qy = base.transform.rotation.y;
		bossData.qz = base.transform.rotation.z;
		bossData.qw = base.transform.rotation.w;
		return bossData;
	}

	public void Load(BossData bd)
	{
		if (bd.Enabled)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
		mystate = (MyState)bd.myState;
		// The agent is switched off while the transform is set and then re-enabled, so it picks up
		// the new position.
		if (nav)
		{
			nav.enabled = false;
		}
		base.transform.position = new Vector3(bd.x, bd.y, bd.z);
		base.transform.rotation = new Quaternion(bd.qx, bd.qy, bd.qz, bd.qw);
		if (nav)
		{
			nav.enabled = true;
		}
		if (bossState == BossState.END)
		{
			anim.Play("Idle");
		}
	}

	public void AllocateID(bool instantiated = false)
	{
		// The offset of 500 keeps coordinates positive near the origin. A boss at (0, 0, 0) gets
		// 500 * 500 * 500 = 125,000,000.
		Vector3 offsetPosition = base.transform.position + Vector3.one * 500f;
		id = (int)(offsetPosition.x * offsetPosition.y * offsetPosition.z);
		BossScript clash = MainGame.Get.saves.Bosses.Find((BossScript o) => o.id == id && o != this);
		int tries = 0;
		if (!clash)
		{
			return;
		}
		// While another boss shares clash's id, focus moves to that boss if clash's name hash is
		// lower; otherwise clash's id is raised by one. Each step counts toward a cap of 50.
		while (50 > tries && MainGame.Get.saves.Bosses.Exists((BossScript o) => o != null && o.id == clash.id && o != clash))
		{
			BossScript other = MainGame.Get.saves.Bosses.Find((BossScript o) => o.id == clash.id && o != clash);
			if (clash.name.GetHashCode() < other.name.GetHashCode())
			{
				clash = other;
				tries++;
				continue;
			}
			clash.id++;
			tries++;
		}
		if (50 <= tries)
		{
			Debug.LogError("Error Generating ID >.< " + base.gameObject.name + " " + id);
		}
	}

	public void InfoText()
	{
		// This uses GUILayout, so it must be called during an OnGUI pass. The state shown is the
		// private field, which this class sets to Hostile and never changes.
		GUIStyle style = ((MainGame.Get.DefaultStyle != null) ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle());
		style.fontSize = 12;
		style.wordWrap = true;
		style.normal.textColor = Color.yellow;
		GUILayout.BeginHorizontal();
		GUIH.LabelShd(myname.ToUpper(), style);
		style.normal.textColor = Color.cyan;
		GUILayout.FlexibleSpace();
		GUIH.LabelShd(state.ToString().ToUpper(), style);
		style.fontSize = 10;
		style.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		style.alignment = TextAnchor.MiddleRight;
		style.fontSize = 12;
		style.fontSize = 1;
		GUIH.LabelShd("--------------------------------------------------------");
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = 10;
		style.stretchWidth = true;
		style.normal.background = null;
		GUI.color = Color.white;
		GUILayout.BeginHorizontal();
		GUILayout.BeginHorizontal(GUILayout.Width(230f));
		GUIH.LabelShd(description.ToUpper(), style);
		GUILayout.EndHorizontal();
		style.alignment = TextAnchor.UpperCenter;
		style.normal.textColor = Color.yellow;
		style.fontSize = 12;
		GUILayout.BeginVertical(GUILayout.MaxWidth(50f), GUILayout.MinWidth(50f));
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
}
