using UnityEngine;

public class BobbleHead : MonoBehaviour {
	
	public int xpAmount;
	// Use this for initialization
	void Start () {
		selectBonus ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void selectBonus() {
		
		
		// The bonus is paid once when the object starts; an xpAmount of zero gives nothing and
		// logs nothing.
		if (PlayerSkills.Get != null)
		{
			
			if ((xpAmount != 0)) 
			{
				if(MainGame.Get) MainGame.Get.logger.LogSecret();
				PlayerSkills.Get.AddExp(xpAmount);
				MainGame.Get.LeftText ("Bobblehead Bonus \n " + xpAmount + "XP");
			}
			
		}
		
	}
}
