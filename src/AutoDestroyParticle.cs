/*
 * Removes a particle object after its main duration plus an extra delay, by deactivating it or
 * destroying it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestroyParticle : MonoBehaviour
{
    [SerializeField] private bool onlyDeactivate;
    [SerializeField] private float destoryPlusTime;
    [SerializeField] private ParticleSystem particle;

    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Runs on every enable, so a reactivated object schedules its removal again.
    /// </summary>
    void OnEnable()
    {
        if (onlyDeactivate)
        {
            Invoke("DisableSelf", particle.main.duration + destoryPlusTime);
        }
        else
        {
            Destroy(gameObject, particle.main.duration + destoryPlusTime);
        }
    }

    void DisableSelf()
    {
        gameObject.SetActive(false);
    }
}
