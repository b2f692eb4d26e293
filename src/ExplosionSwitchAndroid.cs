/*
 * Cycles the active child the same way as the keyboard version, but each press of mouse button 0
 * shakes the camera and advances to the next child, wrapping to the first; there is no backward
 * step.
 */
using UnityEngine;

public class ExplosionSwitchAndroid : MonoBehaviour
{
    public int selectedExplosion = 0;
    public CameraShake cameraShake;

    void Start()
    {
        SelectExplosion();
    }

    void Update()
    {
        if(Input.GetMouseButtonDown(0))
            StartCoroutine(cameraShake.Shake(0.1f, 0.2f));

        int DisabledExplosion = selectedExplosion;

        if (Input.GetMouseButtonDown(0))
        {
            // With a childCount of 0 or 1 this test holds at index 0, so the selection stays put
            // and nothing is re-toggled.
            if (selectedExplosion >= transform.childCount - 1)            
                selectedExplosion = 0;            
            else            
                selectedExplosion++;            
        }     

        if (DisabledExplosion != selectedExplosion)        
            SelectExplosion();      
    }

    void SelectExplosion()
    {
        int i = 0;
        foreach (Transform explosion in transform)
        {
            if (i == selectedExplosion)
                explosion.gameObject.SetActive(true);
            else
                explosion.gameObject.SetActive(false);
            i++;
        }
    }
}
