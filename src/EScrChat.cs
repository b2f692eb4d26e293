/*
 * A chat row. The cell's item id is resolved to an index in ChatMgr, and the sender icon, name,
 * rank, title and message are read from there. The formatted sender line sits above the message.
 * Clicking the row plays a click sound and selects that chat by item id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class EScrChat : EScrCell
{
    Image imgIcon;
    TextMeshProUGUI txtMsg;
   
    public override void InitCell() {
        Transform trfItem = transform;
        imgIcon = trfItem.Find("icon").GetComponent<Image>();
        txtMsg = trfItem.Find("txtMsg").GetComponent<TextMeshProUGUI>();       
    }

    public override void SetData(int itemid) {
        itemID = itemid;        
        int iindex = ChatMgr.SGetChatIndex(itemid);
        // A negative index means the id has no chat entry. The cell then returns and keeps
        // whatever it showed before.
        if (iindex < 0) return;

        string strId = ChatMgr.SGetChatId(iindex);
        string strName = ChatMgr.SGetChatName(iindex);
        string strMsg = ChatMgr.SGetChatMsg(iindex);
        int iIcon = ChatMgr.SGetChatIcon(iindex);
        int iTitle = ChatMgr.SGetChatTitle(iindex);
        int iRank = ChatMgr.SGetChatRank(iindex);
        
        gameObject.SetActive(true);
        imgIcon.sprite = AddressableMgr.GetPlayerIcon(iIcon);
        
        // Rank and title decorate the name before it is joined to the message with a line break.
        string strUser = FormatString.GetChatName(iRank, iTitle, strName);
        txtMsg.text = FormatString.CombineStringWithBreakLine(strUser, strMsg);
    }

    public override void RefreshCellView() {
        base.RefreshCellView();
        SetData(itemID);
    }

    public void BtnSelf() {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        ChatMgr.SSelectChat(itemID);
    }

}
