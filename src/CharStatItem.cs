/*
 * Holds the inspector references for one character stat row. It has the same fields as
 * CharLvPointItem: icon, level, name, current value, max level, price text and price button. It
 * declares no methods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharStatItem : MonoBehaviour
{
    [Header("UI")]
    [SerializeField]
    private Image imgIcon;
    [SerializeField]
    private TextMeshProUGUI txtLevel;
    [SerializeField]
    private TextMeshProUGUI txtName;
    [SerializeField]
    private TextMeshProUGUI txtValueCur;
    [SerializeField]
    private TextMeshProUGUI txtMaxLevel;
    [SerializeField]
    private TextMeshProUGUI txtPrice;
    [SerializeField]
    private ButtonIV btnPrice;

}
