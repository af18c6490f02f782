/*
 * Drives a rotary phone dial that floats beside the player, or beside the mind-controlled body,
 * and faces the camera. Holding the left mouse button turns the dial and picks a digit, releasing
 * it adds the digit and springs the dial back, and four digits trigger one call to MainGame.Dial.
 * Idling for three seconds, or moving more than two units from the parent, fades the dial out and
 * deactivates it. Enabling it again runs Reset, which restores the state and colours.
 */
using UnityEngine;
using System.Collections;

public class Dial : MonoBehaviour {
	
	Transform Dialer;
	TextMesh CurrentNumber;
	TextMesh AllNumbers;
	string allnumbers = string.Empty;
	int incomingNum = -1;

    AudioSource source;
    public AudioClip forwardSound;
    public AudioClip backSound;
    public AudioClip StartSound;
    public AudioClip EndSound;
    public AudioClip DialSound;

    int currentnumber;

    public int CorrectNumber = 1111;

	float rotator;

    float disableTimer;
    bool init;
	bool answered;
	bool ringing;

    /// <summary>
    /// Set once a fade-out has begun, so Update stops and the coroutine is not started twice.
    /// </summary>
    bool dying;

	// Use this for initialization
	void Start () {
		Dialer = transform.FindChild("Dial");
		CurrentNumber = transform.FindChild("CurrentNumber").GetComponent<TextMesh>();
		AllNumbers = transform.FindChild("AllNumbers").GetComponent<TextMesh>();

		init = false;
		disableTimer = 3;
        if (GetComponent<AudioSource>()) source = GetComponent<AudioSource>();
        else source = gameObject.AddComponent<AudioSource>();

		Transform helper = Instantiate(MainGame.Get.PhoneHelper, transform.position, Quaternion.identity) as Transform; 
		helper.parent = transform;
		helper.localPosition = new Vector3(-0.3f,0.15f,0);
		helper.localRotation = Quaternion.Euler(new Vector3(0,180,0));
	}

	void OnEnable()
	{
		Reset();
	}

	// Update is called once per frame
	void Update ()
	{
		if(dying) return;

        if (Player.Get.mindControlled)
        {
            if (Vector3.Distance(transform.parent.position, Player.Get.mindControlled.transform.position) > 2)
            {
                disableTimer = 3;
                init = false;
                dying = true;
                StartCoroutine(DisableObject());
            }
        }
        else
            if (Vector3.Distance(transform.parent.position, Player.Get.transform.position) > 2)
            {
                disableTimer = 3;
                init = false;
                dying = true;
                StartCoroutine(DisableObject());
            }
        

        
		if(Input.GetMouseButton(0))
		{
			// Rotation stops at 325 degrees; holding the right button as well doubles the speed.
			if(rotator < 325){
				SetAudio(forwardSound);
				if(Input.GetMouseButton(1)) rotator += Time.deltaTime * 180;
				else
				rotator += Time.deltaTime * 90;
				
				// Each digit spans 36 degrees: 108 degrees gives 4, and 324 gives 10, which is
				// shown as 0.
				currentnumber = Mathf.RoundToInt(rotator/36+1);
				if(currentnumber == 10) currentnumber = 0;
				CurrentNumber.text = string.Empty+currentnumber;

				incomingNum = currentnumber;
				
				init = true;
				disableTimer = 3;
			}
			else SetAudio(StartSound);

		}
		else 
		{
            if (source.clip != EndSound)
            SetAudio(backSound);

			if(!Input.GetMouseButton(0) && incomingNum > -1)
			{
				allnumbers += incomingNum.ToString();
				incomingNum = -1;
			}

			// Return to 0
			if(rotator > -15)
				rotator -= Time.deltaTime * 360;
			else 
			if(rotator < -15)
			{
				rotator = -15;
			SetAudio(EndSound);
			}
			else
			{
				rotator = -15;
				SetAudio(EndSound);
			}
			
			// The first digit turns "----5" into a five-character string, so the placeholder is
			// replaced by that digit alone; a fifth digit likewise starts the number over.
			if(allnumbers.Length > 4)
			{
				allnumbers = currentnumber.ToString();
			}
			

			string dash = string.Empty;
			
			// Pads with dashes to four places, so "5" shows as 555----5.
			for(int i = 0; i < 4-allnumbers.Length;i++)
			{
			dash += "-";
			}
			
			AllNumbers.text = "555-" + dash + allnumbers;
			
			if(init)
			{
                // Counts down only while the button is up and something has been dialed; the limit
                // is 10 once a call is ringing.
                disableTimer -= Time.deltaTime;
				if(disableTimer < 0)
				{
					disableTimer = 3;
					init = false;
                    dying = true;
					StartCoroutine(DisableObject());
				}
			}
			
			// The ringing flag makes this block run once per reset, and the parsed number replaces
			// the single digit in currentnumber.
			if(allnumbers.Length == 4 && !allnumbers.Contains("-") && !answered && !ringing)
			{
				if(!ringing) {
					SetAudio(DialSound);
					disableTimer = 10;
					ringing = true;
					int.TryParse(allnumbers, out currentnumber);
				}
				// A number equal to CorrectNumber is logged and not dialed; answered is set only
				// when MainGame accepts the call.
				if(CorrectNumber != currentnumber)
				{
					if(MainGame.Get.Dial(currentnumber)) {
					answered = true;
					Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
					}
				} else
					Debug.Log("Trying to dial own number.");
			}
		}
	}

