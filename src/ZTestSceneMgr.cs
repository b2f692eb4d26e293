/*
 * On start, initializes AddressableMgr with argument 3; the button handler does nothing.
 */
using UnityEngine;


public class ZTestSceneMgr : MonoBehaviour
{
    [SerializeField] SpriteRenderer[] sprs;

    void Start()
    {
        AddressableMgr.Init(3);
    }

    public void BtnSpriteTest()
    {
    }
}
