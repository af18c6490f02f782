/*
 * Turns this object's camera into an overhead map that starts disabled 10 units above the player.
 * Update opens or closes the map on the Map button or MainGame's escape check, and writes mapOpen
 * to MainGame.Get.MapOpen every frame. While the map is open it pans with the middle mouse button,
 * eases toward the pan target and zooms. Toggle reads mapOpen before flipping it, switches fog,
 * HUD, player mLook and the main camera's blur, and re-centres on the player each time the map
 * opens.
 */
using UnityEngine;

public class Map : MonoBehaviour {

	public Texture MapTexture;
	public bool mapOpen = false;

	private float zoom = 1f/4f;
	private float nextZoom = 1f/4f;
	private Vector3 newPos = Vector3.zero;

	/*Function that is called when the game is loaded*/
	void Start () {
		GetComponent<Camera>().enabled = false;

		//start its position by where the player is and go a little up
		newPos = new Vector3(Player.Get.transform.position.x,Player.Get.transform.position.y+10f, Player.Get.transform.position.z);
		transform.position = newPos;
	}
	
	/*Function that is called every frame*/
	void Update () {
		if(!MainGame.Get)
             return;

		//Press select on map button to toggle map
		if(MainGame.Get.input.GetButtonDown("Map") || MainGame.Get.CheckEscape(this))
		{
			Toggle();
		}		

		if(mapOpen)
		{
			//Scroll map
			if (Input.GetMouseButton(2))
			{
				// Dragging moves the target opposite to the mouse, with screen Y mapped to world
				// Z.
				newPos-= new Vector3(Input.GetAxis("Mouse X"), 0, Input.GetAxis("Mouse Y"))*Time.deltaTime*100;
			}

			transform.position = Vector3.Lerp(transform.position,newPos, Time.deltaTime*3);

			Zooming();
		}

		MainGame.Get.MapOpen = mapOpen;
	}

	void Zooming()
	{
		if(Input.GetAxis("Mouse ScrollWheel") != 0)
			nextZoom-= Input.GetAxis("Mouse ScrollWheel");

		if(Mathf.Abs(zoom - nextZoom) > 0.001f)
			zoom = Mathf.Lerp(zoom, nextZoom, Time.deltaTime * 3);
		else
			zoom = nextZoom;

		// nextZoom has a floor of 0.05, and on a frame where it is raised to that floor no size is
		// set. Otherwise orthographicSize is 50 times zoom, so the starting 0.25 gives 12.5, and
		// reaching 50 caps the size with both zoom values reset to 1.
		if(nextZoom < 0.05f)
			nextZoom = 0.05f;
		else
		{
			if((50f * zoom) < 50)
				camera.orthographicSize = (50f * zoom);
			else
			{
				camera.orthographicSize = 50;
				zoom = 1;
				nextZoom = 1;
			}
		}
	}

	void Toggle()
	{
		if(mapOpen)
		{
			MainGame.Get.RemoveMenu(this);
			RenderSettings.fog = true;
			GetComponent<Camera>().enabled = false;
			HUD.Get.HudEnabled = true;
			Player.Get.mLook = true;
			if(Camera.main.GetComponent<BlurEffect>())
				Camera.main.GetComponent<BlurEffect>().enabled = false;
		}
		else
		{
			MainGame.Get.AddMenu(this);
			RenderSettings.fog = false;

			newPos = new Vector3(Player.Get.transform.position.x,Player.Get.transform.position.y+10f, Player.Get.transform.position.z);
			GetComponent<Camera>().enabled = true;
			HUD.Get.HudEnabled = false;
			Player.Get.mLook = false;
			if(Camera.main.GetComponent<BlurEffect>())
				Camera.main.GetComponent<BlurEffect>().enabled = true;
		}
		mapOpen = !mapOpen;
	}
	
	void OnGUI()
	{
		if(mapOpen)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), MapTexture, ScaleMode.ScaleAndCrop);
			GUI.DrawTexture(new Rect(Screen.width-300, Screen.height/2, 256, 128), HUD.Get.MapHelper);
		}
	}
}
