/*
 * Shows or hides the left and right arrow children of a horizontal scroll bar as its normalized
 * position changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabWrapTop : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollTopBar;

    private GameObject leftArrow;
    private GameObject rightArrow;

    private void Start()
    {
        leftArrow = scrollTopBar.transform.Find("LeftArrow").gameObject;
        rightArrow = scrollTopBar.transform.Find("RightArrow").gameObject;

        scrollTopBar.onValueChanged.AddListener(OnScrollChanged);
    }

    private void OnScrollChanged(Vector2 scrollPosition)
    {
        // Near 0 only the left arrow is hidden, and near 1 only the right one is; the other arrow
        // keeps its state until a middle position shows both.
        if (scrollPosition.x <= 0.01f)
        {
            leftArrow.SetActive(false);
        }
        else if (scrollPosition.x >= 0.99f)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
            rightArrow.SetActive(true);
        }
    }
}
