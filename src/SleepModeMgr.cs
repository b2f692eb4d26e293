/*
 * Runs a sleep screen that dims the game and mutes it while it is shown. The screen is woken by
 * dragging a slider to its end. OnSleep shows the screen and starts a one-second setText timer
 * that updates the elapsed time, stage and battery. setOptimization(true) switches battle views
 * and sound off. Slider and pointer callbacks fade the cover, and a full drag while touching
 * starts OffSleep, which plays a wake animation, restores everything and hides the canvases. UI
 * references are looked up once through Localize(false), which must run before iloading allows
 * sleeping.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;

using System.Collections;
using System.Collections.Generic;

public class SleepModeMgr : MonoBehaviour
{
    /// <summary>
    /// While true, the next OnSleep calls Localize(false) to look up the child UI objects again.
    /// SReLocalize sets it back to true.
    /// </summary>
    private bool bReLocalize = true;
    public static SleepModeMgr curMgr;
    public Canvas canvasUI;
    /// <summary>
    /// Seconds spent asleep, shown by setText and reset to 0 on waking.
    /// </summary>
    private int itime = 0;
    /// <summary>
    /// Stays -1 until Localize(false) has bound the UI, so OnSleep exits early before then. It is
    /// set to 0 once bound, and is 1 while asleep.
    /// </summary>
    private int iloading = -1;
    /// <summary>
    /// With true, only the title text is refreshed. With false, every child object is found by its
    /// name under canvasUI and the fixed strings are set.
    /// </summary>
    public void Localize(bool bmain)
    {
        if(bmain)
        {
            txtMain.text = LocalizationText.GetText("sleep_title");
        }
        else
        {
            bReLocalize = false;
            txtMain.text = LocalizationText.GetText("sleep_title");
            sortingCanvas = canvasUI.transform.Find("SortingCanvas").GetComponent<Canvas>();
            skJelly = canvasUI.transform.Find("SleepJelly").GetComponent<SkeletonAnimation>();
            txtTime = sortingCanvas.transform.Find("txtTime").GetComponent<TextMeshProUGUI>();
            txtCurStageCount = sortingCanvas.transform.Find("txtCurStageCount").GetComponent<TextMeshProUGUI>();
            txtCurStage = sortingCanvas.transform.Find("txtCurStage").GetComponent<TextMeshProUGUI>();
            txtCurStage.text = FormatString.CombineAll(LocalizationText.GetText("all_now"), " ", LocalizationText.GetText("all_stage"));
            txtSliderDesc = sortingCanvas.transform.Find("txtSlide").GetComponent<TextMeshProUGUI>();
            txtSliderDesc.text = LocalizationText.GetText("sleep_slide");
            sldWake= sortingCanvas.transform.Find("sldWaken").transform.GetChild(0).GetComponent<Slider>();
            handle = sldWake.transform.Find("Handle Slide Area").transform.GetChild(0).GetComponent<RectTransform>();
            imgCover = sortingCanvas.transform.Find("imgCover").GetComponent<Image>();
            imgBattery = sortingCanvas.transform.Find("imgBattery").transform.GetChild(0).GetComponent<Image>();
            txtBattery = sortingCanvas.transform.Find("txtBattery").GetComponent<TextMeshProUGUI>();
            imgSldHandle=sldWake.transform.Find("Handle Slide Area").GetChild(0).GetComponent<Image>();

            iloading = 0;
        }
    }
    public static void SLocalize(bool bmain)
    {
        if(curMgr != null)
            curMgr.Localize(bmain);
    }
    /// <summary>
    /// Refreshes the title now and defers the full lookup until the next OnSleep.
    /// </summary>
    public static void SReLocalize()
    {
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
    }
    
    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }
    /// <summary>
    /// Closes nothing; it only reports whether the sleep canvas is currently enabled.
    /// </summary>
    private bool CloseMenu()
    {
        if(canvasUI.enabled)
        {
        }
        else
            return false;
        return true;
    }
    [SerializeField] TextMeshProUGUI txtMain;

    SkeletonAnimation skJelly;
    SkeletonAnimation skBackground;
    Canvas sortingCanvas;

    TextMeshProUGUI txtSleepMode;
    TextMeshProUGUI txtTime;
    TextMeshProUGUI txtCurStage;
    TextMeshProUGUI txtCurStageCount;
    TextMeshProUGUI txtSliderDesc;
    RectTransform handle;
    TextMeshProUGUI txtBattery;


    Slider sldWake;
    Image imgCover;
    Image imgBattery;
    Image imgSldHandle;
    
    private bool isSleep = false;
    private string area;
    private string stage;
    private bool isTouch;
    private Color colCover;
    private bool bEfcSaved = true, bBgmSaved = true, bVoiceSaved = true, bSoundMuted = false;
    public static void SOnSleep()
    {
        curMgr.OnSleep();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    public static bool GetIsSleep()
    {
        return curMgr.isSleep;
    }

    private void Awake()
    {
        curMgr = this;
        itime = 0;
        isSleep = false;
    }

    /// <summary>
    /// The stage number packs area and stage as hundreds and remainder, so 305 shows as "3 - 5".
    /// The time and stage are filled in before the iloading check, so they are written even when
    /// sleeping is refused.
    /// </summary>
    private void OnSleep()
    {
        if (bReLocalize)
            Localize(false);
        txtTime.text = FormatString.TextTimeSpace(itime);
        area = LocalizationText.GetText(FormatString.CombineAll("stage_areaname", (DataHandler.PlayData.curStage / 100).ToString()));
        stage = FormatString.CombineAll((DataHandler.PlayData.curStage / 100).ToString(), " - ", (DataHandler.PlayData.curStage % 100).ToString());
        txtCurStageCount.text = stage;
        if (iloading < 0)
            return;
        // The counter goes from 0 to 1, which is what setSlideValue requires before it will allow
        // waking.
        ++iloading;
        isSleep = true;
        setOptimization(true);
        // setText is first called one second after sleeping starts and then once every second
        // until OffSleep cancels it.
        InvokeRepeating("setText", 1, 1);

        // onOff
        canvasUI.enabled = true;
        skJelly.gameObject.SetActive(true);

        sortingCanvas.enabled = true;
        sldWake.value = 0;
        skJelly.AnimationState.SetAnimation(0, "idle", true);
    }
    /// <summary>
    /// The wake animation runs at 1.5x speed for 1.5 seconds while CoverCamera is held. Everything
    /// is restored only afterwards, so the battle views and sound come back after the animation
    /// ends.
    /// </summary>
    private IEnumerator OffSleep()
    {
        CoverCamera.Hold();
        skJelly.AnimationState.SetAnimation(0, "wakeup", false);
        skJelly.timeScale = 1.5f;
        yield return new WaitForSeconds(1.5f);
        skJelly.timeScale = 1f;
        CoverCamera.Release();
        --iloading;
        isSleep = false;
        setOptimization(false);
        CancelInvoke("setText");

        skJelly.gameObject.SetActive(false);
        sortingCanvas.enabled = false;
        canvasUI.enabled = false;

        itime = 0;
    }
    /// <summary>
    /// Raises the cover alpha by 0.015 every 0.1 s until it passes 0.5, which takes about 34 steps
    /// or roughly 3.4 seconds.
    /// </summary>
    private IEnumerator FadeCover()
    {
        colCover = Color.black;
        colCover.a = 0;
        while (colCover.a <= 0.5f)
        {
            colCover.a += 0.015f;
            imgCover.color = colCover;
            yield return new WaitForSeconds(0.1f);
        }
    }
    /// <summary>
    /// The cover alpha falls as the slider moves: a value of 0 gives 0.5 (dimmest) and a value of 1
    /// gives 0 (clear).
    /// </summary>
    public void setSlideValue()
    {
        StopCoroutine(FadeCover());
        colCover.a = 0.5f - sldWake.value * 0.5f;
        imgCover.color = colCover;

        if (sldWake.value >= 0.95f && iloading > 0)
        {
            // isSleep is cleared before the coroutine starts, so further slider events during the
            // wake animation cannot start OffSleep a second time.
            if (isSleep&&isTouch)
            {
                isSleep = false;
                StartCoroutine(OffSleep());
            }
        }
    }
    /// <summary>
    /// true turns off popups, the battle camera, the battle interface, damage text and all sound;
    /// false turns them back on, with sound returning to the settings it had before.
    /// </summary>
    public void setOptimization(bool bvalue)
    {
        // If any canvas in openUis is enabled, the main UI is switched off whatever bvalue is.
        for (int i = 0; i < openUis.Length; i++)
        {
            if (openUis[i].enabled)
            {
                GameUIMgr.SSetMainUiOn(false);
            }

        }
        GameUIMgr.SSetPopupUiOn(!bvalue);
        BattleMgr.SSetCameraOn(!bvalue);
        BattleMgr.SSetBattleUiOn(!bvalue);
        BattleMgr.SSetClearFailUiOn(!bvalue);
        BattleMgr.SSetOnDamageText(!bvalue);
        // The sound flags are saved only on the first mute. A second setOptimization(true) would
        // otherwise save the already-muted false values and lose the user's settings.
        if (bvalue && !bSoundMuted)
        {
            bEfcSaved = SoundMgr.EfcOn;
            bBgmSaved = SoundMgr.BgmOn;
            bVoiceSaved = SoundMgr.VoiceOn;
        }
        bSoundMuted = bvalue;
        // Each flag comes back on only if it was on before the mute. For example, if BGM was on,
        // sleeping sets BgmOn to false, which stops the music, and waking sets it back to true,
        // which reloads the selected track.
        SoundMgr.EfcOn = !bvalue && bEfcSaved;
        SoundMgr.BgmOn = !bvalue && bBgmSaved;
        SoundMgr.VoiceOn = !bvalue && bVoiceSaved;
    }
    public void setText()
    {
        txtTime.text = FormatString.TextTimeSpace(itime);
        area = LocalizationText.GetText(FormatString.CombineAll("stage_areaname", (DataHandler.PlayData.curStage / 100).ToString()));
        stage = FormatString.CombineAll((DataHandler.PlayData.curStage / 100).ToString(), " - ", (DataHandler.PlayData.curStage % 100).ToString());
        txtCurStageCount.text = stage;
        // SystemInfo.batteryLevel runs from 0 to 1, so 0.42 fills the icon to 0.42 and shows
        // "42%". Unity returns -1 when the level is unavailable.
        imgBattery.fillAmount= SystemInfo.batteryLevel;

        txtBattery.text = FormatString.CombineAll((SystemInfo.batteryLevel * 100).ToString(), '%');
        // itime is incremented after it is displayed, so the value shown is one second behind the
        // counter.
        ++itime;
    }
    
    public bool bAutoSleep;

    /// <summary>
    /// Releasing the slider short of 0.95 snaps it back to 0 and restores the full 0.5 dimming.
    /// </summary>
    public void OnPointerUp()
    {
        isTouch = false;
        imgSldHandle.raycastTarget = true;
        if (sldWake.value < 0.95f)
        {
            sldWake.value = 0;
            colCover.a = 0.5f - sldWake.value * 0.5f;
            imgCover.color = colCover;
        }        
    }
    /// <summary>
    /// isTouch marks a drag in progress; setSlideValue only wakes the game while it is true.
    /// </summary>
    public void OnPointerDown()
    {
        isTouch = true;
        sldWake.value = 0;
        colCover.a = 0.5f - sldWake.value * 0.5f;
    }

    public static void SSetAutoSleep(bool bvalue)
    {
        curMgr.bAutoSleep = bvalue;
    }
    public static bool SGetAutoSleep()
    {
        return curMgr.bAutoSleep;
    }
    [SerializeField] Canvas[] openUis;

}
