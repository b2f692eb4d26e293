/*
 * A list cell holding arrays of icon buttons with matching lock and select images.
 */
using UnityEngine;
using UnityEngine.UI;

public class EScrPlayerIcon : EScrCell
{
    private Button[] btnIcon;
    private Image[] imgLock;
    private Image[] imgSelect;
}
