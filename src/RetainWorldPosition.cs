/*
 * Pins selected position axes to fixed values every LateUpdate, in world or local space. Because
 * LateUpdate runs after all Update calls, it overrides movement made earlier in the same frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class RetainWorldPosition : MonoBehaviour
{
    public bool worldPosition;
    public bool x;
    public bool y;
    public bool z;

    public float xPos;
    public float yPos;
    public float zPos;

    private void LateUpdate()
    {
        Vector3 targetPos = worldPosition ? transform.position : transform.localPosition;


        if (x) targetPos.x = xPos;
        if (y) targetPos.y = yPos;
        if (z) targetPos.z = zPos;

        if (worldPosition)
            transform.position = targetPos;
        else
            transform.localPosition = targetPos;
    }
}
