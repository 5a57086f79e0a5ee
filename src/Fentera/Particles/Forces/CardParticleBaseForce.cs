using UnityEngine;

namespace Fentera.Particles.Forces
{
	/// <summary>
	/// A force of a card particle world, centred on this object: each step it changes a
	/// particle's velocity and may turn it.
	/// </summary>
	public abstract class CardParticleBaseForce : MonoBehaviour
	{
		/// <summary>
		/// Acts on particle a_index of a_count for a step of a_deltaTime seconds.
		/// </summary>
		public abstract void Apply(ref CardParticle a_particle, int a_index, int a_count, float a_deltaTime);
	}
}
