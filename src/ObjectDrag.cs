/*
 * Lets the user drag trfDragWrapper with the mouse or first touch. A press starts only if a
 * physics ray from the camera through the press point hits some collider. The offset between
 * object and pointer is kept so the object does not jump, and every position is clamped to a fixed
 * rectangle. Holding for 0.3 seconds of unscaled time marks the gesture as a drag rather than a
 * click.
 */
using UnityEngine;

public class ObjectDrag : MonoBehaviour
{
    [SerializeField]
    private Camera camMain;
    [SerializeField]
    private Transform trfDragWrapper;
    
    private float fClickTimeMax = 0.3f;
    private Vector3 v3Init = Vector3.zero;
    private Vector3 v3Offset = Vector3.zero;
    private float fTotalTime = 0f;
    private bool bTouch = false;
    private bool bDrag = false;

    void Update()
    {
        if ( Input.GetMouseButtonDown(0) )
        {
            OnTouchBegin();
        }
        else if ( Input.GetMouseButtonUp(0) )
        {
            OnTouchFinish();
        }
        else if ( Input.GetMouseButton(0) )
        {
            OnTouchContinue();
        }
    }

    /// <summary>
    /// Returns the object to where the press started and clears offset and timing; bTouch stays
    /// set, so the gesture still ends through OnTouchFinish.
    /// </summary>
    public void TouchCancel()
    {
        if ( !bTouch ) return;
        trfDragWrapper.position = v3Init;
        v3Offset = Vector3.zero;
        bDrag = false;
        fTotalTime = 0f;
    }

    private void OnTouchBegin()
    {
        if ( bTouch ) return;

        RaycastHit hit;
        Vector3 tmppos;
        Ray raycast;

        tmppos = Input.touchCount > 0? (Vector3)Input.GetTouch(0).position:Input.mousePosition;
        raycast = camMain.ScreenPointToRay( tmppos );

        if ( !Physics.Raycast( raycast, out hit ) )
        {
            return;
        }

        tmppos = camMain.ScreenToWorldPoint( tmppos );

        v3Init = trfDragWrapper.position;

        // Offset from pointer to object, so adding it back reproduces the object's current
        // position.
        v3Offset = trfDragWrapper.position - tmppos;
        tmppos += v3Offset;
        tmppos = ClampWorldPos( tmppos );
        // Depth is held at -1 while the pointer is down; OnTouchFinish keeps the clamped,
        // y-derived depth instead.
        tmppos.z = -1f;
        trfDragWrapper.position = tmppos;
        fTotalTime = 0f;
        bTouch = true;
        bDrag = false;
    }

    private void OnTouchContinue()
    {
        if ( !bTouch ) return;

        Vector3 tmppos = Input.touchCount > 0? (Vector3)Input.GetTouch(0).position:Input.mousePosition;
        tmppos = camMain.ScreenToWorldPoint( tmppos );
        
        tmppos += v3Offset;
        tmppos = ClampWorldPos( tmppos );
        tmppos.z = -1f;
        trfDragWrapper.position = tmppos;

        if ( !bDrag )
        {
            fTotalTime += Time.unscaledDeltaTime;
            if ( fTotalTime >= fClickTimeMax )
            {
                bDrag = true;
            }
        }
    }

    private void OnTouchFinish()
    {
        if ( !bTouch ) return;
        bTouch = false;

        Vector3 tmppos = Input.touchCount > 0? (Vector3)Input.GetTouch(0).position:Input.mousePosition;
        tmppos = camMain.ScreenToWorldPoint( tmppos );

        tmppos += v3Offset;
        tmppos = ClampWorldPos( tmppos );
        trfDragWrapper.position = tmppos;
        v3Offset = Vector3.zero;

        bDrag = false;
        fTotalTime = 0f;
    }

    /// <summary>
    /// Clamps x to -5.1..2.1 and y to 14.2..18.2, then derives z from y: y = 18.2 gives z = 0.017,
    /// and y = 14.2 gives z = -0.023.
    /// </summary>
    public static Vector3 ClampWorldPos( Vector3 v3worldpos )
    {
        v3worldpos.x = Mathf.Clamp( v3worldpos.x, -5.1f, 2.1f );
        v3worldpos.y = Mathf.Clamp( v3worldpos.y, 14.2f, 18.2f );
        v3worldpos.z = (v3worldpos.y - 16.5f) / 100f;

        return v3worldpos;
    }

    /// <summary>
    /// Random point in the same rectangle, using the same depth rule as ClampWorldPos.
    /// </summary>
    public static Vector3 RandomWorldPos()
    {
        Vector3 v3result;
        v3result = new Vector3();
        v3result.x = Random.Range( -5.1f, 2.1f );
        v3result.y = Random.Range( 14.2f, 18.2f );
        v3result.z = (v3result.y - 16.5f) / 100f;

        return v3result;
    }
}
