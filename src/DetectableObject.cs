/*
 * Marks a spot that announces itself to the game. Every two seconds of unscaled time it spawns or
 * refreshes an icon and reports death, danger or a supernatural event to MainGame. An enemy
 * entering its trigger gets the same kind of reaction directly. Between reports the icon shrinks
 * toward half size, and the object keeps snapping to its target.
 */
using UnityEngine;

public class DetectableObject : MonoBehaviour {

	
	public enum DetectType
	{
		SUPERNATURAL,
		DEATH,
		DANGER		
	}
	
	public DetectType detectiontype = DetectType.DEATH;
	
	public float nextCheck;
	
	public Transform icon;
	public Transform target;

	Transform navblock;

	public bool DetectFromInsideOnly;

	public GameObject[] enableThese;
	
	// Use this for initialization
	void Start () {
		// Without an assigned target, the object follows its parent, or stays on itself if it has
		// none.
		if(!target){
			if(transform.parent) target = transform.parent;
			else
			target = transform;
		}

	}


	// Update is called once per frame
	void Update ()
	{
		// Objects with this flag react only through the trigger.
		if(DetectFromInsideOnly) return;
		nextCheck -= Time.unscaledDeltaTime;
		Detection();
	}

	void Detection() {
		if(nextCheck < 0){
			if(icon == null) {
				icon = Instantiate(MainGame.Get.DeathIcon, transform.position+(Vector3.up*0.25f), Quaternion.identity) as Transform;
				if(icon.GetComponent<FollowTargetBoundsCenter>()) icon.GetComponent<FollowTargetBoundsCenter>().target = transform;
			}
			nextCheck = 2;
			switch(detectiontype) {
			case DetectType.DANGER:
				 icon.localScale = Vector3.one;
				if(MainGame.Get) MainGame.Get.DangerCheck(transform, 5);

				// The nav block is created once and then kept.
				if(navblock == null)
					navblock = MainGame.Get.SetNavBlock(transform, 2 , 5);

				break;
			case DetectType.SUPERNATURAL:
				 icon.localScale = Vector3.one;
				if(MainGame.Get) MainGame.Get.Supernatural(transform.position, 5, false);
				break;
			case DetectType.DEATH:
				icon.localScale = Vector3.one;
				// The sound plays only while the icon's renderer is shown.
				if(icon.renderer.enabled && audio) audio.Play();
				if(MainGame.Get) MainGame.Get.Death(transform, 5, false);
				break;
			}
		} else     
		if(icon)
		{
			if(icon.localScale.y > 0.5f)
				icon.localScale -= Vector3.one * Time.deltaTime;
		}

		if(target) transform.position = target.position;
			
	}
	
	void OnTriggerEnter(Collider other) {
		
		// Only colliders whose root carries an EnemyScript count. Resetting the timer delays the
		// next periodic report by two seconds.
		if(!other.transform.root.gameObject.GetComponent<EnemyScript>()) return;

		nextCheck = 2;

		if(enableThese != null)
		foreach(GameObject g in enableThese)
			g.SetActive(true);

		switch(detectiontype) {
		case DetectType.DANGER:
			other.SendMessageUpwards("Danger", transform, SendMessageOptions.DontRequireReceiver);
			if(navblock == null)
				navblock = MainGame.Get.SetNavBlock(transform, 2 , 5);
			break;
		case DetectType.SUPERNATURAL:
			if(icon) icon.localScale = Vector3.one;
			if(MainGame.Get)
			 {
				EnemyScript enemy = other.transform.root.transform.GetComponent<EnemyScript>();
				if(!enemy) return;
				// Busy enemies and enemies in the tutorial state ignore the event.
				if(enemy.BusyStates()) return;
				if(enemy.state == EnemyScript.State.Tutorial) return;
					other.transform.root.transform.GetComponent<EnemyScript>().Supernatural(transform.position);
			 }
			break;
		case DetectType.DEATH:
			 if(icon) icon.localScale = Vector3.one;
			if(icon && icon.renderer.enabled && audio) audio.Play();
			if(MainGame.Get) MainGame.Get.Death(transform, 5, false);
			break;
		}
	}
}
