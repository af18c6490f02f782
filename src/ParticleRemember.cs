/*
 * Drives a pouring particle system on a held container, treating the system's playback time as the
 * amount poured. Holding Select, or leaking after Break, plays emission and a looping pour sound.
 * Releasing stops emission and pauses the system after a second. Once the time comes within half a
 * second of the duration, the container counts as empty. Load and the Get properties restore and
 * expose the time, emptiness and leak state.
 */
using UnityEngine;

public class ParticleRemember : MonoBehaviour
{
    public float currentTime = 0;
    bool empty;
    AudioSource audiosource;
    bool leaking;
    bool pressed;
    public float multiplier;
    float smalldelay = 1f;
    void Start()
    {
        if (Audio.Get && audiosource == null)
        {
            audiosource = gameObject.AddComponent<AudioSource>();
            audiosource.clip = Audio.Get.HudSnd_LiquidPour;
            audiosource.loop = true;
        }
    }


    void Refill()
    {

        // Rewinding the system time to zero is what makes the container full again, since fullness
        // is read from that time.
        particleSystem.time = 0;
        currentTime = 0;
        empty = false;
        Debug.Log("Refill");
        MainGame.Get.WorldText("FULL", transform.position, 2f, 1f, Color.green);
    }

    public void Load(float pt, float ct, bool e, bool broken)
    {
        leaking = broken;
        particleSystem.time = pt;
        currentTime = ct;
        empty = e;
    }

    public float GetParticleTime
    {
        get
        {
            return particleSystem.time;
        }
    }
    public float GetCurrentTime
    {
        get
        {
            return currentTime;
        }
    }

    public bool GetEmpty
    {
        get
        {
            return empty;
        }
    }
    public bool GetLeak
    {
        get
        {
            return leaking;
        }
    }

    void OnEnable()
    {
        // Starts paused and resumes from the saved time, so reactivating the object does not
        // restart pouring from full.
        particleSystem.Pause();
        if (currentTime > 0)
        {
            particleSystem.time = currentTime;
        }
    }

    void Update()
    {
        if (empty)
            return;

        // Hides itself when the player switches to another item, unless it is leaking, which keeps
        // it pouring on its own.
        if (Player.Get.SelectedItem != transform.parent && !leaking)
        {
            Debug.Log(Player.Get.SelectedItem + " : " + transform.parent);
            transform.gameObject.SetActive(false);
        }
        if (MainGame.Get.input.GetButton("Select") || leaking)
        {
            pressed = true;
            if (!particleSystem.isPlaying)
            {
                particleSystem.Play();
            }
            if (!audiosource.isPlaying)
            {
                audiosource.Play();
            }
            particleSystem.enableEmission = true;
        }
        else if (particleSystem.isPlaying)
        {
            pressed = false;
            particleSystem.enableEmission = false;
            // Counts one second after release before pausing, so particles already emitted keep
            // moving; the countdown then resets for the next release.
            smalldelay -= Time.deltaTime;
            if (smalldelay < 0)
            {
                particleSystem.Pause();
                smalldelay = 1f;
            }
            if (audiosource.isPlaying)
            {
                audiosource.Pause();
            }
        }
        currentTime = particleSystem.time;
        // For example, a 10-second system counts as empty at 9.5 seconds; from then on Update
        // returns early until Refill or Load clears the flag.
        if (currentTime >= particleSystem.duration - 0.5f)
        {
            MainGame.Get.WorldText("EMPTY", transform.position, 2f, 1f, Color.red);
            if (audiosource.isPlaying)
            {
                audiosource.Pause();
            }
            empty = true;
        }
    }

    void OnGUI()
    {
        // Draws the OPEN prompt and the fill gauge only while the player holds the parent item.
        if (Player.Get && Player.Get.SelectedItem == transform.parent)
        {

            Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position);

            Rect r = new Rect(
                screenPos.x - 15,
                Screen.height - screenPos.y - 35,
                100,
                100);


            GUILayout.BeginArea(r);
            GUIStyle newStyle = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
            newStyle.fontSize = 20;
            newStyle.normal.textColor = Color.white;
            newStyle.normal.background = null;
            newStyle.alignment = TextAnchor.MiddleRight;
            GUILayout.BeginHorizontal();

            GUIH.LabelShd("OPEN", newStyle);
            if (pressed)
                GUI.color = Color.white;
            else
                GUI.color = Color.white * 0.75f;
            MainGame.Get.input.GetButtonImage("Select");
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
            // Fraction already poured. The red bar starts 50 times this many pixels down, so at
            // 0.4 it fills the lower 30 of 50 pixels, showing what remains.
            multiplier = particleSystem.time / particleSystem.duration;
            if (particleSystem.isPlaying)
                GUI.color = Color.white;
            else
                GUI.color = Color.white * 0.5f;
            GUI.DrawTexture(new Rect(screenPos.x + 85, Screen.height - screenPos.y - 50f, 10f, 50f), HUD.Get.Black);
            GUI.DrawTexture(new Rect(screenPos.x + 85, Screen.height - screenPos.y - 50f + (50f * multiplier), 10f, (50f - (50f * multiplier))), HUD.Get.Red);
        }
    }
    public void Break()
    {
        leaking = true;
    }
}
