/*
 * Moves this object around the children of pointsParent in order, spending loopTime divided by the
 * point count on each leg on unscaled time, and loops for as long as it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointMoveCtr : MonoBehaviour
{
    public Transform pointsParent;
    public int startPoint;
    List<Transform> cornerPointList = new List<Transform>();
    public float loopTime;

    void Awake()
    {
        for(int i=0; i < pointsParent.childCount; i++)
        {
            cornerPointList.Add(pointsParent.GetChild(i));
        }
    }

    private void OnEnable()
    {
        StartCoroutine(EffectMove());
    }

    IEnumerator EffectMove()
    {
        if (cornerPointList.Count == 0)
            yield break;

        // startPoint must be a valid child index or this line throws.
        transform.localPosition = cornerPointList[startPoint].localPosition;
        int nextPoint = startPoint + 1;
        if(nextPoint >= cornerPointList.Count)
        {
            nextPoint = 0;
        }

        // With a loopTime of 4 and 4 points, each leg lasts 1 second; a loopTime of zero or less
        // stops the motion.
        float time = loopTime / cornerPointList.Count;
        if (time <= 0)
            yield break;
        float runTime = time;
        while (runTime > 0)
        {
            transform.localPosition = Vector3.Lerp(cornerPointList[startPoint].localPosition, cornerPointList[nextPoint].localPosition, (time - runTime) / time);
            yield return null;
            runTime -= Time.unscaledDeltaTime;
        }

        startPoint++;
        if(startPoint >= cornerPointList.Count)
        {
            startPoint = 0;
        }
        // Each finished leg starts a fresh coroutine for the next leg.
        StartCoroutine(EffectMove());
    }
}
