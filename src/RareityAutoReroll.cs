/*
 * One rarity checkbox for auto reroll: a click passes its serialized rarity to EnhanceMgr, and the
 * label turns yellow while the toggle is on and white when it is off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RareityAutoReroll : MonoBehaviour
{
    [SerializeField]
    TorbeLor.eRarity rareity;
    TextMeshProUGUI txtName;
    Toggle checkBox;

    public void Init()
    {
        txtName = transform.Find("txtAbility").GetComponent<TextMeshProUGUI>();
        checkBox = transform.Find("CheckBox").GetComponent<Toggle>();
        CheckTextColor();
    }

    public void Localize()
    {
        // Only Legend and Mystic set label text; other rarities keep whatever the label already
        // shows.
        if (rareity == TorbeLor.eRarity.Legend)
        {
            txtName.text = LocalizationText.GetText("awaken_grade_hero_up");
        }
        else if (rareity == TorbeLor.eRarity.Mystic)
        {
            txtName.text = LocalizationText.GetText("awaken_grade_mystic");
        }
    }

    public void CheckBoxClick()
    {
        EnhanceMgr.SetAutoRareity(rareity);
        CheckTextColor();
    }

    public void CheckTextColor()
    {
        if (checkBox.isOn)
        {
            txtName.color = Global.CLR_TextYellow;
        }
        else
        {
            txtName.color = new Color(1, 1, 1);
        }
    }
}
