/*
 * Emits bursts of particles from particle systems assigned in the inspector, one group when
 * something is picked up and another when it is lost.
 */
namespace Assets.Scripts.Tools
{
    using UnityEngine;

    public class GhostParticlesEffect : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] onPickUp;
        private int onPickUpCount;

        [SerializeField] private ParticleSystem[] onLost;
        private int onLostCount;


        private void Awake()
        {
            // Counts are read only here, so replacing the arrays after wake leaves the loops using
            // the old lengths.
            onPickUpCount = onPickUp.Length;
            onLostCount = onLost.Length;
        }

        public void PlayPickUpEffect()
        {
            for (int particleSystemIndex = 0; particleSystemIndex < onPickUpCount; particleSystemIndex++)
            {
                // Emit spawns eight particles at once on each system, regardless of that system's
                // own emission rate.
                onPickUp[particleSystemIndex].Emit(8);
            }
        }

        public void PlayLostEffect()
        {
            for (int particleSystemIndex = 0; particleSystemIndex < onLostCount; particleSystemIndex++)
            {
                onLost[particleSystemIndex].Emit(8);
            }
        }
    }
}
