/*
 * Plays background music loaded through Addressables and short effects on three child audio
 * sources. One instance persists across scenes, and any later copies are destroyed. The static
 * BgmOn, EfcOn and VoiceOn flags gate playback. Changing BgmOn stops the music or reloads the
 * selected track, so the sleep screen can mute and restore it through these properties. Loading a
 * track completes in ALoadBgmComp, which swaps the clip, releases the previous Addressables handle
 * and reports the track name to the UI.
 */
using DG.Tweening;

using Firebase;

using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = UnityEngine.Random;

using TMPro;

using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Pairs a SoundName with its clip. The sfx array is indexed by casting the enum, so entries must
/// follow the enum's order.
/// </summary>
[Serializable]
public class Sound
{
    public SoundName name;
    public AudioClip clip;
}

public class SoundMgr : MonoBehaviour
{   
    AudioSource asPlayer = null;
    AudioSource[] sfxPlayer = null;
    AsyncOperationHandle<AudioClip> handleBgm;

    static SoundMgr curMgr = null;

    [SerializeField] Sound[] sfx = null;

    static bool BBgmOn = true;
    static bool BEfcOn = true;
    static bool BVoiceOn = true;
    public static bool BgmOn
    {
        get { return BBgmOn; }
        // Acts only on a change of value, and only once an instance exists. Before that, just the
        // flag is stored.
        set
        {
            if (curMgr != null)
            {
                if (BBgmOn == true && value == false)
                    curMgr.StopBgm();
                if (BBgmOn == false && value == true)
                    curMgr.PlayBgmSelected();
            }
            BBgmOn = value;
        }
    }
    public static bool EfcOn
    {
        get { return BEfcOn; }
        set { BEfcOn = value; }
    }
    public static bool VoiceOn
    {
        get { return BVoiceOn; }
        set { BVoiceOn = value; }
    }

