/*
 * Scrolls the normal map of every material vertically by 0.1 UV per second of game time.
 */
using UnityEngine;

public class OffsetNormals : MonoBehaviour
{
	private void Start()
	{
	}
	private void Update()
	{
		Material[] materials = base.renderer.materials;
		for (int i = 0; i < materials.Length; i++)
		{
			Material material = materials[i];
			material.SetTextureOffset("_BumpMap", new Vector2(0f, Time.time * 0.1f));
		}
	}
}
