/*
 * Drives one non-player character as a Unity component: Start builds and tunes the components,
 * colliders, audio, ragdoll and bone references the character needs, and Update runs a per-frame
 * state machine over the `state` field. Each Update is skipped while the chapter is complete or
 * during a short start-up delay. After that it dispatches on `state` to detection, patrol, chase,
 * panic, escape or death handling, then always runs the burn/shock death check, fall check and
 * facial animation. The branches share fields such as suspicionvalue, isPlayer, distToPlayer and
 * several timers, and they move between states through SetState. HostileMode and GrabPlayer raise
 * the character to the Aggressive chase, and the chase ends by returning it to Normal.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using SmartLocalization;

public partial class EnemyScript : MonoBehaviour
{
	#region Variables
	
	//AI Initialization
	[HideInInspector]
	public Gender gender = Gender.None;
	/// <summary>
	/// Read by no code in this part of the class.
	/// </summary>
	private MaterialType myMat;

	[HideInInspector]
	public State state = State.Normal;
	[HideInInspector]
	public State lastState = State.Normal;
	[HideInInspector]
	private float startWait = 1f;
	[HideInInspector]
	public BillboardEnum billboardState;
	[HideInInspector]
	[MultilineAttribute]
	public string description = "No Description..";
	[HideInInspector]
	public string myname = "Jack";
	[HideInInspector]
	public Transform exitPoint;
	[HideInInspector]
	public Transform head;
	[HideInInspector]
	public Transform jaw;
	[HideInInspector]
	public Transform rightHand;
	[HideInInspector]
	public Transform leftHand;
	[HideInInspector]
	public Transform hips;
	[HideInInspector]
	public Transform rightFoot;
	[HideInInspector]
	public AudioSource SpeakSource;
	[HideInInspector]
	private AudioSource stepSource;
	[HideInInspector]
	public Voicepack voicepack;
	[HideInInspector]
	private float greetingTimer = 0.05f;
	/// <summary>
	/// Time after which the character may talk again. Start sets it 5 to 19 seconds ahead
	/// (Random.Range with ints excludes the upper bound). The Normal, Panic and Insane branches
	/// push it 4 to 9 seconds ahead.
	/// </summary>
	[HideInInspector]
	private float speakRandomizer;
	
	/// <summary>
	/// Snapshots taken in Start of the initial position, rotation, state and strike count, so the
	/// character's starting setup can be referred back to.
	/// </summary>
	[HideInInspector]
	private Vector3 startPos;
	[HideInInspector]
	private Quaternion startRot;
	[HideInInspector]
	private State startState;
	[HideInInspector]
	private int startStrikes;
	[HideInInspector]
	public MissionComplete missionComplete;
	[HideInInspector]
	public Animator animatr;
	[HideInInspector]
	public EnemyMovement nav;
	[HideInInspector]
	public CharacterController controller;
	[HideInInspector]
	private RuntimeAnimatorController animContrl;
	[HideInInspector]
	public PickerUpper grabber;
	
	[HideInInspector]
	public WaypointContainer waypointContainer;
	[HideInInspector]
	private WaypointContainer oldWaypoints;
	[HideInInspector]
	public WaypointContainer madnessContainer;
	[HideInInspector]
	public Waypoint currentWaypoint;
	[HideInInspector]
	public int curWaypInt;
	[HideInInspector]
	private float waitForPatrol;
	
	[HideInInspector]
	private bool ragdollEnabled;
	[HideInInspector]
	public Ragdoll ragdoll;
	[HideInInspector]
	public Transform minimapMark;
	
	/// <summary>
	/// Waypoints for patrolling. When a waypointContainer is set, Start replaces this with the
	/// container's own Waypoints list, so both share one list object.
	/// </summary>
	public List<Waypoint> Patrolling = new List<Waypoint>();
	
	//Altering AI
	[HideInInspector]
	private float InvTimer;
	public bool is_detecting = true;
	[HideInInspector]
	public int MissionComplete = -1;
	[HideInInspector]
	public int subMissionComplete = -1;
	[HideInInspector]
	public int strikes = 5;
	[HideInInspector]
	public List<Color> matColors = new List<Color>();
	List<Material> skinMaterials = new List<Material>();
	public float greetDist = 1.5f;
	[HideInInspector]
	private int investigateNum;
	[HideInInspector]
	private Transform billboard;
	[HideInInspector]
	private float hearReaction;
	
	//Detection
	[HideInInspector]
	public bool detected;
	/// <summary>
	/// Applies to detectedTimer. Update counts it down while detected is set and the state is not
	/// Normal. When it drops below zero the billboard clears and the timer resets to 1 second.
	/// </summary>
	[HideInInspector]
		
	public float detectedTimer;
	[HideInInspector]
	public int panicvalue;
	[HideInInspector]
	public int suspicionvalue;
	[HideInInspector]
	private float susTimer;
	[HideInInspector]
	private float detectTimer;
	[HideInInspector]
	private float detectionAngle = 65f;
	[HideInInspector]
	private float detectionDistance = 6.5f;
	/// <summary>
	/// Bitmask built in Start from the Lucius, EnemyBase and Mindcontrol layers.
	/// </summary>
	[HideInInspector]
	private LayerMask checkMask;
	/// <summary>
	/// Bitmask built in Start from the Default, Walls, Floors and Door layers.
	/// </summary>
	[HideInInspector]
	private LayerMask checkMaskReverse;
	[HideInInspector]
	private Transform LookAtTrans;
	[HideInInspector]
	private bool isPlayer;
	[HideInInspector]
	private float endDistract;
	[HideInInspector]
	private Transform lookBase;
	public GameObject grabLocation;
	[HideInInspector]
	private float FallTimer;
	[HideInInspector]
	private bool caught;
		
	//Hearing
	[HideInInspector]
	public float volume = 40f;
	[HideInInspector]
	public float frqLow = 100f;
	[HideInInspector]
	public float frqHigh = 200f;
	/// <summary>
	/// Sample count for the hearing/lip-sync buffer; Start allocates freqData with this length
	/// (256).
	/// </summary>
	private int nSamples = 256;
	private int fMax = 24000;
	private int sizeFilter = 5;
	
	//AI Reaction
	[HideInInspector]
	private Vector3 newTarget = Vector3.zero;
	[HideInInspector]
	
	private Vector3 lookAtDir = Vector3.forward;
	[HideInInspector]
	
	private Vector3 curLookDir = Vector3.forward;
	[HideInInspector]
	private float lWeight;
	[HideInInspector]
	private float rWeight;
	public List<Item> Inventory = new List<Item>();
	[HideInInspector]
	private List<Transform> MuscleObjects = new List<Transform>();
	private int InvCapacity = 4;
	[HideInInspector]
	private Transform LeftAttachTransform;
	[HideInInspector]
	private Transform RightAttachTransform;
	[HideInInspector]
	private float lTimer;
	public List<GameObject> MyDangerList = new List<GameObject>();
	public List<GameObject> MyPanicList = new List<GameObject>();
	public float compellingWait = 2f;
	[HideInInspector]
	private bool lookAtTarget;
	[HideInInspector]
	private bool isDead;
	private float facialmultiplier = 0.75f;
	private float deathVelTimer = 0.4f;
	
	//Misc.
	[HideInInspector]
	public float distToPlayer;
	[HideInInspector]
	public float distToWaypoint;
	private Vector3 detectionPos = Vector3.zero;
	private float checkTimer = 3f; //check detection every X seconds
	private float dodgeDot = 0.95f;
	private float scareDot = 0.75f;
	[HideInInspector]
	private float lookangle;
	private float deathhacktimer;
	public GameObject enableOnDeath;
	[HideInInspector]
	public List<Transform> DeathList = new List<Transform>();
	private bool detectionLogged;
	
	public EnemyData Data;
	private Vector3 supPos = Vector3.zero;
	public List<ConversationPack> conversations = new List<ConversationPack>();
	private string currentname = string.Empty;
	private float hearRadius = 6f;
		
	//audio
	private float[] freqData;
	//soundpass
	private float[] filter;
	private float filterSum;
	private float mouthOpen;
	int posFilter;
	int qSamples;
	
	[HideInInspector]
	public Rigidbody[] bodies;
	[HideInInspector]
	public GameObject heatVisionMesh;
	
	//checks
	Renderer rend;
	
	public float SelectSitSequence;
	public GameObject PlayerObstacle;
	
	private float deathcounter;
	
	private float hostileTimer;
	/// <summary>
	/// Bitmask of the Compelling layer only, set in Start.
	/// </summary>
	private LayerMask itemMask;
	
	public float detectItemTimer;
	private Transform itemTrans;
	private bool startedInvestigation;
	private GameObject NotifyIcon;
	private PieTimer pieTimer;
	
	private float rRotWeight;
	
	private bool running;
	
	private bool helpDead;
	
	private bool supernaturalhappening;
	
	private float dangerTimer;
	
	private Transform fireDanger;
	
	private bool sitting;
	private bool breakSit;
	private bool breakAnim;
	private bool overrideanim;
	private bool animStarted;
	private bool grabAnim;
	private bool raggydo;
	
	public bool attacking;
	
	private float drawmeters;
	
	private float currentval;
	
	private bool instabilityStarted;
	[HideInInspector]
	public bool uniqueConvRunning;
	
	private bool grabbing;
	
	public Item lastUsedItem;

    public Item lastUsedCompItem;

	private bool burning;

	private bool isSlipping;
	
	private float slipTimer;

	private bool pointeddeathgoing;

	private bool electrified;

	private bool cntRchExting;
	private bool exting;
	#endregion
	
	#region Functions
	// Use this for initialization
	void Start ()
	{
		// A Hackable may carry an alternate prefab. Its CharacterController is removed and its
		// rigidbody made kinematic so that it does not move on its own.
		if(GetComponent<Hackable>())
		{
			GameObject slicer = GetComponent<Hackable>().alternatePrefab as GameObject;
			if(slicer)
			{
				Destroy(slicer.GetComponent<CharacterController>());
				slicer.rigidbody.isKinematic = true;
			}
			else
			{
				Debug.Log("No slicer obj.");
			}
		}
		
		// The Animator has to be fetched first, since every bone lookup below goes through it.
		animatr = GetComponent<Animator>();
		hips = animatr.GetBoneTransform(HumanBodyBones.Hips);
		head = animatr.GetBoneTransform(HumanBodyBones.Head);
		// Head and hips get BodyCollision components tagged with their bone type.
		BodyCollision headBody = head.gameObject.AddComponent<BodyCollision>();
		headBody.type = HumanBodyBones.Head;
		BodyCollision hipsBody = hips.gameObject.AddComponent<BodyCollision>();
		hipsBody.type = HumanBodyBones.Hips;
		jaw = animatr.GetBoneTransform(HumanBodyBones.Jaw);
		rightHand = animatr.GetBoneTransform(HumanBodyBones.RightHand);
		leftHand = animatr.GetBoneTransform(HumanBodyBones.LeftHand);
		rightFoot = animatr.GetBoneTransform(HumanBodyBones.RightFoot);
		
		rend = gameObject.renderer;
		
		if(!Data)
		{
			Data = gameObject.AddComponent<EnemyData>();
		}
		
		lookBase = transform;
		if(!hips.GetComponent<SkinnedMeshRenderer>())
		{
			hips.gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		// Hips get a skinned-mesh bounds box centred like the root mesh but forced to 1.5 units
		// per side. The root object must therefore have a SkinnedMeshRenderer.
		Bounds bounds = new Bounds();
		bounds.center = GetComponent<SkinnedMeshRenderer>().localBounds.center;
		bounds.size = GetComponent<SkinnedMeshRenderer>().localBounds.size;
		bounds.size = new Vector3(1.5f,1.5f,1.5f);
		hips.GetComponent<SkinnedMeshRenderer>().localBounds = bounds;
		
		if(!hips.GetComponent<SkinnedCullingTest>())
		{
			hips.gameObject.AddComponent<SkinnedCullingTest>();
		}
		
		nav = GetComponent<EnemyMovement>();
		controller = GetComponent<CharacterController>();
		// Randomizer gets a value in [0,1], and SitChoose is copied from the inspector value, as
		// Animator parameters.
		animatr.SetFloat("Randomizer",UnityEngine.Random.Range(0f,1f));
		animatr.SetFloat("SitChoose",SelectSitSequence);
		
		// The CharacterController is sized to a 1.8-unit-tall, 0.3-radius capsule centred 1 unit
		// up, so its bottom sits at the feet. The 0 step offset stops it climbing steps on its
		// own.
		if(controller)
		{
			controller.radius = 0.3f;
			controller.height = 1.8f;
			controller.center = new Vector3(0, 1, 0);
			controller.stepOffset = 0f;
			controller.enabled = true;
		}
		// Only max is set, so min stays at its default of 0. The left lower arm bone must carry a
		// HingeJoint, or this line throws.
		JointLimits newJoint = new JointLimits();
		newJoint.max = -135;
		animatr.GetBoneTransform(HumanBodyBones.LeftLowerArm).GetComponent<HingeJoint>().limits = newJoint;
		
		if(GetComponent<AudioSource>())
		{
			SpeakSource = GetComponent<AudioSource>();
		}
		else
 		{
			SpeakSource = gameObject.AddComponent<AudioSource>();
		}
		// Voice audio is limited to 10 units and ignores the global listener volume.
		SpeakSource.maxDistance = 10f;
		SpeakSource.ignoreListenerVolume = true;
		
		if(!GetComponent<AudioLowPassFilter>())
		{
			gameObject.AddComponent<AudioLowPassFilter>();
		}
		
		// The snapshot comes after the inspector-set state and strikes are already in place.
		startPos = transform.position;
		startRot = transform.rotation;
		startState = state;
		startStrikes = strikes;
		
		// A Ragdoll is added when missing, so ragdoll is never null after Start.
		if(!GetComponent<Ragdoll>())
		{
			gameObject.AddComponent<Ragdoll>();
		}
		ragdoll = GetComponent<Ragdoll>();
		
		if(GetComponent<Hackable>()) GetComponent<Hackable>().infillMode = LimbHacker.Infill.Sloppy;
		// The chest is taken out of the severable list when present.
		if(GetComponent<Hackable>() && GetComponent<Hackable>().severables.Contains(animatr.GetBoneTransform(HumanBodyBones.Chest)))
		{
			GetComponent<Hackable>().severables.Remove(animatr.GetBoneTransform(HumanBodyBones.Chest));
		}

		freqData = new float[nSamples];
		
		// Each character gets its own PickerUpper instance from the MainGame grabber prefab. This
		// uses MainGame.Get before the null check further down.
		Transform grabberGO = Instantiate(MainGame.Get.Grabber,transform.position,Quaternion.identity) as Transform;
		grabber = grabberGO.GetComponent<PickerUpper>();
		grabber.Setup(this);
		
		// The first waypoint becomes the current target only when there is at least one.
		if(waypointContainer)
		{
			Patrolling = waypointContainer.Waypoints;
		}
		if(Patrolling.Count > 0)
		{
			currentWaypoint = Patrolling[0];
		}
		
		if(MainGame.Get)
		{
			// Minimap marker is parented to the character and rotated 90 degrees so it lies flat
			// facing up.
			minimapMark = Instantiate(MainGame.Get.EnemyMinimap,Vector3.zero,Quaternion.identity) as Transform;
			minimapMark.transform.parent = transform;
			minimapMark.localPosition = Vector3.zero;
			minimapMark.localRotation = Quaternion.Euler(new Vector3(90,90,0));
		}
		
		// Characters that start dead do not register or hide their inventory items.
		if(state != State.Dead)
		{
			InitInvItems();
		}
		
		GameObject Exit = GameObject.FindGameObjectWithTag("ExitPoint");
		// The scene's ExitPoint-tagged object is used only when no exit point was set in the
		// inspector.
		if(exitPoint == null && Exit != null)
		{
			exitPoint = Exit.transform;
		}
		if(heatVisionMesh == null)
		{
			if(transform.FindChild("HeatVisionMesh"))
			{
				heatVisionMesh = transform.FindChild("HeatVisionMesh").gameObject;
			}
			else
			{
				heatVisionMesh = null;
			}
		}
				
		// Both branches give the capsule the same shape: radius 0.2, height 1.8, centre 1 unit up.
		// That makes it slimmer than the 0.3-radius CharacterController.
		if(!GetComponent<CapsuleCollider>())
		{
			CapsuleCollider p = gameObject.AddComponent<CapsuleCollider>();
			p.radius = 0.2f;
			p.height = 1.8f;
			p.center = new Vector3(0, 1, 0);
		}
		else
		{
			CapsuleCollider co = GetComponent<CapsuleCollider>();
			co.radius = 0.2f;
			co.height = 1.8f;
			co.center = new Vector3(0, 1, 0);	
		}
		
		// Every descendant whose name contains "body" in any letter case is hidden along with all
		// bones of its SkinnedMeshRenderer. Each match must have such a renderer, and matches are
		// kept in MuscleObjects.
		Transform[] ts = GetComponentsInChildren<Transform>();
		foreach(Transform t in ts)
		{
			if(t.name.ToLower().Contains("body"))
			{
				MuscleObjects.Add(t);
				t.gameObject.SetActive(false);
				foreach(Transform bone in t.GetComponent<SkinnedMeshRenderer>().bones)
				{
					bone.gameObject.SetActive(false);
				}
			}
		}

		// Falls back to the Locomotion controller from Resources when no controller is assigned.
		if(GetComponent<Animator>().runtimeAnimatorController == null)
		{
			GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Locomotion") as RuntimeAnimatorController;
		}
		
		// The root rigidbody is made kinematic so physics does not fight the controller and
		// animator.
		if(rigidbody)
		{
			rigidbody.isKinematic = true;
			rigidbody.interpolation = RigidbodyInterpolation.None;
		}
		
		checkMask = 1 << LayerMask.NameToLayer("Lucius") 
								| 1 << LayerMask.NameToLayer("EnemyBase")
								| 1 << LayerMask.NameToLayer("Mindcontrol");
		
		checkMaskReverse = 1 << LayerMask.NameToLayer("Default") 
								| 1 << LayerMask.NameToLayer("Walls")
								| 1 << LayerMask.NameToLayer("Floors")
								| 1 << LayerMask.NameToLayer("Door");
		
		// The two timers are staggered randomly between 1.01 and 1.5 seconds ahead, so many
		// characters spawned together do not all check on the same frame.
		lTimer = Time.time + (1 + UnityEngine.Random.Range(0.01f,0.5f));

        detectItemTimer = Time.time + (1 + UnityEngine.Random.Range(0.01f, 0.5f));

        itemMask = 1 << LayerMask.NameToLayer("Compelling");
		
		// Colours are applied in order only to materials that have _Color, stopping when the list
		// runs out. With materials A(_Color), B(none), C(_Color) and two colours, A gets colour 0
		// and C gets colour 1.
		int i = 0;
		if(matColors.Count > 0)
		{
			foreach(Material mat in gameObject.renderer.materials)
			{
				if(mat.HasProperty("_Color"))
				{
					mat.SetColor("_Color", matColors[i]);
					i++;
					if(i == matColors.Count)
						break;
				}
			}
		}
		
		if(!gameObject.GetComponent<AudioSpeedFix>())
		{
			gameObject.AddComponent<AudioSpeedFix>();
		}
		
		// Collects every rigidbody in the hierarchy, ragdoll limbs included.
		bodies = GetComponentsInChildren<Rigidbody>() as Rigidbody[];
		
		speakRandomizer = Time.time + UnityEngine.Random.Range(5,20);
		
		// BodyGoreHit must exist on the object; it starts disabled.
		BodyGoreHit goreHit = gameObject.GetComponent<BodyGoreHit>();
		goreHit.enabled = false;
		animContrl = animatr.runtimeAnimatorController;
		
		// Registers this character's EnemyData with the save system.
		MainGame.Get.saves.Enemies.Add(Data);
		
		animatr.SetInteger("Gender",(int)gender);

		if(!grabLocation && GetComponentInChildren<GrabLocation>())
		{	
			grabLocation = GetComponentInChildren<GrabLocation>().gameObject;
		}
		
		// Builds a 0.35-radius sphere on the Water layer under the hips, so it follows the body.
		// It is exposed as PlayerObstacle.
		GameObject playerCap = new GameObject("CapsuleCollider");
		playerCap.layer = LayerMask.NameToLayer("Water");
		playerCap.transform.parent = animatr.GetBoneTransform(HumanBodyBones.Hips);
		playerCap.transform.localPosition = Vector3.zero;
		playerCap.transform.localRotation = Quaternion.Euler(0,0,0);
		SphereCollider cap = playerCap.AddComponent<SphereCollider>();
		cap.radius = 0.35f;
		cap.center = Vector3.zero;
		
		PlayerObstacle = playerCap;
	}
	
	/// <summary>
	/// Prepares inventory items: null slots are skipped, items with ID 0 get an ID and save IDs,
	/// and each item is added to the save list if not already there. Each item is then hidden,
	/// since held items are not shown in the world.
	/// </summary>
	public void InitInvItems()
	{
		foreach(Item item in Inventory)
		{
			if(!item)
			{
				continue;
			}
			if(item.GetID == 0)
			{
				item.AllocateID(false);
				item.InitSaveIDs();
			}
			
			if(!MainGame.Get.saves.Items.Contains(item))
			{
				MainGame.Get.saves.Add(item);
			}
			item.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Kills the character from a blast at t. It sets it on fire, sends it into ragdoll pushed away
	/// and upward, and attaches a blood splash to the head facing from the character toward the
	/// blast.
	/// </summary>
	public void Explode(Transform t)
	{
		// The direction away from the blast is tilted upward by adding Vector3.up, for example
		// (1,0,0) becomes about (0.71,0.71,0).
		Vector3 direction = (transform.position - t.position).normalized;
		direction = (direction + Vector3.up).normalized;
		
		
		this.Fire(MainGame.Get.FireSpawn);
		
		// The push is scaled by Time.deltaTime, so its size depends on the frame time.
		DieRagdoll(direction * Time.deltaTime);
		
		// The splash is parented to the head so it follows the ragdolled body.
		Transform blood = Instantiate(MainGame.Get.BloodSplash,head.position,Quaternion.LookRotation(t.position - transform.position)) as Transform;
		blood.parent = head;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Nothing runs once the chapter is complete.
		if(MissionLog.Get && MissionLog.Get.chapterComplete)
		{
			return;
		}
		
		// Every state handler waits until the start-up delay has run out.
		if(startWait > -1)
		{
			startWait -= Time.deltaTime;
			return;
		}
		switch (state)
        {
            case State.Incapacitated:
                if (!ragdoll.ragdolled)
                {
                    deathhacktimer += Time.deltaTime;
                    
                    if (deathhacktimer > 20)
                    {
                        ragdoll.ragdolled = false;
                    }
                }
            break;
            case State.Distracted:
				// The distraction lasts while endDistract counts down, and the character returns
				// to Normal once fewer than 0.1 seconds remain.
				if(endDistract > 0)
				{
					endDistract -= Time.deltaTime;
					if(endDistract < 0.1f)
					{
						Debug.Log("Distract ending");
						SetState(State.Normal);
					}
				}
			break;
			case State.Normal:
				DetectCharacters();
				DetectItems();
				Detection();
				
				// Five or more suspicion points, with the player as the detected character, start
				// the chase.
				if(suspicionvalue >= 5 && isPlayer)
				{
					SetState(State.Aggressive);
				}
				
				// While idle the talk timer is only rescheduled here, with no line spoken.
				if(SpeakSource && !SpeakSource.isPlaying && voicepack != null && Time.time > speakRandomizer)
				{
					speakRandomizer = Time.time + UnityEngine.Random.Range(4,10);
				}
				
				// Patrol runs only when there are waypoints and no animation sequence is running.
				if (Patrolling.Count > 0 && !animStarted)
				{
					PatrolLoop();
				}
			break;
			case State.Investigate:
				DetectCharacters();
				DetectItems();
				Detection();
				
				// Any sitting is marked to break while investigating.
				breakSit = true;
			break;
			case State.Hostile:
				DetectCharacters();
				Detection();
			break;
			case State.Aggressive:
				HostileMode();
			break;
			case State.Mindcontrol:
				if (Player.Get)
				{
					// Mind control is released when the player's mana is gone, the Drop button is
					// held, or channelling stops.
					if ((Player.Get.Mana <= 0f || Input.GetButton("Drop")) || !Player.Get.pSkills.channeling)
					{
						MindControl(false, true);
					}
				}
			break;
			case State.Sitting:
				DetectCharacters();
				Detection();
				DetectItems();
			break;
			case State.Panic:
				if(renderer.isVisible)
                {
                    CamEffects.Get.MadEffect(head);
                }
				// Panic lines play no more often than every 4 to 9 seconds, and only when the
				// voice source is free.
				if(SpeakSource && !SpeakSource.isPlaying && Time.time > speakRandomizer)
				{
					speakRandomizer = Time.time + UnityEngine.Random.Range(4, 10);
					
					if(Audio.Get)
					{
						Speak(Audio.Get.GetVoice(GenericVoiceType.Panic, gender), false);
					}
				}
				
				DetectCharacters();
				// A player within 3 units, after endDistract, makes the character look at them.
				// Once it has turned to face them, PanicRoutine is restarted; stopping by name
				// first keeps only one copy running.
				if(isPlayer && distToPlayer < 3 && Time.time > endDistract)
				{
					LookAt(3f, Player.Get.Head);
					if(nav.TurnTowards(Player.Get.transform.position - transform.position))
					{
						StopCoroutine("PanicRoutine");
						StartCoroutine("PanicRoutine");
					}
				}
			break;
			case State.Escape:
				EscapeState();
			break;
			case State.Dead:

                if (MainGame.Get)
                {
                    // A dead body keeps triggering a supernatural event of radius 5 at its
                    // position every frame.
                    MainGame.Get.Supernatural(transform.position, 5f, false);
                }
				
				// If the body has not gone ragdoll after 20 seconds dead, the ragdoll is forced on
				// and the timer restarts.
				if(!ragdoll.ragdolled)
				{
					deathhacktimer += Time.deltaTime;
					if(deathhacktimer > 20)
					{
						ragdoll.EnableRagdoll();
						deathhacktimer = 0;
					}
				}
					
			break;
			case State.Tutorial:
				DetectItems();
			break;
			case State.Talking:
				DetectCharacters();
				DetectItems();
				Detection();
			break;
			case State.Using:
				DetectCharacters();
				Detection();
			break;
			case State.Insane:
				if(SpeakSource && !SpeakSource.isPlaying)
				{
					distToPlayer = Vector3.Distance(Player.Get.transform.position,transform.position);
					// A new line is also allowed when the timer sits more than 11 seconds ahead,
					// for example a 19-second value left by Start. That caps the wait at the
					// Insane range.
					if(Time.time > speakRandomizer || Time.time < speakRandomizer - 11f)
					{
						speakRandomizer = Time.time + UnityEngine.Random.Range(4, 10);
						if (Audio.Get)
						{
							if (voicepack) Speak(voicepack.MeetPlayer, false, false);
						}
					}
				}
				PatrolLoop();
			break;
		}
		// These run every frame after the state branch, whatever the state.
		CheckDeadHacks();
		CheckFalling();
		SupSeq();
		FacialAnimations();
		
		// Shows the hostile billboard while detected outside Normal, and after the timer expires
		// clears it and speaks a Wondering line.
		if(detected && state != State.Normal)
		{
			detectedTimer -= Time.deltaTime;
			if(!billboard)
			{
				SetBillboard(BillboardEnum.Hostile);
			}
			if(detectedTimer < 0)
			{
				SetBillboard(BillboardEnum.None);
				if(voicepack != null) Speak(voicepack.Wondering,false,false);
				detected = false;
				detectedTimer = 1;
			}
		}
	}
	
	/// <summary>
	/// Time spent burning or electrified adds up in deathcounter, and after more than 10 seconds
	/// the character dies as a ragdoll. The counter is not cleared when burning or shocking stops,
	/// so separate episodes add together.
	/// </summary>
	void CheckDeadHacks()
	{
		if(burning || electrified)
		{
			deathcounter += Time.deltaTime;
		}
		if(deathcounter > 10)
		{
			DieRagdoll();
			deathcounter = 0;
		}
	}
	
	/// <summary>
	/// Runs the Aggressive chase each frame, unless the character is ragdolled or the chapter is
	/// complete. The character chases while the player is detected and visible. It grabs the player
	/// at close range, and gives up after 5 seconds without the player to go home.
	/// </summary>
	private void HostileMode()
	{
        if((ragdoll && ragdoll.ragdolled) || (MissionLog.Get && MissionLog.Get.chapterComplete))
		{
			return;
		}
		// Movement resumes if it was stopped, except while burning or electrified.
		if(nav && nav.stopMovement && !burning && !electrified)
		{
			nav.Continue();
		}
		if(Player.Get)
		{
			distToPlayer = Vector3.Distance(Player.Get.transform.position, transform.position);
		}
		else
		{
			distToPlayer = 0;
		}
		
		if(Player.Get && !Player.Get.Busted)
		{
			DetectCharacters();
			Detection();
		}
		
		if(!Player.Get.Busted)
		{
			// Chasing requires the player to be detected, to be the character this enemy saw, and
			// not invisible.
			if(Player.Get.Detected && isPlayer && !Player.Get.invisible)
			{
				if(1.5f < distToPlayer)
				{
					// Above 2 suspicion points the character runs. Every chase frame resets
					// dangerTimer to 5 seconds.
					if(2 < suspicionvalue)
					{
						Run();
					}
					nav.SetDestination(Player.Get.transform.position);
					dangerTimer = 5;
				}
				else if(1.5f > distToPlayer)
				{
					// Within 1.5 units the grab starts only when the path is complete and under
					// 0.75 units remain. At exactly 1.5 units neither branch runs.
					if(nav.nav.path.status == NavMeshPathStatus.PathComplete && nav.nav.remainingDistance < 0.75f)
					{
						StopRun();
						StartCoroutine(GrabLucius());
					}
				}
				
			}
			else
			{
				// With the player lost, dangerTimer counts down from its last value of 5. At zero
				// the character stops running, goes back to Normal and heads home.
				if(dangerTimer <= 0)
				{
					Debug.Log("Going to change state to normal from danger ending");
					SetState(State.Normal);
					nav.Continue();
					StopRun();
					ReturnHome();
					Debug.Log("Stopped Busted");
	            }
	            else
	            {
					dangerTimer -= Time.deltaTime;
	            }
			}
		}

	}
	
	/// <summary>
	/// Forces the chase: it sets suspicion to the Aggressive threshold of 5, flags the player as a
	/// suspect with an on-screen warning, and plays a Wondering line if a voicepack exists plus a
	/// HUD sound.
	/// </summary>
	public void GrabPlayer()
	{
		suspicionvalue = 5;
		SetState(State.Aggressive);
		// Suspicion is checked after SetState, so the text appears only if it is still 5.
		if(suspicionvalue == 5)
		{
			Player.Get.SetScreenText("YOU ARE A SUSPECT!");
		}
		Player.Get.isSuspect = true;
		if(voicepack)
		{
			Speak(voicepack.Wondering, false, false);
		}
		Audio.Get.HudSound(Audio.Get.HudSnd_Supernatural);
	}
	
	#endregion
}
