/*
 * Keeps a text mesh two units above a target and turned toward the camera. The text fades in after
 * SetText and fades out after about two thirds of a second, or after DisableText, then the
 * component disables itself.
 */
using UnityEngine;

public class PersonText : MonoBehaviour
{
    bool fadeIn = false;
    public Transform target;
    public Color col;
    float timer;

    void Start()
    {
		// Flips X so the text is not mirrored once LookAt points its forward axis at the camera,
		// and unparents it so only the target moves it.
		transform.localScale = new Vector3(-1,1,1);
        transform.parent = (null);
        col = new Color(0, 0, 0, 0);
        transform.renderer.material.color = col;
    }

    void Update()
    {
        transform.position = target.transform.position + (Vector3.up * 2);
        transform.LookAt(Camera.main.transform.position);
        if (fadeIn)
        {
            timer += Time.deltaTime * 3;
            if (timer > 0.5f)
            {
                col = Color.Lerp(col, Color.white, Time.deltaTime);
                transform.renderer.material.color = col;
            }
            if (timer > 2)
                fadeIn = false;
        }
        else
        {
            
            // Lerping toward an alpha below zero lets the alpha actually cross zero and disable
            // the component; a target of exactly zero would only be approached.
            col = Color.Lerp(col, new Color(0, 0, 0, -0.1f), Time.deltaTime);
            transform.renderer.material.color = col;
            if (col.a < 0.0f)
            {
                enabled = false;
            }
        }
    }

    public void SetText(string text)
    {
        enabled = true;
        GetComponent<TextMesh>().text = text;
        fadeIn = true;
        timer = 0;
    }

    public void DisableText()
    {
        fadeIn = false;
        timer = 0;
    }

}
