/*
 * Keeps one sprite per player lifeline as children of this object. It adds a copy of the Lifeline
 * template when the player gains a lifeline and explodes the last sprite when the player loses
 * one. Each frame the sprites are laid out in a row based on the screen aspect. The current
 * explosion and the removed sprite fade out and are destroyed after two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteHud : MonoBehaviour 
{
    public Transform Lifeline;
    public Transform explosion;
    public List<Transform> Lifelines = new List<Transform>();
    float Timer = 0f;
    int current;

    float explosionTimer;
    Transform currentExplosion;
    Transform TempLifeline;
	// Use this for initialization
	void Start () 
    {
        // The template stays inactive, and only its clones are shown.
        Lifeline.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
    {
        // At most one sprite is added or removed per frame, so a larger change in lifelines
        // catches up over several frames.
        if (Player.Get.Lifelines > Lifelines.Count)
        {
            Transform go = Instantiate(Lifeline, transform.position, Quaternion.identity) as Transform;
            go.transform.parent = transform;
            go.localScale = Vector3.one * 0.5f;
            go.transform.position = new Vector3(2.5f, 1.75f, 0f);
            go.transform.rotation = Quaternion.Euler(0, 180, 0);
            go.gameObject.SetActive(true);
            Lifelines.Add(go);
        }
        else if (Lifelines.Count > Player.Get.Lifelines)
        {
            Explode();
        }

        //Positioning
        int i = 0;
        foreach (Transform tf in Lifelines)
        {
            // Sprites run right to left, 0.04 apart, from an x set by the aspect ratio. For
            // example, at aspect 1.6 the first sits at 0.24 and the second at 0.20.
            tf.transform.localPosition = new Vector3(0.15f * Camera.main.aspect - (i++ * 0.04f), 2f, 1.5f);
        }

        if (currentExplosion)
        {
            currentExplosion.localPosition = new Vector3(0.265f * Camera.main.aspect - (Lifelines.Count + 2) * 0.039f, 0.175f, -0.5f);
            currentExplosion.localScale = Vector3.one;
            currentExplosion.localRotation = Quaternion.Euler(0, 180,0);
            // Subtracting white lowers every channel, alpha included, by half of deltaTime. A
            // fully opaque sprite is therefore fully faded after two seconds, which is when the
            // timer removes it.
            currentExplosion.GetComponent<SpriteRenderer>().color -= Color.white * Time.deltaTime * 0.5f;
            TempLifeline.GetComponent<SpriteRenderer>().material.color -= Color.white * Time.deltaTime * 0.5f;
            explosionTimer += Time.deltaTime;

            if (explosionTimer > 2f)
            {
                explosionTimer = 0f;
                Destroy(currentExplosion.gameObject);
                Destroy(TempLifeline.gameObject);
            }
        }
	}

    /// <summary>
    /// Moves the last lifeline sprite into TempLifeline and spawns an explosion. Any explosion or
    /// sprite still fading is destroyed first, so only one fades at a time.
    /// </summary>
    public void Explode()
    {
        if (currentExplosion)
        {
            Destroy(currentExplosion.gameObject);
        }
        
        if (TempLifeline != null)
        {
            Destroy(TempLifeline.gameObject);
        }

        TempLifeline = Lifelines[Lifelines.Count - 1];
        Lifelines.RemoveAt(Lifelines.Count - 1);
        Transform go = Instantiate(explosion, transform.position, Quaternion.identity) as Transform;        
        go.gameObject.SetActive(true);
        go.transform.parent = transform;
        go.transform.position = new Vector3(2.5f, 1.75f, 0f);
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        go.transform.localPosition = new Vector3(0.28f * Camera.main.aspect - ((Lifelines.Count-1) * 0.04f), 0.275f, -0.5f);
        go.transform.localRotation = Quaternion.Euler(0, 180, 0);
        currentExplosion = go;
    }
	
}
