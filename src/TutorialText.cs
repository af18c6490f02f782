/*
 * Floating tutorial text that starts fully transparent. Within range of a visible player it plays
 * its sound once, fades in while drifting upward, and then fades out and destroys itself.
 */
using UnityEngine;

public class TutorialText : MonoBehaviour {
   
    bool fadeIn = false;
    float timer = 0;
    Color col;
    public float range = 3f;
    bool sounded = false;
    float interval = 0.5f;
	// Use this for initialization
	void Start () {
        col = new Color(1.0f, 1.0f, 1.0f, 0);
        transform.renderer.material.color = col;
	}
	
	// Update is called once per frame
	void Update () {
        if (!Player.Get)
            return;

        // The distance check runs at most every 0.2 seconds, not every frame.
        if (Time.time > interval)
        {
            interval = Time.time + 0.2f;
            if (Vector3.Distance(Player.Get.transform.position, transform.position) < range && renderer.isVisible)
            {

                if (!sounded)
                {
                    if(audio) audio.Play();
                    sounded = true;
                }

                // While the player stays in range this keeps being set again, so the fade-out only
                // progresses while the player is away or the text is off screen.
                fadeIn = true;
            }
        }

        if (timer > 0)
        {
            transform.position += transform.up * Time.deltaTime * 0.1f; 
        }

        if (fadeIn)
        {
            timer += Time.deltaTime;
            col = Color.Lerp(col, Color.white, Time.deltaTime); 
            transform.renderer.material.color = col;

            if (timer > 5)
                fadeIn = false;

        }else if (timer > 0)
        {
            // The target alpha is below zero, so alpha eventually drops under the 0.1 threshold
            // that destroys the object.
            col = Color.Lerp(col, new Color(0,0,0,-0.1f), Time.deltaTime);
            transform.renderer.material.color = col;

            if (col.a < 0.1f)
                Destroy(gameObject);
        }

	}

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, range);
    }
    
}
