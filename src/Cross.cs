/*
 * Turns an item into a cross that reacts to the player nearby. While the Item's CheckAnimDone is
 * false and CheckCross finds the player within 2.5 units horizontally and in sight, it spawns a
 * cross mesh with a light and sound, sets the player's crossDisable flag and pulses a red glow
 * that speeds up as the player comes closer. The RayCheck coroutine updates visibility every 0.2
 * s, and Update reads it through CheckCross. When the player leaves range or sight, the flag is
 * cleared and the light fades until the mesh is destroyed. An optional floor decal shows the
 * radius.
 */
using System;
using System.Collections;
using UnityEngine;

public class Cross : MonoBehaviour
{
	/// <summary>
	/// Range in world units on the horizontal plane; the decal is scaled to the diameter, 5 units.
	/// </summary>
	private float radius = 2.5f;

	/// <summary>
	/// Last horizontal distance to the player, written by CheckCross and used for pulse speed and
	/// audio pitch.
	/// </summary>
	private float cdist;

	private float pulse;

	private bool falling;

	private Transform CrossMesh;

	public GameObject RadiusIndicator;

	public Renderer myrend;

	private LayerMask floorLayer;

	private bool disableByCross;

	private bool visible;

	private bool done;

	public Cross()
	{
	}

	private void Start()
	{
		if (this.myrend == null)
		{
			this.myrend = base.GetComponentInChildren<MeshRenderer>();
		}
		if (MainGame.Get.RadiusIndicator)
		{
			this.CalcIndi();
		}
		base.StartCoroutine(this.RayCheck());
	}

	private void CalcIndi()
	{
		if (!this.RadiusIndicator)
		{
			this.RadiusIndicator = (UnityEngine.Object.Instantiate(MainGame.Get.RadiusIndicator, base.transform.position, Quaternion.LookRotation(Vector3.down)) as GameObject);
		}
		// Mask with only the Floors layer bit set, so the ray below hits floors alone.
		this.floorLayer = 1 << LayerMask.NameToLayer("Floors");
		RaycastHit hit;
		if (Physics.Raycast(base.transform.position, Vector3.down, out hit, 5f, this.floorLayer))
		{
			this.RadiusIndicator.transform.localScale = Vector3.one * (this.radius * 2f);
			// The decal sits at the floor hit found within 5 units below, lifted 0.03 on every
			// axis so it draws above the floor.
			this.RadiusIndicator.transform.position = hit.point + Vector3.one * 0.03f;
			this.RadiusIndicator.SetActive(true);
		}
		else
		{
			this.RadiusIndicator.SetActive(false);
		}
	}

