using UnityEngine;

namespace Fentera.Particles.Forces
{
	/// <summary>
	/// Pulls the particles to this object like a damped spring, turning them to its rotation.
	/// </summary>
	public class CardParticlePointForce : CardParticleBaseForce
	{
		[SerializeField] private float m_strength = 20f;
		[SerializeField] private float m_damping = 5f;
		[SerializeField] private float m_turnSpeed = 5f;

		public override void Apply(ref CardParticle a_particle, int a_index, int a_count, float a_deltaTime)
		{
			Vector3 toPoint = transform.position - a_particle.Position;
			a_particle.Velocity += (toPoint * m_strength - a_particle.Velocity * m_damping) * a_deltaTime;
			a_particle.Rotation = Quaternion.Slerp(a_particle.Rotation, transform.rotation, Mathf.Clamp01(m_turnSpeed * a_deltaTime));
		}
	}
}
