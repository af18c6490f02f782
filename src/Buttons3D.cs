/*
 * Drives a 3D text main menu while MainMenu is in its MAIN state. It shows the selected profile's
 * name with Play for a new profile or Continue otherwise, and highlights whichever TextMesh the
 * mouse ray hits. On a left click it plays a click sound and passes the hit object's name to
 * ButtonSelector. Both buttons stay hidden until a profile is selected.
 */
using UnityEngine;
 
public class Buttons3D : MonoBehaviour {
	
	Transform hover;
	Transform lastHover;
	
	public Transform TitleText;
	public Transform Continue;
	public Transform Play;
	
	// Use this for initialization
	void Start () {
		Continue.gameObject.SetActive(false);
		Play.gameObject.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () {
	
		if(MainMenu.Get && MainMenu.Get.menustate == MainMenu.MenuState.MAIN) {
			
			if(MainGame.Get.SelectedProfile != null) {
				TitleText.gameObject.SetActive(true);
				TitleText.GetComponent<TextMesh>().text = MainGame.Get.SelectedProfile.name;
				
				if(MainGame.Get.SelectedProfile.newProf) {
					Continue.gameObject.SetActive(false);
					Play.gameObject.SetActive(true);
				} else {
					Continue.gameObject.SetActive(true);
					Play.gameObject.SetActive(false);
				}
				
			}
			
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
 
	        RaycastHit hit;
	        if ( Physics.Raycast(ray, out hit) && hit.transform.GetComponent<TextMesh>() != null)
	        {
				
				// Highlight and clicking
				hit.transform.GetComponent<TextMesh>().color = Color.red;
				hover = hit.transform;
				
				// Seeds lastHover with the first hovered text so the swap check below has
				// something to compare against.
				if(lastHover == null) {	lastHover = hover; }
				
				if(Input.GetMouseButtonDown(0)) {

					Audio.Get.HudSound(Audio.Get.HudSnd_MenuClick);
					ButtonSelector(hit.transform.name);
				}
			
			
			}
			
			// The old text is dimmed to half-transparent white only once a different text is
			// hovered; hover is not cleared when the ray misses, so the last highlighted text
			// stays red.
			if(lastHover && hover && hover != lastHover) {
				lastHover.GetComponent<TextMesh>().color = new Color(1f,1f,1f,0.5f);
				lastHover = hover;
			}
			
		}
	
	}
	
	/// <summary>
	/// Picks the action by the clicked object's name; any other name does nothing.
	/// </summary>
	void ButtonSelector(string str) {
		
		switch(str) {
			
			case "TEXT_PLAY":
				MainGame.Get.saves.LevelChanged();
				MainMenu.Get.StartNewGame();
				break;
			
			case "TEXT_OPTIONS":
				Debug.Log("Options Opened");
				MainGame.Get.SelectedProfile.options.GetCurrentResolution();
				MainMenu.Get.ChangeMenu(MainMenu.MenuState.OPTIONS);
				break;
			
			case "TEXT_QUIT":
				Application.Quit();
				break;
			
			case "TEXT_CONTINUE":
				MainGame.Get.saves.LoadGame(MainGame.Get.SelectedProfile.data.LastSave);
				break;
			
			case "TEXT_PROFILES":
				MainMenu.Get.ChangeMenu(MainMenu.MenuState.PROFILE);
				break;
			
			case "TEXT_LOAD":
				MainMenu.Get.ChangeMenu(MainMenu.MenuState.LOAD);
				break;
			
			
		}
		
		
	}
}
