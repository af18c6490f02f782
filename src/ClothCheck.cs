using UnityEngine;

public class ClothCheck : MonoBehaviour {


	// Use this for initialization
	void Start () {
		Cloth();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Cloth() {
	// Puts the player in the "normal" clothes when this object starts.
	Player.Get.SendMessage("ChangeClothes", "normal");
	}
}
