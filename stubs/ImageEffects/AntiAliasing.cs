// Stand-in for UnityStandardAssets.CinematicEffects.AntiAliasing (Unity's Cinematic Image Effects): a
// plain camera effect component holding an SMAA and an FXAA method; method picks which one is current.
// Nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class AntiAliasing : MonoBehaviour
	{
		public enum AntiAliasingMethod
		{
			Smaa,
			Fxaa,
		}

		[SerializeField]
		private SMAA m_SMAA = new SMAA();

		[SerializeField]
		private FXAA m_FXAA = new FXAA();

		[SerializeField]
		private int m_Method = (int)AntiAliasingMethod.Smaa;

		public int method
		{
			get { return m_Method; }
			set { m_Method = value; }
		}

		public IAntiAliasing current
		{
			get
			{
				if (m_Method == (int)AntiAliasingMethod.Smaa)
				{
					return m_SMAA;
				}
				return m_FXAA;
			}
		}
	}
}
