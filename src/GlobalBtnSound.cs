/*
 * Gives UI buttons a public method that plays the button-press sound.
 */
using UnityEngine;

public class GlobalBtnSound : MonoBehaviour
{
    public void SFXBtnPress()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
