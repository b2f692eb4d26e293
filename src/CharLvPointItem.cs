/*
 * Holds the inspector references for one character level-point row: icon, level, name, current
 * value, max level, price text and price button. The class declares no methods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharLvPointItem : MonoBehaviour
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
