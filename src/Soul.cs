/*
 * Drifts toward the player, or toward the main camera when there is no player. On arrival it
 * spawns DestroyObj, removes itself and levels the player up.
 */
using UnityEngine;

public class Soul : MonoBehaviour
{
    public Transform DestroyObj;
    private Transform target;

    void Start()
    {
        if (Player.Get)
            target = Player.Get.transform;
        else
            target = Camera.main.transform;
    }

    void Update()
    {
        // Each frame the Slerp covers half of deltaTime's share of the remaining gap, and within
        // 0.2 units the soul counts as arrived.
        transform.position = Vector3.Slerp(transform.position, target.position, Time.deltaTime * 0.5f);
        if (Vector3.Distance(transform.position, target.position) < 0.2f)
        {
            Instantiate(DestroyObj, transform.position, transform.rotation);
            Destroy(gameObject);
            if (Player.Get)
                Player.Get.LevelUp();
        }
    }
}
