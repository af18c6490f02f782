// Stand-in for Exploder, the asset that shatters objects into flying fragments. MainGame moves its
// one ExploderObject to the blast and calls Explode: every active object tagged "Exploder" whose
// centre lies within Radius of it is broken apart. No fragments are made here (nothing is drawn),
// so an exploded object is simply destroyed.
using UnityEngine;

public class ExploderObject : MonoBehaviour {
    // The tag that marks an object as explodable.
    const string ExplodableTag = "Exploder";

    /// <summary>Objects whose centre is this close to the exploder are exploded.</summary>
    public float Radius = 10f;

    public void Explode() {
        Vector3 centre = transform.position;
        foreach (GameObject target in GameObject.FindGameObjectsWithTag(ExplodableTag)) {
            if (target.transform.IsChildOf(transform) || transform.IsChildOf(target.transform)) continue;
            if (Vector3.Distance(ExploderUtils.GetCentroid(target), centre) <= Radius) Destroy(target);
        }
    }
}

public static class ExploderUtils {
    public static void SetActive(GameObject obj, bool status) {
        if (obj) obj.SetActive(status);
    }

    /// <summary>
    /// The centre of the object's rendered bounds (all renderers under it together), or its
    /// position when it has no renderer.
    /// </summary>
    public static Vector3 GetCentroid(GameObject obj) {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0) return obj.transform.position;
        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++) bounds.Encapsulate(renderers[i].bounds);
        return bounds.center;
    }
}
