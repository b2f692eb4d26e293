/*
 * Plays the assigned sub-emitter particle system 0.2 seconds after Start, calling it by name
 * through Invoke.
 */
using UnityEngine;

public class MissileController : MonoBehaviour
{
    public ParticleSystem subEmitter; // Sub-emiiter을 할당할 변수
    public ParticleSystem ptcSelf;

    void Start()
    {
        Invoke("TriggerSubEmitter", 0.2f);
    }

    void TriggerSubEmitter()
    {
        subEmitter.Play();
    }
}
