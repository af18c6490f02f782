/*
 * Moves the items the player holds and drags, charges and carries out throws, and draws the
 * on-screen prompts for all of it. Update runs DropThrowCarry for Player.Get.SelectedItem: it
 * floats the item beside the carrier, charges throwStrength while Throw is held and throws on
 * release. FixedUpdate runs Drag for Player.Get.DraggedItem, which moves an Enemy-layer item by
 * rigidbody and any other item by NavMeshAgent. OnGUI draws the strength bar and an attack label,
 * then builds the interaction menu in TargetMenuC, where checkItemUsage filters each property and
 * a hotkey press goes to MainGame.Get.ChooseAction. throwStrength and cancelThrow are shared by
 * the input code, the GUI and the two throw coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using SmartLocalization;

public class ItemHandler : MonoBehaviour
{
    /// <summary>
    /// Set by ToggleMenu. While true, holding Throw does not charge throwStrength.
    /// </summary>
    public bool menuEnabled;
    /// <summary>
    /// Eased toward opaque white while the target is within 2 units and toward transparent
    /// otherwise, then used as GUI.color for the interaction menu.
    /// </summary>
    public Color color;
   
    /// <summary>
    /// Charge grows by 1 per second while Throw is held. The &lt; 1 check runs before each frame's
    /// add, so it can end slightly above 1. It scales the bar width and the throw velocity, and
    /// only the code in this class sets it back to 0.
    /// </summary>
    public float throwStrength;
    /// <summary>
    /// Point that Button and Hover test against their rectangles.
    /// </summary>
    public Vector2 cursorPos;
    private Vector3 carryOffset = Vector3.zero;
    /// <summary>
    /// Right-hand bone cached in Start. Drag and DropThrowCarry move items only while it is set.
    /// </summary>
    private Transform rHand;
    /// <summary>
    /// Counts time while an item is dragged or carried. Each time it passes 1 second it resets and
    /// calls MainGame.Get.Supernatural at the item's position.
    /// </summary>
    private float superTimer;
    /// <summary>
    /// TargetMenuC shows no menu until Time.time passes this value. A hotkey action sets it 0.5 s
    /// ahead, so one press cannot trigger twice.
    /// </summary>
    public float nextPush;
	/// <summary>
	/// The last non-Enemy item dragged. Once nothing is dragged, its rigidbody is frozen with
	/// FreezeAll and this is cleared.
	/// </summary>
	Transform lastdragger;
	// Use this for initialization
	void Start()
	{
		rHand = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand);
	}
	
	// Update is called once per frame
	void Update()
	{
        if (!Player.Get)
            return;
        // DropThrowCarry reads button down and up events, so it runs once per rendered frame.
        DropThrowCarry();
    }

	void FixedUpdate () {
        if (!Player.Get)
            return;

		// Drag moves bodies with Rigidbody.MovePosition and MoveRotation, so it runs at the
		// physics rate.
		Drag();
	}

	/// <summary>
	/// Angle on the carry circle where the held item floats. It eases toward 0.8 when the spot is
	/// clear and falls at 5 per second while a solid collider overlaps the item, so the item slides
	/// around the carrier.
	/// </summary>
	float posi;
    float btimer;
    /// <summary>
    /// True during CancelThrowSeq's 0.25 s window. It blocks non-mind-control charging and every
    /// release-throw.
    /// </summary>
    bool cancelThrow;
	void Drag()
	{
		if (Player.Get.DraggedItem) {
			if (MainGame.Get.input.GetButtonDown("Drop")) {
				Drop();
			}
			
			// Animator layer 2 weight rises by deltaTime each physics step while anything is
			// dragged.
			GetComponent<Animator> ().SetLayerWeight (2, GetComponent<Animator> ().GetLayerWeight (2) + Time.deltaTime);
			if (Player.Get.DraggedItem && rHand) {

                // After Drop, DraggedItem is null, and the null check below skips the movement for
                // this step.
                if (Player.Get.pSkills.crossDisable)
                    Drop();
            
                    superTimer += Time.deltaTime;
                    if (superTimer > 1)
                    {
                        superTimer = 0;
                        MainGame.Get.Supernatural(Player.Get.DraggedItem.transform.position, 5, false);
                    }

				if (Player.Get.DraggedItem != null) {
					if (Player.Get.DraggedItem.gameObject.layer == LayerMask.NameToLayer ("Enemy")) {
						Vector3 itemPos = Player.Get.DraggedItem.position;
						Vector3 arrowPos = Vector3.zero;
						// The puller is the mind-controlled character while MindContrlling,
						// otherwise the player.
						if (Player.Get.MindContrlling) {
							arrowPos = Player.Get.mindControlled.transform.position;
						} else { arrowPos = Player.Get.transform.position; }
						float distIT = Vector3.Distance (arrowPos, itemPos);
                        // The drag breaks once the item is more than 4 units from the puller.
                        if (distIT > 4)
                        {
                            Drop();
                            return;
                        }
						// Gap kept between puller and item. The default is 1; a BoxCollider (exact
						// type only) uses the larger of its local size.x and size.z plus 0.15,
						// e.g. 2 by 1.2 gives 2.15.
						float curveOffset = 1f;
						Collider col = Player.Get.DraggedItem.collider;
						
						if (col.GetType () == typeof(BoxCollider)) {
							BoxCollider bx = col as BoxCollider;
							curveOffset = (bx.size.x > bx.size.z) ? bx.size.x : bx.size.z;
							curveOffset += 0.15f;
						}
						// offP is curveOffset from the puller toward the item: puller at origin,
						// item at (3,0,0) and offset 1 give (1,0,0). The lerp keeps the item's own
						// height and closes 5*deltaTime of the gap each step.
						Vector3 offP = arrowPos + (itemPos - arrowPos).normalized * curveOffset;
						Vector3 itmLerp = Vector3.Lerp (itemPos, new Vector3 (offP.x, itemPos.y, offP.z), Time.deltaTime * 5f);
						// The direction is flattened to the ground plane, so the item only turns
						// about the vertical axis to face the puller.
						Vector3 toArrow = new Vector3 (arrowPos.x - itemPos.x, 0, arrowPos.z - itemPos.z);
						Quaternion faceArrow = Quaternion.LookRotation (toArrow);
						Quaternion itmRot = Quaternion.Slerp (Player.Get.DraggedItem.transform.rotation, faceArrow, Time.deltaTime * 7);
						Player.Get.DraggedItem.rigidbody.MovePosition (itmLerp);
						Player.Get.DraggedItem.rigidbody.MoveRotation (itmRot);
						
					} else {
						lastdragger = Player.Get.DraggedItem;
						// The first step adds a NavMeshAgent. Later steps retarget once it is
						// within 0.5 of its goal, one unit from the player on the item's side:
						// player at origin and item at (5,0,0) give (1,0,0).
						NavMeshAgent n = Player.Get.DraggedItem.GetComponent<NavMeshAgent> ();
						if (n) {
							
							
							if (n.remainingDistance < 0.5f) {
								n.SetDestination (Player.Get.transform.position - (Player.Get.transform.position - Player.Get.DraggedItem.transform.position).normalized);
							}
							
						} else {
							Transform T = Player.Get.DraggedItem.transform;
							n = T.gameObject.AddComponent<NavMeshAgent> ();
							n.stoppingDistance = 0f;
							// baseOffset is the distance from the pivot to the nearest bounds
							// point below it, e.g. 0.5 for a centred pivot in a box 1 unit tall.
							n.baseOffset = Vector3.Distance (T.transform.position, T.collider.ClosestPointOnBounds (T.position + Vector3.down));
						}
					}
				}
			}
		} else {
			if (lastdragger) {
				lastdragger.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
				lastdragger = null;
			}
		}
	}
	void DropThrowCarry()
	{
        // When the selection vanishes while charge remains, CancelThrowSeq zeroes it. The
        // cancelThrow check keeps a second copy from starting during the window.
        if (!Player.Get.SelectedItem && !cancelThrow && throwStrength > 0)
        {
            StartCoroutine(CancelThrowSeq());
        }

        if (Player.Get.SelectedItem)
        {
            // A deactivated held item, or one whose parent is deactivated, is forgotten and the
            // hold layer 1 weight is set to 0.
            if (Player.Get.SelectedItem.gameObject.activeSelf == false)
            {
                Player.Get.SelectedItem = null;
                GetComponent<Animator>().SetLayerWeight(1, 0);
            }
        }

        if (Player.Get.SelectedItem && Player.Get.SelectedItem.parent)
        {
            if (Player.Get.SelectedItem.parent.gameObject.activeSelf == false)
            {
                Player.Get.SelectedItem = null;
                GetComponent<Animator>().SetLayerWeight(1, 0);
            }
        }
		if (Player.Get.SelectedItem) {
            if (Player.Get.pSkills.crossDisable 
                || MainGame.Get.input.GetButtonDown("Drop") )
            {
                Drop();
            }

			// Under mind control, charging needs the ControlThrow skill; otherwise it needs
			// ThrowingEnabled, a keyhash of 0 and no cancel window. Either way a full charge takes
			// about one second.
			if (!menuEnabled && !Player.Get.pSkills.crossDisable) {
				if (Player.Get.MindContrlling) {
					if (MainGame.Get.input.GetButton ("Throw") && Player.Get.pSkills.CheckMCSkill("ControlThrow".GetHashCode()) && throwStrength < 1) {
						throwStrength += Time.deltaTime * 1f;
					}
					// Under mind control, items with a nonzero keyhash keep throwStrength at 0.
					if (Player.Get.SelectedItem.GetComponent<Item> ().keyhash != 0) {
						throwStrength = 0;
					}
				} else if (Player.Get.ThrowingEnabled && Player.Get.SelectedItem.GetComponent<Item> ().keyhash == 0 && MainGame.Get.input.GetButton ("Throw") && !cancelThrow) {
					if (throwStrength < 1) {
						throwStrength += Time.deltaTime * 1f;
					}
					if (Player.Get.SelectedItem.GetComponent<Item> ().keyhash != 0) {
						throwStrength = 0;
					}
				}
			}
			if (Player.Get.MindContrlling) {
			
				// The root check makes this attach run once. The item is parented to the
				// controlled character's right index bone, 0.05 along the bone's up axis, and made
				// kinematic.
				if ((Player.Get.SelectedItem.transform.root != Player.Get.mindControlled.transform)) {
					Player.Get.SelectedItem.rigidbody.isKinematic = true;
					Transform aPoint = Player.Get.mindControlled.animatr.GetBoneTransform (HumanBodyBones.RightIndexProximal);
					Player.Get.SelectedItem.transform.position = aPoint.position + aPoint.transform.up * 0.05f;
					Player.Get.SelectedItem.transform.rotation = Player.Get.mindControlled.animatr.GetIKRotation (AvatarIKGoal.RightHand);
					Player.Get.SelectedItem.transform.parent = aPoint;
				}
				if (Player.Get.pSkills.MCAttack > 0 && MainGame.Get.input.GetButtonDown ("Select")) {
					Player.Get.mindControlled.Attack ();
				}
				// The controlled character throws: the item gets ThrowedBy, the Throw animation
				// cross-fades in and Throw runs 0.2 s later. The return below skips the release
				// check at the end, so a release throws only once.
				if (throwStrength > 0 && MainGame.Get.input.GetButtonUp ("Throw") && !cancelThrow) {
					
					Player.Get.SelectedItem.SendMessage("ThrowedBy",Player.Get.mindControlled.transform, SendMessageOptions.DontRequireReceiver);
					Player.Get.mindControlled.animatr.SetLayerWeight(1,0);
					Player.Get.mindControlled.animatr.CrossFade ("Throw", 0.5f);
					Invoke ("Throw", 0.2f);
				}
				return;
			} else {
				if (Player.Get.SelectedItem && rHand) {
					
					Transform hand = rHand;
					if (Player.Get.MindContrlling) {
						hand = Player.Get.mindControlled.rightHand;
						Player.Get.mindControlled.animatr.SetLayerWeight (2, Player.Get.mindControlled.animatr.GetLayerWeight (2) + Time.deltaTime * 2f);
					} else {
						GetComponent<Animator> ().SetLayerWeight (2, GetComponent<Animator> ().GetLayerWeight (2) + Time.deltaTime * 2f);
					}
                    // Same once-per-second Supernatural call as in Drag, here for the carried
                    // item.
                    superTimer += Time.deltaTime;
                    if (superTimer > 1)
                    {
                        superTimer = 0;
                        MainGame.Get.Supernatural(Player.Get.SelectedItem.transform.position, 5, false);
                    }
					if (!Player.Get.SelectedItem)
						return;
					if (Player.Get.SelectedItem.GetComponent<Item> ().keyhash > 0) {
					}
					// Probes 0.2 units around the item on the walls mask and the Default layer.
					// The first non-trigger hit pushes posi back and ends the loop; trigger hits
					// only ease posi toward 0.8.
					Collider[] itemCols = Physics.OverlapSphere (Player.Get.SelectedItem.transform.position, 0.2f, MainGame.Get.WallsMask | 1 << LayerMask.NameToLayer ("Default"));
					if (itemCols.Length > 0) {
						foreach (Collider collidr in itemCols) {
							if (!collidr.isTrigger) {
								posi -= Time.deltaTime * 5;
								break;
							} else {
								posi = Mathf.LerpAngle (posi, 0.8f, Time.deltaTime * 5);
							}
						}
					} else {
						posi = Mathf.LerpAngle (posi, 0.8f, Time.deltaTime * 5);
					}
					
					float _radius = 0.35f;
					
					Vector3 r = Vector3.zero;
					Vector3 newPos;
					if (Player.Get.MindContrlling) {
						// The item sits on a 0.35 m circle around the carrier, offset by its facing.
						float angleRadians = Mathf.Deg2Rad * Player.Get.mindControlled.transform.eulerAngles.y;
						// The angle is posi minus the carrier's yaw in radians. With yaw 0 and
						// posi 0.8, r is about (0.244, 0, 0.251).
						r.x = _radius * Mathf.Cos (posi - angleRadians);
						r.z = _radius * Mathf.Sin (posi - angleRadians);
						
						// Height is 1 unit plus a 0.1 lift with a 0.1 sine bob, so 1.0 to 1.2
						// above the carrier.
						newPos = Player.Get.mindControlled.transform.position + Vector3.up + r + Vector3.up * (0.1f + Mathf.Sin (Time.time) * 0.1f);
					} else {
						float angleRadians = Mathf.Deg2Rad * Player.Get.transform.eulerAngles.y;
						r.x = _radius * Mathf.Cos (posi - angleRadians);
						r.z = _radius * Mathf.Sin (posi - angleRadians);
						newPos = Player.Get.transform.position + Vector3.up + r + Vector3.up * (0.1f + Mathf.Sin (Time.time) * 0.1f);
					}
					// The item closes 10*deltaTime of the gap each frame, so it trails the target
					// smoothly.
					Player.Get.SelectedItem.transform.position = Vector3.Lerp (Player.Get.SelectedItem.transform.position, newPos, Time.deltaTime * 10);
					// A ProjectileWeapon keeps its own rotation; any other item copies the hand's.
					if (!Player.Get.SelectedItem.GetComponent<ProjectileWeapon> ()) {
						Player.Get.SelectedItem.rotation = hand.rotation;
					}
					
				}
			}
			// Releasing Throw with any charge and no cancel window starts ThrowSeq.
			if (throwStrength > 0 && MainGame.Get.input.GetButtonUp ("Throw") && !cancelThrow) {
                Throw();
				
            }
        }
        else
        {
			// With nothing held, the hold layer 2 weight falls at 6 per second until it is no
			// longer positive.
			if (Player.Get.MindContrlling) {

                if (Player.Get.mindControlled.animatr.GetLayerWeight (2) > 0) {
                    Player.Get.mindControlled.animatr.SetLayerWeight (2, Player.Get.mindControlled.animatr.GetLayerWeight (2) - Time.deltaTime * 6);
				}
			}
			else {
				if (GetComponent<Animator> ().GetLayerWeight (2) > 0) {
					GetComponent<Animator> ().SetLayerWeight (2, GetComponent<Animator> ().GetLayerWeight (2) - Time.deltaTime * 6);
				}
			}
		}
	}

	void OnGUI()
	{
		if (MainGame.Get) {
			GUI.skin = MainGame.Get.MainSkin;
		}

		if (throwStrength > 0 && Player.Get.SelectedItem != null) {
			DrawStrength();
		}
		// DrawAttack runs only in Layout and Repaint, so both passes see the same GUILayout calls.
		if (Event.current.type == EventType.Repaint || Event.current.type == EventType.Layout) {
			if(Player.Get && Player.Get.mindControlled && PlayerSkills.Get.MCAttack > 0
			   && HUD.Get && HUD.Check() && Player.Get.SelectedItem
			   && Player.Get.SelectedItem.GetComponent<Item>().CheckType(Item.PropertyType.OnAttack))
				DrawAttack();
		}

        // While animator layer 3 has any weight, the interaction menu is not drawn.
        if (Player.Get.movement.animator.GetLayerWeight(3) > 0)
            return;
        if (!Player.Get)
            return;

        TargetMenuC();
    }

    void DrawAttack()
	{
		if (HUD.Get && HUD.Check()) {
			
			
			// WorldToScreenPoint counts y from the bottom, so GUI y is Screen.height minus it. The
			// label sits 15 px right of and 35 px above the item.
			Vector2 dotpoint = Camera.main.WorldToScreenPoint (Player.Get.SelectedItem.position);
			Rect labelRect = new Rect (dotpoint.x + 15, Screen.height - dotpoint.y - 35, 120, 100);
			GUILayout.BeginArea (labelRect);
			// The shared DefaultStyle is copied so that changing size, colour and alignment here
			// leaves it as it is.
			GUIStyle style = MainGame.Get.DefaultStyle != null ? new GUIStyle (MainGame.Get.DefaultStyle) : new GUIStyle ();
			style.fontSize = 20;
			style.normal.textColor = Color.white;
			style.normal.background = null;
				style.alignment = TextAnchor.MiddleRight;
			GUILayout.BeginHorizontal ();
			GUIH.LabelShd ("ATTACK",style);
			MainGame.Get.input.GetButtonImage("Select");
			GUILayout.EndHorizontal ();
			GUILayout.EndArea ();
		}
    }

    void DrawStrength()
    {
        
        // Multiplying white by 0.75*throwStrength scales alpha too, so the bar fades in as the
        // throw charges: at 0.5 every channel is 0.375.
        GUI.color = Color.white * 0.75F * throwStrength;
        GUI.DrawTexture(new Rect((Screen.width / 2 - 150), (Screen.height / 2) + 125, 300, 25), HUD.Get.Black);
        // The red fill is 300 px times the charge, e.g. 150 px at 0.5, over a black 300 by 25 px
        // back bar 125 px below the screen centre.
        GUI.DrawTexture(new Rect((Screen.width / 2 - 150), (Screen.height / 2 ) + 125, 300 * throwStrength, 25), HUD.Get.Red);
        GUILayout.BeginArea(new Rect((Screen.width / 2 - 150), (Screen.height / 2) + 125, 300, 25));

        GUIStyle defaultS = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
        defaultS.normal.textColor = Color.white;
        defaultS.fontSize = 18;
        defaultS.alignment = TextAnchor.MiddleCenter;
        GUIH.LabelShd("THROW STRENGTH", defaultS);

        GUILayout.EndArea();
        // GUI.color is set back to white so later GUI draws are not tinted.
        GUI.color = Color.white;
    }

	

	//----------------
	//--TARGET MENU---
	//----------------
	
	private void TargetMenuC ()
    {
        if (!Player.Get)
            return;

        // The menu appears only for a targeted Item that is not being picked and after the
        // nextPush delay. It stays hidden while MissionLog's blackalpha is above 0.
        if(Player.Get.TargetedObject 
            && Player.Get.TargetedObject.GetComponent<Item>()
            && Time.time > nextPush
            && !Player.Get.TargetedObject.GetComponent<Item>().BeingPicked)
        {
          
			if(MissionLog.Get && MissionLog.Get.blackalpha > 0 )
				return;



			if(Player.Get.TargetedObjectDist < 2  && Player.Get.TargetedObject)
				color = Color.Lerp(color, new Color(1,1,1,1), Time.deltaTime);
			else 
				color = Color.Lerp(color, new Color(1,1,1,0), Time.deltaTime);
			GUI.color = color;

			Item TargetedItem = Player.Get.TargetedObject.GetComponent<Item>();
			Vector2 dotpoint = Vector2.zero;

			// The menu anchors to an enemy's head, else to the collider's bounds centre, else to
			// the transform position.
			if(Player.Get.TargetedObject.GetComponent<EnemyScript>()){
				dotpoint = Camera.main.WorldToScreenPoint(Player.Get.TargetedObject.GetComponent<EnemyScript>().head.position);
			}
			else if(Player.Get.TargetedObject.collider){
				dotpoint = Camera.main.WorldToScreenPoint(Player.Get.TargetedObject.collider.bounds.center);
			}
			else{
				dotpoint = Camera.main.WorldToScreenPoint(Player.Get.TargetedObject.transform.position);
			}

			int hotkeySlot = 0;
			// The menu waits until 2 seconds after start and after level load, and it hides when
			// the target is behind glass.
			if(!Player.Get.TargetBehindGlass && Time.time > 2 && Time.timeSinceLevelLoad > 2){
				// The 350 px wide area ends 25 px left of the anchor point.
				Rect menuRect = new Rect (dotpoint.x - 375, Screen.height - dotpoint.y - 35, 350, 300);
	            GUILayout.BeginArea  (menuRect);
                int lastUsableCount = 0;
	            foreach(ItemProperty prop in TargetedItem.Properties)
				{
					if(prop == null)
						continue;
						string Key = string.Empty;
						// Each usable entry takes the next key from Interact1 to Interact5; a
						// sixth or later entry gets an empty key.
						if (hotkeySlot == 0)
							Key = "Interact1";
						else if (hotkeySlot == 1)
							Key = "Interact2";
						else if (hotkeySlot == 2)
							Key = "Interact3";
						else if (hotkeySlot == 3)
							Key = "Interact4";
						else if (hotkeySlot == 4)
							Key = "Interact5";

						// The too-far message depends on the hotkey slot, and hotkeySlot counts only
						// usable entries shown so far.
						if (Player.Get.TargetedObjectDist > 2 && MainGame.Get.input.GetButtonDown(Key))
                        {
							Player.Get.SetScreenText("OBJECT IS TOO FAR");
						}
					// lastUsableCount is passed by ref, so at most one UsableWith entry passes per
					// menu draw.
					if(checkItemUsage(prop, ref TargetedItem, ref lastUsableCount)) // Check item usage
					{

                        bool disable = Player.Get.pSkills.crossDisable;
                        if (disable)
                            GUI.color = Color.gray * 0.25f;
						// A press acts as the controlled character when MindContrlling, otherwise
						// as the player. The break ends the menu for this draw.
						if(MainGame.Get.input.GetButtonDown(Key) && !disable) // Check if the hotkey is pressed 
						{
							nextPush = Time.time + 0.5f;
							if(Player.Get.MindContrlling){
								MainGame.Get.ChooseAction(prop, TargetedItem,Player.Get.mindControlled.transform,false);
							}
							else{
								MainGame.Get.ChooseAction(prop, TargetedItem,Player.Get.transform,false);
							}
							break;
						}
						GUIStyle hotkey = MainGame.Get.DefaultStyle != null ? new GUIStyle (MainGame.Get.DefaultStyle) : new GUIStyle ();
						hotkey.fontSize = 20;
						hotkey.normal.textColor = Color.white;
						hotkey.normal.background = null;
						hotkey.alignment = TextAnchor.MiddleRight;
						if(HUD.Check())
							GUIH.LabelShd ( GetTypeName (prop.type).ToUpper () + " [" + MainGame.Get.input.GetKey(Key).ToString() + "]", hotkey);
						hotkeySlot++;
					}
	           }
               
	           GUILayout.EndArea();
			}
		}
	}

	void ToggleMenu(bool state){
		menuEnabled = state;
	}

	private bool checkItemUsage(ItemProperty prop, ref Item item, ref int usables)
	{
		// Returns whether prop is offered in the menu, and nothing is offered beyond 2 units.
		// Holding a Tool makes every Breakable entry usable.
		bool canUse  = true;
		if(Player.Get.TargetedObjectDist > 2)
			return false;
		if (Player.Get.SelectedItem
		    && Player.Get.SelectedItem.GetComponent<Item>().type == Item.ItemType.Tool
		    &&prop.type == Item.PropertyType.Breakable)
		{
			return true;
		}
		switch(prop.type)
		{
	    case Item.PropertyType.Usable:
			if(Player.Get.TargetBehindGlass){
				canUse = false;
			}
			if(Player.Get.MindContrlling && !Player.Get.pSkills.CheckMCSkill("ControlUse".GetHashCode())){
				canUse = false;
			}
			return canUse;
		case Item.PropertyType.Pickup:
			if(Player.Get.TargetBehindGlass){
				canUse = false;
			}
			// A Pickup whose value02 is set can only be taken while MindContrlling.
			if(prop.value02 && !Player.Get.MindContrlling){
				canUse = false;
			}
			if(Player.Get.MindContrlling && !Player.Get.pSkills.CheckMCSkill("ControlPickup".GetHashCode())){
				canUse = false;
			}
			return canUse;
		case Item.PropertyType.Drag:
				if(Player.Get.MindContrlling && !Player.Get.pSkills.CheckMCSkill("ControlPickup".GetHashCode())){
					canUse = false;
				}
				return canUse;
		case Item.PropertyType.UsableWith:
			// Gotta check if the player's SelectedItem hash matches one of the "item.usableWithHashes" entries and if
			// the item we're looking at is the same item type as listed in the "item.usableWithHashes"
			
			// If we don't have a selecteditem, we can't do anything
			if(Player.Get.SelectedItem == null || prop.transform == null || !prop.transform.GetComponent<Item>() || !Player.Get.SelectedItem.GetComponent<Item>())
				return false;

			// Once one UsableWith entry passed in this draw, the rest are refused.
			if(usables > 0)
				return false;
			if(prop.transform != null && Player.Get.SelectedItem == prop.transform){
				usables += 1;
					return true;
			}

			// A held item with the same hash becomes prop.transform, so later checks compare
			// against it directly.
			if(prop.transform.GetComponent<Item>().hash == Player.Get.SelectedItem.GetComponent<Item>().hash){
				prop.transform = Player.Get.SelectedItem;
				usables += 1;
				return true;
			}
			// Otherwise the held item's name hash must be in usableWithHashes, and the same entry
			// must match the name hash of prop.transform or of one of prop.transforms.
			foreach(int i in item.usableWithHashes)
			{
				if(i == Player.Get.SelectedItem.name.GetHashCode())
				{
					if(i == prop.transform.name.GetHashCode()) {
						usables += 1;
						return true;
					}
					foreach(Transform tr in prop.transforms){
						if(i == tr.name.GetHashCode()){
							usables += 1;
							return true;
						}
					}
				}
			}
			return false;
		case Item.PropertyType.Locked:
			// Lock/Unlock is offered when the property's transform is in the player's inventory or
			// is the held item.
			foreach(Item itm in Player.Get.GetComponent<PlayerInventory>().Items)
			{
					if(prop!=null && prop.transform != null && prop.transform == itm.transform)
						return true;
				}
			if(Player.Get.SelectedItem && prop.transform!=null && prop.transform == Player.Get.SelectedItem.transform)
				return true;
			return false;
			
		case Item.PropertyType.Door:
			// A Door is offered only while the item is not locked.
			if(!item.CheckLocked())
				return true;
			return false;

		case Item.PropertyType.Conductive:
			// Attach is offered only while the held item is Electrified.
			if(Player.Get.SelectedItem && Player.Get.SelectedItem.GetComponent<Item>().type == Item.ItemType.Electrified)
			return true;			
			return false;
		case Item.PropertyType.Breakable:
			// A Breakable is offered when the held item is the property's transform or shares its
			// hash.
			if(Player.Get.SelectedItem == null || prop.transform == null)
				return false;
			if(prop.transform != null && Player.Get.SelectedItem == prop.transform)
				return true;
			if(prop.transform.GetComponent<Item>().hash == Player.Get.SelectedItem.GetComponent<Item>().hash){
				return true;
			}
			return false;
		// Flammable and any other unlisted type are never offered.
		default:
			return false;
		}
	}

	//-------------------------
	//--RETURNS STR TYPE OF HOTKEY---
	//-------------------------
	
	private string GetTypeName(Item.PropertyType type)
	{
		// Drag reads Let go when the target is already being dragged. UsableWith shows the held
		// item's name, or an empty string with nothing held.
		switch(type)
		{
		case Item.PropertyType.Breakable: return "Break";
		case Item.PropertyType.Flammable: return "Combust ";		
		case Item.PropertyType.Locked: return "Lock/Unlock";			
		case Item.PropertyType.Pickup: return "Pickup";				
		case Item.PropertyType.Drag: 
                if(Player.Get.DraggedItem == Player.Get.TargetedObject){
                    return "Let go";
                }
                else return "Drag";
		case Item.PropertyType.Usable: return "Use";				
		case Item.PropertyType.Door: return "Open/Close";			
		case Item.PropertyType.Conductive: return "Attach";			
		case Item.PropertyType.UsableWith:
            if (Player.Get.SelectedItem)
                return Player.Get.SelectedItem.GetComponent<Item>().itemName.ToString();
            else return string.Empty;
		default: return "NULL";
		}
	}

	void Drop()
    {
        // Clears the drag. A held item with a rigidbody is unparented, made non-kinematic with its
        // collider on, and forgotten. A held item without one stays selected.
        if (Player.Get.DraggedItem)
        {
            Player.Get.DraggedItem = null;
        }
        if (Player.Get.SelectedItem && Player.Get.SelectedItem.rigidbody)
        {
            Player.Get.SelectedItem.rigidbody.isKinematic = false;
            Player.Get.SelectedItem.collider.enabled = true;
            Player.Get.SelectedItem.parent = null;
            Player.Get.SelectedItem = null;

        }
    }

    void Throw()
    {
        // A named method, so Invoke("Throw", 0.2f) can start the coroutine.
        StartCoroutine(ThrowSeq());
    }

    IEnumerator CancelThrowSeq()
    {
        Debug.Log("throw");
        float timer = Time.time + 0.25f;
        // Stores the camera's forward plus up, times 5 and times the charge, in
        // DrawThrowArc.startingVelocity: a 0.5 charge gives (forward + up) * 2.5. The loop then
        // holds the charge at 0 with cancelThrow set for 0.25 s.
        GetComponent<DrawThrowArc>().startingVelocity = ((Camera.main.transform.forward * 5) + (Camera.main.transform.up * 5)) * throwStrength;
        throwStrength = 0;
        while (Time.time < timer)
        {
            throwStrength = 0;
            cancelThrow = true;
            yield return null;
        }
        throwStrength = 0;
        cancelThrow = false;
    }

	IEnumerator ThrowSeq()
    {
        Audio.Get.HudSound(Audio.Get.HudSnd_Pickup);
        Transform thrownItem = Player.Get.SelectedItem;
		Animator anim = GetComponent<Animator> ();
		anim.SetBool ("Throw", true);
		// Movement stops for the throw and resumes on each way out below.
		GetComponent<PlayerMovement> ().StopMovement (true);
        if (thrownItem == null)
        {
            throwStrength = 0;
            GetComponent<PlayerMovement>().StopMovement(false);
            yield break;
        }
        int previousLayer = thrownItem.gameObject.layer;
        // The item goes onto ThrowLayer for one frame plus 0.25 s, then returns to the layer saved
        // in previousLayer.
        MyTools.SetLayerRecursiverly(thrownItem.gameObject, "ThrowLayer");
        
        yield return null;
        if (thrownItem == null)
        {
            throwStrength = 0;
            GetComponent<PlayerMovement>().StopMovement(false);
            yield break;
        }
		// The item is released only when it has a collider: unparented, non-kinematic, given
		// DrawThrowArc's startingVelocity and dropped from the selection.
		if(thrownItem && thrownItem.collider)
        {
			thrownItem.parent    = null;
			thrownItem.rigidbody.isKinematic = false;
            thrownItem.rigidbody.velocity = GetComponent<DrawThrowArc>().startingVelocity;
			Player.Get.SelectedItem    = null;
		}
        
        throwStrength = 0;
        GetComponent<PlayerMovement>().StopMovement(false); 

        yield return new WaitForSeconds(0.25F);
        if (thrownItem != null)
        {
            MyTools.SetLayerRecursiverly(thrownItem.gameObject, LayerMask.LayerToName(previousLayer));
        }

        // Each combined item's own layer, without its children, is moved to TransparentFX.
        foreach (Item itm in thrownItem.GetComponent<Item>().CombinedItems)
        {
            itm.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
        }
    }
	
	/// <summary>
	/// Turns collision between ignorable and each target off or on. Null or disabled colliders on
	/// either side are skipped, and each call writes a debug log line.
	/// </summary>
	public void IgnoreColliders(Collider ignorable, Collider[] these,bool _ignore)
	{
		
		Debug.Log((_ignore? "YES" : "NO") +" COLLIDER IGNORY");
		foreach(Collider target in these)
		{
			if(target && target.enabled && ignorable && ignorable.enabled)
				Physics.IgnoreCollision(ignorable,target, _ignore );
		}
    }

    bool Button(string name, Rect BoxRect)
    {
        // Inside the rectangle the label is green, and it returns true only in the frame the left
        // mouse button is released. Outside it is drawn white and returns false.
        if (BoxRect.Contains(cursorPos))
        {
            GUIH.LabelShd(BoxRect, name, new Color(0, 1, 0, 1), Color.black, new Vector2(1, 1));
            GUI.color = Color.white;
            if (Input.GetMouseButtonUp(0))
            {
                return true;
            }
        }
        else
        {
            GUIH.LabelShd(BoxRect, name, Color.white, Color.black, new Vector2(1, 1));
        }


        return false;
    }
    bool Hover(string name, Rect BoxRect)
    {
        // Like Button, but returns true whenever cursorPos is inside. It tints GUI.color green for
        // the label, then sets it back to white.
        if (BoxRect.Contains(cursorPos))
        {
            GUI.color = GUI.color * new Color(0, 1, 0, 1);
            GUIH.LabelShd(BoxRect, name, new Color(0, 1, 0, 1), Color.black, new Vector2(1, 1));
            GUI.color = Color.white;
            return true;
        }
        else
        {
            GUIH.LabelShd(BoxRect, name, Color.white, Color.black, new Vector2(1, 1));
        }

        return false;
    }
   
}
