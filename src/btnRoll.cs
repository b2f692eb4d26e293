/*
 * Polls BattleMgr's auto flag each frame and shows the matching sprite on the auto button.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class btnRoll : MonoBehaviour
{
    [SerializeField]
    private Image btnAuto;

    [SerializeField]
    private Sprite autoSprite;
    [SerializeField]
    private Sprite nonAutoSprite;

    // Update is called once per frame
    void Update()
    {

        // The sprite is reassigned every frame, even when unchanged.
        if (BattleMgr.GetAuto())
        {
            btnAuto.sprite = autoSprite;
        }
        else
        {
            btnAuto.sprite = nonAutoSprite;
        }
    }

    
}
