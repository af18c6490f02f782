// Stand-in for the limb-slicing asset (LimbHacker and its Hackable component) that cuts limbs off
// the enemies. EnemyScript asks it which bone a hit point falls on (determineSlice) and has it
// sever the enemy there (severByPoint). It does that work on the transform hierarchy, as nothing
// is drawn and no mesh is cut:
// - the bone hit is the Hackable's severable bone nearest to the point;
// - severing copies the Hackable's alternatePrefab (the character made ready for pieces) into a
//   new object, posed like the subject, in which only the cut-off bone, its children and the bones
//   leading up to it stay active; the bone is switched off in the subject, which loses it from its
//   severables. The results are { subject, piece }, and the piece's copy of the bone is added to
//   the list of separated parts. Without an alternatePrefab nothing can be cut and null is returned.
// - Afterwards "handleSlice" is sent to the subject with the results, for its slice handlers.
using System.Collections.Generic;
using UnityEngine;

public class LimbHacker : MonoBehaviour {
    /// <summary>How the cut surface is filled in.</summary>
    public enum Infill { Sloppy }

    static LimbHacker current;

    /// <summary>The scene's LimbHacker, created on first use when there is none.</summary>
    public static LimbHacker instance {
        get {
            if (!current) current = FindObjectOfType<LimbHacker>();
            if (!current) current = new GameObject("LimbHacker").AddComponent<LimbHacker>();
            return current;
        }
    }

    void Awake() { if (!current) current = this; }

    /// <summary>
    /// Names the severable bone of hackable nearest to point, and its distance from the point.
    /// With no severable bone the name is empty and the distance infinite.
    /// </summary>
    public void determineSlice(Hackable hackable, Vector3 point, ref string boneName, ref float distance) {
        Transform bone = NearestSeverable(hackable, point);
        boneName = bone ? bone.name : string.Empty;
        distance = bone ? Vector3.Distance(bone.position, point) : float.PositiveInfinity;
    }

    /// <summary>
    /// Severs subject at the severable bone nearest to point. Returns { subject, piece }, or null
    /// when nothing could be cut; separated receives the piece's copy of the cut bone.
    /// </summary>
    public GameObject[] severByPoint(GameObject subject, Vector3 point, ref List<GameObject> separated) {
        Hackable hackable = subject ? subject.GetComponent<Hackable>() : null;
        Transform bone = NearestSeverable(hackable, point);
        GameObject template = hackable ? hackable.alternatePrefab as GameObject : null;
        if (!bone || !template) return null;

        GameObject piece = (GameObject)Instantiate(template, subject.transform.position, subject.transform.rotation);
        piece.name = subject.name + " (" + bone.name + ")";
        var pose = new Dictionary<string, Transform>();
        foreach (Transform t in subject.GetComponentsInChildren<Transform>(true)) if (!pose.ContainsKey(t.name)) pose[t.name] = t;
        Transform cut = null;
        foreach (Transform t in piece.GetComponentsInChildren<Transform>(true)) {
            Transform source;
            if (t != piece.transform && pose.TryGetValue(t.name, out source)) {
                t.localPosition = source.localPosition;
                t.localRotation = source.localRotation;
                t.localScale = source.localScale;
            }
            if (!cut && t.name == bone.name) cut = t;
        }
        if (!cut) { Destroy(piece); return null; }
        KeepOnly(piece.transform, cut);

        bone.gameObject.SetActive(false);
        hackable.severables.RemoveAll(t => !t || t.IsChildOf(bone));
        if (separated == null) separated = new List<GameObject>();
        separated.Add(cut.gameObject);

        var results = new[] { subject, piece };
        subject.SendMessage("handleSlice", results, SendMessageOptions.DontRequireReceiver);
        return results;
    }

    // Switches off everything under root except the path down to cut and cut's own children.
    static void KeepOnly(Transform root, Transform cut) {
        for (Transform t = cut; t != root; t = t.parent)
            foreach (Transform sibling in t.parent)
                if (sibling != t) sibling.gameObject.SetActive(false);
    }

    static Transform NearestSeverable(Hackable hackable, Vector3 point) {
        Transform best = null;
        if (!hackable) return null;
        foreach (Transform t in hackable.severables)
            if (t && (!best || (t.position - point).sqrMagnitude < (best.position - point).sqrMagnitude)) best = t;
        return best;
    }
}
