/*
 * Calls the method named by Message on this GameObject's components whenever a Door-layer collider
 * enters its trigger; missing receivers are ignored.
 */
using UnityEngine;

public class DoorBell : MonoBehaviour
{
    public LayerMask layer;
    public string Message = "Message";
    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Door"))
        {
            
            SendMessage(Message, SendMessageOptions.DontRequireReceiver);
        }
        
    }
}
