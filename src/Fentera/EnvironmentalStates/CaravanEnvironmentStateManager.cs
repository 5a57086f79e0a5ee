using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// The caravan's look between levels (sunrise, sunset, or the Twitch look). A new look is set
	/// as pending and applied by the caravan on its next frame; the look is kept in the profile.
	/// </summary>
	public class CaravanEnvironmentStateManager : MonoBehaviour
	{
		private static CaravanEnvironmentStateManager s_instance;
		private static EnvironmentStateCaravanType s_currentEnvironmentState = EnvironmentStateCaravanType.Sunrise;
		private static EnvironmentStateCaravanType? s_pendingState;
		// The look to go back to when the Twitch look is taken off.
		private static EnvironmentStateCaravanType s_stateBeforeTwitch = EnvironmentStateCaravanType.Sunrise;

		[SerializeField] private EnvironmentStateManager m_environmentStateManager;

		public static CaravanEnvironmentStateManager Instance
		{
			get { return s_instance; }
		}

		public static EnvironmentStateCaravanType CurrentEnvironmentState
		{
			get { return s_currentEnvironmentState; }
		}

		/// <summary>
		/// The look the caravan takes on its next frame.
		/// </summary>
		public static void SetPendingState(EnvironmentStateCaravanType a_state)
		{
			s_pendingState = a_state;
		}

		/// <summary>
		/// The time of day moves on: sunrise gives sunset and sunset sunrise.
		/// </summary>
		public static void NextEnvironmentState()
		{
			EnvironmentStateCaravanType state = s_pendingState.HasValue ? s_pendingState.Value : s_currentEnvironmentState;
			if (state == EnvironmentStateCaravanType.Twitch)
			{
				state = s_stateBeforeTwitch;
			}
			SetPendingState(state == EnvironmentStateCaravanType.Sunrise ? EnvironmentStateCaravanType.Sunset : EnvironmentStateCaravanType.Sunrise);
		}

		/// <summary>
		/// Takes the Twitch look off again, back to the look it replaced.
		/// </summary>
		public static void ResetEnvironmentState()
		{
			if (s_currentEnvironmentState == EnvironmentStateCaravanType.Twitch || s_pendingState == EnvironmentStateCaravanType.Twitch)
			{
				SetPendingState(s_stateBeforeTwitch);
			}
		}

		private void Awake()
		{
			s_instance = this;
			if (m_environmentStateManager == null)
			{
				m_environmentStateManager = GetComponentInChildren<EnvironmentStateManager>(true);
			}
		}

		private void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		private void Update()
		{
			if (s_pendingState.HasValue)
			{
				EnvironmentStateCaravanType state = s_pendingState.Value;
				s_pendingState = null;
				SetState(state);
			}
		}

		/// <summary>
		/// Gives the caravan the look now and keeps it in the profile.
		/// </summary>
		public void SetState(EnvironmentStateCaravanType a_state)
		{
			if (a_state == EnvironmentStateCaravanType.Twitch && s_currentEnvironmentState != EnvironmentStateCaravanType.Twitch)
			{
				s_stateBeforeTwitch = s_currentEnvironmentState;
			}
			s_currentEnvironmentState = a_state;

			if (ProfileManager.Instance != null && ProfileManager.Instance.Profile != null)
			{
				ProfileManager.Instance.Profile.CaravanEnvironmentState = (int)a_state;
			}

			if (m_environmentStateManager != null && gameObject.activeInHierarchy)
			{
				m_environmentStateManager.ChangeState(a_state);
			}
		}

		/// <summary>
		/// Shows the caravan in its current look (or the pending one).
		/// </summary>
		public void Show()
		{
			gameObject.SetActive(true);
			if (s_pendingState.HasValue)
			{
				s_currentEnvironmentState = s_pendingState.Value;
				s_pendingState = null;
			}
			SetState(s_currentEnvironmentState);
		}
	}
}
