/*
 * Rotates this object every frame to face a settable target transform, or away from it when invert
 * is set. It can turn about the vertical axis only and can clamp Euler angles to per-axis ranges.
 * When inactive, or when no target is assigned, it restores the rotation captured in Start, so
 * clearing the target with SetTarget(null) returns the object to its starting pose.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    [SerializeField] bool active = true;

    public Transform target; //LookAt source
    [SerializeField] bool yAxisOnly;
    [SerializeField] bool limitAngle;
    [SerializeField] bool invert;
    [SerializeField] Vector2 xRange = new Vector2(-180, 180); 
    [SerializeField] Vector2 yRange = new Vector2(-180, 180);
    [SerializeField] Vector2 zRange = new Vector2(-180, 180);
    Quaternion initRotation;

    private void Start()
    {
        initRotation = transform.rotation;
    }

    public void SetTarget(Transform t)
    {
        target = t;
    }

    private void Update() 
    {
        // A missing target is handled the same as being inactive, so Update never reads position
        // from a null transform.
        if (!active || target == null) 
        {
            if (transform.rotation != initRotation)
            {
                transform.rotation = initRotation;
            }
        }
        else
        {
            Vector3 targetPos = target.position;
            
            // Keeping the target at this object's height removes pitch from the look direction.
            if (yAxisOnly) targetPos.y = transform.position.y;

            Quaternion finalRot = Quaternion.LookRotation(invert ? (transform.position - targetPos) : (targetPos - transform.position));
            
            if (limitAngle)
            {
                Vector3 eulerAngles = finalRot.eulerAngles; //quaternion를 euler로 변환

                // Euler angles arrive as 0..360, and ClampAngle converts them to a signed range
                // before the limits apply.
                eulerAngles.y = ClampAngle(eulerAngles.y, yRange.x, yRange.y);
                if (!yAxisOnly) 
                {
                    eulerAngles.x = ClampAngle(eulerAngles.x, xRange.x, xRange.y);
                    eulerAngles.z = ClampAngle(eulerAngles.z, zRange.x, zRange.y);
                }

                finalRot = Quaternion.Euler(eulerAngles);
            }

            transform.rotation = finalRot;
        }
    }

    /// <summary>
    /// Shifts angles above 180 into negative values before clamping. For example, with limits
    /// -30..30, 200 becomes -160 and is clamped to -30.
    /// </summary>
    private float ClampAngle(float angle, float min, float max) 
    {
        if (angle > 180) angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }
}
