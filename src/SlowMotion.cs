/*
 * At start, triggers the player's slow motion if a player exists.
 */
using UnityEngine;

public class SlowMotion : MonoBehaviour {

    void Start()
    {
        if (Player.Get)
            Player.Get.SlowMotion();
    }
    void Update()
    {

    }
}
