using System;
using UnityEngine;

/// <summary>
/// The warpaints to choose from: for each, the mask painted on the face and the art shown on its
/// card.
/// </summary>
public class PlayerWarpaintSet : MonoBehaviour
{
	[Serializable]
	public class WarpaintSetData
	{
		public Texture WarpaintMask;
		public Texture WarpaintUI;
		public Texture WarpaintUIAccent;
	}

	[SerializeField] private WarpaintSetData[] m_warpaints = new WarpaintSetData[0];

	/// <summary>
	/// The warpaint of that index; a negative index (no warpaint) gives an empty entry.
	/// </summary>
	public WarpaintSetData GetWarpaint(int a_index)
	{
		if (a_index < 0)
		{
			return new WarpaintSetData();
		}
		return m_warpaints[a_index];
	}
}
