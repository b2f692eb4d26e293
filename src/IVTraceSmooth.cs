/*
 * Each LateUpdate moves the object the fraction fSmoothSpeed of the remaining gap toward
 * trfTarget, so it trails the target.
 */
using UnityEngine;

public class IVTraceSmooth : MonoBehaviour
{
    [SerializeField]
    protected Transform trfTarget;

    [SerializeField]
    protected float fSmoothSpeed = 0.125f;

    protected Transform trfSelf;

    // Start is called before the first frame update
    protected void Start()
    {
        trfSelf = transform;
    }

    protected void LateUpdate()
    {
        // With 0.125, a 10-unit gap shrinks to 8.75 after one frame.
        trfSelf.position = Vector3.Lerp( trfSelf.position, trfTarget.position, fSmoothSpeed );
    }
}
