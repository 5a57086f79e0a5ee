using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Keeps its object active only while the environment state is of one of the chosen caravan
	/// types.
	/// </summary>
	public class EnvironmentStateCaravanTypeDependency : MonoBehaviour
	{
		[SerializeField] private EnvironmentStateCaravanType m_caravanTypes;

		public void OnStateChanged(EnvironmentState a_state)
		{
			gameObject.SetActive(a_state != null && (a_state.CaravanType & m_caravanTypes) != 0);
		}
	}
}
