/*
 * Finds which TextMeshPro link tag, if any, lies under the mouse when this text is clicked, using
 * the UI camera passed to Init.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ChatLogClick : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] TextMeshProUGUI txtClick;

    [SerializeField] Canvas canvasUI;
    [SerializeField] Camera cameraUI;

    public void Init(Canvas canvasui, Camera cameraui)
    {
        canvasUI = canvasui;
        cameraUI = cameraui;

        txtClick = GetComponent<TextMeshProUGUI>();
        // Forcing a mesh update fills textInfo, including its link data, before the first click is
        // tested.
        txtClick.ForceMeshUpdate();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkindex = TMP_TextUtilities.FindIntersectingLink(txtClick, Input.mousePosition, cameraUI);
        // FindIntersectingLink returns -1 when the pointer is over no link, so clicks on plain
        // text end here.
        if (linkindex == -1)
            return;

        TMP_LinkInfo curlinkinfo = txtClick.textInfo.linkInfo[linkindex];

        try
        {
            Debug.Log("Click");
        }
        catch (System.Exception)
        {
        }
    }
}
