// Stand-in for RootMotion.Dynamics.PuppetMaster (PuppetMaster physics-ragdoll package): a plain
// component that keeps its mode, weights and muscles. There is no physics: nothing is simulated and
// the muscles are moved only by Muscle.Read. It counts as initiated from its Start on, and its mapping
// blend is full while Active and none otherwise.
using UnityEngine;

namespace RootMotion.Dynamics
{
	public class PuppetMaster : MonoBehaviour
	{
		public enum Mode
		{
			Active,
			Disabled,
		}

		public Mode mode;

		public float mappingWeight = 1f;

		public float pinWeight = 1f;

		public float muscleWeight = 1f;

		public Muscle[] muscles = new Muscle[0];

		public bool initiated { get; private set; }

		public float mappingBlend
		{
			get { return mode == Mode.Active ? 1f : 0f; }
		}

		/// <summary>
		/// The package rebuilds its muscle parent/child tables here; the stand-in keeps no such
		/// tables (the muscles array is all it has), so there is nothing to rebuild.
		/// </summary>
		public void UpdateHierarchies()
		{
		}

		private void Start()
		{
			initiated = true;
		}
	}
}
