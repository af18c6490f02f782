/*
 * Draws a fixed four-point Bezier curve on this object's LineRenderer each frame, with the last
 * control point following the main camera's forward direction.
 */
using UnityEngine;

public class BezierObject : MonoBehaviour
{

    Bezier myBezier;
    LineRenderer line;
    public float Strength = 1f;

    void Start()
    {
        myBezier = new Bezier(Vector3.zero, Vector3.zero, Vector3.zero, transform.forward);
        line = GetComponent<LineRenderer>();
        line.SetVertexCount(10);
    }

    void Update()
    {

        myBezier.p0 = Vector3.zero;
        myBezier.p1 = Vector3.up * 2;
        myBezier.p2 = Vector3.up * 5;
        myBezier.p3 = Vector3.zero + Camera.main.transform.forward * 6;

        // Samples t = 0, 0.1 … 0.9 into the ten vertices, so the final point at t = 1 (p3) is not
        // drawn.
        for (int i = 0; i < 10; i++)
            line.SetPosition(i, myBezier.GetPointAtTime(i * 0.1f));

    }

}
