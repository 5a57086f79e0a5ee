using System.Collections.Generic;
using Fentera.Particles.Forces;
using UnityEngine;

namespace Fentera.Particles
{
	/// <summary>
	/// Simulates card particles: each frame the forces added to the world change the particles'
	/// velocities, and the particles move. Particles are added at the end and taken from the end,
	/// so whoever follows them by index keeps the same order.
	/// </summary>
	public class CardParticleWorld : MonoBehaviour
	{
		[SerializeField] private float m_spawnRadius = 0.5f;

		private readonly List<CardParticle> m_particles = new List<CardParticle>();
		private readonly List<CardParticleBaseForce> m_forces = new List<CardParticleBaseForce>();

		public List<CardParticle> Particles
		{
			get { return m_particles; }
		}

		public void Add(CardParticleBaseForce a_force)
		{
			if (!m_forces.Contains(a_force))
			{
				m_forces.Add(a_force);
			}
		}

		/// <summary>
		/// Appends a particle, spawned around the world's position at rest.
		/// </summary>
		public void AddParticle()
		{
			m_particles.Add(Spawn());
		}

		/// <summary>
		/// Takes the last particle away and hands it back.
		/// </summary>
		public CardParticle RemoveParticle()
		{
			int last = m_particles.Count - 1;
			CardParticle particle = m_particles[last];
			m_particles.RemoveAt(last);
			return particle;
		}

		/// <summary>
		/// Puts every particle back around the spawn point, at rest.
		/// </summary>
		public void RespawnAllParticles()
		{
			for (int i = 0; i < m_particles.Count; i++)
			{
				m_particles[i] = Spawn();
			}
		}

		private CardParticle Spawn()
		{
			CardParticle particle = new CardParticle();
			particle.Reset();
			particle.Position = transform.position + Random.insideUnitSphere * m_spawnRadius;
			particle.Rotation = transform.rotation;
			return particle;
		}

		private void Update()
		{
			float deltaTime = Time.deltaTime;
			int count = m_particles.Count;
			for (int i = 0; i < count; i++)
			{
				CardParticle particle = m_particles[i];
				foreach (CardParticleBaseForce force in m_forces)
				{
					if (force != null && force.isActiveAndEnabled)
					{
						force.Apply(ref particle, i, count, deltaTime);
					}
				}
				particle.Position += particle.Velocity * deltaTime;
				m_particles[i] = particle;
			}
		}
	}
}
