/*
 * Cycles which child object is active. E steps forward and Q steps back through the children,
 * wrapping around at both ends, and each press also starts a camera shake. Start activates the
 * child at the initial index.
 */
using UnityEngine;

public class ExplosionSwitch : MonoBehaviour
{
    public int selectedExplosion = 0;
    public CameraShake cameraShake;

    void Start()
    {
        SelectExplosion();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
            StartCoroutine(cameraShake.Shake(0.1f, 0.2f));

        if (Input.GetKeyDown(KeyCode.Q))
            StartCoroutine(cameraShake.Shake(0.1f, 0.2f));

        // This is the index before input, compared at the end so the children are re-toggled only
        // when the selection actually changed.
        int DisabledExplosion = selectedExplosion;

        if (Input.GetKeyDown(KeyCode.E))
        {
            // Stepping past the last child wraps to 0, so with 3 children index 2 becomes 0.
            if (selectedExplosion >= transform.childCount - 1)            
                selectedExplosion = 0;            
            else            
                selectedExplosion++;            
        }

        if (Input.GetKeyDown(KeyCode.Q))        
            if (selectedExplosion <= 0)            
                selectedExplosion = transform.childCount - 1;            
            else            
                selectedExplosion--;           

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
