/*
 * Keeps the root renderer on while OnWillRenderObject keeps firing and for half a second after its
 * last call, then turns it off.
 */
using UnityEngine;

public class SkinnedCullingTest : MonoBehaviour
{
    public bool beingrendered = true;
    float stopRendering = 0.5f;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (beingrendered)
        {
            transform.root.renderer.enabled = true;
            // Counts down from 0.5 s, and each OnWillRenderObject call resets it, so the renderer
            // goes off only after 0.5 s without a call.
            stopRendering -= Time.deltaTime;
            if (stopRendering < 0f)
            {
                beingrendered = false;
                stopRendering = 0.5f;
            }
        }
        else
        {
            transform.root.renderer.enabled = false;
        }
    }

    private void OnWillRenderObject()
    {
        beingrendered = true;
        stopRendering = 0.5f;
    }
}
