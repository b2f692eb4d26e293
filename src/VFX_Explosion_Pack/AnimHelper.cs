/*
 * On wake, gives all listed particle systems one shared random seed and starts them. If
 * selfdestruct_in is nonzero, it destroys its GameObject after that many seconds.
 */
using UnityEngine;

namespace VFX_Explosion_Pack
{
    public class AnimHelper : MonoBehaviour
    {
        public float selfdestruct_in = 4f;

        public ParticleSystem[] reseed_particles;

        // Use this for initialization
        void Awake()
        {
            uint seed =(uint) Random.Range(0f, 10000000000f);

            // Using one seed for all systems makes them draw the same random sequence, while each
            // spawn still gets a new seed.
            for (int i = 0; i < reseed_particles.Length; i++)
            {
                reseed_particles[i].randomSeed = seed;
                reseed_particles[i].Play();
            }
            
        }

        void Start()
        {
            if (selfdestruct_in != 0)
                Destroy(gameObject, selfdestruct_in);
        }


    }
}