    IEnumerator DisableObject()
    {
        // Play Sound
        source.clip = StartSound;
        source.Play();

        float timer = 1.0f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            foreach (SpriteRenderer rend in GetComponentsInChildren<SpriteRenderer>())
            {
                // Brightness falls from 0.5 to 0 over one second before the object is deactivated.
                rend.color = Color.white * (timer * 0.5f);
            }
            foreach (TextMesh rend in GetComponentsInChildren<TextMesh>())
            {
                rend.color = Color.white * (timer * 0.5f);
            }
            yield return null;
        }

        gameObject.SetActive(false);
    }

	void SetAudio(AudioClip clip) {
        // Once DialSound is loaded no other clip replaces it, so the ringing tone keeps playing.
        if (source.clip != clip && source.clip != DialSound)
        {
            source.Stop();
            source.clip = clip;
            source.Play();
        }
	}

	void LateUpdate() {
        // FOLLOW PLAYER
        if (Player.Get.mindControlled)
        {
            // Places the dial half a unit to the right of and one unit above the controlled body.
            transform.position = Player.Get.mindControlled.transform.position + Player.Get.mindControlled.transform.right * 0.5f + Player.Get.mindControlled.transform.up;
        }
        else
            transform.position = Player.Get.transform.position + Player.Get.transform.right * 0.5f + Player.Get.transform.up;


		// FOLLOW CAM
		transform.LookAt(Camera.main.transform);
		
		// ROTATE
		Dialer.rotation = Quaternion.Euler(Dialer.rotation.eulerAngles.x, Dialer.rotation.eulerAngles.y, rotator);
	}

	void Reset()
	{
		init = false;
		disableTimer = 3;
		allnumbers = "----";
		incomingNum = -1;

        if (GetComponent<AudioSource>())
            source = GetComponent<AudioSource>();
        else
            source = gameObject.AddComponent<AudioSource>();

        // Clearing the clip first lets SetAudio swap in StartSound even when DialSound was left
        // loaded.
        source.clip = null;
        SetAudio(StartSound);

		ringing = false;
		answered = false;

        dying = false;
        
		ResetColors();
	}

    void ResetColors()
    {
        foreach (SpriteRenderer rend in GetComponentsInChildren<SpriteRenderer>())
        {
            rend.color = Color.white * 0.65f;
        }
        foreach (TextMesh rend in GetComponentsInChildren<TextMesh>())
        {
            rend.color = Color.white * 0.65f;
        }
    }
}
