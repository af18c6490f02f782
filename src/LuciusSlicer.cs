using UnityEngine;

/// <summary>
/// Debug weapon, added to the main camera from the debug menu: a left click slices the enemy
/// under the mouse at the point that was hit. Clicks on the menus are not shots.
/// </summary>
public class LuciusSlicer : MonoBehaviour
{
	public float range = 1000f;

	private void Update()
	{
		if (MainMenu.Get && MainMenu.Get.state != MainMenu.State.GAME)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			this.Slice();
		}
	}

	/// <summary>
	/// Enemy colliders sit on the bones, so the EnemyScript is looked up on the hit's root.
	/// </summary>
	private void Slice()
	{
		if (!Camera.main)
		{
			return;
		}
		RaycastHit hit;
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(r, out hit, range))
		{
			EnemyScript enemy = hit.transform.root.GetComponent<EnemyScript>();
			if (enemy)
			{
				enemy.Slice(hit.point, false);
			}
		}
	}
}
