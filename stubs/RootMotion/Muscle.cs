// Stand-in for RootMotion.Dynamics.Muscle (PuppetMaster physics-ragdoll package): one ragdoll bone of a
// puppet, with its rigidbody and transform and the animated bone (target) it follows. Read takes the
// target's current pose at once, as there is no physics to pull it there.
using System;
using UnityEngine;

namespace RootMotion.Dynamics
{
	[Serializable]
	public class Muscle
	{
		public Transform target;

		public Rigidbody rigidbody;

		public Transform transform;

		public void Read()
		{
			if (target == null || transform == null)
			{
				return;
			}
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
	}
}
