/*
 * Plays a touch effect at each primary mouse or touch press, placing the first inactive object of
 * a fixed pool at the press point converted through the UI camera. Awake keeps one instance across
 * scene loads and removes the component from any duplicate.
 */
using UnityEngine;
using DiceKingdom.ScriptableObjectArchitecture;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class TouchViewer : Singleton<TouchViewer>
{
    [SerializeField] Camera UICamera;
    [SerializeField] GameObject[] touchEffectPool;

    private void Awake()
    {
        if (!Singleton<TouchViewer>.IsNull() && Singleton<TouchViewer>.Instance != this)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);
    }

    public void SetCamera(Camera camera)
    {
        UICamera = camera;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing happens until a camera is set by SetCamera or in the inspector.
        if (UICamera == null) return;
        
        if (Input.GetMouseButtonDown(0))
        {
            var position = GetCanvasPosision(Input.mousePosition);
            PlayTouchEffect(position);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            var position = GetCanvasPosision(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            var position = GetCanvasPosision(Input.mousePosition);
        }
    }

    private void PlayTouchEffect(Vector3 startPos)
    {
        // When every pooled effect is active, the press shows no effect.
        for (int i = 0; i < touchEffectPool.Length; i++)
        {
            if (!touchEffectPool[i].activeSelf)
            {
                touchEffectPool[i].transform.position = startPos;
                touchEffectPool[i].SetActive(true);
                return;
            }
        }
    }

    private Vector3 GetCanvasPosision(Vector3 input)
    {
        var outPos = UICamera.ScreenToWorldPoint(input);
        // Depth is set to zero so the effect lies at z 0 whatever depth the camera conversion
        // gave.
        outPos.z = 0;
        return outPos;
    }
}
