/*
 * A row in the blocked-users list showing one user's name from ChatMgr. Its button unblocks that
 * user by item id. The button label is localized when the cell is built and again on each Localize
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class EScrChatBlock : EScrCell
{
    GameObject goLineBottom;
    TextMeshProUGUI txtName;

    public override void InitCell() {
        Transform trfItem = transform;
        txtName = trfItem.Find("txtName").GetComponent<TextMeshProUGUI>();

        // Label is set once at build time. Localize repeats it when the language changes.
        trfItem.Find("btnUnblock").Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("chat_unblock");
    }

    public override void Localize() {
        transform.Find("btnUnblock").Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("chat_unblock");
    }

    public override void SetData(int itemid) {
        itemID = itemid;

        txtName.text = ChatMgr.SGetBlockUserName(itemid);
    }

    public override void RefreshCellView() {
        base.RefreshCellView();
        SetData(itemID);
    }

    public void BtnSelf() {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        ChatMgr.SUnblockUser(itemID);
    }
}
