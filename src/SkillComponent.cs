/*
 * When cremate is set, Cremate spawns the game's cremate effect here, deactivates this object's
 * whole root hierarchy and gives the player 5 experience.
 */
using UnityEngine;

public class SkillComponent : MonoBehaviour {
	public bool cremate = true;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Cremate (int levels) {
		if(cremate) {
			Instantiate(MainGame.Get.CremateEffect,transform.position,Quaternion.identity);
			gameObject.transform.root.gameObject.SetActive(false);
			Debug.Log("This ragdoll got cremated.");
			Player.Get.pSkills.AddExp(5);	// 5 EXP for the player
		}
	}
}
