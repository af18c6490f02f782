using UnityEngine;

public class ClothHandler : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	
		// Registers this object's InteractiveCloth with MainGame's Cloths list on start.
		MainGame.Get.Cloths.Add(GetComponent<InteractiveCloth>());
		
	}
	


}
