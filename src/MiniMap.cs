/*
 * Draws the minimap texture at the bottom right while the HUD enables it, scaled by screen height.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour 
{
	public Texture Minimap;
	private float size = 256;

	void Start ()
	{
		this.GetComponent<Camera>().orthographicSize = 9;
	}

	void Update ()
	{
		// At 1080 pixels high the size is 614.4, and at 720 it is 409.6.
		float val = Screen.height;
		val/=1080;

		//Resize minimap according to screensize
		size = 512*val*1.2f;
		

	}

	void OnGUI ()
	{
		if(HUD.Check() && HUD.Get.minimap)
		{
			GUI.DrawTexture(new Rect(Screen.width-size*0.75f, Screen.height-size*0.75f, size, size),Minimap);
			GUI.DrawTexture(new Rect(Screen.width-size*0.75f, Screen.height-size*0.75f, size, size),Minimap);
		}
	}

}