    /// <summary>
    /// Starts at 1 so ChangeBgm refuses to run until Start has looked up the audio sources and
    /// decremented it.
    /// </summary>
    int iLoading = 1;
    void Awake()
    {
        if (curMgr != null)
        {
            Destroy(this.gameObject);
            return;
        }

        curMgr = this;
        DontDestroyOnLoad(this.gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {
        asPlayer = GetComponent<AudioSource>();
        sfxPlayer = new AudioSource[3];
        sfxPlayer[0] = asPlayer.transform.Find("sfx").gameObject.GetComponent<AudioSource>();
        sfxPlayer[1] = asPlayer.transform.Find("sfx (1)").gameObject.GetComponent<AudioSource>();
        sfxPlayer[2] = asPlayer.transform.Find("sfx (2)").gameObject.GetComponent<AudioSource>();
        --iLoading;
    }

    /// <summary>
    /// The index of the last requested track, or -1 when none has been chosen. PlayBgmSelected does
    /// nothing while it is -1.
    /// </summary>
    int iSelectedBgm = -1;
    public static void SSetAmxGroupBgm(AudioMixerGroup amxg)
    {
        if (curMgr != null)
            curMgr.SetAmxGroupBgm(amxg);
    }
    public void SetAmxGroupBgm(AudioMixerGroup amxg)
    {
        if (asPlayer != null)
            asPlayer.outputAudioMixerGroup = amxg;
    }
    public static void PrintBgmLog()
    {

    }
    /// <summary>
    /// Releases the loaded clip's handle so the asset can be unloaded.
    /// </summary>
    void StopBgm()
    {
        asPlayer.Stop();
        asPlayer.clip = null;
        if(handleBgm.IsValid())
            Addressables.Release(handleBgm);
    }

    void PlayBgmSelected()
    {
        if (iSelectedBgm < 0)
            return;

        Addressables.LoadAssetAsync<AudioClip>(FormatString.StringFormat("bgm/ac{0}.wav", DataHandler.GetBgmPath(iSelectedBgm))).Completed += ALoadBgmComp;

    }
    public static bool SPlayBgm(int idx)
    {
        if (curMgr != null)
            return curMgr.PlayBgm(idx);
        return false;
    }
    /// <summary>
    /// Requesting the current track returns false and reloads nothing. With BGM off, only the
    /// selection and the UI name change, and the clip is loaded later when BgmOn turns true.
    /// </summary>
    bool PlayBgm(int idx)
    {
        if (idx == iSelectedBgm)
            return false;

        iSelectedBgm = idx;
        if (BBgmOn == false)
        {
            GameUIMgr.SOnChangeBgm(LocalizationText.GetText(FormatString.StringFormat("bgm{0}", iSelectedBgm.ToString())));
            return true;
        }
        Addressables.LoadAssetAsync<AudioClip>(FormatString.StringFormat("bgm/ac{0}.wav", DataHandler.GetBgmPath(idx))).Completed += ALoadBgmComp;
        return true;
    }
    /// <summary>
    /// The old handle is released only after the new clip is already playing, so the music never
    /// points at a released asset.
    /// </summary>
    void ALoadBgmComp(AsyncOperationHandle<AudioClip> obj)
    {
        asPlayer.Stop();
        asPlayer.clip = obj.Result;
        asPlayer.Play();
        if (handleBgm.IsValid())
            Addressables.Release(handleBgm);
        handleBgm = obj;
        GameUIMgr.SOnChangeBgm(LocalizationText.GetText(FormatString.StringFormat("bgm{0}", iSelectedBgm.ToString())));
        AddressableMgr.SAddUnload();
    }
    public static void SPauseBgm()
    {
        if(curMgr != null)
            curMgr.asPlayer.Pause();
        GameUIMgr.SPrintTestLog("SPauseBgm");
    }
    public static void SResumeBgm()
    {
        if (curMgr != null)
            curMgr.asPlayer.Play();
        GameUIMgr.SPrintTestLog("SResumeBgm");
    }
    public static bool SChangeBgm()
    {
        if (curMgr != null)
            return curMgr.ChangeBgm();
        return false;
    }

    /// <summary>
    /// Moves to the next track and wraps to 1 when the next one is not available. For example, if
    /// the current track is 3 and 4 is unavailable, it plays 1. The choice is saved under "bgm"
    /// before playback starts.
    /// </summary>
    bool ChangeBgm()
    {
        if (iLoading > 0)
            return false;
        ++iLoading;

        int idx = iSelectedBgm + 1;
        if(DataHandler.IsAvailBgm(idx)==false)
        {
            idx = 1;
        }
        ES3.Save("bgm", idx);

        --iLoading;
        return PlayBgm(idx);
    }
    

    /// <summary>
    /// Plays up to three clips at once, each on its own source. A second call replaces whatever
    /// those sources are playing. Nothing plays while EfcOn is false.
    /// </summary>
    public static void PlaySfx(SoundName name1, SoundName name2 = SoundName.none, SoundName name3 = SoundName.none)
    {
        if (EfcOn)
        {
            curMgr.sfxPlayer[0].clip = curMgr.sfx[(int)name1].clip;
            curMgr.sfxPlayer[0].Play();
            if (name2 != SoundName.none)
            {
                curMgr.sfxPlayer[1].clip = curMgr.sfx[(int)name2].clip;
                curMgr.sfxPlayer[1].Play();
            }
            if (name3 != SoundName.none)
            {
                curMgr.sfxPlayer[2].clip = curMgr.sfx[(int)name3].clip;
                curMgr.sfxPlayer[2].Play();
            }
        }
    }
    /// <summary>
    /// Plays the first clip in sfx on the first source without checking EfcOn.
    /// </summary>
    public void ButtonSFXPlay()
    {
        curMgr.sfxPlayer[0].clip=curMgr.sfx[0].clip;
        curMgr.sfxPlayer[0].Play();
    }

}
