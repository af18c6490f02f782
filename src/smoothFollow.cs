/*
 * Moves this object to follow a target from a fixed distance behind it, at a damped height above
 * it. Update sets the height offset from the target's collider size and lowers it when the camera
 * is in front of the target while zoomed. LateUpdate then places the object behind the target
 * along the target's yaw. Following stops when isFollow is cleared or no target is set.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    #region Variable
    [System.NonSerialized]
    public Transform target;
    public float distance = 1f;
    public float height = 1f;
    private float heightDamping = 1.5f;
    public float rotationDamping = 10f;
    public float heightHightTarget = 1f;
    public float heightLowTarget = 0.8f;
    public bool camerafollow = true;
    public bool isFollow = true;
    #endregion
    //=========================
    #region Start
    public void Start()
    {
        // Start reads Player.Get directly, so the player has to exist at that point.
        target = Player.Get.transform;
    }
    public void ToggleSmoothFollow()
    {
        isFollow = !isFollow;
    }
    public void SetPlayerAsTarget()
    {
        target = Player.Get.transform;
    }
    #endregion
    //=========================
    #region Update

    private void Update()
    {
        // In the editor, PageDown sets the player as the target when no target is set.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.PageDown) && !target)
        {
            SetPlayerAsTarget();
        }

        if (target && Camera.main && camerafollow && target.collider && isFollow)
        {
            // The height targets track the collider's height. For example, a collider 1.8 tall
            // gives 1.6 normally and 1.55 when the camera is in front of the target and zoomed.
            heightHightTarget = target.collider.bounds.size.y - 0.2f;
            heightLowTarget = target.collider.bounds.size.y - 0.25f;
            Vector3 dir = target.position - Camera.main.transform.position;
            float angle = Vector3.Angle(target.forward, dir);
            // Vector3.Angle returns 0 to 180, and a value above 90 means the camera sits ahead of
            // the target's facing.
            if (Mathf.Abs(angle) > 90 && Camera.main.transform.parent.GetComponent<MouseLook>() && Camera.main.transform.parent.GetComponent<MouseLook>().currentZoom != 0)
            {
                // Lerping by deltaTime moves the height a fraction of the gap each frame, so it
                // eases toward the chosen target.
                height = Mathf.Lerp(height, heightLowTarget, Time.deltaTime);
            }
            else
            {
                height = Mathf.Lerp(height, heightHightTarget, Time.deltaTime);
            }
        }
    }

    private void ShakeCam()
    {

    }
    #endregion
    /// <summary>
    /// LateUpdate runs after every Update, so it uses the height that Update chose this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (!target)
            return;
        if (!isFollow)
            return;

        #region Vvhauhau
        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target.position;
        // The rotation is only about y, so distance is purely horizontal, and the height is then
        // replaced by the damped value.
        transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        #endregion
    }
}
