/*
 * Activates the first four name effect objects at Start and shows or hides them together when the
 * toggle changes, so the array needs at least four entries.
 */
using UnityEngine;

public class ToggleName : MonoBehaviour
{
    public GameObject[] nameEffectText;

    void Start()
    {
        for (int i =0; i < 4; i++)
        {
            nameEffectText[i].SetActive(true);
        }
    }

    public void ToggleChanged(bool isHide)
    {
        for (int i = 0; i < 4; i++)
        {
            nameEffectText[i].SetActive(!isHide);
        }
    }
}
