/*
 * Runs a colour-tuning screen. Opening it hides the battle and main canvases and shows a UI root.
 * The first open starts a coroutine that loads three colours (hair, second hair, eye) into RGB
 * sliders and requests a cloth texture for the preview character. Slider callbacks copy the slider
 * values into the working colours, show them as 0–255 and push them to the preview. ApplyColor
 * saves the working colours as the restore point, and ResetColor moves the sliders back to it,
 * while the iLoading counter makes the public entry points return early when another is already
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ColorTestMgr : MonoBehaviour
{
    /// <summary>
    /// Channels are written as 0–255 and divided by 255 to get Unity's 0–1 range; Init copies them
    /// into both the working and the restore colours.
    /// </summary>
    private static readonly Color ClrBaseHair = new Color(165f / 255f, 150f / 255f, 215f / 255f, 255f / 255f);
    private static readonly Color ClrBaseHair2 = new Color(255f / 255f, 124f / 255f, 192f / 255f, 255f / 255f);
    private static readonly Color ClrBaseEye = new Color(255f / 255f, 131f / 255f, 206f / 255f, 255f / 255f);
    static string[] StrCostumes = new[]
    {
        "skeleton",
        "skeleton22"
    };
    [Header("UI")]
    [SerializeField] 
    private Canvas canvasBattle;
    [SerializeField]
    private Canvas canvasMain;
    [SerializeField] 
    private GameObject goCanvasUI;
    [SerializeField] 
    private TextMeshProUGUI txtT;
    [SerializeField] 
    private IVCharUI ivChar;
    [SerializeField] 
    private Slider sldHairR;
    [SerializeField] 
    private Slider sldHairG;
    [SerializeField] 
    private Slider sldHairB;
    [SerializeField] 
    private Slider sldHair2R;
    [SerializeField] 
    private Slider sldHair2G;
    [SerializeField] 
    private Slider sldHair2B;
    [SerializeField] 
    private Slider sldEyeR;
    [SerializeField] 
    private Slider sldEyeG;
    [SerializeField] 
    private Slider sldEyeB;
    [SerializeField] 
    private TextMeshProUGUI txtHairR;
    [SerializeField] 
    private TextMeshProUGUI txtHairG;
    [SerializeField] 
    private TextMeshProUGUI txtHairB;
    [SerializeField] 
    private TextMeshProUGUI txtHair2R;
    [SerializeField] 
    private TextMeshProUGUI txtHair2G;
    [SerializeField] 
    private TextMeshProUGUI txtHair2B;
    [SerializeField] 
    private TextMeshProUGUI txtEyeR;
    [SerializeField] 
    private TextMeshProUGUI txtEyeG;
    [SerializeField] 
    private TextMeshProUGUI txtEyeB;

    private Color clrHair;
    private Color clrHair2;
    private Color clrEye;
    
    private Color clrBefHair;
    private Color clrBefHair2;
    private Color clrBefEye;
    
    /// <summary>
    /// Re-entrancy counter: each public entry point returns at once if it is above zero, and holds
    /// it at one while running.
    /// </summary>
    private int iLoading = 0;
    /// <summary>
    /// Cleared on the first OpenColor so Init starts only once; later opens reset to the saved
    /// colours instead.
    /// </summary>
    private bool bInitNeed = true;
    private IEnumerator Init()
    {
        // Waits one frame before touching the sliders and the preview.
        yield return null;
        
        clrHair = ClrBaseHair;
        clrHair2 = ClrBaseHair2;
        clrEye = ClrBaseEye;
        
        clrBefHair = clrHair;
        clrBefHair2 = clrHair2;
        clrBefEye = clrEye;
        
        // R and G are set silently, but assigning B through value raises the slider's change
        // event, so any listener on it sees all three channels already in place.
        sldHairR.SetValueWithoutNotify(clrHair.r);
        sldHairG.SetValueWithoutNotify(clrHair.g);
        sldHairB.value = clrHair.b;
        
        sldHair2R.SetValueWithoutNotify(clrHair2.r);
        sldHair2G.SetValueWithoutNotify(clrHair2.g);
        sldHair2B.value = clrHair2.b;
        
        sldEyeR.SetValueWithoutNotify(clrEye.r);
        sldEyeG.SetValueWithoutNotify(clrEye.g);
        sldEyeB.value = clrEye.b;
        
        // Requests cloth 1; ALoadClothComp receives the texture when the load completes.
        AddressableMgr.LoadClothSpine(1, ALoadClothComp);
    }
    public void OpenColor()
    {
        if (this.iLoading > 0)
            return;
        this.iLoading++;
        
        txtT.text = "Color Test";
        goCanvasUI.SetActive(true);
        canvasBattle.enabled = false;
        canvasMain.enabled = false;
        if (bInitNeed)
        {
            bInitNeed = false;
            StartCoroutine(Init());
        }
        else
        {
            // ResetColor would return at once while the counter is held, so the counter is
            // released around the call and taken back for the closing decrement.
            this.iLoading--; ResetColor(); this.iLoading++;
        }

        this.iLoading--;
    }

    public void CloseColor()
    {
        if (this.iLoading > 0)
            return;
        this.iLoading++;

        goCanvasUI.SetActive(false);
        canvasBattle.enabled = true;
        canvasMain.enabled = true;

        this.iLoading--;
    }
    
    /// <summary>
    /// Alpha is never changed here, so it stays at the base value of 1. The label rounds up: a
    /// slider at 0.5 gives 127.5, shown as 128.
    /// </summary>
    public void OnUpdateSliderHair()
    {
        this.clrHair.r = sldHairR.value;
        this.clrHair.g = sldHairG.value;
        this.clrHair.b = sldHairB.value;
        this.txtHairR.text = Mathf.CeilToInt(sldHairR.value * 255).ToString();
        this.txtHairG.text = Mathf.CeilToInt(sldHairG.value * 255).ToString();
        this.txtHairB.text = Mathf.CeilToInt(sldHairB.value * 255).ToString();
        ivChar.SetHairColor(this.clrHair);
    }
    public void OnUpdateSliderHair2()
    {
        this.clrHair2.r = sldHair2R.value;
        this.clrHair2.g = sldHair2G.value;
        this.clrHair2.b = sldHair2B.value;
        this.txtHair2R.text = Mathf.CeilToInt(sldHair2R.value * 255).ToString();
        this.txtHair2G.text = Mathf.CeilToInt(sldHair2G.value * 255).ToString();
        this.txtHair2B.text = Mathf.CeilToInt(sldHair2B.value * 255).ToString();
        ivChar.SetHair2Color(this.clrHair2);
    }
    public void OnUpdateSliderEye()
    {
        this.clrEye.r = sldEyeR.value;
        this.clrEye.g = sldEyeG.value;
        this.clrEye.b = sldEyeB.value;
        this.txtEyeR.text = Mathf.CeilToInt(sldEyeR.value * 255).ToString();
        this.txtEyeG.text = Mathf.CeilToInt(sldEyeG.value * 255).ToString();
        this.txtEyeB.text = Mathf.CeilToInt(sldEyeB.value * 255).ToString();
        ivChar.SetEyeColor(this.clrEye);
    }
    
    public void ResetColor()
    {
        if (this.iLoading > 0)
            return;
        this.iLoading++;
        
        // Assigning value instead of setting it silently lets the slider change events fire, so
        // listeners can pick up the restored colour.
        sldHairR.value = this.clrBefHair.r;
        sldHairG.value = this.clrBefHair.g;
        sldHairB.value = this.clrBefHair.b;
        sldHair2R.value = this.clrBefHair2.r;
        sldHair2G.value = this.clrBefHair2.g;
        sldHair2B.value = this.clrBefHair2.b;
        sldEyeR.value = this.clrBefEye.r;
        sldEyeG.value = this.clrBefEye.g;
        sldEyeB.value = this.clrBefEye.b;
        
        this.iLoading--;
    }
    public void ApplyColor()
    {
        if (this.iLoading > 0)
            return;
        this.iLoading++;
        // Reads the working colours, not the sliders, so it saves whatever the last slider
        // callbacks stored.
        this.clrBefHair = this.clrHair;
        this.clrBefHair2 = this.clrHair2;
        this.clrBefEye = this.clrEye;
        
        this.iLoading--;
    }

    /// <summary>
    /// Completion callback for the cloth load started in Init; passes the texture straight to the
    /// preview character.
    /// </summary>
    private void ALoadClothComp(Texture2D obj)
    {
        ivChar.SetCostume(obj);
    }   
}
