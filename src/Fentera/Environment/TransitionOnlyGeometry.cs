using UnityEngine;

namespace Fentera.Environment
{
	/// <summary>
	/// Geometry that is only there for the level transition, marked with the tag k_tag.
	/// </summary>
	public static class TransitionOnlyGeometry
	{
		private const string k_tag = "TransitionOnlyGeometry";

		/// <summary>
		/// Shows or hides every active object so tagged.
		/// </summary>
		public static void SetActive(bool a_active)
		{
			foreach (Transform candidate in Object.FindObjectsOfType<Transform>())
			{
				if (candidate.gameObject.tag == k_tag)
				{
					candidate.gameObject.SetActive(a_active);
				}
			}
		}
	}
}
