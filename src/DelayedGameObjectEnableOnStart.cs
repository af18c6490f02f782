/*
 * Counts down from startTime each time the component starts or is enabled, then activates obj
 * once, or deactivates it when disableInstead is set.
 */
using UnityEngine;

public class DelayedGameObjectEnableOnStart : MonoBehaviour {

    public float startTime = 12;
    public float timer = 1;
    public GameObject obj;
    public bool disableInstead;
    

    void Start()
    {
        timer = startTime;
    }

    void Update()
    {
        if (timer < 0) return;
        timer -= Time.deltaTime;
        CountDown();
    }

    void OnEnable()
    {
        Start();
    }

    public void CountDown()
    {
        if (timer < 0)
        {
            if(disableInstead)
                obj.SetActive(false);
            else
                obj.SetActive(true);
        }
    }

}
