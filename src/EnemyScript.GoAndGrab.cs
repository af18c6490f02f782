using System.Collections;
using UnityEngine;

public partial class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Walks up to the item, plays the grab and takes it into the grabber, as GoAndUse does for
    /// using one. With pocket set the item goes into the inventory, marked as taken; otherwise it
    /// stays in the hand, turned by pickupDir and grabAxis, for the caller to go on with. After
    /// every wait the grab is called off if the character died, burns, is electrified, taken over
    /// or (when pocketing) became busy, or if the item went away. Every exit clears grabbing.
    /// </summary>
    IEnumerator GoAndGrab(Item obj, bool pocket = true, Vector3? pickupDir = null, Vector3? grabAxis = null)
    {
        grabbing = true;
        if (!obj || grabber.isFull())
        {
            grabbing = false;
            yield break;
        }
        lastUsedItem = obj;
        // Others leave an item alone while it is being fetched.
        obj.BeingPicked = true;
        Debug.Log("Grab item" + obj);

        float dist = Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(obj.transform.position.x, 0, obj.transform.position.z));
        LookAt(3, obj.transform);
        // Walks to the nearest NavMesh point by the item, or to 0.5 m short of it on this side.
        Vector3 dest = obj.transform.position + (transform.position - obj.transform.position).normalized * 0.5f;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(obj.transform.position, out hit, 10, -1))
        {
            dest = hit.position;
        }
        nav.Continue();
        nav.SetDestination(dest);
        nav.TurnTowards(obj.transform.position - dest);

        while (!AgentDone())
        {
            if (GrabCalledOff(obj, pocket))
            {
                LeaveGrab(obj);
                yield break;
            }
            yield return null;
        }
        nav.Stop();

        while (animatr && (animatr.IsInTransition(0) || Mathf.Abs(animatr.GetFloat("Direction")) > 45.0f))
        {
            if (GrabCalledOff(obj, pocket))
            {
                LeaveGrab(obj);
                yield break;
            }
            yield return null;
        }

        // "Grab" is pulsed for 0.1 s, as in GoAndUse.
        animatr.SetFloat("Height", obj.transform.position.y - transform.position.y);
        animatr.SetBool("Grab", true);
        animatr.SetFloat("Dist", dist);
        yield return new WaitForSeconds(0.1f);
        if (animatr)
        {
            animatr.SetBool("Grab", false);
        }
        // The hand reaches the item partway through the clip.
        yield return new WaitForSeconds(0.5f);
        if (GrabCalledOff(obj, pocket) || grabber.isFull())
        {
            LeaveGrab(obj);
            yield break;
        }
        grabber.PickUp(obj.transform, pickupDir, grabAxis);

        if (pocket)
        {
            yield return new WaitForSeconds(1f);
            if (state == State.Dead || burning || electrified || !obj)
            {
                grabbing = false;
                yield break;
            }
            // The hand lets go of the item as it goes into the pocket.
            grabber.RemoveReference();
            obj.transform.parent = null;
            AddItemToInventory(obj);
            obj.Mark();
            if (state == State.Using)
            {
                SetState(State.Normal);
            }
        }
        nav.Continue();
        grabbing = false;
    }

    bool GrabCalledOff(Item obj, bool pocket)
    {
        return !obj || !obj.gameObject.activeInHierarchy || state == State.Dead || state == State.Mindcontrol || burning || electrified || (pocket && BusyStates());
    }

    void LeaveGrab(Item obj)
    {
        if (obj)
        {
            obj.BeingPicked = false;
        }
        grabbing = false;
    }
}
