using UnityEngine;

namespace Fentera.Graphics
{
	/// <summary>
	/// Lets a busy transition force vertical sync on; the vsync setting there was is put back when
	/// the override ends.
	/// </summary>
	public static class VsyncManager
	{
		private static bool s_override;
		private static int s_vSyncCountBeforeOverride;

		public static bool SyncToRefreshOverrride
		{
			set
			{
				if (value == s_override)
				{
					return;
				}

				s_override = value;
				if (value)
				{
					s_vSyncCountBeforeOverride = QualitySettings.vSyncCount;
					QualitySettings.vSyncCount = 1;
				}
				else
				{
					QualitySettings.vSyncCount = s_vSyncCountBeforeOverride;
				}
			}
		}
	}
}
