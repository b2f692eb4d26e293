/*
 * Generic lazy lookup of a single scene component of type T. The first access searches the scene
 * and caches the result. Instance logs an error and returns null when none exists. IsNull searches
 * without logging. RemoveInstance clears the cache so the next access searches again.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance {
        get {
            if ( instance == null ) {
                instance = FindObjectOfType( typeof( T ) ) as T;
                if ( instance == null ) {
                    Debug.LogError( "null instance : " + typeof( T ).Name );
                }
            }
            return instance;
        }
    }
    public static bool IsNull() {
        if ( instance == null ) {
            instance = FindObjectOfType( typeof( T ) ) as T;
        }
        return instance == null;
    }
    public static void RemoveInstance() {
        if ( instance == null ) return;
        instance = null;
    }
}
