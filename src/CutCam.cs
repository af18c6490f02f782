/*
 * Plays a timed cutscene shot through this object's camera. EnableObject freezes the player, hides
 * the HUD, registers this as a menu, may change the music and slow time, and starts the animation
 * when nothing is being followed. LateUpdate counts up to enableTime or a skip, then undoes all of
 * that and deactivates the object; it can also blend into the player camera over the last
 * smoothTime seconds. OnStart makes the shot begin by itself once the level has been running.
 * OnGUI draws letterbox bars, a fade in from black, and a fade out after the shot.
 */
using UnityEngine;

public class CutCam : MonoBehaviour
{
	public float enableTime = 2f;

	public float timer;

	private bool camEnabled;

	public bool OnStart;

	/// <summary>
	/// Counts up at 0.25 per second whenever the shot is not running, and drives the fade in OnGUI.
	/// </summary>
	public float fadeOut;

	public Transform followTarget;

	public bool leaveTheMusicOn;

	public bool smoothToPlayerCam;

	private Transform blendTarget;

	private float lerp;

	private bool musicEnabled = true;

	public string music = string.Empty;

	/// <summary>
	/// Values below 1 slow time during the shot; 1 or more leaves time alone.
	/// </summary>
	public float gamespeed = 1f;

	public float smoothTime = 2f;

	public bool CanBeSkipped = true;

	public bool blackbars = true;

	public CutCam()
	{
	}

	private void EnableObject()
	{
		Player.Get.GetComponent<Animator>().SetFloat("Speed", 0f);
		Player.Get.GetComponent<Animator>().SetFloat("Strafe", 0f);
		Player.Get.CinematicZoom = true;
		Player.Get.GetComponent<PlayerMovement>().StopMovement(true);
		base.transform.camera.enabled = true;
		HUD.Get.HudEnabled = false;
		this.timer = 0f;
		this.camEnabled = true;
		if (this.followTarget == null && base.animation)
		{
			base.animation.enabled = true;
			base.animation.Play();
		}
		MainGame.Get.AddMenu(this);
		if (this.music != string.Empty)
		{
			this.musicEnabled = true;
		}
		if (MainGame.Get)
		{
			MainGame.Get.CurrentTrigger = null;
		}
		if (this.musicEnabled && this.music != string.Empty && !MusicManager.Get.DisableChanging)
		{
			MusicManager.Get.StopAll();
			MusicManager.Get.ChangeSong(this.music, false);
		}
		// fixedDeltaTime is scaled with timeScale so physics steps keep pace with game time, e.g.
		// gamespeed 0.5 gives 0.01 s.
		if (this.gamespeed < 1f)
		{
			Time.timeScale = this.gamespeed;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
		}
	}

	private void Start()
	{
	}

	private void LateUpdate()
	{
		// Starting needs more than 0.5 s since level load and a timeScale above 0.1; clearing
		// OnStart keeps it to one start.
		if (this.OnStart && Time.timeScale > 0.1f && Time.timeSinceLevelLoad > 0.5f)
		{
			this.EnableObject();
			Debug.Log("Cut Cam Started!");
			this.OnStart = false;
		}
		if (this.camEnabled)
		{
			if (this.followTarget)
			{
				base.transform.LookAt(this.followTarget);
			}
			this.timer += Time.deltaTime;
			// Ends after enableTime seconds, or on escape when CanBeSkipped is set; the teardown
			// mirrors EnableObject before the object deactivates.
			if (this.timer > this.enableTime || this.CanBeSkipped && MainGame.Get.CheckEscape(this, false))
			{
				if (!this.leaveTheMusicOn && this.music != string.Empty)
				{
					MusicManager.Get.FadeOut(2f);
				}
				this.camEnabled = false;
				MainGame.Get.RemoveMenu(this);
				HUD.Get.HudEnabled = true;
				base.transform.camera.enabled = false;
				MainGame.Get.CutsceneRunning = false;
				if (this.gamespeed < 1f)
				{
					Time.timeScale = 1f;
					Time.fixedDeltaTime = 0.02f;
				}
				Player.Get.CinematicZoom = false;
				Player.Get.GetComponent<PlayerMovement>().StopMovement(false);
				if (base.GetComponent<Animation>())
				{
					base.GetComponent<Animation>().enabled = false;
				}
				base.gameObject.SetActive(false);
			}
			else if (this.music != string.Empty && MusicManager.Get.tmpSource && !MusicManager.Get.tmpSource.isPlaying && !(MusicManager.Get.lastSong == this.music) && this.musicEnabled)
			{
				MusicManager.Get.ChangeSong(this.music, false);
			}
		}
		else
		{
			this.fadeOut += Time.deltaTime * 0.25f;
		}
		if (this.smoothToPlayerCam && this.camEnabled)
		{
			if (!this.blendTarget)
			{
				Camera cam = Player.Get.Rotator.gameObject.GetComponentInChildren<Camera>();
				if (cam)
				{
					this.blendTarget = cam.transform;
					if (Player.Get && Player.Get.Rotator)
					{
						Player.Get.Rotator.GetComponent<MouseLook>().ResetCam();
					}
					Player.Get.GetComponent<PlayerMovement>().StopMovement(true);
				}
				else
				{
					// With no camera under the player's Rotator, blending is switched off for the
					// rest of the shot.
					this.smoothToPlayerCam = false;
				}
			}
			// Blending starts smoothTime seconds before the end, e.g. enableTime 5 and smoothTime
			// 2 start it at 3 s, and lerp grows to 1 over smoothTime seconds; each step also
			// starts from the current pose.
			float timeToStart = this.enableTime - this.smoothTime;
			if (timeToStart < this.timer && this.smoothToPlayerCam)
			{
				this.lerp += Time.deltaTime / this.smoothTime;
				base.transform.camera.fieldOfView = Mathf.Lerp(base.transform.camera.fieldOfView, this.blendTarget.camera.fieldOfView, this.lerp);
				base.transform.position = Vector3.Lerp(base.transform.position, this.blendTarget.position, this.lerp);
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, this.blendTarget.rotation, this.lerp);
			}
		}
	}

	private void OnGUI()
	{
		if (this.blackbars)
		{
			if (this.camEnabled)
			{
				// Fades in from full black over the first second of timer, and draws 100-pixel
				// bars at top and bottom.
				GUI.color = new Color(1f, 1f, 1f, 1f - Mathf.Clamp01(this.timer));
				GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), HUD.Get.Black);
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(0f, 0f, Screen.width, 100f), HUD.Get.Black);
				GUI.DrawTexture(new Rect(0f, Screen.height - 100, Screen.width, 100f), HUD.Get.Black);
				MainGame.Get.CutsceneRunning = true;
			}
			else if (this.fadeOut < 1f && HUD.Get && HUD.Get.Black)
			{
				// CutsceneRunning clears once fadeOut passes 0.8; alpha 1.2 minus fadeOut stays at
				// full black until fadeOut reaches 0.2, and the fade ends at 1.
				if (this.fadeOut > 0.8f)
				{
					MainGame.Get.CutsceneRunning = false;
				}
				GUI.color = new Color(1f, 1f, 1f, 1.2f - Mathf.Clamp01(this.fadeOut));
				GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), HUD.Get.Black);
				GUI.color = Color.white;
			}
		}
	}
}
