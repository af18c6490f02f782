/*
 * Counts Timer down while RunningClock is set, shows the remaining fraction through the clock
 * material's _Cutoff value, and destroys its object when time runs out. It also destroys itself
 * when the followed target is inactive or belongs to a disabled or dead enemy. It hides itself
 * after disblein seconds of being active and switches off its mesh renderers while the HUD is
 * hidden.
 */
using UnityEngine;

public class PieTimer : MonoBehaviour
{
    public float tmpTimer;
    public bool RunningClock;
    public GameObject ClockObj;
    public float Timer = 5f;
    public float disblein;
    public string Text = string.Empty;
    
    private float disbletmp;
    void Awake()
    {
        if (ClockObj)
            ClockObj.renderer.material.SetFloat("_Cutoff", 0.001f);
    }

    void Start()
    {
        tmpTimer = Timer;
        // With disblein left at zero the countdown never starts, so the object is never hidden
        // this way; otherwise it deactivates and rearms for its next activation.
        disbletmp = disblein;
        if (gameObject.GetComponentInChildren<TextMesh>())
        {
            gameObject.GetComponentInChildren<TextMesh>().text = Text;
        }
    }

    void Update()
    {
        if (GetComponent<FollowTargetBoundsCenter>() && GetComponent<FollowTargetBoundsCenter>().target)
        {
            if (!GetComponent<FollowTargetBoundsCenter>().target.gameObject.activeSelf)
            {
                Destroy(gameObject);
            }
            if (GetComponent<FollowTargetBoundsCenter>().target.root.GetComponent<EnemyScript>() && !GetComponent<FollowTargetBoundsCenter>().target.root.GetComponent<EnemyScript>().enabled)
            {
                Destroy(gameObject);
            }
            if (GetComponent<FollowTargetBoundsCenter>().target.root.GetComponent<EnemyScript>() && GetComponent<FollowTargetBoundsCenter>().target.root.GetComponent<EnemyScript>().state == EnemyScript.State.Dead)
            {
                Destroy(gameObject);
            }
        }
        if (disbletmp > 0 && gameObject.activeSelf)
            disbletmp -= Time.deltaTime;
        if (disbletmp < 0)
        {
            gameObject.SetActive(false);
            disbletmp = disblein;
        }
        if (RunningClock)
            Timer -= Time.deltaTime;
        if (Timer < 0.001f)
        {
            Destroy(gameObject);
        }
        if (ClockObj && ClockObj.renderer)
        {
            // For example, with Timer at 5 the start gives a ratio of 1, clamped to 0.99, so the
            // cutoff is 0.01; with 2.5 seconds left the cutoff is 0.5.
            ClockObj.renderer.material.SetFloat("_Cutoff", 1f-(Mathf.Clamp(Timer/tmpTimer,0.001f,0.99f)));


        }
        if (HUD.Get && HUD.Get.Hidden)
        {
            foreach (MeshRenderer mr in gameObject.GetComponentsInChildren<MeshRenderer>())
            {
                mr.enabled = false;
            }
        }
    }


}
