using UnityEngine;

/// <summary>
/// Draws what an enemy can see as a fan on the floor in front of it, cut short by walls, with
/// MainGame's visibility material. It sits on the enemy's hips and goes when the enemy dies.
/// </summary>
public class DrawFieldOfView : MonoBehaviour
{
	// The enemy's sight: 65 degrees to each side, 6.5 units far, as EnemyScript detects.
	private float angle = 65f;
	private float distance = 6.5f;
	private int segments = 16;
	private Mesh mesh;

	void Update()
	{
		if (!MainGame.Get || !MainGame.Get.visibilityMaterial)
		{
			return;
		}
		if (HUD.Get && !HUD.Check())
		{
			return;
		}
		Transform body = transform.root;
		if (!mesh)
		{
			mesh = new Mesh();
		}
		// The fan lies just above the floor under the hips, opening along the body's facing.
		Vector3 origin = new Vector3(transform.position.x, body.position.y + 0.05f, transform.position.z);
		Vector3 forward = new Vector3(body.forward.x, 0f, body.forward.z).normalized;

		Vector3[] verts = new Vector3[segments + 2];
		int[] tris = new int[segments * 3];
		verts[0] = origin;
		for (int i = 0; i <= segments; i++)
		{
			float a = -angle + 2f * angle * i / segments;
			Vector3 dir = Quaternion.AngleAxis(a, Vector3.up) * forward;
			float reach = distance;
			RaycastHit hit;
			if (Physics.Raycast(origin, dir, out hit, distance, MainGame.Get.WallsMask))
			{
				reach = hit.distance;
			}
			verts[i + 1] = origin + dir * reach;
			if (i < segments)
			{
				tris[i * 3] = 0;
				tris[i * 3 + 1] = i + 1;
				tris[i * 3 + 2] = i + 2;
			}
		}
		mesh.vertices = verts;
		mesh.SetTriangles(tris, 0);
		Graphics.DrawMesh(mesh, Matrix4x4.identity, MainGame.Get.visibilityMaterial, 0);
	}
}
