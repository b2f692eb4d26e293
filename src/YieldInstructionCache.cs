/*
 * Caches Unity yield instructions so coroutines can reuse one object per wait duration or per
 * condition delegate instead of allocating a new one each time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class YieldInstructionCache{

    class FloatComparer:IEqualityComparer<float>{ 
        bool IEqualityComparer<float>.Equals(float x, float y){ 
            return x == y; 
        } 
        int IEqualityComparer<float>.GetHashCode(float obj){ 
            return obj.GetHashCode(); 
        } 
    } 
    /// <summary>
    /// Keys use exact float equality, so 0.1f and a computed 0.1000001f get separate entries.
    /// </summary>
    static readonly Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(new FloatComparer()); // Dictionary  로 최적화

    public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
    public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate(); // 그냥 가져다 쓰면 GC가 발생하여 WaitForEndOfFrame을 static로 만들어 해결.
    /// <summary>
    /// Keyed by delegate equality, so only the same method on the same target hits the cache; a new
    /// lambda closure creates a new entry.
    /// </summary>
    static readonly Dictionary<Func<bool>, WaitUntil> _waitUntil = new Dictionary<Func<bool>, WaitUntil>();


public static WaitForSeconds WaitForSeconds(float seconds) { 
        WaitForSeconds wfs; 
        if (!_timeInterval.TryGetValue(seconds, out wfs)) 
            _timeInterval.Add(seconds, wfs = new WaitForSeconds(seconds)); 
        return wfs; 
     } 


    public static WaitUntil WaitUntil(Func<bool> func) {
        WaitUntil wu;
        if (!_waitUntil.TryGetValue(func, out wu)) _waitUntil.Add(func, wu = new WaitUntil(func));
        return wu;
    }
}
