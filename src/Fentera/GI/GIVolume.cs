using UnityEngine;
namespace Fentera.GI {
	/// <summary>
	/// Used to control rendering and compiling of GI information for the scene.
	/// Use monitor for statistics.
	/// </summary>
	[ExecuteInEditMode]
	public class GIVolume : MonoBehaviour {

		[SerializeField, Range(0.0f, 10.0f)]
		float m_minimumFaceSize = 0.8f;

		public float MinimumFaceSize { get { return m_minimumFaceSize; } }

		void OnDrawGizmosSelected() {
			Gizmos.color = Color.yellow;
			// The box is centred on the position and sized by local scale only; rotation and
			// parent scale are ignored.
			Gizmos.DrawWireCube(transform.position, transform.localScale);
		}
	}
}
