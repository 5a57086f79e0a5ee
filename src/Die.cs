using UnityEngine;

/// <summary>
/// One die of the dice roller. Its six faces (+y, -y, +x, -x, +z, -z in its own space) carry
/// SideValues; the value shown is the face turned most toward a direction. Use says the die is
/// thrown in the next roll; Marked says it is picked to be thrown again. A die whose mark is
/// locked (MarkLocked) stays marked whatever the player does.
/// </summary>
public class Die : MonoBehaviour
{
	private static readonly Vector3[] k_faceNormals =
	{
		Vector3.up,
		new Vector3(0f, -1f, 0f),
		Vector3.right,
		new Vector3(-1f, 0f, 0f),
		Vector3.forward,
		Vector3.back,
	};

	/// <summary>
	/// The values of the faces, in the order of k_faceNormals. Opposite faces add up to 7.
	/// </summary>
	[SerializeField]
	private int[] m_sideValues = { 1, 6, 2, 5, 3, 4 };

	private bool m_marked;

	private bool m_markLocked;

	public bool Use { get; set; }

	public bool Marked
	{
		get
		{
			return m_marked || m_markLocked;
		}
		set
		{
			m_marked = value;
		}
	}

	/// <summary>
	/// Keeps the die marked, so it is thrown again.
	/// </summary>
	public bool MarkLocked
	{
		get
		{
			return m_markLocked;
		}
		set
		{
			m_markLocked = value;
		}
	}

	/// <summary>
	/// The value of the face turned most toward a_direction (in world space).
	/// </summary>
	public int GetSideValue(Vector3 a_direction)
	{
		int best = 0;
		float bestDot = float.MinValue;
		for (int i = 0; i < k_faceNormals.Length; i++)
		{
			float dot = Vector3.Dot(transform.rotation * k_faceNormals[i], a_direction);
			if (dot > bestDot)
			{
				bestDot = dot;
				best = i;
			}
		}
		return m_sideValues[best];
	}
}
