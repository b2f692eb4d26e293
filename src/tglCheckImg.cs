/*
 * Overrides the colouring to set the image black in both toggle states.
 */
using UnityEngine;

public class tglCheckImg : tglCheck
{
    public override void ColorChange(bool toggle)
    {
        image.color = new Color(0f, 0f, 0f);
    }
}
