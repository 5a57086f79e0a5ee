using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Keeps its object active only while the environment state is of one of the chosen types.
	/// </summary>
	public class EnvironmentStateTypeDependency : MonoBehaviour
	{
		[SerializeField] private EnvironmentStateType m_types;

		public void OnStateChanged(EnvironmentState a_state)
		{
			gameObject.SetActive(a_state != null && (a_state.Type & m_types) != 0);
		}
	}
}
