using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SettingReadMgr : MonoBehaviour
{
    [UnityEngine.Header("Base")]
    [UnityEngine.SerializeField] UnityEngine.Audio.AudioMixer amxMaster;
    UnityEngine.Audio.AudioMixerGroup amxgBgm;
    UnityEngine.Audio.AudioMixerGroup amxgEfc;
    UnityEngine.Audio.AudioMixerGroup amxgVoice;

    void Start()
    {
        // FindMatchingGroups returns an array and [0] takes its first match, so a mixer without
        // such a group throws here.
        amxgBgm = amxMaster.FindMatchingGroups("Bgm")[0];
        amxgEfc = amxMaster.FindMatchingGroups("Efc")[0];
        amxgVoice = amxMaster.FindMatchingGroups("Voice")[0];
        SoundMgr.SSetAmxGroupBgm(amxgBgm);

        // Runs after the groups are found, so SoundMgr already holds the Bgm group when the
        // volumes are applied.
        LoadSoundSettings();
    }

    void LoadSoundSettings()
    {
        var val = ES3.Load<float>("bgmvol", 0.75f);
        var _val = ES3.Load<float>("efcvol", 0.75f);
        var vol = ES3.Load<float>("voicevol", 0.75f);

        // The clamp keeps Log10 finite: 0.0001 gives -4, or -80 dB.
        if (val < 0.0001f) val = 0.0001f;
        if (_val < 0.0001f) _val = 0.0001f;
        if (vol < 0.0001f) vol = 0.0001f;

        // A saved zero is clamped to exactly 0.0001, which fails this strict test, so the channel
        // counts as off.
        SoundMgr.BgmOn = val > 0.0001f;
        SoundMgr.EfcOn = _val > 0.0001f;
        SoundMgr.VoiceOn = vol > 0.0001f;

        // Converts the linear 0–1 volume to decibels: the default 0.75 gives about -2.5 dB.
        amxMaster.SetFloat("bgmvol", Mathf.Log10(val) * 20);
        amxMaster.SetFloat("efcvol", Mathf.Log10(_val) * 20);
        amxMaster.SetFloat("voicevol", Mathf.Log10(vol) * 20);
    }
}
