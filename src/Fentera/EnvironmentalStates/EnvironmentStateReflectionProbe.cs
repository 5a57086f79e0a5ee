using System;
using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Holds one reflection probe per environment state and lets only the current state's probe
	/// light the scene.
	/// </summary>
	public class EnvironmentStateReflectionProbe : MonoBehaviour
	{
		[Serializable]
		public class StateProbe
		{
			public EnvironmentState State;
			public ReflectionProbe Probe;
		}

		[SerializeField] private StateProbe[] m_probes = new StateProbe[0];

		public void UpdateProbe(EnvironmentState a_state)
		{
			foreach (StateProbe stateProbe in m_probes)
			{
				if (stateProbe.Probe != null)
				{
					stateProbe.Probe.enabled = stateProbe.State == a_state;
				}
			}
		}
	}
}
