/*
 * Makes a rigidbody object interactive: its list of ItemProperty entries decides how it reacts
 * when used, picked up, dragged, broken, burned, electrified, combined, locked or hit, and each
 * matching event hands that property to MainGame.Get.ChooseAction. Start fixes up physics and runs
 * SetupProp for every property. Break, Combine, Unlock, TriggerCheck and AddProperty queue list
 * changes in removePropList and addPropList, which LateUpdate applies after the frame's loops are
 * done. Update and the collision callbacks handle fall-out recovery, glow, triggers and lethal
 * speeds against enemies and the player. SaveData and InitSaveIDs write state and scene references
 * into ItemData; LoadObject restores plain state and schedules InitData half a second later to
 * reconnect references through SaveID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using SmartLocalization;
using Component = UnityEngine.Component;

/// <summary>
/// Nearly every method reads rigidbody without a null check, so the attribute makes Unity add a
/// Rigidbody whenever this component is added.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Item : MonoBehaviour
{

    /// <summary>
    /// Set by SetupProp when a Compelling property has value02 set; saved and restored through
    /// ItemData.comInst.
    /// </summary>
    public bool compelinstantly { get; set; }

    /// <summary>
    /// MarkUsed flips this value instead of setting it, so a second use turns it back off; InfoText
    /// draws the Usable label dimmed while it is true.
    /// </summary>
    public bool is_used { get; set; } // returns if the item has been used, for buttons/levers and so on

    public bool ResultsRunning { get; set; }

    public bool BeingPicked { get; set; }

    /// <summary>
    /// Shown uppercased by InfoText and InventoryInfo and saved as data.name; LoadObject overwrites
    /// it from the saved name.
    /// </summary>
    public string itemName = "Target:";
    /// <summary>
    /// Start deactivates the object at the end of setup, before the first SaveData, so that first
    /// snapshot is taken while the object is inactive and lacks the ENABLED state.
    /// </summary>
    public bool DisableOnStart;
    /// <summary>
    /// When set, LoadObject leaves position and rotation as they are in the scene instead of
    /// restoring them from the save.
    /// </summary>
    public bool DisablePositionSave;
    /// <summary>
    /// Save id, derived from position by SaveID.PositionID in AllocateID and OnLevelWasLoaded, and
    /// replaced by the saved id in LoadObject; InitData and other items look items up by this
    /// value.
    /// </summary>
    private int id;
    /// <summary>
    /// Start fills this from the object's name hash; the same name-hash matching is used for
    /// usableWithHashes and Combinable targets, so two objects with the same name compare as equal.
    /// </summary>
    public int hash;
    public ItemType type;
    /// <summary>
    /// Start swaps in MainGame's missing-icon texture when this is left empty, so the HUD always
    /// has something to draw when MainGame exists.
    /// </summary>
    public Texture2D icon;
    /// <summary>
    /// Copied from a Compelling property's specialIcon by SetupProp and handed to a LootIcon that
    /// is not drawn through walls.
    /// </summary>
    [HideInInspector]
    public Texture2D specialIcon;
    /// <summary>
    /// Holds itemName as it was in Start, before LoadObject can replace itemName with saved text.
    /// </summary>
    [HideInInspector]
    public string defaultName = string.Empty;
    public bool combineParentOnly;
    /// <summary>
    /// Diagonal length of the collider bounds, recomputed in Start; DebugInfo prints it.
    /// </summary>
    public float size;
    /// <summary>
    /// SetupProp appends the name hashes of a UsableWith property's transform and of the transforms
    /// list of any Usable, Pickup, Breakable, UsableWith or Highlight property.
    /// </summary>
    [HideInInspector]
    public List<int> usableWithHashes = new List<int>();
    /// <summary>
    /// Items parented under this one by Combine, or relinked by InitData from saved references;
    /// InventoryInfo lists their names, types, icons, properties and descriptions after this item's
    /// own.
    /// </summary>
    public List<Item> CombinedItems = new List<Item>();
    /// <summary>
    /// Start freezes the rigidbody when set; Push and Pull do nothing, and a Pointed item does not
    /// stick into enemies or items while it is set. An Extinguisher property sets it.
    /// </summary>
    public bool Attached;
    /// <summary>
    /// For a Pointed item, Start puts it on the RaycastOnly layer; CheckDeadlySpeeds moves it to
    /// Default while it carries deadly force and back once it rests, and a kill clears the flag and
    /// sets mass to 4.
    /// </summary>
    public bool CraneHook;
    /// <summary>
    /// When false, Start zeroes the velocity and puts the body to sleep so the item stays where it
    /// was placed until something wakes it.
    /// </summary>
    public bool WakeUpWithPhysics;
    /// <summary>
    /// Highlight and the proximity glow need it; a Pickup item that falls below -500 is brought
    /// back to the player only while it is set, and Combine clears it on the item it absorbs.
    /// </summary>
    public bool Targetable = true;
    public bool DoNotLetInsideInventory;
    /// <summary>
    /// Read by Update through CheckAutoPick; cleared after the player has come within half a unit
    /// horizontally once.
    /// </summary>
    [HideInInspector]
    public bool autoPickup;
    /// <summary>
    /// Set by SetupProp when any result of a property is AttachObject.
    /// </summary>
    [HideInInspector]
    public bool attachToObject;
    /// <summary>
    /// NONE until Stuck succeeds; Stuck returns at once unless this is NONE, so an item sticks at
    /// most once. EnemyCollision picks the kill message by FREE or SOLID.
    /// </summary>
    [HideInInspector]
    public StuckType isStuck;
    /// <summary>
    /// Set by a Locked property in SetupProp or by Lock, cleared by Unlock; Open and both Close
    /// overloads return early while it is set, and it is saved and restored with the item.
    /// </summary>
    private bool locked;
    [HideInInspector]
    public bool is_marked; // if the item has been added to the inventory list
    private bool broken; // if the item has been broken, break sequence should only run once
    /// <summary>
    /// Set by Explode and InvExplode; SaveData drops the ENABLED state once it is true, even while
    /// the object is still active.
    /// </summary>
    private bool exploded; // has this object already blown up?
    /// <summary>
    /// True means the next RunAnim plays the legacy clip forward; false means it plays backwards
    /// from the end. CheckAnimDone returns the negation, and the value is saved as clipFwd.
    /// </summary>
    private bool anim_forward = true;
    public bool beingTelek; // used for mind control
    private GameObject Controller; // Mindcontrol control object
    /// <summary>
    /// Looping sound added to the player object while Controlling runs; EndControlling destroys it.
    /// </summary>
    private AudioSource asource;
    /// <summary>
    /// Spring joint from this item to the controller object created in Controlling, with spring 100
    /// and damper 1; EndControlling destroys it.
    /// </summary>
    private SpringJoint sj;
    /// <summary>
    /// ThrowedBy sets it and ClearThrow empties it half a second later; during that time
    /// OnCollisionEnter ignores contacts with anything under the thrower's root, so a thrown item
    /// does not hit its own thrower.
    /// </summary>
    public GameObject whothrowedme; // what player dude threw this puny item?
    /// <summary>
    /// Replaced with fixed text when Electrified turns the item live; InventoryInfo appends each
    /// combined item's description to it.
    /// </summary>
    [Multiline]
    public string description = "Missing Description";
    [HideInInspector]
    public string defaultDescription = string.Empty;
    /// <summary>
    /// The behaviour list of the item. Many loops run over it in order, so order decides which
    /// property matches first; LoadObject replaces entries by index and InitData writes restored
    /// references by the same index.
    /// </summary>
    [HideInInspector]
    public List<ItemProperty> Properties = new List<ItemProperty>();
    /// <summary>
    /// A new list holding the same ItemProperty objects as Properties at the end of Start; ResetObj
    /// restores from it. Because the objects are shared, field changes such as Unlock setting a
    /// type to None also show in this copy.
    /// </summary>
    [NonSerialized]
    public List<ItemProperty> startProperties = new List<ItemProperty>();
    /// <summary>
    /// Removals are queued here because most callers are inside a foreach over Properties, where
    /// removing from the list would throw; LateUpdate applies them and clears the queue.
    /// </summary>
    [NonSerialized]
    public List<ItemProperty> removePropList = new List<ItemProperty>();
    /// <summary>
    /// Additions wait here for LateUpdate, which appends each one to Properties and runs SetupProp
    /// on it.
    /// </summary>
    [NonSerialized]
    public List<ItemProperty> addPropList = new List<ItemProperty>();
    /// <summary>
    /// AllocateID clears data.vars and runs InitSaveIDs only while this is true, so only its first
    /// call builds the reference list.
    /// </summary>
    [HideInInspector]
    private bool init = true;
    /// <summary>
    /// World-space box; while triggerobj is set, TriggerCheck fires the Trigger properties once the
    /// item's pivot enters it. OnDrawGizmos draws it in cyan.
    /// </summary>
    [HideInInspector]
    public Bounds triggerbounds;
    [HideInInspector]
    public Transform navblockmesh;
    /// <summary>
    /// Countdown that keeps the item detectable: Push and Pull set it to 1, and Update lowers it
    /// only while speed is under 0.1, so about 0.9 seconds of rest bring it below 0.1, where it
    /// snaps to 0.
    /// </summary>
    [HideInInspector]
    public float detectReset;
    [HideInInspector]
    public Vector3 posCorrection;
    [HideInInspector]
    public int opentag = 1;
    [HideInInspector]
    public int closedtag = 2;
    /// <summary>
    /// CarryDistance, MidpointsByUnit and posOffset are passed to GenerateRope when a Wired
    /// property is set up, here or in InitData.
    /// </summary>
    [HideInInspector]
    public float CarryDistance = 3f;
    [HideInInspector]
    public float MidpointsByUnit = 2f;
    [HideInInspector]
    public Vector3 posOffset = Vector3.zero;
    /// <summary>
    /// Break and ItemCollision push this 0.1 seconds ahead; ItemCollision skips a pair until both
    /// items' timers have passed, so one contact does not break or use twice.
    /// </summary>
    [HideInInspector]
    public float itemCollideTimer;
    /// <summary>
    /// Taken by SetupProp from the value01 of a Breakable or Usable property when it exceeds 0.1, a
    /// later property replacing an earlier one; 0 means collisions never break or use the item by
    /// speed. Example: value01 4 means a relative speed above 4 breaks it.
    /// </summary>
    [HideInInspector]
    private float forceTriggerValue; //used for item smash
    [HideInInspector]
    public MissionComplete missionComplete;
    /// <summary>
    /// Snapshot written by SaveData and replaced wholesale by LoadObject; vars holds the scene
    /// references that InitSaveIDs records.
    /// </summary>
    public ItemData data = new ItemData();
    [HideInInspector]
    public AudioClip breakSound; // optional sound to play on break
    private Mesh glowmesh;
    /// <summary>
    /// The last child, the item itself included, whose name contains "map" in any letter case; it
    /// is tinted red when locked and white when unlocked.
    /// </summary>
    private Transform wallMap;
    [HideInInspector]
    public Transform IndicatorMesh;
    /// <summary>
    /// Also set by SetupProp and recomputed by LoadObject from the same five property types;
    /// DrawGlowEffect does its proximity glow only while it is true.
    /// </summary>
    [HideInInspector]
    public bool showIndi; // show indicators for this item?
    /// <summary>
    /// Position from the previous CheckDeadlySpeeds call, used to linecast for walls a fast item
    /// passed through in one frame; zero means no sample yet, and OnEnable and LoadObject reset it
    /// so a teleport is not linecast.
    /// </summary>
    private Vector3 lastPos = Vector3.zero;
    private bool createSound = true;
    /// <summary>
    /// True until LoadObject runs; Start writes a first snapshot only while it is true, so a loaded
    /// snapshot is not overwritten.
    /// </summary>
    private bool initData = true;
    /// <summary>
    /// SetupDoor copies the value01 of the Door property here and into DoorTorque.dirInt.
    /// </summary>
    public int openDir = 0; // Where should this item open? 0=n,1=e,2=s,3=w,other=avoid player
    /// <summary>
    /// Seconds of near rest (speed under 0.1) needed before deadlyforce clears; reset to 1 each
    /// time it clears.
    /// </summary>
    private float deadlyforceTimer = 1f;
    private float dangerTimer;
    /// <summary>
    /// Set after a Pointed item has stuck in or impaled someone; EnemyCollision returns early and
    /// player hits by Pointed or Sharp items are skipped while it is set. Saved with the item.
    /// </summary>
    private bool harmless;
    /// <summary>
    /// Set by a Trigger property and cleared by TriggerCheck the first time it fires.
    /// </summary>
    [HideInInspector]
    public bool triggerobj;
    /// <summary>
    /// True while DragSequence runs; Update's drag fall check waits until it is false.
    /// </summary>
    [HideInInspector]
    public bool dragged;
    /// <summary>
    /// Cached renderer; Update stops after the fall-out check while it is invisible or disabled, so
    /// glow, electrification, auto pickup, drag falls, triggers, the detection countdown and
    /// deadly-speed checks only run for visible items.
    /// </summary>
    private Renderer rendr;
    
    public float doorheight = 2.2f; //how deep do we have to be in the door to make it open correctly?
    /// <summary>
    /// Colour shared between a lock and its key by SetKeyHash and drawn behind the key number in
    /// the HUD.
    /// </summary>
    public Color keycol = Color.black;
    /// <summary>
    /// Found lazily by OnDrawGizmos from children named Start and Target and cached.
    /// </summary>
    private Transform ladderStart;
    private Transform ladderEnd;
    /// <summary>
    /// Raised when mass times speed exceeds 100; it makes blunt hits on enemies and the player
    /// lethal and lets hits land during the nextHit cooldown.
    /// </summary>
    private bool deadlyforce;
    /// <summary>
    /// Set by a Drag property; CheckDeadlySpeeds returns at once and the ground-impact shake in
    /// OnCollisionEnter is skipped while it is set.
    /// </summary>
    private bool draggable;
    /// <summary>
    /// Speed sampled by CheckDeadlySpeeds and kept between frames.
    /// </summary>
    private float magn;
    private float nextElectrify;
    /// <summary>
    /// Current glow strength; being kept between frames lets DrawGlowEffect fade it out after
    /// indicators stop applying.
    /// </summary>
    private float highpong;
    /// <summary>
    /// One-second cooldown shared by both Use overloads and Electrified, so a use also blocks
    /// electrification for a second and the other way round.
    /// </summary>
    private float nextUse = 0f;
    /// <summary>
    /// One-second cooldown that keeps MarkUsed from flipping is_used twice in quick succession.
    /// </summary>
    private float nextMark = 0f;
    private bool settingupAnim = false;
    /// <summary>
    /// Fire runs only while this is false; ResetBurn clears it, and Explode uses it to decide
    /// whether an explosion sets the item alight.
    /// </summary>
    private bool burning;
    /// <summary>
    /// Set by LateDisable; LateUpdate then deactivates the object and PickUpSeq leaves its carry
    /// loop. OnEnable clears it.
    /// </summary>
    private bool lateDisable;
    
    /// <summary>
    /// PickUp ignores repeat calls while it is true; PickUpSeq and OnDisable clear it.
    /// </summary>
    public bool pickedUp = false;
    /// <summary>
    /// Marks an item parented under another by Combine or InitData; PickUp forwards to the parent
    /// and SaveData records the parent's id and name.
    /// </summary>
    public bool combineChild = false;
    private Transform telekEffect; // a graphical representation of the held item
    /// <summary>
    /// Looping sound added to the player object during PickUpSeq; destroyed by PickUpSeq or
    /// OnDisable.
    /// </summary>
    private AudioSource ssource;
    /// <summary>
    /// 0 means no lock and key pairing; SetKeyHash picks it with the integer Random.Range, whose
    /// upper bound is exclusive, giving 1000 to 9998.
    /// </summary>
    public int keyhash = 0;

    /// <summary>
    /// The type decides collision behaviour; Electrified is assigned at runtime by the Electrified
    /// message and drops back to Blunt after one enemy contact.
    /// </summary>
    public enum ItemType
    {
        Blunt,
        Sharp,
        Pointed,
        Electrified,
        Door,
        Tool,
        Interesting,
        Ladder,
        Nothing,
    };

    /// <summary>
    /// RestrictedCheck turns these values into bits with 1 &lt;&lt; (int)type, so inserting or
    /// reordering entries shifts the bit masks stored in Restricted properties' int01.
    /// </summary>
    public enum PropertyType
    {
        None,
        UsableWith,
        Pickup,
        Usable,
        Breakable,
        Locked,
        Flammable,
        Religious,
        Attached,
        Drag,
        Combinable,
        Phone,
        Door,
        Wired,
        Compelling,
        Trigger,
        Conductive,
        Highlight,
        Extinguisher,
        Restricted,
	    OnAttack, //for meelee weapons trowed or thrusted towards the player
	    /// <summary>
	    /// The property's int01 picks the target: 0 for enemies, 1 for items, 2 for the player and
	    /// 3 for all three, as DrawElectrified, EnemyCollision, ItemCollision and OnCollisionEnter
	    /// match it.
	    /// </summary>
	    OnHit, //when the object hits player or an item
        OnElectrify
    };

    /// <summary>
    /// This class reads only ExplodeObject and AttachObject, in SetupProp; GetResultType and
    /// CheckResultType look up any of the values.
    /// </summary>
    public enum ResultType
    {
        None,
        RunAnimation,
        RemoteFunction,
        LocalFunction,
        LocalPhysics,
        RemotePhycis,
        ChangeProperties,
        DestroyObject,
        EnableObject,
        PlaySound,
        DestroyProperty,
        MarkObject,
        ReleaseLiquid,
        EnableScript,
        Reset,
        AddProperty,
        DisableObject,
        DisableCarryObject,
        AttachObject,
        Wait,
        ExplodeObject,
        CompleteMission,
        Slowmotion,
        ChangeLoop,
        Electrify,
        AddScript,
        KillPerson,
        Refill,
        _if,
        _else,
        Instantiate,
        SplashScreen,
        DestroyScript,
        Achievement
    };
    /// <summary>
    /// NONE means not stuck; FREE means held by parenting or a FixedJoint; SOLID means the item
    /// already had a joint, as a hook does. EnemyCollision sends PointedDeath for FREE and
    /// DieRagdoll for SOLID.
    /// </summary>
    public enum StuckType
    {
        NONE,
        FREE,
        SOLID
    };

    private void Awake()
    {
		// The object moves under physics, so a static flag set in the scene is cleared before
		// anything else runs.
		if(gameObject.isStatic)
		{
			gameObject.isStatic = false;
		} 
        if (audio)
        {
            // Start applies the same profile volume again.
            audio.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
        }
    }

	public bool GetInitData
	{
		get{return initData;}
	}
    /// <summary>
    /// Start order matters: the collider must exist before mass and size are read, SetupDoor must
    /// add DoorTorque before SetupProps, and startProperties is copied after the Door fix-up below.
    /// </summary>
    void Start()
    {
		rendr = renderer;
        BeingPicked = false;
        hash = name.GetHashCode();
        if (audio)
        {
            audio.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
        }
        if (icon == null && MainGame.Get)
        {
            icon = MainGame.Get.Hud_MissingIcon;

        }

        // Later code reads collider bounds without checks, so an item without any collider gets a
        // BoxCollider.
        if (collider == null)
        {
            gameObject.AddComponent<BoxCollider>();
        }

        bool enb = collider.enabled;
        // A disabled collider reports empty bounds, so it is switched on for the mass estimate and
        // restored to its previous state afterwards.
        if (collider.enabled == false)
        {
            collider.enabled = true;
        }

        // A mass of exactly 1 is taken as unset and replaced by ten times the bounds diagonal.
        // Example: bounds 0.3 by 0.2 by 0.1 give a diagonal of about 0.374 and a mass of about
        // 3.74.
        if (rigidbody.mass == 1)
        {
            rigidbody.mass = collider.bounds.size.magnitude * 10;
        }
        collider.enabled = enb;


        if (type == ItemType.Door)
        {
            SetupDoor();
        }

        size = rigidbody.collider.bounds.size.magnitude;
        // GetComponentsInChildren includes the item itself, and a later match replaces an earlier
        // one.
        foreach (Transform go in GetComponentsInChildren<Transform>())
        {
            if (go.name.ToUpper().Contains(("map").ToUpper()))
            {
                wallMap = go;
            }
        }


        // The Door property added below goes through AddProperty, so it reaches Properties only in
        // the first LateUpdate, after startProperties and the first snapshot were taken.
        SetupProps();


        if (type == ItemType.Door && !CheckType(PropertyType.Door))
        {
            ItemProperty p = new ItemProperty();
            p.type = Item.PropertyType.Door;
            AddProperty(p);
        }
        else if (type != ItemType.Door && CheckType(PropertyType.Door))
        {
            // The break right after Remove leaves the loop, so the enumerator is not advanced over
            // the changed list.
            foreach (ItemProperty p in Properties)
            {
                if (p.type == Item.PropertyType.Door)
                {
                    Properties.Remove(p);
                    break;
                }
            }
        }

        // Captured here so the values from the scene are kept before LoadObject can overwrite
        // them.
        defaultDescription = description;
        defaultName = itemName;
	

		
        if (Attached)
        {
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }

        // Clearing velocity before Sleep keeps items placed in the scene from drifting at load.
        if (!WakeUpWithPhysics)
        {
            if (rigidbody.velocity != Vector3.zero)
            { rigidbody.velocity = Vector3.zero; }
            rigidbody.Sleep();
        }

        if (DisableOnStart)
        {
            gameObject.SetActive(false);
        }


        // Only a fresh item writes a snapshot here; LoadObject clears initData first when it
        // restores one.
        if (initData) { SaveData(); }

        startProperties = new List<ItemProperty>(Properties);

        if (CraneHook && (type == ItemType.Pointed)) { gameObject.layer = LayerMask.NameToLayer("RaycastOnly"); }


        // PlaySound keeps a clip's AudioSource alive while this component reports paused.
        if (!GetComponent<AudioSpeedFix>())
            gameObject.AddComponent<AudioSpeedFix>();
    }

    public int GetID
    {
        get
        {
            return id;
        }
    }

	/// <summary>
	/// Gives the item a position-based id and resolves clashes with other items. Among items
	/// sharing an id, the one whose name hash is greater or equal gets id + 1, and the walk repeats
	/// for up to 50 passes. Example: A and B both have id 42 with name hashes 10 and 7; A wins the
	/// comparison and becomes 43, and the loop then checks for other items holding 43.
	/// </summary>
	public void AllocateID(bool instantiated = false)
    {
        // The 500 shift on each axis is the same one OnLevelWasLoaded applies, so both give the
        // same id for the same spot.
        Vector3 pos = transform.position + (Vector3.one * 500f);
        id = SaveID.PositionID(pos);
        Item sameID = MainGame.Get.saves.Items.Find(o => o.id == id && o != this);
        int passes = 0;

        if (sameID)
        {
            // If the found item's hash is lower, the comparison moves to the other item, so the
            // one with the higher name hash is the one bumped.
            while (passes < 50 && MainGame.Get.saves.Items.Exists(o => o && o.id == sameID.id && o != sameID))
            {
                passes++;
                Item other = MainGame.Get.saves.Items.Find(o => o.id == sameID.id && o != sameID);
                if (sameID.name.GetHashCode() >= other.name.GetHashCode())
                {
                    sameID.id++;
                }
                else
                    sameID = other;
            }

        }

        if (passes >= 50) { Debug.LogError("Error Generating ID >.< " + gameObject.name + " " + id); }
		// A newly instantiated item also probes upward from its id until no other registered item
		// has it, then registers itself in saves.Items.
		if(instantiated)
		{
			while( MainGame.Get.saves.Items.Exists(o => (o!=this) && o.GetID == id))
			{
				id++;
			}
			MainGame.Get.saves.Items.Add(this);
		}
        if (init) { data.vars.Clear(); InitSaveIDs(); init = false; }
    }

    /// <summary>
    /// Rebuilds data.vars with every scene reference held by the properties, their results, each
    /// result's nested prop and that prop's results. The two filters drop fields whose type, or
    /// list element type, is marked serializable, leaving the reference fields that must be saved
    /// by id or name.
    /// </summary>
    public void InitSaveIDs()
    {
        data.vars.Clear();
        List<FieldInfo> propFields = typeof(ItemProperty).GetFields().ToList();

        propFields.RemoveAll(o => o.FieldType.IsSerializable && !o.FieldType.IsGenericType);
        propFields.RemoveAll(o => o.FieldType.IsGenericType && o.FieldType.GetGenericArguments()[0].IsSerializable);

        List<FieldInfo> resFields = typeof(PropertyResult).GetFields().ToList();
        // The nested ItemProperty field is kept in the result fields so the loop below can descend
        // into it; StoreVars itself skips ItemProperty-typed fields.
        resFields.RemoveAll(o => o.FieldType.IsSerializable && !o.FieldType.IsGenericType && o.FieldType != typeof(ItemProperty));
        resFields.RemoveAll(o => o.FieldType.IsGenericType && o.FieldType.GetGenericArguments()[0].IsSerializable);


        foreach (ItemProperty p in Properties)
        {
            foreach (FieldInfo f in propFields)
            {
                StoreVars(f, p);
            }
            foreach (PropertyResult r in p.Results)
            {
                foreach (FieldInfo f in resFields)
                {
                    // A nested prop is stored with child set to true; each result of that nested
                    // prop also gets its index, which InitData uses as resIndex.
                    if (f.FieldType == typeof(ItemProperty))
                    {
                        foreach (FieldInfo nestedField in propFields)
                        {
                            StoreVars(nestedField, p, r, true);
                        }
                        foreach (PropertyResult nestedResult in r.prop.Results)
                        {
                            int ind = r.prop.Results.IndexOf(nestedResult);
                            foreach (FieldInfo nestedField in resFields)
                            {
                                if (nestedField.FieldType == typeof(ItemProperty)) { continue; }
                                StoreVars(nestedField, p, r, true, ind);
                            }
                        }
                    }
                    else
                    {
                        StoreVars(f, p, r);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads one field from the property, the result, the nested prop or the nested result,
    /// depending on child and the field's declaring type, and records it in data. Components are
    /// stored by SaveID with their active state, other Unity objects by name with id -1, and lists
    /// of components per entry; each referenced SaveID gets this item in its references list.
    /// </summary>
    private void StoreVars(FieldInfo f, ItemProperty p, PropertyResult pr = null, bool child = false, int ri = -1)
    {
        if (f.FieldType == typeof(ItemProperty)) { return; }
        object field = null;
        object fieldSource = null;
        if (!child)
        {
            if (pr == null)
            {
                field = f.GetValue(p);
                fieldSource = p;
            }
            else
            {
                field = f.GetValue(pr);
                fieldSource = pr;
            }
        }
        else
        {
            int ia = Properties.IndexOf(p);
            int ib = Properties[ia].Results.IndexOf(pr);
            if (f.DeclaringType == typeof(ItemProperty))
            {
                field = f.GetValue(Properties[ia].Results[ib].prop);
                fieldSource = Properties[ia].Results[ib].prop;
            }
            else if (f.DeclaringType == typeof(PropertyResult))
            {
                field = f.GetValue(Properties[ia].Results[ib].prop.Results[ri]);
                fieldSource = Properties[ia].Results[ib].prop.Results[ri];
            }
        }
        if (field == null || fieldSource == null) { return; }
        // A destroyed Unity object can still be non-null in C#, but its ToString returns "null",
        // so such values are skipped here.
        if (field.ToString() == "null") { return; }
        if (field.GetType().IsSubclassOf(typeof(Component)))
        {
            SaveID id = AddSaveID(((Component)field).gameObject);
            if (id)
            {
                // With no result, p.Results.IndexOf(null) gives -1 as the result index.
                data.AddRef(f.Name, field.GetType(), f.DeclaringType, Properties.IndexOf(p), p.Results.IndexOf(pr), id.ID, id.gameObject.name, id.gameObject.activeSelf, child, ri);
                if (!id.references.Contains(this))
                {
                    id.references.Add(this);
                }
            }
        }
        else if (field.GetType().IsSubclassOf(typeof(UnityEngine.Object)))
        {
            // Id -1 marks an asset such as a clip or texture, which InitData finds by name in the
            // save lists instead of by SaveID.
            data.AddRef(f.Name, field.GetType(), f.DeclaringType, Properties.IndexOf(p), p.Results.IndexOf(pr), -1, (field as UnityEngine.Object).name, true, child, ri);
        }
        else if (f.FieldType.IsGenericType && f.FieldType.GetGenericArguments()[0].IsSubclassOf(typeof(Component)))
        {
            IList list = null;
            list = f.GetValue(fieldSource) as IList;
            if (list == null) { return; }
            for (int i = 0; i < list.Count; i++)
            {
                // The Component cast uses Unity's truth test, so destroyed or empty list slots are
                // skipped.
                if ((Component)list[i])
                {
                    SaveID id = AddSaveID(((Component)list[i]).gameObject);
                    if (id)
                    {
                        data.AddRef(f.Name, list[i].GetType(), f.DeclaringType, Properties.IndexOf(p), p.Results.IndexOf(pr), id.ID, id.gameObject.name, ((Component)list[i]).gameObject.activeSelf, child, ri);
                        if (!id.references.Contains(this))
                        {
                            id.references.Add(this);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reuses the object's SaveID, or adds one and allocates its id, and registers it in the global
    /// SaveIDs list once; returns null for a null object.
    /// </summary>
    public SaveID AddSaveID(GameObject go)
    {
        if (!go) { return null; }
        SaveID id = go.GetComponent<SaveID>();
        if (!id)
        {
            id = go.AddComponent<SaveID>();
            id.AllocateID();
        }
        if (!MainGame.Get.saves.SaveIDs.Contains(id))
        {
            MainGame.Get.saves.SaveIDs.Add(id);
        }
        return id;
    }

    /// <summary>
    /// Editor-only drawing: the trigger box in cyan, and icons at a ladder's Start and Target
    /// children.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (triggerobj)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireCube(triggerbounds.center, triggerbounds.size);
        }

        if (type == ItemType.Ladder)
        {
            if (ladderStart == null)
            {
                ladderStart = transform.FindChild("Start");
            }
            if (ladderEnd == null)
            {
                ladderEnd = transform.FindChild("Target");
            }
            if (ladderStart)
            {
                Gizmos.DrawIcon(ladderStart.transform.position, "LadderStart.tiff");
            }
            if (ladderEnd)
            {
                Gizmos.DrawIcon(ladderEnd.transform.position, "LadderEnd.tiff");
            }
        }
    }

    /// <summary>
    /// Runs every frame from Update. When the pivot is inside triggerbounds, each Trigger property
    /// runs its action, is queued for removal and clears triggerobj, so the trigger fires once.
    /// </summary>
    private void TriggerCheck()
    {
        if (triggerobj && triggerbounds.Contains(transform.position))
        {
            foreach (ItemProperty prop in Properties)
            {
                if (prop.type == PropertyType.Trigger)
                {
                    MainGame.Get.ChooseAction(prop, this, null);
                    removePropList.Add(prop);
                    triggerobj = false;
                    Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The fall-out check comes before the visibility return below, so items recover even when
        // off screen.
        if (!rigidbody.isKinematic)
        {
            // Below -500, a targetable Pickup item is placed one unit above the player, falling
            // slowly; a draggable part named Bip01 deactivates its whole root; anything else is
            // deactivated.
            if (transform.position.y < -500)
            {
                if (CheckType(PropertyType.Pickup) && Targetable)
                {
                    transform.position = Player.Get.transform.position + Vector3.up;
                    rigidbody.velocity = -Vector3.up;
                }
                else
                {
                    if (CheckType(PropertyType.Drag) && name.Contains("Bip01"))
                    {
                        Debug.LogWarning("Body fell too far away >.< " + transform.root.name);
                        transform.root.gameObject.SetActive(false);
                    }


                    gameObject.SetActive(false);
                }
            }
        }

        if (rendr)
        {
            // Everything after this runs only for visible, enabled renderers.
            if (!rendr.isVisible || !rendr.enabled) { return; }
        }
        DrawGlowEffect();
        if (type == ItemType.Electrified)
        { DrawElectrified(); }
        if (autoPickup)
        { CheckAutoPick(); }
        // A non-heavy Drag item has gravity off, so this catches one that is awake, not being
        // dragged and not over a floor, and lets it fall.
        if (CheckType(PropertyType.Drag) && !dragged && !rigidbody.useGravity)
        {
            if (audio) { audio.Stop(); }
            if (animation) { animation.Stop(); }
            if (!rigidbody.IsSleeping() && !CheckGround())
            {
                Falling();
            }
        }
        TriggerCheck();

        // Counts down only at rest. Example: detectReset 1 at speed 0.05 falls by the frame time
        // and, once under 0.1, about 0.9 seconds later, is snapped to 0.
        if (detectReset > 0)
        {
            if (rigidbody.velocity.magnitude < 0.1f)
            {
                detectReset -= Time.deltaTime;
                if (detectReset < 0.1f)
                {
                    detectReset = 0;
                }
            }
        }


        CheckDeadlySpeeds();
    }

    /// <summary>
    /// Per-frame danger handling for loose items. Above speed 3, enemies within 4 units with a
    /// clear line to their head (walls and windows block) are told via DetectItem. A moving Pickup
    /// item is moved back to any wall or floor hit between its last and current position. Mass
    /// times speed over 100 raises deadlyforce.
    /// </summary>
    private void CheckDeadlySpeeds()
    {
        if(draggable || type == ItemType.Door || CheckType(PropertyType.Drag)) { return; }
        magn = rigidbody.velocity.magnitude;
        if (3 < magn)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, 4.0f, 1 << LayerMask.NameToLayer("EnemyBase"));
            if (cols.Length > 0)
            {
                foreach (Collider col in cols)
                {
                    EnemyScript ene = col.GetComponent<EnemyScript>();
                    if (ene)
                    {
                        if (!Physics.Linecast(transform.position, ene.head.position, MainGame.Get.WallsMask | 1 << LayerMask.NameToLayer("Window")))
                        {
                            ene.DetectItem(transform);
                        }
                    }
                }
            }
        }
        RaycastHit hit;
        // A fast item can pass through a thin wall in one frame, so the segment from the last
        // position is linecast and the item is moved to the hit point.
        if (CheckType(PropertyType.Pickup) && magn > 1 && lastPos != Vector3.zero)
        {
            if (Physics.Linecast(lastPos, transform.position, out hit, MainGame.Get.WallsMask | 1 << LayerMask.NameToLayer("Floors")))
            {
                transform.position = hit.point;
            }
        }
        lastPos = transform.position;
        float objForce = rigidbody.mass * magn;

        // Example: mass 5 at speed 21 gives 105, which is above 100 and raises deadly force.
        if (objForce > 100 && !deadlyforce)
        {
            deadlyforce = true;
            if (CraneHook && type == ItemType.Pointed)
            { gameObject.layer = LayerMask.NameToLayer("Default"); }
            MainGame.Get.WorldText("DEADLY FORCE", transform.position);
        }

        // Deadly force clears only after the item has stayed below speed 0.1 for deadlyforceTimer
        // seconds.
        if (deadlyforce && magn < 0.1f)
        {
            deadlyforceTimer -= Time.deltaTime;
            if (deadlyforceTimer < 0)
            {

                deadlyforce = false;
                if (CraneHook && type == ItemType.Pointed)
                { gameObject.layer = LayerMask.NameToLayer("RaycastOnly"); }
                deadlyforceTimer = 1f;
            }
        }
    }

    /// <summary>
    /// Runs each visible frame for an Electrified item. Graphics.DrawMesh draws the overlay for one
    /// frame, so it is issued every frame. Once a second a sphere of half the bounds width plus
    /// 0.25 is checked: example, width 1 gives radius 0.75.
    /// </summary>
    private void DrawElectrified()
    {
        foreach (MeshFilter mf in GetComponentsInChildren<MeshFilter>())
        {
            Matrix4x4 m = mf.transform.localToWorldMatrix;
            if (MainGame.Get)
            {
                Graphics.DrawMesh(mf.mesh, m, MainGame.Get.ElectrocuteMat, 0);
            }
        }
        if (Time.time > nextElectrify)
        {
            if (MainGame.Get)
            {
                nextElectrify = Time.time + 1;
                LayerMask layers = (1 << LayerMask.NameToLayer("EnemyBase") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Enemy"));
                Collider[] cols = Physics.OverlapSphere(transform.collider.bounds.center, collider.bounds.size.x / 2 + 0.25f, layers);
                // Each overlapping collider is handled on its own, so an enemy with several
                // colliders in range receives the message and the action once per collider.
                foreach (Collider t in cols)
                {
                    if (t.transform.root.GetComponent<EnemyScript>())
                    {
                        t.gameObject.SendMessageUpwards("Electrified", transform, SendMessageOptions.DontRequireReceiver);
                        // An OnHit property aimed at enemies or at everything, or an OnElectrify
                        // property, runs whenever an enemy is reached.
                        ItemProperty eprop = Properties.Find(o => ((o.type == PropertyType.OnHit && (o.int01 == 0 || o.int01 == 3)) || o.type == PropertyType.OnElectrify));
                        if (eprop != null)
                        {
                            MainGame.Get.ChooseAction(eprop, this, null);
                        }
                    }
                    else if (t.transform.GetComponent<Liquid>() && t.transform.GetComponent<Liquid>().liquidType == LiquidType.FLAMMABLE)
                    {
                        t.gameObject.SendMessage("Fire", MainGame.Get.FireSpawn, SendMessageOptions.DontRequireReceiver);
                    }
                    else if (t.transform.GetComponent<Liquid>() && t.transform.GetComponent<Liquid>().liquidType == LiquidType.WATER)
                    {
                        t.gameObject.SendMessage("Electrified", transform, SendMessageOptions.DontRequireReceiver);
                    }
                    else if (t.transform.GetComponent<Item>())
                    {
                        // An OnHit property aimed at items or at everything runs for each item
                        // reached, then flammable items are set alight and conductive ones
                        // electrified.
                        ItemProperty prop = Properties.Find(o => (o.type == PropertyType.OnHit && (o.int01 == 1 || o.int01 == 3)));
                        if (prop != null)
                        {
                            MainGame.Get.ChooseAction(prop, this, null);
                        }
                        if (t.transform.GetComponent<Item>().CheckType(PropertyType.Flammable))
                        { t.SendMessage("Fire", t.transform, SendMessageOptions.DontRequireReceiver); }
                        else if (t.transform.GetComponent<Item>().CheckType(PropertyType.Conductive))
                        { t.SendMessage("Electrified", transform, SendMessageOptions.DontRequireReceiver); }
                    }
                }
            }
        }
    }

	public bool IsHarmless
	{
		get{return harmless;}
	}

    /// <summary>
    /// Runs only when not picked up and the detection countdown is 0. Distance is measured on the
    /// ground plane, ignoring height; within 0.5 units the first Pickup property runs with the
    /// player as target. Setting detectReset to 1 means the next check waits until the item has
    /// rested for about 0.9 seconds.
    /// </summary>
    private void CheckAutoPick()
    {
        if (!pickedUp)
        {
            if (detectReset == 0)
            {
                if (Vector2.Distance(new Vector2(Player.Get.transform.position.x, Player.Get.transform.position.z), new Vector2(transform.position.x, transform.position.z)) < 0.5f)
                {
                    foreach (ItemProperty p in Properties)
                    {
                        if (p.type == PropertyType.Pickup)
                        {
                            MainGame.Get.ChooseAction(p, this, Player.Get.transform);
                            break;
                        }
                    }
                    autoPickup = false;
                }
                detectReset = 1;
            }
        }
    }

    /// <summary>
    /// Returns the first result of the given type, searching properties and then results in list
    /// order, or null.
    /// </summary>
    public PropertyResult GetResultType(ResultType type)
    {
        foreach (ItemProperty p in Properties)
        {
            foreach (PropertyResult r in p.Results)
            {
                if (r.type == type)
                {
                    return r;
                }
            }
        }
        return null;
    }

    public bool CheckResultType(ResultType type)
    {
        foreach (ItemProperty p in Properties)
        {
            foreach (PropertyResult r in p.Results)
            {
                if (r.type == type)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Linear scan of Properties; called many times per frame, so it stays cheap only while the
    /// list is short.
    /// </summary>
    public bool CheckType(PropertyType type)
    {
        foreach (ItemProperty p in Properties)
        {
            if (p.type == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Without a Restricted property this returns false. Otherwise the runner's type becomes one
    /// bit, and the result is false when that bit is set in int01. Example: a Pickup runner (value
    /// 2) gives bit 4; int01 6 has that bit, so false; int01 2 does not, so true. Only the first
    /// Restricted property is consulted.
    /// </summary>
    public bool RestrictedCheck(ItemProperty runner)
    {
        ItemProperty p = this.Properties.Find(o => o.type == PropertyType.Restricted);
        if (p != null)
        {
            int bitINT = 1 << (int)runner.type;

            Debug.Log("restricted checkkery; " + bitINT + " vs " + (bitINT & p.int01));
            if ((bitINT & p.int01) == bitINT)
            {
                return false;
            }
            else
                return true;
        }
        return false;
    }

    /// <summary>
    /// An overload by parameter, so the parameterless GetType still returns the runtime type.
    /// Returns the first property of the given type or null.
    /// </summary>
    public ItemProperty GetType(PropertyType type)
    {
        foreach (ItemProperty p in Properties)
        {
            if (p.type == type)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// The Phone property's value01 is truncated to an int before comparing, so 12.7 matches 12;
    /// the first match runs its action and ends the search.
    /// </summary>
    public bool CheckNumber(int number)
    {
        Debug.Log("Checking Number..");
        foreach (ItemProperty p in Properties)
        {
            if (p.type == PropertyType.Phone)
            {
                Debug.Log("Checking Phone.." + number + " Vs " + (int)p.value01);
                if (number == (int)p.value01)
                {
                    Debug.Log("Phone found Rining..");
                    MainGame.Get.ChooseAction(p, this, null);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Per-frame glow for items with indicators. The held item has its glow set to 0 and stops
    /// there. An untargeted item within 3.5 units of the player's head pulses red with sine of time
    /// times 4, scaled by 1.5, clamped at 0, then scaled by 0.75, peaking at 1.125. Reading
    /// renderer.material gives each renderer its own material instance.
    /// </summary>
    private void DrawGlowEffect()
    {
		if(!Player.Get)
		{return;}
        if (showIndi && HUD.Check() && Targetable)
        {
            if (Player.Get.SelectedItem && Player.Get.SelectedItem == transform)
            {
                foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
                {

                    mr.material.SetColor("_GlowColor", Color.red);
                    mr.material.SetFloat("_GlowStrength", 0);
                }
                foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>())
                {

                    mr.material.SetColor("_GlowColor", Color.red);
                    mr.material.SetFloat("_GlowStrength", 0);
                }
                return;
            }

            if (Player.Get.TargetedObject != transform && Vector3.Distance(transform.position, Player.Get.Head.transform.position) < 3.5f)
            {
                highpong = Mathf.Sin(Time.time * 4f) * 1.5f;
                if (highpong < 0) { highpong = 0f; }
                highpong = highpong * 0.75f;

                foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
                {

                    mr.material.SetColor("_GlowColor", Color.red);
                    mr.material.SetFloat("_GlowStrength", highpong);
                }
                foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>())
                {

                    mr.material.SetColor("_GlowColor", Color.red);
                    mr.material.SetFloat("_GlowStrength", highpong);
                }
            }
            else
            {
                // The reset to white at strength 0 happens once, when highpong is still above 0,
                // so out-of-range items are not touched every frame.
                if (highpong > 0)
                {
                    highpong = 0f;
                    foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
                    {
                        mr.material.SetColor("_GlowColor", Color.white);
                        mr.material.SetFloat("_GlowStrength", 0);
                    }
                    foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        mr.material.SetColor("_GlowColor", Color.white);
                        mr.material.SetFloat("_GlowStrength", 0);
                    }
                }
            }
        }
        else if (highpong > 0)
        {
            highpong -= Time.deltaTime * 10f;
            if (highpong < 0)
            {
                highpong = 0;
            }

            foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
            {
                mr.material.SetColor("_GlowColor", Color.white);
                mr.material.SetFloat("_GlowStrength", highpong);
            }
            foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                mr.material.SetColor("_GlowColor", Color.white);
                mr.material.SetFloat("_GlowStrength", highpong);
            }
        }
    }

    /// <summary>
    /// Strength under 0.1 is raised to 5; anything else is set to 0.
    /// </summary>
    public void ToggleGlowMaterial()
    {
        if (renderer.material.GetFloat("_GlowStrength") < 0.1f)
        {
            renderer.material.SetFloat("_GlowStrength", 5f);
        }
        else
        {
            renderer.material.SetFloat("_GlowStrength", 0f);
        }
    }

    /// <summary>
    /// One-second cooldown; every Usable property plays the sound, marks and runs its action. With
    /// two Usable properties MarkUsed runs twice, but its own cooldown lets only the first call
    /// flip is_used.
    /// </summary>
    public void Use()
    {
        if (Time.time > nextUse)
        {
            nextUse = Time.time + 1f;
            foreach (ItemProperty prop in Properties)
            {
                if (prop.type == PropertyType.Usable)
                {
                    Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                    MarkUsed();
                    MainGame.Get.ChooseAction(prop, this, null, true);
                    Debug.Log("Object Used" + name);
                }
            }
        }
    }

    /// <summary>
    /// The number is ignored; this overload lets a message carrying a number reach Use.
    /// </summary>
    public void Use(int levels)
    {
        Use();
    }

    /// <summary>
    /// Same as Use, but the user transform is passed to ChooseAction as the target.
    /// </summary>
    public void Use(Transform user)
    {
        if (Time.time > nextUse)
        {
            nextUse = Time.time + 1f;
            foreach (ItemProperty prop in Properties)
            {
                if (prop.type == PropertyType.Usable)
                {
                    Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                    MarkUsed();
                    MainGame.Get.ChooseAction(prop, this, user, true);
                    Debug.Log("Object Used" + name);
                }
            }
        }
    }

    /// <summary>
    /// Unlike Use there is no cooldown; the item is marked even without an enemy, but actions run
    /// only with one.
    /// </summary>
    public void UseEnemy(EnemyScript enem)
    {
        foreach (ItemProperty prop in Properties)
        {
            if (prop.type == PropertyType.Usable)
            {
                MarkUsed();
                if (enem)
                {
                    MainGame.Get.ChooseAction(prop, this, enem.transform);
                }
            }
        }
    }

    /// <summary>
    /// Runs each UsableWith property with the enemy as target; no cooldown applies.
    /// </summary>
    private void UseEnemyWith(EnemyScript enem)
    {
        foreach (ItemProperty prop in Properties)
        {
            if (prop.type == PropertyType.UsableWith)
            {
                MarkUsed();
                MainGame.Get.ChooseAction(prop, this, enem.transform);
            }
        }
    }

    /// <summary>
    /// Toggles is_used at most once per second. Example: calls at 2.0 and 2.5 seconds flip it once;
    /// a call at 3.1 flips it back.
    /// </summary>
    public void MarkUsed()
    {
        if (Time.time > nextMark)
        {
            nextMark = Time.time + 1;
            is_used = is_used == true ? false : true;
        }
        Debug.Log("Changed Used Mark");
    }

    public void Mark()
    {
        is_marked = true;
    }

    /// <summary>
    /// Returns true once RunAnim has started a forward play, or a load restored that state, before
    /// the clip has necessarily finished.
    /// </summary>
    public bool CheckAnimDone()
    {
        return !anim_forward;
    }

    public bool CheckUsed()
    {
        return is_used;
    }

    public bool CheckMarked()
    {
        return is_marked;
    }

    public bool CheckLocked()
    {
        return locked;
    }

    /// <summary>
    /// With an Animator the named state is played; otherwise the name is ignored and the legacy
    /// clip is toggled by RunAnim.
    /// </summary>
    public void PlayAnimation(string name)
    {
        if (GetComponent<Animator>())
        {
            Debug.Log("ANIMATOR");
            GetComponent<Animator>().Play(name);
        }
        else
        {
            RunAnim();
        }
    }

    /// <summary>
    /// Ignored while the clip plays. Each call flips direction: forward from time 0 at speed 1, or
    /// backward from the clip's end at speed -1. The rigidbody goes kinematic so physics does not
    /// fight the animation; StopAnim turns it back.
    /// </summary>
    private void RunAnim()
    {
        Debug.Log("Start Animation");
        if (animation && !animation.isPlaying)
        {
            if (rigidbody)
            {
                rigidbody.isKinematic = true;
            }
            if (anim_forward)
            {
                anim_forward = false;
                animation[animation.clip.name].speed = 1;
                animation[animation.clip.name].time = 0;
                animation.Play(animation.clip.name);
            }
            else
            {
                anim_forward = true;
                animation[animation.clip.name].speed = -1;
                animation[animation.clip.name].time = animation[animation.clip.name].length;
                animation.Play(animation.clip.name);
            }
        }
    }

    /// <summary>
    /// Jumps the clip to its end, plays one frame and stops, so the object shows the end pose;
    /// LoadObject starts this when the forward play had been started before saving.
    /// </summary>
    private IEnumerator SetupAnimSeq()
    {
        if (!settingupAnim)
        {
            settingupAnim = true;
            animation[animation.clip.name].time = animation[animation.clip.name].length;
            animation.Play(animation.clip.name);
            yield return new WaitForEndOfFrame();
            animation.Stop();
            settingupAnim = false;
        }
    }

    /// <summary>
    /// Resets direction to forward and the clip to time 0 at speed 1 without playing it.
    /// </summary>
    private void RewindAnim()
    {
        Debug.Log("Rewind Animation");
        anim_forward = true;
        animation[animation.clip.name].speed = 1;
        animation[animation.clip.name].time = 0;
    }

    /// <summary>
    /// Recomputes the id with the same 500 shift as AllocateID, without its clash resolution, and
    /// takes a new snapshot.
    /// </summary>
    void OnLevelWasLoaded(int i)
    {
        Vector3 pos = transform.position + (Vector3.one * 500f);
        id = SaveID.PositionID(pos);
        SaveData();
    }

    /// <summary>
    /// Ends a pickup or control that was in progress so the carry effect, the sound on the player
    /// and the disabled player controls are not left behind.
    /// </summary>
    void OnDisable()
    {
        pickedUp = false;
        if (telekEffect)
        {
            Destroy(telekEffect.gameObject);
            Destroy(ssource);
        }
        if (beingTelek)
        {
            EndControlling();
        }
    }

    /// <summary>
    /// Passing its own transform makes FlameUp measure distance 0, so no midpoint fire is spawned.
    /// </summary>
    void FlameOn()
    {
        this.Fire(transform);
    }

    /// <summary>
    /// Message receiver. Only a Conductive item that is not already live reacts, and it shares the
    /// Use cooldown. Each Conductive property shows text, spawns the effect, turns the item
    /// Electrified, runs its action and replaces the description; from then on DrawElectrified runs
    /// while visible.
    /// </summary>
    void Electrified(Transform source)
    {
        if (CheckType(PropertyType.Conductive))
        {
            if (type != ItemType.Electrified)
            {
                if (Time.time > nextUse)
                {
                    nextUse = Time.time + 1f;
                    foreach (ItemProperty p in Properties)
                    {
                        if (p.type == PropertyType.Conductive)
                        {
                            Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                            MainGame.Get.WorldText("ELECTRIFIED", transform.position + Vector3.up * 0.5f, 2f, (Vector3.Distance(Player.Get.transform.position, transform.position) / 2));
                            Instantiate(MainGame.Get.ElectricityEffect, transform.position, Quaternion.identity);
                            type = ItemType.Electrified;
                            MainGame.Get.ChooseAction(p, this, null, true);
                            description = "A strong current is running trought the item. It is highly lethal if in contact with a human being.";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Also turns the rigidbody back to dynamic, undoing RunAnim's kinematic switch.
    /// </summary>
    void StopAnim()
    {
        if (animation)
        {
            animation.Stop();
            if (rigidbody)
            {
                rigidbody.isKinematic = false;
            }
        }

        if (GetComponent<Animator>())
        {
            GetComponent<Animator>().StopPlayback();
        }
    }

    /// <summary>
    /// IMGUI helper; GUI y runs downward, so screen y is flipped with Screen.height.
    /// </summary>
    private void DebugInfo()
    {
        if (renderer.isVisible)
        {
            Vector2 pos = Camera.main.WorldToScreenPoint(transform.collider.bounds.center);
            GUI.Label(new Rect(pos.x - 25, Screen.height - pos.y - 20, 150, 50), "Vel:" + rigidbody.velocity.magnitude.ToString("F1"));
            GUI.Label(new Rect(pos.x - 25, Screen.height - pos.y - 10, 150, 50), "Size:" + size.ToString("F1"));
            GUI.Label(new Rect(pos.x - 25, Screen.height - pos.y, 150, 50), "Detectable:" + detectable());
        }

    }

    void OnBecameVisible()
    {
    }

    void OnBecameInvisible()
    {
    }

    /// <summary>
    /// IMGUI layout for the targeted item, meant to run inside OnGUI; nothing is drawn while the
    /// mission log's fade alpha is above 0. It draws the name and type, one label per distinct
    /// property type, the description, the icon and key badges.
    /// </summary>
    public void InfoText(bool bicon = true)
    {
        if (MissionLog.Get)
        {
            if (MissionLog.Get.blackalpha > 0)
            {
                return;
            }
        }
        GUIStyle customText = new GUIStyle(MainGame.Get.DefaultStyle != null ? MainGame.Get.DefaultStyle : new GUIStyle());
        customText.normal.textColor = Color.white;
        GUI.skin = MainGame.Get.MainSkin;
        GUILayout.BeginHorizontal();
        GUIH.LabelShd(itemName.ToUpper(), customText);
        customText.normal.textColor = Color.cyan;
        GUIH.LabelShd(type.ToString().ToUpper(), customText);
        GUILayout.EndHorizontal();
        customText.normal.textColor = Color.yellow;

        if (Properties.Count > 0)
        {

            GUILayout.BeginHorizontal();
            int columnCounter = 0;
            List<PropertyType> listOfList = new List<PropertyType>();

            foreach (ItemProperty p in Properties)
            {
                // Only the first property of each type is shown; Extinguisher is skipped before
                // counting columns.
                if (!listOfList.Contains(p.type))
                {
                    listOfList.Add(p.type);
                    if (p.type == PropertyType.Extinguisher) { continue; }
                    // The counter rises before the check and restarts at 0 on wrap, so the first
                    // row holds three entries and later rows four. Hidden types (None, Door,
                    // Highlight, OnAttack, OnHit) still count as columns.
                    columnCounter++;
                    if (columnCounter > 3)
                    {
                        columnCounter = 0;
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                    }
                    if (p.type != PropertyType.None &&
                         p.type != PropertyType.Door &&
                         p.type != PropertyType.Highlight &&
                         p.type != PropertyType.OnAttack &&
                         p.type != PropertyType.OnHit)
                    {
                        if (p.type == PropertyType.Pickup)
                        {
                            customText.normal.textColor = Color.yellow;
                            // value02 on a Pickup property marks a heavy pickup, which also keeps
                            // trigger colliders enabled in PickUpSeq.
                            if (p.value02)
                            {
                                GUIH.LabelShd(" | HEAVY PICKUP", customText);
                            }
                            else
                            {
                                GUIH.LabelShd(" | " + p.type.ToString().ToUpper(), customText);
                            }
                        }
                        else if (p.type == Item.PropertyType.UsableWith)
                        {
                            customText.normal.textColor = Color.yellow;
                            GUIH.LabelShd(" | MODIFY", customText);
                        }
                        else if (p.type == Item.PropertyType.Usable)
                        {
                            if (is_used)
                            {
                                customText.normal.textColor = Color.yellow * 0.25f;
                            }
                            else
                            {
                                customText.normal.textColor = Color.yellow;
                            }
                            GUIH.LabelShd(" | " + p.type.ToString().ToUpper(), customText);
                        }
                        else
                        {
                            customText.normal.textColor = Color.yellow;
                            GUIH.LabelShd(" | " + p.type.ToString().ToUpper(), customText);
                        }
                        
                        // A second small line under the label: FRAGILE in red when value01 is
                        // above 0, else STURDY in green; value02 adds GUARDED, the same flag that
                        // makes SpotBreak send BreakMachine.
                        if (p.type == PropertyType.Breakable)
                        {
                            string fragileString = string.Empty;
                            if (p.value01 > 0)
                            {
                                fragileString = "FRAGILE";
                                if (p.value02)
                                {
                                    fragileString += " | GUARDED";
                                }
                                customText.normal.textColor = Color.red;
                                customText.fontSize = 10;
                                Rect r = GUILayoutUtility.GetLastRect();
                                r.y += 10;
                                r.x += 12;
                                r.width = 200;
                                GUIH.LabelShd(r,fragileString, customText);
                            }
                            else
                            {
                                fragileString = "STURDY";
                                if (p.value02)
                                {
                                    fragileString += " | GUARDED";
                                }
                                customText.normal.textColor = Color.green;
                                customText.fontSize = 10;
                                Rect r = GUILayoutUtility.GetLastRect();
                                r.y += 10;
                                r.x += 12;
                                r.width = 200;
                                GUIH.LabelShd(r, fragileString, customText);
                            }
                        }
                    }
                }

            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        // Empty label used as vertical spacing.
        GUILayout.Label(string.Empty);

        customText.normal.textColor = Color.white;
        // The later size and alignment assignments are the ones in effect when the description is
        // drawn.
        customText.fontSize = 6;
        customText.wordWrap = true;
        customText.alignment = TextAnchor.UpperCenter;
        customText.fontSize = 10;
        customText.alignment = TextAnchor.UpperLeft;

        GUIH.LabelShd(description.ToUpper(), customText);
        GUILayout.BeginVertical();
        if (bicon)
            GUILayout.Box(icon, customText, GUILayout.Width(150), GUILayout.Height(100));
        // A key item draws a 50 by 50 box with its icon, the key colour overlay and its number.
        if (keyhash > 0 && type != ItemType.Door)
        {

            GUILayout.Box(string.Empty, GUILayout.Width(50), GUILayout.Height(50));
            if (icon)
            {
                GUI.DrawTexture(GUILayoutUtility.GetLastRect(), icon);
            }

            GUI.color = keycol;
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), HUD.Get.HudIconTitle);
            GUI.color = Color.white;

            GUI.Label(GUILayoutUtility.GetLastRect(), " #" + keyhash);
            GUI.color = Color.white;

        }
        // For a locked item, the key referenced by the Locked property is drawn in its own colour
        // and number; when that property names no transform the method returns here.
        if (keyhash > 0)
        {
            if (GetType(PropertyType.Locked) != null)
            {
                if (GetType(PropertyType.Locked).transform == null) { return; }
                Item it = GetType(PropertyType.Locked).transform.GetComponent<Item>();
                if (it && it.icon)
                {
                    GUI.color = Color.white;
                    GUILayout.Box(string.Empty, GUILayout.Width(50), GUILayout.Height(50));
                    GUI.color = it.keycol;
                    if (HUD.Get.HudIconTitle)
                    { GUI.DrawTexture(GUILayoutUtility.GetLastRect(), HUD.Get.HudIconTitle); }

                    GUI.color = Color.white;
                    if (it.icon)
                    { GUI.DrawTexture(GUILayoutUtility.GetLastRect(), it.icon); }

                    if (it.keyhash > 0)
                    {
                        GUI.color = Color.white;
                        GUI.Label(GUILayoutUtility.GetLastRect(), " #" + it.keyhash);
                        GUI.color = Color.white;
                    }

                }
            }

        }

        GUILayout.FlexibleSpace();

        GUILayout.EndVertical();
    }

    /// <summary>
    /// IMGUI layout for the inventory view: title and combined names, liquid bars, type column,
    /// icon with key badge and combined icons, property labels for the item and its combined items,
    /// then all descriptions.
    /// </summary>
    public void InventoryInfo()
    {
        GUIStyle customText = new GUIStyle(MainGame.Get.DefaultStyle != null ? MainGame.Get.DefaultStyle : new GUIStyle());
        customText.normal.textColor = Color.white;
        GUI.skin = MainGame.Get.MainSkin;
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        string title = itemName + " ";
        GUIH.LabelShd(title.ToUpper(), customText);
        string combinedString = string.Empty;
        customText.fontSize = 10;
        customText.normal.textColor = Color.gray;
        if (CombinedItems.Count > 0)
        {
            title += "with\n";
            foreach (Item it in CombinedItems)
            {
                combinedString += " +" + it.itemName + "\n";
            }
        }
		ParticleRemember[] ptrm = GetComponentsInChildren<ParticleRemember>(true);
		customText.normal.background = HUD.Get.Black;
		// One bar per ParticleRemember, sized by 1 minus its multiplier. Example: multiplier 0.25
		// gives "75%" in a bar 150 pixels wide.
		foreach(ParticleRemember pr in ptrm) 
		{
			GUILayout.BeginHorizontal("BOX",customText,GUILayout.Width(200));
			customText.normal.background = HUD.Get.Red;
			customText.normal.textColor = Color.white;
			GUILayout.Box(((1-pr.multiplier)*100).ToString("F0")+"%",customText,GUILayout.Width(200*(1-pr.multiplier)));
			GUILayout.EndHorizontal();
		}
		customText.normal.background = null;
		
        GUIH.LabelShd(combinedString.ToUpper(), customText);
        GUILayout.EndVertical();
        GUILayout.BeginVertical();
        customText.normal.textColor = Color.cyan;
        customText.fontSize = 12;
        GUIH.LabelShd(type.ToString().ToUpper(), customText);
        customText.normal.textColor = Color.gray;
        customText.fontSize = 10;
        foreach (Item it in CombinedItems)
        {
            GUIH.LabelShd(" +" + it.type.ToString().ToUpper() + string.Empty, customText);

        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Space(5f);
        customText.normal.background = HUD.Get.SlotFocus;
        GUILayout.Box(icon, GUILayout.Width(100), GUILayout.Height(100));
        if (keyhash > 0 && type != ItemType.Door)
        {
            GUI.color = keycol;
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), HUD.Get.HudIconTitle);
            GUI.color = Color.white;
            GUIStyle keycode = new GUIStyle();
            keycode.alignment = TextAnchor.UpperRight;
            keycode.fontSize = 22;
            keycode.padding.right = 4;
            keycode.padding.top = 2;
            keycode.normal.textColor = Color.white;
            GUI.Label(GUILayoutUtility.GetLastRect(), " #" + keyhash, keycode);
            GUI.color = Color.white;
        }

        // Combined icons are drawn over the main icon's rectangle, so they stack on it.
        foreach (Item it in CombinedItems)
        {
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), it.icon);
        }
        customText.normal.background = null;
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        customText.normal.textColor = Color.yellow;
        if (Properties.Count > 0)
        {
            GUILayout.BeginVertical();
            GUILayout.Space(5f);
            foreach (ItemProperty p in Properties)
            {
                if (p.type != PropertyType.None
                     && p.type != PropertyType.Door
                     && p.type != PropertyType.Highlight)
                {
                    if (p.type == Item.PropertyType.UsableWith)
                    {
                        GUIH.LabelShd(" | MODIFY", customText);
                    }
                    else
                    {
                        GUIH.LabelShd(" | " + p.type.ToString().ToUpper(), customText);
                    }
                }


            }
            customText.normal.textColor = Color.gray;
            foreach (Item it in CombinedItems)
            {
                foreach (ItemProperty p in it.Properties)
                {
                    if (p.type != PropertyType.None
                        && p.type != PropertyType.Door
                        && p.type != PropertyType.Highlight)
                    {
                        if (p.type == Item.PropertyType.UsableWith)
                        {
                            GUIH.LabelShd("  | MODIFY", customText);
                        }
                        else
                        {
                            GUIH.LabelShd("  | " + p.type.ToString().ToUpper(), customText);
                        }
                    }
                }
            }
            GUILayout.EndVertical();
        }
        GUILayout.EndHorizontal();


        customText.normal.textColor = Color.white;
        customText.fontSize = 6;
        customText.wordWrap = true;
        customText.alignment = TextAnchor.UpperCenter;
        customText.fontSize = 10;
        customText.alignment = TextAnchor.UpperLeft;
        string s = description;
        foreach (Item it in CombinedItems)
        {
            s += "\n" + it.description;
        }
        // Combined descriptions are joined with newlines, and doubled newlines are collapsed.
        GUIH.LabelShd(s.ToUpper().Replace("\n\n", "\n"), customText);

        customText.normal.textColor = Color.gray;


        GUILayout.FlexibleSpace();
    }

    /// <summary>
    /// IMGUI target markers. The world point is projected to the screen and flipped to GUI
    /// coordinates; a targeted item within 2 units of the player gets an extra 52 pixel frame under
    /// the targeted marker.
    /// </summary>
    public void Highlight()
    {
        if (!Player.Get || !HUD.Check())
        {
            return;
        }
        Vector2 pos = Vector2.zero;
        if (Player.Get.TargetObject == transform || Player.Get.TargetedObject == transform)
        {
            pos = Camera.main.WorldToScreenPoint(transform.collider.bounds.center);
        }

        if (Targetable)
        {
            if (Player.Get.TargetObject == transform)
            {
                GUI.DrawTexture(new Rect(pos.x - 25, Screen.height - pos.y - 25, 50, 50), HUD.Get.TargetTexture);
            }

            if (Player.Get.TargetedObject == transform)
            {
                if (Vector3.Distance(Player.Get.transform.position, transform.position) < 2)
                {
                    GUI.DrawTexture(new Rect(pos.x - 26, Screen.height - pos.y - 26, 52, 52), HUD.Get.TargetTexture);
                }
                GUI.DrawTexture(new Rect(pos.x - 25, Screen.height - pos.y - 25, 50, 50), HUD.Get.TargetedTexture);
            }
        }
    }

    /// <summary>
    /// Burns once until ResetBurn runs. Only the first Flammable property is used; value02 set on
    /// it runs the action without spawning fire.
    /// </summary>
    public void Fire(Transform fireSpawn)
    {
        if (!burning && gameObject.activeSelf)
        {
            burning = true;
            foreach (ItemProperty p in Properties)
            {
                if (p.type == PropertyType.Flammable)
                {
                    MainGame.Get.ChooseAction(p, this, null, true);
                    if (!p.value02)
                    {
                        StartCoroutine(FlameUp(fireSpawn));
                    }
                    break;
                }
            }
        }
    }

    private void ResetBurn()
    {
        burning = false;
    }

    /// <summary>
    /// Removes the property directly after half a second, bypassing the LateUpdate queue.
    /// </summary>
    private IEnumerator RemoveProp(ItemProperty prop)
    {
        yield return new WaitForSeconds(0.5f);
        Properties.Remove(prop);

    }

    /// <summary>
    /// If the fire source is over 0.5 units away, a small fire without light appears at the
    /// midpoint first. After half a second a fire is parented to the item; its light is kept only
    /// if MainGame.AddBurnLight accepts another light, and then the fire records this transform as
    /// its list reference.
    /// </summary>
    IEnumerator FlameUp(Transform fireSpawn)
    {
        float dist = Vector3.Distance(fireSpawn.position, transform.position);

        if (dist > 0.5f)
        {

            Transform smallFire = Instantiate(MainGame.Get.FireSpawn, Vector3.Lerp(transform.position, fireSpawn.position, 0.5f), Quaternion.identity) as Transform;

            Light lit = smallFire.GetComponentInChildren<Light>();
            if (lit != null)
            {
                Destroy(lit.gameObject);
            }
        }

        yield return new WaitForSeconds(0.5f);

        Transform newFire = Instantiate(MainGame.Get.FireSpawn, transform.position, Quaternion.identity) as Transform;
        Light light = newFire.GetComponentInChildren<Light>();

        newFire.parent = transform;

        Fire fire = newFire.GetComponent<Fire>();
        if (light != null)
        {
            fire.lightChecked = true;
            if (!MainGame.Get.AddBurnLight(transform, 3.5f))
            {
                DestroyImmediate(light);
            }
            else
                fire.listReference = transform;
        }
    }

    /// <summary>
    /// The float is ignored; this only ends the player's channeling.
    /// </summary>
    public void Mindcontrol(float levels)
    {
        Debug.Log("End mindcontrol pls");
        Player.Get.pSkills.EndChanneling();
    }

    

    /// <summary>
    /// Fixes a Pointed item to what it hit, once. Nothing happens when the target has an Item or
    /// when the item is already stuck. There are three cases: already parented under an Item,
    /// already holding a joint, or neither, which adds a FixedJoint.
    /// </summary>
    public void Stuck(Transform newParent, Collision col = null)
    {
        if (newParent.GetComponent<Item>()) { return; }
        if (isStuck != StuckType.NONE) { return; }
        // The parent Item is moved under the target with this item still on it; both go kinematic,
        // lose their colliders and count as FREE.
        if (transform.parent != null && transform.parent.GetComponent<Item>())
        { //if the item is already stuck to item..
            Debug.Log("Stuck to an item");
            Item it = transform.parent.GetComponent<Item>();
            it.rigidbody.isKinematic = true;
            it.transform.parent = newParent;
            it.transform.collider.enabled = false;
            transform.rigidbody.isKinematic = true;
            collider.enabled = false;
            isStuck = StuckType.FREE;
            it.isStuck = StuckType.FREE;
        }
        else
        {
            // An item that already has a joint is taken as hooked: with collision data, a
            // RigidStuckTo on the target follows it with fixed axes, and it counts as SOLID.
            Joint j = transform.GetComponent<Joint>();
            if (j != null)
            {
                Debug.Log("Stuck to a hook.");
                if (col != null)
                {
                    RigidStuckTo stuckto = newParent.gameObject.AddComponent<RigidStuckTo>();
                    stuckto.StuckTo = transform;
                    stuckto.RelAxis = -Vector3.right;
                    stuckto.RelForward = Vector3.up;
                    stuckto.off = Quaternion.Inverse(Quaternion.LookRotation(stuckto.RelForward, stuckto.RelAxis));
                    Debug.Log(stuckto.RelForward + " " + stuckto.RelAxis + " " + Quaternion.LookRotation(stuckto.RelForward, stuckto.RelAxis).eulerAngles);
                }
                isStuck = StuckType.SOLID;
            }
            else
            {
                // A FixedJoint ties it to the hit body at the first contact; mass drops to 1 so
                // the joined body is not dragged by a heavy item.
                transform.rigidbody.isKinematic = false;
                transform.rigidbody.useGravity = true;
                FixedJoint fj = gameObject.AddComponent<FixedJoint>();
                if (col != null)
                {
                    Debug.Log("Stuck to -> " + col.gameObject.name);
                    fj.anchor = col.contacts[0].point;
                    fj.axis = col.contacts[0].normal;
                    rigidbody.mass = 1;
                    fj.connectedBody = col.rigidbody;
                }
                else
                {
                    Debug.Log("Stuck to -> ??");
                }

                transform.parent = newParent;
                collider.enabled = true;
                isStuck = StuckType.FREE;
            }
        }
    }

    /// <summary>
    /// The property reaches Properties only in the next LateUpdate, where SetupProp also runs for
    /// it.
    /// </summary>
    public void AddProperty(ItemProperty prop)
    {
        addPropList.Add(prop);
    }

    /// <summary>
    /// LateUpdate calls this again after removals, so every branch of SetupProp runs again for the
    /// remaining properties.
    /// </summary>
    public void SetupProps()
    {
        foreach (ItemProperty p in Properties)
        {
            SetupProp(p);
        }
    }

    /// <summary>
    /// Applies one property's setup to the object: components, physics settings, layers,
    /// registration with MainGame lists and flags read elsewhere in this class.
    /// </summary>
    void SetupProp(ItemProperty pro)
    {
        if (pro.type == PropertyType.Wired)
        {
            GenerateRope rope = gameObject.AddComponent<GenerateRope>();
            rope.MaxDistance = CarryDistance;
            rope.PointsByUnit = MidpointsByUnit;
            rope.otherTarget = pro.transform;
            rope.offset = posOffset;
        }
        // Locked: kinematic, carving a navmesh obstacle, paired with the key in pro.transform, and
        // the wall map turns red.
        if (pro.type == Item.PropertyType.Locked)
        {
            locked = true;
            SetPathFind(false);
            rigidbody.isKinematic = true;
            if (pro.transform)
            {
                SetKeyHash(pro.transform);
            }
            if (wallMap)
            {
                wallMap.GetComponent<MeshRenderer>().material.color = Color.red;
            }
        }
        if (pro.type == Item.PropertyType.Usable ||
             pro.type == Item.PropertyType.Pickup ||
             pro.type == Item.PropertyType.Breakable ||
             pro.type == Item.PropertyType.UsableWith ||
             pro.type == Item.PropertyType.Highlight)
        {
            showIndi = true;
            if (pro.type == Item.PropertyType.UsableWith && pro.transform)
            {
                usableWithHashes.Add(pro.transform.name.GetHashCode());
            }
            if (pro.transforms.Count > 0)
            {
                foreach (Transform t in pro.transforms)
                {
                    if (t)
                    {
                        usableWithHashes.Add(t.name.GetHashCode());
                    }
                }
            }
        }
        if (pro.type == Item.PropertyType.Religious)
        {
            gameObject.AddComponent<Cross>();
        }
        if (pro.type == Item.PropertyType.Extinguisher)
        {
            Attached = true;
            MainGame.Get.Extinguishers.Add(gameObject);
        }
        // Example: value01 4 on a Breakable property sets forceTriggerValue to 4; 0.1 or less
        // leaves the earlier value in place.
        if (pro.type == Item.PropertyType.Breakable || pro.type == Item.PropertyType.Usable)
        {
            if (pro.type == Item.PropertyType.Breakable)
            {
                broken = false;
            }
            else
            {
                is_used = false;
            }
            if (pro.value01 > 0.1f)
            {
                forceTriggerValue = pro.value01;
            }
        }
        // Unless value02 is set, a dragged body becomes a heavy, kinematic, gravity-free body,
        // frozen except on the Enemy layer, and gets a NavMeshAgent whose base offset is the
        // distance from the pivot to the collider's lowest point below it.
        if (pro.type == Item.PropertyType.Drag)
        {
            draggable = true;
            if (!pro.value02)
            {
                rigidbody.drag = 5;
                rigidbody.angularDrag = 5;
                rigidbody.isKinematic = true;
                rigidbody.mass = 1000f;
                rigidbody.useGravity = false;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                if (gameObject.layer != LayerMask.NameToLayer("Enemy"))
                {
                    rigidbody.constraints = RigidbodyConstraints.FreezeAll;
                }
                createSound = false;
                if (!GetComponent<NavMeshAgent>())
                {
                    NavMeshAgent mav = gameObject.AddComponent<NavMeshAgent>();
                    mav.stoppingDistance = 0f;
                    mav.baseOffset = Vector3.Distance(transform.transform.position, transform.collider.ClosestPointOnBounds(transform.position + Vector3.down));
                }
            }
        }
        if (pro.type == Item.PropertyType.Trigger)
        {
            triggerobj = true;
        }
        if (pro.type == Item.PropertyType.Phone)
        {
            MainGame.Get.Phones.Add(this);
        }
        // Continuous detection keeps a thrown item from passing through thin colliders; SoundEmit
        // is added once.
        if (pro.type == Item.PropertyType.Pickup)
        {
            rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            if (!GetComponent<SoundEmit>())
            {
                gameObject.AddComponent<SoundEmit>();
            }
        }
        if (pro.type == Item.PropertyType.Compelling)
        {
            gameObject.layer = LayerMask.NameToLayer("Compelling");
            if (pro.value02)
            {
                compelinstantly = true;
            }
            if (pro.specialIcon)
            {
                specialIcon = pro.specialIcon;
                if (!GetComponent<LootIcon>())
                {
                    gameObject.AddComponent<LootIcon>();
                }
                GetComponent<LootIcon>().icon = specialIcon;
                GetComponent<LootIcon>().showsThroughWalls = false;
            }
        }
        // Tagging as Exploder lets code that handles explosions find this object.
        foreach (PropertyResult res in pro.Results)
        {
            if (res.type == ResultType.ExplodeObject)
            {
                tag = "Exploder";
            }
            if (res.type == ResultType.AttachObject)
            {
                attachToObject = true;
            }
        }
    }

    /// <summary>
    /// Half-second cooldown through nextHit, the same field OnCollisionEnter uses as its hit
    /// cooldown.
    /// </summary>
    public void OpenClose(Transform obj)
    {
        if (nextHit > Time.time) { return; }
        transform.GetComponent<DoorTorque>().OpenClose(obj);
        transform.SendMessage("SoundPlay", SendMessageOptions.DontRequireReceiver);
        nextHit = Time.time + 0.5f;
    }

    public void Close()
    {
        if (locked) { return; }
        if (nextHit > Time.time) { return; }
        transform.GetComponent<DoorTorque>().Close();
        transform.SendMessage("SoundPlay", SendMessageOptions.DontRequireReceiver);
        nextHit = Time.time + 0.5f;
    }

    public void Close(Transform obj)
    {
        if (locked) { return; }
        if (nextHit > Time.time) { return; }
        transform.GetComponent<DoorTorque>().CloseD(obj);
        transform.SendMessage("SoundPlay", SendMessageOptions.DontRequireReceiver);
        nextHit = Time.time + 0.5f;
    }

    public void Open(Transform obj)
    {
        if (locked) { return; }
        if (nextHit > Time.time) { return; }
        transform.GetComponent<DoorTorque>().Open(obj);
        transform.SendMessage("SoundPlay", SendMessageOptions.DontRequireReceiver);
        nextHit = Time.time + 0.5f;
    }

    /// <summary>
    /// Clears every constraint and kinematic state and wakes the body.
    /// </summary>
    public void EnablePhysics()
    {
        rigidbody.isKinematic = false;
        rigidbody.constraints = RigidbodyConstraints.None;
        rigidbody.WakeUp();
    }

    /// <summary>
    /// For each Combinable property with no target or a target with the same name hash: if
    /// swapTarget holds an Item, it is returned and the combination is left to the caller;
    /// otherwise the action runs and the property is queued for removal. Once swapped is set, later
    /// matches in the loop also skip their actions.
    /// </summary>
    public void Combine(Item combined, out Item swapped)
    {
        swapped = null;
        foreach (ItemProperty p in Properties)
        {
            // A Combinable property without a target accepts any item, as in the other overload.
            // Swapping is left to the caller through swapped.
            if (p.type == PropertyType.Combinable && (p.transform == null || combined.transform.name.GetHashCode() == p.transform.name.GetHashCode()))
            {
                if (p.swapTarget != null)
                {
                    swapped = p.swapTarget.GetComponent<Item>();
                }
                if (swapped == null)
                {
                    MainGame.Get.ChooseAction(p, this, null, true);
                    Debug.Log("Combined");
                    Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                    removePropList.Add(p);
                }
                else
                {
                    Debug.Log("Combined (Swapped)");
                }
            }
        }
    }

    /// <summary>
    /// Attaches combined under this item for each matching Combinable property, moving combined's
    /// own children onto this item's list. Returns true when any property matched.
    /// </summary>
    public bool Combine(Item combined)
    {
        bool returnResult = false;

        foreach (ItemProperty p in Properties)
        {

            if (p.type == PropertyType.Combinable)
            {

                if ((p.transform != null && combined.transform.name.GetHashCode() == p.transform.name.GetHashCode()) || p.transform == null)
                {
                    CombinedItems.Add(combined);
                    // The children are flattened: each keeps no list of its own, and this item
                    // holds them all.
                    foreach (Item it in combined.CombinedItems)
                    {
                        it.CombinedItems.Clear();
                        CombinedItems.Add(it);
                    }
                    MainGame.Get.ChooseAction(p, this, null, true);
                    Debug.Log("Combined");
                    combined.combineChild = true;
                    combined.transform.rotation = transform.rotation;
                    combined.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
                    combined.transform.parent = transform;
                    combined.Targetable = false;
                    // Placed on top of this item's collider. Example: extents.y 0.2 puts it 0.2 up
                    // in local space.
                    combined.transform.localPosition = Vector3.zero + Vector3.up * collider.bounds.extents.y;
                    Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                    Targetable = true;
                    returnResult = true;
                    // With a swap target, this item is replaced by a fresh instance in the inventory
                    // and the loop stops, once the combine has matched.
                    if (p.swapTarget != null)
                    {
                        Debug.Log("SWAP TARGET");
                        Transform ins = Instantiate(p.swapTarget, transform.position, transform.rotation) as Transform;
                        Player.Get.GetComponent<PlayerInventory>().RemoveItem(this);
                        Destroy(transform.gameObject);
                        ins.GetComponent<Item>().PickUp(Player.Get.transform);
                        Player.Get.GetComponent<PlayerInventory>().AddItem(ins.GetComponentInChildren<Item>());
                        break;
                    }
                }
            }

        }
        return returnResult;
    }

    /// <summary>
    /// Start calls this before SetupProps; the last Door property's value01 becomes the opening
    /// direction.
    /// </summary>
    void SetupDoor()
    {
        if (!GetComponent<DoorTorque>())
        {
            DoorTorque dt = gameObject.AddComponent<DoorTorque>();
            dt.Init();
        }
        foreach (ItemProperty p in Properties)
        {
            if (p.type == PropertyType.Door)
            {
                openDir = (int)p.value01;
                GetComponent<DoorTorque>().dirInt = openDir;
            }
        }
    }

    /// <summary>
    /// Pairs lock and key: if the key already has a number, the lock adopts its number and colour,
    /// otherwise the freshly drawn ones are given to the key, so both always end up sharing them.
    /// </summary>
    void SetKeyHash(Transform trans)
    {
        keycol = MainGame.Get.KeyColList[UnityEngine.Random.Range(0, MainGame.Get.KeyColList.Count - 1)];
        keyhash = UnityEngine.Random.Range(1000, 9999);
        if (trans.GetComponent<Item>().keyhash > 0)
        {
            keycol = trans.GetComponent<Item>().keycol;
            keyhash = trans.GetComponent<Item>().keyhash;
        }
        else
        {
            trans.GetComponent<Item>().keycol = keycol;
            trans.GetComponent<Item>().keyhash = keyhash;
        }
    }

    /// <summary>
    /// A live item touching an enemy shocks it, runs an enemy-side OnHit or OnElectrify action, and
    /// turns Blunt, so only the first contact shocks.
    /// </summary>
    void OnCollisionStay(Collision other)
    {
        if (type == ItemType.Electrified)
        {
            if (other.transform.root.GetComponent<EnemyScript>())
            {
                other.transform.SendMessageUpwards("Electrified", transform, SendMessageOptions.DontRequireReceiver);
                ItemProperty eprop = Properties.Find(o => ((o.type == PropertyType.OnHit && (o.int01 == 0 || o.int01 == 3)) || o.type == PropertyType.OnElectrify));
                if (eprop != null)
                {
                    MainGame.Get.ChooseAction(eprop, this, null);
                }
                type = ItemType.Blunt;
            }
        }
    }

    /// <summary>
    /// Message receiver; the thrower is remembered for half a second.
    /// </summary>
    void ThrowedBy(Transform who)
    {
        whothrowedme = who.gameObject;
        Invoke("ClearThrow", 0.5f);
    }

    void ClearThrow() { whothrowedme = null; }

    /// <summary>
    /// Hit cooldown shared by collision handling and the door methods.
    /// </summary>
    float nextHit = 0;

    /// <summary>
    /// Ignores contacts in the first 3 seconds of game time and of the level, while the player is
    /// busted, and while the component is disabled. During the cooldown only a harmful Pointed item
    /// or a deadly-force item continues.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (Time.time < 3) { return; }
        if (Time.timeSinceLevelLoad < 3) { return; }
        if (Player.Get && Player.Get.Busted) { return; }

        if (!enabled) { return; }

        // Example: a Blunt item hit again within its cooldown returns here unless deadlyforce is
        // raised.
        if (Time.time < nextHit)
        {
            if (type != ItemType.Pointed || harmless)
            {
                if (!deadlyforce)
                {
                    return;
                }
            }
        }

        // Striking something without a rigidbody with momentum above 30 times the time scale
        // shakes the camera and spawns dust, then blocks hits for 3 seconds. Example: mass 4 at
        // speed 8 gives 32, over 30 at normal speed; at time scale 0.25 the bar is 7.5. The floor
        // of 0.0001 keeps it above zero when time is stopped.
        if (!other.rigidbody && !draggable && type != ItemType.Door)
        {
            if (CamEffects.Get && rigidbody)
            {
                if (rigidbody.velocity.magnitude * rigidbody.mass > 30 * Mathf.Max(Time.timeScale, 0.0001f))
                {
                    CamEffects.Get.CamShake(75, 0.25f, 5f);
                    Instantiate(MainGame.Get.ExplosionDust, transform.position, Quaternion.identity);
                    nextHit = Time.time + 3;
                }
            }
        }

        if (whothrowedme)
        {
            if (other.transform.root == whothrowedme.transform)
            {
                return;
            }
        }

        if (type == ItemType.Door) { return; }

        bool breakable = CheckType(PropertyType.Breakable);
        if (breakable && rigidbody && other.rigidbody)
        {
            Debug.Log("Checking break values:" + forceTriggerValue + " vs " + rigidbody.velocity.magnitude + " and " + other.rigidbody.velocity.magnitude);
        }

        // Either the item's own speed or the other body's speed above forceTriggerValue breaks it;
        // relative velocity is not used here.
        if (breakable && !broken && forceTriggerValue != 0 && rigidbody)
        {
            if (rigidbody.velocity.magnitude > forceTriggerValue)
            {
                Player.Get.SlowMotion();
                Break(other.transform);
            }
            else if (other.rigidbody && other.rigidbody.velocity.magnitude > forceTriggerValue)
            {
                Player.Get.SlowMotion();
                Break(other.transform);
            }
            else
            {
                Debug.Log("did not break :(");
            }
        }
        else if (breakable)
        {
            Debug.Log("Force");
        }




        if (type == ItemType.Electrified)
        {
            Instantiate(MainGame.Get.ElectricityEffect, other.contacts[0].point, Quaternion.identity);
        }

        float knockForceMagnitude = rigidbody.velocity.magnitude;
        bool skipEnemyHit = false;
        Player play = other.transform.root.GetComponent<Player>();
        bool playerHit = play == null ? false : true;

        if (playerHit)
        {
            ItemProperty eprop = Properties.Find(o => (o.type == PropertyType.OnHit && (o.int01 == 2 || o.int01 == 3)));
            if (eprop != null)
            {
                MainGame.Get.ChooseAction(eprop, this, null);
            }
        }

        // A disabled collider, as after impaling, stops all further hit handling except the hit
        // effect below.
        if (collider.enabled)
        {
            // Enemies get a 1-second cooldown and items 0.05 seconds. && binds tighter than ||, so
            // the item branch is an Item on the other root, or an Item on the other collider when
            // the player was not hit.
            if (other.transform.root.GetComponent<EnemyScript>())
            {
                EnemyCollision(other);
                nextHit = Time.time + 1;
            }
            else if (other.transform.root.GetComponent<Item>() ||
                      other.transform.GetComponent<Item>() && !playerHit)
            {
                ItemCollision(other);
                nextHit = Time.time + 0.05f;
            }
            else if(playerHit && knockForceMagnitude > 5f && type == ItemType.Pointed && !harmless)
            {
                play.LethalItemHit(transform, other);
                if (play.Lifelines > 0 && (type == ItemType.Pointed))
                {
                    skipEnemyHit = true;
                }
            }
            else if (play && type == ItemType.Sharp && !harmless)
            {
                knockForceMagnitude = rigidbody.velocity.magnitude + rigidbody.angularVelocity.magnitude;
                if (2.5f < knockForceMagnitude)
                {
                    play.LethalItemHit(transform, other);
                    tag = "Exploder";
                    Invoke("InvExplode", 0.15f);
                }
            }


            // Blunt player hits grow with item size. Example: bounds diagonal 0.5 gives 5^1.6/100
            // ≈ 0.131 and speed 6 gives 6^0.131 ≈ 1.27, not lethal; diagonal 2 gives ≈ 1.21 and
            // speed 5 gives 5^1.21 ≈ 7.0, lethal.
            if (type == ItemType.Blunt && playerHit)
            {
                if (knockForceMagnitude > 4 || deadlyforce)
                {
                    float otherWeight = Mathf.Pow(Mathf.Max(1, collider.bounds.size.magnitude * 10), 1.6f) / 100;
                    float knockForce = Mathf.Pow(knockForceMagnitude, otherWeight);
                    Debug.Log("Blunt item [" + gameObject.name + "] hit player - " + knockForce + " 'energy' - vel: " + knockForceMagnitude + " mass: " + otherWeight + " bounds: " + collider.bounds.size.magnitude);
                    if (knockForce > 2.5f || knockForceMagnitude > 10 || deadlyforce)
                    {
                        other.transform.root.GetComponent<Player>().LethalItemHit(transform, other);
                    }
                }
            }
        }
        // Very fast impacts (speed above 20) also shake the camera through HitEffect.
        if (knockForceMagnitude > 20 && Time.time > 0.5f && !skipEnemyHit)
        {
            StartCoroutine(HitEffect(other, 1));
        }

    }

    /// <summary>
    /// false makes the item a carving navmesh obstacle that blocks paths; true disables it. A
    /// missing obstacle is created with radius 0.4, height 3 and a carving move threshold of 1.
    /// </summary>
    public void SetPathFind(bool state)
    {
        if (!state)
        {
            if (GetComponent<NavMeshObstacle>())
            {
                GetComponent<NavMeshObstacle>().enabled = true;
            }
            else
            {
                gameObject.AddComponent<NavMeshObstacle>();
                GetComponent<NavMeshObstacle>().enabled = true;
                GetComponent<NavMeshObstacle>().carving = true;
                GetComponent<NavMeshObstacle>().radius = 0.4f;
                GetComponent<NavMeshObstacle>().height = 3f;
                GetComponent<NavMeshObstacle>().carvingMoveThreshold = 1f;
            }
        }
        else
        {
            if (GetComponent<NavMeshObstacle>())
            {
                GetComponent<NavMeshObstacle>().enabled = false;
            }
            else
            {

                gameObject.AddComponent<NavMeshObstacle>();
                GetComponent<NavMeshObstacle>().carving = true;
                GetComponent<NavMeshObstacle>().enabled = false;
                GetComponent<NavMeshObstacle>().radius = 0.4f;
                GetComponent<NavMeshObstacle>().height = 3f;
                GetComponent<NavMeshObstacle>().carvingMoveThreshold = 1f;
            }
        }
    }

    /// <summary>
    /// After 0.2 seconds the hit body is joined to this item and damped, so an impaled body hangs
    /// on it.
    /// </summary>
    private IEnumerator AttachBodyToMe(Collision other)
    {
        yield return new WaitForSeconds(0.2f);
        Debug.Log("Attach Body To Me");
        FixedJoint tJoint = other.gameObject.AddComponent<FixedJoint>();
        tJoint.connectedBody = rigidbody;
        other.rigidbody.angularDrag = 5;
        other.rigidbody.drag = 5;
    }

    private IEnumerator AttachBodyToMe(Collider other)
    {
        yield return new WaitForSeconds(0.2f);
        Debug.Log("Attach Body To Me");
        FixedJoint tJoint = other.gameObject.AddComponent<FixedJoint>();
        tJoint.connectedBody = rigidbody;
        other.rigidbody.angularDrag = 5;
        other.rigidbody.drag = 5;
    }

    /// <summary>
    /// Each decal is spawned invisible, then after 0.05 seconds turned to face down, moved to
    /// height 3 and doubled in scale.
    /// </summary>
    private IEnumerator SpawnGoreDecals(GameObject[] objects, Collision collision)
    {
        foreach (GameObject obj in objects)
        {
            if (obj)
            {
                Transform go = Instantiate(MainGame.Get.MainBloodDecal, obj.transform.position, Quaternion.identity) as Transform;
                go.GetComponent<Projector>().material.color = Color.clear;
                yield return new WaitForSeconds(0.05f);
                go.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
                go.transform.position = new Vector3(go.transform.position.x, 3, go.transform.position.z);
                go.transform.localScale = Vector3.one * 2;
            }
        }
    }

    /// <summary>
    /// bones[0] is the cut bone: its collider-less skinned mesh children and their bones are
    /// reactivated and blood and gore are attached. With more than two entries bones[2]'s parent
    /// gets the same treatment, otherwise bones[1]'s parent. Afterwards the motion blur is lowered
    /// by 1 per second.
    /// </summary>
    private IEnumerator SpawnAttachedGore(List<GameObject> bones)
    {
        Debug.Log(bones.Count);
        yield return new WaitForSeconds(0.01f);
        if (bones[0].transform.name.Contains("Calvicle"))
        {
            Destroy(bones[0].transform.GetComponent<CharacterJoint>());
        }
        if (bones[0] != null)
        {
            CamEffects.Get.BlurFor(1.5f, 0.8f);
            Debug.Log("RootName:" + bones[0].transform.root.name);
            Debug.Log("BoneName:" + bones[0].transform.name);
            for (int i = 0; i < bones[0].transform.childCount; i++)
            {
                Transform child = bones[0].transform.GetChild(i);
                if (child.collider == null)
                {
                    if (child.GetComponent<SkinnedMeshRenderer>())
                    {
                        child.gameObject.SetActive(true);
                        child.GetComponent<SkinnedMeshRenderer>().enabled = true;
                        foreach (Transform bn in child.GetComponent<SkinnedMeshRenderer>().bones)
                        {
                            bn.gameObject.SetActive(true);
                        }
                    }
                }
            }
            Transform bloodSplash = Instantiate(MainGame.Get.BloodSplash, bones[0].transform.position, Quaternion.identity) as Transform;
            bloodSplash.parent = bones[0].transform;
            bloodSplash.localScale = Vector3.one;
            bloodSplash.localPosition = Vector3.zero;
            Transform goreMeat = Instantiate(MainGame.Get.GoreMeat, bones[0].transform.position, Quaternion.identity) as Transform;
            goreMeat.parent = bones[0].transform.parent;
            goreMeat.localPosition = Vector3.zero;
        }

        if (bones.Count > 2)
        {
            if (bones[2] != null)
            {
                Debug.Log("RootName:" + bones[2].transform.root.name);
                Debug.Log("BoneName:" + bones[2].transform.name);
                if (bones[2].transform.parent != null)
                {
                    Debug.Log("RootName:" + bones[2].transform.parent.transform.root.name);
                    Debug.Log("BoneName:" + bones[2].transform.parent.transform.name);
                    for (int i = 0; i < bones[2].transform.parent.childCount; i++)
                    {
                        Transform child = bones[2].transform.parent.transform.GetChild(i);
                        if (child.collider == null)
                        {
                            if (child.GetComponent<SkinnedMeshRenderer>())
                            {
                                child.gameObject.SetActive(true);
                                child.GetComponent<SkinnedMeshRenderer>().enabled = true;
                                foreach (Transform bn in child.GetComponent<SkinnedMeshRenderer>().bones)
                                {
                                    bn.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                    Transform trans = Instantiate(MainGame.Get.BloodSplash, bones[2].transform.position, Quaternion.identity) as Transform;
                    trans.parent = bones[2].transform.parent;
                    trans.localPosition = Vector3.zero;
                    trans.localScale = Vector3.one;
                }
            }
        }
        else
        {
            if (bones[1])
            {

                for (int i = 0; i < bones[1].transform.parent.childCount; i++)
                {
                    Transform child = bones[1].transform.parent.GetChild(i);
                    if (child.collider == null)
                    {
                        if (child.GetComponent<SkinnedMeshRenderer>())
                        {
                            child.gameObject.SetActive(true);
                            child.GetComponent<SkinnedMeshRenderer>().enabled = true;
                            foreach (Transform bn in child.GetComponent<SkinnedMeshRenderer>().bones)
                            {
                                bn.gameObject.SetActive(true);
                            }
                        }
                    }
                }
                Transform trans = Instantiate(MainGame.Get.BloodSplash, bones[1].transform.position, Quaternion.identity) as Transform;
                trans.parent = bones[1].transform.parent;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
            }
        }

        yield return new WaitForSeconds(1.0f);
        while (Camera.main.GetComponent<MotionBlur>().blurAmount > 0)
        {
            Camera.main.GetComponent<MotionBlur>().blurAmount -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Runs typeAction and shakes the camera; the wait only ends the coroutine.
    /// </summary>
    private IEnumerator HitEffect(Collision other, float time)
    {
        typeAction(other);
        CamEffects.Get.CamShake(75, 0.25f, 5f);

        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Window callback for GUI.Window that shows the description and a close hint.
    /// </summary>
    void InspectWindow(int WindowID)
    {
        GUILayout.Label(description);
        GUILayout.FlexibleSpace();
        GUILayout.FlexibleSpace();
        GUILayout.Label("X ESC");
    }

    void typeAction(Collision other)
    {
        switch (type)
        {
            case ItemType.Blunt:

                break;
            case ItemType.Pointed:

                break;
            case ItemType.Sharp:

                break;
            default:

                break;
        }
    }

    /// <summary>
    /// Breaks once, and not while the player is busted. Each Breakable property records the breaker
    /// in its transform before its action; it is queued for removal only when ChooseAction returns
    /// true. The last Breakable property's value02 decides whether nearby enemies hear a guarded
    /// break.
    /// </summary>
    public void Break(Transform other)
    {
        if (!broken && !Player.Get.Busted)
        {
            broken = true;
            if (Audio.Get)
            {
                Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
            }
            MainGame.Get.WorldText("BREAK", transform.position + Vector3.up * 0.5f, 2f, Vector3.Distance(Player.Get.transform.position, transform.position));
            Debug.Log("Item broken" + transform.name);
            if (Audio.Get)
            {
                Audio.Get.HudSound(Audio.Get.HudSnd_DefaultBreak);
            }
            Instantiate(MainGame.Get.ExplosionDust, transform.position, Quaternion.identity);
            // Adds a small upward push and a second of supernatural effect at the item.
            Telek(Vector3.up);
            itemCollideTimer = Time.time + 0.1f;
            bool guarded = false;
            for (int i = 0; i < Properties.Count; i++)
            {
                if (Properties[i].type == PropertyType.Breakable)
                {
                    Properties[i].transform = other;
                    guarded = Properties[i].value02;
                    if (MainGame.Get.ChooseAction(Properties[i], this, null, true))
                    {
                        removePropList.Add(Properties[i]);
                    }
                }
            }

            SpotBreak(guarded);

            gameObject.SendMessageUpwards("Broken", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Notifies living enemies within 7.5 units that have a clear line from their head, 0.2 above
    /// both points. The dot product uses the unnormalised offset, so the item must lie at least 0.5
    /// units along the head's up axis. Example: 2 units along it passes; level with the head, about
    /// 0, is skipped.
    /// </summary>
    public void SpotBreak(bool guarded)
    {
        LayerMask layers = (1 << LayerMask.NameToLayer("EnemyBase"));
        Collider[] cols = Physics.OverlapSphere(transform.position, 7.5f, layers);
        foreach (Collider t in cols)
        {
            EnemyScript ene = t.transform.GetComponent<EnemyScript>();
            if (ene)
            {
                if (ene.state == EnemyScript.State.Dead)
                { continue; }
                Debug.DrawLine(transform.position, ene.head.position, Color.red);
                if (Physics.Linecast(ene.head.position + Vector3.up * 0.2f, transform.position + Vector3.up * 0.2f, MainGame.Get.WallsMask))
                { continue; }

                if (0.5f > Vector3.Dot(ene.head.up, transform.position - ene.head.position))
                { continue; }

                if (guarded)
                {
                    ene.SendMessage("BreakMachine", transform, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    ene.SendMessage("BreakObject", transform, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// The number is ignored; this lets a message carrying a number reach Break.
    /// </summary>
    public void Break(int levels)
    {
        Break();
    }

    /// <summary>
    /// Same break as Break(Transform) but with no breaker recorded, no SpotBreak, and every
    /// Breakable property queued for removal.
    /// </summary>
    public void Break()
    {
        if (!broken && !Player.Get.Busted)
        {
            broken = true;
            Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
            MainGame.Get.WorldText("BREAK", transform.position + Vector3.up * 0.5f, 2f, Vector3.Distance(Player.Get.transform.position, transform.position));
            Audio.Get.HudSound(Audio.Get.HudSnd_DefaultBreak);
            Instantiate(MainGame.Get.ExplosionDust, transform.position, Quaternion.identity);
            Debug.Log("Item broken" + transform.name);
            Telek(Vector3.up);
            itemCollideTimer = Time.time + 0.1f;
            foreach (ItemProperty prop in Properties)
            {
                if (prop.type == PropertyType.Breakable)
                {
                    MainGame.Get.ChooseAction(prop, this, null, true);
                    removePropList.Add(prop);
                }
            }
            gameObject.SendMessageUpwards("Broken", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Applies the queued removals and additions after all Update and collision loops over
    /// Properties have finished this frame, then performs a requested deactivation.
    /// </summary>
    public void LateUpdate()
    {
        if (removePropList.Count > 0)
        {
            foreach (ItemProperty p in removePropList)
            {
                Debug.Log("Removing :" + p.type);
                Properties.Remove(p);

                // A Compelling property had put the item on its own layer, so removing it puts the
                // item back on Default.
                if (p.type == PropertyType.Compelling)
                {
                    gameObject.layer = LayerMask.NameToLayer("Default");
                }
            }
            // Reapplies setup for what is left, which also recomputes values such as
            // forceTriggerValue from the remaining properties.
            SetupProps();
            removePropList.Clear();
        }

        if (addPropList.Count > 0)
        {
            foreach (ItemProperty p in addPropList)
            {
                Debug.Log("Removing :" + p.type);
                Properties.Add(p);
                SetupProp(p);
            }
            addPropList.Clear();
        }

        if (lateDisable)
        {
            gameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// Defers deactivation to LateUpdate and stops PickUpSeq's carry loop.
	/// </summary>
	public void LateDisable()
	{
        lateDisable = true;
	}

	/// <summary>
	/// Clearing lastPos stops the first linecast after re-enabling from running from where the item
	/// was before.
	/// </summary>
	public void OnEnable()
	{
		lateDisable = false;
		lastPos = Vector3.zero;
	}
	
    /// <summary>
    /// DestroyItem and Destroy only deactivate, so the object stays in the scene and SaveData
    /// records it without ENABLED; calls to Destroy with an argument in this class still reach
    /// Unity's static Destroy.
    /// </summary>
    public void DestroyItem()
    {
        gameObject.SetActive(false);
    }

    public void Destroy()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A second call while this item is dragged clears DraggedItem, which ends DragSequence's loop;
    /// dragging another item while one is held is refused.
    /// </summary>
    public void Drag(Transform body)
    {
        if (Player.Get.DraggedItem && Player.Get.DraggedItem != transform)
        {
            Audio.Get.HudSound(Audio.Get.HudSnd_Incorrect);
            MainGame.Get.WorldText("HANDS FULL", transform.position + Vector3.up * 0.5f, 2f, 1f);
            return;
        }
        if (!dragged && Player.Get.DraggedItem == null)
        {
            dragged = true;
            StartCoroutine(DragSequence(body));
        }
        else
        {
            Audio.Get.HudSound(Audio.Get.HudSnd_Pickup);
            Player.Get.DraggedItem = null;
        }
    }

    /// <summary>
    /// Runs while the player's DraggedItem is this item. Rotation about X and Z and height are
    /// frozen except on the Enemy layer. Each frame it plays walk animation, fades drag sound and
    /// animates the carry effect. On release it restores colliders, damps velocity, lets it fall if
    /// no floor is below, and freezes it again.
    /// </summary>
    private IEnumerator DragSequence(Transform body)
    {
        if (gameObject.layer != LayerMask.NameToLayer("Enemy"))
        {
            rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
        }
        Audio.Get.HudSound(Audio.Get.HudSnd_Pickup);
        Transform form = Instantiate(MainGame.Get.CarryEffect, transform.position, Quaternion.identity) as Transform;
        rigidbody.isKinematic = false;
        Player.Get.TargetedObject = null;
        Player.Get.DraggedItem = transform;
        AudioSource dragSource = null;

        if (GetComponent<AudioSource>())
        {
            dragSource = GetComponent<AudioSource>();
            dragSource.Play();
            dragSource.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
            dragSource.loop = true;
        }

        ItemProperty prop = Properties.Find(o => o.type == PropertyType.Drag);


        // A local, not the ssource field, so this source is destroyed only at the end of this
        // sequence.
        AudioSource ssource = Player.Get.gameObject.AddComponent<AudioSource>();
        ssource.clip = Audio.Get.HudSnd_PickupLoop;
        ssource.loop = true;
        ssource.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
        ssource.Play();
        float sTimer = 0;
        while (Player.Get.DraggedItem == transform)
        {
            // int01 1 on the Drag property plays the item's animation while its agent still has
            // more than 0.1 units to go.
            if (prop.int01 == 1 && GetComponent<NavMeshAgent>())
            {
                if (animation && rigidbody && GetComponent<NavMeshAgent>().remainingDistance > 0.1f)
                {
                    Debug.Log("Animation running!");
                    if (!animation.isPlaying)
                    {
                        animation.Play();
                    }
                }
                else if (animation && animation.isPlaying)
                {
                    animation.Stop();
                }
            }
            if (dragSource)
            {
                // The drag sound fades by 1 per second while the player stands almost still and
                // rises back to the profile volume when moving.
                if (dragSource.isPlaying && Player.Get.GetComponent<CharacterController>().velocity.magnitude < 0.2f)
                {
                    if (dragSource.volume > 0)
                        dragSource.volume -= Time.deltaTime;
                }
                else
                {
                    if (dragSource.volume < MainGame.Get.SelectedProfile.options.a_sfxvolume)
                        dragSource.volume += Time.deltaTime;
                }
            }
            form.localScale = transform.collider.bounds.size * 1.5f + (Vector3.one * Mathf.PingPong(Time.time, 0.1f));
            form.renderer.material.SetFloat("_BumpAmt", Mathf.PingPong(Time.time * 50, 50));
            if (collider)
            {
                form.transform.position = collider.bounds.center;
            }

            sTimer += Time.deltaTime;
            // Every 3 seconds of dragging a Shot2 effect is spawned on the item and a supernatural
            // event is raised.
            if (sTimer > 3)
            {
                GameObject clone = Instantiate(Resources.Load("Shot2"), transform.position, Quaternion.identity) as GameObject;
                clone.transform.parent = transform;
                MainGame.Get.Supernatural(transform.position, 5f, false);
                sTimer = 0;
            }
            
            // Pitch follows throw strength. Example: 0.5 gives 1 + 1.5 = 2.5.
            ssource.pitch = 1f + (3f * Player.Get.GetComponent<ItemHandler>().throwStrength);
            yield return null;
        }


        if (animation)
        {
            animation.Stop();
        }

        if (dragSource)
        {
            dragSource.Stop();
            dragSource.loop = false;
        }
        
        Destroy(form.gameObject);
        Destroy(ssource);
        transform.collider.enabled = true;

        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            col.enabled = true;
        }

        dragged = false;
        // lerp rises by 0.25 per second, so velocities are eased to zero over about 4 seconds
        // before the ground check.
        float lerp = 0;
        while (lerp < 1f)
        {
            lerp += Time.deltaTime * 0.25f;
            rigidbody.angularVelocity = Vector3.Lerp(rigidbody.angularVelocity, Vector3.zero, lerp);
            rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, Vector3.zero, lerp);
            yield return null;
        }
        if (!CheckGround())
        {
            Falling();
        }
        // Counting back down at 5 per second halves velocity each frame for about 0.2 seconds
        // before it is zeroed.
        while (lerp > 0)
        {
            lerp -= Time.deltaTime * 5;
            rigidbody.velocity /= 2;
            yield return null;
        }
        rigidbody.velocity = Vector3.zero;
        if (!CheckGround())
        {
            Falling();
        }

        if (gameObject.layer != LayerMask.NameToLayer("Enemy"))
        {
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    /// <summary>
    /// Casts from the collider center straight down for 1 unit against the Floors layer only.
    /// </summary>
    private bool CheckGround()
    {
        if (Physics.Raycast(transform.collider.bounds.center, Vector3.down * 2f, 1f, 1 << LayerMask.NameToLayer("Floors")))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Releases all constraints and drag and turns gravity on; child rigidbodies directly under the
    /// item are unparented, and every rigidbody in the hierarchy, this one included, becomes
    /// dynamic and awake.
    /// </summary>
    private void Falling()
    {
        //if no ground..
        rigidbody.constraints = RigidbodyConstraints.None;
        rigidbody.drag = 0;
        rigidbody.angularDrag = 0;
        rigidbody.useGravity = true;
        Rigidbody[] rigs = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in rigs)
        {
            if (r.transform.parent == transform)
            {
                r.transform.parent = null;
            }
            r.isKinematic = false;
            r.useGravity = true;
            r.WakeUp();
        }
    }

    /// <summary>
    /// Forwarded to the parent when this is a combined child. An item already held goes into the
    /// inventory first, then the carry sequence starts once.
    /// </summary>
    public void PickUp(Transform body)
    {
        BeingPicked = false;
        if (combineChild)
        {
            Debug.Log("IM A CHILD");
            transform.parent.GetComponent<Item>().PickUp(body);
            return;
        }
        PlayerInventory pi = Player.Get.GetComponent<PlayerInventory>();
        if (Player.Get.SelectedItem != null && Player.Get.SelectedItem.GetComponent<Item>() != null)
        {
            pi.AddItem(Player.Get.SelectedItem.GetComponent<Item>());
        }
        if (!pickedUp && gameObject.activeSelf)
        {
            pickedUp = true;
            PlayerInventory pm = Player.Get.GetComponent<PlayerInventory>();
            pm.AddNotification(this, "Picked up", 2.4f, 0.2f);
            StartCoroutine(PickUpSeq(body));
        }
    }

    private void PickUp()
    {
        Debug.Log("Picked up " + Player.Get.TargetObject.name);
    }

    /// <summary>
    /// Holds the item in front of the player until it is no longer the selected item or LateDisable
    /// is called, then drops it unless it went into the inventory. The LootIcon disabled is the one
    /// on body, the carrier passed in.
    /// </summary>
    private IEnumerator PickUpSeq(Transform body)
    {
        LootIcon li = body.GetComponent<LootIcon>();
        if (li)
        {
            li.enabled = false;
        }
        Audio.Get.HudSound(Audio.Get.HudSnd_Pickup);
        Vector3 objPos = body.position + (Camera.main.transform.forward) + Vector3.up;
        Vector3 originalPos = transform.position;
        float pTimer = 0;
        foreach (ItemProperty prop in Properties)
        {
            if (prop.type == PropertyType.Pickup)
            {
                // A heavy pickup (value02) keeps trigger colliders enabled while it is carried.
                if (prop.value02)
                {
                    ToggleColliders(false, false);
                }
                else
                {
                    ToggleColliders(false, true);
                }
                break;
            }
        }

        rigidbody.isKinematic = true;
        Player.Get.TargetedObject = null;
        Player.Get.SelectedItem = transform;

        if (!telekEffect)
        {
            telekEffect = Instantiate(MainGame.Get.CarryEffect, transform.position, Quaternion.identity) as Transform;
        }
        ssource = Player.Get.gameObject.AddComponent<AudioSource>();
        ssource.clip = Audio.Get.HudSnd_PickupLoop;
        ssource.loop = true;
        ssource.volume = MainGame.Get.SelectedProfile.options.a_sfxvolume;
        ssource.Play();
        float sTimer = 0;
        while (Player.Get.SelectedItem == transform && !lateDisable)
        {
            telekEffect.localScale = Vector3.one * 0.5f + (Vector3.one * Mathf.PingPong(Time.time, 0.1f));
            telekEffect.renderer.material.SetFloat("_BumpAmt", Mathf.PingPong(Time.time * 50, 50));
            if (collider)
            {
                telekEffect.transform.position = collider.bounds.center;
            }
            if (sTimer > 1)
            {
                MainGame.Get.Supernatural(transform.position, 5f, false);
                sTimer = 0;
            }
            ssource.pitch = 1f + (3f * Player.Get.GetComponent<ItemHandler>().throwStrength);
            // A carried item that gets deactivated clears the selection, which ends the loop.
            if (!Player.Get.SelectedItem.gameObject.activeSelf) { Player.Get.SelectedItem = null; }
            yield return null;
        }

        // Continuous detection stays on for 2 seconds after release so a thrown item does not pass
        // through walls, then it returns to Discrete.
        rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        PlayerInventory pin = Player.Get.GetComponent<PlayerInventory>();
        if (transform && !pin.Items.Contains(this))
        {
            Debug.Log("drop");
            transform.parent = null;
            transform.rigidbody.isKinematic = false;
            transform.rigidbody.WakeUp();
            rigidbody.useGravity = true;
            ToggleColliders(true);
        }

        pickedUp = false;



        Destroy(telekEffect.gameObject);
        Destroy(ssource);
        yield return new WaitForSeconds(2);
        rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
    }

    /// <summary>
    /// True while the detection countdown is above 0.
    /// </summary>
    public bool detectable()
    {
        if (detectReset > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The item's own collider is set by the first assignment even when it is a trigger and
    /// includeTriggers is false; GetComponentsInChildren also returns it.
    /// </summary>
    public void ToggleColliders(bool on, bool includeTriggers = true)
    {
        transform.collider.enabled = on;

        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            if (!includeTriggers && col.isTrigger)
            {
                continue;
            }
            col.enabled = on;
        }
    }

    /// <summary>
    /// Message receiver for Blast. Force is PowerLevel times mass times SkillLevel, away from the
    /// player plus the same amount upward, then doubled by Telek. Example: power 2, mass 3, level 1
    /// gives 6, applied as (dir*6 + up*6)*2.
    /// </summary>
    void Push(float SkillLevel)
    {
        if (Attached) { return; }
        if (rigidbody.isKinematic && CheckType(PropertyType.Pickup))
        {
            rigidbody.isKinematic = false;
        }
        if (animation && animation.isPlaying)
        {
            animation.Stop();
            rigidbody.isKinematic = false;
        }
        Vector3 dir = (transform.position - Player.Get.transform.position).normalized;
        float force = Player.Get.PowerLevel * rigidbody.mass * SkillLevel;
        Telek(dir * force + Vector3.up * force);
        detectReset = 1;
    }

    /// <summary>
    /// The level is ignored; this only starts Controlling.
    /// </summary>
    void ObjectControl(float SkillLevel)
    {
        StartCoroutine(Controlling());
    }

    /// <summary>
    /// Creates a kinematic controller with a light, ties the item to it with the spring joint,
    /// disables player movement and mouse look, and raises the controller at 1 unit per second to
    /// 1.8 above the player. While channeling, input axes move the controller relative to the
    /// camera and the camera eases toward the item.
    /// </summary>
    private IEnumerator Controlling()
    {

        if (rigidbody.isKinematic) { rigidbody.isKinematic = false; }
        Controller = new GameObject();
        Controller.AddComponent<Light>();
        Controller.light.shadows = LightShadows.Hard;
        Controller.light.intensity = 0.25f;
        beingTelek = true;
        Controller.transform.position = transform.position;
        Rigidbody rig = Controller.AddComponent<Rigidbody>();
        Controller.rigidbody.isKinematic = true;
        sj = gameObject.AddComponent<SpringJoint>();
        sj.connectedBody = rig;
        sj.anchor = Vector3.zero;
        sj.spring = 100f;
        sj.damper = 1f;
        rigidbody.drag = 5;
        rigidbody.angularDrag = 5;
        Player.Get.transform.GetComponent<PlayerMovement>().enabled = false;
        asource = Player.Get.gameObject.AddComponent<AudioSource>();
        asource.clip = Audio.Get.HudSnd_PickupLoop;
        asource.loop = true;
        asource.Play();
        HUD.Get.cursorVisible = false;
        Camera.main.transform.parent.GetComponent<MouseLook>().enabled = false;

        while (Controller.transform.position.y < Player.Get.transform.position.y + 1.8f)
        {
            Controller.transform.position += Vector3.up * Time.deltaTime;
            yield return null;
        }

        Player.Get.UsingTelek = true;
        Vector3 smoothPos = Camera.main.transform.position + Camera.main.transform.forward;
        while (Player.Get.pSkills.channeling)
        {
            Player.Get.UsingTelek = true;
            MainGame.Get.Supernatural(transform.position, 5f, false);
            Vector3 dir = new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z) - transform.position;
            Controller.transform.position += Vector3.up * Input.GetAxis("UpDown") * Time.deltaTime;
            Controller.transform.position -= dir * Input.GetAxis("Vertical") * Time.deltaTime;
            Controller.transform.position += Camera.main.transform.right * Input.GetAxis("Horizontal") * Time.deltaTime;
            smoothPos = Vector3.Lerp(smoothPos, transform.position, Time.deltaTime * 2f);
            Camera.main.transform.LookAt(smoothPos);
            yield return null;
        }
        // OnDisable may already have ended control, so this runs only if it is still active.
        if (beingTelek)
        {
            EndControlling();
        }
    }

    private void EndControlling()
    {
        beingTelek = false;
        Player.Get.pSkills.EndChanneling();
        Player.Get.UsingTelek = false;
        HUD.Get.cursorVisible = true;
        Audio.Get.HudSound(Audio.Get.HudSnd_MindcontrolEnd);
        Camera.main.transform.parent.GetComponent<MouseLook>().enabled = true;
        Camera.main.transform.parent.GetComponent<MouseLook>().ResetCam();
        Player.Get.transform.GetComponent<PlayerMovement>().enabled = true;
        // Drag 0 and angular drag 0.05 are Unity's rigidbody defaults, replacing the 5 set while
        // controlling.
        rigidbody.drag = 0;
        rigidbody.angularDrag = 0.05f;
        Destroy(Controller);
        Destroy(sj);
        Destroy(asource);
    }

    /// <summary>
    /// Implode and Blast use a sphere around the player, not this item, of radius SkillLevel; each
    /// collider's root gets the message, so a root with several colliders in range gets it several
    /// times.
    /// </summary>
    void Implode(float SkillLevel)
    {
        Collider[] cols = null;
        cols = Physics.OverlapSphere(Player.Get.transform.position, SkillLevel);
        foreach (Collider t in cols)
        {
            t.transform.root.SendMessage("Pull", SkillLevel, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Blast(float SkillLevel)
    {
        Collider[] cols = null;
        cols = Physics.OverlapSphere(Player.Get.transform.position, SkillLevel);
        foreach (Collider t in cols)
        {
            t.transform.root.SendMessage("Push", SkillLevel, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// AddForce uses the default Force mode once, alongside a second of supernatural effect.
    /// </summary>
    void Telek(Vector3 velocity)
    {
        StartCoroutine(SupernatSeq());
        rigidbody.AddForce(velocity * 2);
    }

    IEnumerator SupernatSeq()
    {
        float supTimer = 1;
        while (supTimer > 0)
        {
            MainGame.Get.Supernatural(transform.position, 5f, false);
            supTimer -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Same as Push but toward the player.
    /// </summary>
    void Pull(float SkillLevel)
    {
        if (Attached) { return; }
        if (rigidbody.isKinematic && CheckType(PropertyType.Pickup))
        {
            rigidbody.isKinematic = false;
        }
        Vector3 dir = (Player.Get.transform.position - transform.position).normalized;

        float force = Player.Get.PowerLevel * rigidbody.mass * SkillLevel;
        Telek(dir * force + Vector3.up * force);
        detectReset = 1;
    }

    /// <summary>
    /// Setting the type to None right away stops CheckType from seeing the lock before LateUpdate
    /// removes the queued property.
    /// </summary>
    void Unlock()
    {
        foreach (ItemProperty p in Properties)
        {
            if (p.type == PropertyType.Locked)
            {
                if (rigidbody.isKinematic) { rigidbody.isKinematic = false; }
                removePropList.Add(p);
                p.type = PropertyType.None;
                locked = false;
                SetPathFind(true);
                if (wallMap)
                {
                    if (wallMap.GetComponent<MeshRenderer>())
                        wallMap.GetComponent<MeshRenderer>().material.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Run through Invoke after Sharp hits, once the Exploder tag is set.
    /// </summary>
    public void InvExplode()
    {
        Instantiate(MainGame.Get.ExplosionDust, transform.position, Quaternion.identity);
        MainGame.Get.ExplodeObject(gameObject);
        exploded = true;
        if(!breakSound) { Audio.Get.HudSound(Audio.Get.HudSnd_DefaultBreak); }
        else {Audio.Get.HudSound(breakSound);}
    }

    /// <summary>
    /// A flammable item hit by an ExplosionEffect while not burning catches fire instead of
    /// exploding.
    /// </summary>
    public void Explode(Transform sender = null)
    {
        bool obstacle = false;
        if (sender && CheckType(PropertyType.Flammable) && !burning && sender.GetComponent<ExplosionEffect>())
        {
            obstacle = true;
            FlameOn();
        }
        if (obstacle) { return; }
        Instantiate(MainGame.Get.ExplosionDust, transform.position, Quaternion.identity);
        MainGame.Get.ExplodeObject(gameObject);
        exploded = true;
        if (!breakSound) { Audio.Get.HudSound(Audio.Get.HudSnd_DefaultBreak); }
        else { Audio.Get.HudSound(breakSound); }
    }

    /// <summary>
    /// Locks only a door whose DoorTorque reports CLOSED; the new Locked property reaches
    /// Properties in the next LateUpdate.
    /// </summary>
    void Lock()
    {
        if (GetComponent<DoorTorque>().doorState != DoorTorque.DoorState.CLOSED) { return; }
        locked = true;
        SetPathFind(false);
        rigidbody.isKinematic = true;
        if (wallMap)
        {
            wallMap.GetComponent<MeshRenderer>().material.color = Color.red;
        }

        ItemProperty p = new ItemProperty();
        p.type = PropertyType.Locked;
        AddProperty(p);

        if (p.transform && p.transform.GetComponent<Item>().keyhash > 0)
        {
            p.transform.GetComponent<Item>().keycol = keycol;
            p.transform.GetComponent<Item>().keyhash = keyhash;
        }
    }

    void LockUnlock()
    {
        Debug.Log("LockUnlock");
        if (locked)
        {
            Unlock();
        }
        else
        {
            Lock();
        }
    }

    /// <summary>
    /// Releases the item from the player's hand and starts WaitAttach.
    /// </summary>
    public void Attach(Transform trans, bool deactivate)
    {
        if (Player.Get.SelectedItem == transform)
        {
            Player.Get.SelectedItem = null;
        }
        if (gameObject.collider)
        {
            gameObject.collider.enabled = false;
        }
        StartCoroutine(WaitAttach(trans, deactivate));
    }

    public void Attach(Transform trans)
    {
        if (Player.Get.SelectedItem == transform)
        {
            Player.Get.SelectedItem = null;
        }
        if (gameObject.collider)
        {
            gameObject.collider.enabled = false;
        }
        StartCoroutine(WaitAttach(trans, false));
    }

    /// <summary>
    /// For half a second the item is held kinematic with its collider off, then moved and turned to
    /// trans over one second, snapped to it, optionally deactivated, and its collider turned back
    /// on. The checks inside both loops keep other code from turning collision back on during the
    /// move.
    /// </summary>
    private IEnumerator WaitAttach(Transform trans, bool deactivate)
    {
        if (gameObject.collider)
        {
            gameObject.collider.enabled = false;
        }
        float waitfor = Time.time + 0.5f;
        while (Time.time < waitfor)
        {
            if (gameObject.collider && gameObject.collider.enabled)
            {
                gameObject.collider.enabled = false;
            }

            if (!rigidbody.isKinematic)
            {
                rigidbody.isKinematic = true;
            }
            yield return null;
        }

        rigidbody.isKinematic = true;
        if (gameObject.collider && gameObject.collider.enabled)
        {
            gameObject.collider.enabled = false;
        }
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;
        float ftimer = 0;
        while (ftimer < 1)
        {
            if (gameObject.collider && gameObject.collider.enabled)
            {
                gameObject.collider.enabled = false;
            }

            if (!rigidbody.isKinematic)
            {
                rigidbody.isKinematic = true;
            }
            ftimer += Time.deltaTime;
            transform.position = Vector3.Lerp(startPos, trans.position, ftimer);
            transform.rotation = Quaternion.Lerp(startRot, trans.rotation, ftimer);
            yield return null;
        }
        transform.position = trans.position;
        transform.rotation = trans.rotation;
        transform.LookAt(trans.position);
        if (deactivate)
        {
            gameObject.SetActive(false);
        }
        if (gameObject.collider && !gameObject.collider.enabled)
        {
            gameObject.collider.enabled = true;
        }
    }

    /// <summary>
    /// True when any property of the type has done set.
    /// </summary>
    public bool IsPropertyDone(PropertyType propertyType)
    {
        bool result = false;
        foreach (ItemProperty prop in Properties)
        {
            if (prop.type == propertyType)
            {
                if (prop.done)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Skips inactive objects, since a coroutine cannot start on one; the default audible distance
    /// is 5.
    /// </summary>
    public void PlayAudio(AudioClip clip, float vol)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(PlaySound(clip, vol, 5f));
        }
    }

    public void PlayAudio(AudioClip clip, float vol, float distance)
    {
        StartCoroutine(PlaySound(clip, vol, distance));
    }

    /// <summary>
    /// Invoked half a second after LoadObject, once other items and SaveIDs are registered. It
    /// relinks a combined parent, restores clip ammo, writes saved references back into properties,
    /// results and nested props, and rebuilds the rope of a Wired property.
    /// </summary>
    public void InitData()
    {
        if (data.combid != -1)
        {
            combineChild = true;
            Item cc = MainGame.Get.saves.Items.Find(o => o.GetID == data.combid && o.gameObject.name == data.combname);
            if (cc)
            {
                cc.CombinedItems.Add(this);
                transform.parent = cc.transform;
                gameObject.layer = LayerMask.NameToLayer("TransparentFX");
                Targetable = false;
                // The combined child is positioned 1.5 seconds later by SetUpCombChild, after the
                // parent has had time to load.
                Invoke("SetUpCombChild", 1.5f);
            }
            else
            {
                Debug.LogError("couldn't find combined item!!!");
            }
        }
        if (data.clipAmt != 0)
        {
            ProjectileWeapon pro = gameObject.GetComponent<ProjectileWeapon>();
            if (pro)
            {
                pro.SetClip(data.clipAmt);
            }
            else
            { Debug.LogError("Clip amount set, but no projectile weapon script found.. Wtf"); }
        }

        foreach (ItemData.SerialData sd in data.vars)
        {
            // A saved reference matches a SaveID only when both its object name and its id agree.
            SaveID so = MainGame.Get.saves.SaveIDs.Find(o => o != null && o.gameObject != null && o.gameObject.name == sd.Name && o.ID == sd.OwnerID);

            if (sd.Decl == typeof(Item))
            {

                if (so)
                {
                    Item sra = (so.GetComponent(sd.Typee) as Item);
                    if (sra)
                    {
                        CombinedItems.Add(sra);
                    }
                }

            }
            else if (sd.Decl == typeof(ItemProperty))
            {
                FieldInfo pf = typeof(ItemProperty).GetField(sd.Param);

                if (!pf.FieldType.IsGenericType)
                {

                    if (so)
                    {
                        object source = so.gameObject.GetComponent(sd.Typee);
                        if (source != null)
                        {
                            if (!sd.child)
                            { pf.SetValue(Properties[sd.Index], source); }
                            else
                            {
                                pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop, source);
                            }
                            // The referenced object also gets back the active state it had when
                            // saved.
                            so.gameObject.SetActive(sd.Enabled);
                        }
                    }
                    else if (sd.Typee == typeof(Texture2D))
                    {
                        object source = MainGame.Get.saves.Txtrs.Find(o => o && o.name == sd.Name);
                        if (source != null)
                        {
                            if (!sd.child)
                            {
                            pf.SetValue(Properties[sd.Index], source);
                            }
                            else
                            {
                                pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop, source);
                            }
                        }
                    }
                    else
                    {
                        Transform child = transform.FindChild(sd.Name);
                        if (child)
                        {
                            object source = child.gameObject.GetComponent(sd.Typee);
                            if (source != null)
                            {
                                if (!sd.child)
                                {
                                    pf.SetValue(Properties[sd.Index], source);
                                }
                                else
                                {
                                    pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop, source);
                                }
                                // The Component cast uses Unity's truth test, so a destroyed
                                // component does not change the child's active state.
                                if ((Component)source)
                                {
                                    child.gameObject.SetActive(sd.Enabled);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (so)
                    {
                        if (!sd.child)
                        {
                            IList list = pf.GetValue(Properties[sd.Index]) as IList;
                            list.Add((so.gameObject.GetComponent(sd.Typee)));
                        }
                        else
                        {
                            IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx].prop) as IList;
                            list.Add((so.gameObject.GetComponent(sd.Typee)));
                        }
                        so.gameObject.SetActive(sd.Enabled);
                    }
                    else
                    {
                        Transform child = transform.FindChild(sd.Name);
                        if (child)
                        {
                            object source = child.gameObject.GetComponent(sd.Typee);
                            if (source != null)
                            {
                                if (!sd.child)
                                {
                                    IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx]) as IList;
                                    list.Add((child.gameObject.GetComponent(sd.Typee)));
                                }
                                else
                                {
                                    IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex]) as IList;
                                    list.Add((child.gameObject.GetComponent(sd.Typee)));
                                }
                                if ((Component)source)
                                {
                                    child.gameObject.SetActive(sd.Enabled);
                                }
                            }
                        }
                    }
                }

            }
            else if (sd.Decl == typeof(PropertyResult))
            {
                FieldInfo pf = typeof(PropertyResult).GetField(sd.Param);


                if (!pf.FieldType.IsGenericType)
                {
                    if (so)
                    {
                        UnityEngine.Object source = so.gameObject.GetComponent(sd.Typee);
                        if (source != null)
                        {
                            // Index checks keep saved indexes that no longer fit the current
                            // property list from throwing.
                            if (Properties.Count > sd.Index && Properties[sd.Index] != null && Properties[sd.Index].Results.Count > sd.Subidx && Properties[sd.Index].Results[sd.Subidx] != null)
                            {
                                if (!sd.child)
                                {
                                    pf.SetValue(Properties[sd.Index].Results[sd.Subidx], source);
                                }
                                else
                                {
                                    pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex], source);
                                }
                            }
                            so.gameObject.SetActive(sd.Enabled);
                        }
                    }
                    else if (sd.Typee == typeof(AudioClip))
                    {

                        // Clips and animation clips are found by name in the save lists, matching
                        // the id -1 records written by StoreVars.
                        AudioClip source = (MainGame.Get.saves.Sounds.Find(o => o && o.name == sd.Name));
                        if (source &&
                            Properties.Count > sd.Index && Properties[sd.Index].Results.Count > sd.Subidx)
                        {
                            if (!sd.child)
                            {
                                pf.SetValue(Properties[sd.Index].Results[sd.Subidx], source);
                            }
                            else
                            {
                                pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex], source);
                            }
                        }
                    }
                    else if (sd.Typee == typeof(AnimationClip))
                    {

                        AnimationClip source = (MainGame.Get.saves.Anims.Find(o => o && o.name == sd.Name));
                        if (source)
                        {
                            if (!sd.child)
                            {
                                pf.SetValue(Properties[sd.Index].Results[sd.Subidx], source);
                            }
                            else
                            {
                                pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex], source);
                            }
                        }
                    }
                    else if (sd.Typee == typeof(Texture2D))
                    {
                    }
                    else
                    {
                        Transform child = transform.FindChild(sd.Name);
                        if (child)
                        {
                            object source = child.gameObject.GetComponent(sd.Typee);
                            if (source != null)
                            {
                                if (Properties.Count > sd.Index && Properties[sd.Index] != null && Properties[sd.Index].Results.Count > sd.Subidx && Properties[sd.Index].Results[sd.Subidx] != null)
                                {
                                    if (!sd.child)
                                    {
                                        pf.SetValue(Properties[sd.Index].Results[sd.Subidx], source);
                                    }
                                    else
                                    {
                                        pf.SetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex], source);
                                    }
                                }
                                if ((Component)source)
                                {
                                    child.gameObject.SetActive(sd.Enabled);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (so)
                    {
                        if (!sd.child)
                        {
                            IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx]) as IList;
                            list.Add((so.gameObject.GetComponent(sd.Typee)));
                        }
                        else
                        {
                            IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex]) as IList;
                            list.Add((so.gameObject.GetComponent(sd.Typee)));
                        }
                        so.gameObject.SetActive(sd.Enabled);
                    }
                    else
                    {
                        Transform child = transform.FindChild(sd.Name);
                        if (child)
                        {
                            object source = child.gameObject.GetComponent(sd.Typee);
                            if (source != null)
                            {
                                if (!sd.child)
                                {
                                    IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx]) as IList;
                                    list.Add((child.gameObject.GetComponent(sd.Typee)));
                                }
                                else
                                {
                                    IList list = pf.GetValue(Properties[sd.Index].Results[sd.Subidx].prop.Results[sd.resIndex]) as IList;
                                    list.Add((child.gameObject.GetComponent(sd.Typee)));
                                }
                                if ((Component)source)
                                {
                                    child.gameObject.SetActive(sd.Enabled);
                                }
                            }
                        }
                    }
                }
            }
        }

        // The rope is rebuilt after references are restored so it uses the Wired property's
        // restored transform.
        if (CheckType(PropertyType.Wired))
        {

            ItemProperty res = Properties.Find(o => o.type == PropertyType.Wired);
            if (!gameObject.GetComponent<GenerateRope>())
            {
                GenerateRope rope = gameObject.AddComponent<GenerateRope>();
                rope.MaxDistance = CarryDistance;
                rope.PointsByUnit = MidpointsByUnit;
                rope.otherTarget = res.transform;
                rope.offset = posOffset;
            }
            else
            {
                GenerateRope rope = gameObject.GetComponent<GenerateRope>();
                rope.MaxDistance = CarryDistance;
                rope.PointsByUnit = MidpointsByUnit;
                rope.otherTarget = res.transform;
                rope.offset = posOffset;
            }
        }
    }

    /// <summary>
    /// Places the combined child on top of its parent's collider, as Combine does.
    /// </summary>
    private void SetUpCombChild()
    {
        Item par = transform.parent.GetComponent<Item>();
        if (par)
        {
            transform.rotation = par.transform.rotation;
            transform.localPosition = Vector3.zero + Vector3.up * par.collider.bounds.extents.y;
        }
        else
        {
            Debug.LogError("WTF?");
        }
    }

    /// <summary>
    /// Restores a snapshot. Clearing initData stops Start from writing a fresh snapshot over it if
    /// Start runs later.
    /// </summary>
    public void LoadObject(ItemData d)
    {
        initData = false;
        data = d;
        combineChild = d.isChild;
        id = d.id;
        // name is the Unity object name, which the goname assignment below overwrites, so the
        // object ends with goname and itemName with the saved name.
        name = d.name;
        itemName = d.name;

        gameObject.name = d.goname;
        description = d.desc;
        Attached = d.attached;

        is_marked = d.marked;
        is_used = d.used;
        locked = d.locked;
        compelinstantly = d.comInst;
        harmless = d.harmless;

        type = d.type;

        gameObject.layer = d.itemLayer;
        rigidbody.constraints = d.constr;


        foreach (ItemProperty prop in d.Props)
        {
            // A saved property takes the place it was saved at, where InitData restores its
            // references.
            int i = d.Props.IndexOf(prop);
            // Combinable properties and indexes beyond the current list keep the scene's version.
            ItemProperty p = i < Properties.Count ? Properties[i] : null;
            if (p != null && p.type != PropertyType.Combinable)
            {
                Properties[i] = prop;
            }
        }

        if (!d.hasParent)
        {
            transform.parent = null;
        }

        ParticleRemember pr = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            pr = transform.GetChild(i).GetComponent<ParticleRemember>();
            if (pr)
            {
                pr.Load(d.partTime, d.curTime, d.empty, d.leaking);
                break;
            }
        }

        // The saved clip is restored paused; a clip whose forward play had started is set to its
        // end pose by SetupAnimSeq.
        if (animation && animation.GetClip(data.clipName))
        {
            anim_forward = data.clipFwd;
            animation[data.clipName].time = data.clipTime;
            animation[data.clipName].speed = data.clipSpeed;
            animation.Stop();
            if (!anim_forward && gameObject.activeSelf)
            {
                StartCoroutine(SetupAnimSeq());
            }

        }

        // Doors are not moved; DoorTorque handles them.
        if (!CheckType(PropertyType.Door))
        {
            // Items inside an enemy's hierarchy keep their place, following the body.
            bool skip = true;
            if (transform.root != null)
            {
                EnemyScript ene = transform.root.GetComponentInChildren<EnemyScript>();
                if (ene)
                {
                    if (transform.IsChildOf(ene.transform))
                    {
                        skip = false;
                    }
                }
            }
            if (skip && !DisablePositionSave)
            {
                // Local coordinates are used when the parent chain has an Item, matching how
                // SaveData stored them.
                if (transform.parent != null && transform.parent.gameObject.GetComponentInParent<Item>())
                {
                    transform.localPosition = new Vector3(d.x, d.y, d.z);
                    transform.localRotation = new Quaternion(d.qx, d.qy, d.qz, d.qw);
                }
                else
                {
                    transform.position = new Vector3(d.x, d.y, d.z);
                    transform.rotation = new Quaternion(d.qx, d.qy, d.qz, d.qw);
                }
                lastPos = Vector3.zero;
            }
            Vector3 vel = new Vector3(d.velx, d.vely, d.velz);
            Vector3 avel = new Vector3(d.avelx, d.avely, d.avelz);
            // Below 0.1 for both speeds the body sleeps; otherwise it is woken with the saved
            // velocities.
            if (0.1f > avel.magnitude && 0.1f > vel.magnitude)
            {
                rigidbody.Sleep();
            }
            else
            {
                if (rigidbody.isKinematic) { rigidbody.isKinematic = false; }
                rigidbody.WakeUp();
                rigidbody.velocity = vel;
                rigidbody.angularVelocity = avel;
            }
        }
        
        // Items saved as in the inventory stay inactive even when enabled.
        gameObject.SetActive(d.HasState(ItemStates.ENABLED) && !d.HasState(ItemStates.INVENTORY));
        
        if(CheckType(Item.PropertyType.Door))
        {
            SetPathFind(!locked);
        }
        
        // Recomputed because the properties were replaced above.
        showIndi = false;
        foreach(ItemProperty p in Properties)
        {
            switch(p.type)
            {
                case Item.PropertyType.UsableWith:
                case Item.PropertyType.Pickup:
                case Item.PropertyType.Usable:
                case Item.PropertyType.Breakable:
                case Item.PropertyType.Highlight:
                    showIndi = true;
                break;
            }
        }

        Invoke("InitData", 0.5f);
    }

    /// <summary>
    /// Writes the current state into data; paired with LoadObject, which reads the same fields.
    /// </summary>
    public void SaveData()
    {
        data.id = id;
        data.name = itemName;
        data.desc = description;

        data.goname = this.gameObject.name;
        data.type = type;
        data.itemLayer = gameObject.layer;
        data.attached = Attached;

        data.marked = is_marked;
        data.used = is_used;
        data.locked = locked;
        data.comInst = compelinstantly;
        data.hasParent = transform.parent != null ? true : false;
        data.harmless = harmless;

        // Under an Item parent the pose is stored in local coordinates.
        if (transform.parent != null && transform.parent.gameObject.GetComponentInParent<Item>())
        {
            data.x = transform.localPosition.x;
            data.y = transform.localPosition.y;
            data.z = transform.localPosition.z;
            data.qx = transform.localRotation.x;
            data.qy = transform.localRotation.y;
            data.qz = transform.localRotation.z;
            data.qw = transform.localRotation.w;
        }
        else
        {
            data.x = transform.position.x;
            data.y = transform.position.y;
            data.z = transform.position.z;
            data.qx = transform.rotation.x;
            data.qy = transform.rotation.y;
            data.qz = transform.rotation.z;
            data.qw = transform.rotation.w;
        }

        data.Props = Properties;

        data.velx = rigidbody.velocity.x;
        data.vely = rigidbody.velocity.y;
        data.velz = rigidbody.velocity.z;

        data.avelx = rigidbody.angularVelocity.x;
        data.avely = rigidbody.angularVelocity.y;
        data.avelz = rigidbody.angularVelocity.z;

        data.constr = rigidbody.constraints;

        ParticleRemember pr = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            pr = transform.GetChild(i).GetComponent<ParticleRemember>();
            if (pr)
            {
                data.partTime = pr.GetParticleTime;
                data.curTime = pr.GetCurrentTime;
                data.empty = pr.GetEmpty;
                data.leaking = pr.GetLeak;
                break;
            }
        }

        // vars is rebuilt from scratch on each save so removed references do not linger.
        if (data.vars == null)
        {
            data.vars = new List<ItemData.SerialData>();
        }
        data.vars.Clear();
        InitSaveIDs();

        // combid -1 tells InitData the item has no combined parent.
        if (combineChild && transform.parent)
        {
            Item par = transform.parent.GetComponent<Item>();
            if (par)
            {
                data.isChild = true;
                data.combid = par.GetID;
                data.combname = par.name;
            }
        }
        else
        {
            data.isChild = false;
            data.combid = -1;
            data.combname = string.Empty;
        }

        ProjectileWeapon pro = GetComponent<ProjectileWeapon>();
        if (pro)
        {
            data.clipAmt = pro.Getclip();
        }

        if (animation && animation.clip)
        {
            data.clipName = animation.clip.name;
            data.clipFwd = anim_forward;
            data.clipTime = animation[animation.clip.name].time;
            data.clipSpeed = animation[animation.clip.name].speed;
            data.playing = animation.IsPlaying(animation.clip.name);
        }

        // An exploded item is saved as disabled even while still active.
        if(gameObject.activeSelf && !exploded) 
        {
            data.SetState(ItemStates.ENABLED);
        }
        else
        {            
            data.RemState(ItemStates.ENABLED);
        }
    }


    /// <summary>
    /// The property list comes back from the Start copy and the pose from the last snapshot; the
    /// second copy keeps startProperties a separate list from Properties.
    /// </summary>
    public void ResetObj()
    {
        Properties = new List<ItemProperty>(startProperties);
        startProperties = new List<ItemProperty>(Properties);
        transform.position = new Vector3(data.x, data.y, data.z);
        transform.rotation = new Quaternion(data.qx, data.qy, data.qz, data.qw);
    }

    public void FixChildren()
    {
    }

    /// <summary>
    /// Enemy hits: an enemy-side OnHit action runs first, even for a harmless item. Then a
    /// breakable check on relative speed and behaviour by type: shock, blunt kill, slice, or
    /// impaling.
    /// </summary>
    void EnemyCollision(Collision other)
    {
        ItemProperty eprop = Properties.Find(o => o.type == PropertyType.OnHit && (o.int01 == 0 || o.int01 == 3));
        if (eprop != null)
        {
            MainGame.Get.ChooseAction(eprop, this, null);
        }

        if (harmless && !Player.Get.Busted) { return; }
        bool breakable = CheckType(PropertyType.Breakable);
        // Ignores the enemy holding this item in its own hierarchy.
        if (other.transform == transform.root.transform) { return; }
        if (breakable)
        {
            if (other.relativeVelocity.magnitude > forceTriggerValue)
            {
                Player.Get.SlowMotion();
                // A forceTriggerValue of 0 slows time without breaking.
                if (breakable && forceTriggerValue != 0)
                {
                    Break(other.transform);
                }
            }
            nextHit = Time.time + 0.1f;
        }

        switch (type)
        {
            case ItemType.Electrified:

                other.transform.SendMessageUpwards("Electrified", transform, SendMessageOptions.DontRequireReceiver);
                // Shocks one enemy, then the item is Blunt.
                type = ItemType.Blunt;
                break;
            case ItemType.Blunt:
                if (!draggable)
                {
                    BluntEnemyHit(other);
                }
                break;
            case ItemType.Sharp:
                Debug.Log("Sharp hit" + other.relativeVelocity + " OtherVelocities:" + rigidbody.velocity.magnitude + " Angular:" + rigidbody.angularVelocity.magnitude);
                // Linear or angular speed above 1 slices at the first contact point, then the item
                // explodes 0.25 seconds later.
                if (((rigidbody.velocity.magnitude > 1f || rigidbody.angularVelocity.magnitude > 1f)))
                {
                    EnemyScript ene = other.transform.root.GetComponent<EnemyScript>();
                    ene.Slice(other.contacts[0].point, true);
                    tag = "Exploder";
                    Invoke("InvExplode", 0.25f);
                }
                break;
            case ItemType.Pointed:
                float magn = rigidbody.velocity.magnitude;
                float otherWeight = Mathf.Pow(Mathf.Max(1, collider.bounds.size.magnitude * 10), 1.6f) / 100;
                float knockForce = Mathf.Pow(magn, otherWeight);
                if (other.rigidbody)
                {
                    knockForce = rigidbody.mass * rigidbody.velocity.magnitude;
                }
                else
                    knockForce = rigidbody.mass * rigidbody.velocity.magnitude;
                Debug.Log("Pointed force: " + knockForce + " vs " + MainGame.Get.pointedDeathThreshold + " pointedDeathThreshold");
                Debug.Log("Relative force magnitude: " + other.relativeVelocity.magnitude + " vs " + MainGame.Get.pointedDeathThreshold + " pointedDeathThreshold");

                if (!Attached && MainGame.Get)
                {
                    // The relative-speed bar scales with time scale. Example: threshold 10 at time
                    // scale 0.5 needs a relative speed above 5.
                    if (knockForce > MainGame.Get.pointedDeathThreshold || other.relativeVelocity.magnitude > MainGame.Get.pointedDeathThreshold * Time.timeScale)
                    {
                        Stuck(other.transform, other);
                        Debug.Log("Pointed with the velocity of " + rigidbody.velocity.magnitude + " and size of" + collider.bounds.size.magnitude);
                        harmless = true;
                        other.transform.root.GetComponent<BodyGoreHit>().SpawnBloodEffect(other.contacts[0].point, other.contacts[0].normal, other.transform, true);
                        EnemyScript s = other.transform.root.GetComponent<EnemyScript>();
                        s.Speak(Audio.Get.GetVoice(GenericVoiceType.Choke, s.gender), false);
                        s.BloodyBody(s.GetComponent<SkinnedMeshRenderer>());
                        // When Stuck returned without sticking, isStuck is still NONE and neither
                        // case runs.
                        switch (isStuck)
                        {
                            case StuckType.FREE:
                                other.collider.SendMessageUpwards("PointedDeath", SendMessageOptions.DontRequireReceiver);
                                if (other.gameObject.tag.Contains("Vital"))
                                {
                                    other.transform.root.GetComponent<EnemyScript>().DieRagdoll(rigidbody.velocity.normalized * Time.deltaTime);
                                }
                                break;
                            case StuckType.SOLID:
                                other.collider.SendMessageUpwards("DieRagdoll", SendMessageOptions.DontRequireReceiver);
                                break;
                        }

                        if (CraneHook)
                        {
                            CraneHook = false;
                            gameObject.layer = LayerMask.NameToLayer("RaycastOnly");
                            rigidbody.mass = 4;
                        }

                        Transform trans = Instantiate(MainGame.Get.GoreMeat, other.contacts[0].point, Quaternion.identity) as Transform;
                        trans.parent = other.transform;
                    }
                }
                else if (other.relativeVelocity.magnitude > MainGame.Get.pointedDeathThreshold)
                {
                    harmless = true;
                    collider.enabled = false;
                    Transform trans = Instantiate(MainGame.Get.GoreMeat, other.contacts[0].point, other.transform.rotation) as Transform;
                    trans.parent = other.transform;
                    Camera.main.transform.parent.GetComponent<MouseLook>().Zoom(transform, 5);
                    other.transform.SendMessageUpwards("DieRagdoll", SendMessageOptions.DontRequireReceiver);

                    StartCoroutine(AttachBodyToMe(other));
                }

                break;
        }


    }

    /// <summary>
    /// A breakable item touched by an enemy collider breaks, and a Pointed item impales an enemy
    /// collider moving faster than 5.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (type == ItemType.Door || Player.Get.Busted)
        {
            return;
        }
        if (other.transform.root.GetComponent<EnemyScript>())
        {
            if (CheckType(PropertyType.Breakable))
            {
                Break(other.transform);
                Player.Get.SlowMotion();
            }

            if (type == ItemType.Pointed && other.rigidbody)
            {
                if (other.rigidbody.velocity.magnitude > 5)
                {
                    harmless = true;
                    collider.enabled = false;
                    Transform trans = Instantiate(MainGame.Get.GoreMeat, other.transform.position, other.transform.rotation) as Transform;
                    trans.parent = other.transform;
                    other.transform.SendMessageUpwards("DieRagdoll", SendMessageOptions.DontRequireReceiver);
                    StartCoroutine(AttachBodyToMe(other));
                }
            }
        }
        
    }

    /// <summary>
    /// Item against item: an item-side OnHit action runs before the 3-second guard. A door that is
    /// hit while moving opens. A Breakable or Usable item hit above its force value breaks or is
    /// used, and both timers block repeats for 0.1 seconds.
    /// </summary>
    void ItemCollision(Collision other)
    {
        ItemProperty eprop = Properties.Find(o => (o.type == PropertyType.OnHit && (o.int01 == 1 || o.int01 == 3)));
        if (eprop != null)
        {
            MainGame.Get.ChooseAction(eprop, this, null);
        }
        if (Time.time < 3) { return; }
        if (Time.timeSinceLevelLoad < 3) { return; }

        if (other.transform.GetComponent<Item>() && Time.time > itemCollideTimer && Time.time > other.transform.GetComponent<Item>().itemCollideTimer)
        {
            if (other.transform.GetComponent<Item>().type == ItemType.Door)
            {
                if (other.relativeVelocity.magnitude > 0.1f)
                {
                    other.transform.GetComponent<Item>().Open(transform);
                }
            }
            bool breakable = CheckType(PropertyType.Breakable);
            bool usable = CheckType(PropertyType.Usable);
            if (breakable || usable)
            {
                Debug.Log("Force" + forceTriggerValue + "vss" + other.relativeVelocity.magnitude);
                if (forceTriggerValue > 0)
                {
                    if (other.relativeVelocity.magnitude > forceTriggerValue)
                    {
                        Player.Get.SlowMotion();
                        if (breakable)
                        {
                            Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                            MainGame.Get.WorldText("BREAK", transform.position + Vector3.up * 0.5f, 2f, Vector3.Distance(Player.Get.transform.position, transform.position) / 4);
                            Break(other.transform);
                        }
                        else if (usable)
                        {
                            Use();
                            Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
                        }
                    }
                }
                itemCollideTimer = Time.time + 0.1f;
                other.transform.GetComponent<Item>().itemCollideTimer = Time.time + 0.1f;
            }
            switch (type)
            {
                case ItemType.Blunt:

                    break;
                case ItemType.Electrified:
                    break;
                case ItemType.Pointed:
                    if (!Attached)
                    {
                        if (rigidbody.velocity.magnitude > 0.5f)
                        {
                            Debug.Log("item stuck.");
                            Stuck(other.transform, null);
                        }
                    }
                    break;
                case ItemType.Sharp:
                    break;
            }
        }
    }

    /// <summary>
    /// Enemies struck at under 0.5 are ignored. The force is momentum divided by the enemy body's
    /// mass, or plain speed without a body. Example: mass 4 at speed 6 on a body of mass 2 gives
    /// 12. It is lethal above the threshold, above speed 15, on a head hit above half the
    /// threshold, or with deadly force.
    /// </summary>
    void BluntEnemyHit(Collision other)
    {
        float knockForceMagnitude = rigidbody.velocity.magnitude;
        if (knockForceMagnitude < 0.5f)
        { return; }
        float otherWeight = Mathf.Pow(Mathf.Max(1, collider.bounds.size.magnitude * 10), 1.6f) / 100;
        float knockForce = Mathf.Pow(knockForceMagnitude, otherWeight);
        Achievements.Get.SetAchievement("ACH_KILLBLUNT");
        if (other.rigidbody)
        {
            knockForce = rigidbody.mass * rigidbody.velocity.magnitude / other.rigidbody.mass;
        }
        else
        {
            knockForce = rigidbody.mass * rigidbody.velocity.magnitude / rigidbody.mass;
        }
        Debug.Log(other.transform.root.name + "; " + other.gameObject.name + " <- hit with " + knockForce + "  (" + MainGame.Get.bluntDeathThreshold + " is needed.) " + knockForceMagnitude + "(15 is needed)");
        bool headshot = other.transform.name.ToLower().Contains("head");
        if (knockForce > MainGame.Get.bluntDeathThreshold || knockForceMagnitude > 15 || (headshot && knockForce > MainGame.Get.bluntDeathThreshold / 2) || deadlyforce)
        {
            // A head hit above the full threshold slices at the head and stops here.
            if (headshot)
            {
                Player.Get.SlowMotion();
                MainGame.Get.WorldText("HEAD SHOT", other.transform.position);
                if(knockForce > MainGame.Get.bluntDeathThreshold)
                {
                    other.transform.root.GetComponent<EnemyScript>().Slice(other.transform.root.GetComponent<EnemyScript>().head.position, true);
                    return;
                }
            }
            // Killing the enemy the player is mind-controlling ends that control first.
            if (Player.Get.MindContrlling && Player.Get.mindControlled == other.transform.root.GetComponent<EnemyScript>())
            {
                Player.Get.mindControlled.MindControl(false, true);
            }
			
            other.transform.root.GetComponent<EnemyScript>().BloodyBody(other.transform.root.GetComponent<EnemyScript>().GetComponent<SkinnedMeshRenderer>());	
            other.transform.root.GetComponent<EnemyScript>().DieRagdoll(other.rigidbody, rigidbody.velocity);
            Camera.main.transform.parent.GetComponent<MouseLook>().Zoom(other.transform, 5);
            Transform trans = Instantiate(MainGame.Get.BloodSplash, other.transform.position, Quaternion.LookRotation(transform.position - other.transform.position)) as Transform;
            trans.parent = other.transform;
        }
        else if (knockForce > 0.25f)
        {
            nextHit = Time.time + 0.2f;
            other.transform.SendMessageUpwards("Hit", transform, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Each clip gets its own AudioSource with linear rolloff to distance. The source is destroyed
    /// once the clip has been silent for a total of one second, and not while AudioSpeedFix reports
    /// paused.
    /// </summary>
    private IEnumerator PlaySound(AudioClip clip, float vol, float distance)
    {
        if (clip != null)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.Stop();
            source.loop = false;
            source.clip = clip;
            source.volume = vol;
            source.Play();
            source.maxDistance = distance;
            source.rolloffMode = AudioRolloffMode.Linear;
            float timer = 0;
            while (timer < 1 || (GetComponent<AudioSpeedFix>() && GetComponent<AudioSpeedFix>().paused))
            {
                if (!source.isPlaying)
                {
                    timer += Time.deltaTime;
                }
                yield return null;
            }
            Destroy(source);
        }
    }
}
