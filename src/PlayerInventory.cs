/*
 * Keeps the player's carried items in a list of at most 28 and shows them in an IMGUI window as a
 * grid of 4 rows by 7 slots, with holstering, equipping, dropping, combining and splitting of
 * items. Update reads the holster and inventory buttons and the joystick cursor and resolves mouse
 * drops; OnGUI draws the window through InventoryWin, or the pickup notifications while it is
 * closed; LateUpdate handles escape and double-click and moves queued notifications into the
 * visible list. Adding and removing an item update the list at once and then start a coroutine
 * that fades a small light and switches the item's GameObject off or on. The cursor index
 * selectedInt, SelectedItem, DraggedItem and JoystickDraggedItem are shared: both the mouse path
 * in InventoryWin and the joystick path in Update write them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerInventory : MonoBehaviour
{
	//inventory
	public bool InventoryOpen = false;
	
	/// <summary>
	/// While true, OnGUI returns before drawing anything; it is read and written only through
	/// IsAdding.
	/// </summary>
	private bool itemAdding = false;
	
	//icon size
	public float IconSize = 75.0f;
	
	//items
	public List<Item> Items = new List<Item>();
	
	public bool IsAdding
	{
		get { return itemAdding; }
		set { itemAdding = value; }
	}
	
	//GUI pickup
	public List<GUIPickup> PUList = new List<GUIPickup>();
	/// <summary>
	/// AddNotification queues entries here; LateUpdate appends them to PUList only after pruning
	/// expired ones, so new entries first appear a frame later.
	/// </summary>
	private List<GUIPickup> addedItems = new List<GUIPickup>();
	
	/// <summary>
	/// Backdrop fade: reset to 0 by every Toggle and raised toward 1 in InventoryWin; the backdrop
	/// is drawn at 75% of this value.
	/// </summary>
	private float windowAlpha = 0.0f;
	/// <summary>
	/// Item highlighted in the grid and shown in the details column; cleared whenever the window
	/// opens or closes.
	/// </summary>
	private Item SelectedItem;
	private Item combineSelection;
	/// <summary>
	/// Slot index under the mouse or joystick cursor; the joystick path can leave it equal to
	/// Items.Count, so several reads below check the count or clamp first.
	/// </summary>
	private int selectedInt;
	
	void Start()
	{
	}
	
	private float ToggleCD = 0.0f;
	/// <summary>
	/// Does nothing without a Player, while Player.Get.MindContrlling is set, or without MainGame;
	/// while Player.Get.raggy is set it closes an open inventory, hides the cursor and skips the
	/// rest.
	/// </summary>
	void Update()
	{
		if(!Player.Get)
			return;
		
		if(Player.Get.MindContrlling)
			return;
		
		if(!MainGame.Get)
			return;
		
		if(Player.Get.raggy)
		{
			if(InventoryOpen)
			{
				Toggle();
				Cursor.Get.Toggle( false );
			}
			return;
		}
		
		// With the window closed, Holster stows the held object if it has an Item component, or,
		// when nothing is held, equips the last entry of Items, which is the most recently added
		// since AddItem appends; with [key, lamp] the lamp comes back.
		if(!InventoryOpen)
		{
			if(Player.Get.SelectedItem != null)
			{
				if(MainGame.Get.input.GetButtonDown("Holster"))
				{
					ToggleCD = Time.time + 0.15f;
					if(Player.Get.SelectedItem.GetComponent<Item>())
						AddItem( Player.Get.SelectedItem.GetComponent<Item>() );
				}
			} else {
				if(MainGame.Get.input.GetButtonDown("Holster"))
				{
					if(Items.Count > 0)
					{
						ToggleCD = Time.time + 0.15f;
						RemoveItem(Items[Items.Count - 1]);
					}
				}
			}
		}
		
		// A held object that has been switched off, as AddItemToInv does after stowing, stops
		// counting as held.
		if(Player.Get && Player.Get.SelectedItem && !Player.Get.SelectedItem.gameObject.activeSelf)
		{
			Player.Get.SelectedItem = null;
		}
		
		if(MainGame.Get)
		{
			if(MainGame.Get.input.GetButtonDown("Inventory"))
			{
				Toggle();
			}
		}
		
		//some content update functions
		PUList.ForEach( delegate( GUIPickup o){
			o.Update();
		});
		
		// Drops are resolved on any frame the left button is up: a drag started in InventoryWin
		// ends over slot selectedInt, which becomes the combine target.
		if(Input.GetMouseButton(0))
		{
			
		} else {
			
			if(DraggedItem != null)
			{
				if(Items.Count > selectedInt)
				if(Items[selectedInt] != DraggedItem && DraggedItem.CheckType(Item.PropertyType.Combinable) && Items[selectedInt].CheckType(Item.PropertyType.Combinable))
				{
					// Two parent-only items cannot combine and give the error sound; otherwise
					// whichever side is parent-only is the mother, and when neither is, the target
					// slot is the mother and the dragged item the child.
					if(DraggedItem.combineParentOnly && Items[selectedInt].combineParentOnly)
					{
						Audio.Get.HudSound(Audio.Get.HudSnd_Incorrect);
						DraggedItem = null;
						return;
					}
					if(DraggedItem.combineParentOnly)
						CombineItems(DraggedItem, Items[selectedInt]);
					else if(!DraggedItem.combineParentOnly)
						CombineItems(Items[selectedInt], DraggedItem);
				} 
				// Cleared after every release, so dropping on an empty slot, on itself or on a
				// non-combinable item just cancels the drag.
				DraggedItem = null;
			}
			
		}
		
		// Joystick navigation works only while open; each move resets
		// MainMenu.Get.nextButtonChange to 0, and input is read only while it is above 0.25.
		if(InventoryOpen)
		if(MainGame.Get.input.JoysticAttached)
		{
			if(Items.Count> 0)
			if(MainMenu.Get.nextButtonChange > 0.25f)
			{
				// Right steps one slot and wraps to 0 only after passing Items.Count; with 3 items
				// the cursor goes 2 to 3, where SelectedItem keeps its old value, then 3 to 0.
				if(Input.GetAxis("Horizontal") > 0.5f)
				{
	        		MainMenu.Get.nextButtonChange = 0.0f;
	        		selectedInt += 1;
	        		if(selectedInt > Items.Count)
	        		{
	        			selectedInt = 0;
					}
	        		if(Items.Count > selectedInt)
					SelectedItem = Items[selectedInt];
	        	}
	            // Down jumps one row of 7 only if that slot holds an item: with 10 items, slot 2
	            // goes to 9 but slot 3 stays, since 3 + 7 is not below 10.
	            if(Input.GetAxis("Vertical") < -0.5f)
	            {
					MainMenu.Get.nextButtonChange = 0.0f;
					if(Items.Count > selectedInt + 7)
					{
		            		selectedInt += 7;
			        		if(selectedInt > Items.Count)
			        		{
			        			selectedInt -= 7;
							}
							if(Items.Count > selectedInt)
		            		SelectedItem = Items[selectedInt];
					
					}
				}
				// Up jumps back 7 only when selectedInt is above 7, so 8 goes to 1 while 7 stays.
				if(Input.GetAxis("Vertical") > 0.5f)
	        	{
					MainMenu.Get.nextButtonChange = 0.0f;
					
					if(selectedInt > 7)
					{
		            		selectedInt -= 7;
							if(Items.Count > selectedInt)
		            		SelectedItem = Items[selectedInt];
	        		}
				}
				// Left steps back one slot and stops at 0.
				if(Input.GetAxis("Horizontal") < -0.5f)
				{
					MainMenu.Get.nextButtonChange = 0.0f;
					selectedInt -= 1;
	        		if(selectedInt < 0)
	        		{
	        			selectedInt = 0;
					}
					if(Items.Count > selectedInt)
	        		SelectedItem = Items[selectedInt];
				}
					
				// Button 0 completes a combine if an item is marked; with no mark it equips the
				// selected item and closes the window.
				if(Input.GetKey(KeyCode.JoystickButton0))
				{
					
					if(JoystickDraggedItem != null)
					{
						MainMenu.Get.nextButtonChange = 0.0f;
						
						// Clamps a cursor left past the end onto the last item before indexing;
						// the Items.Count > 0 check above keeps this index valid.
						if(selectedInt >= Items.Count)
							selectedInt = Items.Count - 1;
							
						if(JoystickDraggedItem != Items[selectedInt] && JoystickDraggedItem.CheckType(Item.PropertyType.Combinable) && Items[selectedInt].CheckType(Item.PropertyType.Combinable))
						{
							Item target = Items[selectedInt];
							if(JoystickDraggedItem.combineParentOnly && target.combineParentOnly)
							{
								Audio.Get.HudSound( Audio.Get.HudSnd_Incorrect );
							} else {
								// The marked item is the mother only when it is parent-only;
								// otherwise the slot under the cursor is. If the child is still
								// listed afterwards, Combine returned false and the error sound
								// plays.
								Item mother = JoystickDraggedItem.combineParentOnly ? JoystickDraggedItem : target;
								Item child = (mother == target) ? JoystickDraggedItem : target;
								CombineItems(mother, child);
								if(Items.Contains(child))
									Audio.Get.HudSound( Audio.Get.HudSnd_Incorrect );
							}
						} else {
							Audio.Get.HudSound( Audio.Get.HudSnd_Incorrect );
						}
					
					} else {
						if(SelectedItem != null)
						{
							MainMenu.Get.nextButtonChange = 0.0f;
							RemoveItem( SelectedItem );
							Toggle();
						}
					}
				}
				// Button 1 marks the selected item as the one to combine, or clears an existing
				// mark.
				if(Input.GetKey(KeyCode.JoystickButton1))
				{
					if(SelectedItem != null)
					{
						if(JoystickDraggedItem)
							JoystickDraggedItem = null;
						else
							JoystickDraggedItem = SelectedItem;
						MainMenu.Get.nextButtonChange = 0.0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Acts only in MainMenu.State.GAME, and refuses to open while any menu is on MainGame's menu
	/// stack. Opening registers this as a menu, hides the HUD, shows the cursor and enables blur at
	/// spread 0; closing undoes each of these. Both ways clear the joystick mark, SelectedItem and
	/// windowAlpha, so each opening fades in from nothing.
	/// </summary>
	void Toggle()
	{
		if(MainMenu.Get.state != MainMenu.State.GAME)
			return;
		
		if(JoystickDraggedItem)
		{
			JoystickDraggedItem = null;
		}
		
		if(!InventoryOpen)
		{
			if(MainGame.Get.MenuStack.Count > 0)
				return;
			
			InventoryOpen = true;
			
			MainGame.Get.AddMenu( this );
			
	     	HUD.Get.HudEnabled 	= false;
	     	
	     	Cursor.Get.Toggle( true );
	     	
	     	if(Camera.main.GetComponent<BlurEffect>())
	     	{
		     	Camera.main.GetComponent<BlurEffect>().enabled = InventoryOpen;
		     	Camera.main.GetComponent<BlurEffect>().blurSpread = 0.0f;
	     	}
	     	windowAlpha 		= 0.0f;
	     	SelectedItem = null;
	     
		} else {
			
			InventoryOpen = false;
			
			MainGame.Get.RemoveMenu( this );
			
			HUD.Get.HudEnabled 	= true;

	     	Cursor.Get.Toggle( false );
			
			if(Camera.main.GetComponent<BlurEffect>())
	     	{
				Camera.main.GetComponent<BlurEffect>().enabled = InventoryOpen;
		     	Camera.main.GetComponent<BlurEffect>().blurSpread = 0.0f;
	     	}
	     	windowAlpha = 0.0f;
	     	SelectedItem = null;
		}
		
	}
	
	/// <summary>
	/// While open, draws a full-screen black texture at windowAlpha * 0.75, then an 800 by 500
	/// window with id 10 whose top-left is 400 px left of and 200 px above the screen centre,
	/// filled by InventoryWin.
	/// </summary>
	void OnGUI()
	{
		if(!Player.Get)
			return;

		if(Player.Get.MindContrlling)
			return;
		
		if(itemAdding)
			return;
		
		if(InventoryOpen)
		{
			GUI.skin = MainGame.Get.MenuSkin;
			
			GUI.color = new Color(1, 1, 1, windowAlpha * 0.75f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
			GUI.color = new Color(1, 1, 1, 1);
			
			GUI.Window(10, 	new Rect( Screen.width/2 - 400, Screen.height/2 - 200, 800, 500 ), InventoryWin, string.Empty);

		}
		
		// While closed, notifications stack downward from a quarter of the screen height, 74 px
		// apart; at 1080 px high they sit at y 270, 344, 418. Each starts at the right screen edge
		// and is shifted by its own curOffsetX.
		if(PUList.Count > 0 && !InventoryOpen)
		{
			Rect	puipos = new Rect();
			float x = Screen.width;
			puipos.x = x;
			puipos.y = (Screen.height/2 - Screen.height/4);
			puipos.width = 256;
			puipos.height = 86;
			
			// One style copy is built per OnGUI call and shared by every notification;
			// DrawNotification changes it in place each time.
			GUIStyle notificationStyle = (MainGame.Get.DefaultStyle != null) ? new GUIStyle(MainGame.Get.DefaultStyle): new GUIStyle();
					
			for(int i = 0; i<PUList.Count; i++)
			{
				puipos.x = x + PUList[i].curOffsetX;
				GUI.color = Color.black * 0.5f;
				GUILayout.BeginArea(puipos, HUD.Get.ScreenTextBG);
				GUI.color = Color.white;
				
				if(MainGame.Get)
				DrawNotification( PUList[i], notificationStyle );
				
				GUILayout.EndArea();
				puipos.y += 74;
			}
		}
	}
	
	private Item DraggedItem;
	private Item JoystickDraggedItem;
	/// <summary>
	/// Called at the end of InventoryWin: draws a 60 by 60 icon centred on the mouse, tinted with
	/// keycol unless that is black, falling back to Hud_MissingIcon, and shows "COMBINE?" over a
	/// different combinable slot.
	/// </summary>
	public void Dragging()
	{
		if(DraggedItem)
		{
			
			Event e = Event.current;
			Vector2 size = new Vector2(60, 60);
			
			Rect iconRect= new Rect(e.mousePosition.x - (size.x * 0.5f), e.mousePosition.y - (size.y * 0.5f), size.x, size.y);
			Texture2D icon = DraggedItem.icon;
			if(DraggedItem.keycol != Color.black)
			GUI.color = DraggedItem.keycol;
			
			if(icon)
				GUI.DrawTexture( iconRect, icon );
			else
				GUI.DrawTexture( iconRect, MainGame.Get.Hud_MissingIcon );
				
			
			GUI.color = Color.white;
			
			if(DraggedItem != Items[selectedInt] && DraggedItem.CheckType(Item.PropertyType.Combinable) && Items[selectedInt].CheckType(Item.PropertyType.Combinable))
				GUI.Label( new Rect( e.mousePosition.x + 10, e.mousePosition.y - 5, 200, 30), "COMBINE?" );
		}
	}
	
	/// <summary>
	/// Queued, not shown at once; fade is passed on as the scroll argument of GUIPickup.
	/// </summary>
	public void AddNotification(Item item, string msg, float duration = 2.4f, float fade = 0.2f)
	{
		addedItems.Add( new GUIPickup(item, duration, msg, scroll: fade ) );
	}
	
	/// <summary>
	/// Lays out the upper-case item name right-aligned at 14 px beside a 120 px icon box, inside
	/// the area OnGUI opened for this entry.
	/// </summary>
	public void DrawNotification(GUIPickup pui, GUIStyle style)
	{
		style.normal.textColor = Color.white;
		style.alignment = TextAnchor.MiddleLeft;
		GUILayout.BeginHorizontal(style);
		style.alignment = TextAnchor.MiddleRight;
		style.fontSize = 14;
		
		style.padding.left = 0;
		style.padding.right = 0;
		style.padding.bottom = 15;
        GUILayout.Label(pui.item.itemName.ToUpper(), style, GUILayout.Height(100));
        
        style.alignment = TextAnchor.MiddleLeft;
        GUILayout.BeginHorizontal(GUILayout.MaxWidth(120));
        GUILayout.Label(pui.item.icon, style, GUILayout.Width(120), GUILayout.Height(120) );
		GUILayout.EndHorizontal();
        GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Attached, Wired and DoNotLetInsideInventory items are not stored; the player's held item is
	/// just cleared. Otherwise the item is appended unless the list already holds it or has 28
	/// entries, in which case the call does nothing.
	/// </summary>
	public void AddItem(Item item)
	{
		if(item.CheckType(Item.PropertyType.Attached))
		{
			Player.Get.SelectedItem = null;
			return;
		}
		
		if(item.CheckType(Item.PropertyType.Wired))
		{
			Player.Get.SelectedItem = null;
			return;
		}
		
		if(item.DoNotLetInsideInventory)
		{
			Player.Get.SelectedItem = null;
			return;
		}
		
			// 28 equals the 4 by 7 slots that InventoryWin draws.
			if(Items.Count < 28)
			if(!Items.Contains(item))
			{
				if(item.GetComponent<Collider>().enabled)
					item.ToggleColliders( false, true );
					
				Items.Add(item);
				StartCoroutine(AddItemToInv(item));
			}
	}
	
	/// <summary>
	/// Runs only while the item is listed. Plays the holster sound and puts a hard-shadow light at
	/// 0.35 intensity 0.25 above the item, keeps the item's colliders off for 0.35 s, then removes
	/// its indicator mesh, switches the item off, fades the light and destroys it.
	/// </summary>
	private IEnumerator AddItemToInv(Item item)
	{
		if(Items.Contains(item))
		{
			if(item.GetComponent<Collider>().enabled)
				item.ToggleColliders( false, true );
				
			// A destroyed item leaves a null entry, so all nulls are purged from Items and the
			// animation is skipped.
			if(item == null)
			{
				Items.RemoveAll( delegate(Item o)
				{ return o == null; } );
				yield break;
			}
			
			Audio.Get.HudSound( Audio.Get.HudSnd_Holster );
			
			GameObject pickupLight 			= new GameObject("PICKUP");
			pickupLight.AddComponent<Light>();
			pickupLight.light.shadows 		= LightShadows.Hard;
			pickupLight.light.intensity 		= 0.35f;
			pickupLight.transform.position 	= item.transform.position + Vector3.up * 0.25f;
					
			float time = Time.time + 0.35f;
			
			while(Time.time < time && item)
			{
				if(item.GetComponent<Collider>().enabled)
					item.ToggleColliders( false, true );
					
				yield return null;
			}
			
			if(item && item.IndicatorMesh)
				Destroy(item.IndicatorMesh.GetComponent<Transform>().gameObject);
			
			if(item)
			item.gameObject.SetActive(false);
			
			// Losing 3 intensity per second, the light goes from 0.35 to zero in about 0.12 s.
			while(pickupLight.light.intensity > 0)
			{
				pickupLight.light.intensity -= Time.deltaTime * 3;
				yield return null;
			}
			
			
			Destroy(pickupLight);
		}
	}
	
	/// <summary>
	/// Stops at once if the item is still listed. Otherwise clears SelectedItem, fades a light like
	/// AddItemToInv, then brings the item back to the player's right pickup point as the held
	/// object.
	/// </summary>
	private IEnumerator RemoveItemFromInv(Item item)
	{
		if(Items.Contains(item))
		{
			yield break;
		}
			
		Debug.Log( "REMOVE ITAMY INVENTORI" );
		
		GameObject pickupLight 			= new GameObject("PICKUP");
		pickupLight.AddComponent<Light>();
		pickupLight.light.shadows 		= LightShadows.Hard;
		pickupLight.light.intensity 		= 0.35f;
		if(item)
		pickupLight.transform.position 	= item.transform.position + Vector3.up * 0.25f;
		
		Audio.Get.HudSound( Audio.Get.HudSnd_Holster );
		
		SelectedItem = null;
		
		while(pickupLight.light.intensity > 0)
		{
			pickupLight.light.intensity -= Time.deltaTime * 3;
			yield return null;
		}
		
		if(item)
		{
			item.gameObject.SetActive(true);
			
			// Combined children are switched back on together with their parent.
			if(item.CombinedItems.Count > 0)
			foreach(Item itm in item.CombinedItems)
			{
				itm.gameObject.SetActive(true);
			}
			if(item.GetComponent<Collider>().enabled)
				item.ToggleColliders( false, true );
			
			if(Player.Get.pickupTransRight)
				item.transform.position = Player.Get.pickupTransRight.position;
			
			Destroy(pickupLight);
			
			// Each non-null Pickup property is passed to MainGame.ChooseAction with the player's
			// transform.
			foreach(ItemProperty prop in item.Properties)
			{
				if(prop == null)
					continue;
					
				if(prop.type == Item.PropertyType.Pickup)
				{
					MainGame.Get.ChooseAction( prop, item, Player.Get.transform, false );
				}
			}
			
			// Set last, so Update's holster branch sees the item as held only after it is placed.
			Player.Get.SelectedItem = item.transform;
		}
	}
	
	/// <summary>
	/// Ignored during cutscenes and for items not listed; the list changes at once, while the
	/// return to the hand follows the light fade.
	/// </summary>
	public void RemoveItem(Item item)
	{
		if(MainGame.Get.CutsceneRunning)
			return;
		
		if(Items.Contains(item))
		{
			Items.Remove(item);
			StartCoroutine(RemoveItemFromInv(item));

		}
	}
	
	/// <summary>
	/// No coroutine: the item is placed 0.4 to the right of the right pickup point, made
	/// non-kinematic with a small downward velocity, and its collider and rigidbody are re-enabled
	/// so it falls.
	/// </summary>
	public void DropItem(Item item)
	{
		if(Items.Contains(item))
		{
			Items.Remove(item);
			
			item.transform.position = Player.Get.pickupTransRight.position + Player.Get.transform.right * 0.4f;
			item.gameObject.SetActive(true);
			item.GetComponent<Rigidbody>().isKinematic = false;
			item.GetComponent<Rigidbody>().velocity = Vector3.down * 0.5f;
			item.GetComponent<Collider>().enabled = true;
			item.GetComponent<Rigidbody>().WakeUp();
			
		}
	}
	
	/// <summary>
	/// GUI.Window callback, run for every GUI event, so windowAlpha rises by Time.fixedDeltaTime
	/// per event and blur spread by Time.deltaTime, each until it reaches 1.
	/// </summary>
	private void InventoryWin( int WindowID )
	{
		

		if(windowAlpha < 1)
			windowAlpha += Time.fixedDeltaTime;
			
		if(Camera.main.GetComponent<BlurEffect>())
		if(Camera.main.GetComponent<BlurEffect>().blurSpread < 1)
		{
			Camera.main.GetComponent<BlurEffect>().blurSpread += Time.deltaTime;
		}
			
		Event e 			= Event.current;
		GUIStyle style = new GUIStyle( MainGame.Get.MenuSkin.GetStyle("Button") );
		
		//fixed
		GUILayout.FlexibleSpace();

		//button style
		GUI.color = Color.red;
		style.fontSize = 36;
		style.alignment = TextAnchor.MiddleCenter;
		GUILayout.Label( "INVENTORY", style );
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical(GUILayout.Width(400));
		
		GUI.color = Color.white;
		style.alignment = TextAnchor.MiddleRight;
		style.normal.textColor = Color.white;
		style.fontSize = 10;
		GUILayout.Space( 10 );
		GUILayout.Label( "CURRENTLY CARRYING", style );
		GUILayout.Label( "[DRAG & DROP] to combine marked items.");
		GUILayout.Space( 10 );
		
		// Slot index runs 0 to 27 as i = y * 7 + x; row 2, column 3 is index 17.
		int i = 0;
		
		Item clickedItem = null;
		
		for(int y = 0; y < 4; y++)
		{

			GUILayout.Space( 5 );
			GUILayout.BeginHorizontal();
			
			//loop textbox icons horizontally
				for(int x = 0; x < 7; x++)
				{
					style.normal.background = HUD.Get.SlotText;
					Texture2D icon = HUD.Get.SlotText;
					if(Items.Count > i)
					{
						// The dragged item's slot shows the empty slot texture and only tracks
						// hover, so the item looks lifted out.
						if(DraggedItem != Items[i])
						{
						icon = Items[i].icon;
						
						// Selected slots get the red background; combineSelection overrides it
						// with FastInvSlot.
						if(SelectedItem == Items[i])
							style.normal.background = HUD.Get.Red;
							
							if(combineSelection == Items[i])
							style.normal.background = HUD.Get.FastInvSlot;
						
						GUILayout.Box(	icon, style, GUILayout.Width(60), GUILayout.Height(60) );
						Rect posRect = GUILayoutUtility.GetLastRect();
						
						// The item marked by joystick is drawn 25 px offset over the cursor slot.
						if(JoystickDraggedItem && SelectedItem == Items[i])
						{
							GUI.DrawTexture(new Rect(posRect.x + 25, posRect.y + 25, posRect.width, posRect.height), JoystickDraggedItem.icon);
						
							if(Items.Count > selectedInt)
								if(JoystickDraggedItem != Items[selectedInt] && JoystickDraggedItem.CheckType(Item.PropertyType.Combinable) && Items[selectedInt].CheckType(Item.PropertyType.Combinable))
									GUI.Label( new Rect( e.mousePosition.x + 10, e.mousePosition.y - 5, 200, 30), "COMBINE?" );
						}
						
						
						
						// Items with keyhash above 0 get a strip tinted with keycol and a " #"
						// label carrying the number.
						if(Items[i].keyhash > 0)
						{
							GUI.color = Items[i].keycol;
							GUI.DrawTexture(GUILayoutUtility.GetLastRect(), HUD.Get.HudIconTitle);
							GUI.color = Color.white;
							GUIStyle keyStyle = new GUIStyle();
							keyStyle.alignment = TextAnchor.UpperCenter;
							keyStyle.fontSize = 14;
							keyStyle.padding.right = 4;
							keyStyle.padding.top = 2;
							keyStyle.normal.textColor = Color.white;
							GUI.Label(GUILayoutUtility.GetLastRect(), " #" + Items[i].keyhash, keyStyle );
							GUI.color = Color.white;
							
						}
						
						// Icons of combined children are drawn over the parent's slot.
						foreach(Item child in Items[i].CombinedItems)
						{	
							GUI.DrawTexture(posRect, child.icon);
						}
						
						// Hover is acted on only outside Layout events, since GetLastRect has no
						// real rectangle during Layout.
						if(posRect.Contains(Event.current.mousePosition))
						{

							if(Event.current.type != EventType.Layout)
							{
								selectedInt = i;
								GUI.DrawTexture(posRect, HUD.Get.SlotFocus);
								
								
								
								GUI.color = Color.white;
								// A press over a slot is only recorded here; selection and drag
								// start are decided after the grid.
								if(Input.GetMouseButton(0) && DraggedItem == null)
								{
									clickedItem = Items[i];
								}
							}
						}
						
						
						// Combinable items get a badge a quarter the slot size in its top-right
						// corner; on a 60 px slot that is 15 by 15 at x + 45, yellow for
						// parent-only items.
						if(Items[i].CheckType(Item.PropertyType.Combinable))
						{
							if(Items[i].combineParentOnly)
							{
								GUI.color = Color.yellow;
								Rect combineicon = new Rect(posRect.x + (posRect.width - (posRect.width*0.25f)), posRect.y, posRect.width *0.25f, posRect.height *0.25f);
								
								GUI.DrawTexture(combineicon, HUD.Get.SlotCombineParent);
							} else {
								GUI.color = Color.white;
								Rect combineicon = new Rect(posRect.x + (posRect.width - (posRect.width*0.25f)), posRect.y, posRect.width *0.25f, posRect.height *0.25f);
								
								GUI.DrawTexture(combineicon, HUD.Get.SlotCombine);
							}
							GUI.color = Color.white;
						}
						
						} else {
							GUILayout.Box(	icon, style, GUILayout.Width(60), GUILayout.Height(60) );
							Rect posRect = GUILayoutUtility.GetLastRect();
							if(posRect.Contains(Event.current.mousePosition))
							{
									selectedInt = i;
							}
						}
					
					} else {
						//end of tex box
						GUILayout.Button( string.Empty, style, GUILayout.Width(60), GUILayout.Height(60) );

					}
					GUILayout.Space(5);
					i++;
			}
			
		
		GUILayout.EndHorizontal();
		}
		
		
		style.normal.background = null;
		style.fontSize = 16;
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		// BREAK appears only for items with combined children and DROP for any selection; EQUIP is
		// always drawn but acts only with a selection, removing it to the hand and closing.
		if(SelectedItem && SelectedItem.GetComponent<Item>().CombinedItems.Count > 0)
		if(GUILayout.Button( "BREAK", style, GUILayout.Width(100)) )
		{
			BreakItems(SelectedItem.GetComponent<Item>());
		}
		
		if(SelectedItem)
		if(GUILayout.Button( "DROP", style, GUILayout.Width(100)) )
		{
			DropItem(SelectedItem);
			SelectedItem = null;
		}
		
		if( GUILayout.Button( "EQUIP", style, GUILayout.Width(100)) && SelectedItem != null)
		{
			RemoveItem( SelectedItem );
			Toggle();
		}
		
		
		if( GUILayout.Button( "CLOSE", style,GUILayout.Width(100)) )
			Toggle();
		
		GUILayout.EndHorizontal();
		
		style.normal.background = null;
		GUILayout.EndVertical();
		GUILayout.Space(10);
		
		// A divider, then a right column where the selected item draws its own details through
		// InventoryInfo, or blank space when none is selected.
		GUILayout.Box(HUD.Get.Breakline, GUILayout.Height(350) );
			
		GUILayout.Space(10);
			
		GUILayout.BeginVertical(GUILayout.Width(300));
		style.alignment = TextAnchor.MiddleLeft;
		GUILayout.Space( 10 );
		GUILayout.Label( "CURRENTLY SELECTED", style );
		GUILayout.Space( 10 );
		
		style.normal.background = HUD.Get.Red;
		style.fontSize = 10;
		GUILayout.BeginHorizontal();
		GUILayout.Label( "SELECTED" , style, GUILayout.Width(60));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		
		if(SelectedItem != null)
		{
			style.normal.background = null;
			style.fontSize = 16;
			SelectedItem.InventoryInfo();
		} else {
			GUILayout.FlexibleSpace();
			GUILayout.Space(120);
			GUILayout.FlexibleSpace();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		// Dragging comes after the grid so the icon is on top. A press selects the item; only a
		// MouseDrag event turns it into DraggedItem, so a plain click just selects.
		Dragging();
		if(clickedItem)
		{
			if(Event.current.type == EventType.MouseDrag)
			{
				DraggedItem = clickedItem;
			}
			SelectedItem = clickedItem;
		}
	}
	
	/// <summary>
	/// Each child loses properties gained by combining, is unparented, set to the Default layer,
	/// given back its default name and description, made targetable with its own list cleared, and
	/// goes through AddItem again; the parent is then restored the same way.
	/// </summary>
	void BreakItems(Item itm)
	{
		Debug.Log("SPLIT ITEMS!");
		foreach(Item child in itm.CombinedItems)
		{
			RemoveCombinedProps(child);
			child.transform.parent = null;
			child.gameObject.layer = LayerMask.NameToLayer("Default");
			child.description = child.defaultDescription;
			child.itemName = child.defaultName;
			child.combineChild = false;
			child.Targetable = true;
			child.CombinedItems.Clear();
			child.LateUpdate();
			MainGame.Get.transform.SendMessage("LogItemSplit", SendMessageOptions.DontRequireReceiver);
			AddItem(child);
		}
		
		RemoveCombinedProps(itm);
		itm.description = itm.defaultDescription;
		itm.itemName = itm.defaultName;
		itm.Targetable = true;
		itm.LateUpdate();
		
		// Cleared only after the loop, since changing a List while foreach walks it throws.
		itm.CombinedItems.Clear();
	}
	
	/// <summary>
	/// Finds the last Combinable property, then the last AddProperty result in it, and queues every
	/// property of that result's type on removePropList instead of deleting it, so the loop over
	/// Properties is not disturbed.
	/// </summary>
	void RemoveCombinedProps(Item itm)
	{
		ItemProperty combinedProp = null;
		
		foreach(ItemProperty prop in itm.Properties)
		{
			if(prop.type == Item.PropertyType.Combinable)
			{
				combinedProp = prop;
			}
		}
		
		ItemProperty AddedProp = null;
		
		foreach(PropertyResult Result in combinedProp.Results)
		{
			if(Result.type == Item.ResultType.AddProperty)
			{
				AddedProp = Result.prop;
			}
		}
		
		if(AddedProp != null)
		{
		for(int i = 0; i<itm.Properties.Count;i++)
			{
				if(itm.Properties[i].type == AddedProp.type)
				{	
					itm.removePropList.Add( itm.Properties[i]  );
					Debug.Log("Removed " + itm.Properties[i].type + " from " + itm.itemName);
				}
			}
		}
		Debug.Log("Done with removing");
	}
	
	/// <summary>
	/// Acts only when mother.Combine returns true: the child leaves the list and the mother becomes
	/// selected. On failure both stay listed, which the joystick path uses to play the error sound.
	/// </summary>
	void CombineItems(Item mother, Item child)
	{
		if(mother.Combine( child ))
		{
			MainGame.Get.transform.SendMessage("LogItemCombine", SendMessageOptions.DontRequireReceiver);
			Items.Remove(child);
			SelectedItem = mother;
			combineSelection = null;
			
		}
	}
	
	/// <summary>
	/// Escape closes an open window; a double-click with a selection equips it and toggles the
	/// window.
	/// </summary>
	private void LateUpdate()
	{
		
		if(InventoryOpen)
			if(MainGame.Get.CheckEscape( this ))
			Toggle();
		
		if(MyTools.DoubleClick())
		{
			if(SelectedItem != null)
			{
				RemoveItem( SelectedItem );
				Toggle();
			}
		}
		
		// Expired notifications are pruned first, then this frame's queued ones appended and the
		// queue emptied.
		PUList.RemoveAll( delegate(GUIPickup o) { return o.CheckTime(); } );
		foreach(GUIPickup added in addedItems)
		PUList.Add(added);
		addedItems.Clear();
	}
}
