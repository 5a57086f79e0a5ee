using System;
using UnityEngine;

namespace Fentera.Particles.Forces
{
	/// <summary>
	/// Spreads the particles evenly round a ring about this object and turns the ring. Its radius,
	/// height and speed can be tweened.
	/// </summary>
	public class CardParticleOrbitForce : CardParticleBaseForce
	{
		/// <summary>
		/// The ring's values that can be tweened.
		/// </summary>
		public enum OrbitProperty
		{
			Radius,
			Height,
			Speed,
		}

		/// <summary>
		/// A tween of one of the ring's values.
		/// </summary>
		[Serializable]
		public class OrbitPropertyTween
		{
			public OrbitProperty Property;
			public float StartValue;
			public float EndValue;
			public float Duration = 1f;
			public GoEaseType Ease = GoEaseType.SineInOut;
		}

		[SerializeField] private float m_radius = 2f;
		[SerializeField] private float m_height;
		[SerializeField] private float m_speed = 30f;
		[SerializeField] private float m_stiffness = 4f;

		private float m_angle;
		private int m_lastFrame = -1;

		/// <summary>
		/// The ring's radius.
		/// </summary>
		public float Radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		/// <summary>
		/// The ring's height above this object.
		/// </summary>
		public float Height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		/// <summary>
		/// How fast the ring turns, in degrees a second.
		/// </summary>
		public float Speed
		{
			get { return m_speed; }
			set { m_speed = value; }
		}

		/// <summary>
		/// Sets the force's value to a_start and tweens it to a_end over a_duration seconds.
		/// </summary>
		public static void TweenProperty(CardParticleOrbitForce a_force, OrbitProperty a_property, float a_start, float a_end, float a_duration, GoEaseType a_ease)
		{
			switch (a_property)
			{
				case OrbitProperty.Radius:
					a_force.Radius = a_start;
					break;
				case OrbitProperty.Height:
					a_force.Height = a_start;
					break;
				case OrbitProperty.Speed:
					a_force.Speed = a_start;
					break;
			}

			Go.to(a_force, a_duration, new GoTweenConfig()
				.floatProp(a_property.ToString(), a_end, false)
				.setEaseType(a_ease));
		}

		public override void Apply(ref CardParticle a_particle, int a_index, int a_count, float a_deltaTime)
		{
			// The ring turns once a frame, however many particles it moves.
			if (m_lastFrame != Time.frameCount)
			{
				m_lastFrame = Time.frameCount;
				m_angle += m_speed * a_deltaTime;
			}

			float angle = (m_angle + 360f * a_index / Mathf.Max(1, a_count)) * Mathf.Deg2Rad;
			Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * m_radius + Vector3.up * m_height;
			Vector3 target = transform.position + transform.rotation * offset;

			a_particle.Velocity = (target - a_particle.Position) * m_stiffness;
			Vector3 tangent = transform.rotation * new Vector3(-Mathf.Sin(angle), 0f, Mathf.Cos(angle));
			a_particle.Rotation = Quaternion.LookRotation(tangent, transform.up);
		}
	}
}
