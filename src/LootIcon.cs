using UnityEngine;

/// <summary>
/// Draws an icon over an item on screen: loot dropped by the dead, or a compelling item's special
/// icon. Unless showsThroughWalls is set, a wall between the camera and the item hides it.
/// </summary>
public class LootIcon : MonoBehaviour
{
	public Texture2D icon;
	public bool showsThroughWalls = true;
	private float size = 32f;

	void OnGUI()
	{
		if (!icon || !Camera.main || !MainGame.Get)
		{
			return;
		}
		if (HUD.Get && !HUD.Check())
		{
			return;
		}
		Vector3 center = collider ? collider.bounds.center : transform.position;
		Vector3 screen = Camera.main.WorldToScreenPoint(center);
		// Behind the camera.
		if (screen.z <= 0f)
		{
			return;
		}
		if (!showsThroughWalls && Physics.Linecast(Camera.main.transform.position, center, MainGame.Get.WallsMask))
		{
			return;
		}
		// GUI y runs down from the top of the screen.
		GUI.DrawTexture(new Rect(screen.x - size / 2f, Screen.height - screen.y - size / 2f, size, size), icon);
	}
}
