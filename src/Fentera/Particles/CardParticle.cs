/*
 * Holds one card particle's position, velocity and rotation; Reset zeroes motion and clears
 * rotation.
 */
using UnityEngine;

namespace Fentera.Particles
{
	public struct CardParticle
	{
		public Vector3 Position;
		public Vector3 Velocity;
		public Quaternion Rotation;

		public void Reset()
		{
			Position = Vector3.zero;
			Velocity = Vector3.zero;
			Rotation = Quaternion.identity;
		}
	}
}