	private void Update()
	{
		if (!base.GetComponent<Item>().CheckAnimDone() && this.CheckCross())
		{
			// The first frame in range only spawns the mesh with its light at zero and returns;
			// the glow starts on the next frame.
			if (this.CrossMesh == null)
			{
				this.CrossMesh = (UnityEngine.Object.Instantiate(MainGame.Get.CrossMesh, base.transform.position + base.transform.forward * 0.1f, Quaternion.identity) as Transform);
				this.CrossMesh.transform.parent = base.transform;
				this.CrossMesh.light.intensity = 0f;
				this.myrend.material.SetColor("_GlowColor", Color.black);
				return;
			}
			if (!this.CrossMesh.light.enabled)
			{
				this.CrossMesh.light.enabled = true;
			}
			this.disableByCross = true;
			Player.Get.pSkills.crossDisable = true;
			// done keeps the stat to one report per Cross, keyed by the transform's hash.
			if (!this.done)
			{
				Achievements.Get.SetStat("ACH_CROSS", 1f, base.transform.GetHashCode());
				this.done = true;
			}
			if (this.CrossMesh.light)
			{
				this.CrossMesh.light.intensity = 0.25f + this.pulse * 0.25f;
				// Pitch rises as the player nears, e.g. cdist 2 gives 2 and cdist 0 gives 3.
				this.CrossMesh.audio.pitch = (6f - this.cdist) * 0.5f;
				if (this.RadiusIndicator)
				{
					this.RadiusIndicator.renderer.material.SetColor("_TintColor", Color.Lerp(Color.black, Color.red, this.pulse));
				}
				this.myrend.material.SetColor("_GlowColor", Color.Lerp(Color.black, Color.red, this.pulse));
				this.myrend.material.SetFloat("_GlowStrength", 5f);
				// pulse swings between about 0 and 1, faster when closer, e.g. at cdist 1 it
				// rises at 8/s and falls at 6/s.
				if (!this.falling)
				{
					this.pulse += Time.deltaTime * ((5f - this.cdist) * 2f);
					if (this.pulse > 1f)
					{
						this.falling = true;
						return;
					}
				}
				else
				{
					this.pulse -= Time.deltaTime * ((5f - this.cdist) * 1.5f);
					if (this.pulse < 0f)
					{
						this.falling = false;
					}
				}
			}
			else
			{
				this.myrend.material.SetColor("_GlowColor", Color.black);
				this.myrend.material.SetFloat("_GlowStrength", 0f);
			}
		}
		else
		{
			// disableByCross records that this cross set crossDisable, so only this cross clears
			// it.
			if (this.disableByCross)
			{
				this.disableByCross = false;
				Player.Get.pSkills.crossDisable = false;
			}
			if (this.CrossMesh != null)
			{
				this.myrend.material.SetColor("_GlowColor", Color.Lerp(Color.red, Color.black, Time.deltaTime * 10f));
				this.CrossMesh.light.intensity -= Time.deltaTime;
				if (this.RadiusIndicator)
				{
					this.RadiusIndicator.renderer.material.SetColor("_TintColor", Color.Lerp(Color.red, Color.white, Time.deltaTime * 10f));
				}
				// The light loses one unit of intensity per second, and the mesh is destroyed once
				// it reaches zero; CrossMesh then compares equal to null and the glow is held
				// black.
				if (this.CrossMesh.light.intensity <= 0f)
				{
					UnityEngine.Object.Destroy(this.CrossMesh.gameObject);
				}
			}
			else
			{
				this.myrend.material.SetColor("_GlowColor", Color.black);
			}
			// Subtracting white lowers every tint channel, alpha included, by 0.25 per second
			// until alpha is 0.1 or less.
			if (this.RadiusIndicator && this.RadiusIndicator.renderer.material.GetColor("_TintColor").a > 0.1f)
			{
				this.RadiusIndicator.renderer.material.SetColor("_TintColor", this.RadiusIndicator.renderer.material.GetColor("_TintColor") - Color.white * Time.deltaTime * 0.25f);
			}
		}
	}

	private void OnBecameInvisible()
	{
		if (this.CrossMesh)
		{
			UnityEngine.Object.Destroy(this.CrossMesh.gameObject);
		}
	}

	private bool CheckCross()
	{
		if (!Player.Get)
		{
			return false;
		}
		// Distance between the xz() values of both positions, so the test uses cdist rather than
		// full 3D distance.
		this.cdist = Vector3.Distance(base.transform.position.xz(), Player.Get.transform.position.xz());
		return this.cdist < this.radius && this.visible;
	}

	private IEnumerator RayCheck()
	{
		// Loops until the component is destroyed; the player counts as seen if either the head or
		// the main camera has no wall between it and the cross.
		while (this != null)
		{
			if (!Physics.Linecast(base.transform.position, Player.Get.Head.position, MainGame.Get.WallsMask))
			{
				this.visible = true;
			}
			else if (!Physics.Linecast(base.transform.position, UnityEngine.Camera.main.transform.position, MainGame.Get.WallsMask))
			{
				this.visible = true;
			}
			else
			{
				this.visible = false;
			}
			if (this.RadiusIndicator)
			{
				if (this.visible && !this.RadiusIndicator.activeInHierarchy)
				{
					this.RadiusIndicator.SetActive(true);
				}
				else if (!this.visible && this.RadiusIndicator.activeInHierarchy)
				{
					this.RadiusIndicator.SetActive(false);
				}
			}
			// Visibility is checked five times a second rather than every frame.
			yield return new WaitForSeconds(0.2f);
		}
		Debug.Log("Cross destroyed, ending routine.");
		yield break;
	}
}
