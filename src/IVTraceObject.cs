using UnityEngine;

/// <summary>
/// Snaps to the target each LateUpdate, after the target has moved that frame. trfTarget must be
/// assigned.
/// </summary>
public class IVTraceObject : MonoBehaviour
{
    [SerializeField]
    protected Transform trfTarget;

    protected Transform trfSelf;

    // Start is called before the first frame update
    protected void Start()
    {
        trfSelf = transform;
    }

    protected void LateUpdate()
    {
        trfSelf.position = trfTarget.position;
    }
}
