/*
 * Base for UI elements that follow a world object. Every LateUpdate, the target position is raised
 * by an offset, projected through the main camera to screen space, and then mapped into the parent
 * rect's local space through the UI camera. SetCameraTarget must run first.
 */
using UnityEngine;

public class IVTraceTarget : MonoBehaviour
{
    protected Camera camMain;
    protected Camera camUI;
    protected Transform trfTarget;
    protected RectTransform trfParent;
    protected RectTransform trfSelf;
    protected float fOffsetY;

    public virtual void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
    {
        this.camMain = cammain;
        this.camUI = camui;
        this.trfParent = trfpr;
        this.trfTarget = trftarget;
        this.trfSelf = GetComponent<RectTransform>();
        fOffsetY = foffsety;
    }

    protected void SetPosition()
    {
        // Only x and y are kept, so the projection uses a z of 0 rather than the target's depth.
        Vector2 targetxy = trfTarget.position;
        targetxy.y += fOffsetY;
        Vector2 worldflotPos, screenPos = camMain.WorldToScreenPoint(targetxy);        

        RectTransformUtility.ScreenPointToLocalPointInRectangle(trfParent, screenPos, camUI, out worldflotPos);

        trfSelf.localPosition = worldflotPos;
    }

    public void ReSetoffsetY(TorbeLor.eMonsterType type)
    {
        float tempfOffsetY;

        // Monster and object types share heights by size (2.5, 3.5 or 5.5), and any other type
        // gets 2.2.
        switch (type)
        {
            case TorbeLor.eMonsterType.SmalllMonster:
                tempfOffsetY = 2.5f;
                break;
            case TorbeLor.eMonsterType.MediumMonster:
                tempfOffsetY = 3.5f;
                break;
            case TorbeLor.eMonsterType.BigMonster:
                tempfOffsetY = 5.5f;
                break;
            case TorbeLor.eMonsterType.SmallObject:
                tempfOffsetY = 2.5f;
                break;
            case TorbeLor.eMonsterType.MediumObject:
                tempfOffsetY = 3.5f;
                break;
            case TorbeLor.eMonsterType.BigObject:
                tempfOffsetY = 5.5f;
                break;
            default:
                tempfOffsetY = 2.2f;
                break;
        }

        fOffsetY = tempfOffsetY;
    }


    /// <summary>
    /// LateUpdate runs after Update, so the target's movement for the frame has already been
    /// applied.
    /// </summary>
    protected void LateUpdate()
    {
        SetPosition();
    }
}
