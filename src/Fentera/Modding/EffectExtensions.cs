using UnityEngine;

namespace Fentera.Modding
{
    /// <summary>
    /// Helpers for effect objects.
    /// </summary>
    public static class EffectExtensions
    {
        /// <summary>
        /// Stops every particle system of the effect, at any depth, letting the particles already
        /// out finish.
        /// </summary>
        public static void Stop(this Transform a_effect)
        {
            foreach (ParticleSystem particles in a_effect.GetComponentsInChildren<ParticleSystem>(true))
            {
                particles.Stop(false);
            }
        }
    }
}
