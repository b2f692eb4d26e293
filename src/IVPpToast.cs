/*
 * Toast that shows a message at full opacity and fades it out after a delay, reusing one paused
 * DOTween fade across calls. Init must run before Open.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;

public class IVPpToast : MonoBehaviour
{
    protected CanvasGroup canvasPopup;
    protected TextMeshProUGUI txtMsg;
    protected TweenerCore<float, float, FloatOptions> twcFade = null;

    public void Init()
    {
        canvasPopup = GetComponent<CanvasGroup>();
        txtMsg = transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();       
    }

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    public void Open(string strmsg, float ftime)
    {
        if (twcFade != null && twcFade.IsPlaying())
            twcFade.Pause();

        // A toast that is already visible is reported closed before the new message replaces it.
        if(gameObject.activeSelf)
            GameUIMgr.SOnClosePopup();

        txtMsg.text = strmsg;
        canvasPopup.alpha = 1f;
        gameObject.SetActive(true);

        if (twcFade == null)
        {
            twcFade = canvasPopup.DOFade(0f, 0.3f)
                            .SetDelay(ftime).SetAutoKill(false)
                            .SetUpdate(true).OnComplete(() => { GameUIMgr.SOnClosePopup(); gameObject.SetActive(false); }).Pause();
        }
        else
        {
            twcFade.SetDelay(ftime);
        }

        // Passing true with the new delay replays the delay and then the fade, and on completion
        // the fade reports the close and hides the object. SetUpdate(true) makes it ignore the
        // time scale.
        twcFade.Restart(true, ftime);   
    }
}
