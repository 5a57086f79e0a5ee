// Stand-in for SYLERA.Unity.Utils.WaitForSecondsUtil (SYLERA Unity utilities): makes the yield
// instruction for a coroutine wait, in scaled time or, when ignoring the time scale, in real time.
using UnityEngine;

namespace SYLERA.Unity.Utils
{
	public static class WaitForSecondsUtil
	{
		public static object New(float seconds, bool ignoreTimeScale)
		{
			if (ignoreTimeScale)
			{
				return new WaitForSecondsRealtime(seconds);
			}
			return new WaitForSeconds(seconds);
		}
	}
}
