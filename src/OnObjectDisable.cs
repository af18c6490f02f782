/*
 * When this component is disabled, it switches on enableObject and switches off disableObject,
 * skipping either one if it is unassigned.
 */
using UnityEngine;

public class OnObjectDisable : MonoBehaviour
{

    public GameObject enableObject;
    public GameObject disableObject;


    void OnDisable()
    {
        if (enableObject)
        {
            enableObject.SetActive(true);
        }

        if (disableObject)
        {
            disableObject.SetActive(false);
        }
    }
}
