/*
 * Turns this object every frame so it faces the main camera, or faces away from it when invert is
 * set. With yAxisOnly it only turns about the vertical axis, and with limitAngle it clamps the
 * resulting Euler angles. When inactive, it snaps back to the rotation captured in Start. Start
 * caches Camera.main once, so Update depends on Start having run and on a main camera existing at
 * that point.
 */
using UnityEngine;

public class LookAtCam : MonoBehaviour
{
    [SerializeField] bool active = true;

    [SerializeField] bool yAxisOnly;
    [SerializeField] bool limitAngle;
    [SerializeField] bool invert;
    [SerializeField] Vector2 xRange = new Vector2(-180, 180); 
    [SerializeField] Vector2 yRange = new Vector2(-180, 180);
    [SerializeField] Vector2 zRange = new Vector2(-180, 180);
    /// <summary>
    /// World rotation captured in Start and restored whenever active is off.
    /// </summary>
    Quaternion initRotation;

    Transform _cameraT;

    private void Start() 
    {
        initRotation = transform.rotation;
        _cameraT = Camera.main.transform;
    }

    private void Update() 
    {
        if (!active) 
        {
            if (transform.rotation != initRotation)
            {
                transform.rotation = initRotation;
            }
        }
        else 
        {
            Vector3 targetPos = _cameraT.position;
            
            // Flattening the target to this object's own height makes the look direction
            // horizontal, so the rotation is yaw only.
            if (yAxisOnly) targetPos.y = transform.position.y;

            Quaternion finalRot = Quaternion.LookRotation(invert ? (transform.position - targetPos) : (targetPos - transform.position));
            
            if (limitAngle)
            {
                Vector3 eulerAngles = finalRot.eulerAngles; //quaternion를 euler로 변환

                // eulerAngles come back in 0..360, so ClampAngle first maps them into a signed
                // range that the min and max limits can use.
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
    /// Maps angles above 180 to negative before clamping. For example, with limits -45..45, 350
    /// becomes -10 and stays -10, whereas clamping 350 directly would give 45.
    /// </summary>
    private float ClampAngle(float angle, float min, float max) 
    {
        if (angle > 180) angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }
}
