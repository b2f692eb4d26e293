/*
 * Shows one tab in the event list. SetKey stores the event id. FirstOpen then finds the widgets,
 * picks a single-timer or double-timer layout from the move type and requests the banner image,
 * while SecondOpen repeats only the request. When the image arrives, SetImage sets the sprite and
 * background colour, and TextSetting fills in the title, description and remaining times, or a
 * start countdown for an event that has not begun. BtnOpenEvent passes what the tab shows to
 * EventMgr.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventTab : MonoBehaviour
{
    /// <summary>
    /// The event id used for every DataHandler.GetEvent lookup. It must be set before FirstOpen
    /// runs.
    /// </summary>
    private int Key;
    [SerializeField] private Image bg;
    private Image imgEvent;
    private TextMeshProUGUI txtTitle;
    private TextMeshProUGUI txtExplain;
    private GameObject bgLock;

    private GameObject objSingleTimer;
    private TextMeshProUGUI txtSingleTimer;

    private GameObject objDoubleTimer;
    private TextMeshProUGUI txtDoubleTimer;
    private TextMeshProUGUI txtDoubleTimerShop;

    private GameObject objLockTimer;
    private TextMeshProUGUI txtLockTimer;

    public void SetKey(int key)//이벤트 키를 넣어줌.
    {
        Key = key;
    }

    public void FirstOpen()
    {
        imgEvent = transform.Find("EventImage").GetComponent<Image>();
        txtTitle = transform.Find("txtTabTitle").GetComponent<TextMeshProUGUI>();
        txtExplain = transform.Find("txtTabExplain").GetComponent<TextMeshProUGUI>();
        bgLock = transform.Find("bgLock").gameObject;

        objSingleTimer = transform.Find("bgTime").gameObject;
        txtSingleTimer = objSingleTimer.transform.Find("txtTabLimitTime").GetComponent<TextMeshProUGUI>();

        objDoubleTimer = transform.Find("bgDoubleTime").gameObject;
        txtDoubleTimer = objDoubleTimer.transform.Find("txtTabLimitTime").GetComponent<TextMeshProUGUI>();
        txtDoubleTimerShop = objDoubleTimer.transform.Find("txtTabLimitShopTime").GetComponent<TextMeshProUGUI>();

        objLockTimer = transform.Find("LockEvent").gameObject;
        txtLockTimer = objLockTimer.transform.Find("txtLockTimer").GetComponent<TextMeshProUGUI>();

        TorbeLor.dEvent data = DataHandler.GetEvent(Key);

        switch (data.moveType)//이벤트 종류에 따라 SingeTimer(ex. 패스,출첵)과 DoubleTimer(ex. 획득량 증가,거래소)로 표시
        {
            case TorbeLor.eEventMoveType.Exchange:
            case TorbeLor.eEventMoveType.Roulette:
            case TorbeLor.eEventMoveType.Raise:
                // TextSetting makes the same choice again once the event has started, after it
                // checks the start time.
                objSingleTimer.SetActive(false);
                objDoubleTimer.SetActive(true);
                break;

            default:
                objSingleTimer.SetActive(true);
                objDoubleTimer.SetActive(false);
                break;
        }

        BtnEvent(Key);
    }

    public void SecondOpen()//이미지 로딩 외의 것들 갱신해주는 함수
    {
        BtnEvent(Key);
    }

    public void Close()
    {
        // Drops the sprite reference. SecondOpen requests the image again.
        imgEvent.sprite = null;
    }

    public void BtnOpenEvent()
    {
        // The active timer object decides which call is made. While the start countdown shows,
        // both timer objects are hidden, so the double-timer branch is taken.
        if (objSingleTimer.activeSelf)
            EventMgr.SOpenEvent(Key, imgEvent.sprite, bg.color, txtTitle.text, txtExplain.text, txtSingleTimer.text, null, true);
        else
            EventMgr.SOpenEvent(Key, imgEvent.sprite, bg.color, txtTitle.text, txtExplain.text, txtDoubleTimer.text, txtDoubleTimerShop.text, false);

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void BtnEvent(int key)
    {
        TorbeLor.dEvent pData = DataHandler.GetEvent(key);

        // An unknown id returns before any request, so SetImage and the texts never run for it.
        if (pData == null)
            return;

        // SetImage is the callback, so the colour and texts are filled in only after the image
        // request completes.
        SvConnectManager.Instance.RequestEventImage(pData.path, SetImage);
    }

    public void SetImage(Sprite img)
    {
        imgEvent.sprite = img;

        int[] arrCol = DataHandler.GetEvent(Key).bgColor;
        // bgColor holds RGB components from 0 to 255, and each is divided by 255 for the 0 to 1
        // colour range. For example, {255, 51, 0} gives (1, 0.2, 0). Alpha stays at 1.
        bg.color = new Color((float)(arrCol[0] / 255f), (float)(arrCol[1] / 255f), (float)(arrCol[2] / 255f));

        TextSetting();
    }

    public void TextSetting()
    {
        TorbeLor.dEvent eventTable = DataHandler.GetEvent(Key);
        // The move type's integer value is combined with the "event" and "eventdesc" prefixes to
        // form the title and description localization keys.
        string eventKeyName = ((int)eventTable.moveType).ToString();

        txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("event", eventKeyName));
        txtExplain.text = LocalizationText.GetText(FormatString.CombineAllString("eventdesc", eventKeyName));

        // A start time in the future hides both timer layouts and shows a countdown to the start
        // instead.
        if(eventTable.startAt > TimeUtils.Now())
        {
            objSingleTimer.SetActive(false);
            objDoubleTimer.SetActive(false);
            objLockTimer.SetActive(true);

            txtLockTimer.text = FormatString.CombineAllString(FormatString.TextLeftTimeDH(eventTable.startAt)) ;
        }
        else
        {
            objLockTimer.SetActive(false);
            bool isDouble = eventTable.moveType == TorbeLor.eEventMoveType.Exchange || eventTable.moveType == TorbeLor.eEventMoveType.Roulette || eventTable.moveType == TorbeLor.eEventMoveType.Raise;
            objSingleTimer.SetActive(!isDouble);
            objDoubleTimer.SetActive(isDouble);
            switch (eventTable.moveType)
            {
                case TorbeLor.eEventMoveType.Attend10:
                    // Attendance events take their end time from the system attendance list rather
                    // than from the event row: index 0 for Attend10 and index 2 for Attend7.
                    txtSingleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(DataHandler.GetSysAttend()[0].endAt));
                    break;
                case TorbeLor.eEventMoveType.Attend7:
                    txtSingleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(DataHandler.GetSysAttend()[2].endAt));
                    break;

                case TorbeLor.eEventMoveType.Exchange:
                case TorbeLor.eEventMoveType.Roulette:
                case TorbeLor.eEventMoveType.Raise:
                    txtDoubleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_drop_time"), " : ", FormatString.TextLeftTimeDH(eventTable.endAt));
                    // The shop countdown runs three days past the event's end, so it targets endAt
                    // plus three days.
                    txtDoubleTimerShop.text = FormatString.CombineAllString(LocalizationText.GetText("event_shop_time"), " : ", FormatString.TextLeftTimeDH(eventTable.endAt.AddDays(3)));

                    break;
  
                default :
                    txtSingleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(eventTable.endAt));

                   break;
            }
        }

       
    }
}
