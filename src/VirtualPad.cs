/*
 * On-screen joystick. A pointer press places the pad and stick at the touch point. Dragging shows
 * both and moves the stick toward the pointer, up to 82 units away. While dragging, each Update
 * passes the unit direction to BattleMgr.MoveToDir, and releasing hides both images. A static
 * reference to the last awakened instance serves isTouchScreen and setCamera, which supplies the
 * UI camera used in the conversions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualPad : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    private static VirtualPad curMgr;

    [SerializeField]
    private Image Controller;
    [SerializeField]
    private Image stick;

    Canvas canvas;
    Camera uiCamera;

    bool istouch = false;
    RectTransform canvasRect;
    float fdt;

    Vector2 saveVec;
    Vector2 resultVec;
    Vector2 MoveVec;
    Vector2 DragVec;

    bool isDrag = false;

    private void Awake()
    {
        curMgr = this;
        canvas = transform.parent.GetComponent<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drags do nothing in Pvp battles, though OnPointerDown still sets the touch state.
        if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Pvp)
        {
            if (!isDrag)
            {
                Controller.enabled = true;
                stick.enabled = true;
            }
            isDrag = true;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, eventData.position, uiCamera, out DragVec);
            resultVec = DragVec - saveVec;
            MoveVec = resultVec.normalized;

            // Clamps stick travel to 82 units: a pointer 120 units from the press point puts the
            // stick 82 units away along the same direction.
            fdt = Vector2.Distance(saveVec, DragVec) < 82f ? Vector2.Distance(saveVec, DragVec) : 82f;

            stick.rectTransform.anchoredPosition = saveVec + (MoveVec * fdt);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        istouch = false;
        isDrag = false;
        Controller.enabled = false;
        stick.enabled = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, eventData.position, uiCamera, out saveVec);
        Controller.rectTransform.anchoredPosition = saveVec;
        stick.rectTransform.anchoredPosition = saveVec;
        istouch = true;
    }

    public static bool isTouchScreen()
    {
        return curMgr.istouch;
    }

    private void Update()
    {
        if (isDrag)
        {
            BattleMgr.MoveToDir(MoveVec);
        }
    }

    public static void setCamera(Camera uicam)
    {
        curMgr.uiCamera = uicam;
    }
}
