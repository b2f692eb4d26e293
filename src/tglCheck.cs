/*
 * Tints a toggle's image white when on and translucent grey when off, keeps the text black, and
 * applies this once at Start so the initial state matches.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class tglCheck : MonoBehaviour
{
    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    public Image image;
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private Material[] txtMat;
    void Start()
    {
        toggle.onValueChanged.AddListener(ColorChange);
        ColorChange(toggle.isOn);
    }

    /// <summary>
    /// Virtual so that subclasses can replace the colouring; the listener added in Start calls the
    /// override.
    /// </summary>
    public virtual void ColorChange(bool toggle)
    {
        if (toggle)
        {
            image.color = new Color(1f, 1f, 1f);
            text.color = new Color(0f, 0f, 0f);
        }
        else
        {
            image.color = new Color(0.6509804f, 0.6509804f, 0.6509804f, 0.69803923f);
            text.color = new Color(0f, 0f, 0f);
        }
    }
}
