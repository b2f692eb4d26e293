/*
 * Drives an orthographic camera that is the first child of this object: the object is moved, while
 * the child camera is sized and shaken. Start stores the instance in a static field that the
 * static methods act on, then InitCamera turns the screen size into three zoom sizes and per-zoom
 * position limits. The saved zoom index picks one size and one set of limits, and MoveCamera,
 * MoveToCamera and target tracing all clamp to it.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class IVCameraController : MonoBehaviour
{
    protected static IVCameraController curMgr = null;

    [SerializeField] private int _vibatro = 1;

    [SerializeField] protected float sceneWidth = 40f;
    /// <summary>
    /// Indices 0, 1 and 2 are the zoom levels. These arrays are static, so all instances share
    /// them, and whichever instance last ran InitCamera has written them.
    /// </summary>
    protected static float[] cameraSize = { 10f, 10f, 10f};
    [SerializeField] protected float[] minZooms = { 6.5f, 8f, 9.5f};
    [SerializeField] protected float[] maxZooms = { 9.5f, 12f, 13.5f};

    protected static float[] fClampXMin = { -5f, -5f, -5f };
    protected static float[] fClampXMax = { 5f, 5f, 5f };
    [SerializeField] protected float maxX = 25f;
    protected static float[] fClampYMin = { -20f, -20f, -20f };
    protected static float[] fClampYMax = { 20f, 20f, 20f };
    [SerializeField] protected float maxY = 25f;

    bool bInitNeed = true;

    protected bool bTraceTarget = false;
    protected int iZoom = 1;
    protected bool isShake = false;
    protected bool isShaking = false;

    Tweener twcMove = null;
    protected Vector3 v3MoveTo = Vector3.zero;

    protected Transform trfWrapper;
    protected Transform trfCamera;
    protected Camera cameraControl;
    protected Transform trfTarget;

    protected float saveStrength = 0;

    void Start()
    {
        curMgr = this;

        trfWrapper = transform;
        trfCamera = trfWrapper.GetChild(0);
        cameraControl = trfCamera.GetComponent<Camera>();
        bInitNeed = false;

        InitCamera();
    }

    private void LateUpdate()
    {
        if (cameraControl == null || trfWrapper == null)
            return;
        bInitNeed = false;
        if (bInitNeed)
            InitCamera();

        // Tracing snaps the rig to the target's clamped position every frame, after Update has
        // moved things.
        if (bTraceTarget && trfTarget != null)
            MoveCamera(trfTarget.position);
    }

    protected void InitCamera()
    {
        if (cameraControl == null || trfWrapper == null)
            return;

        float r = sceneWidth / Screen.width;
        float ratio = (float)Screen.width / (float)Screen.height;

        // Size 1 is the half-height that makes the view exactly sceneWidth wide. At 1920x1080 with
        // width 40 it is 0.5 * 40/1920 * 1080 = 11.25, which gives 9 and 13.5 for the other
        // levels, all within their min and max.
        cameraSize[1] = 0.5f * r * Screen.height;
        cameraSize[0] = cameraSize[1] * 0.8f;
        cameraSize[2] = cameraSize[1] * 1.2f;

        for (int i = 0; i < cameraSize.Length; ++i)
        {
            if (cameraSize[i] > maxZooms[i])
                cameraSize[i] = maxZooms[i];
            else if (cameraSize[i] < minZooms[i])
                cameraSize[i] = minZooms[i];

            // The limits keep the view's edges inside plus or minus maxX and maxY. With maxX 25,
            // size 11.25 and ratio 1.78, the half-width is 20, so X runs from -5 to 5. For Y, 25 -
            // 11.25 = 13.75, shifted down by 1.5 to give -13.75 to 12.25.
            float cameraSX = maxX - cameraSize[i] * ratio;
            fClampXMax[i] = cameraSX;
            fClampXMin[i] = cameraSX * -1f;

            float cameraSY = maxY - cameraSize[i];
            fClampYMax[i] = cameraSY - 1.5f;
            fClampYMin[i] = fClampYMax[i] * -1f - 1.5f;
        }

        // The stored index, default 1, indexes cameraSize directly; ChangeZoom only ever stores 0
        // to 2.
        iZoom = ES3.Load<int>("zoom", 1);
        cameraControl.orthographicSize = cameraSize[iZoom];
    }

    public static void SSetTarget(Transform trftarget)
    {
        if (curMgr == null)
            return;

        curMgr.trfTarget = trftarget;
    }

    public static void SSetTrace(bool btrace)
    {
        if (curMgr == null)
            return;

        curMgr.bTraceTarget = btrace;
    }

    public static void SShakeCamera(float fduration, float strength,int ivibrato = 100)
    {
        // A shake starts only while shaking is enabled and only if it is stronger than the one
        // running. saveStrength holds the running strength until setFalseShake resets it, so
        // weaker requests made during a shake are dropped.
        if (curMgr != null && curMgr.trfCamera != null && curMgr.isShake)
        {
            if (strength > curMgr.saveStrength)
            {
                curMgr.isShaking = true;
                curMgr.saveStrength = strength;
                curMgr.trfCamera.DOShakePosition(fduration,strength,ivibrato).onComplete = curMgr.setFalseShake;
            }
        }
    }

    public void setFalseShake()
    {
        trfCamera.localPosition = Global.V3_Camera;
        isShaking = false;
        saveStrength = 0;
    }

    public static void SSetShake(bool value)
    {
        curMgr.isShake = value;
    }

    public static bool SgetShake()
    {
        return curMgr.isShake;
    }

    

    public static void CameraXRangeChange(int x)
    {
        // Recomputes the sizes and limits for the new width; InitCamera also reloads the saved
        // zoom and reapplies its size.
        curMgr.maxX = x;
        curMgr.InitCamera();
    }

    public static int SChangeZoom()
    {
        if (curMgr == null)
            return 1;
        return curMgr.ChangeZoom();
    }

    protected int ChangeZoom()
    {
        // While a move tween plays, the zoom stays put and the current index is returned.
        if (twcMove != null && twcMove.IsPlaying())
            return iZoom;

        iZoom++;
        if (iZoom >= cameraSize.Length)
            iZoom = 0;

        ES3.Save<int>("zoom", iZoom);
        cameraControl.orthographicSize = cameraSize[iZoom];
        // When not tracing, the current position is clamped again to the new zoom's limits; when
        // tracing, LateUpdate does this on the next frame.
        if (bTraceTarget)
        {

        }
        else
            MoveCamera(trfWrapper.position);

        return iZoom;
    }

    public static int SGetZoom()
    {
        if (curMgr == null)
            return 1;
        return curMgr.iZoom;
    }

    public static void SMoveToCamera(float fduration,Vector3 v3worldpos)
    {
        if (curMgr == null || curMgr.trfWrapper == null)
            return;
        curMgr.MoveToCamera(fduration, v3worldpos);
    }

    protected void MoveToCamera(float fduration, Vector3 v3worldpos)
    {
        // v3MoveTo keeps the requested point unclamped, while the tween goes to the clamped point
        // at the rig's current depth.
        v3MoveTo = v3worldpos;
        v3worldpos.x = Mathf.Clamp(v3worldpos.x, fClampXMin[iZoom], fClampXMax[iZoom]);
        v3worldpos.y = Mathf.Clamp(v3worldpos.y, fClampYMin[iZoom], fClampYMax[iZoom]);
        v3worldpos.z = trfWrapper.position.z;

        twcMove = trfWrapper.DOMove(v3worldpos, fduration);
    }

    public static void SMoveCamera(Vector3 v3worldpos)
    {
        if (curMgr == null || curMgr.trfWrapper == null)
            return;
        curMgr.MoveCamera(v3worldpos);
    }

    protected void MoveCamera(Vector3 v3worldpos)
    {
        v3worldpos.x = Mathf.Clamp(v3worldpos.x, fClampXMin[iZoom], fClampXMax[iZoom]);
        v3worldpos.y = Mathf.Clamp(v3worldpos.y, fClampYMin[iZoom], fClampYMax[iZoom]);
        v3worldpos.z = trfWrapper.position.z;
        trfWrapper.position = v3worldpos;
    }
}
