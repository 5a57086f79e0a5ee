// Stand-in for Steamworks.CallResult<T> (Steamworks.NET): runs its handler with the result of the
// call it is set on when SteamAPI.RunCallbacks delivers it. Setting another call drops the pending one.
namespace Steamworks
{
	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private readonly APIDispatchDelegate m_Func;
		private SteamAPICall_t m_hAPICall;

		private CallResult(APIDispatchDelegate func)
		{
			m_Func = func;
		}

		public static CallResult<T> Create(APIDispatchDelegate func)
		{
			return new CallResult<T>(func);
		}

		public void Set(SteamAPICall_t hAPICall)
		{
			if (m_hAPICall.m_SteamAPICall != 0)
			{
				SteamAPI.ClearCallResult(m_hAPICall);
			}
			m_hAPICall = hAPICall;
			if (hAPICall.m_SteamAPICall != 0)
			{
				SteamAPI.SetCallResult(hAPICall, OnRunCallResult);
			}
		}

		private void OnRunCallResult(object a_result)
		{
			m_hAPICall = new SteamAPICall_t(0);
			if (m_Func != null)
			{
				m_Func((T)a_result, false);
			}
		}
	}
}
